/*
 * Lists POW, WIT and CUN, numbered from zero, with NONE set to -1.
 */
namespace MIDALIN.Entity
{

    public enum Attrib
    {
        NONE = -1,
        POW,
        WIT,
        CUN
    }
}
