using System;

namespace MIDALIN.Backend
{
	/// <summary>
	/// A description of the intended action of passing the event based on the state of the game.
	/// </summary>
	internal class EnumEvent : IActable
	{
		/// <summary>
		/// Sets a CustomEnum value to a chosen entry with no undo and no serialization.
		/// </summary>
		private Ref lhs;
		private CustomEnum rhs;

		public EnumEvent(Ref lhs, CustomEnum rhs)
		{
			this.lhs = lhs;
			this.rhs = rhs;
		}
		
		public EnumEvent(Ref lhs, int selectedIndex)
        {
			this.lhs = lhs;
			rhs = ((CustomEnum)lhs.Value).Clone(false);
			rhs.SelectedValue = selectedIndex;
        }

		public EnumEvent(Ref lhs, string selectedLabel)
        {
			this.lhs = lhs;
			rhs = ((CustomEnum)lhs.Value).Clone(false);
			rhs.SelectedValue = rhs[selectedLabel];
		}

		/// <summary>
		/// Updates the observing game object.
		/// </summary>
		public void Compute()
		{
			// Same update as EnumAction.Compute with ASSIGN: the selection changes, then a clone
			// is stored back into the Ref.
			CustomEnum value = (CustomEnum)lhs.Value;
			value.SelectedValue = rhs.SelectedValue;
			lhs.Value = value.Clone(true);
		}
	}
}
