/*
 * Keeps the game's quest catalogue, built by an IQuestBuilder created through reflection from a
 * stored type, and tracks which quests are on the board (spawned) and which one the player has
 * selected. Awake must run first, since it wires the static QuestScroll settings, creates the
 * QuestBoard over BoardRegions and subscribes to language changes. LoadQuests must then fill
 * questList before anything reads it. PopulateBoard draws random available quests onto the board.
 * Picking, discarding and starting move quests off it, and PruneQuests drops spawned quests in a
 * final state. Quest states and spawn data are saved to and restored from JSON keyed by UUID, and
 * a language change rebuilds the list while carrying them over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace MIDALIN.Backend
{
    public partial class QuestManager : MonoBehaviour
    {

        /// <summary>
        /// Each method that needs a builder calls Activator.CreateInstance on this type, so every
        /// call gets a new builder; the type needs a public parameterless constructor and must
        /// implement IQuestBuilder, or the cast throws.
        /// </summary>
        private Type _questBuilderType = typeof(EncryptedQuestBuilder);
        /// <summary>
        /// Null until LoadQuests runs. A language change replaces it with a new list of new Quest
        /// objects, so copies returned earlier by QuestList still hold the old ones.
        /// </summary>
        private List<Quest> questList;
        /// <summary>
        /// Holds the same Quest objects as questList, so a state change made through either list
        /// shows in both.
        /// </summary>
        private List<Quest> spawnedQuests = new List<Quest>();
        private QuestBoard questBoard;
        public BoxCollider[] BoardRegions;
        public GameObject[] ScrollModel;
        public GameObject ScrollPanelContainer;
        public GameObject[] ButtonsToHide;
        private Quest SelectedQuest;
        public UnityEngine.UI.Image QuestScrollUI;
        public Sprite[] BaseQuestScrollsImg;
        public Sprite UrgentQuestScrollImg;
        /// <summary>
        /// Board slot of the last successful pick; PickNextQuest and PickPreviousQuest step from
        /// here.
        /// </summary>
        private int SelectedQuestIndex;



        #region Events
        public event System.Action GameEnd;
        #endregion

        #region "Properties"

        /// <summary>
        /// PopulateBoard resets this to true and sets it false only when the board is still empty
        /// after refilling.
        /// </summary>
        public bool PlayableQuestsLeft { get; private set; }

        /// <summary>
        /// 	Gets the number of quests with failed or success state
        /// </summary>
        public int CompletedQuests {
            get {
                int count = 0;
                for(int i = 0; i < questList.Count; i++) {
                    // MISSED and UNTAKEN quests are not counted.
                    if(questList[i].CurrentState == Quest.State.FAILED || questList[i].CurrentState == Quest.State.SUCCEEDED) {
                        count++;
                    }
                }
                return count;
            }
        }
        #endregion

        public List<Quest> QuestList() {
            // The list is copied but the Quest objects are shared, so callers can reorder the copy
            // but state changes still reach the manager.
            return new List<Quest>(this.questList);
        }

        public Quest.State GetQuestState(Guid uuid) {
            Quest q = questList.FirstOrDefault(x => x.UUID == uuid);
            if(q == null) {
                // An unknown UUID reads as UNTAKEN instead of raising an error.
                return Quest.State.UNTAKEN;
            }
            return questList.First(x => x.UUID == uuid).CurrentState;
        }

        public List<Quest> FilterQuests(QuestFilter filter) {
            return null;
        }

        #region Unity's "virtual" methods
        public void Awake() {
            QuestScroll.Meshes = ScrollModel;
            QuestScroll.PanelContainer = ScrollPanelContainer;
            QuestScroll.ButtonsToHide = ButtonsToHide;
            QuestScroll.QuestScrollUI = QuestScrollUI;
            QuestScroll.BaseQuestScrollsImg = BaseQuestScrollsImg;
            QuestScroll.UrgentQuestScrollImg = UrgentQuestScrollImg;
            questBoard = new QuestBoard(BoardRegions);
            PlayableQuestsLeft = true;
            Locale.LanguageChanged += Locale_LanguageChanged;
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// Order matters: states are snapshotted by UUID before questList is replaced, then
        /// reapplied, then spawned quests, board scrolls and selection are rebound to the fresh
        /// objects.
        /// </summary>
        void Locale_LanguageChanged(object pre, object current) {
            IQuestBuilder builder = (IQuestBuilder)Activator.CreateInstance(_questBuilderType);
            builder.CurrentLanguage = (Language)current;

            Dictionary<Guid, Quest.State> keyValuePairs = new Dictionary<Guid, Quest.State>();
            for (int i = 0; i < questList.Count; i++)
            {
                try
                {
                    // A duplicate UUID makes Add throw; it is logged, and the state of the first
                    // occurrence is the one kept.
                    keyValuePairs.Add(questList[i].UUID, questList[i].CurrentState);
                }
                catch (ArgumentException)
                {
                    UnityEngine.Debug.LogError("AEQ:" + questList[i].UUID.ToString().Replace("-", string.Empty));
                }
            }

            questList = builder.RefreshShallowQuests();

            foreach (var pair in keyValuePairs)
            {
                try
                {
                    // First throws when the fresh list lacks the UUID; that saved state is logged
                    // and dropped.
                    questList.First(q => q.UUID.Equals(pair.Key)).CurrentState = pair.Value;
                }
                catch (InvalidOperationException)
                {
                    UnityEngine.Debug.LogError("MQ:" + pair.Key.ToString().Replace("-", string.Empty));
                }
            }

            // The spawned quests are moved to the new objects too, with their spawn day.
            for (int i = 0; i < spawnedQuests.Count; i++)
            {
                Quest fresh = questList.FirstOrDefault(q => q.UUID.Equals(spawnedQuests[i].UUID));
                // A spawned quest missing from the fresh list keeps its old object.
                if (fresh == null) continue;
                fresh.SpawnDay = spawnedQuests[i].SpawnDay;
                spawnedQuests[i] = fresh;
            }

            questBoard.SubstituteCurrentScrollsWithList(questList);

            if (SelectedQuest != null && questList.Exists(q => q.UUID.Equals(SelectedQuest.UUID)))
            {
                // Rebinding lets later Discard and Build calls act on the object held in
                // questList; if the quest vanished, the old object stays selected.
                SelectedQuest = questList.First(q => q.UUID.Equals(SelectedQuest.UUID));
            }

        }
        #endregion


   
        public void LoadQuests() {
            IQuestBuilder builder = (IQuestBuilder)Activator.CreateInstance(_questBuilderType);
            builder.CurrentLanguage = Locale.CurrentLanguage;
            questList = builder.FetchShallowQuests();
        }

        public void ResetAllQuestsStatus()
        {
            foreach (var quest in questList)
            {
                quest.ResetStatus();
            }
        }

        public void PruneQuests() {
            List<Quest> finishedQuests = new List<Quest>();
            foreach (Quest quest in spawnedQuests) {
                // Keeps only spawned quests whose state is not MISSED, FAILED or SUCCEEDED, then
                // refills the freed board slots.
                if(quest.CurrentState != Quest.State.MISSED &&
                    quest.CurrentState != Quest.State.FAILED &&
                        quest.CurrentState != Quest.State.SUCCEEDED) {
                    finishedQuests.Add(quest);
                }
            }
            spawnedQuests = finishedQuests;
            PopulateBoard();
        }

        protected void OnGameEnd() {
            if(GameEnd != null) {
                GameEnd();
            }
        }

        public void PopulateBoard() {
            PlayableQuestsLeft = true;
            List<Quest> availableQuests = new List<Quest>();
            foreach(Quest shallow in questList) {
                if(shallow.IsAvailable()) {
                    availableQuests.Add(shallow);
                }
            }
            // Each pass removes the drawn candidate whether or not Add accepted it, so the loop
            // ends after at most the initial candidate count. For example, with 5 candidates and 2
            // free slots, it stops after two successful adds.
            while(!questBoard.IsFull() && availableQuests.Count > 0) {
                int index = UnityEngine.Random.Range(0, availableQuests.Count);
                if(questBoard.Add(availableQuests[index])) {
                    // SpawnDay is stamped only when the board accepted the quest.
                    availableQuests[index].SpawnDay = GameManager.ElapsedDays;
                    spawnedQuests.Add(availableQuests[index]);
                }
                availableQuests.RemoveAt(index);
            }
            // An empty board after refilling means nothing is playable, so the game-end event is
            // raised.
            if(questBoard.IsEmpty()) {
                PlayableQuestsLeft = false;
                GameEnd();
            }
        }

        public void PickQuest(int index) {
            // Clicking during the questboard tutorial dismisses it; until that stage is completed,
            // picks are ignored.
            if(GameManager.TutorialMgr.IsInStage(GUI.TutorialManager.Stage.Questboard)) {
                GameManager.TutorialMgr.DismissTutorial();
            }
            if(!GameManager.TutorialMgr.StageCompleted(GUI.TutorialManager.Stage.Questboard)) {
                return;
            }
            if(GameManager.Traveling || GameManager.Questing) {
                return;
            }
            Quest q = questBoard.Pick(index);
            // A null result, such as for an empty slot, leaves the previous selection untouched.
            if(q != null) {
                AudioClipManager.Play(SoundSource.SFX, "quest_click");
                SelectedQuestIndex = index;
                SelectedQuest = q;
            }
        }

        public void PickNextQuest() {
            int savedIndex = SelectedQuestIndex;
            // Steps forward with wraparound. For example, with 4 regions and slot 3 selected, it
            // tries 0, 1 and 2 and stops at the first pick that changes SelectedQuestIndex.
            int index = (SelectedQuestIndex + 1) % BoardRegions.Length;
            while(index != SelectedQuestIndex) {
                this.PickQuest(index);
                if(savedIndex != SelectedQuestIndex && SelectedQuest != null) {
                    break;
                }
                index = (index + 1) % BoardRegions.Length;
            }

        }

        public void PickPreviousQuest() {
            int savedIndex = SelectedQuestIndex;
            // Same search stepping backward. For example, with 4 regions and slot 0 selected, it
            // starts at 3 and tries 3, 2 and 1.
            int index = SelectedQuestIndex - 1;
            if(index < 0) {
                index = BoardRegions.Length - 1;
            }
            while(index != SelectedQuestIndex) {
                this.PickQuest(index);
                if(savedIndex != SelectedQuestIndex && SelectedQuest != null) {
                    break;
                }
                index--;
                if(index < 0) {
                    index = BoardRegions.Length - 1;
                }
            }
        }

        public void DiscardSelectedQuest() {
            // SelectedQuest must be set. Marking it MISSED makes PruneQuests drop it later, and
            // PopulateBoard fills the freed slot at once.
            SelectedQuest.CurrentState = Quest.State.MISSED;
            questBoard.Discard(SelectedQuest);
            PopulateBoard();
        }

        /// <summary>
        /// Figures out the selected quest and returns 
        /// the corresponding complete Quest
        /// </summary>
        public Quest StartQuest() {
            // The quest leaves both the board and the spawned list before it is built;
            // SelectedQuest itself is not cleared.
            questBoard.Discard(SelectedQuest);
            spawnedQuests.Remove(SelectedQuest);
            return SelectedQuest.Build((IQuestBuilder)Activator.CreateInstance(_questBuilderType));
        }

        public Quest RetrieveSelected() {
            return SelectedQuest;
        }

        public void ClearQuestboard() {
            questBoard.ClearAll();
        }

        /// <summary>
        /// Starts a new Quest by its index, returning the complete Quest.
        /// This allows to start quests without having to be selected from the cards
        /// </summary>
        public Quest StartQuest(int index) {
            // The index refers to questList, not a board slot, and this path leaves the board and
            // spawned list unchanged.
            if(index >= this.questList.Count || index < 0)
                throw new System.Exception("Wrong quest index");

            else if(!this.questList[index].IsAvailable())
                throw new System.Exception("Quest unavailable: " + this.questList[index].PreRequisites.ToString());
            else {
                // The quest is marked started before its full form is built.
                questList[index].Start();
                return this.questList[index].Build((IQuestBuilder)Activator.CreateInstance(_questBuilderType));
            }
        }

        public Quest RestartQuest(Guid guid) {
            IQuestBuilder builder = (IQuestBuilder)Activator.CreateInstance(_questBuilderType);
            // The new builder gets the current language before building.
            builder.CurrentLanguage = Locale.CurrentLanguage;
            // Only the quest's situations are built anew: the list, the other quests' states, the
            // board and the selection keep their objects.
            return this.questList.FirstOrDefault(q => q.UUID.Equals(guid)).Build(builder);
        }

        #region Serialization/Deserialization

        public JSONNode Serialize() {
            // Each array entry holds k as the UUID string, v as the state number written as a
            // string, s as the spawned flag, and d as the spawn day, which is written only when s
            // is true.
            JSONNode jQuests = new JSONArray();
            int completedQuests = 0;
            int index = 0;
            foreach(Quest shallow in questList) {
                if(shallow.CurrentState == Quest.State.FAILED || shallow.CurrentState == Quest.State.SUCCEEDED) {
                    completedQuests++;
                }
                jQuests[index]["k"] = shallow.UUID.ToString();
                jQuests[index]["v"] = ((int)shallow.CurrentState).ToString();
                if(spawnedQuests.Contains(shallow)) {
                    jQuests[index]["s"] = new JSONData(true);
                    // A spawned quest is expected to carry a SpawnDay, because Value is read
                    // directly.
                    jQuests[index]["d"] = new JSONData(shallow.SpawnDay.Value);
                } else {
                    jQuests[index]["s"] = new JSONData(false);
                }
                index++;
            }
            return jQuests;
        }

        public void Deserialize(JSONNode jQuests) {
            // questList must already be loaded. The spawned list is rebuilt only from saved
            // entries, while quests absent from the JSON keep their current state.
            spawnedQuests.Clear();

            foreach(JSONNode jQuest in jQuests.AsArray) {
                //First check out that this quest exists
                Quest shallow = questList.FirstOrDefault(q => q.UUID.Equals(new Guid(jQuest["k"].Value)));
                if(shallow == null) {
                    continue;
                }
                // AsInt parses the string that Serialize wrote for v back into the state number.
                shallow.CurrentState = (Quest.State)jQuest["v"].AsInt;
                if(jQuest["s"].AsBool) {
                    shallow.SpawnDay = jQuest["d"].AsInt;
                    spawnedQuests.Add(shallow);
                }
            }
        }



        #endregion

       public Quest GetQuest(Guid questUUID) {
            return questList.FirstOrDefault(q => q.UUID.Equals(questUUID));
        }

        public string GetQuestLocalizableText(Guid questUUID, int nodeId, int index = 0) {
            var quest = questList.FirstOrDefault(q => q.UUID.Equals(questUUID));
            // An unknown quest yields an empty string rather than null.
            return (quest == null ? string.Empty : quest.GetLocalizableText(nodeId, index));
        }
    }
}
