namespace MIDALIN.Entity {
	using System;

	/**
	 * SUMMARY: Generic class for describing objects having a 
	 * health property, such as characters or enemies
	 */
	 public abstract class AEntity {
	 	/// <summary>
	 	/// Starts with an empty handler, so the setter can raise it without a null check.
	 	/// </summary>
	 	public event Action CurrentHPChange = delegate { };
	 	
		public enum DamageType { FIGHT, MAGIC, TRAP }
		protected int _currentHP;
		
		protected AEntity() {
		}
		
		public int CurrentHP {
			get { return _currentHP; }
			// Raised on every assignment, even when the value is unchanged.
			protected set { _currentHP = value; CurrentHPChange(); }
		}
		
		public event EventHandler Dying;
		protected virtual void OnDying() { if (Dying != null) { Dying(this, EventArgs.Empty); } }
		
		public virtual void ReceiveDamage(int amount, DamageType damageType) {
			// Raises Dying on every hit while HP is at or below zero, not just the first.
			if (CurrentHP <= 0) { if (Dying != null) { OnDying(); } }
		}
	}
}
