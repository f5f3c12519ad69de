using System;

namespace MIDALIN.Backend
{
	/// <summary>
	/// Checks if a string value meet criteria set.
	/// </summary>
	public class StrCheck : ICheckable
	{
		protected Ref lhs;
		protected Operator opt;
		protected string rhs;
		protected CheckDifficulty _difficulty = new CheckDifficulty(CheckDifficulty.DifficultyType.NONE);

		/// <summary>
		/// Constructor of a string type <c>Check</c> object.
		/// </summary>
		/// <param name="lhs">Object attribute that it is been compared.</param>
		/// <param name="opt">Operator used to relate the left hand side expression (object attribute) to the right hand side
		/// (objects).</param>
		/// <param name="rhs">String value to compare.</param>
		public StrCheck(Ref lhs, Operator opt, string rhs)
		{
			this.lhs = lhs;
			this.opt = opt;
			this.rhs = rhs;
		}

		/// <summary>
		/// Evaluates whether the comparison is true or not.
		/// </summary>
		/// <returns>The result of the check.</returns>
		public virtual bool Evaluate()
		{
			// Convert.ToString gives an empty string for a null value, so a null Ref value matches
			// an empty rhs under EQUALS.
			string value = Convert.ToString(lhs.Value);
			switch (opt)
			{
				case Operator.EQUALS:
					return value == rhs;
				case Operator.DIFFERS:
					return value != rhs;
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
			EQUALS, DIFFERS
		}
	}

	public class UnsensStrCheck : StrCheck
    {
		/// <summary>
		/// The stored rhs is lower-cased once here, and Evaluate lower-cases the live value, so the
		/// comparison ignores case. A null rhs throws here.
		/// </summary>
		public UnsensStrCheck(Ref lhs, Operator opt, string rhs): base(lhs, opt, rhs.ToLower())
        {
        }

		public override bool Evaluate()
		{
			// ToLower uses the current culture, so matching results can differ between locales.
			string value = Convert.ToString(lhs.Value).ToLower();
			switch (opt)
			{
				case Operator.EQUALS:
					return value == rhs;
				case Operator.DIFFERS:
					return value != rhs;
				default:
					throw new Exception("Unhandled operand");
			}
		}
	}
}
