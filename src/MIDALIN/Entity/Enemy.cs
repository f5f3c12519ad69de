/*
 * Models an enemy whose Condition band is recomputed from its remaining HP fraction on each hit
 * before the base class checks for Dying.
 */
namespace MIDALIN.Entity {
	using System;
	
	public class Enemy : AEntity {
		public enum Condition { UNDAMAGED, SCRATCHED, BLEEDING, WOUNDED, DYING, DEAD }
		public enum Category { LIGHT, BEAST, ARMORED }
		
		public Enemy(string name, int maxHP, int damage, Category type) {
			MaxHP = CurrentHP = maxHP;
			
			Name = name;
			
			CurrentCondition = Condition.UNDAMAGED;
			
			Type = type;
			
			Damage = damage;
		}
		public Condition CurrentCondition { get; private set; }
		public Category Type { get; private set; }
		public string Name { get; private set; }
		public int MaxHP { get; private set; }
		public int Damage { get; private set; }
		
		public override void ReceiveDamage(int amount, DamageType type) {
			CurrentHP -= amount;
			// The float cast avoids integer division; e.g. MaxHP 40 hit for 15 gives 25/40 =
			// 0.625, which is BLEEDING. HP is not clamped, so any value at or below zero is DEAD,
			// and a fraction of 1 or more leaves the condition unchanged.
			float percentage = (float)CurrentHP / MaxHP;
			if (percentage >= .75f && percentage < 1f) { CurrentCondition = Condition.SCRATCHED; }
			else if (percentage >= .5f && percentage < .75f) { CurrentCondition = Condition.BLEEDING; }
			else if (percentage >= .25f && percentage < .5f) { CurrentCondition = Condition.WOUNDED; }
			else if (percentage > 0f && percentage < .25f) { CurrentCondition = Condition.DYING; }
			else if (percentage <= 0f) { CurrentCondition = Condition.DEAD; }
			
			base.ReceiveDamage(amount, type);
		}
	}
}
