/*
 * Lists proficiency codes: eleven named ones, followed by three numbered series, P, W and C, each
 * running from 0 to 3.
 */
namespace MIDALIN.Backend
{
    public enum Profinciency
    {
        BAS,
        COM,
        WOO,
        STO,
        BLO,
        TRI,
        TEM,
        SHI,
        MAG,
        HUN,
        BAR,
        P0,
        P1,
        P2,
        P3,
        W0,
        W1,
        W2,
        W3,
        C0,
        C1,
        C2,
        C3
    }
}
