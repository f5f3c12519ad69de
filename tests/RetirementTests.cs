/*
 * Plays adventurers from a new character to retirement or death and checks what follows: the
 * titles offered at retirement, achievement popups shared across profiles, sending to the
 * leaderboard server on Play.ServerPort, the leaderboard list with its filters and entry preview,
 * and the memorial. Commands go to Play.Do as text: "call" names an object and a component method
 * with optional arguments, "set" writes a UI field and "click" presses a button. Checks placed
 * after a using block that opened the server run with nothing listening, which drives the error
 * paths.
 */
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.Entity;
using UnityEngine.UI;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    /// Titles, achievements, retirement, the leaderboard and the memorial, with the leaderboard
    /// server stand-in on the port the game is pointed at.
    public class RetirementTests
    {
        /// <summary>
        /// Not readonly, because TheLeaderboardListsFiltersAndPreviewsAdventurers swaps in a fresh
        /// Play to retire a second adventurer.
        /// </summary>
        Play play = new Play();
        static Player Player { get { return GameManager.StaticPlayerInstance; } }

        /// Wins the wolf fight, which earns the title Wolfbane and the achievement Wolf Hunter.
        void HuntTheWolf()
        {
            play.StartQuest("Wolves at the Farm");
            // Chooses option 0 at most five times, stopping once GameManager.Questing is false or
            // the quest canvas shows nothing, then ends the quest and saves progress so the title
            // and achievement are kept.
            for (int i = 0; i < 5 && GameManager.Questing && play.Show("Canvas/Quest").Length > 0; i++) play.Choose(0);
            play.Do("wait 6", "call GameManager GameManager.EndQuest", "call GameManager GameManager.SaveProgress");
        }

        void Retire(string name, string biography)
        {
            // PopulateTitles runs before the title is set to index 0 so that the dropdown has
            // options; name and biography are quoted so values with spaces such as "Ann of the
            // Vale" stay one argument.
            play.Do("call GameManager GameManager.FillRetirement", "call GameManager TitleManager.PopulateTitles",
                "call GameManager Leaderboard.AssureLeaderboardConnection", "set Canvas/Retirement/Name \"" + name + "\"",
                "set Canvas/Retirement/Title 0", "set Canvas/Retirement/Biography \"" + biography + "\"", "call GameManager Leaderboard.SendPlayer");
        }

        [Fact]
        public void TitlesAreEarnedAndOfferedInTheAdventurersGender()
        {
            play.NewCharacter();
            HuntTheWolf();
            // After switching gender to 1 the titles are repopulated, so the dropdown is rebuilt
            // before it is read.
            play.Do("call Character CharacterController.SetGender 1", "call GameManager TitleManager.PopulateTitles");
            TitleManager titles = play.Get<TitleManager>("GameManager");
            var options = play.Get<Dropdown>("Canvas/Retirement/Title").options;
            int wolfbane = options.FindIndex(o => o.text == "Wolfbane");
            Assert.Equal(1, titles.GetTitleValue(wolfbane));
            Assert.Equal("Wolfbane", titles.GetTitle(1, false));
            // Every dropdown entry maps through GetTitleValue to a value whose GetTitle(value,
            // false) is the same text; e.g. the Wolfbane index gives 1, and 1 gives back
            // "Wolfbane".
            for (int i = 0; i < options.Count; i++)
                Assert.Equal(options[i].text, titles.GetTitle(titles.GetTitleValue(i), false));
            // ResetTitles drops the earned title, so after repopulating Wolfbane is no longer
            // offered.
            play.Do("call GameManager TitleManager.ResetTitles", "call GameManager TitleManager.PopulateTitles");
            Assert.DoesNotContain(play.Get<Dropdown>("Canvas/Retirement/Title").options, o => o.text == "Wolfbane");
        }

        [Fact]
        public void AnAchievementPopsUpOnceAndIsKeptForAllProfiles()
        {
            play.NewCharacter();
            HuntTheWolf();
            Assert.Contains("Wolf Hunter", play.Show("Canvas/Achievement"));
            play.Do("call GameManager GameManager.SaveProgress");
            // A second Play over the same save folder reads what SaveProgress wrote; as profile 1
            // it sees no Wolf Hunter popup at start, nor after winning the same fight, since the
            // achievement is already kept.
            var again = new Play(play.SaveFolder);
            again.NewCharacter(1);
            Assert.DoesNotContain("Wolf Hunter", again.Show("Canvas/Achievement"));
            again.StartQuest("Wolves at the Farm");
            for (int i = 0; i < 5 && again.Show("Canvas/Quest").Length > 0; i++) again.Choose(0);
            again.Do("wait 6");
            Assert.DoesNotContain("Wolf Hunter", again.Show("Canvas/Achievement"));
        }

        [Fact]
        public void RetiringSendsTheAdventurerToTheServerOrToTheMemorial()
        {
            using (var server = new GameServer.Server(Play.ServerPort))
            {
                play.NewCharacter();
                HuntTheWolf();
                Retire("Ann of the Vale", "Born in the vale.");
                // With the server listening no error shows, and the panel counts the one completed
                // quest.
                Assert.False(World.Find("Canvas/Retirement/Error").activeSelf);
                Assert.Contains("Completed Quests: 1", play.Show("Canvas/Retirement"));

                play.NewCharacter();
                play.Do("set Canvas/Menu/Immersive false");
                Retire("Bob", string.Empty);
                play.Do("call GameManager Leaderboard.FirstDisplayal", "click Canvas/Leaderboard/List/Template(Clone)");
                // The list reports one adventurer, and the first row, once clicked, shows 150
                // gold.
                Assert.Contains("Top 30 out of 1", play.Show("Canvas/Leaderboard/PlayerCount"));
                Assert.Equal("150", play.Get<Text>("Canvas/Leaderboard/Entry/Reputations/Gold").text);
                play.Do("call GameManager Leaderboard.FetchMemorial");
                // FetchMemorial also lists Bob by name.
                Assert.Contains("Text1: Bob", play.Show("Canvas/Leaderboard/List"));
            }
            // Once the using block has disposed the server, opening the connection fails: both
            // error marks show and DoSend is switched off.
            play.Do("call GameManager GameManager.FillRetirement", "call GameManager Leaderboard.AssureLeaderboardConnection");
            Assert.True(World.Find("Canvas/Retirement/Error").activeSelf);
            Assert.True(World.Find("Canvas/Retirement/Send/ConnectionError").activeSelf);
            Assert.False(play.Get<Toggle>("Canvas/Retirement/Send/DoSend").isOn);

            play.NewCharacter();
            // This server is disposed after the connection is opened and before the send, so the
            // send fails; Dan still ends up in the memorial list fetched next.
            var dropping = new GameServer.Server(Play.ServerPort);
            play.Do("call GameManager GameManager.FillRetirement", "call GameManager TitleManager.PopulateTitles",
                "call GameManager Leaderboard.AssureLeaderboardConnection");
            dropping.Dispose();
            play.Do("set Canvas/Retirement/Name Dan", "set Canvas/Retirement/Title 0", "call GameManager Leaderboard.SendPlayer",
                "call GameManager Leaderboard.FetchMemorial");
            Assert.Contains("Text1: Dan", play.Show("Canvas/Leaderboard/List"));
        }

        [Fact]
        public void TheLeaderboardListsFiltersAndPreviewsAdventurers()
        {
            using (var server = new GameServer.Server(Play.ServerPort))
            {
                play.NewCharacter();
                HuntTheWolf();
                Retire("Ann", "Born in the vale.");
                // A fresh Play gives a second adventurer, Bob, who fails The Lost Ring before
                // retiring, so Ann outranks him in fame.
                play = new Play();
                play.NewCharacter();
                play.StartQuest("The Lost Ring");
                play.Choose(3);
                play.Do("call GameManager GameManager.EndQuest", "call GameManager GameManager.SaveProgress");
                Retire("Bob", string.Empty);

                // StorePlayer here pairs with RestorePlayer at the end, after which the entry's
                // name field is empty.
                play.Do("call GameManager Leaderboard.StorePlayer", "call GameManager Leaderboard.FirstDisplayal");
                Assert.Contains("Top 30 out of 2", play.Show("Canvas/Leaderboard/PlayerCount"));
                // The first Fame click puts Ann above Bob and the second reverses the order.
                play.Do("click Canvas/Leaderboard/Filters/Fame");
                Assert.Equal("FAME", play.Show("Canvas/Leaderboard/ScoreTitle").Split(": ")[1].Trim());
                string list = play.Show("Canvas/Leaderboard/List");
                Assert.True(list.IndexOf("Ann") < list.IndexOf("Bob"), list);
                play.Do("click Canvas/Leaderboard/Filters/Fame");
                list = play.Show("Canvas/Leaderboard/List");
                Assert.True(list.IndexOf("Bob") < list.IndexOf("Ann"), list);
                // Mine leaves only the current adventurer's entries, so Ann is gone.
                play.Do("click Canvas/Leaderboard/Filters/Mine");
                Assert.DoesNotContain("Ann", play.Show("Canvas/Leaderboard/List"));

                // Mine is clicked again to lift the filter, and a third Fame click puts Ann back
                // on top, so the first cloned row opened is hers.
                play.Do("click Canvas/Leaderboard/Filters/Mine", "click Canvas/Leaderboard/Filters/Fame", "click Canvas/Leaderboard/List/Template(Clone)");
                string entry = play.Show("Canvas/Leaderboard/Entry");
                Assert.Contains("NameAndTitle: Ann, ", entry);
                // Her entry shows 4 days and a green fame bar; OpenBiography shows the biography
                // sent at retirement.
                Assert.Contains("Days: 4", entry);
                Assert.Equal(UnityEngine.Color.green, play.Get<Image>("Canvas/Leaderboard/Entry/Reputations/FameBar").color);
                play.Do("click Canvas/Leaderboard/Entry/OpenBiography");
                Assert.Contains("Born in the vale.", play.Show("Canvas/Leaderboard/Biography"));
                play.Do("call GameManager Leaderboard.Close", "call GameManager Leaderboard.RestorePlayer");
                Assert.Empty(play.Show("Canvas/Leaderboard/Entry/NameAndTitle"));
            }
            // With the server gone the list shows an error row, and clicking it puts the
            // unavailable message in the entry name; the Mine filter shows the same error row, and
            // nothing is logged to World.Errors.
            play.Do("call GameManager Leaderboard.FirstDisplayal", "click Canvas/Leaderboard/List/Template(Clone)");
            Assert.Contains("Error (click here)", play.Show("Canvas/Leaderboard/List"));
            Assert.Contains("leaderboard is unavailable", play.Show("Canvas/Leaderboard/Entry/NameAndTitle"));
            play.Do("click Canvas/Leaderboard/Filters/Mine");
            Assert.Contains("Error (click here)", play.Show("Canvas/Leaderboard/List"));
            Assert.Empty(World.Errors);
        }

        [Fact]
        public void DeathByATrapShowsItsCauseAndTheMemorialKeepsTheFallen()
        {
            play.NewCharacter(0, "WIT");
            play.StartQuest("The Lost Ring");
            // At 40 percent HP the well option brings HP to zero or below; the death panel names
            // that option as the cause, the day count stays 1 and the quest canvas closes.
            Player.SetHPToPercentage(40);
            play.Choose(0);
            Assert.True(Player.CurrentHP <= 0);
            Assert.Contains("You Died!", play.Show("Canvas/Death/Description"));
            Assert.Contains("Climb down the well yourself", play.Show("Canvas/Death/Cause"));
            Assert.Equal(1, GameManager.ElapsedDays);
            Assert.False(World.Find("Canvas/Quest").activeSelf);
            // The typed name goes into the memorial, whose row carries the defunct image and opens
            // as "Cedric [RIP]".
            play.Do("set Canvas/Death/Name \"Cedric\"", "call GameManager Memorial.AddDefunct", "call GameManager Leaderboard.FetchMemorial");
            Assert.Contains("Text1: Cedric", play.Show("Canvas/Leaderboard/List"));
            Assert.True(World.Find("Canvas/Leaderboard/List/Template(Clone)/ImgDefunct").activeSelf);
            play.Do("click Canvas/Leaderboard/List/Template(Clone)");
            Assert.Contains("Cedric [RIP]", play.Show("Canvas/Leaderboard/Entry"));
        }
    }
}
