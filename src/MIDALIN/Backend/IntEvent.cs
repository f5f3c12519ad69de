/*
 * Sets a referenced value to a fixed integer each time Compute runs, with no undo.
 */
namespace MIDALIN.Backend
{
    public class IntEvent : IActable
    {
        private Ref lhs;
        private int rhs;

        public IntEvent(Ref lhs, int rhs)
        {
            this.lhs = lhs;
            this.rhs = rhs;
        }

        public void Compute()
        {
            lhs.Value = rhs;
        }
    }
}
