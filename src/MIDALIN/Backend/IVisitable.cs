/*
 * Exposes a read-only Visited flag and a Visit method that returns an IVisitable.
 */
namespace MIDALIN.Backend
{

    public interface IVisitable
    {
        bool Visited { get; }

        IVisitable Visit();
    }
}
