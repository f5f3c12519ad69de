/*
 * Reads a quest file in two passes. First it reads the "a|b" lines after the "connections" line
 * into a two-way edge map. Then it rewinds and reads the tagged key=value blocks that describe
 * situations, interactions, fights, checks, actions, events and logic hubs. While a block is read,
 * its object is built and stored under its label id, and each port field is looked up in the edge
 * map to queue (this node, other end) id pairs, with one list per kind of link. After all blocks
 * are read, DeepParse resolves those pairs against the stored objects to wire the full graph and
 * returns the first situation. ShallowParse instead builds only a Quest with its prerequisite
 * checks and its reward and outcome actions. The object maps and pending lists belong to the
 * instance and are never cleared, so one instance serves one parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

namespace MIDALIN.Backend
{
    /// <summary>
    /// Concrete parser for the block format. It reads through the inherited reader field, which the
    /// StreamReader overloads replace before parsing.
    /// </summary>
    public class DefaultQuestParser : ABaseQuestParser
    {

        /// <summary>
        /// Ends a block's key=value lines. The block loops also stop on an empty line.
        /// </summary>
        private const string FILE_BLOCK_SEPARATOR = "</>";
        /// <summary>
        /// Read in place of a block tag, this ends the block section in both parse loops.
        /// </summary>
        private const string FILE_CONNECTIONS_SEPARATOR = "</></>";
        /// <summary>
        /// ParseConnections skips every line up to one equal to this and reads the lines after it
        /// as edges.
        /// </summary>
        private const string FILE_CONNECTIONS_HEADER = "connections";
        /// <summary>
        /// Only the first two pieces of a split are used, so an equals sign inside a value is
        /// written as &lt;eq&gt; and restored by ReplaceEscaped.
        /// </summary>
        private const char KEY_VALUE_SEPARATOR = '=';
        /// <summary>
        /// Splits an edge line such as "12|40" into source id 12 and target id 40.
        /// </summary>
        private const char CONNECTION_SEPARATOR = '|';

        /// <summary>
        /// Set by DeepParseQuest from the quest block. DeepParse returns the situation stored under
        /// this id.
        /// </summary>
        private int firstSitId;
        
        /// <summary>
        /// Every check by id. ParseCondition adds leaf checks, and the three hub maps are merged in
        /// after all blocks are read.
        /// </summary>
        private Dictionary<int, ICheckable> checks = new Dictionary<int, ICheckable>();
        /// <summary>
        /// AND hubs by label id. andConditions holds pending (hub id, child check id) pairs, and
        /// the any and not pairs below use the same layout.
        /// </summary>
        private Dictionary<int, CheckHub.AndHub> andNodes = new Dictionary<int, CheckHub.AndHub>();
        private List<Tuple<int>> andConditions = new List<Tuple<int>>();
        private Dictionary<int, CheckHub.AnyHub> anyNodes = new Dictionary<int, CheckHub.AnyHub>();
        private List<Tuple<int>> anyConditions = new List<Tuple<int>>();
        private Dictionary<int, CheckHub.NotHub> notNodes = new Dictionary<int, CheckHub.NotHub>();
        private List<Tuple<int>> notConditions = new List<Tuple<int>>();
        
        /// <summary>
        /// Buff id to duration. buffs pairs each buff id with the id of the action it wraps.
        /// </summary>
        private Dictionary<int, int> buffDuration = new Dictionary<int, int>();
        private List<Tuple<int>> buffs = new List<Tuple<int>>();
        
        /// <summary>
        /// Actions and events by id. DeepParse also stores each buff's StagedAction here under the
        /// buff's own id.
        /// </summary>
        private Dictionary<int, IActable> actions = new Dictionary<int, IActable>();

        /// <summary>
        /// Situations by label id, including the one-slot situations built for advanced direct
        /// situations.
        /// </summary>
        private Dictionary<int, Situation> situations = new Dictionary<int, Situation>();
        /// <summary>
        /// (direct situation id, next node id) pairs. The next node may be a situation or a fight.
        /// </summary>
        private List<Tuple<int>> direct = new List<Tuple<int>>();
        /// <summary>
        /// (situation id, check id) pairs, ORed into the situation's AltDescriptionCheck.
        /// </summary>
        private List<Tuple<int>> sit_altCheck = new List<Tuple<int>>();
        /// <summary>
        /// int0 to int3 hold (situation id, interaction id) pairs for interaction slots 0 to 3.
        /// </summary>
        private List<Tuple<int>> int0 = new List<Tuple<int>>();
        private List<Tuple<int>> int1 = new List<Tuple<int>>();
        private List<Tuple<int>> int2 = new List<Tuple<int>>();
        private List<Tuple<int>> int3 = new List<Tuple<int>>();
        
        /// <summary>
        /// Interactions by label id. In each list below, T1 is the interaction id and T2 the linked
        /// situation, fight, check or action id.
        /// </summary>
        private Dictionary<int, Interaction> interactions = new Dictionary<int, Interaction>();
        private List<Tuple<int>> int_succSit = new List<Tuple<int>>();
        private List<Tuple<int>> int_onSucc = new List<Tuple<int>>();
        private List<Tuple<int>> int_failSit = new List<Tuple<int>>();
        private List<Tuple<int>> int_onFail = new List<Tuple<int>>();
        private List<Tuple<int>> int_preReq = new List<Tuple<int>>();
        private List<Tuple<int>> int_check = new List<Tuple<int>>();
        
        /// <summary>
        /// Fights by label id. The five damage-state lists hold interaction ids, Success and Run
        /// hold situation ids, and OnSucc and OnRun hold action ids, each paired with the fight id
        /// as T1.
        /// </summary>
        private Dictionary<int, Fight> fights = new Dictionary<int, Fight>();
        private List<Tuple<int>> fight_Undamaged = new List<Tuple<int>>();
        private List<Tuple<int>> fight_Scratched = new List<Tuple<int>>();
        private List<Tuple<int>> fight_Bleeding = new List<Tuple<int>>();
        private List<Tuple<int>> fight_Wounded = new List<Tuple<int>>();
        private List<Tuple<int>> fight_Dying = new List<Tuple<int>>();
        private List<Tuple<int>> fight_Success = new List<Tuple<int>>();
        private List<Tuple<int>> fight_OnSucc = new List<Tuple<int>>();
        private List<Tuple<int>> fight_Run = new List<Tuple<int>>();
        private List<Tuple<int>> fight_OnRun = new List<Tuple<int>>();

        /// <summary>
        /// Filled before any block is read, because every block consults it for its ports while
        /// being parsed.
        /// </summary>
        private TupleList<int> connections = new TupleList<int>();

        /// <summary>
        /// Pair of two values of one type. In the pending lists, T1 is the node that owns the port
        /// and T2 the node at the other end of the edge.
        /// </summary>
        public class Tuple<T>
        {
            public T T1 { get; private set; }
            public T T2 { get; private set; }
            public Tuple(T t1, T t2)
            {
                T1 = t1;
                T2 = t2;
            }
        }

        /// <summary>
        /// Many-to-many map kept in both directions, so edges can be followed from a source to its
        /// targets and from a target to its sources.
        /// </summary>
        public class TupleList<T>
        {
            private Dictionary<T, List<T>> T1_T2 = new Dictionary<T, List<T>>();
            private Dictionary<T, List<T>> T2_T1 = new Dictionary<T, List<T>>();

            /// <summary>
            /// Adds the edge to both maps. Duplicates are kept, so inserting (3,5) twice lists 5
            /// twice for key 3 and 3 twice for value 5.
            /// </summary>
            public void Insert(Tuple<T> tuple)
            {
                if (!T1_T2.ContainsKey(tuple.T1))
                {
                    T1_T2[tuple.T1] = new List<T>();
                }
                T1_T2[tuple.T1].Add(tuple.T2);

                if (!T2_T1.ContainsKey(tuple.T2))
                {
                    T2_T1[tuple.T2] = new List<T>();
                }
                T2_T1[tuple.T2].Add(tuple.T1);
            }

            /// <summary>
            /// True when the id is the source of at least one edge.
            /// </summary>
            public bool ContainsKey(T key)
            {
                return T1_T2.ContainsKey(key);
            }

            /// <summary>
            /// True when the id is the target of at least one edge.
            /// </summary>
            public bool ContainsValue(T value)
            {
                return T2_T1.ContainsKey(value);
            }

            /// <summary>
            /// Returns the stored list itself when the key exists, so changing it changes the map.
            /// An unknown key gives a fresh empty list.
            /// </summary>
            public List<T> GetValuesFromKey(T key)
            {
                if (!T1_T2.ContainsKey(key))
                {
                    return new List<T>();
                }
                else
                {
                    return T1_T2[key];
                }
            }

            /// <summary>
            /// Mirror of GetValuesFromKey: maps a target to its sources, with a fresh empty list
            /// for an unknown value.
            /// </summary>
            public List<T> GetKeysFromValue(T value)
            {
                if (!T2_T1.ContainsKey(value))
                {
                    return new List<T>();
                }
                else
                {
                    return T2_T1[value];
                }
            }
        }

        /// <summary>
        /// Hands the reader to the base class. The parameterless DeepParse and ShallowParse read
        /// from it.
        /// </summary>
        public DefaultQuestParser(StreamReader r) : base(r)
        {
        }

        /// <summary>
        /// Replaces the current reader, then runs the full graph parse on it.
        /// </summary>
        public override Situation DeepParse(StreamReader r)
        {
            reader = r;
            return DeepParse();
        }

        /// <summary>
        /// Replaces the current reader, then runs the quest-only parse on it.
        /// </summary>
        public override Quest ShallowParse(StreamReader r)
        {
            reader = r;
            return ShallowParse();
        }


        /// <summary>
        /// Builds the full situation graph in this order: connections, then every block, then fixed
        /// link passes (buffs, hub registration, hub children, situation slots, interaction links,
        /// fight links), and finally fight updates. Each pass indexes the maps directly, so a link
        /// to an id absent from the expected map throws KeyNotFoundException.
        /// </summary>
        public Situation DeepParse()
        {
            string tag;
            // Must run before the block loop because ConnectOutgoing and ConnectIncoming look up
            // each port while a block is read. It also rewinds the stream to the top.
            ParseConnections();

            // After the rewind, these are the first five lines of the file.
            SkipHeader();
            // Each pass reads a tag line and lets ReadBlock consume that block's fields. The loop
            // ends at an empty tag line or at the connections separator.
            while ((!(tag = reader.ReadLine()).Equals(string.Empty) && !tag.Equals(FILE_CONNECTIONS_SEPARATOR)))
            {
                ReadBlock(tag);
            }

            // Buffs are resolved before the action lists are filled, so links to a buff id find
            // its StagedAction in actions. Only integer actions are wrapped; a buff on any other
            // kind of action adds no entry.
            foreach (var buff in buffs)
            {
                if (actions[buff.T2] is IntAction)
                {
                    (actions[buff.T2] as IntAction).Revertible = true;
                    actions.Add(buff.T1, new StagedAction<IntAction>((actions[buff.T2] as IntAction), buffDuration[buff.T1]));
                }
            }
            
            // Hubs join checks before any hub children are wired, so a hub can take another hub as
            // a child whatever order the blocks came in.
            foreach (KeyValuePair<int, CheckHub.AnyHub> anyNode in anyNodes)
            {
                checks.Add(anyNode.Key, anyNode.Value);
            }
            
            foreach (KeyValuePair<int, CheckHub.NotHub> notNode in notNodes)
            {
                checks.Add(notNode.Key, notNode.Value);
            }

            foreach (KeyValuePair<int, CheckHub.AndHub> andNode in andNodes)
            {
                checks.Add(andNode.Key, andNode.Value);
            }
            
            // Adds child check T2 to AND hub T1. Every hub and leaf check is already in checks at
            // this point.
            foreach (var andNode in andConditions)
            {
                andNodes[andNode.T1].And(checks[andNode.T2]);
            }
            
            foreach (var anyNode in anyConditions)
            {
                anyNodes[anyNode.T1].Insert(checks[anyNode.T2]);
            }

            foreach (var notNode in notConditions)
            {
                notNodes[notNode.T1].Insert(checks[notNode.T2]);
            }


            // Places interaction T2 in slot 0 of situation T1. Slots 1 to 3 follow the same way.
            foreach (var x in int0)
            {
                situations[x.T1].SetInteraction(interactions[x.T2], 0);
            }
            foreach (var x in int1)
            {
                situations[x.T1].SetInteraction(interactions[x.T2], 1);
            }
            foreach (var x in int2)
            {
                situations[x.T1].SetInteraction(interactions[x.T2], 2);
            }
            foreach (var x in int3)
            {
                situations[x.T1].SetInteraction(interactions[x.T2], 3);
            }
            // A direct situation gets a generated default interaction in slot 0 that leads to its
            // next node. Any next id that is not a situation is looked up as a fight.
            foreach (var x in direct)
            {
                if (situations.ContainsKey(x.T2))
                {
                    situations[x.T1].SetInteraction(Interaction.DefaultInteraction(situations[x.T2], situations[x.T1]), 0);
                }
                else
                {
                    situations[x.T1].SetInteraction(Interaction.DefaultInteraction(fights[x.T2], situations[x.T1]), 0);
                }
            }
            // Each linked check is ORed in, one call per link.
            foreach (var x in sit_altCheck)
            {
                situations[x.T1].AltDescriptionCheck.Or(checks[x.T2]);
            }

            // Success targets are looked up as situations first and otherwise as fights. Failure
            // targets below follow the same rule.
            foreach (var c1 in int_succSit)
            {
                if (situations.ContainsKey(c1.T2))
                {
                    interactions[c1.T1].Success = situations[c1.T2];
                }
                else
                {
                    interactions[c1.T1].Success = fights[c1.T2];
                }
            }

            foreach (var c1 in int_failSit)
            {
                if (situations.ContainsKey(c1.T2))
                {
                    interactions[c1.T1].Fail = situations[c1.T2];
                }
                else
                {
                    interactions[c1.T1].Fail = fights[c1.T2];
                }
            }

            // Prerequisites and checks are each built by ORing in every linked check, one call per
            // link.
            foreach (var c1 in int_preReq)
            {
                interactions[c1.T1].PreRequisites.Or(checks[c1.T2]);
            }
            foreach (var c1 in int_check)
            {
                interactions[c1.T1].Checks.Or(checks[c1.T2]);
            }
            
            // Actions are appended in queue order, which follows block order and then edge-line
            // order.
            foreach (var a1 in int_onSucc)
            {
                interactions[a1.T1].SuccessActions.Add(actions[a1.T2]);
            }
            foreach (var a1 in int_onFail)
            {
                interactions[a1.T1].FailActions.Add(actions[a1.T2]);
            }

            // Damage-state lists take interactions. Success and Run below must be situations,
            // unlike interaction outcomes, which may also be fights.
            foreach (var c1 in fight_Undamaged)
            {
                fights[c1.T1].Undamaged.Add(interactions[c1.T2]);
            }
            foreach (var c1 in fight_Scratched)
            {
                fights[c1.T1].Scratched.Add(interactions[c1.T2]);
            }
            foreach (var c1 in fight_Bleeding)
            {
                fights[c1.T1].Bleeding.Add(interactions[c1.T2]);
            }
            foreach (var c1 in fight_Wounded)
            {
                fights[c1.T1].Wounded.Add(interactions[c1.T2]);
            }
            foreach (var c1 in fight_Dying)
            {
                fights[c1.T1].Dying.Add(interactions[c1.T2]);
            }
            foreach (var s1 in fight_Success)
            {
                fights[s1.T1].Success = situations[s1.T2];
            }
            foreach (var s1 in fight_Run)
            {
                fights[s1.T1].Run = situations[s1.T2];
            }
            foreach (var a1 in fight_OnSucc)
            {
                fights[a1.T1].OnSuccess.Add(actions[a1.T2]);
            }
            foreach (var a1 in fight_OnRun)
            {
                fights[a1.T1].OnRun.Add(actions[a1.T2]);
            }

            // Runs after every fight link is set, so UpdateInteractions sees the complete lists.
            foreach (var add in fights)
            {
                add.Value.UpdateInteractions();
            }

            // The reader is disposed here, so it cannot serve another parse.
            reader.Dispose();
            // firstSitId keeps the int default of zero when no quest block was read.
            return situations[firstSitId];
        }

        /// <summary>
        /// Fills connections from the lines after the header, starting from wherever the reader
        /// currently is.
        /// </summary>
        private void ParseConnections()
        {
            string tag;

            // Discards every line up to and including the header, so all blocks before it are
            // passed over here.
            while ((!(tag = reader.ReadLine()).Equals(FILE_CONNECTIONS_HEADER)))
            {
            }

            // Each line "a|b" adds an edge from a to b. For example, "12|40" makes 40 a target of
            // 12 and 12 a source of 40. Reading stops at an empty line or at the end of the
            // stream.
            while (!string.IsNullOrEmpty(tag = reader.ReadLine()))
            {
                connections.Insert(new Tuple<int>(int.Parse(tag.Split(CONNECTION_SEPARATOR)[0]), int.Parse(tag.Split(CONNECTION_SEPARATOR)[1])));
            }

            // The stream is rewound, and the reader's buffer dropped, so the caller can read the
            // blocks from the top of the file again.
            reader.BaseStream.Seek(0, SeekOrigin.Begin);
            reader.DiscardBufferedData();
        }

        /// <summary>
        /// Reads one block's key=value lines into a map, then passes it to the parser for the
        /// block's tag. An unknown tag has its fields read and nothing built.
        /// </summary>
        private void ReadBlock(string tag)
        {
            string line;
            Dictionary<string, string> values = new Dictionary<string, string>();

            // The separator line is consumed here, so the next ReadLine in DeepParse returns the
            // following tag.
            while (!(line = reader.ReadLine()).Equals(string.Empty) && !line.Equals(FILE_BLOCK_SEPARATOR))
            {
                // An empty value is stored as "-1", so a later int.Parse on an unset port gives -1
                // instead of throwing. For example, "rhs=" stores rhs as "-1".
                if (line.Split(KEY_VALUE_SEPARATOR)[1] != null && line.Split(KEY_VALUE_SEPARATOR)[1] != string.Empty )
                {
                    // The value is unescaped, so "note=a<br/>b" stores a, a line break, then b.
                    values[line.Split(KEY_VALUE_SEPARATOR)[0]] = ReplaceEscaped(line.Split(KEY_VALUE_SEPARATOR)[1]);
                }
                else
                {
                    values[line.Split(KEY_VALUE_SEPARATOR)[0]] = "-1";
                }
            }
            // Tags are matched exactly, including case.
            if (tag.Equals("note"))
            {
                ParseNote(values);
            }
            else if (tag.Equals("situation"))
            {
                ParseSituation(values);
            }
            else if (tag.Equals("interaction"))
            {
                ParseInteraction(values);
            }
            else if (tag.Equals("condition"))
            {
                ParseCondition(values);
            }
            else if (tag.Equals("action"))
            {
                ParseAction(values);
            }
            else if (tag.Equals("quest"))
            {
                // Here the quest block only supplies the first situation id. Its other fields are
                // read by ShallowParse.
                DeepParseQuest(values);
            }
            else if (tag.Equals("andcondition"))
            {
                ParseAndCondition(values);
            }
            else if (tag.Equals("directsituation"))
            {
                ParseDirectSituation(values);
            }
            else if (tag.Equals("advdirectsituation"))
            {
                ParseAdvancedDirectSituation(values);
            }
            else if (tag.Equals("successsituation"))
            {
                ParseSuccessSituation(values);
            }
            else if (tag.Equals("failsituation"))
            {
                ParseFailSituation(values);
            }
            else if (tag.Equals("diesituation"))
            {
                ParseDieSituation(values);
            }
            else if (tag.Equals("event"))
            {
                ParseEvent(values);
            }
            else if (tag.Equals("fightsituation"))
            {
                ParseFight(values);
            }
            else if (tag.Equals("buff"))
            {
                ParseBuff(values);
            }
            else if (tag.Equals("anycondition"))
            {
                ParseAnyCondition(values);
            }
            else if (tag.Equals("notcondition"))
            {
                ParseNotCondition(values);
            }
        }
        
        

        /// <summary>
        /// Passes holding to the hub constructor and queues every check connected into this node's
        /// label.id port as a child.
        /// </summary>
        private void ParseAnyCondition(Dictionary<string, string> data)
        {
            int id = int.Parse(data["label.id"]);

            int holding = int.Parse(data["holding"]);

            anyNodes.Add(id, new CheckHub.AnyHub(holding));

            ConnectIncoming(data, anyConditions, "label.id", id);
        }
        
        /// <summary>
        /// Queues every check connected into label.id as the child of this not hub.
        /// </summary>
        private void ParseNotCondition(Dictionary<string, string> data)
        {
            int id = int.Parse(data["label.id"]);

            notNodes.Add(id, new CheckHub.NotHub());

            ConnectIncoming(data, notConditions, "label.id", id);
        }

        /// <summary>
        /// Stores the duration now. The action connected into label.id is queued and wrapped later
        /// in DeepParse.
        /// </summary>
        private void ParseBuff(Dictionary<string, string> data)
        {
            int id = int.Parse(data["label.id"]);
            
            buffDuration.Add(id, int.Parse(data["duration"]));
            
            ConnectIncoming(data, buffs, "label.id", id);
        }

        /// <summary>
        /// Builds an enemy and a fight from the block, then queues its outgoing interaction and
        /// situation links and its incoming success and run actions.
        /// </summary>
        private void ParseFight(Dictionary<string, string> data)
        {
            int id = int.Parse(data["label.id"]);

            // enemy_type 0, 1 and 2 select LIGHT, BEAST and ARMORED. Any other number keeps the
            // LIGHT default.
            MIDALIN.Entity.Enemy.Category cat = MIDALIN.Entity.Enemy.Category.LIGHT;
            switch (int.Parse(data["enemy_type"]))
            {
                case 0:
                    cat = MIDALIN.Entity.Enemy.Category.LIGHT;
                    break;
                case 1:
                    cat = MIDALIN.Entity.Enemy.Category.BEAST;
                    break;
                case 2:
                    cat = MIDALIN.Entity.Enemy.Category.ARMORED;
                    break;
            }

            MIDALIN.Entity.Enemy f = new MIDALIN.Entity.Enemy(data["name"], int.Parse(data["hp"]), int.Parse(data["damage"]), cat);
            Fight fight;

            bool plural = false;
            bool female = false;
            
            // plural and female are optional and default to false. A present value must parse as a
            // boolean.
            if (data.ContainsKey("plural") && Boolean.Parse(data["plural"]))
            {
                plural = true;
            }

            if (data.ContainsKey("female") && Boolean.Parse(data["female"]))
            {
                female = true;
            }
            
            // Only a stored fight reads store_uuid and is flagged with SetStore. All others get
            // Guid.Empty.
            if (data.ContainsKey("store") && Boolean.Parse(data["store"]))
            {
                fight = new Fight(f, new Guid(data["store_uuid"]), plural, female);
                fight.SetStore(true);
            }
            else
            {
                fight = new Fight(f, Guid.Empty, plural, female);
            }

            // NodeId ties the object back to its label id in the file.
            fight.NodeId = id;

            fights.Add(id, fight);

            // Damage-state, succsit and runsit ports point outward; onsucc and onrun take incoming
            // actions.
            ConnectOutgoing(data, fight_Undamaged, "undamaged", id);
            ConnectOutgoing(data, fight_Scratched, "scratched", id);
            ConnectOutgoing(data, fight_Wounded, "wounded", id);
            ConnectOutgoing(data, fight_Bleeding, "bleeding", id);
            ConnectOutgoing(data, fight_Dying, "dying", id);
            ConnectOutgoing(data, fight_Success, "succsit", id);
            ConnectOutgoing(data, fight_Run, "runsit", id);
            ConnectIncoming(data, fight_OnSucc, "onsucc", id);
            ConnectIncoming(data, fight_OnRun, "onrun", id);
        }

        /// <summary>
        /// Events go into actions under event.id, so interactions and quests link to them exactly
        /// as they link to actions.
        /// </summary>
        private void ParseEvent(Dictionary<string, string> data)
        {
            int commandId = int.Parse(data["command"]);
            int labelId = int.Parse(data["event.id"]);
            // The matched command's Type picks the event class, and Ref.RefList is indexed by the
            // same command id.
            Command command = CommandLoader.GetCommands().First(c => c.Id == commandId);

            if (command == null)
            {
                throw new Exception("Error while fetching commands. (ID: " + commandId + ")");
            }

            if (command.Type == Command.CommandType.Integer)
            {
                actions.Add(labelId, new IntEvent(Ref.RefList[command.Id], int.Parse(data["rhs"])));
            }
            else if (command.Type == Command.CommandType.Enum)
            {
                actions.Add(labelId, new EnumEvent(Ref.RefList[command.Id], int.Parse(data["rhs"])));
            }
            else if (command.Type == Command.CommandType.String)
            {
                // For command id 22, the right-hand side is replaced with the block's own label.id
                // value before the string event is built.
                if (commandId == 22)
                {
                    data["rhs"] = data["label.id"];
                }
                actions.Add(labelId, new StrEvent(Ref.RefList[command.Id], data["rhs"]));
            }
        }

        /// <summary>
        /// Die, fail and success situations differ only in SituationType. Each reads description
        /// and alt_description and queues checks from check_id for the alternate text.
        /// </summary>
        private void ParseDieSituation(Dictionary<string, string> data)
        {
            Situation sit = new Situation(data["description"], data["alt_description"],
                Situation.SituationType.DIE, Guid.Empty);
            int labelId = Int32.Parse(data["label.id"]);
            sit.NodeId = labelId;
            ConnectIncoming(data, sit_altCheck, "check_id", labelId);
            situations.Add(labelId, sit);
        }


        private void ParseFailSituation(Dictionary<string, string> data)
        {
            Situation sit = new Situation(data["description"], data["alt_description"], 
                Situation.SituationType.FAILURE, Guid.Empty);
            int labelId = Int32.Parse(data["label.id"]);
            sit.NodeId = labelId;
            ConnectIncoming(data, sit_altCheck, "check_id", labelId);
            situations.Add(labelId, sit);
        }

        private void ParseSuccessSituation(Dictionary<string, string> data)
        {
            Situation sit = new Situation(data["description"], data["alt_description"], 
                Situation.SituationType.SUCCESS, Guid.Empty);
            int labelId = Int32.Parse(data["label.id"]);
            sit.NodeId = labelId;
            ConnectIncoming(data, sit_altCheck, "check_id", labelId);
            situations.Add(labelId, sit);
        }

        /// <summary>
        /// A DIRECT situation with no interaction slots of its own. Its next_sit links become
        /// default interactions in DeepParse.
        /// </summary>
        private void ParseDirectSituation(Dictionary<string, string> data)
        {
            Situation sit;
            // store_uuid is read only when situation.store is present and true.
            if (data.ContainsKey("situation.store") && bool.Parse(data["situation.store"]))
            {
                sit = new Situation(data["description"], Situation.SituationType.DIRECT, new Guid(data["store_uuid"]));
            }
            else
            {
                sit = new Situation(data["description"], Situation.SituationType.DIRECT, Guid.Empty);
            }

            int labelId = int.Parse(data["label.id"]);

            sit.NodeId = labelId;

            if (bool.Parse(data["situation.store"]))
            {
                sit.SetStore(true);
            }
            situations.Add(labelId, sit);

            // Every node connected from next_sit is queued. Each one becomes a default
            // interaction, all written to slot 0.
            ConnectOutgoing(data, direct, "next_sit", labelId);
        }

        /// <summary>
        /// Builds an interaction and a situation under the same label id. The (labelId, labelId)
        /// pair queued at the end puts that interaction in the situation's slot 0.
        /// </summary>
        private void ParseAdvancedDirectSituation(Dictionary<string, string> data)
        {
            // An empty defIntTxt, or one stored as "-1" because ReadBlock replaced an empty value,
            // falls back to the localized "Continue" text.
            Interaction interaction = new Interaction(string.IsNullOrEmpty(data["defIntTxt"]) || data["defIntTxt"] == "-1" ? Locale._("Continue") : data["defIntTxt"]);
            int labelId = Int32.Parse(data["label.id"]);
            interaction.ItemId = labelId;

            if (data.ContainsKey("situation.store") && bool.Parse(data["situation.store"]))
            {
                interaction.Uuid = new Guid(data["store_uuid"]);
            }

            // Handle animations
            if (data.ContainsKey("animation.succ"))
            {
                interaction.SuccAnimation.SelectedValue = int.Parse(data["animation.succ"]);
            }

            if (data.ContainsKey("animation.fail"))
            {
                interaction.FailAnimation.SelectedValue = int.Parse(data["animation.fail"]);
            }

            interactions.Add(labelId, interaction);
            ConnectOutgoing(data, int_succSit, "sit.succsitid", labelId);
            ConnectOutgoing(data, int_failSit, "sit.failsitid", labelId);
            ConnectIncoming(data, int_check, "sit.checkid", labelId);
            ConnectIncoming(data, int_onSucc, "sit.onsuccid", labelId);
            ConnectIncoming(data, int_onFail, "sit.onfailid", labelId);

            Situation sit = new Situation(data["description"], Guid.Empty);
            sit.NodeId = labelId;

            situations.Add(labelId, sit);
            int0.Add(new Tuple<int>(labelId, labelId));
        }

        /// <summary>
        /// cond_amount gives the number of child ports. A value of 3 reads cond_id#0, cond_id#1 and
        /// cond_id#2, and every check connected into any of them becomes a child of this AND hub.
        /// </summary>
        private void ParseAndCondition(Dictionary<string, string> data)
        {
            int labelId = Int32.Parse(data["label.id"]);
            int condAmount = Int32.Parse(data["cond_amount"]);

            for (int i = 0; i < condAmount; i++)
            {
                ConnectIncoming(data, andConditions, "cond_id#" + i, labelId);
            }

            andNodes.Add(labelId, CheckHub.AndHub.Empty);
        }

        /// <summary>
        /// Only command ids below 2048 build an action. Larger ids add nothing to actions.
        /// </summary>
        private void ParseAction(Dictionary<string, string> data)
        {
            int commandId = Int32.Parse(data["command"]);
            int labelId = Int32.Parse(data["action.id"]);

            if (commandId < 2048)
            {
                Command command = CommandLoader.GetCommands().First(c => c.Id == commandId);

                if (command == null)
                {
                    throw new System.Exception("Error while fetching commands. (ID: " + commandId + ")");
                }

                if (command.Type == Command.CommandType.Integer)
                {
                    IntAction.Operator op;
                    // operator 0, 1 and 2 select ASSIGN, ADD and SUBTRACT. Any other value throws.
                    switch (int.Parse(data["operator"]))
                    {
                        case 0:
                            op = IntAction.Operator.ASSIGN;
                            break;
                        case 1:
                            op = IntAction.Operator.ADD;
                            break;
                        case 2:
                            op = IntAction.Operator.SUBTRACT;
                            break;
                        default:
                            throw new System.Exception();
                    }

                    actions.Add(labelId, new IntAction(Ref.RefList[command.Id], op, int.Parse(data["rhs"])));
                }
                else if (command.Type == Command.CommandType.Enum)
                {
                    // Enum actions accept only operator 0, ASSIGN, and string actions below follow
                    // the same rule.
                    EnumAction.Operator op;
                    switch (int.Parse(data["operator"]))
                    {
                        case 0:
                            op = EnumAction.Operator.ASSIGN;
                            break;
                        default:
                            throw new System.Exception();
                    }

                    actions.Add(labelId, new EnumAction(Ref.RefList[command.Id], op, int.Parse(data["rhs"])));
                }
                else if (command.Type == Command.CommandType.String)
                {
                    StrAction.Operator op;
                    switch (int.Parse(data["operator"]))
                    {
                        case 0:
                            op = StrAction.Operator.ASSIGN;
                            break;
                        default:
                            throw new System.Exception();
                    }

                    actions.Add(labelId, new StrAction(Ref.RefList[command.Id], op, data["rhs"]));
                }
            }
        }

        /// <summary>
        /// Splits on command id range. Below 2048, the command list decides the check type. From
        /// 2048 up, every range builds an IntCheck that allows only EQUALS or DIFFERS and indexes
        /// Ref.RefList by the command id directly.
        /// </summary>
        private void ParseCondition(Dictionary<string, string> data)
        {
            int commandId = Int32.Parse(data["command"]);
            int labelId = Int32.Parse(data["condition.id"]);

            if (commandId < 2048)
            {
                Command command = CommandLoader.GetCommands().First(c => c.Id == commandId);

                if (command == null)
                {
                    throw new System.Exception("Error while fetching commands. (ID: " + commandId + ")");
                }

                if (command.Type == Command.CommandType.Integer)
                {
                    IntCheck.Operator op;
                    // operator 0 to 3 select EQUALS, DIFFERS, GREATER and LESSER. Anything else
                    // throws.
                    switch (int.Parse(data["operator"]))
                    {
                        case 0:
                            op = IntCheck.Operator.EQUALS;
                            break;
                        case 1:
                            op = IntCheck.Operator.DIFFERS;
                            break;
                        case 2:
                            op = IntCheck.Operator.GREATER;
                            break;
                        case 3:
                            op = IntCheck.Operator.LESSER;
                            break;
                        default:
                            throw new System.Exception();
                    }

                    IntCheck thisCheck = new IntCheck(Ref.RefList[command.Id], op, int.Parse(data["rhs"]));
                
                    // Integer checks on command ids 1 to 18 get a difficulty computed from rhs,
                    // using a parameter set shared within each id group. Ids 15 to 17 use the
                    // specular calculation, and any other id leaves Difficulty unset.
                    switch (command.Id)
                    {
                        case 1:
                            thisCheck.Difficulty = CheckDifficulty.CalculateDifficulty(0, int.Parse(data["rhs"]), 10, 25, 49);
                            break;
                        case 2:
                        case 3:
                        case 4:
                            thisCheck.Difficulty = CheckDifficulty.CalculateDifficulty(0, int.Parse(data["rhs"]), 1, 3, 4);
                            break;
                        case 5:
                        case 6:
                        case 7:
                        case 8:
                        case 9:
                        case 10:
                        case 11:
                        case 12:
                        case 13:
                        case 14:
                            thisCheck.Difficulty = CheckDifficulty.CalculateDifficulty(0, int.Parse(data["rhs"]), 10, 34, 58);
                            break;
                        case 15:
                        case 16:
                        case 17:
                            thisCheck.Difficulty = CheckDifficulty.CalculateDifficultySpecular(0, int.Parse(data["rhs"]), 4, 19, 30);
                            break;
                        case 18:
                            thisCheck.Difficulty = CheckDifficulty.CalculateDifficulty(0, int.Parse(data["rhs"]), 10, 34, 58);
                            break;
                    }
                    checks.Add(labelId, thisCheck);
                }
                else if (command.Type == Command.CommandType.Enum)
                {
                    // Enum checks accept operator 0 for EQUALS and 1 for DIFFERS. String checks
                    // below use the same mapping.
                    EnumCheck.Operator op;
                    switch (int.Parse(data["operator"]))
                    {
                        case 0:
                            op = EnumCheck.Operator.EQUALS;
                            break;
                        case 1:
                            op = EnumCheck.Operator.DIFFERS;
                            break;
                        default:
                            throw new System.Exception();
                    }

                    checks.Add(labelId, new EnumCheck(Ref.RefList[command.Id], op, int.Parse(data["rhs"])));
                }
                else if (command.Type == Command.CommandType.String)
                {
                    StrCheck.Operator op;
                    switch (int.Parse(data["operator"]))
                    {
                        case 0:
                            op = StrCheck.Operator.EQUALS;
                            break;
                        case 1:
                            op = StrCheck.Operator.DIFFERS;
                            break;
                        default:
                            throw new System.Exception();
                    }

                    checks.Add(labelId, new StrCheck(Ref.RefList[command.Id], op, data["rhs"]));
                }
            }
            else if(commandId >= 2048 && commandId < 4096)
            {
                IntCheck.Operator op;
                switch (int.Parse(data["operator"]))
                {
                    case 0:
                        op = IntCheck.Operator.EQUALS;
                        break;
                    case 1:
                        op = IntCheck.Operator.DIFFERS;
                        break;
                    default:
                        throw new System.Exception();
                }

                checks.Add(labelId, new IntCheck(Ref.RefList[commandId], op, int.Parse(data["rhs"])));
            }
            else if (commandId >= 4096 && commandId < 8192)
            {
                IntCheck.Operator op;
                switch (int.Parse(data["operator"]))
                {
                    case 0:
                        op = IntCheck.Operator.EQUALS;
                        break;
                    case 1:
                        op = IntCheck.Operator.DIFFERS;
                        break;
                    default:
                        throw new System.Exception();
                }

                checks.Add(labelId, new IntCheck(Ref.RefList[commandId], op, int.Parse(data["rhs"])));
            }
            else if (commandId >= 8192)
            {
                IntCheck.Operator op;
                switch (int.Parse(data["operator"]))
                {
                    case 0:
                        op = IntCheck.Operator.EQUALS;
                        break;
                    case 1:
                        op = IntCheck.Operator.DIFFERS;
                        break;
                    default:
                        throw new System.Exception();
                }

                checks.Add(labelId, new IntCheck(Ref.RefList[commandId], op, int.Parse(data["rhs"])));
            }
        
        }

        /// <summary>
        /// Builds an interaction from its text, optional uuid and optional animations. visit_once
        /// must be present and parse as a boolean. Success and failure targets link outward;
        /// prerequisites, checks and both action lists link inward.
        /// </summary>
        private void ParseInteraction(Dictionary<string, string> data)
        {
            Interaction interaction = new Interaction(data["int.description"]);
            int labelId = Int32.Parse(data["label.id"]);
            interaction.ItemId = labelId;

            if (data.ContainsKey("interaction.store") && bool.Parse(data["interaction.store"]))
            {
                interaction.Uuid = new Guid(data["store_uuid"]);
            }
            
            // Handle animations
            if (data.ContainsKey("animation.succ"))
            {
                interaction.SuccAnimation.SelectedValue = int.Parse(data["animation.succ"]);
            }

            if (data.ContainsKey("animation.fail"))
            {
                interaction.FailAnimation.SelectedValue = int.Parse(data["animation.fail"]);
            }

            interactions.Add(labelId, interaction);
            interaction.Once = Boolean.Parse(data["visit_once"]);
            ConnectOutgoing(data, int_succSit, "int.succsitid", labelId);
            ConnectOutgoing(data, int_failSit, "int.failsitid", labelId);
            ConnectIncoming(data, int_preReq, "int.prereqid", labelId);
            ConnectIncoming(data, int_check, "int.checkid", labelId);
            ConnectIncoming(data, int_onSucc, "int.onsuccid", labelId);
            ConnectIncoming(data, int_onFail, "int.onfailid", labelId);
        }

        /// <summary>
        /// Queues (id, target) for every edge leaving the port named by data[key]. If edges 7|20
        /// and 7|21 exist and data[key] is "7", it adds (id, 20) and (id, 21). A missing key or a
        /// port with no outgoing edge queues nothing.
        /// </summary>
        private void ConnectOutgoing(Dictionary<string, string> data, List<Tuple<int>> tupleList, string key, int id)
        {
            if (data.ContainsKey(key) && connections.ContainsKey(Int32.Parse(data[key])))
            {
                foreach (int val in connections.GetValuesFromKey(Int32.Parse(data[key])))
                {
                    tupleList.Add(new Tuple<int>(id, val));
                }
            }
        }
        
        /// <summary>
        /// Queues (id, source) for every edge arriving at port data[key]. If edges 3|9 and 4|9
        /// exist and data[key] is "9", it adds (id, 3) and (id, 4). A port stored as "-1" matches
        /// only edges that target -1.
        /// </summary>
        private void ConnectIncoming(Dictionary<string, string> data, List<Tuple<int>> tupleList, string key, int id)
        {
            if (data.ContainsKey(key))
            {
                foreach (int val in connections.GetKeysFromValue(Int32.Parse(data[key])))
                {
                    tupleList.Add(new Tuple<int>(id, val));
                }
            }
        }

        /// <summary>
        /// A regular situation with up to four interaction slots. Ports idint#0 to idint#3 each
        /// link outward to the interactions for their slot.
        /// </summary>
        private void ParseSituation(Dictionary<string, string> data)
        {
            Situation sit;
            if (data.ContainsKey("situation.store") && bool.Parse(data["situation.store"]))
            {
                sit = new Situation(data["description"], new Guid(data["store_uuid"]));
            }
            else
            {
                sit = new Situation(data["description"], Guid.Empty);
            }

            int labelId = int.Parse(data["label.id"]);

            sit.NodeId = labelId;

            if (bool.Parse(data["situation.store"]))
            {
                sit.SetStore(true);
            }

            situations.Add(labelId, sit);

            ConnectOutgoing(data, int0, "situation.idint#0", labelId);
            ConnectOutgoing(data, int1, "situation.idint#1", labelId);
            ConnectOutgoing(data, int2, "situation.idint#2", labelId);
            ConnectOutgoing(data, int3, "situation.idint#3", labelId);
        }
        

        /// <summary>
        /// Note blocks are read by ReadBlock and dropped.
        /// </summary>
        private void ParseNote(Dictionary<string, string> data)
        {
        }

        /// <summary>
        /// Reads and discards exactly five lines, with no check of their content.
        /// </summary>
        private void SkipHeader()
        {
            reader.ReadLine();
            reader.ReadLine();
            reader.ReadLine();
            reader.ReadLine();
            reader.ReadLine();
        }

        /// <summary>
        /// Turns "&lt;br/&gt;" into a line break and "&lt;eq&gt;" into "=". For example,
        /// "a&lt;eq&gt;b" becomes "a=b".
        /// </summary>
        private string ReplaceEscaped(string input)
        {
            return input.Replace(@"<br/>", Environment.NewLine).Replace(@"<eq>", "=");
        }

        /// <summary>
        /// Takes the first target connected from the firstsit.id port.
        /// </summary>
        public void DeepParseQuest(Dictionary<string, string> data)
        {
            firstSitId = connections.GetValuesFromKey(Int32.Parse(data["firstsit.id"]))[0];
        }

        /// <summary>
        /// Reads only what a quest listing needs. The quest block's fields build the Quest; then
        /// check, action, event and hub blocks are parsed and wired so the quest's prerequisite,
        /// reward, success, fail and miss links can be resolved. All other block kinds are read and
        /// skipped.
        /// </summary>
        public Quest ShallowParse()
        {
            string tag;
            string line;
            Dictionary<string, string> values = new Dictionary<string, string>();

            #region Read quest block
            // The first line is skipped, and the second supplies the uuid from its text after '='.
            reader.ReadLine();
            values["uuid"] = reader.ReadLine().Split(KEY_VALUE_SEPARATOR)[1];
            // Skips lines until the quest tag line.
            while ((tag = reader.ReadLine()) != null && !tag.Equals("quest")) { }
            // Unlike ReadBlock, this loop also ends at end of stream or at any line containing the
            // separator. A line without exactly one '=' stores an empty value rather than "-1".
            while ((tag = reader.ReadLine()) != string.Empty && (tag != null && !tag.Contains(FILE_BLOCK_SEPARATOR)))
            {
                if (tag.Split(KEY_VALUE_SEPARATOR).Length == 2)
                {
                    values[tag.Split(KEY_VALUE_SEPARATOR)[0]] = ReplaceEscaped(tag.Split(KEY_VALUE_SEPARATOR)[1]);
                }
                else
                {
                    values[tag.Split(KEY_VALUE_SEPARATOR)[0]] = string.Empty;
                }

            }

            // Each field used here must be present, and the numeric ones must parse, since no "-1"
            // substitution was made.
            Quest quest = new Quest(values["title"], new Guid(values["uuid"]), values["description"], values["reward_desc"], 
                Int32.Parse(values["quest_location"]), Int32.Parse(values["time"]), Int32.Parse(values["duration"]), Int32.Parse(values["giver"]), 
                Int32.Parse(values["mode"]), Int32.Parse(values["type"]), Int32.Parse(values["urgency"]), Int32.Parse(values["difficulty"]));
            // These five ids are ports. The checks and actions connected into them are gathered
            // after the blocks are parsed.
            int prereqId = Int32.Parse(values["prereq.id"]);
            int rewardId = Int32.Parse(values["rewards.id"]);
            int successId = Int32.Parse(values["succ.id"]);
            int failId = Int32.Parse(values["fail.id"]);
            int missId = Int32.Parse(values["miss.id"]);

            #endregion

            #region Read rest of the file
            // The reader is past the quest block. ParseConnections reads on to the header and
            // rewinds, so the loop below starts from the top again and passes over the quest block
            // as an unhandled tag.
            ParseConnections();

            SkipHeader();
            while ((!(tag = reader.ReadLine()).Equals(string.Empty) && !tag.Equals(FILE_CONNECTIONS_SEPARATOR)))
            {
                values.Clear();
                while (!(line = reader.ReadLine()).Equals(string.Empty) && !line.Equals(FILE_BLOCK_SEPARATOR))
                {
                    // Values are unescaped, but empty values stay empty here, unlike in ReadBlock.
                    values[line.Split(KEY_VALUE_SEPARATOR)[0]] = ReplaceEscaped(line.Split(KEY_VALUE_SEPARATOR)[1]);
                }

                if (tag.Equals("condition"))
                {
                    ParseCondition(values);
                } else if (tag.Equals("action"))
                {
                    ParseAction(values);
                } else if (tag.Equals("event"))
                {
                    ParseEvent(values);
                }
                else if (tag.Equals("andcondition"))
                {
                    ParseAndCondition(values);
                }
                else if (tag.Equals("anycondition"))
                {
                    ParseAnyCondition(values);
                }
                else if (tag.Equals("notcondition"))
                {
                    ParseNotCondition(values);
                }


            }


            // Same registration as in DeepParse, so hubs can nest.
            foreach (KeyValuePair<int, CheckHub.AnyHub> anyNode in anyNodes)
            {
                checks.Add(anyNode.Key, anyNode.Value);
            }
            
            foreach (KeyValuePair<int, CheckHub.NotHub> notNode in notNodes)
            {
                checks.Add(notNode.Key, notNode.Value);
            }

            foreach (KeyValuePair<int, CheckHub.AndHub> andNode in andNodes)
            {
                checks.Add(andNode.Key, andNode.Value);
            }


            // If the child id is missing from checks, the quest title and both ids are logged and
            // that link is skipped; the other links still wire.
            foreach (var anyNode in anyConditions)
            {
                try
                {
                    anyNodes[anyNode.T1].Insert(checks[anyNode.T2]);
                }
                catch (KeyNotFoundException e)
                {
                    Debug.Log(quest.Title + " " + anyNode.T1 + " " + anyNode.T2 + " " + e.Message);
                }
            }

            foreach (var notNode in notConditions)
            {
                try
                {
                    notNodes[notNode.T1].Insert(checks[notNode.T2]);
                }
                catch (KeyNotFoundException e)
                {
                    Debug.Log(quest.Title + " " + notNode.T1 + " " + notNode.T2 + " " + e.Message);
                }
            }

            foreach (var andNode in andConditions)
            {
                try
                {
                    andNodes[andNode.T1].And(checks[andNode.T2]);
                }
                catch (KeyNotFoundException e)
                {
                    Debug.Log(quest.Title + " " + andNode.T1 + " " + andNode.T2 + " " + e.Message);
                }
            }


            List<int> preReqs = new List<int>();
            List<int> rewardList = new List<int>();
            List<int> successActions = new List<int>();
            List<int> failActions = new List<int>();
            List<int> missActions = new List<int>();

            // Collects the sources connected into each quest port. With edges 30|5 and 31|5 and
            // prereq.id 5, preReqs holds 30 and 31.
            foreach (int id in connections.GetKeysFromValue(prereqId))
            {
                preReqs.Add(id);
            }
            foreach (int id in connections.GetKeysFromValue(rewardId))
            {
                rewardList.Add(id);
            }
            foreach (int id in connections.GetKeysFromValue(successId))
            {
                successActions.Add(id);
            }
            foreach (int id in connections.GetKeysFromValue(failId))
            {
                failActions.Add(id);
            }
            foreach (int id in connections.GetKeysFromValue(missId))
            {
                missActions.Add(id);
            }

            // These lookups index checks and actions directly, so each linked id must be a parsed
            // check, an event, or an action with command id below 2048.
            foreach (int id in preReqs)
            {
                quest.PreRequisites.Or(checks[id]);
            }
            foreach (int id in rewardList)
            {
                quest.Reward.Add(actions[id]);
            }
            foreach (int id in successActions)
            {
                quest.SuccessActions.Add(actions[id]);
            }
            foreach (int id in failActions)
            {
                quest.FailActions.Add(actions[id]);
            }
            foreach (int id in missActions)
            {
                quest.MissActions.Add(actions[id]);
            }

            #endregion

            return quest;
        }
    }
}
