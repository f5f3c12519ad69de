/*
 * Pairs a settable Revertible flag with a parameterless Revert method.
 */
namespace MIDALIN.Backend
{
    public interface IActionRevertable
    {
        bool Revertible { get; set; }
        void Revert();

    }
}
