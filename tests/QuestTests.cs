/*
 * Drives the two sample quests through a Play instance: each test starts a quest by title, picks
 * option buttons by index with Choose, and then reads back quest state, player relations, gold, HP
 * and the text under canvas paths through Show. The player is the static GameManager instance, so
 * attribute choices and HP changes made in a test land on that shared object. xUnit builds a new
 * class instance for each test, so each test gets its own Play.
 */
using System;
using System.Linq;
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.Entity;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    /// The sample quests, read by EncryptedQuestBuilder and the parser as QuestManager reads them,
    /// played through the quest canvas's option buttons.
    public class QuestTests
    {
        /// <summary>
        /// Id of the well option in The Lost Ring, under which Interaction.InteractionResults keeps
        /// that option's result.
        /// </summary>
        static readonly Guid WellOption = new Guid("a1e5c3d7-2b4f-4e6a-8c0d-1f3b5d7e9a03");
        /// <summary>
        /// Key of the wolf fight in Fight.FightResults, read after winning or running.
        /// </summary>
        static readonly Guid Wolf = new Guid("b2f6d4e8-3c5a-4f7b-9d1e-2a4c6e8f0b04");
        /// <summary>
        /// Path prefix of the option buttons; appending an index names one button, e.g. Options +
        /// "3" is the fourth.
        /// </summary>
        const string Options = "Canvas/Quest/Options/opt";

        readonly Play play = new Play();
        /// <summary>
        /// Read again on each access, so it follows whatever GameManager.StaticPlayerInstance
        /// currently holds.
        /// </summary>
        static Player Player { get { return GameManager.StaticPlayerInstance; } }

        [Fact]
        public void QuestPlayedToFailure()
        {
            Quest quest = play.StartQuest("The Lost Ring");
            // Option 3 of The Lost Ring ends the quest at once in failure, lowers relation 0 to -5
            // and fills the recap text.
            play.Choose(3);
            Assert.Equal(Quest.State.FAILED, quest.CurrentState);
            Assert.Equal(-5, Player.Relation(0));
            Assert.Contains("widow in tears", play.Show("Canvas/Recap/Description"));
        }

        [Fact]
        public void FightWonAndRecorded()
        {
            // POW and full HP before the fight; the loop below allows up to five more attack
            // rounds.
            Player.AttribChoice = Attrib.POW;
            Player.RestoreHP();
            Quest quest = play.StartQuest("Wolves at the Farm");
            play.Choose(0);
            Assert.Contains("The grey wolf is undamaged", play.Show("Canvas/Quest/Description"));
            // Stops early once "defeated" appears, so the next assertion fails only if five rounds
            // were not enough.
            for (int round = 0; round < 5 && !play.Show("Canvas/Quest/Description").Contains("defeated"); round++) play.Choose(0);
            Assert.Contains("has been defeated. You are victorious!", play.Show("Canvas/Quest/Description"));
            Assert.Equal(Options + "0/Text: Continue", play.Show("Canvas/Quest/Options").Trim());
            // Victory alone leaves the quest UNTAKEN; only choosing Continue marks it SUCCEEDED
            // and applies the rewards: relation 8 at 10 and 50 gold on top of 1000.
            Assert.Equal(Quest.State.UNTAKEN, quest.CurrentState);
            play.Choose(0);
            Assert.Equal(Quest.State.SUCCEEDED, quest.CurrentState);
            Assert.Equal(Fight.WON, Fight.FightResults[Wolf]);
            Assert.Equal(Fight.WON, Ref.RefList[4096].Value);
            Assert.Equal(10, Player.Relation(8));
            Assert.Equal(1000 + 50, Player.Gold);
        }

        [Fact]
        public void RunFromAFight()
        {
            Quest quest = play.StartQuest("Wolves at the Farm");
            play.Choose(0);
            // During the fight the fourth button offers Run away; taking it fails the quest and
            // records RUN for the wolf.
            Assert.Contains("Run away", play.Show(Options + "3"));
            play.Choose(3);
            Assert.Equal(Quest.State.FAILED, quest.CurrentState);
            Assert.Equal(Fight.RUN, Fight.FightResults[Wolf]);
            Assert.Contains("run back to the village", play.Show("Canvas/Recap/Description"));
        }

        [Fact]
        public void UnavailableOptionsAreHidden()
        {
            play.StartQuest("Wolves at the Farm");
            // With the default attribute option 1 is hidden; after switching to CUN and restarting
            // the quest it shows with the special-interaction sprite.
            Assert.False(World.Find(Options + "1").activeSelf);
            Player.AttribChoice = Attrib.CUN;
            play.StartQuest("Wolves at the Farm");
            Assert.True(World.Find(Options + "1").activeSelf);
            Assert.Equal("specialInteractionNormal", play.Get<UnityEngine.UI.Image>(Options + "1").sprite.name);
            // No quest is restarted after this, so the checks below still see the buttons from the
            // CUN start, where option 3 is not shown.
            Player.AttribChoice = Attrib.NONE;
            Assert.True(World.Find(Options + "0").activeSelf);
            Assert.False(World.Find(Options + "3").activeSelf);

            play.StartQuest("The Lost Ring");
            play.Choose(2);
            Assert.Contains("Nobody at the market", play.Show("Canvas/Quest/Description"));
            // After the market branch, choosing 0 leads to a step whose option 2 is hidden.
            play.Choose(0);
            Assert.False(World.Find(Options + "2").activeSelf);
        }

        [Fact]
        public void StoredOptionRecordsItsResult()
        {
            play.StartQuest("The Lost Ring");
            play.Choose(0);
            // The well option stores its outcome twice, in InteractionResults under WellOption and
            // as an int in Ref.RefList[8192]; it also costs 2 HP and raises a popup reading 2 with
            // the Info9 sprite.
            Assert.Equal(Interaction.Result.FAILURE, Interaction.InteractionResults[WellOption]);
            Assert.Equal((int)Interaction.Result.FAILURE, Ref.RefList[8192].Value);
            Assert.Contains("slip on the mossy stones", play.Show("Canvas/Quest/Description"));
            Assert.Equal(Player.HPMax - 2, Player.CurrentHP);
            Assert.Contains("Message: 2", play.Show("Canvas/Popup"));
            Assert.Equal("Info9", play.Get<UnityEngine.UI.Image>("Canvas/Popup/Image").sprite.name);
        }
    }
}
