/*
 * Parses a StreamReader into either a full Situation or a shallow Quest.
 */
using MIDALIN.Backend;
using System.IO;


namespace MIDALIN.Backend
{
    public interface IQuestParserer
    {
        Situation DeepParse(StreamReader reader);
        Quest ShallowParse(StreamReader reader);
    }
}
