namespace MIDALIN.Backend
{
    public interface IActionRevertable
    {
        /// <summary>
        /// Spelled Revertible, not Revertable; implementers must match this name.
        /// </summary>
        bool Revertible { get; set; }
        void Revert();

    }
}
