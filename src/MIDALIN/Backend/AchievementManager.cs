/*
 * Tracks which quest and generic achievements are unlocked, and announces a quest unlock either
 * through Steam or, without Steam, through an animated popup on AchievementPanel. Start wires up
 * the popup, subscribes to language and player events and loads the localized texts from two CSV
 * files. The unlocked-flag arrays are sized from those text counts, so Start must run before
 * UnlockQuestAchievement or Deserialize. Popups run as coroutines that queue behind each other
 * through lockAnimation, and Serialize and Deserialize carry only the indexes of unlocked entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using Steamworks;

namespace MIDALIN.Backend {
    public class AchievementManager : MonoBehaviour {
        private const int THE_GOOD = 0;
        private const int THE_EVIL = 1;

        public GameObject AchievementPanel;

        private Dictionary<int, string> questAchievementTexts = new Dictionary<int, string>();
        private Dictionary<int, string> genericAchievementTexts = new Dictionary<int, string>();

        private Animator popupAnimator;
        private Text txt_Achievement;
        /// <summary>
        /// Held by a running ShowPopup from the moment it sets the text until the animator reaches
        /// Doing, so a second popup waits instead of overwriting the text.
        /// </summary>
        private bool lockAnimation;
        
        private MIDALIN.Entity.Player player;

        private bool[] questUnlocked;
        private bool[] genericUnlocked;

        // Use this for initialization
        void Start() {
            popupAnimator = AchievementPanel.GetComponent<Animator>();
            txt_Achievement = AchievementPanel.transform.Find("pnl_Achievement/txt_Achievement").GetComponent<Text>();

            player = GameManager.StaticPlayerInstance;

            Locale.LanguageChanged += Locale_LanguageChanged;
            player.SocialsInvalidate += player_SocialsInvalidate;

            ImportTexts();

            // Achievement ids are used directly as indexes into these arrays, so the CSV ids are
            // expected to run from 0 to the row count minus 1.
            questUnlocked = new bool[questAchievementTexts.Count];
            genericUnlocked = new bool[genericAchievementTexts.Count];
        }

        void OnDestroy() {
            Locale.LanguageChanged -= Locale_LanguageChanged;
            player.SocialsInvalidate -= player_SocialsInvalidate;
        }

        private void player_SocialsInvalidate(int[] obj) {
            
        }

        private void ImportTexts() {
            string lang = Locale.CurrentLanguage.ToString();

            List<Dictionary<string, object>> questAchievements = CSVReader.Read("Localization/QuestAchievements");

            // Cleared before refilling because ImportTexts also runs on every language change, and
            // Dictionary.Add throws on a key already present; a CSV with a repeated ID throws the
            // same way.
            questAchievementTexts.Clear();

            for (int i = 0; i < questAchievements.Count; i++) {
                questAchievementTexts.Add(int.Parse( questAchievements[i]["ID"].ToString() ), questAchievements[i][lang].ToString());
            }

            List<Dictionary<string, object>> genericAchievements = CSVReader.Read("Localization/GenericAchievements");

            genericAchievementTexts.Clear();

            for (int i = 0; i < genericAchievements.Count; i++) {
                genericAchievementTexts.Add(int.Parse( genericAchievements[i]["ID"].ToString() ), genericAchievements[i][lang].ToString());
            }
        }

        private void Locale_LanguageChanged(object pre, object current) {
            ImportTexts();
        }

        private IEnumerator ShowPopup(string text) {
            // Waits frame by frame until no other popup holds the lock and the previous animation
            // has left the Doing state.
            while (lockAnimation || popupAnimator.GetCurrentAnimatorStateInfo(0).IsName("Doing")) {
                yield return new WaitForEndOfFrame();
            }

            lockAnimation = true;
            txt_Achievement.text = text;
            popupAnimator.SetTrigger("do");

            while (!popupAnimator.GetCurrentAnimatorStateInfo(0).IsName("Doing")) {
                yield return new WaitForSeconds(.25f);
            }
            lockAnimation = false;
        }

        public void Terminate() {
            // Resets the lock as well, since a stopped ShowPopup never reaches the line that
            // releases it and every later popup would wait forever.
            StopAllCoroutines();
            lockAnimation = false;
            popupAnimator.SetTrigger("reset");
        }

        private void UnlockGenericAchievement(int achievement) {

        }

        public void UnlockQuestAchievement(int achievement) {
            if (questUnlocked[achievement])
                return;

            // With Steam running, the unlock goes to Steam as ACH_ followed by the id and no local
            // popup is shown. Either way the flag is set, so a repeated call returns early.
            if (SteamManager.Initialized) {
                SteamUserStats.SetAchievement("ACH_" + achievement);
                SteamUserStats.StoreStats();
            } else {

                StartCoroutine(ShowPopup(questAchievementTexts[achievement]));
            }

            questUnlocked[achievement] = true;
        }

        public JSONNode Serialize() {
            JSONNode j_AchievementManager = new JSONClass();

            // x appends to the JSON array in order, and the stored values are the indexes i, so
            // flags [true,false,true] become g = [0,2].
            int x = 0;
            for (int i = 0; i < genericUnlocked.Length; i++) {
                if (genericUnlocked[i])
                    j_AchievementManager["g"][x++] = new JSONData(i);
            }

            x = 0;
            for (int i = 0; i < questUnlocked.Length; i++) {
                if (questUnlocked[i])
                    j_AchievementManager["q"][x++] = new JSONData(i);
            }

            return j_AchievementManager;
        }

        public void Deserialize(JSONNode jAchi) {
            for (int i = 0; i < jAchi["g"].AsArray.Count; i++) {
                genericUnlocked[jAchi["g"][i].AsInt] = true;
            }

            for (int i = 0; i < jAchi["q"].AsArray.Count; i++) {
                questUnlocked[jAchi["q"][i].AsInt] = true;
            }
        }
    }
}
