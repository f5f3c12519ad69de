/*
 * Classifies weapon damage as Slash, Blunt, Pierce or Magic.
 */
namespace MIDALIN.Backend {
    public enum WeaponType {
        Slash,
        Blunt,
        Pierce,
        Magic
    }
}
