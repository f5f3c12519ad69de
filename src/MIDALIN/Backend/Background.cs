/*
 * Holds fixed data for ten character backgrounds as parallel static tables that share one index:
 * the BackgroundLabel order, the Factions, Names and SpecialAttacks arrays, the rows and columns
 * of BaseRelations, and the Backgrounds array, whose entries carry IDs 0 to 9 in the same order.
 * Each Background instance stores only its ID, a trait attribute and a Modifier, all set once by
 * the constructor.
 */
namespace MIDALIN.Backend {
	using MIDALIN.Entity;
	
	public class Background {
		public enum BackgroundLabel {COM, WOO, STO, BLO, TRI, TEM, SHI, MAG, HUN, BAR}

		//Constants
		public const int UNLOCK_VALUE = 50;
		public const int ULTIMATE_UNLOCK_VALUE = 68;
		public static string[] Factions = new string[] {
			"Commoners", 
			"Woodland Keepers",
			"Stonecutters",
			"Clan Bloodysail",
			"Tricked Witch Fellowship",
			"Temple",
			"Shield Brothers",
			"Magi Council",
			"Hounds",
			"Barons"
		};
		
		public static string[] Names = new string[] {
			"Commoner",
			"Druid",
			"Herald",
			"Brute",
			"Pathfinder",
			"Cleric",
			"Warrior",
			"Mage",
			"Hunter",
			"Rogue"
		};
		
		public static string[] SpecialAttacks = new string[] {
			"Hard Push",
			"Feral Blow",
			"Headbutt",
			"Fury",
			"Lucky Shot",
			"Exorcism",
			"Counter Attack",
			"Arcane Shot",
			"Accurate Shot",
			"Dirty Strike"
		};
		
		/// <summary>
		/// Rows and columns follow the same background order, but the table is not symmetric, so
		/// index order matters: [0,2] is 25 while [2,0] is 20. Every diagonal entry is 50, equal to
		/// UNLOCK_VALUE.
		/// </summary>
		public static int[,] BaseRelations = new int[,] {
			{50,	15,		25,		10,		25,		25,		25,		20,		30,		25},
			{15,	50,		20,		10,		20,		15,		20,		25,		15,		20},
			{20,	20,		50,		10,		25,		15,		25,		25,		20,		10},
			{10,	10,		10,		50,		20,		10,		20,		15,		15,		25},
			{20,	20,		25,		20,		50,		20,		20,		25,		20,		20},
			{30,	15,		15,		10,		20,		50,		20,		15,		30,		15},
			{20,	20,		25,		20,		20,		20,		50,		25,		15,		20},
			{20,	25,		25,		15,		25,		15,		25,		50,		20,		20},
			{30,	15,		20,		15,		20,		30,		15,		20,		50,		20},
			{20,	20,		10,		25,		20,		15,		20,		20,		20,		50}
		};

		/// <summary>
		/// Each entry's ID equals its array position, so Backgrounds[id].ID == id. All ten use a
		/// Modifier with zero bonuses and 1f factors, which leaves any Modifier unchanged when
		/// added to it.
		/// </summary>
		public static Background[] Backgrounds = new Background[] {
			new Background(0, Attrib.POW, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Commoner
			new Background(1, Attrib.WIT, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Druid
			new Background(2, Attrib.CUN, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Herald
			new Background(3, Attrib.POW, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Brute
			new Background(4, Attrib.CUN, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Pathfinder
			new Background(5, Attrib.WIT, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Cleric
			new Background(6, Attrib.POW, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Warrior
			new Background(7, Attrib.WIT, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Mage
			new Background(8, Attrib.POW, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Hunter
			new Background(9, Attrib.CUN, new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0)), //Rogue
		};
		
		//Fields
		public int ID { get; private set; }
		public Modifier Modifiers { get; private set; }
		public Attrib Trait { get; private set; }

		public Background(int id, Attrib trait, Modifier backgroundModifier) {
			ID = id;
			
			Trait = trait;
			
			Modifiers = backgroundModifier;
		}
	}
}
