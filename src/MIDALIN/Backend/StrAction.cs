using System;

namespace MIDALIN.Backend
{
    /// <summary>
    /// A description of the intended string action of passing the event based on the state of the game.
    /// </summary>
    public class StrAction : IActable
    {
        /// <summary>
        /// Assigns a string to a Ref through an operator, with no undo.
        /// </summary>
        private Ref lhs;
        private Operator opt;
        private string rhs;

        /// <summary>
        /// Constructor of the event handler.
        /// </summary>
        /// <param name="lhs">Left hand side reference.</param>
        /// <param name="opt">Operation to carry out between left and right hand sides.</param>
        /// <param name="rhs">Right hand side value.</param>
        public StrAction(Ref lhs, Operator opt, string rhs)
        {
            this.lhs = lhs;
            this.opt = opt;
            this.rhs = rhs;
        }

        /// <summary>
        /// Updates the observing game object.
        /// </summary>
        public void Compute()
        {
            // ASSIGN is the only operator, so any other value throws.
            switch (opt)
            {
                case Operator.ASSIGN:
                    lhs.Value = rhs;
                    break;
                default:
                    throw new Exception("Unhandled operand");
            }
        }

        public override string ToString()
        {
            return lhs.Label + ": " + rhs;
        }

        /// <summary>
        /// Options for the <c>Command</c> object on the action to carry.
        /// </summary>
        public enum Operator
        {
            ASSIGN // Operation to assign a value
        }
    }
}
