/*
 * Records finished quest results newest-first and shows them as colored buttons, green for
 * succeeded and red for failed; clicking a button shows that result's description. Start builds
 * both color sets from the template's colors, so it must run before Show. Only ids, result and the
 * alternate-description flag are saved; titles and texts are looked up again from QuestManager on
 * load and on language change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

namespace MIDALIN.Backend {
    public class Diary : MonoBehaviour {

        public GameObject BtnTemplate;
        public Text description;

        ColorBlock success;
        ColorBlock fail;

        private List<QuestResult> _questResults = new List<QuestResult>();
        /// <summary>
        /// Returns a copy, so callers cannot change the stored list; new results go through
        /// AddQuestResult.
        /// </summary>
        public List<QuestResult> QuestResults { get { return new List<QuestResult>(_questResults); } }

        public void AddQuestResult (QuestResult result) {
            // Inserted at the front, so index 0 is the newest result.
            _questResults.Insert(0, result);
        }

        void Start () {
            success = BtnTemplate.GetComponent<Button>().colors;
            success.normalColor = new Color(0.475f, 0.682f, 0.424f);
            success.highlightedColor = new Color(0.325f, 0.69f, 0.235f);
            success.pressedColor = new Color(0.122f, 0.62f, 0f);

            fail = BtnTemplate.GetComponent<Button>().colors;
            fail.normalColor = new Color(0.906f, 0.267f, 0.267f);
            fail.highlightedColor = new Color(1f, 0.149f, 0.149f);
            fail.pressedColor = new Color(0.847f, 0f, 0f);
        }

        public void UpdateLanguage (QuestManager questManager) {
            for (int i = 0; i < _questResults.Count; i++) {
                // Only Title and Description are refetched here; IsAltDesc is kept, so the entry
                // still shows the text of its outcome.
                _questResults[i] = new QuestResult {
                    QuestUUID = _questResults[i].QuestUUID,
                    NodeId = _questResults[i].NodeId,
                    Result = _questResults[i].Result,
                    IsAltDesc = _questResults[i].IsAltDesc,
                    Title = questManager.GetQuest(_questResults[i].QuestUUID).Title,
                    Description = questManager.GetQuestLocalizableText(_questResults[i].QuestUUID, _questResults[i].NodeId, (_questResults[i].IsAltDesc ? 1 : 0)),

                };
            }
        }

        public void Show() {
            description.text = string.Empty;

            // Clears the buttons from the previous Show, keeping only the hidden template.
            foreach (var child in BtnTemplate.transform.parent) {
                var childObj = child as Transform;
                if (childObj == BtnTemplate.transform) continue;
                Destroy(childObj.gameObject);
            }

            for (int i = 0; i < _questResults.Count; i++) {
                GameObject go = Instantiate(BtnTemplate);
                go.SetActive(true);
                go.transform.SetParent(BtnTemplate.transform.parent, false);
                go.transform.Find("Text").GetComponent<Text>().text = _questResults[i].Title;

                // Results that are neither succeeded nor failed keep the template's own colors.
                if (_questResults[i].Result == Quest.State.SUCCEEDED) {
                    go.GetComponent<Button>().colors = success;
                }
                else if (_questResults[i].Result == Quest.State.FAILED) {
                    go.GetComponent<Button>().colors = fail;
                }

                // A copy of i, so each listener keeps its own index rather than the loop's last
                // value.
                int j = i;
                go.GetComponent<Button>().onClick.AddListener(() => { DisplayQuestResult(j); });
            }
        }

        public void Reset() {
            _questResults.Clear();
        }

        public void DisplayQuestResult(int i) {
            description.text = _questResults[i].Description;
        }

        public JSONArray Serialize() {
            JSONArray j_Diary = new JSONArray();

            for (int i = 0; i < _questResults.Count; i++) {
                j_Diary[i]["qid"] = (_questResults[i].QuestUUID.ToString());
                j_Diary[i]["nid"] = new JSONData(_questResults[i].NodeId);
                // The state is stored as its integer value and cast back in Deserialize, so the
                // enum's numbering must stay stable for saved data to load correctly.
                j_Diary[i]["r"] = new JSONData((int)_questResults[i].Result);
                j_Diary[i]["ad"] = new JSONData((_questResults[i].IsAltDesc));
            }

            return j_Diary;
        }

        public void Deserialize(JSONArray jDiary, QuestManager questManager) {
            for (int i = 0; i < jDiary.Count; i++) {
                // Appends to the current list; a saved newest-first array keeps its order.
                var questUuid = new System.Guid(jDiary[i]["qid"].Value);
                var result = (Quest.State)jDiary[i]["r"].AsInt;
                var quest = questManager.GetQuest(questUuid);

                // Node text variant 1 is used for an alternate description and 0 otherwise,
                // matching UpdateLanguage.
                if (quest != null) //has not been deleted
                    _questResults.Add(new QuestResult {
                        QuestUUID = questUuid,
                        NodeId = jDiary[i]["nid"].AsInt,
                        Result = result,
                        IsAltDesc = jDiary[i]["ad"].AsBool,
                        Title = quest.Title,
                        Description = quest.GetLocalizableText(jDiary[i]["nid"].AsInt, (jDiary[i]["ad"].AsBool ? 1 : 0)),
                    });
            }
        }
    }
}
