/*
 * Unit checks of the rule building blocks: the encryption key handed over by the bootstrapper, Ref
 * values wrapped around the test's own fields, checks and check hubs, actions with revert, staged
 * actions that expire after a number of days, and the auxiliary text parser. Refs read and write
 * those fields through their getter and setter lambdas, so each assertion reads the field itself
 * right after evaluating or computing.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Fungus;
using MIDALIN.Backend;
using UnityEngine;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    /// The key of our sample data, set as the game sets it: by Bootstrapper.Awake from the comment
    /// that opens the "start1" block of its flowchart.
    public static class SampleKey
    {
        public const string Key = "sample-data-key-2026";

        /// <summary>
        /// The object is built inactive so that the Block, its Comment and the flowchart reference
        /// are all in place before activation; activating it runs Bootstrapper.Awake, which then
        /// finds the comment as the first command of "start1".
        /// </summary>
        public static void SetThroughBootstrapper()
        {
            var go = new GameObject("Bootstrapper");
            go.SetActive(false);
            Flowchart flowchart = go.AddComponent<Flowchart>();
            Block start = go.AddComponent<Block>();
            start.blockName = "start1";
            Comment comment = go.AddComponent<Comment>();
            comment.commentText = Key;
            start.commandList.Add(comment);
            go.AddComponent<Bootstrapper>().flowchart = flowchart;
            go.SetActive(true);
        }
    }

    public class RulesTests
    {
        int value;
        string text = "abc";
        /// <summary>
        /// Fields the refs below wrap; race is a CustomEnum with id 3 and three labels at indexes 0
        /// to 2.
        /// </summary>
        CustomEnum race = new CustomEnum(3, "Race", new Dictionary<int, string> { { 0, "Human" }, { 1, "Elf" }, { 2, "Dwarf" } });

        /// <summary>
        /// Each call builds a new Ref over the same field, so separate checks share one value; the
        /// setter casts to int.
        /// </summary>
        Ref IntRef() { return new Ref(() => value, v => value = (int)v) { Label = "Gold" }; }

        [Fact]
        public void BootstrapperKeyEncryptsAndDecrypts()
        {
            World.Reset();
            SampleKey.SetThroughBootstrapper();
            // Encryption uses the key set above; the test needs only that the cipher text differs
            // and decrypts back to the input.
            string secret = EncryptionManager.Encrypt("title=The Lost Ring");
            Assert.NotEqual("title=The Lost Ring", secret);
            Assert.Equal("title=The Lost Ring", EncryptionManager.Decrypt(secret));
        }

        [Fact]
        public void IntChecksCompareStrictly()
        {
            value = 10;
            // Comparisons are strict: with value 10, both GREATER 10 and LESSER 10 are false.
            Assert.True(new IntCheck(IntRef(), IntCheck.Operator.EQUALS, 10).Evaluate());
            Assert.False(new IntCheck(IntRef(), IntCheck.Operator.GREATER, 10).Evaluate());
            Assert.False(new IntCheck(IntRef(), IntCheck.Operator.LESSER, 10).Evaluate());
            Assert.True(new IntCheck(IntRef(), IntCheck.Operator.DIFFERS, 9).Evaluate());
        }

        [Fact]
        public void StringAndEnumChecks()
        {
            var strRef = new Ref(() => text, v => text = (string)v);
            Assert.True(new StrCheck(strRef, StrCheck.Operator.EQUALS, "abc").Evaluate());
            Assert.False(new StrCheck(strRef, StrCheck.Operator.EQUALS, "ABC").Evaluate());
            // UnsensStrCheck ignores case, so "abc" matches "ABC" where StrCheck does not.
            Assert.True(new UnsensStrCheck(strRef, StrCheck.Operator.EQUALS, "ABC").Evaluate());

            var raceRef = new Ref(() => race, v => race = (CustomEnum)v);
            race.SelectedValue = 1;
            // EnumCheck takes a label or an index: SelectedValue 1 is Elf, so EQUALS "Elf" and
            // DIFFERS 2 both hold.
            Assert.True(new EnumCheck(raceRef, EnumCheck.Operator.EQUALS, "Elf").Evaluate());
            Assert.True(new EnumCheck(raceRef, EnumCheck.Operator.DIFFERS, 2).Evaluate());
        }

        [Fact]
        public void HubsCombineChecks()
        {
            value = 5;
            ICheckable yes = new IntCheck(IntRef(), IntCheck.Operator.EQUALS, 5);
            ICheckable no = new IntCheck(IntRef(), IntCheck.Operator.EQUALS, 6);

            // The empty hub is true; Or needs one true member; AndHub needs all; NotHub is true
            // only while every inserted check is false; with one true of two, AnyHub is true for 1
            // and 3 and false for 2, and AnyHub(0) is false even with a true member.
            Assert.True(CheckHub.Empty.Evaluate());
            Assert.True(new CheckHub().Or(no).Or(yes).Evaluate());
            Assert.False(new CheckHub().Or(no).Evaluate());
            Assert.False(new CheckHub.AndHub().And(yes).And(no).Evaluate());
            Assert.True(new CheckHub.AndHub().And(yes).Evaluate());
            Assert.True(new CheckHub.NotHub().Insert(no).Evaluate());
            Assert.False(new CheckHub.NotHub().Insert(no).Insert(yes).Evaluate());
            Assert.True(new CheckHub.AnyHub(1).Insert(no).Insert(yes).Evaluate());
            Assert.False(new CheckHub.AnyHub(2).Insert(no).Insert(yes).Evaluate());
            Assert.True(new CheckHub.AnyHub(3).Insert(no).Insert(yes).Evaluate());
            Assert.False(new CheckHub.AnyHub(0).Insert(yes).Evaluate());
        }

        [Fact]
        public void HubDifficultyIsTheEasiestOrTheHardest()
        {
            value = 0;
            var easy = new IntCheck(IntRef(), IntCheck.Operator.GREATER, 1) { Difficulty = CheckDifficulty.DifficultyType.EASY };
            var hard = new IntCheck(IntRef(), IntCheck.Operator.GREATER, 9) { Difficulty = CheckDifficulty.DifficultyType.HARD };
            // An Or hub reports its easiest member's difficulty, an And hub its hardest.
            Assert.Equal(CheckDifficulty.DifficultyType.EASY, new CheckHub().Or(hard).Or(easy).Difficulty);
            Assert.Equal(CheckDifficulty.DifficultyType.HARD, new CheckHub.AndHub().And(easy).And(hard).Difficulty);
        }

        [Fact]
        public void ActionsChangeAndRevert()
        {
            value = 10;
            // Revert subtracts the added amount from the current value: 10 + 3 gives 13, the field
            // is set to 20, and reverting gives 17.
            var add = new IntAction(IntRef(), IntAction.Operator.ADD, 3) { Revertible = true };
            add.Compute();
            Assert.Equal(13, value);
            value = 20;
            add.Revert();
            Assert.Equal(17, value);
            var assign = new IntAction(IntRef(), IntAction.Operator.ASSIGN, 99);
            // Without Revertible, Revert throws, but Compute has already assigned 99.
            Assert.Throws<System.Exception>(() => { assign.Compute(); assign.Revert(); });
            Assert.Equal(99, value);

            var strRef = new Ref(() => text, v => text = (string)v);
            new StrAction(strRef, StrAction.Operator.ASSIGN, "xyz").Compute();
            Assert.Equal("xyz", text);

            var raceRef = new Ref(() => race, v => race = (CustomEnum)v) { Label = "Race" };
            race.SelectedValue = 0;
            new EnumAction(raceRef, EnumAction.Operator.ASSIGN, 2).Compute();
            Assert.Equal("Dwarf", race.SelectedLabel);
            // The clone is taken while Dwarf is selected, so computing and then reverting leaves
            // Dwarf.
            var toHuman = new EnumAction(raceRef, EnumAction.Operator.ASSIGN, race.Clone()) { Revertible = true };
            toHuman.Compute();
            toHuman.Revert();
            Assert.Equal("Dwarf", race.SelectedLabel);
        }

        [Fact]
        public void StagedActionRevertsWhenItsDaysRunOut()
        {
            value = 1;
            // The action refers to slot 1 of Ref.RefList, which Serialize writes back: "1 ADD 4
            // True:5" is slot, operator, amount, revertible flag and, after the colon, the days.
            Ref.RefList[1] = IntRef();
            // Stage is static and shared across tests, so it is emptied first.
            StagedAction<IntAction>.Stage.Clear();
            var buff = new StagedAction<IntAction>(new IntAction(Ref.RefList[1], IntAction.Operator.ADD, 4) { Revertible = true }, 5);
            buff.Compute();
            Assert.Equal(5, value);
            Assert.Equal("1 ADD 4 True:5", buff.Serialize());
            // Five days: after 2 and 2 (4 days) the buff still holds; the third step reaches 6,
            // reverting value to 1 and emptying the stage.
            StagedAction<IntAction>.UpdateStage(2);
            StagedAction<IntAction>.UpdateStage(2);
            Assert.Equal(5, value);
            StagedAction<IntAction>.UpdateStage(2);
            Assert.Equal(1, value);
            Assert.Empty(StagedAction<IntAction>.Stage);

            new Play();
            var player = MIDALIN.GameManager.StaticPlayerInstance;
            // An action can be rebuilt from its serialized text; here ref 19 with the race enum's
            // id assigns index 1, and Revert restores 0.
            var loaded = new EnumAction("19 ASSIGN " + player.CE_Race.Id + " 1 True");
            loaded.Compute();
            Assert.Equal(1, player.RaceIndex);
            loaded.Revert();
            Assert.Equal(0, player.RaceIndex);
        }

        [Fact]
        public void AuxFileParserReadsIdsUpToTheFirstEmptyLine()
        {
            // Parsing stops at the first empty line, so "9=after" is dropped; <br/> becomes
            // Environment.NewLine and <eq> becomes "=".
            var bytes = Encoding.UTF8.GetBytes("4=Hail<br/>friend\n7=a<eq>b\n\n9=after");
            using (var stream = new MemoryStream(bytes))
            {
                System.IDisposable parser = new AuxFileParser(stream);
                Dictionary<int, string> texts = ((AuxFileParser)parser).Parse();
                Assert.Equal(2, texts.Count);
                Assert.Equal("Hail" + System.Environment.NewLine + "friend", texts[4]);
                Assert.Equal("a=b", texts[7]);
                parser.Dispose();
            }
        }
    }
}
