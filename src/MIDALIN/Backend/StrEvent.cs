/*
 * Sets a referenced value to a fixed string each time Compute runs, with no undo.
 */
namespace MIDALIN.Backend
{
    public class StrEvent : IActable
    {
        private Ref lhs;
        private string rhs;

        public StrEvent(Ref lhs, string rhs)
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
