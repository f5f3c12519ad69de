/*
 * Drives the quest board and quest screens by passing text commands to a Play helper and then
 * reading scene objects back by path through World. Each test starts with NewCharacter. OpenBoard
 * fills the board and runs the tutorial calls around the second inn tutorial before the later
 * picks. The tests cover four flows: picking and discarding scrolls until the end-game notice;
 * key-driven choices whose buff is gone after a later quest; a fight whose special attack disables
 * itself after landing; and the recap, diary and bulletin that follow a successful quest.
 */
using System.Linq;
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.Entity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    /// The quest board, playing a quest through the canvas, fights and the special attack, and the
    /// quest's end.
    public class BoardTests
    {
        /// <summary>
        /// xUnit builds a new BoardTests instance for each test, so every test gets its own Play
        /// and no test's scene state leaks into another.
        /// </summary>
        readonly Play play = new Play();
        /// <summary>
        /// Read anew on every access, so it always returns whatever player the GameManager holds
        /// after the latest NewCharacter.
        /// </summary>
        static Player Player { get { return GameManager.StaticPlayerInstance; } }

        GameObject[] Scrolls()
        {
            // Regions 0 to 4 are searched and empty regions are dropped, so the array length is
            // the number of scrolls still on the board.
            return Enumerable.Range(0, 5).Select(i => World.Find("Board/Region" + i + "/Scroll(Clone)")).Where(s => s != null).ToArray();
        }

        void OpenBoard()
        {
            // Populates the board and alternates tutorial dismissals with the second inn tutorial,
            // leaving the tutorial closed before quests are picked.
            play.Do("call GameManager QuestManager.PopulateBoard", "call GameManager TutorialManager.DismissTutorial",
                "call GameManager TutorialManager.ShowInnTutorial_2", "call GameManager TutorialManager.DismissTutorial");
        }

        [Fact]
        public void TheBoardShowsPicksAndDiscardsQuests()
        {
            play.NewCharacter();
            // These calls come before OpenBoard's tutorial calls, and the test expects two scrolls
            // but still no selected quest.
            play.Do("call GameManager QuestManager.PopulateBoard", "call GameManager QuestManager.PickNextQuest");
            Assert.Equal(2, Scrolls().Length);
            Assert.Null(play.GameManager.GetSelectedQuest());
            play.Do("click Canvas/Options/Languages/ITA");
            // Counts occurrences of the marker in the serialized quest list: two occurrences split
            // the JSON into three pieces, so Length - 1 gives 2.
            Assert.Equal(2, play.Get<QuestManager>("GameManager").Serialize().ToJSON(0).Split("\"s\":true,\"d\":1").Length - 1);
            // Switches back so the later English text checks match.
            play.Do("click Canvas/Options/Languages/ENG");

            OpenBoard();
            play.Do("call GameManager QuestManager.PickNextQuest");
            Quest first = play.GameManager.GetSelectedQuest();
            Assert.Contains(first.Title, play.Show("Canvas/Board/ScrollPanel/Panel/title"));
            // With Immersive on, the panel shows no day count; once Immersive is off, the next
            // pick is a different quest and its duration appears as "N Days".
            Assert.DoesNotContain("Days", play.Show("Canvas/Board/ScrollPanel"));
            play.Do("set Canvas/Menu/Immersive false", "call GameManager QuestManager.PickNextQuest");
            Assert.NotSame(first, play.GameManager.GetSelectedQuest());
            Assert.Contains(play.GameManager.GetSelectedQuest().Duration + " Days", play.Show("Canvas/Board/ScrollPanel"));
            Assert.True(World.Find("Canvas/Board/ScrollPanel/Panel/TempAlert").activeSelf);

            GameObject scroll = Scrolls()[0];
            play.Do("call " + World.PathOf(scroll) + " QuestScroll.OnMouseEnter");
            Assert.True(scroll.transform.Find("Highlight").gameObject.activeSelf);
            play.Do("call " + World.PathOf(scroll) + " QuestScroll.OnMouseExit");
            Assert.False(scroll.transform.Find("Highlight").gameObject.activeSelf);
            // The broadcaster sits on the scroll's parent region, so the highlight here shows that
            // entering the region reaches the scroll inside it.
            scroll.transform.parent.gameObject.AddComponent<BroadcastMouseEvents>();
            play.Do("call " + World.PathOf(scroll.transform.parent.gameObject) + " BroadcastMouseEvents.OnMouseEnter");
            Assert.True(scroll.transform.Find("Highlight").gameObject.activeSelf);

            play.Do("call GameManager QuestManager.DiscardSelectedQuest");
            // One discard removes exactly one scroll, and the end-game notice has not appeared
            // yet.
            Assert.Single(Scrolls());
            Assert.DoesNotContain("no quest is left", play.Show("Canvas/EndGame"));
            // Discarding the last scroll empties the board, leaves every quest MISSED, including
            // the ones discarded, and shows the end-game notice.
            play.Do("call GameManager QuestManager.PickNextQuest", "call GameManager QuestManager.DiscardSelectedQuest");
            Assert.Empty(Scrolls());
            Assert.All(play.Get<QuestManager>("GameManager").QuestList(), q => Assert.Equal(Quest.State.MISSED, q.CurrentState));
            Assert.Contains("no quest is left", play.Show("Canvas/EndGame"));
        }

        [Fact]
        public void AQuestIsPlayedThroughKeysAndItsBuffsWearOff()
        {
            play.NewCharacter();
            OpenBoard();
            // Picks repeatedly until The Lost Ring is selected, because the assertions below
            // depend on that quest's text and effects.
            while (play.GameManager.GetSelectedQuest() == null || play.GameManager.GetSelectedQuest().Title != "The Lost Ring")
                play.Do("call GameManager QuestManager.PickNextQuest");
            // Time and location go into the flowchart before the quest starts, and daytime 30 and
            // ambient_town are then read back from it.
            play.Do("call GameManager FungusHooks.SetQuestTime", "call GameManager FungusHooks.SetQuestLocation",
                "call GameManager GameManager.StartSelectedQuest");
            Assert.Equal(30, play.Get<Fungus.Flowchart>("QuestFlowchart").GetVariable<Fungus.IntegerVariable>("daytime").value);
            Assert.Equal("ambient_town", play.Get<Fungus.Flowchart>("QuestFlowchart").GetVariable<Fungus.StringVariable>("ambient_clip").value);
            Assert.Contains("Climb down the well yourself", play.Show("Canvas/Quest/Options"));

            // DownArrow moves to the second option and Return takes it; the wait lets the result
            // show. Wit rises from 1 to 2 through a buff whose tooltip, popup image and sound are
            // then checked.
            play.Do("key DownArrow", "key Return", "wait 0.5");
            Assert.Equal("2", play.Get<Text>("Canvas/Side/Wit").text);
            Assert.Equal("Wit + 1" + System.Environment.NewLine + "Condition: Moderate", play.Get<Text>("Canvas/Quest/Modifiers/Buff(Clone)/Tooltip/Text").text);
            Assert.Equal("Info0", play.Get<Image>("Canvas/Popup/Image").sprite.name);
            Assert.Contains(World.Find("AudioSFX").GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "buff");
            Assert.Contains("Days: 3", play.Show("Canvas/Side").Replace("Canvas/Side/", string.Empty));

            GameManager.StaticInfoPopup.ShowPanel(MIDALIN.GUI.InfoPopup.PopupType.BRANCHING);
            play.Do("wait 1");
            // After a second on screen, the branching popup's animator sits at speed 0 until
            // Terminate sets it back to 1.
            Assert.Equal(0f, play.Get<Animator>("Canvas/Popup").speed);
            play.Do("call InfoPopup InfoPopup.Terminate");
            Assert.Equal(1f, play.Get<Animator>("Canvas/Popup").speed);
            play.StartQuest("Wolves at the Farm");
            // Arrow keys are pressed while every option is inactive; the options are then restored
            // so that Choose(2) can pick one.
            foreach (Transform option in World.Find("Canvas/Quest/Options").transform) option.gameObject.SetActive(false);
            play.Do("key DownArrow", "key UpArrow");
            foreach (Transform option in World.Find("Canvas/Quest/Options").transform) option.gameObject.SetActive(true);
            play.Choose(2);
            // After the next quest's choice, Wit is back to 1 and the buff is gone from the
            // modifiers.
            Assert.Equal("1", play.Get<Text>("Canvas/Side/Wit").text);
            Assert.Null(World.Find("Canvas/Quest/Modifiers/Buff(Clone)"));
        }

        [Fact]
        public void AFightShowsItsRatingAndTheSpecialAttackLandsOnce()
        {
            play.NewCharacter();
            // The console raises gold to 200 before the bow is bought, and the bow gives the fight
            // below its special attack.
            play.Do("set Canvas/Console/Input \"set Gold 200\"", "click Canvas/Shop/Weapons/List/Bow", "call Character ShopController.Buy");
            play.StartQuest("Wolves at the Farm");
            play.Choose(0);
            Assert.True(World.Find("Canvas/Quest/Fight/Weakness").activeSelf);
            Assert.Contains(World.Find("Canvas/Quest/Fight/Rating").GetComponentsInChildren<Transform>(), t => t.name == "Star(Clone)");
            Assert.Equal(1f, World.Find("Canvas/Quest/Fight/EnemyHP/Bar").transform.localScale.x);
            Button special = play.Get<Button>("Canvas/Quest/Special");
            Assert.True(special.interactable);

            // The special is clicked, and its start and damage steps are also called directly. The
            // button must go non-interactable and the enemy bar must shrink below its full scale
            // of 1.
            play.Do("click Canvas/Quest/Special", "call GameManager GameManager.StartSpecial", "call GameManager GameManager.DoSpecialDamage");
            Assert.False(special.interactable);
            Assert.True(World.Find("Canvas/Quest/Fight/EnemyHP/Bar").transform.localScale.x < 1f);
            // Half a second later there must be no errors, at least one projectile, the canvas
            // raycaster enabled again, and the special still disabled.
            play.Do("wait 0.5");
            Assert.Empty(World.Errors);
            Assert.NotEmpty(Object.FindObjectsOfType(typeof(Projectile)));
            Assert.True(play.Get<GraphicRaycaster>("Canvas").enabled);
            Assert.False(special.interactable);
        }

        [Fact]
        public void TheQuestsEndWritesTheRecapTheDiaryAndTheBulletin()
        {
            play.NewCharacter();
            // Relation 0 starts three below ULTIMATE_UNLOCK_VALUE, so a gain of three or more
            // during the quest reaches it.
            Player.Relation(0, Background.ULTIMATE_UNLOCK_VALUE - 3);
            Player.InvalidateSocials();
            Quest quest = play.StartQuest("The Lost Ring");
            Assert.Contains("The old well is deep", play.Show("Canvas/Quest/Description"));
            play.Choose(1);
            Assert.Equal(Quest.State.SUCCEEDED, quest.CurrentState);
            // Gold goes 100 at creation, minus 10, plus 30, giving 120; days go from 1 to 1 plus
            // the quest's duration.
            Assert.Equal(100 - 10 + 30, Player.Gold);
            Assert.Equal(1 + quest.Duration, GameManager.ElapsedDays);
            // The ten-second wait lets the recap fill in its changes and the commoner mastery
            // unlock before they are read.
            play.Do("wait 10");
            string recap = play.Show("Canvas/Recap");
            Assert.Contains("Changes/7: +5", recap);
            Assert.Contains("Changes/17: +20", recap);
            Assert.Contains("Unlock/Panel/Text: MASTERY: COMMONER", recap);
            Assert.True(World.Find("Canvas/Side/Masteries/0").activeSelf);
            Assert.True(play.Get<Button>("Canvas/Recap/End").interactable);
            play.Do("call GameManager GameManager.EndQuest");

            play.Do("call GameManager Diary.Show", "click Canvas/Diary/List/Template(Clone)");
            Assert.Contains("presses her savings", play.Show("Canvas/Diary/Description"));
            // The bulletin spark is lit before the bulletin opens and goes out once it is shown.
            // The entry's img_new mark stays until the entry is clicked.
            Assert.True(World.Find("Canvas/Side/Bulletin/Spark0").activeSelf);
            play.Do("call GameManager Bulletin.ShowBulletin");
            Assert.Contains("Bulletin #1", play.Show("Canvas/Bulletin/List"));
            Assert.Contains("Day 3", play.Show("Canvas/Bulletin/List"));
            Assert.False(World.Find("Canvas/Side/Bulletin/Spark0").activeSelf);
            Assert.True(World.Find("Canvas/Bulletin/List/Template(Clone)/img_new").activeSelf);
            play.Do("click Canvas/Bulletin/List/Template(Clone)");
            Assert.Contains("Header: A ring returned", play.Show("Canvas/Bulletin/Article"));
            Assert.Equal("Dropcap10", play.Get<Image>("Canvas/Bulletin/Article/Dropcap/Image").sprite.name);
            // The description starts at its second letter, next to the Dropcap image.
            Assert.Contains("Description: n adventurer climbed down", play.Show("Canvas/Bulletin/Article"));
            Assert.False(World.Find("Canvas/Bulletin/List/Template(Clone)/img_new").activeSelf);
            Assert.Empty(World.Errors);
        }
    }
}
