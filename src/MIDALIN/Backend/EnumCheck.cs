/*
 * Compares the current selection of a referenced enumeration with a fixed one, for use as a check
 * that carries a difficulty level.
 */
using System;

namespace MIDALIN.Backend
{
	public class EnumCheck : ICheckable
	{
		private Ref lhs;
		private Operator opt;
		private CustomEnum rhs;
		private CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

		public EnumCheck(Ref lhs, Operator opt, CustomEnum rhs)
		{
			this.lhs = lhs;
			this.opt = opt;
			this.rhs = rhs;
		}
		
		/// <summary>
		/// Builds the compared value by cloning the Ref's current enumeration and selecting the
		/// given index; the label constructor does the same after looking the label up.
		/// </summary>
		public EnumCheck(Ref lhs, Operator opt, int enumIndex)
        {
			this.lhs = lhs;
			this.opt = opt;

			rhs = ((CustomEnum)lhs.Value).Clone(false);
			rhs.SelectedValue = enumIndex;
		}

		public EnumCheck(Ref lhs, Operator opt, string enumLabel)
        {
			this.lhs = lhs;
			this.opt = opt;

			rhs = ((CustomEnum)lhs.Value).Clone(false);
			rhs.SelectedValue = rhs[enumLabel];
		}

		/// <summary>
		/// Evaluates whether the comparison is true or not.
		/// </summary>
		/// <returns>The result of the check.</returns>
		public bool Evaluate()
		{
			CustomEnum value = (CustomEnum)lhs.Value;
			switch (opt)
			{
				// DIFFERS is the exact negation of EQUALS; an unknown operator throws instead of
				// returning false.
				case Operator.EQUALS:
					return value.SameAs(rhs);
				case Operator.DIFFERS:
					return !value.SameAs(rhs);
				default:
					throw new Exception("Unhandled operand");
			}
		}

		public override string ToString()
		{
			return lhs.Label + " " + opt.ToString() + " " + rhs;
		}

		public CheckDifficulty.DifficultyType Difficulty
		{
			get
			{
				return _difficulty.Difficulty;
			}
			// Replaces the wrapper rather than changing it; until this is set, the difficulty is
			// NONE.
			set
			{
				_difficulty = new CheckDifficulty(value);
			}
		}

		/// <summary>
		/// Symbols for the operator to validate.
		/// </summary>
		public enum Operator
		{
			EQUALS, DIFFERS
		}
	}
}
