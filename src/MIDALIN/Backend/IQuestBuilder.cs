/*
 * Holds a settable current Language, fetches or refreshes shallow Quest lists, and builds a
 * Situation or int-keyed strings for a Guid.
 */
using MIDALIN.Backend;
using System;
using System.Collections.Generic;


namespace MIDALIN.Backend
{

    public interface IQuestBuilder
    {
        Language CurrentLanguage { get; set; }
        List<Quest> FetchShallowQuests();
        List<Quest> RefreshShallowQuests();
        Situation Build(Guid uuid);
        Dictionary<int, string> FetchAuxiliaries(Guid uuid);
    }
}
