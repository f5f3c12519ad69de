/*
 * Holds a quest's title, description, resulting Quest.State, IsAltDesc flag, node id and quest
 * Guid.
 */
using System;

namespace MIDALIN.Backend
{
    public struct QuestResult
    {
        public String Title, Description;
        public Quest.State Result;
        public bool IsAltDesc;
        public int NodeId;
        public Guid QuestUUID;
    }
}
