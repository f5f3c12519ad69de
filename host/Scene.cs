/*
 * Builds the intro and game scenes in code and registers each builder under its scene index for
 * World to run on load. Every object is reached by a slash path through Go, which reuses the root
 * and the existing component when the same path comes up again. Because of that reuse, separate
 * helpers share objects: for example "Cameras/Main" serves two flowcharts and BuildCameras.
 * BuildGame creates its roots and holders inactive, adds flowcharts, blocks and the game's
 * components, and fills their fields through the Wire methods. Only then does it activate the
 * objects in a fixed order, so every component starts with its references already set.
 */
using System;
using System.Linq;
using System.Reflection;
using Fungus;
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.GUI;
using MIDALIN.Proxy;
using Lean;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngineStandIn;
using UnityStandardAssets.ImageEffects;
using Command = Fungus.Command;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// The scenes, built in code as the scene files would hold them: the objects with the game's
    /// components, the wiring between them, the flowchart blocks the scripts look up and the
    /// array lengths they index. What the blank world fills by itself is left to it.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// These indices are the keys given to World.RegisterScene. IntroClip.NextScene and
        /// Program.Main compare against them.
        /// </summary>
        public const int Intro = 0, Game = 1;
        /// The key of our sample data, held by the first comment of the "start1" block.
        public const string DataKey = "sample-data-key-2026";

        /// <summary>
        /// Must run before the first World.LoadScene, as Program.Main does, because each index
        /// needs its builder registered.
        /// </summary>
        public static void Register()
        {
            World.RegisterScene(Intro, BuildIntro);
            World.RegisterScene(Game, BuildGame);
        }

        // ------------------------------------------------------------------ helpers

        /// The scene object at the path, made with its parents where missing.
        public static GameObject Go(string path, bool? active = null)
        {
            // The first path segment is a root; an existing root with that name is reused, and
            // otherwise a new object is made. The rest of the path is passed to transform.Find, so
            // "Canvas/Quest/Description" looks up "Quest/Description" under the Canvas root.
            string[] parts = path.Split('/');
            GameObject root = World.Roots.FirstOrDefault(r => r.name == parts[0]) ?? new GameObject(parts[0]);
            GameObject go = parts.Length == 1 ? root : root.transform.Find(string.Join("/", parts.Skip(1))).gameObject;
            // The active state changes only when a flag is given. A later Go(path) with no flag
            // leaves an object that was made inactive still inactive.
            if (active.HasValue) go.SetActive(active.Value);
            return go;
        }

        /// <summary>
        /// Returns the component already on the object when there is one, so repeated calls on a
        /// path share one instance. For example, C&lt;AudioSource&gt;("AudioSFX") in BuildGame and
        /// in WireOptions gives the same source that the volume listeners drive.
        /// </summary>
        static T C<T>(string path, bool? active = null) where T : Component
        {
            GameObject go = Go(path, active);
            T c = go.GetComponent<T>();
            return c != null ? c : go.AddComponent<T>();
        }

        /// <summary>
        /// Always overwrites the text, with an empty one by default, so a second Txt call on a path
        /// clears text set earlier.
        /// </summary>
        static Text Txt(string path, string text = "") { Text t = C<Text>(path); t.text = text; return t; }

        /// <summary>
        /// Makes n items by calling make with indices 0 to n-1. With n = 0 the array is empty.
        /// </summary>
        static T[] Many<T>(int n, Func<int, T> make) { return Enumerable.Range(0, n).Select(make).ToArray(); }

        /// <summary>
        /// Names the items with an index suffix, so Blanks&lt;Sprite&gt;("Faction", 2) gives
        /// "Faction0" and "Faction1".
        /// </summary>
        static T[] Blanks<T>(string name, int n) where T : Object { return Many(n, i => (T)World.Blank(typeof(T), name + i)); }

        static GameObject Prefab(string name, params string[] children)
        {
            GameObject p = World.Prefab(name);
            // Looks up each named child under the prefab's transform, the same lookup Go relies on
            // to reach nested objects, so the prefab holds those children.
            foreach (string c in children) p.transform.Find(c);
            return p;
        }

        /// Sets a serialized field the scene holds, private ones included.
        static void Set(object target, string field, object value)
        {
            // Reaches private serialized fields by name through reflection. GetField returns null
            // for a wrong name, so a misspelt field makes SetValue throw while the scene is being
            // built.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        static Block AddBlock(Flowchart f, string name, params Command[] commands)
        {
            // The block is a component on the flowchart's own object. Its name is what scripts
            // look it up by, and its commands run in the order given.
            Block b = f.gameObject.AddComponent<Block>();
            b.blockName = name;
            b.commandList.AddRange(commands);
            return b;
        }

        static Block OnMessage(Flowchart f, string message)
        {
            // The block is named after the message it answers, so "Dead" is both the block's name
            // and the message it responds to.
            Block b = AddBlock(f, message);
            b.message = message;
            return b;
        }

        static SetText SetText(Flowchart f, string target)
        {
            // The command is added to the flowchart's object, while its target Text is created or
            // reused at the given path.
            SetText c = f.gameObject.AddComponent<SetText>();
            c.targetTextObject = C<Text>(target).gameObject;
            return c;
        }

        static T Tween<T>(Flowchart f, GameObject target) where T : iTweenCommand
        {
            T c = f.gameObject.AddComponent<T>();
            c._targetObject = target;
            return c;
        }

        static SetAnimBool AnimBool(Flowchart f, Animator animator, string parameter)
        {
            SetAnimBool c = f.gameObject.AddComponent<SetAnimBool>();
            c._animator = animator;
            c._parameterName = parameter;
            return c;
        }

        /// <summary>
        /// Go reuses an existing root, so a later Go on the same name reaches this flowchart's
        /// object; for example, FungusMath is added to "UtilsFlowchart" this way.
        /// </summary>
        static Flowchart NewFlowchart(string name) { return Go(name).AddComponent<Flowchart>(); }

        /// An object for the game's components, inactive until the scene is complete.
        static GameObject Holder(string name) { return Go(name, false); }

        // ------------------------------------------------------------------ scene 0: the intro

        static void BuildIntro()
        {
            // The Title text is made under the "Intro" root before Holder marks that root
            // inactive. It therefore stays out of the active hierarchy until the intro is switched
            // on at the end.
            GameObject canvas = Go("Canvas", false);
            Txt("Canvas/Loading", "Loading...");
            Txt("Intro/Title", "A tale of quests");
            GameObject intro = Holder("Intro");
            intro.GetComponent<Renderer>().material.mainTexture = new MovieTexture { name = "IntroMovie" };
            intro.GetComponent<AudioSource>();
            IntroClip clip = intro.AddComponent<IntroClip>();
            // IntroClip gets the canvas and the game's scene index before the intro object is
            // activated.
            clip.canvas = canvas;
            clip.NextScene = Game;
            // Activating last means IntroClip wakes only after its material, canvas and next scene
            // are all set.
            intro.SetActive(true);
        }

        // ------------------------------------------------------------------ scene 1: the game

        static void BuildGame()
        {
            // The scene's objects wake once it is complete, so that what a component reads in
            // Awake is already set.
            GameObject[] roots = new[] { "Canvas", "Cameras", "World", "Board", "Helpers", "LeanLocalization" }.Select(Holder).ToArray();
            // Every click under Canvas depends on this raycaster, because Commands.Click refuses a
            // click when a disabled raycaster sits on the target's chain. WireGameManager fetches
            // this same instance again.
            C<GraphicRaycaster>("Canvas");
            // Must be set before WireGameManager, which stores EventSystem.current in the keyboard
            // navigator's private field.
            EventSystem.current = C<EventSystem>("EventSystem");
            // Both flowcharts are built here so that their blocks exist before WireHooks hands
            // them to FungusHooks.
            Flowchart utils = BuildUtilsFlowchart();
            Flowchart quest = BuildQuestFlowchart();
            Flowchart main = NewFlowchart("MainFlowchart");
            // An empty block that exists so that a lookup by this name finds it.
            AddBlock(main, "race_updater");
            // The three commands update Power, Wit and Cunning in that order.
            AddBlock(main, "SetAttributes", SetText(main, "Canvas/Creation/Attributes/Power"),
                SetText(main, "Canvas/Creation/Attributes/Wit"), SetText(main, "Canvas/Creation/Attributes/Cunning"));
            Flowchart equip = NewFlowchart("EquipFlowchart");
            // Each pair is a block name and its message. Every block gets its own SetText command
            // aimed at the one shared "Canvas/Shop/Error" text.
            var errors = new[] {
                new[] { "error armor", "You cannot wear this armour." }, new[] { "error weapon", "You cannot wield this weapon." },
                new[] { "error shield", "You cannot carry this shield." }, new[] { "error gold", "You have too little gold." },
                new[] { "error encumbrance", "This weapon and a shield cannot go together." } };
            foreach (string[] error in errors)
            {
                SetText message = SetText(equip, "Canvas/Shop/Error");
                message.text = new StringData(error[1]);
                AddBlock(equip, error[0], message);
            }
            // The empty "TestShake" block is only looked up by name; this flowchart is handed to
            // GameManager as TmpUtils.
            Flowchart tmp = NewFlowchart("TmpUtils");
            AddBlock(tmp, "TestShake");

            // Built first because its start block calls GameManager.LoadInitProgress, and it is
            // also activated first.
            GameObject boot = BuildBootstrapper();
            GameObject gmo = Holder("GameManager");
            GameManager gm = gmo.AddComponent<GameManager>();
            // Fetched rather than added, like the other GetComponent calls here that take what the
            // object already holds.
            QuestManager questManager = gmo.GetComponent<QuestManager>();
            TutorialManager tutorials = gmo.AddComponent<TutorialManager>();
            Bulletin bulletin = gmo.AddComponent<Bulletin>();
            AchievementManager achievements = gmo.AddComponent<AchievementManager>();
            TitleManager titles = gmo.AddComponent<TitleManager>();
            Leaderboard leaderboard = gmo.AddComponent<Leaderboard>();
            Memorial memorial = gmo.AddComponent<Memorial>();
            Diary diary = gmo.AddComponent<Diary>();
            OptionsManager options = gmo.AddComponent<OptionsManager>();
            StatsManager stats = gmo.AddComponent<StatsManager>();
            FungusHooks hooks = gmo.AddComponent<FungusHooks>();
            GameConsole console = gmo.AddComponent<GameConsole>();

            // The character and shop controllers share one holder, which stays inactive until the
            // wiring below is done.
            GameObject character = Holder("Character");
            CharacterController charCtrl = character.AddComponent<CharacterController>();
            ShopController shop = character.AddComponent<ShopController>();
            InfoPopup popup = Holder("InfoPopup").AddComponent<InfoPopup>();
            GuideManager guide = Holder("Guide").AddComponent<GuideManager>();
            GameObject audio = Holder("Audio");
            audio.AddComponent<AudioClipManager>();
            C<AudioSource>("AudioSFX");
            C<AudioSource>("AudioAmbient");
            GameObject build = Holder("BuildManager");
            BuildManager buildManager = build.AddComponent<BuildManager>();
            // The version string that BuildManager shows through the Canvas/Version objects set
            // just after it.
            buildManager.PublicBuildVersion = "1.0";
            buildManager.BuildVersion = Go("Canvas/Version");
            buildManager.BuildVersionValue = Txt("Canvas/Version/Value");

            // Built before the wiring because the returned preview interaction is shared by
            // CharacterController, Leaderboard and StatsManager.
            CharacterMouseInteraction preview = BuildCameras();
            // The order matters. WireGameManager adds the hover components that WireOptions
            // collects from gm.opt0 to opt3. BuildHelpers comes last because it reads gm.charCtrl
            // and the SkinColors changer that WireCharacter creates.
            WireGameManager(gm, popup, charCtrl, shop, tmp);
            WireQuestBoard(questManager);
            WireTutorials(tutorials);
            WireBulletinAndDiary(bulletin, diary);
            WireAchievements(achievements);
            WireRetirement(titles, leaderboard, memorial, charCtrl, preview);
            WireOptions(options, gm);
            WireStats(stats, charCtrl, preview);
            WireHooks(hooks, quest, utils);
            console.input = C<InputField>("Canvas/Console/Input");
            console.output = C<InputField>("Canvas/Console/Output");
            // Finishing an edit in the input field sends the command; the edited text itself is
            // not passed on.
            console.input.onEndEdit.AddListener(text => console.SendCommand());
            WireCharacter(charCtrl, main, preview);
            WireShop(shop, equip);
            WirePopup(popup);
            WireGuide(guide);
            BuildHelpers(gm);

            // The order of Unity's script execution: the key first, then the game manager, whose
            // object also holds FungusHooks after it.
            boot.SetActive(true);
            gmo.SetActive(true);
            character.SetActive(true);
            popup.gameObject.SetActive(true);
            guide.gameObject.SetActive(true);
            audio.SetActive(true);
            // The roots go after the component holders, so texts, buttons and cameras become
            // active only after the components that reference them have woken.
            foreach (GameObject root in roots) root.SetActive(true);
            // BuildManager wakes last, when the Canvas root holding its version objects is already
            // active.
            build.SetActive(true);
        }

        /// The camera, model, animation, material, sound and interface helpers, each on the object
        /// its fields describe.
        static void BuildHelpers(GameManager gm)
        {
            // The first camera is "Cameras/Inn", the same object that BuildCameras decorates and
            // that OptionsManager holds as InnCamera. The others are "Cameras/Inn1" and
            // "Cameras/Inn2".
            Camera[] inn = Many(3, i => C<Camera>("Cameras/Inn" + (i == 0 ? string.Empty : i.ToString())));
            // Only the first inn camera starts enabled, and CameraAngles receives all three.
            for (int i = 1; i < inn.Length; i++) inn[i].enabled = false;
            Go("Helpers/InnCameras").AddComponent<CameraAngles>().angles = inn;
            GameObject map = Go("Helpers/MapCamera");
            map.AddComponent<CameraInteraction>().target = Go("World/Board").transform;
            // The map helper is placed ten units back on the z axis from the origin.
            map.transform.position = new Vector3(0, 0, -10);
            ChangeCamWithRatio ratio = Go("Helpers/MainCameraRatio").AddComponent<ChangeCamWithRatio>();
            ratio.ReferenceCamera = C<Camera>("Cameras/Main");
            // The 16:10 numbers are set on the ratio helper, which holds the main camera as its
            // reference.
            ratio.Y_16_10 = 0.05f;
            ratio.H_16_10 = 0.9f;

            // One clip, two seconds long at 30 frames per second, serves the preview model and
            // both crowd patrons.
            AnimationClip idle = new AnimationClip { name = "idle", length = 2f, frameRate = 30f };
            Animator previewModel = Animated("World/AnimationPreview", idle);
            AnimClipController controller = Go("World/AnimationPreview").AddComponent<AnimClipController>();
            controller.ReferredAnimator = previewModel;
            controller.ReferredClip = idle;
            Go("Helpers/AnimationCamera").AddComponent<CameraPreviewMouseInteraction>().PreviewController = controller;
            // The animators and clips are paired by index, so both arrays have two entries.
            AnimClipControllerArray crowd = Go("World/Crowd").AddComponent<AnimClipControllerArray>();
            crowd.ReferredAnimator = Many(2, i => Animated("World/Crowd/Patron" + i, idle));
            crowd.ReferredClip = new[] { idle, idle };
            Go("World/Bird").AddComponent<FlyGlide>().Mator = Go("World/Bird").GetComponent<Animator>();

            Go("World/Ambient").AddComponent<AnimAmbient>();
            // The renderer and AnimStdMat share one material object, so whatever the component
            // changes on its material shows on the lamp. The sign is set up the same way.
            Material glow = new Material { name = "Glow" };
            Go("World/Lamp").GetComponent<MeshRenderer>().sharedMaterial = glow;
            AnimStdMat lamp = Go("World/Lamp").AddComponent<AnimStdMat>();
            lamp.material = glow;
            lamp.Metallic = 0.5f;
            Material sign = new Material { name = "SignPaint" };
            Go("World/Sign").GetComponent<MeshRenderer>().sharedMaterial = sign;
            AnimateStandardMaterial paint = Go("World/Sign").AddComponent<AnimateStandardMaterial>();
            paint.material = sign;
            paint.Smoothness = 0.8f;
            GameObject skinMesh = Go("World/CharacterSpot/SkinMesh");
            Alvadex_MeshColorChanger skinColors = Go("World/SkinColors").GetComponent<Alvadex_MeshColorChanger>();
            // The skinned mesh's shared material is both what the colour changer edits and what
            // CharacterController holds as SkinMaterial, so a colour change reaches the character.
            skinColors.MaterialToChange = gm.charCtrl.SkinMaterial = skinMesh.GetComponent<SkinnedMeshRenderer>().sharedMaterial;
            skinColors.Meshes = new[] { skinMesh };
            BenchLighting bench = Go("World/Inn").AddComponent<BenchLighting>();
            bench.bench = Go("World/Inn/Bench");
            // Gives the bench lighting its key string, "b".
            bench.keyPress = "b";

            Go("Canvas/Recap/Unlock/Panel").AddComponent<UIFX_BumpFade>();
            Go("Canvas/Recap/Unlock/Title").AddComponent<UIFX_BigLittle>();
            Go("Canvas/Quest/Special/Tooltip").AddComponent<HidableTooltip>();
            Go("Canvas/Creation/Name/Name Input Caret");
            Go("Canvas/Creation/Name").AddComponent<CaretStick>().up = 4f;
            Go("Canvas/Console/Input").AddComponent<AutoFocuser>();
            Go("Canvas/Bulletin/Article").AddComponent<DisableSelf>();
            // The door's event plays the "door_open" effect through AudioClipManager.
            CallEvent door = Go("World/Inn/Door").AddComponent<CallEvent>();
            door.ev.AddListener(() => AudioClipManager.Play(SoundSource.SFX, "door_open"));
            // The confirmation holder stays inactive until it is wired. The erase button starts
            // disabled, and the two listeners enable it on a valid "ERASE" entry and disable it
            // again on a failed one.
            GameObject confirm = Holder("Canvas/Menu/Profiles/Confirm");
            ValidateInputField validate = confirm.AddComponent<ValidateInputField>();
            validate.ValidationString = "ERASE";
            validate.ValidationButton = C<Button>("Canvas/Menu/Profiles/ConfirmErase");
            validate.ValidationButton.interactable = false;
            validate.OnValidationOk.AddListener(() => validate.ValidationButton.interactable = true);
            validate.OnValidationFail.AddListener(() => validate.ValidationButton.interactable = false);
            confirm.SetActive(true);
            // Reuses the UtilsFlowchart object built earlier, so FungusMath sits beside that
            // flowchart.
            Go("UtilsFlowchart").AddComponent<FungusMath>();
            CreditsCrawling credits = Go("Canvas/Credits").AddComponent<CreditsCrawling>();
            credits.Content = Go("Canvas/Credits/Content");
            // The credit crawl's content starts at a reset y position of 100.
            credits.ResetYPosition = 100f;
            Txt("Canvas/Credits/Content/Text", "A game of quests and factions");

            ButtonAudio click = C<Button>("Canvas/Menu/NewGame").gameObject.AddComponent<ButtonAudio>();
            C<AudioSource>("AudioBGM").gameObject.AddComponent<ChangeAudioClip>();
            Go("Audio").AddComponent<AudioClipPlayer>();
        }

        static Animator Animated(string path, AnimationClip clip)
        {
            Animator animator = Go(path).GetComponent<Animator>();
            // The clip is registered as a named state and made the default, so the animator starts
            // in it.
            animator.States[clip.name] = new Animator.State { Name = clip.name, Clip = clip };
            animator.DefaultState = clip.name;
            return animator;
        }

        static GameObject BuildBootstrapper()
        {
            GameObject boot = Holder("Bootstrapper");
            Flowchart flowchart = boot.AddComponent<Flowchart>();
            // The comment holding DataKey is the block's first command, which is where the key is
            // found.
            Comment key = boot.AddComponent<Comment>();
            key.commentText = DataKey;
            InvokeEvent menu = boot.AddComponent<InvokeEvent>();
            // Calls LoadInitProgress on the first GameManager found. It runs from the start block
            // and relies on the scene's single GameManager.
            menu.staticEvent.AddListener(() => Object.FindObjectsOfType(typeof(GameManager)).Cast<GameManager>().First().LoadInitProgress());
            Block start = AddBlock(flowchart, "start1", key, menu);
            // Runs when the flowchart starts, which is why the Bootstrapper object is activated
            // before the GameManager.
            start.executeOnStart = true;
            boot.AddComponent<Bootstrapper>().flowchart = flowchart;
            return boot;
        }

        static Flowchart BuildUtilsFlowchart()
        {
            Flowchart f = NewFlowchart("UtilsFlowchart");
            // Each block pairs the texts with bar tweens in the order they run; for example,
            // UpdateUI_Gold updates both the side panel and the shop gold text.
            AddBlock(f, "UpdateUI_HP", SetText(f, "Canvas/Side/HP"), Tween<ScaleTo>(f, Go("Canvas/Side/HP/Bar")));
            AddBlock(f, "UpdateUI_Damage", SetText(f, "Canvas/Side/Damage"));
            AddBlock(f, "UpdateUI_Gold", SetText(f, "Canvas/Side/Gold"), SetText(f, "Canvas/Shop/Gold"));
            AddBlock(f, "UpdateUI_Relations", Bars(f, "Canvas/Side/Relations"));
            AddBlock(f, "UpdateUI_CreationRelation", Bars(f, "Canvas/Creation/Relations"));
            AddBlock(f, "UpdateUI_Reputations", SetText(f, "Canvas/Side/Reputations/Renown"),
                Tween<ScaleTo>(f, Go("Canvas/Side/Reputations/RenownBar")), Tween<ScaleTo>(f, Go("Canvas/Side/Reputations/FameBar")),
                SetText(f, "Canvas/Side/Reputations/Morality"), Tween<ScaleTo>(f, Go("Canvas/Side/Reputations/MoralityBar")),
                SetText(f, "Canvas/Side/Reputations/Honor"), Tween<ScaleTo>(f, Go("Canvas/Side/Reputations/HonorBar")));
            AddBlock(f, "UpdateUI_Trinket", SetText(f, "Canvas/Side/Trinket"));
            GameObject camera = Go("Cameras/Main");
            // The camera's "moving" bool is set before the move and rotate tweens. GoToLocation
            // uses the same three commands but sets the bool last.
            AddBlock(f, "CameraMovement", AnimBool(f, camera.GetComponent<Animator>(), "moving"),
                Tween<MoveTo>(f, camera), Tween<RotateTo>(f, camera));
            AddBlock(f, "BalanceBars");
            // Empty blocks named after the messages they answer.
            foreach (string message in new[] { "attack_anim", "hit_anim", "victory_anim", "fail_anim", "death_anim" })
                OnMessage(f, message);
            return f;
        }

        static Command[] Bars(Flowchart f, string path)
        {
            // Yields two commands per faction, a text and its bar's ScaleTo, interleaved by index.
            // With two factions under "P" the list is P/0, P/0/Bar, P/1, P/1/Bar.
            return Enumerable.Range(0, Background.Factions.Length)
                .SelectMany(i => new Command[] { SetText(f, path + "/" + i), Tween<ScaleTo>(f, Go(path + "/" + i + "/Bar")) }).ToArray();
        }

        static Flowchart BuildQuestFlowchart()
        {
            Flowchart f = NewFlowchart("QuestFlowchart");
            GameObject camera = Go("Cameras/Main");
            AddBlock(f, "GoToLocation", Tween<MoveTo>(f, camera), Tween<RotateTo>(f, camera), AnimBool(f, camera.GetComponent<Animator>(), "moving"));
            // Empty message blocks that exist so those messages have a block to reach.
            foreach (string message in new[] { "QuestSucceeded", "QuestFailed", "ValidateName" })
                OnMessage(f, message);
            // The death screen takes the quest's place.
            GameObject death = Go("Canvas/Death", false), questCanvas = Go("Canvas/Quest");
            InvokeEvent dead = f.gameObject.AddComponent<InvokeEvent>();
            dead.staticEvent.AddListener(() => { death.SetActive(true); questCanvas.SetActive(false); });
            OnMessage(f, "Dead").commandList.Add(dead);
            SetText end = SetText(f, "Canvas/EndGame/Text");
            // The EndGame block sets a fixed message on the end-game text.
            end.text = new StringData("The board is empty: no quest is left for you.");
            OnMessage(f, "EndGame").commandList.Add(end);
            return f;
        }

        static CharacterMouseInteraction BuildCameras()
        {
            // All five cameras get the same set of five image effects.
            foreach (string cam in new[] { "Main", "MainZoom", "Map", "Inn", "Character" })
            {
                GameObject c = Go("Cameras/" + cam);
                c.GetComponent<Camera>();
                c.AddComponent<VignetteAndChromaticAberration>();
                c.AddComponent<SunShafts>();
                c.AddComponent<ScreenSpaceAmbientOcclusion>();
                c.AddComponent<ScreenSpaceAmbientObscurance>();
                c.AddComponent<Antialiasing>();
            }
            // The two preview cameras and their parent start inactive; the Preview object also
            // receives its own Camera through C.
            C<Camera>("Cameras/Preview/leaderboard_camera", false);
            C<Camera>("Cameras/Preview/stats_camera", false);
            Go("Cameras/Preview", false);
            // The character spot stays inactive until its interaction knows its camera and camera
            // set, then it is switched on.
            GameObject spot = Holder("World/CharacterSpot");
            CharacterMouseInteraction interaction = spot.AddComponent<CharacterMouseInteraction>();
            interaction.targetCamera = C<Camera>("Cameras/Preview");
            interaction.cameraSet = Go("Cameras/Preview");
            spot.SetActive(true);
            return interaction;
        }

        static void WireGameManager(GameManager gm, InfoPopup popup, CharacterController charCtrl, ShopController shop, Flowchart tmp)
        {
            gm.graphicRaycaster = C<GraphicRaycaster>("Canvas");
            // Three profile slots, each with a text and an erase button. The buttons are created
            // here but not handed to GameManager.
            gm.TxtProfileInfos = Many(3, i => Txt("Canvas/Menu/Profiles/Slot" + i + "/Text"));
            for (int i = 0; i < 3; i++) C<Button>("Canvas/Menu/Profiles/Slot" + i + "/Erase");
            gm._infoPopup = popup;
            gm.charCtrl = charCtrl;
            gm.shopCtrl = shop;
            gm.TmpUtils = tmp;
            gm.immersive = C<Toggle>("Canvas/Menu/Immersive");
            // The toggle starts on, so the "Yes" label is shown and the "No" label is hidden to
            // match.
            gm.immersive.isOn = true;
            gm.TxtImmersiveYes = Go("Canvas/Menu/Immersive/Yes");
            gm.TxtImmersiveNo = Go("Canvas/Menu/Immersive/No", false);
            gm.SavingIcon = Go("Canvas/Saving", false);

            gm.canvas = Go("Canvas/Quest", false);
            gm.interactionDescription = Txt("Canvas/Quest/Description");
            // Four option buttons. Each gets a hover-transparency component using its own image,
            // and WireOptions later collects these.
            Button[] opts = Many(4, i => C<Button>("Canvas/Quest/Options/opt" + i));
            gm.opt0 = opts[0]; gm.opt1 = opts[1]; gm.opt2 = opts[2]; gm.opt3 = opts[3];
            foreach (Button b in opts) b.gameObject.AddComponent<HoverChangeTransparency>().publicRefImage = b.image;
            IntersWithKeyboard keys = Go("Canvas/Quest/Options").AddComponent<IntersWithKeyboard>();
            // The keyboard navigator's private fields get the option objects in order opt0 to
            // opt3, plus the current EventSystem.
            Set(keys, "Interactions", opts.Select(b => b.gameObject).ToArray());
            Set(keys, "EvSys", EventSystem.current);
            gm.intersKeyboard = keys;
            gm.DebugLabels = Go("Canvas/Quest/DebugLabels", false);
            gm.DebugSituationId = Txt("Canvas/Quest/DebugLabels/Situation");
            gm.DebugInteractionIds = Many(4, i => Txt("Canvas/Quest/DebugLabels/Option" + i));
            gm.SuccPopupSprite = Go("Canvas/Quest/Branch/Success", false);
            gm.FailPopupSprite = Go("Canvas/Quest/Branch/Fail", false);
            gm.ModifiersPanel = Go("Canvas/Quest/Modifiers");
            gm.BuffTemplate = Go("Canvas/Quest/Modifiers/Buff", false);
            gm.DebuffTemplate = Go("Canvas/Quest/Modifiers/Debuff", false);
            gm.DmgRedIcon = Go("Canvas/Quest/DamageReduction", false);
            gm.SpecialButton = C<Button>("Canvas/Quest/Special");
            gm.SpecialButton.gameObject.AddComponent<UIFX_Bump>();
            gm.SpecialBGButton = C<Button>("Canvas/Quest/SpecialBackground");
            gm.SpecialDescription = Txt("Canvas/Quest/SpecialPanel/Description");
            gm.specialAnimator = C<Animator>("Canvas/Quest/SpecialPanel");
            // These arrays are sized to the background and faction counts so that scripts can
            // index them by those numbers.
            gm.SpecialSprites = Blanks<Sprite>("Special", Background.Backgrounds.Length);
            gm.FactionSprites = Blanks<Sprite>("Faction", Background.Factions.Length);

            gm.CombatUI = C<Animator>("Canvas/Quest/Fight");
            gm.CRTemplate = Go("Canvas/Quest/Fight/Rating/Star", false);
            // Four effectiveness sprites, named Effectiveness0 to Effectiveness3.
            gm.EffectivenessSprites = Blanks<Sprite>("Effectiveness", 4);
            gm.WeaknessIcon = C<Image>("Canvas/Quest/Fight/Weakness", false).gameObject;
            gm.enemyHPBar = Go("Canvas/Quest/Fight/EnemyHP/Bar").transform;
            gm.BoundaryDamageContainer = Go("Canvas/Quest/Fight/Boundary", false);
            gm.BoundaryDamage = C<Image>("Canvas/Quest/Fight/Boundary/Damage");
            gm.CameraMap = C<Camera>("Cameras/Map");
            gm.tempAlertGO = Go("Canvas/Board/ScrollPanel/Panel/TempAlert", false);

            gm.BtnComSkill = C<Button>("Canvas/Side/CommonerSkill", false).gameObject;
            gm.ComSkillNotification = Go("Canvas/Side/CommonerSkill/Notification", false);
            gm.ModalComSkill = Go("Canvas/CommonerSkill", false);
            gm.BtnComSkillDone = C<Button>("Canvas/CommonerSkill/Done");
            gm.TogNewBackground = C<ToggleGroup>("Canvas/CommonerSkill/Backgrounds");
            // Background 0 gets no toggle; each other background's toggle joins the shared group.
            for (int bg = 1; bg < Background.Backgrounds.Length; bg++)
            {
                Toggle toggle = C<Toggle>("Canvas/CommonerSkill/Backgrounds/" + bg);
                toggle.group = gm.TogNewBackground;
                // Copies the loop variable so each listener keeps its own index; the listeners
                // share the one loop variable, which has reached the background count by the time
                // they run.
                int choice = bg;
                toggle.onValueChanged.AddListener(on =>
                {
                    // Switching a toggle off does nothing. Switching one on enables Done and shows
                    // that background's description.
                    if (!on) return;
                    gm.BtnComSkillDone.interactable = true;
                    gm.SetCommSkillSelectedBgDescription(choice);
                });
            }
            gm.CommBgDescr = Txt("Canvas/CommonerSkill/Description");

            gm.RetirementQuestCompleted = Txt("Canvas/Retirement/Completed");
            gm.RetiriementDaysElapsed = Txt("Canvas/Retirement/Days");
            gm.StatsInfo = Txt("Canvas/Retirement/Stats/Text");
            gm.Scroll_StatsInfo = C<Scrollbar>("Canvas/Retirement/Stats/ScrollBar");
            gm.RetirementShareFB = Go("Canvas/Retirement/ShareFB");
            gm.RetirementToLeaderboard = C<Toggle>("Canvas/Retirement/ToLeaderboard");
            gm.MdlRetirementError = Go("Canvas/Retirement/Error", false);
        }

        static void WireQuestBoard(QuestManager questManager)
        {
            // Five 2 by 1 colliders placed at x = 0, 3, 6, 9 and 12, so neighbours leave a
            // one-unit gap; for example, region 2 spans x = 5 to 7.
            questManager.BoardRegions = Many(5, i =>
            {
                BoxCollider region = C<BoxCollider>("Board/Region" + i);
                region.size = new Vector3(2, 1, 0);
                region.transform.position = new Vector3(i * 3, 0, 0);
                return region;
            });
            GameObject scroll = Prefab("Scroll");
            // The scroll prefab's "Highlight" child is handed to the mouse-event component and
            // starts hidden.
            scroll.AddComponent<QuestScrollMouseEvent>().Highlight = scroll.transform.Find("Highlight").gameObject;
            scroll.transform.Find("Highlight").gameObject.SetActive(false);
            questManager.ScrollModel = new[] { scroll };
            questManager.ScrollPanelContainer = Go("Canvas/Board/ScrollPanel", false);
            Go("Canvas/Board/ScrollPanel/Panel");
            questManager.QuestScrollUI = C<Image>("Canvas/Board/ScrollPanel/Panel/Scroll");
            questManager.ButtonsToHide = new[] { Go("Canvas/Board/Menu") };
            questManager.BaseQuestScrollsImg = Blanks<Sprite>("QuestScroll", 2);
        }

        static void WireTutorials(TutorialManager tutorials)
        {
            tutorials.Header = Go("Canvas/Tutorial/Header", false);
            // The tutorial count is one less than the number of Stage names, so with six names the
            // tutorials are indexed 0 to 4.
            int stages = Enum.GetNames(typeof(TutorialManager.Stage)).Length - 1;
            tutorials.Tutorials = Many(stages, i =>
            {
                GameObject panel = Go("Canvas/Tutorial/Stage" + i + "/Panel0", false);
                // Stage i's text object is named 100 + i, so stage 3 uses "Loc_Text/103".
                Go("Canvas/Tutorial/Stage" + i + "/Panel0/Loc_Text/" + (100 + i));
                return new TutorialManager.Tutorial
                {
                    Panels = new[] { panel },
                    BtnsToHandle = new Button[0],
                    GosToHandle = new GameObject[0],
                    PauseGame = i == (int)TutorialManager.Stage.Fight,
                };
            });
        }

        static void WireBulletinAndDiary(Bulletin bulletin, Diary diary)
        {
            bulletin.sparks = Many(3, i => Go("Canvas/Side/Bulletin/Spark" + i, false));
            GameObject template = C<Button>("Canvas/Bulletin/List/Template", false).gameObject;
            template.transform.Find("img_new");
            bulletin.BtnTemplate = template;
            bulletin.ContentPage = Go("Canvas/Bulletin/Article", false);
            bulletin.header = Txt("Canvas/Bulletin/Article/Header");
            bulletin.description = Txt("Canvas/Bulletin/Article/Description");
            bulletin.DropcapIM = C<Image>("Canvas/Bulletin/Article/Dropcap/Image").gameObject;
            // FirstLetter is the Image on the same object as DropcapIM, and DropcapTX is the
            // object of FirstLetterTx, so each pair refers to one object.
            bulletin.FirstLetter = bulletin.DropcapIM.GetComponent<Image>();
            bulletin.FirstLetterTx = Txt("Canvas/Bulletin/Article/Dropcap/Text");
            bulletin.DropcapTX = bulletin.FirstLetterTx.gameObject;
            // Thirty-six sprites, named Dropcap0 to Dropcap35.
            bulletin.Dropcaps = Blanks<Sprite>("Dropcap", 36);

            diary.BtnTemplate = C<Button>("Canvas/Diary/List/Template", false).gameObject;
            diary.description = Txt("Canvas/Diary/Description");
        }

        static void WireAchievements(AchievementManager achievements)
        {
            GameObject panel = Go("Canvas/Achievement");
            Animator animator = panel.GetComponent<Animator>();
            // The "do" trigger leads to the two-second "Doing" state, and "reset" maps to an empty
            // target.
            animator.States["Doing"] = new Animator.State { Name = "Doing", Length = 2f };
            animator.TriggerTargets["do"] = "Doing";
            animator.TriggerTargets["reset"] = string.Empty;
            Txt("Canvas/Achievement/pnl_Achievement/txt_Achievement");
            achievements.AchievementPanel = panel;
        }

        static void WireRetirement(TitleManager titles, Leaderboard leaderboard, Memorial memorial, CharacterController charCtrl, CharacterMouseInteraction preview)
        {
            // TitleManager and Leaderboard are given one shared title dropdown.
            Dropdown title = C<Dropdown>("Canvas/Retirement/Title");
            Go("Canvas/Retirement/Title/Placeholder");
            titles.ddPlayerTitle = title;

            leaderboard.ddPlayerTitle = title;
            leaderboard.charCtrl = charCtrl;
            leaderboard.cameraInteractionScript = preview;
            leaderboard.playerPreview = Go("Cameras/Preview", false);
            leaderboard.playerName = C<InputField>("Canvas/Retirement/Name");
            leaderboard.playerBiography = C<InputField>("Canvas/Retirement/Biography");
            leaderboard.Txt_BioMaxLength = Txt("Canvas/Retirement/BiographyLeft");
            leaderboard.DoSend = C<Toggle>("Canvas/Retirement/Send/DoSend");
            leaderboard.ShareFB = C<Toggle>("Canvas/Retirement/Send/Share");
            leaderboard.LblConnectionError = Go("Canvas/Retirement/Send/ConnectionError", false);
            leaderboard.BtnsToValidate = new[] { C<Button>("Canvas/Retirement/Send/Retire") };
            leaderboard.BtnTemplate = C<Button>("Canvas/Leaderboard/List/Template", false).gameObject;
            leaderboard.ScoreTitle = Txt("Canvas/Leaderboard/ScoreTitle");
            leaderboard.PlayerCountText = Txt("Canvas/Leaderboard/PlayerCount");
            leaderboard.CharacterNameAndTitle = Txt("Canvas/Leaderboard/Entry/NameAndTitle");
            leaderboard.reputations = Go("Canvas/Leaderboard/Entry/Reputations", false);
            leaderboard.renTooltip = Txt("Canvas/Leaderboard/Entry/Reputations/Renown");
            leaderboard.renBar = Go("Canvas/Leaderboard/Entry/Reputations/RenownBar");
            leaderboard.renLevel = Txt("Canvas/Leaderboard/Entry/Reputations/RenownLevel");
            // Fame, morality and honour use coloured balance bars, while renown uses a plain
            // object.
            leaderboard.famBar = Bar("Canvas/Leaderboard/Entry/Reputations/FameBar");
            leaderboard.morTooltip = Txt("Canvas/Leaderboard/Entry/Reputations/Morality");
            leaderboard.morBar = Bar("Canvas/Leaderboard/Entry/Reputations/MoralityBar");
            leaderboard.honTooltip = Txt("Canvas/Leaderboard/Entry/Reputations/Honor");
            leaderboard.honBar = Bar("Canvas/Leaderboard/Entry/Reputations/HonorBar");
            leaderboard.gold = Txt("Canvas/Leaderboard/Entry/Reputations/Gold");
            leaderboard.days = Txt("Canvas/Leaderboard/Entry/Reputations/Days");
            leaderboard.SteamUserBtn = C<Button>("Canvas/Leaderboard/Entry/SteamUser", false);
            leaderboard.SteamUserTxt = Txt("Canvas/Leaderboard/Entry/SteamUser/Text");
            leaderboard.helm = C<Toggle>("Canvas/Leaderboard/Entry/Helm");
            leaderboard.Btn_OpenBiography = C<Button>("Canvas/Leaderboard/Entry/OpenBiography");
            leaderboard.Pnl_Biography = Go("Canvas/Leaderboard/Biography", false);
            leaderboard.Scrl_Biography = C<Scrollbar>("Canvas/Leaderboard/Biography/ScrollBar");
            leaderboard.Txt_BioDescr = Txt("Canvas/Leaderboard/Biography/Text");
            leaderboard.Txt_BioName = Txt("Canvas/Leaderboard/Biography/Name");
            leaderboard.Txt_BioTitle = Txt("Canvas/Leaderboard/Biography/Title");
            leaderboard.bgEmblems = Blanks<Sprite>("Emblem", Background.Backgrounds.Length);
            leaderboard.playerBg = C<Image>("Canvas/Leaderboard/Entry/Background");
            // One slot emblem per profile, PROFILE_AMOUNT in all.
            leaderboard.slotEmblems = Blanks<Sprite>("Slot", ProfileManager.PROFILE_AMOUNT);
            leaderboard.slotImage = C<Image>("Canvas/Leaderboard/Entry/Slot");
            foreach (string filter in new[] { "Renown", "Fame", "Morality", "Honor" })
            {
                // Each filter has asc and desc markers, and both start hidden.
                Go("Canvas/Leaderboard/Filters/" + filter + "/asc", false);
                Go("Canvas/Leaderboard/Filters/" + filter + "/desc", false);
            }
            leaderboard.BtnFilterRenown = C<Button>("Canvas/Leaderboard/Filters/Renown");
            leaderboard.BtnFilterFame = C<Button>("Canvas/Leaderboard/Filters/Fame");
            leaderboard.BtnFilterMorality = C<Button>("Canvas/Leaderboard/Filters/Morality");
            leaderboard.BtnFilterHonor = C<Button>("Canvas/Leaderboard/Filters/Honor");
            leaderboard.TglFilterMine = C<Toggle>("Canvas/Leaderboard/Filters/Mine");

            memorial.charCtrl = charCtrl;
            memorial.charaName = C<InputField>("Canvas/Death/Name");
            // The memorial's only validated button is "Remember" on the death canvas.
            memorial.BtnsToValidate = new[] { C<Button>("Canvas/Death/Remember") };
        }

        /// A reputation bar, green above zero and red below.
        static GameObject Bar(string path)
        {
            // The bar is held inactive while its axis and colours are set, then activated so it
            // wakes fully configured. Holder deactivates an existing object at the path too.
            GameObject bar = Holder(path);
            BalanceColorBar balance = bar.AddComponent<BalanceColorBar>();
            balance.axis = BalanceColorBar.Axis.Y;
            balance.Positive = Color.green;
            balance.Negative = Color.red;
            bar.SetActive(true);
            return bar;
        }

        static void WireOptions(OptionsManager options, GameManager gm)
        {
            const string o = "Canvas/Options/";
            options.SFX_Level = C<Slider>(o + "SFX/Level");
            options.SFX_Mute = C<Toggle>(o + "SFX/Mute");
            options.BGM_Level = C<Slider>(o + "BGM/Level");
            options.BGM_Mute = C<Toggle>(o + "BGM/Mute");
            options.Ambient_Level = C<Slider>(o + "Ambient/Level");
            options.Ambient_Mute = C<Toggle>(o + "Ambient/Mute");
            options.Overall_Dropdown = C<Dropdown>(o + "Quality");
            options.AntiAliasing_Dropdown = C<Dropdown>(o + "AntiAliasing");
            options.SSAO_Toggle = C<Toggle>(o + "AmbientOcclusion");
            options.PostProc_Toggle = C<Toggle>(o + "PostProcessing");
            options.Resolutions_Dropdown = C<Dropdown>(o + "Resolution");
            options.Fullscreen_Toggle = C<Toggle>(o + "Fullscreen");
            options.Transparency_Slider = C<Slider>(o + "Transparency");
            options.CameraMov_Toggle = C<Toggle>(o + "CameraMovement");
            options.OptLights_Toggle = C<Toggle>(o + "Lights");
            // These defaults are set before the listeners below are added, so the initial values
            // trigger none of the audio listeners.
            options.SSAO_Toggle.isOn = options.PostProc_Toggle.isOn = options.OptLights_Toggle.isOn = options.CameraMov_Toggle.isOn = true;
            options.SFX_Level.value = options.BGM_Level.value = options.Ambient_Level.value = options.Transparency_Slider.value = 1f;
            options.OptionalLights = Many(2, i => { GameObject l = Go("World/Lights/Optional" + i); l.GetComponent<Light>(); return l; });
            // Reads the hover components that WireGameManager added to the four option buttons, so
            // it must run after that method.
            options.TransparentControls = new[] { gm.opt0, gm.opt1, gm.opt2, gm.opt3 }.Select(b => b.GetComponent<HoverChangeTransparency>()).ToArray();
            // One button per Language name, in enum order.
            options.LanguageButtons = Enum.GetNames(typeof(Language)).Select(l => C<Button>(o + "Languages/" + l)).ToArray();
            // The scene's own listeners: the audio controls drive the audio sources, and each
            // language button also switches the localised texts, images and sounds.
            AudioSource sfx = C<AudioSource>("AudioSFX"), bgm = C<AudioSource>("AudioBGM"), ambient = C<AudioSource>("AudioAmbient");
            // Each level slider drives its source's volume and each mute toggle drives its mute
            // flag.
            options.SFX_Level.onValueChanged.AddListener(v => sfx.volume = v);
            options.SFX_Mute.onValueChanged.AddListener(v => sfx.mute = v);
            options.BGM_Level.onValueChanged.AddListener(v => bgm.volume = v);
            options.BGM_Mute.onValueChanged.AddListener(v => bgm.mute = v);
            options.Ambient_Level.onValueChanged.AddListener(v => ambient.volume = v);
            options.Ambient_Mute.onValueChanged.AddListener(v => ambient.mute = v);
            // Buttons are paired with these names by index. The Language enum must list its
            // members in this order and hold no more than eight, or indexing leanNames fails.
            string[] leanNames = { "English", "Italian", "German", "French", "Spanish", "Portuguese", "Polish", "Russian" };
            for (int i = 0; i < options.LanguageButtons.Length; i++)
            {
                // Copied per iteration so each button's listener keeps its own language.
                string language = leanNames[i];
                options.LanguageButtons[i].onClick.AddListener(() => LeanLocalization.SetLanguage(language));
            }
            BuildLocalized(leanNames);
            options.MainCamera = Go("Cameras/Main");
            options.MainZoomCamera = Go("Cameras/MainZoom");
            options.CharacterCamera = Go("Cameras/Character");
            options.InnCamera = Go("Cameras/Inn");
            options.MapCamera = Go("Cameras/Map");
        }

        static void BuildLocalized(string[] languages)
        {
            Go("LeanLocalization").AddComponent<LeanLocalization>();
            // Phrases is reached through the type and cleared first, so building the scene again
            // starts from these four phrases only.
            LeanLocalization.Phrases.Clear();
            // Indexed in step with the language list, one title per language.
            string[] titles = { "The Quest Board", "La bacheca delle missioni", "Das Auftragsbrett", "Le tableau des quêtes", "El tablón de misiones", "O quadro de missões", "Tablica zadań", "Доска заданий" };
            LeanLocalization.Phrases.Add(Phrase("MenuTitle", languages, i => new LeanTranslation { Text = titles[i] }));
            // The flag, sign and greeting are named per language; for example, "flag_English".
            LeanLocalization.Phrases.Add(Phrase("Flag", languages, i => new LeanTranslation { Object = new Sprite { name = "flag_" + languages[i] } }));
            LeanLocalization.Phrases.Add(Phrase("InnSign", languages, i => new LeanTranslation { Object = new Sprite { name = "sign_" + languages[i] } }));
            LeanLocalization.Phrases.Add(Phrase("Greeting", languages, i => new LeanTranslation { Object = new AudioClip { name = "greeting_" + languages[i] } }));
            Localized<LeanLocalizedText>("Canvas/Menu/Title", "MenuTitle");
            Localized<LeanLocalizedImage>("Canvas/Options/Flag", "Flag");
            Localized<LeanLocalizedSpriteRenderer>("World/InnSign", "InnSign");
            Localized<LeanLocalizedAudioSource>("World/Innkeeper", "Greeting");
        }

        static LeanPhrase Phrase(string name, string[] languages, Func<int, LeanTranslation> translation)
        {
            var phrase = new LeanPhrase { Name = name };
            for (int i = 0; i < languages.Length; i++)
            {
                LeanTranslation t = translation(i);
                // The language is written after the factory runs, so it overrides any language the
                // factory set.
                t.Language = languages[i];
                phrase.Translations.Add(t);
            }
            return phrase;
        }

        static void Localized<T>(string path, string phrase) where T : LeanLocalizedBehaviour
        {
            // The localized component is added while the object is inactive and gets its phrase
            // name before it wakes.
            GameObject go = Holder(path);
            go.AddComponent<T>().PhraseName = phrase;
            go.SetActive(true);
        }

        static void WireStats(StatsManager stats, CharacterController charCtrl, CharacterMouseInteraction preview)
        {
            const string s = "Canvas/CharacterSheet/";
            // One unlock entry per faction and one per race, indexed by their numbers.
            stats.RelationUnlocks = Many(Background.Factions.Length, i => Unlock(s + "Relations/" + i));
            stats.RaceUnlocks = Many(Race.Races.Length, i => Unlock(s + "Races/" + i));
            stats.Attributes = new[] { Txt(s + "Power"), Txt(s + "Wit"), Txt(s + "Cunning") };
            stats.Reputations = new[] { Txt(s + "Renown"), Txt(s + "Fame"), Txt(s + "Morality"), Txt(s + "Honor") };
            stats.TxtRenownLevel = Txt(s + "RenownLevel");
            stats.CharacterDmg = Txt(s + "Damage");
            stats.CharacterHealth = Txt(s + "HP");
            stats.CharacterTrinket = Txt(s + "Trinket");
            stats.CharacterGold = Txt(s + "Gold");
            stats.CharacterDays = Txt(s + "Days");
            stats.CharacterDmgRed = Txt(s + "DamageReduction");
            stats.CharacterBackground = C<Image>(s + "Background");
            stats.Helm = C<Toggle>(s + "Helm");
            // The helm toggle starts on.
            stats.Helm.isOn = true;
            stats.StatsPanel = Go(s + "Stats");
            // The stats text and scrollbar are created so that the panel has them; StatsManager
            // holds only the panel.
            Txt(s + "Stats/ScrollRect/Layout/Text");
            C<Scrollbar>(s + "Stats/ScrollBar");
            stats.ModifiersPanel = Go(s + "Modifiers");
            stats.BuffTemplate = Go(s + "Modifiers/Buff", false);
            stats.DebuffTemplate = Go(s + "Modifiers/Debuff", false);
            stats.playerPreview = Go("Cameras/Preview", false);
            stats.cameraInteractionScript = preview;
            stats.charCtrl = charCtrl;

        }

        static GameObject Unlock(string path)
        {
            // Builds an unlock entry: a locked image that is shown, unlocked and ultimate images
            // that are hidden, a value text and a tooltip text. The entry's parent object is
            // returned.
            Go(path + "/img_locked");
            C<Image>(path + "/img_unlocked", false);
            Go(path + "/img_ultimate", false);
            Txt(path + "/txt_value");
            Txt(path + "/Tooltip/Text");
            return Go(path);
        }

        static void WireHooks(FungusHooks hooks, Flowchart quest, Flowchart utils)
        {
            hooks.QuestFlowchart = quest;
            hooks.UtilsFlowchart = utils;
            hooks.BtnContinue = Go("Canvas/Menu/Continue", false);
            hooks.Days = Txt("Canvas/Side/Days");
            // The renown level text starts as "1".
            hooks.TxtRenownLevel = Txt("Canvas/Side/Reputations/RenownLevel", "1");
            hooks.LblPowerSideStats = Txt("Canvas/Side/Power");
            hooks.LblWitSideStats = Txt("Canvas/Side/Wit");
            hooks.LblCunningSideStats = Txt("Canvas/Side/Cunning");
            hooks.PowerTips = Many(2, i => Txt("Canvas/Side/Power/Tip" + i));
            hooks.WitTips = Many(2, i => Txt("Canvas/Side/Wit/Tip" + i));
            hooks.CunningTips = Many(2, i => Txt("Canvas/Side/Cunning/Tip" + i));
            hooks.UltimateSidePanelIcons = Many(Background.Backgrounds.Length, i => Go("Canvas/Side/Masteries/" + i, false));
            // Keeps the length the component's array already has and fills each slot with a
            // location transform; a length of 4 gives World/Locations/0 to 3.
            hooks.locations = Many(hooks.locations.Length, i => Go("World/Locations/" + i).transform);

            const string r = "Canvas/Recap/";
            hooks.RecapDescription = Txt(r + "Description");
            hooks.RecapReward = Txt(r + "Reward");
            // Eighteen change lines, each made hidden, named 0 to 17.
            hooks.RecapTexts = Many(18, i => { GameObject t = C<Text>(r + "Changes/" + i).gameObject; t.SetActive(false); return t; });
            hooks.GoldRecap = Go(r + "Changes/Gold", false);
            hooks.EndRecap = C<Button>(r + "End");
            Animator unlock = C<Animator>(r + "Unlock");
            // "fade_in" enters the half-second UnlockFadeIn state, which names UnlockShown as its
            // next state. "fade_out" enters UnlockFadeOut, and "reset" maps to an empty target.
            unlock.States["UnlockFadeIn"] = new Animator.State { Name = "UnlockFadeIn", Length = 0.5f, Next = "UnlockShown" };
            unlock.States["UnlockFadeOut"] = new Animator.State { Name = "UnlockFadeOut", Length = 0.5f };
            unlock.TriggerTargets["fade_in"] = "UnlockFadeIn";
            unlock.TriggerTargets["fade_out"] = "UnlockFadeOut";
            unlock.TriggerTargets["reset"] = string.Empty;
            hooks.UnlockAnimator = unlock;
            hooks.UnlockTitle = Txt(r + "Unlock/Title");
            hooks.UnlockImage = C<Image>(r + "Unlock/Image");
            hooks.UnlockText = Txt(r + "Unlock/Panel/Text");
            hooks.UnlockDescr = Txt(r + "Unlock/Description");
            hooks.DeathDescription = Txt("Canvas/Death/Description");
            hooks.InteractionToDeath = Go("Canvas/Death/Cause", false);
            Txt("Canvas/Death/Cause/Text");
            hooks.damageUI = C<Animator>("Canvas/Quest/Fight/DamageFlash");
            hooks.bloodStains = Many(2, i => C<Animator>("Canvas/Quest/Fight/Blood" + i));
        }

        static void WireCharacter(CharacterController charCtrl, Flowchart main, CharacterMouseInteraction preview)
        {
            const string c = "Canvas/Creation/";
            charCtrl.flo_main = main;
            charCtrl.cameraInteractionScript = preview;
            charCtrl.cameraSpot = Go("World/CharacterSpot").transform;
            charCtrl.TxtRaceTitle = Txt(c + "Race/Title");
            charCtrl.TxtRaceInfo = Txt(c + "Race/Info");
            charCtrl.TxtRaceLocked = Go(c + "Race/Locked", false);
            charCtrl.TxtBgTitle = Txt(c + "Background/Title");
            charCtrl.TxtBgInfo = Txt(c + "Background/Info");
            charCtrl.TxtBgLocked = Go(c + "Background/Locked", false);
            charCtrl.TxtPaperdollBgName = Txt("Canvas/Side/BackgroundName");
            charCtrl.BackgroundButtons = Many(Background.Backgrounds.Length, i => C<Button>(c + "Backgrounds/" + i));
            charCtrl.BackgroundActiveButtons = Many(Background.Backgrounds.Length, i => C<Image>(c + "Backgrounds/" + i + "/Active"));
            charCtrl.BackgroundIcons = Many(Background.Backgrounds.Length, i => Go("Canvas/Side/BackgroundIcons/" + i, false));
            charCtrl.beardButtons = Many(2, i => C<Button>(c + "Beard/" + (i == 0 ? "Previous" : "Next")));
            charCtrl.BtnDone = C<Button>(c + "Done");
            // Race names are lowercased to form prefab names, with "female" appended for the
            // female model, so a name "Abc" uses prefabs "abc" and "abcfemale".
            string[] races = Race.Names.Select(n => n.ToLower()).ToArray();
            charCtrl.maleCharactersPrefabs = races.Select(n => Prefab(n)).ToArray();
            charCtrl.femaleCharactersPrefabs = races.Select(n => Prefab(n + "female")).ToArray();
            charCtrl.maleHairStyles = Many(2, i => Prefab("hair_short" + i));
            charCtrl.femaleHairStyles = Many(2, i => Prefab("hair_long" + i));
            charCtrl.maleBeardStyles = Many(2, i => Prefab("beard" + i));
            // Four skin colours per race and four hair colours.
            charCtrl.SkinColorChanger = ColorChanger("World/SkinColors", Race.Races.Length * 4);
            charCtrl.HairColorChanger = ColorChanger("World/HairColors", 4);

            // The name field is held inactive until the input field, validator and done-button
            // updater are all attached. The updater reads the same InputField and the main
            // flowchart.
            GameObject name = Go(c + "Name", false);
            name.AddComponent<InputField>();
            ValidateCharName validate = name.AddComponent<ValidateCharName>();
            validate.SubmitField = C<Button>(c + "Continue").gameObject;
            UpdateDoneButton done = name.AddComponent<UpdateDoneButton>();
            done.MainFC = main;
            done.t = name.GetComponent<InputField>();
            name.SetActive(true);
        }

        static Alvadex_MeshColorChanger ColorChanger(string path, int colors)
        {
            GameObject go = Holder(path);
            Alvadex_MeshColorChanger changer = go.AddComponent<Alvadex_MeshColorChanger>();
            // Record i gets ID i and a red value of 0.2 × (i mod 5), so i = 4 gives 0.8 and i = 5
            // starts again at 0; green and blue stay 0.5 and 0.3.
            changer.ColorAssociation = Many(colors, i => new Alvadex_MeshColorChanger.CoupleRecord { ID = i, Color = new Color(0.2f * (i % 5), 0.5f, 0.3f) });
            go.SetActive(true);
            return changer;
        }

        static void WireShop(ShopController shop, Flowchart equip)
        {
            const string s = "Canvas/Shop/";
            shop.flo_equip = equip;
            shop.AtkPreview = Go(s + "Preview/Damage", false);
            shop.DefPreview = Go(s + "Preview/HP", false);
            shop.RedPreview = Go(s + "Preview/DamageReduction", false);
            shop.PowPreview = Go(s + "Preview/Power", false);
            shop.WitPreview = Go(s + "Preview/Wit", false);
            shop.CunPreview = Go(s + "Preview/Cunning", false);
            shop.itemDescription = Txt(s + "Description");
            shop.weaponNote = Txt(s + "WeaponNote");
            shop.buyButton = C<Button>(s + "Buy", false).gameObject;
            Txt(s + "Buy/Text");
            shop.armorPrefabs = new[] { "leather", "leather_studded", "robe", "chainmail" }.Select(n => Prefab(n)).ToArray();
            // Six weapon prefabs, with "bow" appended last at index 6. The bow is built with its
            // Weapon, Projectile and Back children.
            shop.weaponPrefabs = new[] { "sword", "sword_long", "mace", "staff", "buckler", "tower" }.Select(n => Prefab(n))
                .Concat(new[] { Prefab("bow", "Weapon", "Projectile", "Back") }).ToArray();
            shop.trinketPrefabs = new[] { "lucky_charm", "amulet" }.Select(n => Prefab(n)).ToArray();
            shop.potionPrefabs = new[] { "flask_red", "flask_blue" }.Select(n => Prefab(n)).ToArray();
            // Each list name builds paths such as "Canvas/Shop/Armors/List" and private field
            // names such as shopArmorList, shopArmorListScrollbar and shopArmorItemTemplate.
            // Renaming one of those fields makes the matching Set call throw.
            foreach (string list in new[] { "Armor", "Weapon", "Shield", "Trinket", "Potion" })
            {
                GameObject items = Go(s + list + "s/List");
                GameObject template = C<Button>(s + list + "s/List/Template", false).gameObject;
                Txt(s + list + "s/List/Template/Text");
                // Each item template carries both a "Text" and a "Text (1)" label.
                Txt(s + list + "s/List/Template/Text (1)");
                Scrollbar bar = C<Scrollbar>(s + list + "s/ScrollBar");
                Set(shop, "shop" + list + "List", items);
                Set(shop, "shop" + list + "ListScrollbar", bar);
                Set(shop, "shop" + list + "ItemTemplate", template);
            }
            // Two colour records for trinkets and potions, plus a single shared material.
            shop.TrinketPotionColorChanger = ColorChanger("World/ItemColors", 2);
            shop.PotionTrinketMaterials = new[] { new Material { name = "ItemColor" } };
            C<Image>(s + "Variants/Carousel/element", false);
            C<Image>(s + "Skins/Carousel/element", false);
            shop.VariantsContainer = Go(s + "Variants", false);
            shop.PreviousVariant = C<Button>(s + "Variants/Previous");
            shop.NextVariant = C<Button>(s + "Variants/Next");
            shop.VariantName = Txt(s + "Variants/Name");
            shop.SkinsContainer = Go(s + "Skins", false);
            shop.PreviousSkin = C<Button>(s + "Skins/Previous");
            shop.NextSkin = C<Button>(s + "Skins/Next");
            shop.SkinName = Txt(s + "Skins/Name");
            shop.previewSpot = Go("World/ShopSpot").transform;
            shop.FakeHead = Go("World/ShopSpot/FakeHead", false);
            shop.ShopCamera = C<Camera>("Cameras/Shop");
        }

        static void WirePopup(InfoPopup popup)
        {
            Animator panel = C<Animator>("Canvas/Popup");
            // Reads the popup's own base-state and trigger names, so the animator's states and
            // triggers match what InfoPopup uses. Show lasts one second, and the termination
            // trigger returns to the base state.
            panel.DefaultState = popup.BaseStateName;
            panel.States["Show"] = new Animator.State { Name = "Show", Length = 1f };
            panel.TriggerTargets[popup.TriggerName] = "Show";
            panel.TriggerTargets[popup.TerminationTriggerName] = popup.BaseStateName;
            popup.PanelAnimator = panel;
            popup.PanelImage = C<Image>("Canvas/Popup/Image");
            popup.Message = Txt("Canvas/Popup/Message");
            // One sprite per PopupType name, indexed by that type's position.
            popup.InfoSprites = Blanks<Sprite>("Info", Enum.GetNames(typeof(InfoPopup.PopupType)).Length);
        }

        static void WireGuide(GuideManager guide)
        {
            const string g = "Canvas/Guide/";
            guide.CharacterPreview = C<Camera>("Cameras/Character");
            guide.BtnFilterLore = C<Button>(g + "Lore");
            guide.BtnFilterHelp = C<Button>(g + "Help");
            // The guide's item template and header image start hidden.
            guide.BtnTemplate = C<Button>(g + "Items/Template", false);
            Txt(g + "Items/Template/Text");
            guide.ScrollBtns = C<Scrollbar>(g + "ItemsScrollBar");
            guide.ScrollContent = C<Scrollbar>(g + "Entry/ScrollBar");
            guide.TxtTitle = Txt(g + "Entry/Title");
            guide.TxtDescription = Txt(g + "Entry/Description");
            guide.HeaderImage = C<Image>(g + "Entry/Image", false);

        }
    }
}
