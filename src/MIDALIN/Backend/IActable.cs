/*
 * Declares one parameterless Compute method for implementers to run.
 */
namespace MIDALIN.Backend
{

    public interface IActable
    {
        void Compute();
    }
}
