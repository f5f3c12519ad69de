/*
 * Keeps a newest-first list of quest bulletin articles and shows them as a list of buttons, each
 * of which opens its article with a decorated first letter. New articles light the spark objects
 * through NewArticle until the bulletin is opened. Only quest id, node id, day and read flag are
 * saved; the text is fetched again from QuestManager on load and on language change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

namespace MIDALIN.Backend {
    public class Bulletin : MonoBehaviour {

        public class Article {
            public int NodeId;
            public System.Guid QuestUUID;
            public string Text;
            public int Day;
            public bool Read;
        }

        public GameObject DropcapIM, DropcapTX;
        public Sprite[] Dropcaps;
        public Image FirstLetter;
        public Text FirstLetterTx;

        public GameObject[] sparks;

        public GameObject BtnTemplate, ContentPage;
        public Text description, header;

        private bool _newArticle;
        /// <summary>
        /// Setting it also switches every spark object on or off to match.
        /// </summary>
        public bool NewArticle {
            get { return _newArticle; }
            private set {
                foreach (GameObject spark in sparks)
                    spark.SetActive(value);

                _newArticle = value;
            }
        }

        private List<Article> articles = new List<Article>();

        public void UpdateLanguage(QuestManager questManager) {
            for (int i = 0; i < articles.Count; i++) {
                articles[i] = new Article {
                    Day = articles[i].Day,
                    NodeId = articles[i].NodeId,
                    QuestUUID = articles[i].QuestUUID,
                    //Wasteful, I know . . . but hey, read-only, rare situation 
                    Text = questManager.GetQuestLocalizableText(articles[i].QuestUUID, articles[i].NodeId, 0),
                    Read = articles[i].Read
                };
            }
        }

        public void WriteArticle(Article article) {
            // Inserted at the front, so index 0 holds the most recently written article.
            articles.Insert(0,article);
            NewArticle = true;
        }

        public void ShowBulletin () {
            NewArticle = false;

            description.text = string.Empty;
            header.text = string.Empty;

            ContentPage.SetActive(false);

            // Removes the buttons left from the previous opening, keeping only the hidden
            // template.
            foreach (var child in BtnTemplate.transform.parent) {
                var childObj = child as Transform;
                if (childObj == BtnTemplate.transform) continue;

                Destroy(childObj.gameObject);
            }

            for (int i = 0; i < articles.Count; i++) {
                var article = articles[i];

                GameObject go = Instantiate(BtnTemplate);

                go.SetActive(true);
                go.transform.SetParent(BtnTemplate.transform.parent, false);
                // Numbers run downward because the list is newest-first: with three articles,
                // index 0 is labeled #3 and index 2 is labeled #1.
                go.transform.Find("Text1").GetComponent<Text>().text = Locale._("Bulletin") + " #" + (articles.Count-i);
                go.transform.Find("Text2").GetComponent<Text>().text = Locale._("Day") + " " + article.Day;
                // A copy of i for the listener; capturing i itself would give every button the
                // loop's final value.
                int j = i;
                if (article.Read) HideNewLabel(go);
                go.GetComponent<Button>().onClick.AddListener(() => { ShowArticle(j); HideNewLabel(go); });
            }
        }

        public void HideNewLabel(GameObject button) {
            button.transform.Find("img_new").gameObject.SetActive(false);
        }

        private void ApplyDropcap(char c) {
            int index;
            // Digits map to 0-9 and letters to 10 upward, so '7' gives 7 and 'C' gives 12. An
            // index outside the Dropcaps range falls back to showing the character as plain text.
            if (char.IsNumber(c))
                index = c- '0';
            else
                index = c - 'A' + 10 ; //A is not 0 ! 

            if (index >= 0 && index < Dropcaps.Length) {
                DropcapIM.SetActive(true);
                DropcapTX.SetActive(false);
                FirstLetter.sprite = Dropcaps[index];
            }
            else {
                DropcapIM.SetActive(false);
                DropcapTX.SetActive(true);
                FirstLetterTx.text = c.ToString();
            }
        }

        public void ShowArticle (int i) {
            ContentPage.SetActive(true);

            var text = articles[i].Text;

            if (string.IsNullOrEmpty(text)) {
                // The placeholder keeps the header, newline, body shape that the parsing below
                // depends on.
                text = Locale._("Missing Text") + System.Environment.NewLine + Locale._("Missing Text");
            }

            // The text is expected as a header line, a newline, then the body. With no newline
            // IndexOf returns -1 and Substring throws.
            var endOfFirstLine = text.IndexOf(System.Environment.NewLine);
            var startOfBody = endOfFirstLine + System.Environment.NewLine.Length;
            // With a two-character newline and the text "Title" + newline + "Hello":
            // endOfFirstLine is 5, startOfBody is 7, the header is "Title", the dropcap is 'H' and
            // the description is "ello".
            header.text = text.Substring(0, endOfFirstLine);
            ApplyDropcap( text.Substring(startOfBody, 1).ToUpper().ToCharArray()[0] ); //Okay yes, that's possibly an array of 1 ... nvm
            description.text = text.Substring(startOfBody+1);

            // Marks the article read so the next ShowBulletin hides its new label.
            articles[i].Read = true;
        }

        public void ResetBulletin () {
            articles.Clear();
            NewArticle = false;
        }

        public JSONArray Serialize() {
            JSONArray j_Bulletin = new JSONArray();

            for (int i = 0; i < articles.Count; i++) {
                j_Bulletin[i]["qid"] = articles[i].QuestUUID.ToString();
                j_Bulletin[i]["nid"] = new JSONData(articles[i].NodeId);
                j_Bulletin[i]["d"] = new JSONData(articles[i].Day);
                j_Bulletin[i]["r"] = new JSONData(articles[i].Read);
            }

            return j_Bulletin;
        }

        /// <summary>
        /// Appends to the current list rather than replacing it.
        /// </summary>
        public void Deserialize(JSONNode jBulletin, QuestManager questManager) {
            bool newArticles = false;

            for (int i = 0; i < jBulletin.AsArray.Count; i++) {
                var qid = new System.Guid(jBulletin[i]["qid"].Value);

                articles.Add(new Article {
                    Day = jBulletin[i]["d"].AsInt,
                    NodeId = jBulletin[i]["nid"].AsInt,
                    QuestUUID = qid,
                    Text = questManager.GetQuestLocalizableText( qid, jBulletin[i]["nid"].AsInt, 0),
                    Read = jBulletin[i]["r"].AsBool
                });

                // On the first unread article only, switches on every spark except index 2; the
                // NewArticle flag itself is left unchanged.
                if (!newArticles && !jBulletin[i]["r"].AsBool) {
                    newArticles = true;

                    for (int j = 0; j < sparks.Length; j++) {
                        if (j == 2) continue;
                        sparks[j].SetActive(true);
                    }
                }
            }
        }
    }
}
