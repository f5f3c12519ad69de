/*
 * Covers the tutorial stages and their pause, the guide, the debug console, sounds and fades,
 * cameras and model controls, animation and material helpers, small interface behaviours, and the
 * plain-text quest builder. Several tests use scene objects directly without creating a character,
 * and some push values into components and wait a frame for them to apply. Expected numbers follow
 * from the inputs; for example, frames are sixtieths of a clip, and one Mouse X unit turns the map
 * camera by 5 degrees. The builder test writes quest files into streaming assets and deletes the
 * Quests folder afterwards, even when an assertion fails.
 */
using System.IO;
using System.Linq;
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.GUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngineStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// Tutorials, the guide, the console, sound, the intro and credits, the camera and model
    /// helpers, animation and materials, the interface effects and the plain-text quest builder.
    public class HelperTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts from a fresh Play.
        /// </summary>
        readonly Play play = new Play();

        /// <summary>
        /// If World.Find returns null, reading activeSelf throws, so a wrong path fails the test
        /// instead of reading as inactive.
        /// </summary>
        bool Active(string path) { return World.Find(path).activeSelf; }

        [Fact]
        public void TutorialStagesShowInOrderPauseAndAreSaved()
        {
            play.NewCharacter();
            Assert.True(Active("Canvas/Tutorial/Stage0/Panel0") && Active("Canvas/Tutorial/Header"));
            Assert.Contains("Create your adventurer.", play.Show("Canvas/Tutorial"));
            play.Do("call GameManager TutorialManager.DismissTutorial", "call GameManager TutorialManager.ShowInnTutorial_1");
            Assert.False(Active("Canvas/Tutorial/Stage0/Panel0"));
            Assert.True(Active("Canvas/Tutorial/Stage1/Panel0"));
            // Dismissing with 1.0 and then calling the first inn tutorial twice moves on to stage
            // 2, and two more dismissals complete the Questboard stage and hide the header.
            play.Do("call GameManager TutorialManager.DismissTutorial 1.0", "call GameManager TutorialManager.ShowInnTutorial_1",
                "call GameManager TutorialManager.ShowInnTutorial_1");
            Assert.True(Active("Canvas/Tutorial/Stage2/Panel0"));
            play.Do("call GameManager TutorialManager.DismissTutorial", "call GameManager TutorialManager.DismissTutorial");
            Assert.True(GameManager.TutorialMgr.StageCompleted(TutorialManager.Stage.Questboard));
            Assert.False(Active("Canvas/Tutorial/Header"));

            play.StartQuest("Wolves at the Farm");
            Assert.True(Active("Canvas/Tutorial/Stage4/Panel0"));
            // After the fight tutorial is dismissed and an option is taken, stage 5 opens with
            // Time.timeScale at 0. SoftReset restores the scale to 1 and hides the panel.
            play.Do("call GameManager TutorialManager.DismissTutorial", "click Canvas/Quest/Options/opt0", "wait 0.5");
            Assert.True(Active("Canvas/Tutorial/Stage5/Panel0"));
            Assert.Equal(0f, Time.timeScale);
            play.Do("call GameManager TutorialManager.SoftReset");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Active("Canvas/Tutorial/Stage5/Panel0"));
            // Submitting stage 5 by number shows it again, and dismissing it keeps the time scale
            // at 1.
            play.Do("call GameManager TutorialManager.SubmitTutorialStage 5");
            Assert.True(Active("Canvas/Tutorial/Stage5/Panel0"));
            play.Do("call GameManager TutorialManager.DismissTutorial");
            Assert.Equal(1f, Time.timeScale);
            play.Do("call GameManager GameManager.SaveProgress");

            // Reloading the saved profile shows that the Fight stage was stored as complete and
            // CommSkill was not. Reset then clears it, and a Reset right after showing stage 5
            // still leaves time running.
            var again = new Play(play.SaveFolder);
            again.Do("call GameManager GameManager.SelectProfile 0");
            Assert.True(GameManager.TutorialMgr.StageCompleted(TutorialManager.Stage.Fight));
            Assert.False(GameManager.TutorialMgr.StageCompleted(TutorialManager.Stage.CommSkill));
            again.Do("call GameManager TutorialManager.Reset");
            Assert.False(GameManager.TutorialMgr.StageCompleted(TutorialManager.Stage.Fight));
            again.Do("call GameManager TutorialManager.SubmitTutorialStage 5", "call GameManager TutorialManager.Reset");
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheGuideListsLoreAndHelpEntries()
        {
            // The full guide turns off the character camera and lists lore entries only; the help
            // view lists help entries such as Fights and hides the lore.
            play.Do("call Guide GuideManager.OpenFull");
            Assert.False(Active("Cameras/Character"));
            Assert.Contains("The realm", play.Show("Canvas/Guide/Items"));
            Assert.Contains("The factions", play.Show("Canvas/Guide/Items"));
            Assert.DoesNotContain("Quests", play.Show("Canvas/Guide/Items"));
            play.Do("click Canvas/Guide/Items/Template(Clone)[1]");
            Assert.Contains("Title: The factions", play.Show("Canvas/Guide/Entry"));
            Assert.Contains("Ten factions watch your deeds.", play.Show("Canvas/Guide/Entry"));
            Assert.True(Active("Canvas/Guide/Entry/Image"));
            Assert.Equal("0", play.Get<Image>("Canvas/Guide/Entry/Image").sprite.name);
            play.Do("call Guide GuideManager.Close");
            Assert.True(Active("Cameras/Character"));
            play.Do("call Guide GuideManager.OpenHelp");
            Assert.False(Active("Canvas/Guide/Lore"));
            Assert.Contains("Fights", play.Show("Canvas/Guide/Items"));
            Assert.DoesNotContain("The realm", play.Show("Canvas/Guide/Items"));
        }

        [Fact]
        public void TheConsoleGetsAndSetsVariablesAndStartsQuests()
        {
            // Each set on the console input runs one command: a read, a write of 500, a day count,
            // and an unknown word. The output must start with the unknown-command message and end
            // with the day line.
            play.Do("set Canvas/Console/Input \"get Gold\"", "set Canvas/Console/Input \"set Gold 500\"",
                "set Canvas/Console/Input daycount", "set Canvas/Console/Input frobnicate");
            string output = play.Get<InputField>("Canvas/Console/Output").text;
            Assert.StartsWith("Command 'frobnicate' unknown", output);
            Assert.Contains("Gold = 1000", output);
            Assert.EndsWith("Day 1" + System.Environment.NewLine, output);
            Assert.Equal(500, GameManager.StaticPlayerInstance.Gold);
            // Sending again with nothing new typed leaves the output unchanged.
            play.Do("call GameManager GameConsole.SendCommand");
            Assert.Equal(output, play.Get<InputField>("Canvas/Console/Output").text);

            // start 0 opens the quest, and KeypadMultiply shows debug labels such as situation B7;
            // a second press hides them.
            play.Do("set Canvas/Console/Input \"start 0\"", "key KeypadMultiply");
            Assert.True(Active("Canvas/Quest") && Active("Canvas/Quest/DebugLabels"));
            Assert.Contains("Situation: B7", play.Show("Canvas/Quest/DebugLabels"));
            play.Do("key KeypadMultiply");
            Assert.False(Active("Canvas/Quest/DebugLabels"));
            var before = play.Get<QuestManager>("GameManager").QuestList();
            // restart goes back to the quest's opening text without changing the quest list's
            // order or contents.
            play.Do("set Canvas/Console/Input restart");
            Assert.Contains("The old well", play.Show("Canvas/Quest/Description"));
            Assert.True(before.SequenceEqual(play.Get<QuestManager>("GameManager").QuestList()));
            play.Choose(3);
            // DebugRestart sets every quest back to UNTAKEN and refills the board with two
            // scrolls.
            play.Do("call GameManager GameManager.DebugRestart");
            Assert.All(play.Get<QuestManager>("GameManager").QuestList(), q => Assert.Equal(Quest.State.UNTAKEN, q.CurrentState));
            Assert.Equal(2, Enumerable.Range(0, 5).Count(i => World.Find("Board/Region" + i + "/Scroll(Clone)") != null));
        }

        [Fact]
        public void SoundsPlayFadeAndFallBackToMissing()
        {
            // An unknown name, "nothing", plays the missingClip fallback instead of failing. The
            // ambient call with true loops, and StopSound halts it.
            play.Do("call Audio AudioClipPlayer.PlaySound SFX buff", "call Audio AudioClipPlayer.PlaySound SFX nothing",
                "call Audio AudioClipManager.PlaySound AMBIENT ambient_swamp true");
            var clips = World.Find("AudioSFX").GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip != null).Select(s => s.clip.name).ToList();
            Assert.Contains("buff", clips);
            Assert.Contains("missingClip", clips);
            AudioSource ambient = World.Find("AudioAmbient").GetComponent<AudioSource>();
            Assert.True(ambient.isPlaying && ambient.loop);
            Assert.Equal("ambientSwamp", ambient.clip.name);
            play.Do("call Audio AudioClipManager.StopSound AMBIENT");
            Assert.False(ambient.isPlaying);

            // Hovering and clicking the New Game button each put their own clip on the first SFX
            // source.
            play.Do("call Canvas/Menu/NewGame ButtonAudio.OnPointerEnter null");
            Assert.Equal("mouseEnterClip", World.Find("AudioSFX").GetComponent<AudioSource>().clip.name);
            play.Do("click Canvas/Menu/NewGame");
            Assert.Equal("mouseClickClip", World.Find("AudioSFX").GetComponent<AudioSource>().clip.name);

            AudioSource bgm = World.Find("AudioBGM").GetComponent<AudioSource>();
            ChangeAudioClip music = World.Find("AudioBGM").GetComponent<ChangeAudioClip>();
            var song = new AudioClip { name = "tavern" };
            // A one-second fade: at 0.3 s the volume has dropped below 1, and by 2 s the new clip
            // is playing at full volume.
            music.StartCoroutine(music.FadeTo(song, 1f));
            play.Do("wait 0.3");
            Assert.True(bgm.volume < 1f);
            play.Do("wait 1.7");
            Assert.Same(song, bgm.clip);
            Assert.True(bgm.isPlaying);
            Assert.Equal(1f, bgm.volume);
            play.Do("call AudioBGM ChangeAudioClip.FadeOut 1", "wait 1.5");
            Assert.Equal(0f, bgm.volume);
            // A fade-in started half a second into a fade-out still ends at volume 1.
            play.Do("call AudioBGM ChangeAudioClip.FadeOut 1", "wait 0.5", "call AudioBGM ChangeAudioClip.FadeIn 1", "wait 1.5");
            Assert.Equal(1f, bgm.volume);
        }

        [Fact]
        public void CamerasCycleOrbitZoomAndFollowTheScreen()
        {
            Animator preview = World.Find("World/AnimationPreview").GetComponent<Animator>();
            // Dragging on Mouse X stops the preview animator and scrubs it: one more -1 step
            // advances normalizedTime by 1/60. The form of mouse without the third value, followed
            // by 2.5 seconds, lets it play again at speed 1.
            play.Do("mouse 10 10 0", "axis \"Mouse X\" -1");
            float frame = preview.GetCurrentAnimatorStateInfo(0).normalizedTime;
            play.Do("axis \"Mouse X\" -1");
            Assert.Equal(0f, preview.speed);
            Assert.Equal(frame + 1f / 60f, preview.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            play.Do("mouse 10 10", "wait 2.5");
            Assert.Equal(1f, preview.speed);

            // One V press moves from Inn to Inn1, and three presses in all return to Inn.
            play.Do("key V");
            Assert.False(play.Get<Camera>("Cameras/Inn").enabled);
            Assert.True(play.Get<Camera>("Cameras/Inn1").enabled);
            play.Do("key V", "key V");
            Assert.True(play.Get<Camera>("Cameras/Inn").enabled);

            Transform map = World.Find("Helpers/MapCamera").transform;
            float yaw = map.eulerAngles.y;
            // Mouse X 2 turns the map camera by 10 degrees, 5 per unit, wrapped into 0 to 360 like
            // eulerAngles. One scroll step out leaves it 11 units from the board.
            play.Do("mouse 100 100 0", "axis \"Mouse X\" 2");
            Assert.Equal((yaw + 10f) % 360f, map.eulerAngles.y, 3);
            play.Do("mouse 100 100", "axis \"Mouse ScrollWheel\" -1");
            Assert.Equal(11f, (map.position - World.Find("World/Board").transform.position).magnitude, 3);

            Transform model = World.Find("World/CharacterSpot").transform;
            play.NewCharacter();
            // Mouse X -2 turns the model to 16 degrees, 8 per unit. A further -10 would reach 96
            // at that rate, but the model stops at 40. Scrolling moves it to z = -1, and Reset
            // returns both to 0.
            play.Do("call GameManager StatsManager.Open", "mouse 10 10 0", "axis \"Mouse X\" -2");
            Assert.Equal(16f, model.eulerAngles.y, 3);
            play.Do("axis \"Mouse X\" -10");
            Assert.Equal(40f, model.eulerAngles.y, 3);
            play.Do("mouse 10 10", "axis \"Mouse ScrollWheel\" -1");
            Assert.Equal(-1f, model.position.z, 3);
            play.Do("call World/CharacterSpot CharacterMouseInteraction.Reset");
            Assert.Equal(0f, model.eulerAngles.y, 3);
            Assert.Equal(0f, model.position.z, 3);


            // At 1280 by 800 a 16:9 view is 720 high, which is 0.9 of the screen. The 0.05 offset
            // splits the remaining 0.1 evenly above and below.
            Screen.SetResolution(1280, 800, false);
            play.Do("call Helpers/MainCameraRatio ChangeCamWithRatio.OnEnable");
            Assert.Equal(0.05f, play.Get<Camera>("Helpers/MainCameraRatio").rect.y);
            Assert.Equal(0.9f, play.Get<Camera>("Helpers/MainCameraRatio").rect.height);
        }

        [Fact]
        public void AnimationsMaterialsAndLightsFollowTheirControls()
        {
            AnimClipController clip = play.Get<AnimClipController>("World/AnimationPreview");
            Animator preview = clip.ReferredAnimator;
            // Frame 15 of a 60-frame clip is normalizedTime 15/60 = 0.25 with the animator paused,
            // and NextFrame moves it to 16/60.
            play.Do("call World/AnimationPreview AnimClipController.JumpToFrame 15");
            Assert.Equal(0f, preview.speed);
            Assert.Equal(0.25f, preview.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            play.Do("call World/AnimationPreview AnimClipController.NextFrame");
            Assert.Equal(16f / 60f, preview.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
            play.Do("call World/AnimationPreview AnimClipController.PlayFast 2");
            Assert.Equal(2f, preview.speed);
            play.Do("call World/AnimationPreview AnimClipController.PlayPause");
            Assert.Equal(0f, preview.speed);
            // On the array, PlayPause after a jump resumes every animator at speed 1, and Patron1
            // sits at frame 30, which is 0.5.
            play.Do("call World/Crowd AnimClipControllerArray.JumpToFrame 30", "call World/Crowd AnimClipControllerArray.PlayPause");
            Assert.All(play.Get<AnimClipControllerArray>("World/Crowd").ReferredAnimator, a => Assert.Equal(1f, a.speed));
            Assert.Equal(0.5f, World.Find("World/Crowd/Patron1").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 3);

            // SetAmbientIntensity pushes both the fog density held on the component and the
            // intensity to RenderSettings. After Toggle, a later change to 0.7 no longer reaches
            // RenderSettings.
            play.Get<AnimAmbient>("World/Ambient").fogDensity = 0.2f;
            play.Do("call World/Ambient AnimAmbient.SetAmbientIntensity 0.5");
            Assert.Equal(0.2f, RenderSettings.fogDensity);
            Assert.Equal(0.5f, RenderSettings.ambientIntensity);
            play.Do("call World/Ambient AnimAmbient.Toggle");
            play.Get<AnimAmbient>("World/Ambient").fogDensity = 0.7f;
            play.Do("wait 0.1");
            Assert.Equal(0.2f, RenderSettings.fogDensity);

            Material lamp = play.Get<MeshRenderer>("World/Lamp").sharedMaterial;
            Assert.Equal("Glow_1", lamp.name);
            // A Metallic value set on the component reaches the lamp's material after a frame.
            play.Get<AnimStdMat>("World/Lamp").Metallic = 0.9f;
            play.Do("wait 0.1");
            Assert.Equal(0.9f, lamp.GetFloat("_Metallic"));
            Assert.Equal("SignPaint_1", play.Get<MeshRenderer>("World/Sign").sharedMaterial.name);
            Assert.Equal(0.8f, play.Get<MeshRenderer>("World/Sign").sharedMaterial.GetFloat("_Glossiness"));

            Alvadex_MeshColorChanger skin = play.Get<Alvadex_MeshColorChanger>("World/SkinColors");
            play.Do("call World/SkinColors Alvadex_MeshColorChanger.SetColor 2");
            Assert.Equal(skin.ColorAssociation[2].Color, World.Find("World/CharacterSpot/SkinMesh").GetComponent<Renderer>().sharedMaterial.color);
            // Index 99 is outside the color table, and the skin turns magenta.
            play.Do("call World/SkinColors Alvadex_MeshColorChanger.SetColor 99");
            Assert.Equal(Color.magenta, World.Find("World/CharacterSpot/SkinMesh").GetComponent<Renderer>().sharedMaterial.color);

            // B toggles the bench off and back on.
            play.Do("key B");
            Assert.False(Active("World/Inn/Bench"));
            play.Do("key B");
            Assert.True(Active("World/Inn/Bench"));

            play.NewCharacter();
            // Choosing the studded variant loads a preview helm with a MeshFilter and no skinned
            // renderer. Disabling and re-enabling it must leave exactly one MeshFilter.
            play.Do("click \"Canvas/Shop/Armors/List/Leather Armor\"", "click Canvas/Shop/Variants/Next", "wait 0.1");
            GameObject helm = World.Find("World/ShopSpot/leather_studded_preview/leather_studded_helm_Anano");
            Assert.NotNull(helm.GetComponent<MeshFilter>());
            Assert.Empty(helm.GetComponents<SkinnedMeshRenderer>());
            helm.SetActive(false);
            helm.SetActive(true);
            Assert.Single(helm.GetComponents<MeshFilter>());
        }

        [Fact]
        public void InterfaceEffectsAndInputHelpersDoTheirPart()
        {
            CanvasGroup fade = World.Find("Canvas/Recap/Unlock/Panel").GetComponent<CanvasGroup>();
            // On enable the panel starts partly transparent and reaches full alpha within 0.3
            // seconds.
            play.Do("call Canvas/Recap/Unlock/Panel UIFX_BumpFade.OnEnable");
            Assert.True(fade.alpha < 1f);
            play.Do("wait 0.3");
            Assert.True(fade.alpha >= 1f);

            Image opt = play.Get<Image>("Canvas/Quest/Options/opt0");
            // The transparency option sets the resting alpha of quest options to 0.3: hovering
            // raises it to 1, and leaving restores 0.3.
            play.Do("set Canvas/Options/Transparency 0.3");
            play.StartQuest("The Lost Ring");
            play.Do("call Canvas/Quest/Options/opt0 HoverChangeTransparency.OnPointerEnter null");
            Assert.Equal(1f, opt.color.a);
            play.Do("call Canvas/Quest/Options/opt0 HoverChangeTransparency.OnPointerExit null");
            Assert.Equal(0.3f, opt.color.a);
            // Entering the special attack's tooltip hides it.
            play.Do("call Canvas/Quest/Special/Tooltip HidableTooltip.OnPointerEnter null");
            Assert.False(Active("Canvas/Quest/Special/Tooltip"));

            var caret = (RectTransform)World.Find("Canvas/Creation/Name/Name Input Caret").transform;
            // Selecting the name field twice leaves its caret at y = 4.
            play.Do("call Canvas/Creation/Name InputField.Select", "call Canvas/Creation/Name InputField.Select");
            Assert.Equal(4f, caret.anchoredPosition.y);
            play.Do("call Canvas/Console/Input AutoFocuser.SetFocus");
            Assert.Same(World.Find("Canvas/Console/Input"), EventSystem.current.currentSelectedGameObject);
            play.Do("call Canvas/Bulletin/Article DisableSelf.Disable");
            Assert.False(Active("Canvas/Bulletin/Article"));
            play.Do("call World/Inn/Door CallEvent.Invoke");
            Assert.Contains(World.Find("AudioSFX").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "doorOpen");

            Button erase = play.Get<Button>("Canvas/Menu/Profiles/ConfirmErase");
            // The erase button enables only for the exact word "erase"; "eras" disables it again.
            play.Do("set Canvas/Menu/Profiles/Confirm erase");
            Assert.True(erase.interactable);
            play.Do("set Canvas/Menu/Profiles/Confirm eras");
            Assert.False(erase.interactable);

            // The value returned by Do holds the call's printed result: 6 / 3 gives 2 and 2 to the
            // power 3 gives 8, each followed by a newline.
            Assert.Equal("2" + System.Environment.NewLine, play.Do("call UtilsFlowchart FungusMath.Divide 6 3"));
            Assert.Equal("8" + System.Environment.NewLine, play.Do("call UtilsFlowchart FungusMath.Pow 2 3"));
            // Dividing by zero logs a "Divisor is Zero" error instead of printing a result.
            play.Do("call UtilsFlowchart FungusMath.Divide 1 0");
            Assert.Contains(World.Errors, e => e.Contains("Divisor is Zero"));
        }

        [Fact]
        public void ThePlainTextBuilderReadsQuestsFromTheirFolder()
        {
            string folder = Path.Combine(Application.streamingAssetsPath, "Quests", "ENG");
            // CreateDirectory also creates any missing parent folders. The finally block deletes
            // the whole Quests tree recursively, even when an assertion fails.
            Directory.CreateDirectory(folder);
            try
            {
                // Sections run from a type line to "</>". The connection pairs link the first
                // situation to label 1, the direct situation's next to label 2, and action 101 to
                // the reward id, so the reward reads Gold + 7 from rhs=7.
                File.WriteAllText(Path.Combine(folder, "plain.midalin"), string.Join("\n", "midalin", "key=5b1d2c3e-4f50-4617-8a9b-0c1d2e3f4a05",
                    "version=1", "editor=test", "#", "quest", "title=A Plain Errand", "description=Carry a letter.", "reward_desc=Thanks",
                    "quest_location=0", "time=1", "duration=1", "giver=0", "mode=0", "type=2", "urgency=0", "difficulty=0",
                    "prereq.id=201", "rewards.id=202", "succ.id=203", "fail.id=204", "miss.id=205", "firstsit.id=206", "</>",
                    "directsituation", "label.id=1", "description=You set off with the letter.", "situation.store=false", "next_sit=207", "</>",
                    "successsituation", "label.id=2", "description=The letter is delivered.", "alt_description=Delivered.", "check_id=208", "</>",
                    "action", "action.id=101", "command=1", "operator=1", "rhs=7", "</>",
                    "</></>", "connections", "206|1", "207|2", "101|202", "", "notes follow") + "\n");
                File.WriteAllText(Path.Combine(folder, "plain.jax"), "20=The letter is delivered.\n");

                // Only this one quest is expected in the folder, so Single fails if the builder
                // finds none or more.
                var builder = new DefaultQuestBuilder(Language.ENG);
                Quest quest = builder.FetchShallowQuests().Single();
                Assert.Equal("A Plain Errand", quest.Title);
                Assert.Equal("The letter is delivered.", quest.GetLocalizableText(2, 0));
                Assert.Equal("Gold + 7", quest.Reward.ToString());
                // Building the quest gives a direct first situation, and its first interaction
                // leads to the success situation.
                Situation first = quest.Build(builder).FirstSituation;
                Assert.Equal(Situation.SituationType.DIRECT, first.State);
                Assert.Equal(Situation.SituationType.SUCCESS, first.ChooseInteraction(0).State);
            }
            finally { Directory.Delete(Path.Combine(Application.streamingAssetsPath, "Quests"), true); }
        }
    }
}
