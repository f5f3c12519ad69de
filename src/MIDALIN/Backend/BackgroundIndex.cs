namespace MIDALIN.Backend {
    /// <summary>
    /// The backgrounds bound to a race: each one is open only to the race of the same index.
    /// </summary>
    public enum BackgroundIndex {
        ELF = 1,
        DWARF = 2,
        ORC = 3
    }
}
