using System;

namespace MIDALIN.Backend
{
    /// <summary>
    /// Describes a relationship between an object attribute and a fixed integer value to compare
    /// based on a certain operator. It can evalute to <c>true</c> or <c>false</c> once the relationship
    /// has been described with an <c>Evaluate</c> method call.
    /// </summary>
    public class IntCheck : ICheckable
	{
		private Ref lhs;
		private Operator opt;
		private int rhs;
		private CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

		/// <summary>
		/// Constructor of an int type <c>Check</c> object.
		/// </summary>
		/// <param name="lhs">Object attribute that it is been compared.</param>
		/// <param name="opt">Operator used to relate the left hand side expression (object attribute) to the right hand side
		/// (objects).</param>
		/// <param name="rhs">Numerical value to compare.</param>
		public IntCheck(Ref lhs, Operator opt, int rhs)
        {
			this.lhs = lhs;
			this.opt = opt;
			this.rhs = rhs;
		}

		/// <summary>
		/// Evaluates whether the comparison is true or not.
		/// </summary>
		/// <returns>The result of the check.</returns>
		public bool Evaluate()
        {
			// Throws if the Ref value is not convertible to int.
			int value = Convert.ToInt32(lhs.Value);
			switch (opt)  
			{
				case Operator.EQUALS: 
					return value == rhs;
				case Operator.DIFFERS: 
					return value != rhs;
				// GREATER and LESSER are strict, so equal values fail both.
				case Operator.GREATER:
					return value > rhs;
				case Operator.LESSER:
					return value < rhs;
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
			EQUALS, DIFFERS, GREATER, LESSER
		}
	}
}
