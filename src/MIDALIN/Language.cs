/*
 * Lists eight languages by three-letter code, starting with ENG at zero.
 */
namespace MIDALIN{

    public enum Language{
        ENG,
        ITA,
        DEU,
        FRE,
        SPA,
        BRA,
        POL,
        RUS
    }
}
