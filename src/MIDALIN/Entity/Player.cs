namespace MIDALIN.Entity {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using MIDALIN.Backend;

	/**
	 * SUMMARY: The adventurer. Attributes, HP, damage and damage reduction are the base values
	 * plus the race's, the background's and the equipment's modifiers and the chosen attribute;
	 * HP and damage also grow with Power. Relations with the ten factions unlock races,
	 * backgrounds and masteries: an unlock reached during a run is stashed, and StoreUnlocks
	 * keeps the stash for the next adventurers of the profile.
	 */
	public class Player : AEntity {
		public const int BalancedBarLimit = 30;
		public const int RenownDivisor = 100;
		public const int RenownBarLimit = 30;
		public const int HPPerPower = 5;
		public const int DamagePerPower = 2;

		public delegate void PropertyChanged(object pre, object current);
		public event PropertyChanged GoldChange = delegate { };
		public event Action<int> RaceChange = delegate { };
		public event Action<int> BackgroundChange = delegate { };
		public event Action<int> GenderChange = delegate { };
		public event Action<int> RaceUnlocking = delegate { };
		public event Action<int> BackgroundUnlocking = delegate { };
		public event Action<int> UltimateUnlocking = delegate { };
		public event Action PropertiesInvalidate = delegate { };
		public event Action Invalidating = delegate { };
		public event Action<int[]> SocialsInvalidate = delegate { };

		// The values given at construction, which Reset returns to.
		private readonly int[] initialValues;
		private readonly int initialGold, initialRelation, relationBoost;

		private int power, wit, cunning, hp, damage, damageReduction;
		private int gold, raceIndex, backgroundIndex, genderIndex;
		private int[] relations = new int[Background.Backgrounds.Length];
		private int[] lastSocials;

		private bool[] storedRace, storedBackground, stashedRace, stashedBackground, ultimate;

		public Player(int physical, int mental, int social, int hp, int damage, int damageReduction, int gold, int relation, int relationBoost) {
			initialValues = new int[] { physical, mental, social, hp, damage, damageReduction };
			initialGold = gold;
			initialRelation = relation;
			this.relationBoost = relationBoost;
			Potions = new List<Potion>();
			ResetUnlocks();
			Reset();
		}

		#region Attributes
		public Attrib AttribChoice { get; set; }

		/// <summary>The race's, the background's and the equipment's modifiers together.</summary>
		private Modifier Modifiers {
			get {
				Modifier sum = Race.Modifiers + Background.Modifiers;
				if (Weapon != null && Weapon.Variant != null) sum += Weapon.Variant.Modifiers;
				if (Armor != null && Armor.Variant != null) sum += Armor.Variant.Modifiers;
				if (Shield != null) sum += Shield.Modifiers;
				if (Trinket != null) sum += Trinket.Modifiers;
				foreach (Potion potion in Potions) sum += potion.Modifiers;
				return sum;
			}
		}

		private int Choice(Attrib attrib) { return AttribChoice == attrib ? 1 : 0; }

		// Each setter moves the base value so that the total becomes the value given, and raises
		// PropertiesInvalidate so that what follows the attribute is shown anew.
		public int Physical {
			get { return power + Modifiers.Power + Choice(Attrib.POW); }
			set { power += value - Physical; InvalidateProperties(); }
		}

		public int Mental {
			get { return wit + Modifiers.Wit + Choice(Attrib.WIT); }
			set { wit += value - Mental; InvalidateProperties(); }
		}

		public int Social {
			get { return cunning + Modifiers.Cunning + Choice(Attrib.CUN); }
			set { cunning += value - Social; InvalidateProperties(); }
		}

		public int HPMax {
			get { return hp + Modifiers.HP + HPPerPower * Physical; }
			set { hp += value - HPMax; }
		}

		public int Damage {
			get { return damage + Modifiers.Damage + DamagePerPower * Physical; }
			set { damage += value - Damage; }
		}

		/// <summary>Taken from each blow in a fight.</summary>
		public int DamageReduction {
			get { return damageReduction + Modifiers.DamageReduction; }
		}

		/// <summary>Taken from damage dealt outside the exchange of blows (magic, traps, hits): half the
		/// damage reduction, rounded down.</summary>
		public int DamageReductionBeta {
			get { return DamageReduction / 2; }
		}

		public string PhysicalToStr { get { return AttribToStr("Power", Physical, power, Race.Modifiers.Power, Background.Modifiers.Power, Choice(Attrib.POW)); } }

		public string MentalToStr { get { return AttribToStr("Wit", Mental, wit, Race.Modifiers.Wit, Background.Modifiers.Wit, Choice(Attrib.WIT)); } }

		public string SocialToStr { get { return AttribToStr("Cunning", Social, cunning, Race.Modifiers.Cunning, Background.Modifiers.Cunning, Choice(Attrib.CUN)); } }

		private static string AttribToStr(string label, int total, int baseValue, int race, int background, int choice) {
			int equipment = total - baseValue - race - background - choice;
			return Locale._(label) + ": " + total + Environment.NewLine
				+ Locale._("Base") + ": " + baseValue + Environment.NewLine
				+ Locale._("Race") + ": " + Signed(race) + Environment.NewLine
				+ Locale._("Background") + ": " + Signed(background) + Environment.NewLine
				+ Locale._("Choice") + ": " + Signed(choice) + Environment.NewLine
				+ Locale._("Equipment") + ": " + Signed(equipment);
		}

		private static string Signed(int v) { return (v >= 0 ? "+" : string.Empty) + v; }
		#endregion

		#region Gold and reputation
		public int Gold {
			get { return gold; }
			set {
				int pre = gold;
				gold = value;
				GoldChange(pre, value);
			}
		}

		public int Fame { get; set; }
		/// <summary>Shown and saved as "Honor".</summary>
		public int Loyalty { get; set; }
		public int Morality { get; set; }
		public int Renown { get; set; }

		/// <summary>The length of a bar showing the value's progress within its level of divisor points,
		/// scaled to the limit.</summary>
		public static float BarLength(int value, int divisor, int limit) {
			int progress = ((value % divisor) + divisor) % divisor;
			return (float)progress * limit / divisor;
		}

		public int Relation(int faction) {
			return relations[faction];
		}

		/// <summary>Reaching a threshold stashes the unlock it opens, once: a race at
		/// Race.UNLOCK_VALUE with the faction of that race, a background at Background.UNLOCK_VALUE, its
		/// mastery at Background.ULTIMATE_UNLOCK_VALUE.</summary>
		public void Relation(int faction, int value) {
			int pre = relations[faction];
			relations[faction] = value;
			if (faction < Race.Races.Length && Reaches(pre, value, Race.UNLOCK_VALUE) && !stashedRace[faction]) {
				stashedRace[faction] = true;
				RaceUnlocking(faction);
			}
			if (Reaches(pre, value, Background.UNLOCK_VALUE) && !stashedBackground[faction]) {
				stashedBackground[faction] = true;
				BackgroundUnlocking(faction);
			}
			if (Reaches(pre, value, Background.ULTIMATE_UNLOCK_VALUE) && !ultimate[faction]) {
				ultimate[faction] = true;
				UltimateUnlocking(faction);
			}
		}

		private static bool Reaches(int pre, int value, int threshold) { return pre < threshold && value >= threshold; }

		/// <summary>The relations a new adventurer of the background starts with; they unlock nothing
		/// and are no change for the next recap.</summary>
		public void SetBackgroundBaseRelations(int background) {
			for (int i = 0; i < relations.Length; i++) {
				relations[i] = initialRelation + Background.BaseRelations[background, i] + relationBoost + Modifiers.RelationBoost;
			}
			lastSocials = Socials();
		}

		private int[] Socials() {
			return new int[] { Renown, Fame, Morality, Loyalty }.Concat(relations).ToArray();
		}

		/// <summary>The changes of renown, fame, morality, honor and the ten relations since the last
		/// call.</summary>
		public int[] InvalidateSocials() {
			int[] current = Socials();
			int[] deltas = current.Select((v, i) => v - lastSocials[i]).ToArray();
			lastSocials = current;
			SocialsInvalidate(deltas);
			return deltas;
		}
		#endregion

		#region Identity
		public int RaceIndex {
			get { return raceIndex; }
			set {
				if (raceIndex == value) return;
				raceIndex = value;
				RaceChange(value);
			}
		}

		public int BackgroundIndex {
			get { return backgroundIndex; }
			set {
				if (backgroundIndex == value) return;
				backgroundIndex = value;
				BackgroundChange(value);
			}
		}

		public int GenderIndex {
			get { return genderIndex; }
			set {
				if (genderIndex == value) return;
				genderIndex = value;
				GenderChange(value);
			}
		}

		public Race Race { get { return Race.Races[raceIndex]; } }

		public Background Background { get { return Background.Backgrounds[backgroundIndex]; } }

		public CustomEnum CE_Race { get { return Selected("Race", raceIndex); } }

		public CustomEnum CE_Background { get { return Selected("Class", backgroundIndex); } }

		public CustomEnum Gender { get { return Selected("Gender", genderIndex); } }

		private static CustomEnum Selected(string enumeration, int value) {
			CustomEnum e = EnumManager.Get(enumeration);
			e.SelectedValue = value;
			return e;
		}

		private Guid Guid { get; set; }
		#endregion

		#region Equipment
		public Weapon Weapon { get; set; }
		public Armor Armor { get; set; }
		public Shield Shield { get; set; }
		public Trinket Trinket { get; set; }
		public List<Potion> Potions { get; private set; }

		public bool WearsShield() {
			return Shield != null;
		}
		#endregion

		#region HP
		public override void ReceiveDamage(int amount, DamageType damageType) {
			CurrentHP -= amount;
			base.ReceiveDamage(amount, damageType);
		}

		public void Heal(int amount) {
			CurrentHP = Math.Min(HPMax, CurrentHP + amount);
		}

		public void SetHPToPercentage(int percentage) {
			CurrentHP = HPMax * percentage / 100;
		}

		public void RestoreHP() {
			CurrentHP = HPMax;
		}
		#endregion

		#region Invalidation
		private void ClampHP() {
			if (CurrentHP > HPMax) CurrentHP = HPMax;
		}

		/// <summary>After a change of race, background or equipment.</summary>
		public void InvalidateProperties() {
			ClampHP();
			PropertiesInvalidate();
		}

		/// <summary>The preview of a new adventurer changed: everything shown of it is refreshed.</summary>
		public void DoInvalidatePropertiesOnly() {
			ClampHP();
			Invalidating();
		}

		/// <summary>Everything shown of the player changed, as after a load.</summary>
		public void DoInvalidate() {
			ClampHP();
			Invalidating();
		}
		#endregion

		#region Unlocks
		public bool IsRaceUnlocked(int race) { return storedRace[race]; }

		public bool IsRaceUnlockStashed(int race) { return stashedRace[race]; }

		public bool IsBackgroundUnlocked(int background) { return storedBackground[background]; }

		public bool IsBackgroundUnlockStashed(int background) { return stashedBackground[background]; }

		public bool IsUltimateUnlocked(int background) { return ultimate[background]; }

		/// <summary>A commoner may take another background open to them: one unlocked or stashed, and
		/// for the race-bound ones, of their own race.</summary>
		public bool IsCommonerSkillEligible {
			get {
				if (backgroundIndex != 0) return false;
				for (int bg = 1; bg < stashedBackground.Length; bg++) {
					bool raceBound = bg <= (int)MIDALIN.Backend.BackgroundIndex.ORC;
					if (stashedBackground[bg] && (!raceBound || bg == raceIndex)) return true;
				}
				return false;
			}
		}

		/// <summary>Keeps what this adventurer unlocked for the next ones.</summary>
		public void StoreUnlocks() {
			for (int i = 0; i < storedRace.Length; i++) storedRace[i] |= stashedRace[i];
			for (int i = 0; i < storedBackground.Length; i++) storedBackground[i] |= stashedBackground[i];
		}

		/// <summary>A new profile: only the human race and the commoner background are open.</summary>
		public void ResetUnlocks() {
			storedRace = new bool[Race.Races.Length];
			storedBackground = new bool[Background.Backgrounds.Length];
			storedRace[0] = storedBackground[0] = true;
			ResetStash();
		}

		private void ResetStash() {
			stashedRace = (bool[])storedRace.Clone();
			stashedBackground = (bool[])storedBackground.Clone();
			ultimate = new bool[Background.Backgrounds.Length];
		}

		public JSONNode SerializeUnlocks() {
			JSONNode j = new JSONClass();
			Write(j, "stored_race", storedRace);
			Write(j, "stored_background", storedBackground);
			Write(j, "stashed_race", stashedRace);
			Write(j, "stashed_background", stashedBackground);
			Write(j, "ultimate", ultimate);
			return j;
		}

		private static void Write(JSONNode j, string key, bool[] values) {
			j[key] = new JSONArray();
			for (int i = 0; i < values.Length; i++) j[key][i] = new JSONData(values[i]);
		}

		public void DeserializeUnlocks(JSONNode j) {
			Read(j["stored_race"], storedRace);
			Read(j["stored_background"], storedBackground);
			if (j["stashed_race"] != null) Read(j["stashed_race"], stashedRace);
			else stashedRace = (bool[])storedRace.Clone();
			if (j["stashed_background"] != null) Read(j["stashed_background"], stashedBackground);
			else stashedBackground = (bool[])storedBackground.Clone();
			Read(j["ultimate"], ultimate);
		}

		private static void Read(JSONNode array, bool[] values) {
			for (int i = 0; i < values.Length; i++) values[i] = array[i].AsBool;
		}
		#endregion

		#region Saving
		public JSONNode Serialize() {
			JSONNode j = new JSONClass();
			j["guid"] = Guid.ToString();
			j["race"] = new JSONData(raceIndex);
			j["background"] = new JSONData(backgroundIndex);
			j["gender"] = new JSONData(genderIndex);
			j["choice"] = new JSONData((int)AttribChoice);
			j["power"] = new JSONData(power);
			j["wit"] = new JSONData(wit);
			j["cunning"] = new JSONData(cunning);
			j["hp_base"] = new JSONData(hp);
			j["damage_base"] = new JSONData(damage);
			j["reduction_base"] = new JSONData(damageReduction);
			j["hp"] = new JSONData(CurrentHP);
			j["gold"] = new JSONData(gold);
			j["renown"] = new JSONData(Renown);
			j["fame"] = new JSONData(Fame);
			j["morality"] = new JSONData(Morality);
			j["honor"] = new JSONData(Loyalty);
			for (int i = 0; i < relations.Length; i++) j["relations"][i] = new JSONData(relations[i]);
			return j;
		}

		public void Deserialize(JSONNode j) {
			Guid = new Guid(j["guid"].Value);
			RaceIndex = j["race"].AsInt;
			BackgroundIndex = j["background"].AsInt;
			GenderIndex = j["gender"].AsInt;
			AttribChoice = (Attrib)j["choice"].AsInt;
			power = j["power"].AsInt;
			wit = j["wit"].AsInt;
			cunning = j["cunning"].AsInt;
			hp = j["hp_base"].AsInt;
			damage = j["damage_base"].AsInt;
			damageReduction = j["reduction_base"].AsInt;
			Renown = j["renown"].AsInt;
			Fame = j["fame"].AsInt;
			Morality = j["morality"].AsInt;
			Loyalty = j["honor"].AsInt;
			for (int i = 0; i < relations.Length; i++) relations[i] = j["relations"][i].AsInt;
			CurrentHP = j["hp"].AsInt;
			Gold = j["gold"].AsInt;
			lastSocials = Socials();
		}

		/// <summary>A new adventurer: the base values, no equipment, no stash; the profile's stored
		/// unlocks stay.</summary>
		public void Reset() {
			power = initialValues[0];
			wit = initialValues[1];
			cunning = initialValues[2];
			hp = initialValues[3];
			damage = initialValues[4];
			damageReduction = initialValues[5];
			AttribChoice = Attrib.NONE;
			RaceIndex = 0;
			BackgroundIndex = 0;
			GenderIndex = 0;
			Weapon = Weapon.Unarmed;
			Armor = Armor.Unarmored;
			Shield = null;
			Trinket = null;
			Potions.Clear();
			Renown = Fame = Morality = Loyalty = 0;
			for (int i = 0; i < relations.Length; i++) relations[i] = initialRelation;
			ResetStash();
			Guid = Guid.NewGuid();
			Gold = initialGold;
			RestoreHP();
			lastSocials = Socials();
		}
		#endregion
	}
}
