using MIDALIN.Entity;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace MIDALIN.Backend {
	/// <summary>
	/// Base class responsible for everything related to character titles.
	/// From player generated titles to NPC titles. 
	/// </summary>
	public class TitleManager : MonoBehaviour {
		/// <summary>
		/// At most five titles are offered in the dropdown. Earned and calculated titles fill it
		/// first, and base titles fill what is left.
		/// </summary>
		private const int MAX_TITLES = 5;
		/// <summary>
		/// At most two of the player's earned titles go into one dropdown.
		/// </summary>
		private const int EAR_TITLES = 2;
		/// <summary>
		/// Negative IDs from -1 to -16 are base titles, and IDs of -17 and below are generic
		/// titles.
		/// </summary>
		private const int BASETITLES_LIMIT = 16;

		/// <summary>
		/// Generic title IDs start just past the base range. GetTitle reads -17 as
		/// genericTitleTexts key 0 and -69 as key 52.
		/// </summary>
		private const int TIT_GOOD = -17;
		private const int TIT_EVIL = -18;
		private const int TIT_HONEST = -19;
		private const int TIT_DISHONEST = -20;
		private const int TIT_WISE = -21;
		private const int TIT_STRONG = -22;
		private const int TIT_CUNNING = -23;
		private const int TIT_RICH = -24;
		private const int TIT_POOR = -25;
		private const int TIT_DESTROYER = -26;
		private const int TIT_MOUNTAIGN = -27;
		private const int TIT_USELESS = -28;
		private const int TIT_IMPECCABLE = -29;
		private const int TIT_SAINT = -30;
		private const int TIT_DEMON = -31;
		private const int TIT_INCORRUPTABLE = -32;
		private const int TIT_IDIOT = -33;
		private const int TIT_ARMWRESTLER = -34;
		private const int TIT_MUMMY = -35;
		private const int TIT_PACIFIST = -36;
		private const int TIT_SICKLY = -37;
		private const int TIT_MAGNIFICIENT = -38;
		private const int TIT_LEGEND = -39;
		private const int TIT_OUTDOORSMAN = -40;
		private const int TIT_CHAMPIONOFTHECOMMONERS = -41;
		private const int TIT_BARBARIC = -42;
		private const int TIT_BUSINESSMAN = -43;
		private const int TIT_SHIELDCOUSIN = -44;
		private const int TIT_KNOWLEDGEABLE = -45;
		private const int TIT_ALTARBOY = -46;
		private const int TIT_TROUBLEMAKER = -47;
		private const int TIT_JACKOFALLTRADES = -48;
		private const int TIT_POACHER = -49;
		private const int TIT_GLASSCANNON = -50;
		private const int TIT_ERRANTSTRONGHOLD = -51;
		private const int TIT_WOODCUTTER = -52;
		private const int TIT_SNOB = -53;
		private const int TIT_FEARFUL = -54;
		private const int TIT_STONECUTTERMINUS = -55;
		private const int TIT_ANARCHIC = -56;
		private const int TIT_DUPE = -57;
		private const int TIT_ATHEIST = -58;
		private const int TIT_GOODBOY = -59;
		private const int TIT_TRICKEDWITCHMINUS = -60;
		private const int TIT_HOUNDSMINUS = -61;
		private const int TIT_RENEGADE = -62;
		private const int TIT_XENOPHOBIC = -63;
		private const int TIT_JOKER = -64;
		private const int TIT_DILIGENT = -65;
		private const int TIT_AMOEBA = -66;
		private const int TIT_SPENDTHRIFT = -67;
		private const int TIT_DRUNKARD = -68;
		private const int TIT_FRUGAL = -69;

		private struct StringTuple {
			public string T1;
			public string T2;
		}

		/// <summary>
		/// Keys come from the ID column of each CSV. T1 is the male text and T2 the female text.
		/// </summary>
		private Dictionary<int, StringTuple> baseTitleTexts = new Dictionary<int, StringTuple>(); // Player may choose one of those titles maximum, gender dependant
		private Dictionary<int, StringTuple> earnableTitleTexts = new Dictionary<int, StringTuple>(); // Player may choose up to two of those titles, gender dependant
		private Dictionary<int, StringTuple> genericTitleTexts = new Dictionary<int, StringTuple>(); // Titles earned by the character throughout the adventure, gender dependant; may be selected without limitation
		private List<int> baseTitles = new List<int>();
		private List<int> earnedTitles = new List<int>();
		private List<int> ddTitleValues = new List<int>();

		public Dropdown ddPlayerTitle;
		private Player player;
		public Text DebugField;

		/// <summary>
		/// The language handler is subscribed before the first import so later language changes
		/// reload all three tables.
		/// </summary>
		private void Start() {
			player = GameManager.StaticPlayerInstance;
			Locale.LanguageChanged += Locale_LanguageChanged;
			ImportTexts();
		}

		/// <summary>
		/// The language suffix selects the column, so "_M" gives T1 and "_F" gives T2. A duplicate
		/// ID in a CSV makes Add throw.
		/// </summary>
		private void ImportTexts() {
			// Import localization data for everything title related
			var maleColumn = Locale.CurrentLanguage.ToString() + "_M";
			var femaleColumn = Locale.CurrentLanguage.ToString() + "_F";

			// Each table is cleared before reloading, because Add would throw on IDs already
			// present from an earlier language.
			baseTitleTexts.Clear();
			foreach(Dictionary<string, object> line in CSVReader.Read("Localization/BaseTitles")) {
				baseTitleTexts.Add(
					int.Parse(line["ID"].ToString()), 
					new StringTuple { 
						T1 = line[maleColumn].ToString(), 
						T2 = line[femaleColumn].ToString() == string.Empty ? line[maleColumn].ToString() : line[femaleColumn].ToString()
					}); // Use male title if female title is unavailbale
			}
			earnableTitleTexts.Clear();
			foreach(Dictionary<string, object> line in CSVReader.Read("Localization/Titles")) {
				earnableTitleTexts.Add(
					int.Parse(line["ID"].ToString()),
					new StringTuple {
						T1 = line[maleColumn].ToString(),
						T2 = line[femaleColumn].ToString() == string.Empty ? line[maleColumn].ToString() : line[femaleColumn].ToString()
					});
			}
			genericTitleTexts.Clear();
			foreach(Dictionary<string, object> line in CSVReader.Read("Localization/GenericTitles")) {
				genericTitleTexts.Add(
					int.Parse(line["ID"].ToString()),
					new StringTuple {
						T1 = line[maleColumn].ToString(),
						T2 = line[femaleColumn].ToString() == string.Empty ? line[maleColumn].ToString() : line[femaleColumn].ToString()
					});
			}
		}

		/// <summary>
		/// Purely for NewCharacter usage. Choose a list of unique base titles out of the base titles. 
		/// </summary>
		public void InitBaseTitles() {
			baseTitles.Clear();
			// Draws MAX_TITLES distinct negative IDs. The loop repeats until it finds a value not
			// already chosen.
			for(int i = 0; i < MAX_TITLES; i++) {
				int new_title;
				do {
					// Base titles are negative ID, attention
					new_title = Random.Range(-baseTitleTexts.Count, 0);
				} while(baseTitles.Contains(new_title));
				baseTitles.Add(new_title);
			}
		}

		/// <summary>
		/// Update the dictionaries with the text values in the according lanugage
		/// </summary>
		private void Locale_LanguageChanged(object pre, object current) {
			ImportTexts();
		}

		/// <summary>
		/// Duplicates are ignored, so each earned title appears at most once.
		/// </summary>
		public void AddTitle(int title) {
			if(!earnedTitles.Contains(title)) {
				earnedTitles.Add(title);
			}
		}

		public void RegisterTitle(string title) {
		}

		/// <summary>
		///  Resets the dropdown selection
		/// </summary>
		private void ResetDropdown() {
			// https://forum.unity.com/threads/ui-dropdown-manual-reset-bug-workaround.368096/ to remove empty option
			ddPlayerTitle.options.Add(new Dropdown.OptionData() { text = string.Empty });
			// A temporary blank option is selected and then removed, so no real title shows as
			// chosen.
			ddPlayerTitle.value = ddPlayerTitle.options.Count - 1;
			ddPlayerTitle.options.RemoveAt(ddPlayerTitle.options.Count - 1);

			ddPlayerTitle.captionText.text = string.Empty;
			// The "Placeholder" child must exist under the dropdown, or Find returns null here.
			ddPlayerTitle.transform.Find("Placeholder").gameObject.SetActive(true);
		}

		/// <summary>
		/// Reset earned titles. Should be done every new character creation.
		/// </summary>
		public void ResetTitles() {
			earnedTitles.Clear();
			ddTitleValues.Clear();
			ResetDropdown();
		}

		/// <summary>
		/// Clear the methods and re-populate the Titles dropdown.
		/// </summary>
		public void PopulateTitles() {
			// Base titles are redrawn on every call, so the base choices change each time the list
			// is built.
			InitBaseTitles();
			ddTitleValues.Clear();
			List<int> possible_base_titles = new List<int>(baseTitles);
			List<int> possible_earned_titles = new List<int>(earnedTitles);
			List<int> calculated_titles = GetGenericEarnedTitles();

			// Earned titles beyond EAR_TITLES are dropped at random.
			while(possible_earned_titles.Count > EAR_TITLES) {
				possible_earned_titles.RemoveAt(Random.Range(0, possible_earned_titles.Count));
			}

			// Calculated titles only fill the slots the earned ones leave. With 2 earned and 10
			// calculated, 3 calculated are kept.
			while(calculated_titles.Count > MAX_TITLES - possible_earned_titles.Count) {
				calculated_titles.RemoveAt(Random.Range(0, calculated_titles.Count));
			}

			possible_earned_titles.AddRange(calculated_titles);

			// Cut down base titles
			int LeftOverBaseTitles = System.Math.Min(possible_base_titles.Count, possible_earned_titles.Count);
			for(int i = 0; i < LeftOverBaseTitles; ++i) {
				possible_base_titles.RemoveAt(0);
			}
			Shuffle(possible_earned_titles);
			Shuffle(possible_base_titles);

			// ddTitleValues is filled in the same order as the options, so a dropdown index maps
			// straight to its title value.
			ddPlayerTitle.options.Clear();
			for(int i = 0; i < possible_earned_titles.Count; ++i) {
				var title = possible_earned_titles[i];
				if(title >= 0) {
					ddPlayerTitle.options.Add(new Dropdown.OptionData(player.GenderIndex == 0 ? earnableTitleTexts[title].T1 : earnableTitleTexts[title].T2));
				}
				else if(title < BASETITLES_LIMIT) {
					title = -title - BASETITLES_LIMIT - 1;
					ddPlayerTitle.options.Add(new Dropdown.OptionData(player.GenderIndex == 0 ? genericTitleTexts[title].T1 : genericTitleTexts[title].T2));
				}
				ddTitleValues.Add(possible_earned_titles[i]);
			}

			for(int i = 0; i < possible_base_titles.Count; ++i) {
				var title = possible_base_titles[i];
				// A base title -3 has the text of row 2, as in GetTitle.
				ddPlayerTitle.options.Add(new Dropdown.OptionData(player.GenderIndex == 0 ? baseTitleTexts[-title - 1].T1 : baseTitleTexts[-title - 1].T2));
				ddTitleValues.Add(title); // Base titles are negative ID, attention
			}
			ResetDropdown();
		}

		/// <summary>
		/// Shuffle the specified collection. Fisher-Yates-Durstenfeld version.
		/// </summary>
		private void Shuffle(System.Collections.IList ts) {
			// The int overload of Random.Range excludes its maximum, so r stays between i and
			// count - 1.
			var count = ts.Count;
			var last = count - 1;
			for(int i = 0; i < last; ++i) {
				var r = UnityEngine.Random.Range(i, count);
				var tmp = ts[i];
				ts[i] = ts[r];
				ts[r] = tmp;
			}
		}

		/// <summary>
		/// Gets the selected title's value.
		/// </summary>
		/// <returns>The title value.</returns>
		/// <param name="selected">Selected.</param>
		public int GetTitleValue(int selected) {
			// selected must be an index into the current dropdown options; otherwise this throws.
			return ddTitleValues[selected];
		}

		/// <summary>
		/// Gets a specific title's text
		/// </summary>
		public string GetTitle(int title, bool male) {
			if(title >= 0) {
				return male ? earnableTitleTexts[title].T1 : earnableTitleTexts[title].T2;
			}
			if(title < 0 && title >= -BASETITLES_LIMIT) {
				return male ? baseTitleTexts[-title - 1].T1 : baseTitleTexts[-title - 1].T2; // Base titles are negative ID, attention
			}
			return male ? genericTitleTexts[-title - BASETITLES_LIMIT - 1].T1 : genericTitleTexts[-title - BASETITLES_LIMIT - 1].T2;
		}

		/// <summary>
		/// Get the JSONNode holding all titles to be saved.
		/// </summary>
		public JSONNode Serialize() {
			JSONNode titles = new JSONClass();
			for(int i = 0; i < baseTitles.Count; ++i) {
				titles["b"][i] = new JSONData(baseTitles[i]);
			}
			for(int i = 0; i < earnedTitles.Count; ++i) {
				titles["e"][i] = new JSONData(earnedTitles[i]);
			}
			return titles;
		}

		/// <summary>
		/// Initialize the lists from the titles JSON.
		/// </summary>
		public void Deserialize(JSONNode jTitles) {
			// Both lists are replaced entirely by the saved data.
			baseTitles.Clear();
			for(int i = 0; i < jTitles["b"].AsArray.Count; ++i) {
				baseTitles.Add(jTitles["b"][i].AsInt);
			}
			earnedTitles.Clear();
			for(int i = 0; i < jTitles["e"].AsArray.Count; ++i) {
				earnedTitles.Add(jTitles["e"][i].AsInt);
			}
		}

		/// <summary>
		/// Returns the custom titles (and some stat-based ones) earned by the player.
		/// </summary>
		/// <returns>List of earned titles, in descending importance.</returns>
		private List<int> GetGenericEarnedTitles() {
			var titles = new List<int>();
			int v;

			v = player.Morality;
			if(v >= 30) {
				titles.Add(TIT_SAINT);
			}
			else if(v >= 15) {
				titles.Add(TIT_GOOD);
			}
			else if(v <= -30) {
				titles.Add(TIT_DEMON);
			}
			else if(v <= -15) {
				titles.Add(TIT_EVIL);
			}

			v = player.Loyalty;
			if(v >= 30) {
				titles.Add(TIT_INCORRUPTABLE);
			}
			else if(v >= 15) {
				titles.Add(TIT_HONEST);
			}
			else if(v <= -15) {
				titles.Add(TIT_DISHONEST);
			}

			v = player.Fame;
			if(v >= 30) {
				titles.Add(TIT_IMPECCABLE);
			}
			else if(v >= 15) {
				titles.Add(TIT_DILIGENT);
			}
			else if(v <= -30) {
				titles.Add(TIT_USELESS);
			}
			else if(v <= -15) {
				titles.Add(TIT_JOKER);
			}

			v = player.Renown;
			if(v >= 30) {
				titles.Add(TIT_LEGEND);
			}

			// Faction relations of 60 or more give the positive title. Any negative value gives
			// the negative title, and 0 to 59 gives none.
			if(player.Relation(0) >= 60) {
				titles.Add(TIT_CHAMPIONOFTHECOMMONERS);
			}
			else if(player.Relation(0) <= -1) {
				titles.Add(TIT_SNOB);
			}

			if(player.Relation(1) >= 60) {
				titles.Add(TIT_OUTDOORSMAN);
			}
			else if(player.Relation(1) <= -1) {
				titles.Add(TIT_WOODCUTTER);
			}

			if(player.Relation(2) >= 60) {
				titles.Add(TIT_BUSINESSMAN);
			}
			else if(player.Relation(2) <= -1) {
				titles.Add(TIT_STONECUTTERMINUS);
			}

			if(player.Relation(3) >= 60) {
				titles.Add(TIT_BARBARIC);
			}
			else if(player.Relation(3) <= -1) {
				titles.Add(TIT_FEARFUL);
			}

			if(player.Relation(4) >= 60) {
				titles.Add(TIT_JACKOFALLTRADES);
			}
			else if(player.Relation(4) <= -1) {
				titles.Add(TIT_TRICKEDWITCHMINUS);//TRICK(if)ED WITCH(unintentionally 'd') - (-)MINUS
			}

			if(player.Relation(5) >= 60) {
				titles.Add(TIT_ALTARBOY);
			}
			else if(player.Relation(5) <= -1) {
				titles.Add(TIT_ATHEIST);
			}

			if(player.Relation(6) >= 60) {
				titles.Add(TIT_SHIELDCOUSIN);
			}
			else if(player.Relation(6) <= -1) {
				titles.Add(TIT_ANARCHIC);
			}

			if(player.Relation(7) >= 60) {
				titles.Add(TIT_KNOWLEDGEABLE);
			}
			else if(player.Relation(7) <= -1) {
				titles.Add(TIT_DUPE);
			}

			if(player.Relation(8) >= 60) {
				titles.Add(TIT_POACHER);
			}
			// If (hypothetically) the player also managed to piss off Hounds, they deserve it
			else if(player.Relation(8) <= -1) {
				titles.Add(TIT_HOUNDSMINUS);//HOUNDS(bad dog is bad) - MINUS
			}

			if(player.Relation(9) >= 60) {
				titles.Add(TIT_TROUBLEMAKER);
			}
			else if(player.Relation(9) <= -1) {
				titles.Add(TIT_GOODBOY);
			}

			// If the player annoys his own faction, I guess they don't deserve it
			if(player.Relation(player.BackgroundIndex) <= -1) {
				titles.Add(TIT_RENEGADE);
			}

			// Xenophobic unless annoying his own people
			if(player.Background == Background.Backgrounds[0] && player.Relation(1) <= -1 && player.Relation(2) <= -1 && player.Relation(3) <= -1) {
				titles.Add(TIT_XENOPHOBIC);
			}

			// The all-low and all-high cases replace the three separate stat titles.
			if(player.Physical < 2 && player.Mental < 2 && player.Social < 2) {
				titles.Add(TIT_AMOEBA);
			}
			else if(player.Physical >= 6 && player.Mental >= 6 && player.Social >= 6) {
				titles.Add(TIT_MAGNIFICIENT);
			}
			else {
				v = player.Physical;
				if(v >= 6) {
					titles.Add(TIT_STRONG);
				}
				else if(v >= 1) {
					titles.Add(TIT_ARMWRESTLER);
				}

				v = player.Mental;
				if(v >= 6) {
					titles.Add(TIT_WISE);
				}
				else if(v >= 1) {
					titles.Add(TIT_IDIOT);
				}

				v = player.Social;
				if(v >= 6) {
					titles.Add(TIT_CUNNING);
				}
				else if(v >= 1) {
					titles.Add(TIT_MUMMY);
				}
			}

			v = player.Gold;
			if(v >= 500) {
				titles.Add(TIT_RICH);
			}
			else if(v < 100) {
				titles.Add(TIT_POOR);
			}

			v = player.HPMax;
			if(v >= 30) {
				titles.Add(TIT_MOUNTAIGN);
			}
			else if(v < 5) {
				titles.Add(TIT_SICKLY);
			}

			v = player.Damage;
			if(v >= 20) {
				titles.Add(TIT_DESTROYER);
			}
			else if(v <= 5) {
				titles.Add(TIT_PACIFIST);
			}

			// These combination titles can appear together with DESTROYER, PACIFIST, MOUNTAIGN or
			// SICKLY.
			if(player.Damage >= 15 && player.HPMax < 10) {
				titles.Add(TIT_GLASSCANNON);
			}

			if(player.Damage < 10 && player.HPMax >= 25) {
				titles.Add(TIT_ERRANTSTRONGHOLD);
			}
			// Total spending of 500 to 999 gives neither spending title.
			if(MIDALIN.Proxy.StatsManager.GetStat(MIDALIN.Proxy.StatsManager.Stats.TGOL_SPE) >= 1000) {
				titles.Add(TIT_SPENDTHRIFT);
			} else if(MIDALIN.Proxy.StatsManager.GetStat(MIDALIN.Proxy.StatsManager.Stats.TGOL_SPE) < 500) {
				titles.Add(TIT_FRUGAL);
			}

			if(MIDALIN.Proxy.StatsManager.GetStat(MIDALIN.Proxy.StatsManager.Stats.TPOT_DRU) >= 10) {
				titles.Add(TIT_DRUNKARD);
			}
			return titles;
		}
	}
}
