/*
 * Assigns a selection to a referenced enumeration value, can undo it, and stores itself as text.
 * The constructors or Deserialize fix the target Ref, the operator and the wanted selection.
 * Compute writes that selection, and Revert puts back the value copied earlier. Revert only works
 * after Revertible is set true, since the flag starts false.
 */
using System;
using System.Linq;

namespace MIDALIN.Backend
{
	public class EnumAction : ISerializable, IActable, IActionRevertable
	{
		private Ref lhs;
		private Operator opt;
		private CustomEnum rhs;

		protected CustomEnum originalValue;
		protected bool _isRevertible;

		public EnumAction(Ref lhs, Operator opt, CustomEnum rhs)
        {
			this.lhs = lhs;
			// Only this constructor and Deserialize record the value to restore, so Revert after the
			// index or label constructors sets the Ref to null. A copy is kept, since Compute changes
			// the selection on the value it reads.
			originalValue = ((CustomEnum)lhs.Value).Clone(true);
			this.opt = opt;
			this.rhs = rhs;
        }

		public EnumAction(Ref lhs, Operator opt, int enumIndex)
        {
			this.lhs = lhs;
			this.opt = opt;

			rhs = ((CustomEnum)lhs.Value).Clone(false);
			rhs.SelectedValue = enumIndex;
        }

		public EnumAction(Ref lhs, Operator opt, string enumLabel)
        {
			this.lhs = lhs;
			this.opt = opt;

			rhs = ((CustomEnum)lhs.Value).Clone(false);
			// Looks up the index of the given label on the clone and selects it.
			rhs.SelectedValue = rhs[enumLabel];
		}

		public EnumAction(string deserializable)
        {
			Deserialize(deserializable);
        }

		public bool Revertible
        {
			get {
				return _isRevertible;
			}
            set {
				_isRevertible = value;
            }
        }

		/// <summary>
		/// Sets the selection on the enumeration read from the Ref, then stores a clone of it back
		/// as the Ref's value; any operator other than ASSIGN throws.
		/// </summary>
		public void Compute()
        {
			CustomEnum value = (CustomEnum)lhs.Value;
            switch (opt)
            {
				case Operator.ASSIGN:
					value.SelectedValue = rhs.SelectedValue;
					lhs.Value = value.Clone(true);
					break;
				default:
					throw new Exception("Unhandled operand");
            }
        }
		public void Revert()
        {
            if (Revertible)
            {
                lhs.Value = originalValue;
            }
            else
            {
                throw new Exception("Irrevertible Action");
            }
        }
		public override string ToString()
        {
			return lhs.Label + ": " + rhs.SelectedLabel;
        }

		/// <summary>
		/// Writes the Ref's key in Ref.RefList, the operator, the enumeration id, the selected
		/// index and the flag, separated by spaces, in the order Deserialize reads them back.
		/// </summary>
		public string Serialize()
        {
			return Ref.RefList.FirstOrDefault(v => v.Value == lhs).Key + " " + opt + " " 
					+ rhs.Id + " " + rhs.SelectedValue + " " + Revertible;
        }

		public void Deserialize(string obj)
        {
			string[] parts = obj.Split(' ');
			lhs = Ref.RefList[int.Parse(parts[0])];
			originalValue = ((CustomEnum)lhs.Value).Clone(true);
			opt = (Operator)Enum.Parse(typeof(Operator), parts[1]);
			CustomEnum ce = EnumManager.Get(int.Parse(parts[2]));
			ce.SelectedValue = int.Parse(parts[3]);
			rhs = ce;
			Revertible = bool.Parse(parts[4]);
		}

		public enum Operator
        {
			ASSIGN
        }
	}
}
