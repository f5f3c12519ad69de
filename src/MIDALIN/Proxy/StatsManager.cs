/*
 * Fills the character status screen from the player and keeps a few running totals, such as damage
 * dealt and gold earned. The totals live in a static dictionary that other code raises through
 * AddValue and that is saved and loaded as JSON. Start caches the player, finds the stats text and
 * scrollbar, and seeds the totals if empty; all of this must run before Open is used. Open
 * switches the preview model to its stats camera and redraws every section. Close switches the
 * cameras back.
 */
using MIDALIN.Backend;
using MIDALIN.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MIDALIN.Proxy
{
    public class StatsManager : MonoBehaviour
    {
        public GameObject[] RelationUnlocks;
        public GameObject[] RaceUnlocks;
        public Text[] Attributes;
        public Image CharacterBackground;
        public Toggle Helm;
        public Text[] Reputations;
        public Text TxtRenownLevel;
        public Text CharacterDmg;
        public Text CharacterHealth;
        public Text CharacterTrinket;
        public Text CharacterGold;
        public Text CharacterDays;
        public Text CharacterDmgRed;

        /// <summary>
        /// Colours for WriteRelativeValue: white for zero, green for gains, red for losses.
        /// </summary>
        private static Color cWhite = new Color(1, 1, 1, 1);
        private static Color cRed = new Color(1, 0, 0, 1);
        private static Color cGreen = new Color(0, 1, 0, 1);
        private static Color cTotalUnlocked = cWhite;
        /// <summary>
        /// Half-transparent white marks an unlock that is stashed but not yet fully unlocked.
        /// </summary>
        private static Color cSemiUnlocked = new Color(1, 1, 1, 0.5f);

        public GameObject StatsPanel;
        /// <summary>
        /// Found under StatsPanel in Start rather than set in the inspector.
        /// </summary>
        Text statsText;
        Scrollbar statsScroll;
        public GameObject ModifiersPanel;
        public GameObject BuffTemplate;
        public GameObject DebuffTemplate;

        // 3D player models for the status screen
        public GameObject playerPreview;

        // component for moving models around
        public CharacterMouseInteraction cameraInteractionScript;
        /// <summary>
        /// Puts the helm on the preview model or takes it off, following the Helm toggle.
        /// </summary>
        public CharacterController charCtrl;

        /// <summary>
        /// Cached in Start from GameManager.StaticPlayerInstance, so every Display method needs
        /// Start to have run.
        /// </summary>
        private Player player;

        private static void WriteRelativeValue(Text t, int v)
        {
            // Zero is caught first. For example, 0 is white, 5 green and -3 red, and the number is
            // written unchanged.
            if (v == 0) t.color = cWhite;
            else if (v >= 0) t.color = cGreen;
            else t.color = cRed;

            t.text = v.ToString();
        }

        /// <summary>
        /// Static, so the totals are shared by every StatsManager and outlive a scene change.
        /// AddValue and GetStat need a key seeded by InitializeDictionary or Deserialize; the
        /// indexer throws KeyNotFoundException on a missing key.
        /// </summary>
        private static Dictionary<Stats, int> statsDict = new Dictionary<Stats, int>();
        public enum Stats
        {
            TDMG_FIGDAE, //total damage dealt in fights
            TDMG_FIGREC, //total damage received in fights
            TGOL_EAR,    //gold earned
            TGOL_SPE,    //gold spent on armory
            TPOT_DRU     //pot(ion)s drunk
        }
        private void InitializeDictionary()
        {
            // Sets all five totals to zero, overwriting any existing values; Reset relies on this.
            statsDict[Stats.TDMG_FIGDAE] = 0;
            statsDict[Stats.TDMG_FIGREC] = 0;
            statsDict[Stats.TGOL_EAR] = 0;
            statsDict[Stats.TGOL_SPE] = 0;
            statsDict[Stats.TPOT_DRU] = 0;
        }

        /// <summary>
        /// Seeds the counters before anything else can read them, once: those kept from an earlier
        /// scene stay.
        /// </summary>
        void Start()
        {
            if (statsDict.Count == 0) InitializeDictionary();
            player = GameManager.StaticPlayerInstance;

            // Each change of the toggle puts the helm on or takes it off at once; Open also takes
            // it off when the toggle is off.
            Helm.onValueChanged.AddListener((v) => { if (v) charCtrl.WearHelm(); else charCtrl.TakeOffHelm(); });

            // These paths must exist under StatsPanel, or GetComponent is called on a null
            // Transform.
            statsText = StatsPanel.transform.Find("ScrollRect/Layout/Text").GetComponent<Text>();
            statsScroll = StatsPanel.transform.Find("ScrollBar")
                .GetComponent<Scrollbar>();
        }

        public void Reset()
        {
            InitializeDictionary();
        }

        private void DisplayRelations()
        {
            for (int i = 0; i < RelationUnlocks.Length; i++)
            {
                // The same index i is used for the player's background queries, its relation and
                // Locale.UltimateDescriptions. Each entry of RelationUnlocks needs the children
                // img_locked, img_unlocked, img_ultimate, txt_value and Tooltip/Text.
                if (player.IsBackgroundUnlockStashed(i))
                {
                    RelationUnlocks[i].transform.Find("img_locked").gameObject.SetActive(false);
                    RelationUnlocks[i].transform.Find("img_unlocked").gameObject.SetActive(true);

                    var img = RelationUnlocks[i].transform.Find("img_unlocked").GetComponent<Image>();
                    // A stashed unlock shows the unlocked image, fully opaque once unlocked and
                    // half transparent until then.
                    if (player.IsBackgroundUnlocked(i)) img.color = cTotalUnlocked;
                    else img.color = cSemiUnlocked;
                }
                else
                {
                    RelationUnlocks[i].transform.Find("img_locked").gameObject.SetActive(true);
                    RelationUnlocks[i].transform.Find("img_unlocked").gameObject.SetActive(false);
                }

                if (player.IsUltimateUnlocked(i))
                {
                    RelationUnlocks[i].transform.Find("img_ultimate").gameObject.SetActive(true);
                }
                else
                {
                    RelationUnlocks[i].transform.Find("img_ultimate").gameObject.SetActive(false);
                }
                
                
                WriteRelativeValue(RelationUnlocks[i].transform.Find("txt_value").GetComponent<Text>(), player.Relation(i));
                RelationUnlocks[i].transform.Find("Tooltip/Text").GetComponent<Text>().text = Locale._(Locale.UltimateDescriptions[i]);
            }

        }
        private void DisplayRaces()
        {
            for (int i = 0; i < RaceUnlocks.Length; i++)
            {
                // Same locked and unlocked display as the relations, without the ultimate marker,
                // value or tooltip.
                if (player.IsRaceUnlockStashed(i))
                {
                    RaceUnlocks[i].transform.Find("img_locked").gameObject.SetActive(false);
                    RaceUnlocks[i].transform.Find("img_unlocked").gameObject.SetActive(true);
                    
                    var img = RaceUnlocks[i].transform.Find("img_unlocked").GetComponent<Image>();
                    if (player.IsRaceUnlocked(i)) img.color = cTotalUnlocked;
                    else img.color = cSemiUnlocked;
                }
                else
                {
                    RaceUnlocks[i].transform.Find("img_locked").gameObject.SetActive(true);
                    RaceUnlocks[i].transform.Find("img_unlocked").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sprites are chosen by the player's background index, from the GameManager on the same
        /// GameObject.
        /// </summary>
        public void DisplayCharacterInfo()
        {
            // Character
            CharacterBackground.sprite = GetComponent<GameManager>().FactionSprites[player.BackgroundIndex];

            // Attributes
            Attributes[0].text = player.Physical.ToString();
            Attributes[1].text = player.Mental.ToString();
            Attributes[2].text = player.Social.ToString();

            // Reputations
            WriteRelativeValue(Reputations[0], player.Renown);
            // Integer division gives the level. With a divisor of 100, renown 250 shows level 3;
            // -50 truncates toward zero and shows level 1.
            TxtRenownLevel.text = (player.Renown / Player.RenownDivisor + 1).ToString();

            WriteRelativeValue(Reputations[1], player.Fame);

            WriteRelativeValue(Reputations[2], player.Morality);
            
            WriteRelativeValue(Reputations[3], player.Loyalty);

            // Character Status Info
            CharacterDays.text = GameManager.ElapsedDays.ToString();
            CharacterDmg.text = player.Damage.ToString();
            CharacterHealth.text = player.HPMax.ToString();
            // With no trinket the field is left empty.
            CharacterTrinket.text = player.Trinket == null ? string.Empty : Locale._(player.Trinket.Name);
            CharacterGold.text = player.Gold.ToString();
            WriteRelativeValue(CharacterDmgRed, player.DamageReduction);
        }

        private void DisplayStats()
        {
            statsText.text = string.Empty;
            // The scroll position is set back to 1 each time the panel is drawn.
            statsScroll.value = 1;

            statsText.text = GetStats();
        }

        public string GetStats()
        {
            string output = string.Empty;
            // The lines do not follow the enum order: drinks come before gold. Each pair of lines
            // is split by a blank line.
            output += Locale._("Damage dealt in fights") + ": " + statsDict[Stats.TDMG_FIGDAE] + Environment.NewLine + Environment.NewLine;
            output += Locale._("Damage received in fights") + ": " + statsDict[Stats.TDMG_FIGREC] + Environment.NewLine + Environment.NewLine;
            output += Locale._("Alcoholic drinks") + ": " + statsDict[Stats.TPOT_DRU] + Environment.NewLine + Environment.NewLine;
            output += Locale._("Gold earned") + ": " + statsDict[Stats.TGOL_EAR] + Environment.NewLine + Environment.NewLine;
            output += Locale._("Gold spent in armory") + ": " + statsDict[Stats.TGOL_SPE];
            return output;
        }

        public static int GetStat(Stats stat)
        {
            return statsDict[stat];
        }

        private void DisplayTempModifiers()
        {
            // clear currently displayed modifiers, keeping the buff/debuff templates
            foreach (Transform obj in ModifiersPanel.transform)
            {
                // The templates are children of the same panel and must survive. Destroy takes
                // effect at the end of the frame, so removing children during this loop is
                // allowed.
                if (obj == BuffTemplate.transform || obj == DebuffTemplate.transform) continue;
                Destroy(obj.gameObject);
            }

            // add staged actions
            foreach (var action in StagedAction<IntAction>.Stage)
            {
                GameObject buffBackgroundCopy;
                // The sign in the action's text decides the look: any "+" gives the buff style,
                // anything else the debuff style.
                if (action.ToString().Contains("+"))
                {
                    buffBackgroundCopy = Instantiate(BuffTemplate);
                }
                else
                {
                    buffBackgroundCopy = Instantiate(DebuffTemplate);
                }

                // Copies are activated and parented without keeping world position, so the panel's
                // layout places them.
                buffBackgroundCopy.SetActive(true);
                buffBackgroundCopy.transform.SetParent(ModifiersPanel.transform, false);

                buffBackgroundCopy.transform.Find("Tooltip").Find("Text").GetComponent<Text>().text = action.ToString();
            }

            // Same as the loop above, for the enum-valued staged actions.
            foreach (var action in StagedAction<EnumAction>.Stage)
            {
                GameObject buffBackgroundCopy;
                if (action.ToString().Contains("+"))
                {
                    buffBackgroundCopy = Instantiate(BuffTemplate);
                }
                else
                {
                    buffBackgroundCopy = Instantiate(DebuffTemplate);
                }

                buffBackgroundCopy.SetActive(true);
                buffBackgroundCopy.transform.SetParent(ModifiersPanel.transform, false);

                buffBackgroundCopy.transform.Find("Tooltip").Find("Text").GetComponent<Text>().text = action.ToString();
            }
        }

        public void Open()
        {
            // disable the main cam and activate the stats cam
            playerPreview.SetActive(true);
            // The preview object is switched on, but its own camera is disabled so the child
            // stats_camera renders it. The interaction script is pointed at stats_camera before
            // its Reset.
            playerPreview.GetComponent<Camera>().enabled = false;
            playerPreview.transform.Find("stats_camera").gameObject.SetActive(true);
            cameraInteractionScript.targetCamera = playerPreview.transform.Find("stats_camera").GetComponent<Camera>();
            cameraInteractionScript.Reset();

            if (!Helm.isOn)
            {
                charCtrl.TakeOffHelm();
            }

            // Every section is redrawn from the cached player each time the screen opens.
            DisplayCharacterInfo();
            DisplayRelations();
            DisplayRaces();
            DisplayTempModifiers();
            DisplayStats();
        }

        public void Close()
        {
            // Reverses Open: the preview's own camera comes back, and the interaction script
            // targets it again.
            playerPreview.GetComponent<Camera>().enabled = true;
            playerPreview.transform.Find("stats_camera").gameObject.SetActive(false);
            playerPreview.SetActive(false);
            cameraInteractionScript.Reset();
            cameraInteractionScript.targetCamera = playerPreview.GetComponent<Camera>();
        }

        public static void AddValue(Stats key, int delta)
        {
            // For example, AddValue(Stats.TGOL_EAR, 30) raises gold earned by 30; a negative delta
            // lowers it.
            statsDict[key] += delta;
        }

        public JSONNode Serialize()
        {
            var jStats = new JSONClass();

            foreach (var kvp in statsDict)
            {
                // Keys are the enum's integer value as text, so the five totals become "0" to "4".
                jStats[((int)kvp.Key).ToString()] = new JSONData(kvp.Value);
            }

            return jStats;
        }

        public void Deserialize(JSONNode jStats)
        {
            foreach (var kvp in jStats.AsKeyValue)
            {
                // Only keys present in the JSON are overwritten; others keep their current values.
                // Each key must parse as an integer.
                statsDict[(Stats)(int.Parse(kvp.Key))] = kvp.Value.AsInt;
            }

        }
    }
}
