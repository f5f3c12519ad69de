/*
 * Lists eight handle types, each named by a short code.
 */
namespace MIDALIN.Backend
{
    public enum HandleType
    {
        HR,
        HL,
        HRL,
        FAL,
        FAR,
        FARL,
        FLO,
        BOW
    }
}
