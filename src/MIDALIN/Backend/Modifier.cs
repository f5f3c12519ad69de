/*
 * Bundles additive bonuses (Power, Wit, Cunning, HP, Damage, DamageReduction, RelationBoost) with
 * multiplicative Gold and Relation factors, which + combines into a new Modifier.
 */
namespace MIDALIN.Backend {
	public class Modifier {
		
		public static Modifier EmptyInstance = new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0);
		public static Modifier Empty { get { return new Modifier(0, 0, 0, 0, 0, 0, 1f, 1f, 0); } }
		/// <summary>
		/// Leaves Gold and Relation at 0f, not 1f, so adding this instance zeroes those factors in
		/// the result.
		/// </summary>
		public Modifier() { }

		
		public Modifier(int phy, int men, int soc, int hp, int dmg, int res, float gold = 1f, float relation= 1f, int relationBoost = 0) {
			Power = phy;
			Wit = men;
			Cunning = soc;
			HP = hp;
			Damage = dmg;
			DamageReduction = res;
			Gold = gold;
			Relation = relation;
			RelationBoost = relationBoost;
		}
		
		public int Power { get; private set; }
		public int Wit { get; private set; }
		public int Cunning { get; private set; }
		public int HP { get; private set; }
		public int Damage { get; private set; }
		public int DamageReduction { get; private set; }
		public float Gold { get; private set; }
		public float Relation { get; private set; }
		public int RelationBoost { get; private set; }
		
		/// <summary>
		/// Sums additive fields and multiplies factors: Gold 1.1f + Gold 1.2f gives 1.32f, Power 2
		/// + 3 gives 5.
		/// </summary>
		public static Modifier operator +(Modifier m1, Modifier m2) {
			return new Modifier(
				m1.Power + m2.Power,
				m1.Wit + m2.Wit,
				m1.Cunning + m2.Cunning,
				m1.HP + m2.HP,
				m1.Damage + m2.Damage,
				m1.DamageReduction + m2.DamageReduction,
				m1.Gold * m2.Gold,
				m1.Relation * m2.Relation,
				m1.RelationBoost + m2.RelationBoost
			);
		}
	}
}
