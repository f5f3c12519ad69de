/*
 * Checks character creation, the shop, the character sheet and the commoner skill, mostly by
 * clicking and calling controllers through text commands and then reading texts, buttons and
 * Player values. Each test creates its own Play, so the shop test can start a second one halfway
 * through. The shop and sheet checks add up gold and hit points across purchases from the 100 gold
 * a new character starts with.
 */
using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.Entity;
using MIDALIN.Proxy;
using UnityEngine.UI;
using UnityEngineStandIn;
using Xunit;

namespace Tests
{
    /// Character creation, the shop, the character sheet and the commoner skill.
    public class CharacterTests
    {
        /// <summary>
        /// Read anew on every access, so after a second Play is created it returns that game's
        /// player.
        /// </summary>
        static Player Player { get { return GameManager.StaticPlayerInstance; } }

        [Fact]
        public void CharacterCreationShowsTheChoicesAndLocksWhatIsNotUnlocked()
        {
            var play = new Play();
            play.NewCharacter(0, "CUN");
            // Three NextRace calls reach an Orc. Picking background 3 gives Brute, with Power 2
            // and Damage 4, and both panels show the Clan Bloodysail relation at 50. The race is
            // locked, so Done stays disabled.
            play.Do("call Character CharacterController.NextRace", "call Character CharacterController.NextRace",
                "call Character CharacterController.NextRace", "click Canvas/Creation/Backgrounds/3");
            Assert.Contains("Race/Title: Orc", play.Show("Canvas/Creation"));
            Assert.Contains("Background/Title: Brute", play.Show("Canvas/Creation"));
            Assert.Contains("Attributes/Power: 2", play.Show("Canvas/Creation"));
            Assert.Contains("Attributes/Cunning: 2", play.Show("Canvas/Creation"));
            Assert.Contains("Relations/3: Clan Bloodysail: 50", play.Show("Canvas/Creation/Relations"));
            Assert.Contains("Relations/3: Clan Bloodysail: 50", play.Show("Canvas/Side/Relations"));
            Assert.Equal("2", play.Get<Text>("Canvas/Side/Power").text);
            Assert.Equal("4", play.Get<Text>("Canvas/Side/Damage").text);
            Assert.True(World.Find("Canvas/Creation/Race/Locked").activeSelf);
            Assert.False(play.Get<Button>("Canvas/Creation/Done").interactable);

            // One more NextRace resets the background to Commoner and disables background button
            // 3. Done then enables, with 100 gold and 5 of 5 HP.
            play.Do("call Character CharacterController.NextRace");
            Assert.Contains("Background/Title: Commoner", play.Show("Canvas/Creation"));
            Assert.False(play.Get<Button>("Canvas/Creation/Backgrounds/3").interactable);
            Assert.True(play.Get<Button>("Canvas/Creation/Done").interactable);
            Assert.Equal(100, Player.Gold);
            Assert.Contains("HP: 5/5", play.Show("Canvas/Side/HP"));

            // Gender index 1 loads the female model. ScaleHeight 0.25 gives a y scale of 1 + 0.25
            // = 1.25.
            play.Do("call Character CharacterController.SetGender 1", "call Character CharacterController.ScaleHeight 0.25");
            Assert.Equal("female", Player.Gender.SelectedLabel);
            UnityEngine.Transform model = World.Find("World/CharacterSpot/humanfemale(Clone)").transform;
            Assert.Equal(1.25f, model.localScale.y);
            play.Do("call Character CharacterController.NextHairStyle", "call Character CharacterController.NextSkinColor");
            Assert.NotNull(World.Find("World/CharacterSpot/humanfemale(Clone)/hair_long0_Humanfemale(Clone)"));
            var skin = play.Get<Alvadex_MeshColorChanger>("World/SkinColors");
            // One NextSkinColor step gives the skin material entry 1 of the color table.
            Assert.Equal(skin.ColorAssociation[1].Color, play.Get<CharacterController>("Character").SkinMaterial.color);
            // Buying the studded variant of Leather Armor shows its helm on the model, and
            // TakeOffHelm hides it again without selling anything.
            play.Do("click \"Canvas/Shop/Armors/List/Leather Armor\"", "click Canvas/Shop/Variants/Next", "call Character ShopController.Buy");
            UnityEngine.GameObject helm = World.Find("World/CharacterSpot/humanfemale(Clone)/Studded Leather Helm");
            Assert.True(helm.activeSelf);
            play.Do("call Character CharacterController.TakeOffHelm");
            Assert.False(helm.activeSelf);

            Button next = play.Get<Button>("Canvas/Creation/Continue");
            // The exclamation mark is dropped from the typed name. The doubled hyphen is kept but
            // leaves Continue disabled, and the longer name with single hyphens and spaces enables
            // it.
            play.Do("set Canvas/Creation/Name \"Ann--Marie!\"");
            Assert.Equal("Ann--Marie", play.Get<InputField>("Canvas/Creation/Name").text);
            Assert.False(next.interactable);
            play.Do("set Canvas/Creation/Name \"Ann-Marie of the Vale\"");
            Assert.True(next.interactable);
            // Forty letters are cut to the 29-character limit.
            play.Do("set Canvas/Creation/Name " + new string('a', 40));
            Assert.Equal(29, play.Get<InputField>("Canvas/Creation/Name").text.Length);
        }

        [Fact]
        public void TheShopSellsEquipsAndRefuses()
        {
            var play = new Play();
            play.NewCharacter();
            // Leather Armor costs 40: 100 becomes 60. HPMax becomes 3 + 2 * HPPerPower, and the
            // gold-spent stat reads 40.
            play.Do("click \"Canvas/Shop/Armors/List/Leather Armor\"", "call Character ShopController.Buy");
            Assert.Equal(60, Player.Gold);
            Assert.Equal("Leather Armor", Player.Armor.Variant.Name);
            Assert.Equal(3 + 2 * Player.HPPerPower, Player.HPMax);
            Assert.Equal(40, StatsManager.GetStat(StatsManager.Stats.TGOL_SPE));
            // A second StatsManager added and given a frame must leave the recorded spend at 40.
            new UnityEngine.GameObject("Sheet").AddComponent<StatsManager>();
            play.Do("wait 0.1");
            Assert.Equal(40, StatsManager.GetStat(StatsManager.Stats.TGOL_SPE));

            // Chainmail is refused for this character. The Buckler brings gold from 60 to 30, and
            // the 30 left is too little for the bow, which is refused.
            play.Do("click Canvas/Shop/Armors/List/Chainmail", "call Character ShopController.Buy");
            Assert.Contains("cannot wear this armour", play.Show("Canvas/Shop/Error"));
            play.Do("click Canvas/Shop/Armors/List/Buckler", "call Character ShopController.Buy");
            play.Do("click Canvas/Shop/Weapons/List/Bow", "call Character ShopController.Buy");
            Assert.Contains("too little gold", play.Show("Canvas/Shop/Error"));
            Assert.Equal(30, Player.Gold);
            Assert.True(Player.WearsShield());

            // With 200 gold the bow is bought as a piercing weapon. Buying the Buckler again is
            // refused as incompatible, yet the weapon reads Unarmed, the shield stays on, and gold
            // reads 130.
            play.Do("set Canvas/Console/Input \"set Gold 200\"");
            play.Do("click Canvas/Shop/Weapons/List/Bow", "call Character ShopController.Buy");
            Assert.Equal(WeaponType.Pierce, Player.Weapon.Category.Type);
            play.Do("click Canvas/Shop/Armors/List/Buckler", "call Character ShopController.Buy");
            Assert.Contains("cannot go together", play.Show("Canvas/Shop/Error"));
            Assert.Equal(Weapon.Unarmed, Player.Weapon);
            Assert.True(Player.WearsShield());
            Assert.Equal(130, Player.Gold);

            Button draught = play.Get<Button>("Canvas/Shop/Potions/List/Healing Draught");
            // Drinking the draught labels it Drunk, disables its button and adds 2 to HPMax.
            play.Do("click \"Canvas/Shop/Potions/List/Healing Draught\"", "call Character ShopController.Buy");
            Assert.Contains("Drunk", play.Show("Canvas/Shop/Potions"));
            Assert.False(draught.interactable);
            Assert.Equal(3 + 2 + 2 * Player.HPPerPower, Player.HPMax);
            // The charm is bought but the amulet is only selected, so after switching to Italian
            // only the charm reads as equipped, and the draught reads as drunk.
            play.Do("click \"Canvas/Shop/Trinkets/List/Lucky Charm\"", "call Character ShopController.Buy",
                "click \"Canvas/Shop/Trinkets/List/Amulet of Wit\"", "click Canvas/Options/Languages/ITA");
            Assert.Contains("Equipaggiato", play.Show("Canvas/Shop/Trinkets/List/Lucky Charm"));
            Assert.DoesNotContain("Equipaggiato", play.Show("Canvas/Shop/Trinkets/List/Amulet of Wit"));
            Assert.Contains("Bevuta", play.Show("Canvas/Shop/Potions/List/Healing Draught"));
            // Expiring potions empties Player.Potions and re-enables the draught's button.
            play.Do("call Character ShopController.ExpirePotions");
            Assert.True(draught.interactable);
            Assert.Empty(Player.Potions);

            // FilterEquipment 1 acts as a toggle: the first call hides Sword and keeps Staff, and
            // the second call shows Sword again.
            play.Do("call Character ShopController.FilterEquipment 1");
            Assert.False(World.Find("Canvas/Shop/Weapons/List/Sword").activeSelf);
            Assert.True(World.Find("Canvas/Shop/Weapons/List/Staff").activeSelf);
            play.Do("call Character ShopController.FilterEquipment 1");
            Assert.True(World.Find("Canvas/Shop/Weapons/List/Sword").activeSelf);

            play = new Play();
            play.NewCharacter();
            // In a fresh game the bow is bought first, then gold is set to 20 and the Buckler is
            // refused, and the bow stays equipped.
            play.Do("click Canvas/Shop/Weapons/List/Bow", "call Character ShopController.Buy",
                "click Canvas/Shop/Armors/List/Buckler", "set Canvas/Console/Input \"set Gold 20\"", "call Character ShopController.Buy");
            Assert.Contains("too little gold", play.Show("Canvas/Shop/Error"));
            Assert.Equal(WeaponType.Pierce, Player.Weapon.Category.Type);
        }

        [Fact]
        public void TheCharacterSheetShowsTheAdventurer()
        {
            var play = new Play();
            play.NewCharacter();
            // Gold on the sheet is 100 - 40 for the armor + 30 earned = 90, matching the spent and
            // earned lines checked below.
            play.Do("click \"Canvas/Shop/Armors/List/Leather Armor\"", "call Character ShopController.Buy");
            play.StartQuest("The Lost Ring");
            play.Choose(0);
            play.Do("call GameManager StatsManager.Open");
            string sheet = play.Show("Canvas/CharacterSheet").Replace("Canvas/CharacterSheet/", string.Empty);
            Assert.Contains("HP: " + (3 + 2 * Player.HPPerPower), sheet);
            Assert.Contains("Gold: 90", sheet);
            Assert.Contains("DamageReduction: 1", sheet);
            Assert.Contains("Wit: 2", sheet);
            Assert.Contains("Gold spent in armory: 40", sheet);
            Assert.Contains("Gold earned: 30", sheet);
            // The buff tooltip's line break is shown as " / " in the flattened sheet text.
            Assert.Contains("Modifiers/Buff(Clone)/Tooltip/Text: Wit + 1 / Condition: Moderate", sheet);
            Assert.True(World.Find("Canvas/CharacterSheet/Races/0/img_unlocked").activeSelf);
            Assert.False(World.Find("Canvas/CharacterSheet/Races/1/img_unlocked").activeSelf);
            play.Do("call GameManager StatsManager.Close");
            // Closing the sheet turns off the preview camera.
            Assert.False(World.Find("Cameras/Preview").activeSelf);
        }

        [Fact]
        public void ACommonerTakesAnotherBackgroundTheyUnlocked()
        {
            var play = new Play();
            play.NewCharacter();
            // One NextRace gives an Elf, and the armor takes gold from 100 to 60. Relation 1 is
            // then set to UNLOCK_VALUE before the quest ends, which makes the commoner skill
            // button appear.
            play.Do("call Character CharacterController.NextRace", "click \"Canvas/Shop/Armors/List/Leather Armor\"", "call Character ShopController.Buy");
            Player.Relation(1, Background.UNLOCK_VALUE);
            play.Do("call GameManager GameManager.EndQuest");
            Assert.True(World.Find("Canvas/Side/CommonerSkill").activeSelf);

            play.Do("click Canvas/Side/CommonerSkill");
            Assert.True(World.Find("Canvas/CommonerSkill").activeSelf);
            // Only background 1 can be chosen, and Done stays disabled until a background is
            // picked.
            Assert.True(play.Get<Toggle>("Canvas/CommonerSkill/Backgrounds/1").interactable);
            Assert.False(play.Get<Toggle>("Canvas/CommonerSkill/Backgrounds/2").interactable);
            Assert.False(play.Get<Button>("Canvas/CommonerSkill/Done").interactable);
            play.Do("click Canvas/CommonerSkill/Backgrounds/1");
            Assert.Contains("Become a druid.", play.Show("Canvas/CommonerSkill/Description"));
            // A second click on the chosen toggle leaves it on rather than clearing the choice.
            play.Do("click Canvas/CommonerSkill/Backgrounds/1");
            Assert.True(play.Get<Toggle>("Canvas/CommonerSkill/Backgrounds/1").isOn);
            // Taking the Druid background closes the panel, strips the armor, hides the side
            // button and adds 20 to the 60 left, giving 80. Leather Armor's text is no longer
            // black, while Robe's is.
            play.Do("click Canvas/CommonerSkill/Done");
            Assert.Equal(1, Player.BackgroundIndex);
            Assert.Equal("Druid", play.Get<Text>("Canvas/Side/BackgroundName").text);
            Assert.False(World.Find("Canvas/CommonerSkill").activeSelf);
            Assert.Equal(Armor.Unarmored, Player.Armor);
            Assert.NotEqual(UnityEngine.Color.black, play.Get<Text>("Canvas/Shop/Armors/List/Leather Armor/Text").color);
            Assert.Equal(UnityEngine.Color.black, play.Get<Text>("Canvas/Shop/Armors/List/Robe/Text").color);
            Assert.Equal(60 + 20, Player.Gold);
            Assert.False(World.Find("Canvas/Side/CommonerSkill").activeSelf);
            // A new Play on the same save folder lists the Elf race in profile slot 0, so the
            // change was written to disk.
            Assert.Contains("Race: Elf", new Play(play.SaveFolder).Show("Canvas/Menu/Profiles/Slot0"));
        }
    }
}
