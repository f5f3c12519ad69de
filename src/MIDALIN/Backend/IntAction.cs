/*
 * Applies an integer assignment, addition or subtraction to a referenced value, can undo it, and
 * stores itself as space-separated text. Compute reads the Ref's value through Convert.ToInt32 and
 * writes the result back. Revert undoes the change, but only once Revertible has been set true,
 * since the flag starts false.
 */
using System;
using System.Linq;

namespace MIDALIN.Backend
{
    public class IntAction : ISerializable, IActable, IActionRevertable
    {
        private Ref lhs;
        private Operator opt;
        private int rhs;

        protected int originalValue;
        protected bool _isRevertible;

        public IntAction(Ref lhs, Operator opt, int rhs)
        {
            this.lhs = lhs;
			// Captured at construction, not at Compute, so reverting an ASSIGN restores the value
			// the Ref held when this action was built.
			originalValue = Convert.ToInt32(lhs.Value);
            this.opt = opt;
            this.rhs = rhs;
        }

		public IntAction(string deserializable)
        {
			Deserialize(deserializable);
        }

		public bool Revertible
        {
			get
			{
				return _isRevertible;
			}
            set
            {
				_isRevertible = value;
            }
        }

        public void Compute()
        {
            int value = Convert.ToInt32(lhs.Value);
            switch (opt)
            {
                case Operator.ASSIGN:
                    lhs.Value = rhs;
                    break;
                case Operator.ADD:
                    lhs.Value = value + rhs;
                    break;
                case Operator.SUBTRACT:
                    lhs.Value = value - rhs;
                    break;
                default:
                    throw new Exception("Unhandled operand");
            }
        }

        /// <summary>
        /// ADD and SUBTRACT are undone by applying the inverse to the current value, so changes
        /// made in between survive: from 10, ADD 3 gives 13; if something then sets 20, Revert
        /// gives 17.
        /// </summary>
        public void Revert()
        {
            if (Revertible)
            {
                int value = Convert.ToInt32(lhs.Value);
                switch (opt)
                {
                    case Operator.ADD:
                        lhs.Value = value - rhs;
                        break;
                    case Operator.SUBTRACT:
                        lhs.Value = value + rhs;
                        break;
                    case Operator.ASSIGN:
                        lhs.Value = originalValue;
                        break;
                    default:
                        throw new Exception("Unhandled operand");
                }
            }
            else
            {
                throw new Exception("Irrevertible Action");
            }
        }

        /// <summary>
        /// Maps each operator to its symbol for ToString; an unknown value throws.
        /// </summary>
        public string OperatorToString(Operator action)
        {
            switch (action)
            {
                case Operator.ADD:
                    return "+";
                case Operator.SUBTRACT:
                    return "-";
                case Operator.ASSIGN:
                    return "=";
                default:
                    throw new Exception("Unhandled operand");
            }
        }

        public override string ToString()
        {
            return lhs.Label + " " + OperatorToString(opt) + " " + rhs;
        }

		/// <summary>
		/// Produces the Ref's key, operator name, operand and flag, for example "4 ADD 3 True", in
		/// the order Deserialize splits and parses them.
		/// </summary>
		public string Serialize()
        {
			return Ref.RefList.FirstOrDefault(v => v.Value == lhs).Key + " " + opt + " "
					+ rhs + " " + Revertible;
        }

		public void Deserialize(string obj)
        {
			string[] parts = obj.Split(' ');
			lhs = Ref.RefList[int.Parse(parts[0])];
			opt = (Operator)Enum.Parse(typeof(Operator), parts[1]);
			rhs = int.Parse(parts[2]);
			Revertible = bool.Parse(parts[3]);
        }

		public enum Operator
        {
			ASSIGN, ADD, SUBTRACT
        }
    }
}
