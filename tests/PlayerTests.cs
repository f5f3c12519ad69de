using System.Collections.Generic;
using MIDALIN.Backend;
using MIDALIN.Entity;
using Xunit;

namespace Tests
{
    public class PlayerTests
    {
        static Player NewPlayer()
        {
            // As GameManager.Initialize makes it.
            return new Player(1, 1, 1, 0, 0, 0, 1000, 0, 0);
        }

        [Fact]
        public void DerivedValuesAddRaceBackgroundEquipmentAndChoice()
        {
            // The expected totals combine the Orc race, the default background, the three items'
            // modifiers and the POW choice, so changing any one of them moves several asserts.
            Player p = NewPlayer();
            p.RaceIndex = Race.Orc.ID;
            p.AttribChoice = Attrib.POW;
            p.Weapon = new Weapon { Variant = new WeaponVariant(0) { Modifiers = new Modifier(0, 0, 0, 0, 3, 0) } };
            p.Armor = new Armor { Variant = new ArmorVariant(0) { Modifiers = new Modifier(0, 0, 1, 4, 0, 2) } };
            p.Trinket = new Trinket(0, "Charm", new List<Profinciency>()) { Modifiers = new Modifier(0, 1, 0, 0, 0, 0) };
            Assert.Equal(3, p.Physical);
            Assert.Equal(2, p.Mental);
            Assert.Equal(2, p.Social);
            Assert.Equal(4 + 3 * Player.HPPerPower, p.HPMax);
            Assert.Equal(3 + 3 * Player.DamagePerPower, p.Damage);
            Assert.Equal(2, p.DamageReduction);
            Assert.Equal(1, p.DamageReductionBeta);

            // An assigned Physical reads back as given, and removing the armor afterwards leaves
            // it at 5 instead of taking the armor's share off.
            p.Physical = 5;
            Assert.Equal(5, p.Physical);
            p.Armor = Armor.Unarmored;
            Assert.Equal(5, p.Physical);
        }

        [Fact]
        public void RelationsStashUnlocksAtTheThresholdsAndStoreKeepsThem()
        {
            Player p = NewPlayer();
            var raised = new List<string>();
            p.RaceUnlocking += i => raised.Add("race" + i);
            p.BackgroundUnlocking += i => raised.Add("bg" + i);
            p.UltimateUnlocking += i => raised.Add("ult" + i);

            // One below the threshold stashes nothing.
            p.Relation(2, Race.UNLOCK_VALUE - 1);
            Assert.False(p.IsRaceUnlockStashed(2));
            p.Relation(2, Background.UNLOCK_VALUE);
            p.Relation(2, Background.ULTIMATE_UNLOCK_VALUE + 5);
            // Each event fires once per kind, so this second value over the ultimate threshold
            // raises no second "ult2".
            p.Relation(2, Background.ULTIMATE_UNLOCK_VALUE + 6);
            Assert.Equal(new[] { "race2", "bg2", "ult2" }, raised);
            // Reaching a threshold only stashes the unlock. IsRaceUnlocked and
            // IsBackgroundUnlocked stay false until StoreUnlocks.
            Assert.True(p.IsRaceUnlockStashed(2) && p.IsBackgroundUnlockStashed(2) && p.IsUltimateUnlocked(2));
            Assert.False(p.IsRaceUnlocked(2) || p.IsBackgroundUnlocked(2));

            // Stored unlocks survive Reset, but the ultimate unlock does not.
            p.StoreUnlocks();
            p.Reset();
            Assert.True(p.IsRaceUnlocked(2) && p.IsBackgroundUnlocked(2) && p.IsRaceUnlockStashed(2));
            Assert.False(p.IsUltimateUnlocked(2));

            // Base relations include the Human race's boost and never stash an unlock.
            p.SetBackgroundBaseRelations(5);
            Assert.False(p.IsBackgroundUnlockStashed(5));
            Assert.Equal(Background.BaseRelations[5, 5] + Race.Human.Modifiers.RelationBoost, p.Relation(5));
        }

        [Fact]
        public void CommonerSkillNeedsAnotherOpenBackground()
        {
            Player p = NewPlayer();
            Assert.False(p.IsCommonerSkillEligible);
            p.Relation(1, Background.UNLOCK_VALUE);
            Assert.False(p.IsCommonerSkillEligible);
            // Eligibility is read live, so a change of race alone flips it.
            p.RaceIndex = Race.Elf.ID;
            Assert.True(p.IsCommonerSkillEligible);
            // Once background 1 is the player's own, it no longer counts as another open one.
            p.BackgroundIndex = 1;
            Assert.False(p.IsCommonerSkillEligible);
        }

        [Fact]
        public void DamageHealAndDying()
        {
            Player p = NewPlayer();
            p.HPMax = 10;
            p.RestoreHP();
            int dying = 0;
            p.Dying += (s, e) => dying++;
            p.ReceiveDamage(4, AEntity.DamageType.FIGHT);
            // Heal stops at HPMax. 50 percent of 10 is 5, and exactly 5 damage takes HP to 0 and
            // raises Dying once.
            p.Heal(100);
            Assert.Equal(10, p.CurrentHP);
            p.SetHPToPercentage(50);
            Assert.Equal(5, p.CurrentHP);
            p.ReceiveDamage(5, AEntity.DamageType.MAGIC);
            Assert.Equal(0, p.CurrentHP);
            Assert.Equal(1, dying);
        }
    }
}
