/*
 * Drives the leaderboard screen: it fetches ranked character lists from the game's web backend or
 * the profile's local memorial, builds one list entry per character from BtnTemplate, and shows a
 * selected entry's reputation bars, title, Steam link and biography on a preview character.
 * ApplyFilter turns a column and direction into a query suffix and picks the global or own-profile
 * fetch, and each fetch first calls Close and clears every list child except the template.
 * SendPlayer uploads the current character with an optional biography, or files it in the sibling
 * Memorial component when sending is off or the upload reports an error. StorePlayer and
 * RestorePlayer keep the player's own look across previews, since DisplayInfo deserializes other
 * characters into the same charCtrl.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Steamworks;

using MIDALIN;
using MIDALIN.Backend;
using MIDALIN.Entity;

public class Leaderboard: MonoBehaviour
{
	public enum Filter { RENOWN, FAME, MORALITY, HONOR };

	/// <summary>
	/// Character limit shown in the biography counter; the listener set up in Start counts down
	/// from it.
	/// </summary>
	private const int BIO_MAX_LENGTH = 1500;

	public Toggle DoSend;
	public Toggle ShareFB;
	public GameObject LblConnectionError;
	public CharacterController charCtrl;
	public InputField playerName;
	public InputField playerBiography;
	public Text Txt_BioMaxLength;
	public Dropdown ddPlayerTitle;
	public Button[] BtnsToValidate;
    public GameObject BtnTemplate;
    public GameObject playerPreview;
	public CharacterMouseInteraction cameraInteractionScript;
	public Text ScoreTitle;
	public Text PlayerCountText;
    public GameObject reputations;
	public Text renTooltip;
	public GameObject renBar;
    public Text renLevel;
	public GameObject famBar;
	public Text morTooltip;
	public GameObject morBar;
	public Text honTooltip;
	public GameObject honBar;
    public Text gold;
    public Text days;
	public Button SteamUserBtn;
	public Text SteamUserTxt;
	public Text CharacterNameAndTitle;
	public Toggle helm;
	public Button Btn_OpenBiography;
	public GameObject Pnl_Biography;
	public Scrollbar Scrl_Biography;
	public Text Txt_BioDescr;
	public Text Txt_BioName;
	public Text Txt_BioTitle;
	public Sprite[] bgEmblems;
	public Image playerBg;
	public Sprite[] slotEmblems;
	public Image slotImage;
	
    /// <summary>
    /// Snapshot taken by StorePlayer; null means there is nothing to restore.
    /// </summary>
    private JSONNode storedCharacter;
    private TitleManager titleManager;

	#region LB FILTERS
	[Header("Leaderboard Filters")]
	public Button BtnFilterRenown;
	public Button BtnFilterFame;
	private bool fameDesc = false;
	public Button BtnFilterMorality;
	private bool moralityDesc = false;
	public Button BtnFilterHonor;
	private bool honorDesc = false;
	public Toggle TglFilterMine;
	/// <summary>
	/// Kept in a field so ResetFilters can detach and reattach this exact delegate.
	/// </summary>
	private UnityAction<bool> tglChangeEvent;

	private Filter currentFilter;
	/// <summary>
	/// Per-column direction flags (renDesc here, the others above): true queries with a "-" suffix
	/// and shows the "desc" arrow, false queries with "%2B", the URL-encoded plus sign, and shows
	/// "asc".
	/// </summary>
	private bool renDesc = true;

	/// <summary>
	/// Returns to the renown column without fetching. Renown starts true, so the first flip in
	/// ApplyFilter, as in FirstDisplayal, yields "renown%2B"; the other columns start false, so
	/// their first press flips them to true and queries with "-".
	/// </summary>
	public void ResetFilters()
	{
		currentFilter = Filter.RENOWN;
		ScoreTitle.text = Locale._("Renown").ToUpper();

		renDesc = true;
		fameDesc = moralityDesc = honorDesc = false;

		BtnFilterRenown.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterRenown.transform.Find("asc").gameObject.SetActive(true);
		BtnFilterFame.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterFame.transform.Find("asc").gameObject.SetActive(false);
		BtnFilterMorality.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterMorality.transform.Find("asc").gameObject.SetActive(false);
		BtnFilterHonor.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterHonor.transform.Find("asc").gameObject.SetActive(false);

		// Setting isOn raises onValueChanged, so the listener is detached first; otherwise
		// unchecking the toggle would call ApplyFilter and fetch again.
		TglFilterMine.onValueChanged.RemoveListener(tglChangeEvent);
		TglFilterMine.isOn = false;
		TglFilterMine.onValueChanged.AddListener(tglChangeEvent);
	}

	public void FirstDisplayal()
	{
		ResetFilters();
		ApplyFilter(Filter.RENOWN);
	}

	/// <summary>
	/// invert flips the pressed column's flag and sets the other columns to true, so pressing
	/// another column later flips it to false and asks for "%2B". Example: fame pressed twice from
	/// reset gives "fame-" then "fame%2B". With invert false, as from the own-entries toggle, the
	/// current direction is reused.
	/// </summary>
	public void ApplyFilter(Filter filter, bool invert = true)
	{
		currentFilter = filter;
		string queryFilter = string.Empty;

		// Every arrow is hidden here; only the selected column's arrow is shown again below.
		BtnFilterRenown.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterRenown.transform.Find("asc").gameObject.SetActive(false);
		BtnFilterFame.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterFame.transform.Find("asc").gameObject.SetActive(false);
		BtnFilterMorality.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterMorality.transform.Find("asc").gameObject.SetActive(false);
		BtnFilterHonor.transform.Find("desc").gameObject.SetActive(false);
		BtnFilterHonor.transform.Find("asc").gameObject.SetActive(false);

		switch (currentFilter)
		{
			case Filter.FAME:

				if (invert)
				{
					fameDesc = !fameDesc;
					renDesc = moralityDesc = honorDesc = true;
				}
				if (!fameDesc)
					queryFilter = "fame%2B";
				else
					queryFilter = "fame-";

				ScoreTitle.text = Locale._("Fame").ToUpper();
				BtnFilterFame.transform.Find("desc").gameObject.SetActive(fameDesc);
				BtnFilterFame.transform.Find("asc").gameObject.SetActive(!fameDesc);
				break;

			case Filter.MORALITY:

				if (invert)
				{
					moralityDesc = !moralityDesc;
					renDesc = fameDesc = honorDesc = true;
				}
				if (!moralityDesc)
					queryFilter = "morality%2B";
				else
					queryFilter = "morality-";

				ScoreTitle.text = Locale._("Morality").ToUpper();
				BtnFilterMorality.transform.Find("desc").gameObject.SetActive(moralityDesc);
				BtnFilterMorality.transform.Find("asc").gameObject.SetActive(!moralityDesc);
				break;

			case Filter.HONOR:

				if (invert)
				{
					honorDesc = !honorDesc;
					renDesc = fameDesc = moralityDesc = true;
				}
				if (!honorDesc)
					queryFilter = "honor%2B";
				else
					queryFilter = "honor-";

				ScoreTitle.text = Locale._("Honor").ToUpper();
				BtnFilterHonor.transform.Find("desc").gameObject.SetActive(honorDesc);
				BtnFilterHonor.transform.Find("asc").gameObject.SetActive(!honorDesc);
				break;

			case Filter.RENOWN:
			default:

				if (invert)
				{
					renDesc = !renDesc;
					fameDesc = moralityDesc = honorDesc = true;
				}
				if (!renDesc)
					queryFilter = "renown%2B";
				else
					queryFilter = "renown-";

				ScoreTitle.text = Locale._("Renown").ToUpper();
				BtnFilterRenown.transform.Find("desc").gameObject.SetActive(renDesc);
				BtnFilterRenown.transform.Find("asc").gameObject.SetActive(!renDesc);
				break;
		}

		// The own-entries toggle chooses between the global top list with its player count and the
		// profile's own entries, which have no count.
		if (!TglFilterMine.isOn)
		{
			PlayerCountText.gameObject.SetActive(true);
			FetchLeaderboard(queryFilter);
		}
		else
		{
			PlayerCountText.gameObject.SetActive(false);
			FetchLeaderboardByUser(queryFilter);
		}
	}

	#endregion

	void Start()
	{
		// Both are sibling components on this GameObject; SendPlayer and DisplayInfo rely on them.
		titleManager = GetComponent<TitleManager>();
        memorial = GetComponent<Memorial>();
		
		helm.onValueChanged.AddListener(
			delegate (bool v)
			{
				if (v)
					charCtrl.WearHelm();
				else
					charCtrl.TakeOffHelm();
			});
			
		BtnFilterRenown.onClick.AddListener(delegate
		{
			ApplyFilter(Filter.RENOWN);
		});
		BtnFilterFame.onClick.AddListener(delegate
		{
			ApplyFilter(Filter.FAME);
		});
		BtnFilterMorality.onClick.AddListener(delegate
		{
			ApplyFilter(Filter.MORALITY);
		});
		BtnFilterHonor.onClick.AddListener(delegate
		{
			ApplyFilter(Filter.HONOR);
		});
		tglChangeEvent = delegate
		{
			ApplyFilter(currentFilter, false);
		};
		TglFilterMine.onValueChanged.AddListener(tglChangeEvent);

		// Send buttons are enabled only with a non-empty name and a title index of 0 to 2; the
		// dropdown listener below checks the same rule from the other side.
		playerName.onValueChange.AddListener(delegate (string s)
			{
				bool valid = !string.IsNullOrEmpty(s) && ddPlayerTitle.value >= 0 && ddPlayerTitle.value < 3;
				foreach (Button b in BtnsToValidate)
				{
					b.interactable = valid;
				}
			});

		ddPlayerTitle.onValueChanged.AddListener(delegate (int s)
		{
			bool valid = !string.IsNullOrEmpty(playerName.text) && s >= 0 && s < 3;
			foreach (Button b in BtnsToValidate)
			{
				b.interactable = valid;
			}
		});
		
		// Buttons start disabled until either listener sees a valid name and title.
		DeinteractButtons();
		
		Color cAlert = new Color(0.753f, 0.216f, 0.255f), cNormal = new Color(0.196f, 0.196f, 0.196f);
		Txt_BioMaxLength.text = BIO_MAX_LENGTH.ToString();
		// The counter shows characters left: 1400 typed leaves 100, which is below 150, so the
		// counter turns to the alert colour. Text over the limit gives a negative number.
		playerBiography.onValueChange.AddListener(delegate(string s)
			{
				int left = BIO_MAX_LENGTH - s.Length;
				if (left < 150)
					Txt_BioMaxLength.color = cAlert;
				else
					Txt_BioMaxLength.color = cNormal;
				Txt_BioMaxLength.text = left.ToString();
			});
	}

	void DeinteractButtons()
	{
		foreach (Button b in BtnsToValidate)
		{
			b.interactable = false;
		}
	}
	
	/// <summary>
	/// Builds the leaderboard record from charCtrl plus the entered name and the title value for
	/// the chosen dropdown index, adding Steam ID and persona name when Steam is running.
	/// </summary>
	public void SendPlayer()
	{
		JSONNode jPlayer = charCtrl.SerializeForLeaderboard();
		jPlayer["name"] = string.IsNullOrEmpty(playerName.text) ? string.Empty : (JSONNode)playerName.text;
		jPlayer["title"] = titleManager.GetTitleValue(ddPlayerTitle.value).ToString();
		if (SteamManager.Initialized)
		{
			jPlayer["steam_id"] = SteamUser.GetSteamID().ToString();
			jPlayer["steam_name"] = SteamFriends.GetPersonaName();
		}

		// Local path: when not immersive, or when sending is unchecked, the record goes only to
		// the local memorial as a living retired adventurer.
		if (!GameManager.Immersive || !DoSend.isOn)
		{
			memorial.AddRetiredAdventurer(jPlayer);
		}
		else
		{
			Dictionary<string, string> postHeader = new Dictionary<string, string>();
			postHeader.Add("Content-Type", "text/json");
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			// This first request returns a token that both the player upload and the PlayerStore
			// upload below append as a parameter.
			WWW post = new WWW(GameManager.JOLURL + "game_ajax.php?a=TK");
			while (!post.isDone)
			{ }
			string token = post.text;

			jPlayer["game_version"] = BuildManager.StrBuildVersion;
			// Each request is awaited before the next starts, so the order is token, player
			// record, biography, then profile store.
			post = new WWW(GameManager.JOLURL + "game_ajax.php?a=PlayerToLeaderboard&p[]=" + token, encoding.GetBytes(jPlayer.ToJSON(0)), postHeader);
			while (!post.isDone)
			{ }
			// A failed upload keeps the character in the local memorial instead.
			if (!string.IsNullOrEmpty(post.error))
			{
				memorial.AddRetiredAdventurer(jPlayer);
			}

			// Send bio
			if (!string.IsNullOrEmpty(playerBiography.text))
			{
				WWWForm form = new WWWForm();
				// The biography is linked to the record through its guid, which comes from
				// SerializeForLeaderboard.
				form.AddField("uuid", jPlayer["guid"].Value);
				form.AddField("msg", playerBiography.text);
				post = new WWW(GameManager.JOLURL + "game_ajax.php?a=AddBiography", form);
				while (!post.isDone)
				{ }
			}
			// Get player data
			JSONNode jRetiredPlayer = ProfileManager.Data["char"];
			// PlayerStore sends the profile's "char" node after copying days, slot, profile_guid
			// and timestamp from the uploaded record, so both uploads carry matching values; it
			// reuses the same token.
			jRetiredPlayer["days"] = jPlayer["days"];
			jRetiredPlayer["slot"] = jPlayer["slot"];
			jRetiredPlayer["profile_guid"] = jPlayer["profile_guid"];
			jRetiredPlayer["timestamp"] = jPlayer["timestamp"];
			post = new WWW(GameManager.JOLURL + "game_ajax.php?a=PlayerStore&p[]=" + token, encoding.GetBytes(jRetiredPlayer.ToJSON(0)), postHeader);
			while (!post.isDone)
			{ }
		}
		
		// Form reset for the next character: counter back to 1500, title options cleared, send
		// buttons off until a listener validates again.
		Txt_BioMaxLength.text = BIO_MAX_LENGTH.ToString();
		Txt_BioDescr.text = string.Empty;
		playerName.text = string.Empty;
		playerBiography.text = string.Empty;
		ddPlayerTitle.options.Clear();
		ddPlayerTitle.itemText.text = string.Empty;
		DeinteractButtons();
	}

	#region Leaderboard
	/// <summary>
	/// Replaces the list with one entry whose click shows the unavailable message in the
	/// name-and-title text. The template child is skipped so it can still be cloned.
	/// </summary>
	private void DisplayConnectionError()
	{
		foreach (Transform child in BtnTemplate.transform.parent)
		{
			if (child == BtnTemplate.transform) { continue; }
			Destroy(child.gameObject);
		}
		GameObject newListItem = Instantiate(BtnTemplate);
		newListItem.SetActive(true);
		newListItem.transform.SetParent(BtnTemplate.transform.parent, false);
		newListItem.transform.Find("Text1").GetComponent<Text>().text = Locale._("Error (click here)"); //Player name
		newListItem.transform.Find("Text2").GetComponent<Text>().text = string.Empty; //SCore
		newListItem.GetComponent<Button>().onClick.AddListener(delegate
		{
			CharacterNameAndTitle.text = Locale._("The leaderboard is unavailable. Check your internet connection or retry later.");
		});
	}

    public void FetchLeaderboard(string filter)
    {
        // Close hides any open preview before the list is rebuilt.
        Close();

        //Start checking connection - Internet connection
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
			DisplayConnectionError();
			return;
        }
		else
		{
			// The server must answer exactly "1"; any other body shows the error entry instead of
			// the list.
			WWW online = new WWW(GameManager.JOLURL + "game_ajax.php?a=IsLeaderboardOnline");
			while (!online.isDone)
			{ }
			if (online.text != "1")
			{
				DisplayConnectionError();
				return;
			}
		}
		// End checking connection

		WWW count = new WWW(GameManager.JOLURL + "game_ajax.php?a=GetLdbAdventurerCount");
		while (!count.isDone)
		{ }
		PlayerCountText.text = Locale._("Top 30 out of") + " " + count.text;

		WWW post = new WWW(GameManager.JOLURL + "game_ajax.php?a=GetLeaderboard&p[]=" + filter);
        while(!post.isDone)
        { }
        // Rows become list entries in the order the server sends them.
        JSONNode jPlayerList = JSON.Parse(post.text);
        JSONArray jArrPlayers = jPlayerList.AsArray;

        foreach (Transform child in BtnTemplate.transform.parent)
        {
			if (child == BtnTemplate.transform) { continue; }
			Destroy(child.gameObject);
        }

		// The query suffix is stripped to find the score key in each row, e.g. "fame-" gives
		// "fame" and "renown%2B" gives "renown".
		string nodeStat = filter.Replace("%2B", string.Empty).Replace("-", string.Empty);
		foreach (JSONNode jPlayer in jArrPlayers)
        {
            GameObject newListItem = Instantiate(BtnTemplate);
            newListItem.SetActive(true);
            newListItem.transform.SetParent(BtnTemplate.transform.parent, false);
			newListItem.transform.Find("Text1").GetComponent<Text>().text = (string)jPlayer["name"]; //Player name
			newListItem.transform.Find("Text2").GetComponent<Text>().text = (string)jPlayer[nodeStat]; //SCore
			// A row without a rank shows "-1".
			newListItem.transform.Find("Text3").GetComponent<Text>().text = jPlayer["rank"] == null ? "-1" : jPlayer["rank"].Value; //Rank text
			// Need to escape local variable since we are in a loop.
			JSONNode tmp = JSON.Parse(jPlayer.ToJSON(0));
			newListItem.GetComponent<Button>().onClick.AddListener(delegate
			{
				DisplayInfo(tmp);
			});
        }
    }

    /// <summary>
    /// Same list as FetchLeaderboard for the profile's own entries, matched by Steam ID as well
    /// when Steam is running. A failed request leaves only the error entry, and a count is not shown.
    /// </summary>
    public void FetchLeaderboardByUser(string filter)
    {
        Close();
		
		// With Steam running the query also passes the Steam ID; both variants pass the profile
		// guid and the filter.
		string query = SteamManager.Initialized ? MIDALIN.GameManager.JOLURL + "game_ajax.php?a=GetLeaderboardByProfileWSteam&p[]=" + (string)MIDALIN.Backend.ProfileManager.DataRoot["guid"] + "&p[]=" + SteamUser.GetSteamID().ToString() + "&p[]=" + filter :
			MIDALIN.GameManager.JOLURL + "game_ajax.php?a=GetLeaderboardByProfile&p[]=" + (string)MIDALIN.Backend.ProfileManager.DataRoot["guid"] + "&p[]=" + filter;
        WWW post = new WWW(query); //GetLeaderBoardByProfile
        while (!post.isDone)
        { }
        JSONNode jPlayerList = JSON.Parse(post.text);
        if (jPlayerList == null)
        {
			DisplayConnectionError();
			return;
        }
        JSONArray jArrPlayers = jPlayerList.AsArray;

        foreach (Transform child in BtnTemplate.transform.parent)
        {
			if (child == BtnTemplate.transform) { continue; }
			Destroy(child.gameObject);
        }

		string nodeStat = filter.Replace("%2B", string.Empty).Replace("-", string.Empty);
		foreach (JSONNode jPlayer in jArrPlayers)
        {
			GameObject newListItem = Instantiate(BtnTemplate);
            newListItem.SetActive(true);
            newListItem.transform.SetParent(BtnTemplate.transform.parent, false);
			newListItem.transform.Find("Text1").GetComponent<Text>().text = (string)jPlayer["name"]; //Player name
			newListItem.transform.Find("Text2").GetComponent<Text>().text = (string)jPlayer[nodeStat]; //SCore
			newListItem.transform.Find("Text3").GetComponent<Text>().text = jPlayer["rank"] == null ? "-1" : jPlayer["rank"].Value; //Rank text
			// Need to escape local variable since we are in a loop.
			JSONNode tmp = JSON.Parse(jPlayer.ToJSON(0));
			newListItem.GetComponent<Button>().onClick.AddListener(delegate
			{
				DisplayInfo(tmp);
			});
        }
    }
	#endregion
    #region Memorial
    /// <summary>
    /// Lists the profile's local "defunct" records with renown as the score and no rank;
    /// ResetFilters puts the filter buttons back to renown without fetching.
    /// </summary>
    public void FetchMemorial()
    {
        Close();
		ResetFilters();

		JSONArray jArrPlayers = ProfileManager.Data["defunct"].AsArray;

        foreach (Transform child in BtnTemplate.transform.parent)
        {
			if (child == BtnTemplate.transform) { continue; }
			Destroy(child.gameObject);
        }

        //Create buttons
        foreach (JSONNode jPlayer in jArrPlayers)
        {
            GameObject newListItem = Instantiate(BtnTemplate);
            newListItem.SetActive(true);
            newListItem.transform.SetParent(BtnTemplate.transform.parent, false);
			newListItem.transform.Find("Text1").GetComponent<Text>().text = (string)jPlayer["name"]; //Player name
			newListItem.transform.Find("Text2").GetComponent<Text>().text = (string)jPlayer["renown"]; //SCore
			// Records not marked alive, including those without the flag, get the defunct image
			// and have their title set to null, so DisplayInfo appends "[RIP]" instead of a title.
			// Records from AddRetiredAdventurer are alive and keep theirs.
			if (jPlayer["alive"] == null || !jPlayer["alive"].AsBool)
			{
				jPlayer["title"] = null;
				newListItem.transform.Find("ImgDefunct").gameObject.SetActive(true);
			}
			JSONNode tmp = JSON.Parse(jPlayer.ToJSON(0));
			newListItem.GetComponent<Button>().onClick.AddListener(delegate
			{
				DisplayInfo(tmp);
			});
        }
    }
    #endregion

    #region Player data display
    /// <summary>
    /// Loads a record into the preview: the character is deserialized into charCtrl, camera
    /// interaction is pointed at the leaderboard camera, and the bars, texts, emblems, Steam button
    /// and biography button are filled from the record's fields.
    /// </summary>
    private void DisplayInfo(JSONNode jPlayer)
    {
		cameraInteractionScript.targetCamera = playerPreview.transform.Find("leaderboard_camera").GetComponent<Camera>();
		cameraInteractionScript.Reset();
		charCtrl.Deserialize(jPlayer);
        reputations.SetActive(true);
        // Renown uses Player.BarLength for its bar height; the level is integer division plus one,
        // so any renown below RenownDivisor shows level 1.
        renBar.GetComponent<RectTransform>().localScale = new Vector3(1f, Player.BarLength(jPlayer["renown"].AsInt, Player.RenownDivisor, Player.RenownBarLimit), 1f);
        renLevel.text = (jPlayer["renown"].AsInt / Player.RenownDivisor + 1).ToString();
        // Fame, morality and honor set the bar's Y scale to the raw value, and BalanceColorBar
        // then colours it.
        famBar.GetComponent<RectTransform>().localScale = new Vector3(1f, jPlayer["fame"].AsInt, 1f);
		famBar.GetComponent<BalanceColorBar>().BalanceColor();
		renTooltip.text = Locale._("Renown") + ": " + (string)jPlayer["renown"] + Environment.NewLine + Locale._("Fame") + ": " + (string)jPlayer["fame"];
		
		morBar.GetComponent<RectTransform>().localScale = new Vector3(0.6f, jPlayer["morality"].AsInt, 1f);
		morBar.GetComponent<BalanceColorBar>().BalanceColor();
		morTooltip.text = Locale._("Morality") + ": " + (string)jPlayer["morality"];
		
		honBar.GetComponent<RectTransform>().localScale = new Vector3(0.6f, jPlayer["honor"].AsInt, 1f);
		honBar.GetComponent<BalanceColorBar>().BalanceColor();
		honTooltip.text = Locale._("Honor") + ": " + (string)jPlayer["honor"];
		
		gold.text = (string)jPlayer["gold"];
		days.text = (string)jPlayer["days"];
		CharacterNameAndTitle.text = (string)jPlayer["name"];
		if (jPlayer["title"] != null)
		{
			// Gender 0 is passed to GetTitle as true.
			CharacterNameAndTitle.text += ", " + titleManager.GetTitle(jPlayer["title"].AsInt, jPlayer["gender"].AsInt == 0);
		}
		else
		{
			CharacterNameAndTitle.text += " [" + Locale._("RIP") + "]";
		}
        playerPreview.SetActive(true);
        // Disable preview camera to permit click event for these buttons
        playerPreview.GetComponent<Camera>().enabled = false;
		playerPreview.transform.Find("leaderboard_camera").gameObject.SetActive(true);
		// background and slot index the emblem arrays directly.
		playerBg.sprite = bgEmblems[jPlayer["background"].AsInt];
		slotImage.sprite = slotEmblems[jPlayer["slot"].AsInt];
		// Shown only when Steam is running and the record has a steam_id. Old listeners are
		// removed so a click opens only the current record's profile; the name comes from the
		// record or, without one, from Steam.
		if (SteamManager.Initialized && jPlayer["steam_id"] != null)
		{
			SteamUserBtn.onClick.RemoveAllListeners();
			SteamUserBtn.gameObject.SetActive(true);
            CSteamID steamId = new CSteamID(ulong.Parse(jPlayer["steam_id"].Value));
			SteamUserBtn.onClick.AddListener(delegate ()
			{
                SteamFriends.ActivateGameOverlayToUser("steamid", steamId);
            });
            SteamUserTxt.text = jPlayer["steam_name"] != null ? jPlayer["steam_name"].Value : SteamFriends.GetFriendPersonaName(steamId);
		}
		else
		{
			SteamUserBtn.gameObject.SetActive(false);
		}
		// When the helm toggle is off, the freshly loaded character has its helm taken off,
		// matching the toggle's own listener.
		if (!helm.isOn)
		{
			charCtrl.TakeOffHelm();
		}
		// The biography is fetched only when the button is clicked, using the record's guid; the
		// panel opens with its scrollbar at value 1 and the leaderboard camera hidden.
		if (jPlayer["has_biography"].Value == "1")
		{
			Btn_OpenBiography.gameObject.SetActive(true);
			Btn_OpenBiography.onClick.RemoveAllListeners();
			Btn_OpenBiography.onClick.AddListener(delegate
			{
				WWW post = new WWW(GameManager.JOLURL + "game_ajax.php?a=FetchBiography&p[]=" + jPlayer["guid"].Value);
				while (!post.isDone)
				{ }
				Txt_BioDescr.text = post.text;
				Txt_BioName.text = jPlayer["name"].Value;
				Txt_BioTitle.text = string.Empty;
				if (jPlayer["title"] != null)
				{
					Txt_BioTitle.text = titleManager.GetTitle(jPlayer["title"].AsInt, jPlayer["gender"].AsInt == 0);
				}
				Scrl_Biography.value = 1;
				Pnl_Biography.SetActive(true);
				playerPreview.transform.Find("leaderboard_camera").gameObject.SetActive(false);
			});
		}
		else
		{
			Btn_OpenBiography.gameObject.SetActive(false);
		}
    }

    /// <summary>
    /// Undoes DisplayInfo: clears the name, hides bars and preview, and points camera interaction
    /// back at the preview's own camera, which is enabled again.
    /// </summary>
    public void Close()
    {
        CharacterNameAndTitle.text = string.Empty;
		reputations.SetActive(false);
		cameraInteractionScript.Reset();
		playerPreview.GetComponent<Camera>().enabled = true;
		playerPreview.transform.Find("leaderboard_camera").gameObject.SetActive(false);
        playerPreview.SetActive(false);
		cameraInteractionScript.targetCamera = playerPreview.GetComponent<Camera>();
    }
    #endregion
    
    #region Preview camera controller

    // Will fail if player has not even finished the prelude. But who cares?
    public void StorePlayer()
    {
        // The player's own serialization merged with charCtrl's is kept, so the look can be put
        // back after DisplayInfo has deserialized other records into charCtrl.
        JSONNode jPlayer = GameManager.StaticPlayerInstance.Serialize();
		jPlayer.Merge(charCtrl.Serialize());
        storedCharacter = jPlayer;
    }

    public void RestorePlayer()
    {
        // Restores once: the snapshot is cleared, so a later call without StorePlayer does
        // nothing.
        if (storedCharacter == null) return;
		charCtrl.Deserialize(storedCharacter);
        storedCharacter = null;
    }
    #endregion

    /// <summary>
    /// Sets the send toggle and its visibility together; hiding it also unchecks it, which sends
    /// SendPlayer down the local path.
    /// </summary>
    public void SetSendInfoPanelActive(bool active)
    {
        DoSend.isOn = active;
		DoSend.gameObject.SetActive(active);
    }

    /// <summary>
    /// Found in Start on the same GameObject.
    /// </summary>
    private Memorial memorial;
	
	/// <summary>
	/// The server must answer "1" to CanSendToLeaderboard; otherwise both share toggles are
	/// unchecked and locked and the error label shows, so SendPlayer stores locally. Success
	/// unlocks them without checking them.
	/// </summary>
	public void AssureLeaderboardConnection()
	{
		WWW online = new WWW(GameManager.JOLURL + "game_ajax.php?a=CanSendToLeaderboard");
		while (!online.isDone)
		{ }
		if (online.text != "1")
		{
			ShareFB.interactable = DoSend.interactable = ShareFB.isOn = DoSend.isOn = false;
			LblConnectionError.SetActive(true);
		}
		else
		{
			ShareFB.interactable = DoSend.interactable = true;
			LblConnectionError.SetActive(false);
		}
	}
}
