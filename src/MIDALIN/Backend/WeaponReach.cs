/*
 * Classifies weapon reach as Short, Long or Ranged.
 */
namespace MIDALIN.Backend
{
    public enum WeaponReach
    {
        Short,
        Long,
        Ranged
    }
}
