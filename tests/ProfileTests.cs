using System.IO;
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.Entity;
using UnityEngine.UI;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    /// Profiles, saving and loading, a new game, the options and the language.
    public class ProfileTests
    {
        /// <summary>
        /// This is a property rather than a field, so it returns whichever player GameManager holds
        /// after a restart or a new character.
        /// </summary>
        static Player Player { get { return GameManager.StaticPlayerInstance; } }

        /// <summary>
        /// The Erase button is enabled only for a slot that holds a profile.
        /// </summary>
        static bool EraseEnabled(Play play, int slot) { return play.Get<Button>("Canvas/Menu/Profiles/Slot" + slot + "/Erase").interactable; }

        [Fact]
        public void ProfilesShowTheirAdventurerAndCanBeDeleted()
        {
            var play = new Play();
            play.NewCharacter(1);
            play.Do("call GameManager GameManager.SaveProgress");
            // A new Play on the same save folder acts as a restart, so only what was saved shows
            // up.
            play = new Play(play.SaveFolder);
            Assert.Contains("Race: Human", play.Show("Canvas/Menu/Profiles/Slot1"));
            Assert.Contains("<EMPTY>", play.Show("Canvas/Menu/Profiles/Slot0"));
            Assert.True(EraseEnabled(play, 1));
            Assert.False(EraseEnabled(play, 0));

            // With a profile holding an adventurer selected, CheckProgress shows Continue.
            play.Do("call GameManager GameManager.SelectProfile 1", "call GameManager FungusHooks.CheckProgress");
            Assert.True(World.Find("Canvas/Menu/Continue").activeSelf);
            play.Do("call GameManager GameManager.DeleteProfile 1");
            Assert.Contains("<EMPTY>", play.Show("Canvas/Menu/Profiles/Slot1"));
            Assert.False(EraseEnabled(play, 1));
        }

        [Fact]
        public void ASavedGameComesBackAfterARestart()
        {
            var play = new Play();
            play.NewCharacter();
            play.Do("click Canvas/Shop/Weapons/List/Sword", "call Character ShopController.Buy");
            Quest quest = play.StartQuest("The Lost Ring");
            play.Choose(1);
            play.Do("call GameManager GameManager.EndQuest", "call GameManager GameManager.SaveProgress");
            // The saving indicator is visible right after SaveProgress and hidden again once 3.5
            // seconds have passed.
            Assert.True(World.Find("Canvas/Saving").activeSelf);
            play.Do("wait 3.5");
            Assert.False(World.Find("Canvas/Saving").activeSelf);
            // The whole serialized player is compared as one string after the restart, so any
            // field that is not written or not read back fails the test.
            string saved = Player.Serialize().ToJSON(0);

            play = new Play(play.SaveFolder);
            play.Do("call GameManager GameManager.SelectProfile 0");
            Assert.Equal(saved, Player.Serialize().ToJSON(0));
            Assert.Equal(3, GameManager.ElapsedDays);
            Assert.Equal("Sword", Player.Weapon.Category.Name);
            Assert.Equal(Quest.State.SUCCEEDED, play.Get<QuestManager>("GameManager").GetQuestState(quest.UUID));
            // Show prefixes each line with the element path. Stripping it lets label and value be
            // matched together.
            Assert.Contains("Damage: 7", play.Show("Canvas/Side").Replace("Canvas/Side/", string.Empty));
            // Using the shop after a load must log no errors.
            play.Do("click \"Canvas/Shop/Armors/List/Leather Armor\"");
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void AnUnreadableSaveIsMadeAnew()
        {
            string folder = new Play().SaveFolder;
            // The file holds content that is not a save. The game must replace it with an empty
            // profile and a fresh data root rather than log an error.
            File.WriteAllText(Path.Combine(folder, "m.dat"), "not a save");
            var play = new Play(folder);
            Assert.Empty(World.Errors);
            Assert.Contains("<EMPTY>", play.Show("Canvas/Menu/Profiles/Slot0"));
            Assert.Equal("0.11", ProfileManager.DataRoot["ver"].Value);
        }

        [Fact]
        public void ANewGameStartsFromANewCharactersValues()
        {
            var play = new Play();
            play.NewCharacter();
            play.StartQuest("The Lost Ring");
            play.Choose(1);
            play.Do("call GameManager Diary.Show");
            Assert.NotEmpty(play.Show("Canvas/Diary/List"));

            // A second NewCharacter in the same session must clear what the first one changed.
            // Days go back to 1 and gold to 100, and relations return to base plus the Human
            // boost. Every quest is untaken again, and the diary and the interaction results are
            // empty.
            play.NewCharacter();
            Assert.Equal(1, GameManager.ElapsedDays);
            Assert.Equal(100, Player.Gold);
            Assert.Equal(0, Player.Relation(0) - Background.BaseRelations[0, 0] - Race.Human.Modifiers.RelationBoost);
            Assert.All(play.Get<QuestManager>("GameManager").QuestList(), q => Assert.Equal(Quest.State.UNTAKEN, q.CurrentState));
            play.Do("call GameManager Diary.Show");
            Assert.Empty(play.Show("Canvas/Diary/List"));
            Assert.Empty(Interaction.InteractionResults);
        }

        [Fact]
        public void OptionsDriveTheirSettingsAndAreKept()
        {
            var play = new Play();
            // Quality level 1 turns on ambient occlusion, both the toggle and the map camera
            // effect. Level 0 turns off the sun shafts and the optional light.
            play.Do("set Canvas/Options/Quality 1");
            Assert.True(play.Get<Toggle>("Canvas/Options/AmbientOcclusion").isOn);
            Assert.True(World.Find("Cameras/Map").GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>().enabled);
            play.Do("set Canvas/Options/Quality 0");
            Assert.Equal(0, UnityEngine.QualitySettings.GetQualityLevel());
            Assert.False(World.Find("Cameras/Main").GetComponent<UnityStandardAssets.ImageEffects.SunShafts>().enabled);
            Assert.False(World.Find("World/Lights/Optional0").GetComponent<UnityEngine.Light>().enabled);
            // AntiAliasing takes a dropdown index, and index 2 gives 4 samples. Resolution index 0
            // is 1280x720. Transparency sets the alpha of the quest option images.
            play.Do("set Canvas/Options/AntiAliasing 2", "set Canvas/Options/Transparency 0.4", "set Canvas/Options/SFX/Level 0.3",
                "set Canvas/Options/CameraMovement false", "set Canvas/Options/Resolution 0", "set Canvas/Options/Fullscreen false");
            Assert.Equal(4, UnityEngine.QualitySettings.antiAliasing);
            Assert.Equal(0.4f, play.Get<Image>("Canvas/Quest/Options/opt0").color.a);
            Assert.Equal(0.3f, World.Find("AudioSFX").GetComponent<UnityEngine.AudioSource>().volume);
            Assert.False((bool)OptionsManager.Options["CamMov"]);
            Assert.Equal(1280, UnityEngine.Screen.width);
            Assert.False(UnityEngine.Screen.fullScreen);
            // SaveOptions writes these, and the restart below checks that each is read back into
            // its control.
            play.Do("call GameManager GameManager.SaveOptions");

            play = new Play(play.SaveFolder);
            Assert.Contains("4x", play.Show("Canvas/Options/AntiAliasing"));
            Assert.Equal(0.4f, play.Get<Slider>("Canvas/Options/Transparency").value);
            Assert.Equal(0.3f, World.Find("AudioSFX").GetComponent<UnityEngine.AudioSource>().volume);
            Assert.False(play.Get<Toggle>("Canvas/Options/CameraMovement").isOn);
            Assert.Contains("1280x720", play.Show("Canvas/Options/Resolution"));
            Assert.False(play.Get<Toggle>("Canvas/Options/Fullscreen").isOn);
            Assert.Contains("Fastest", play.Show("Canvas/Options/Quality"));
        }

        [Fact]
        public void TheLanguageSwitchesTextsQuestsAndLocalizedComponents()
        {
            var play = new Play();
            Quest quest = play.StartQuest("The Lost Ring");
            // The quest is failed first so that the switch has a recorded state and a diary entry
            // to carry over.
            play.Choose(3);
            play.Do("click Canvas/Options/Languages/ITA");
            Assert.Equal(Language.ITA, Locale.CurrentLanguage);
            Assert.Contains("<VUOTO>", play.Show("Canvas/Menu/Profiles/Slot0"));
            Assert.Contains("La bacheca delle missioni", play.Show("Canvas/Menu/Title"));
            Assert.Equal("flag_Italian", play.Get<Image>("Canvas/Options/Flag").sprite.name);
            Assert.Equal("greeting_Italian", World.Find("World/Innkeeper").GetComponent<UnityEngine.AudioSource>().clip.name);
            Assert.Contains("Potenza: 1", play.Show("Canvas/Side/Power"));
            Assert.Contains("Segugi", play.Show("Canvas/Side/Relations/8"));
            Assert.Contains("Moralità", play.Show("Canvas/Side/Reputations/Morality"));
            var quests = play.Get<QuestManager>("GameManager").QuestList();
            // The quest list is rebuilt in the new language, so the same quest is found by UUID
            // rather than title, and it keeps its FAILED state.
            Quest italian = quests.Find(q => q.UUID == quest.UUID);
            Assert.Equal("L'anello perduto", italian.Title);
            Assert.Equal(Quest.State.FAILED, italian.CurrentState);
            play.Do("call GameManager Diary.Show", "click Canvas/Diary/List/Template(Clone)");
            Assert.Contains("Lasci la vedova in lacrime", play.Show("Canvas/Diary/Description"));

            Diary diary = play.Get<Diary>("GameManager");
            JSONArray entries = diary.Serialize();
            // Deserializing after Reset is what loads the changed flag. The language switch below
            // must keep it.
            entries[0]["ad"] = new JSONData(true);
            diary.Reset();
            diary.Deserialize(entries, play.Get<QuestManager>("GameManager"));
            Assert.True(diary.Serialize()[0]["ad"].AsBool);
            play.Do("click Canvas/Options/Languages/ENG");
            Assert.True(diary.Serialize()[0]["ad"].AsBool);
        }

        [Fact]
        public void TheSystemLanguageIsTakenAtStart()
        {
            // The language is taken when Play starts, so the variable is set first. The finally
            // clears it so that later tests start in the default language.
            System.Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", "Italian");
            try
            {
                var play = new Play();
                Assert.Equal(Language.ITA, Locale.CurrentLanguage);
                // The button of the current language is disabled.
                Assert.False(play.Get<Button>("Canvas/Options/Languages/ITA").interactable);
            }
            finally { System.Environment.SetEnvironmentVariable("GAME_SYSTEM_LANGUAGE", null); }
        }

        [Fact]
        public void StoringKeepsTheUnlocksAndDeletingTheCharacterKeepsTheProfile()
        {
            var play = new Play();
            play.NewCharacter();
            Player.Relation(1, Background.UNLOCK_VALUE);
            // Storing before deleting keeps the unlocks in the profile while the character itself
            // goes.
            play.Do("call GameManager GameManager.StorePlayerProgress", "call GameManager GameManager.DeleteCharacterProgress");
            play = new Play(play.SaveFolder);
            string slot = play.Show("Canvas/Menu/Profiles/Slot0");
            // The slot shows no adventurer but still counts the unlocked backgrounds.
            Assert.DoesNotContain("Race:", slot);
            Assert.Contains("Unlocked Backgrounds: 2", slot);
            play.Do("call GameManager GameManager.SelectProfile 0");
            Assert.True(Player.IsBackgroundUnlocked(1));
        }
    }
}
