/*
 * Runs quest play in a Unity scene and keeps game progress. Initialize creates the shared static
 * player and fills Ref.RefList with numbered getter and setter entries over player stats, quest
 * state and stored results. It also wires the four option buttons to coroutines that move the
 * current situation forward. Display redraws the quest panel after every step; when a situation
 * ends the quest in success, failure or death, Display also settles that outcome. SaveProgress and
 * LoadProgress move character, quest, buff, bulletin, diary and stats data to and from
 * ProfileManager. Awake must run before StartQuest, because the option slots, buttons and quest
 * manager are captured in Initialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Fungus;
using MIDALIN.Entity;
using MIDALIN.GUI;
using MIDALIN.Backend;

namespace MIDALIN
									{
	/// <summary>
	/// Game manager. This object serves as a communication hub between the diffent game components.
	/// It should only be used for miscellaneous functions that doesn't belong anywhere else. Have Fun :-)
	/// </summary>
	[RequireComponent(typeof(QuestManager))] public class GameManager : MonoBehaviour
										{
		/// The leaderboard server: the GAME_SERVER_URL setting, else the game's own address.
		public static readonly string JOLURL = System.Environment.GetEnvironmentVariable ("GAME_SERVER_URL") ?? "http://www.game-server.example/jqs/";

		/// <summary>
		/// Disabled while a special attack plays and for 0.4 s after each option click, so that
		/// further UI clicks are ignored until it is enabled again.
		/// </summary>
		public GraphicRaycaster graphicRaycaster;

		/// Used to display player's current information in ProfileRing
		public Text[] TxtProfileInfos;
		/// <summary>
		/// Each of these events is raised through a protected On... method that checks for
		/// subscribers first; the quest events pass the current quest as sender.
		/// </summary>
		public event System.EventHandler QuestSuccess;
		public event System.EventHandler QuestFail;
		public event System.EventHandler PlayerDying;
		public event System.EventHandler PlayerFighting;
		/// <summary>
		/// Raised by the Ref entries 27, 28 and 36 with the amount and kind of damage; this class
		/// does not subtract the damage itself.
		/// </summary>
		public event PlayerReceiveDamageHandler PlayerReceivingDamage;
		public event System.EventHandler DamageModifierChange;
		/// <summary>
		/// Starts with an empty delegate, so WaitForSpecialToEnd can invoke it without a null
		/// check; Initialize adds the handler that gives input back to the interactions.
		/// </summary>
		public event System.Action SpecialEnd = delegate { };
		/// Triggers when the game detects that player used his one-time only attack
		public event System.Action SpecialActive;
		/// Triggers when a quest is starting (not restarting)
		public event System.Action QuestStart;
		/// <summary>
		/// Also starts with an empty delegate; the ElapseDays setter invokes it with the new day
		/// total, not with the number of days added.
		/// </summary>
		public event System.Action<int> DayElapsing = delegate { };
		/// Triggers when new game progress is about to be saved.
		public event System.Action ProgresSaving;
		/// <summary>
		/// Raised only at the end of LoadProgress, and only when the profile holds a "char" record.
		/// </summary>
		public event System.Action OnLoadProgress;

		/// <summary>
		/// Initialize copies this into StaticInfoPopup, so static callers and this instance use the
		/// same popup.
		/// </summary>
		public InfoPopup _infoPopup;
		public static InfoPopup StaticInfoPopup;

		public GameObject DebugLabels;
		public Text interactionDescription;
		public Text DebugSituationId;
		public Text[] DebugInteractionIds;
		public Text DebugExplainTxt;
		/// <summary>
		/// Starting local positions of the four debug id labels, taken in Initialize; Display moves
		/// each label to the same slot as its button.
		/// </summary>
		Vector3[] DebugInteractionIdsPos;
		public Toggle immersive;
		public GameObject TxtImmersiveYes;
		public GameObject TxtImmersiveNo;
		public Button opt0;
		public Button opt1;
		public Button opt2;
		public Button opt3;
		/// <summary>
		/// Starting local positions of opt0 to opt3, at indices 0 to 3. Display treats them as four
		/// slots and assigns available buttons to the first ones.
		/// </summary>
		Vector3[] optTs;

		/// Intended to enable or disable all GUI objects in the game
		public GameObject canvas;

		/// Indicates quest was successfully completed
		public GameObject SuccPopupSprite;
		/// Indicates quest was failed
		public GameObject FailPopupSprite;

		/// Combat rating GUI template
		public GameObject CRTemplate;
		public Sprite[] EffectivenessSprites;
		public GameObject WeaknessIcon;
		public GameObject DmgRedIcon;
		public GameObject SavingIcon;
		public Image BoundaryDamage;
		public Camera CameraMap;

		public GameObject ModifiersPanel;
		public GameObject BuffTemplate;
		public GameObject DebuffTemplate;

		public CharacterController charCtrl;
		public ShopController shopCtrl;
		/// Used by combat system to update enemy boundaries.
		/// Disengage in every situation which is **not** a combat
		public IntersWithKeyboard intersKeyboard;

		[Header("Skill Commoner")]
		public GameObject BtnComSkill;
		public GameObject ComSkillNotification;
		/// <summary>
		/// True while the notification is shown. SetCommonerSkillButton changes the notification
		/// only when eligibility differs from this flag.
		/// </summary>
		bool comSkillNotified = false;
		public GameObject ModalComSkill;
		public Button BtnComSkillDone;
		public ToggleGroup TogNewBackground;
		public Text CommBgDescr;

		public Sprite[] SpecialSprites;
		public Sprite[] FactionSprites;

		/// <summary>
		/// The special button def.: special attack, theorically usable only once per quest
		/// </summary>
		public Button SpecialButton;
		/// <summary>
		/// Fetched in Awake before Initialize runs. Display enables it when a fight begins and the
		/// special is still unused, and disables it when the fight ends.
		/// </summary>
		private UIFX_Bump SpecialButtonUIFX;
		
		/// <summary>
		/// The special button background img def.: special button background img
		/// </summary>
		public Button SpecialBGButton;
		
		/// <summary>
		/// The special description def.: special description text box
		/// </summary>
		public Text SpecialDescription;
		
		/// <summary>
		/// The special animator def.: special animation controller
		/// </summary>
		public Animator specialAnimator;

		/// <summary>
		/// The doing special.
		/// </summary>
		public static bool DoingSpecial = false;
		
		/// <summary>
		/// Passed to the situation for each chosen option, so it runs when that interaction is
		/// left.
		/// </summary>
		public Interaction.LeaveInteraction OnInteractionLeave;

		/// <summary>
		/// The showspecial = def.: bool to know if player used it's special, only one use per quest
		/// </summary>
		private bool showSpecial = true;

		public Sprite specialInteractionNormal;
		public Sprite specialInteractionSelected;

		/// <summary>
		/// Taken from opt0 in Initialize. DisplayButton restores them on every button before it
		/// decides whether the special sprites apply.
		/// </summary>
		Sprite interactionNormal;
		Sprite interactionSelected;

		/// <summary>
		/// Assign through CurrentSit, not this field directly, so that EnterSituation runs for the
		/// new situation.
		/// </summary>
		Situation _currentSit;

		/// If >0, NextFightDamage will be added if next situation is a fight
		int NextFightDamage;

		/// <summary>
		/// These components are looked up on this GameObject in Initialize. RequireComponent
		/// guarantees only the QuestManager; the others are used as they are found.
		/// </summary>
		QuestManager questManager;

		Quest currentQuest;

		Bulletin bulletin;

		AchievementManager achievementMgr;

		TitleManager titleManager;

		Leaderboard leaderboard;

		/// Diary keeps track of every player and quests actions
		Diary diary;

		OptionsManager optionsManager;

		Proxy.StatsManager statsManager;

		/// Initializes current game Player
		static Entity.Player player;
		/// The player.
		public static Entity.Player StaticPlayerInstance {
			get {
				return GameManager.player;
			}
		}

		/// <summary>
		/// Resets the one static player that every GameManager instance and every Ref lambda reads.
		/// </summary>
		public void RenewPlayer () {
			GameManager.player.Reset ();
		}

		/// <summary>
		/// Static, so it is shared by all instances. The immersive toggle listener sets it and
		/// LoadProgress restores it through the toggle. It defaults to true.
		/// </summary>
		static bool isImmersive = true;
		public static bool Immersive {
			get {
				return GameManager.isImmersive;
			}
		}
		
		/// <summary>
		/// Set to true at the end of StartQuest and StartSelectedQuest, and cleared by EndQuest,
		/// ResetGame and Awake.
		/// </summary>
		public static bool Questing {
			get;
			private set;
		}

		public static bool Traveling {
			get;
			private set;
		}

		/// <summary>
		/// Set in Initialize from the TutorialManager on this GameObject; Display, ResetGame,
		/// SaveProgress and LoadProgress all use it.
		/// </summary>
		public static TutorialManager TutorialMgr;

		public Transform enemyHPBar;
		public GameObject BoundaryDamageContainer;
		public GameObject tempAlertGO;
		public Text RetirementQuestCompleted;
		public Text RetiriementDaysElapsed;
		public Scrollbar Scroll_StatsInfo;
		public Text StatsInfo;
		public GameObject RetirementShareFB;
		public Toggle RetirementToLeaderboard;
		public GameObject MdlRetirementError;

		/// <summary>
		/// Cached value for the "Random" Ref entry (key 25). It is drawn lazily as
		/// Mathf.Round(Random.value * 100), a whole number from 0 to 100. It is cleared at quest
		/// start and after every chosen interaction, so all checks within one step see the same
		/// roll.
		/// </summary>
		int? RNG;
		/// <summary>
		/// True while Display last showed a live fight. Fight start-up work runs only on a change
		/// from false, and fight tear-down only on a change from true.
		/// </summary>
		bool fighting;
		public Animator CombatUI;
		public Flowchart TmpUtils;
		/// <summary>
		/// Holds the same buttons as opt0 to opt3, in order, so that Display can lay them out in a
		/// loop.
		/// </summary>
		Button[] btns = new Button[4];
		/// <summary>
		/// Filled by the "Write in bulletin" Ref entry (key 22) during a quest. Display writes the
		/// articles out on success or failure, stamped with the new day, and drops them on death.
		/// </summary>
		List<Bulletin.Article> articles = new List<Bulletin.Article> ();

		protected void OnQuestSuccess () {
			if (this.QuestSuccess != null) {
				this.QuestSuccess (this.currentQuest, System.EventArgs.Empty);
			}
		}

		protected void OnQuestFail () {
			if (this.QuestFail != null) {
				this.QuestFail (this.currentQuest, System.EventArgs.Empty);
			}
		}

		protected void OnPlayerDying () {
			if (this.PlayerDying != null) {
				this.PlayerDying (this.currentQuest, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Unlike the other raisers, this one passes the fight itself as sender.
		/// </summary>
		protected void OnPlayerFighting (Fight fight) {
			if (this.PlayerFighting != null) {
				this.PlayerFighting (fight, System.EventArgs.Empty);
			}
		}

		protected void OnPlayerReceivingDamage (int damage, Entity.AEntity.DamageType type) {
			if (this.PlayerReceivingDamage != null) {
				this.PlayerReceivingDamage (damage, type);
			}
		}

		protected void OnDamageModifierChange (int value) {
			if (this.DamageModifierChange != null) {
				this.DamageModifierChange (value, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Shows the skill button whenever the player is eligible. The notification is changed only
		/// when eligibility differs from comSkillNotified. For example, once the notification is
		/// shown, later calls while the player stays eligible leave it untouched even if something
		/// else has hidden it.
		/// </summary>
		public void SetCommonerSkillButton () {
			bool shouldShowBtn = player.IsCommonerSkillEligible;
			BtnComSkill.SetActive (shouldShowBtn);
			// This condition is the same as comSkillNotified != shouldShowBtn.
			if (!comSkillNotified && shouldShowBtn || comSkillNotified && !shouldShowBtn) {
				ComSkillNotification.SetActive (shouldShowBtn);
				comSkillNotified = shouldShowBtn;
			}
		}
		/// <summary>
		/// A value of -1 clears the text. Other values count from 1 into CommonerSkillInfo, so bg 1
		/// reads index 0 and bg 3 reads index 2.
		/// </summary>
		public void SetCommSkillSelectedBgDescription (int bg) {
			if (bg == -1) {
				this.CommBgDescr.text = string.Empty;
			}
			else {
				// Index bg - 1 must lie inside CommonerSkillInfo; bg 0 or an index past its end
				// throws.
				this.CommBgDescr.text = Locale.@_ (Locale.CommonerSkillInfo [bg - 1]);
			}
		}

		/// <summary>
		/// Play buffs/debuffs sounds
		/// </summary>
		/// <param name="iA">Integer action.</param>
		/// <param name="eA">Enumerated action.</param>
		public void PlayModifierSound (IntAction iA, EnumAction eA) {
			// Exactly one argument is expected to be set. When iA is null, eA is used, so passing
			// two nulls throws. An action whose text contains "+" plays the buff sound; any other
			// action plays the debuff sound.
			if (iA != null) {
				if (iA.ToString ().Contains ("+")) {
					AudioClipManager.Play (SoundSource.SFX, "buff", false);
				}
				else {
					AudioClipManager.Play (SoundSource.SFX, "debuff", false);
				}
			}
			else {
				if (eA.ToString ().Contains ("+")) {
					AudioClipManager.Play (SoundSource.SFX, "buff", false);
				}
				else {
					AudioClipManager.Play (SoundSource.SFX, "debuff", false);
				}
			}
		}

		/// <summary>
		/// Update buffs/debuffs list.
		/// </summary>
		public void UpdateModifierList () {
			// Removes every child except the two templates, which stay as the sources for copies.
			// Destroy takes effect at the end of the frame.
			foreach (Transform child in ModifiersPanel.transform) {
				if (child == BuffTemplate.transform || child == DebuffTemplate.transform) {
					continue;
				}
				UnityEngine.GameObject.Destroy (child.gameObject);
			}
			// Adds one copy per staged IntAction. The buff or debuff template is chosen by whether
			// the action's text contains "+", and the tooltip shows that same text.
			foreach (StagedAction<IntAction> el in StagedAction<IntAction>.Stage) {
				GameObject buff;
				if (el.ToString ().Contains ("+")) {
					buff = GameObject.Instantiate (BuffTemplate);
				}
				else {
					buff = GameObject.Instantiate (DebuffTemplate);
				}
				buff.SetActive (true);
				buff.transform.SetParent (ModifiersPanel.transform, false);
				buff.transform.Find ("Tooltip").Find ("Text").GetComponent<Text> ().text = el.ToString ();
			}
			// Same as the loop above, for staged EnumActions.
			foreach (StagedAction<EnumAction> el in StagedAction<EnumAction>.Stage) {
				GameObject buff;
				if (el.ToString ().Contains ("+")) {
					buff = GameObject.Instantiate (BuffTemplate);
				}
				else {
					buff = GameObject.Instantiate (DebuffTemplate);
				}
				buff.SetActive (true);
				buff.transform.SetParent (ModifiersPanel.transform, false);
				buff.transform.Find ("Tooltip").Find ("Text").GetComponent<Text> ().text = el.ToString ();
			}
		}

		/// <summary>
		/// Triggers special attack
		/// </summary>
		protected void OnSpecialActive () {
			// Runs on a SpecialButton click. Clearing showSpecial keeps the button disabled at
			// later fight starts, until a quest ends or SetSpecialButton sets the flag again.
			this.showSpecial = false;
			this.SpecialButton.interactable = false;
			AudioClipManager.Play (SoundSource.SFX, "special_attack", false);
		}

		/// <summary>
		/// Plays the attack, then sets bonus damage for the current fight. UnityEngine.Random.Range
		/// with integer bounds leaves out the upper bound, so r is 1 to 99. A roll of 1 to 5 gives
		/// no bonus. A roll of 6 to 95 gives an integer from 1 below player.Damage. A roll of 96 to
		/// 99 gives 100. For example, r = 40 with Damage 10 gives a bonus of 1 to 9.
		/// </summary>
		public void DoSpecialDamage () {
			this.SpecialDescription.transform.parent.gameObject.SetActive (false);
			charCtrl.SetAnimatorTrigger ("attack");
			this.TmpUtils.ExecuteBlock ("TestShake");
			int r = UnityEngine.Random.Range (1, 100);
			InfoPopup.PopupType popType = InfoPopup.PopupType.SPE_ME;
			if (r <= 5) {
				popType = InfoPopup.PopupType.SPE_LO;
				this.NextFightDamage = 0;
			}
			else if (r > 5 && r <= 95) {
				popType = InfoPopup.PopupType.SPE_ME;
				this.NextFightDamage = UnityEngine.Random.Range (1, player.Damage);
			}
			else {
				popType = InfoPopup.PopupType.SPE_HI;
				this.NextFightDamage = 100;
			}
			StaticInfoPopup.ShowPanel (popType);
			// Assigning the situation to itself runs EnterSituation again. If the current
			// situation is a Fight, the bonus is applied to the enemy at once and NextFightDamage
			// goes back to 0.
			this.CurrentSit = this.CurrentSit;
			Display ();
			if (this.SpecialActive != null) {
				this.SpecialActive ();
			}
			// Input stays with the special until this coroutine sees the animation leave its
			// special state.
			StartCoroutine (WaitForSpecialToEnd ());
		}

		/// <summary>
		/// Toggles the graphic raycaster
		/// </summary>
		public void ToggleGraphicRaycaster (bool enabled) {
			// When enabled, the cursor is shown and free. When disabled, the cursor is hidden and
			// locked.
			this.graphicRaycaster.enabled = enabled;
			if (enabled) {
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
			else {
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
			}
		}

		/// <summary>
		/// DoingSpecial stays true until WaitForSpecialToEnd finishes and raises SpecialEnd.
		/// </summary>
		public void StartSpecial () {
			// ativa o botão do background que espera o clique
			this.SpecialBGButton.interactable = true;
			this.graphicRaycaster.enabled = false;
			GameManager.DoingSpecial = true;
		}

		/// <summary>
		/// Reads the state of animator layer 0 before any wait. The loop goes on, polling every
		/// 0.25 s, only while that state is named "SpecialAnim" and not "Base". If the animator is
		/// not in "SpecialAnim" on the first read, the loop ends at once and SpecialEnd is raised
		/// in the same frame.
		/// </summary>
		System.Collections.IEnumerator WaitForSpecialToEnd () {
			AnimatorStateInfo state = this.specialAnimator.GetCurrentAnimatorStateInfo (0);
			// aqui sera true no primeiro frame pois a animação esta no estado base, depois do primeiro ciclo vai ficar false ate acabar o ciclo da animação
			while (!state.IsName ("Base") && state.IsName ("SpecialAnim")) {
				state = this.specialAnimator.GetCurrentAnimatorStateInfo (0);
				yield return new WaitForSeconds(0.25f);
			}
			// aqui o focus retorna pras interações
			GameManager.DoingSpecial = false;
			// The handler added in Initialize disables SpecialBGButton and enables the raycaster
			// again.
			SpecialEnd ();
		}

		/// <summary>
		/// The setter runs EnterSituation before it stores the value, so pending fight damage
		/// reaches the enemy before anything reads the new situation.
		/// </summary>
		private Situation CurrentSit {
			get { return this._currentSit; }
			set {
				EnterSituation (value);
				this._currentSit = value;
			}
		}

		/// Performs specific upon entering a new situation
		private void EnterSituation (Situation sit) {
			// Pending NextFightDamage is applied to the enemy once, as FIGHT damage, then set to
			// zero. The interactions and description are then refreshed to match the enemy's new
			// state. For example, two "Next Fight Damage" calls with 3 and 4 deal 7 on entry to
			// the next Fight.
			if (sit is Fight) {
				if (this.NextFightDamage > 0) {
					(sit as Fight).EnemyFought.ReceiveDamage (this.NextFightDamage, Entity.AEntity.DamageType.FIGHT);
					this.NextFightDamage = 0;
				}
				(sit as Fight).UpdateInteractions ();
				(sit as Fight).UpdateDescription ();
			}
		}

		/// <summary>
		/// Static day counter that starts at 1. ResetDayCounter resets it and LoadProgress
		/// overwrites it; ElapseDays adds to it.
		/// </summary>
		static int _elapsedDay = 1;
		/// Gets the elapsed days
		public static int ElapsedDays {
			get { return GameManager._elapsedDay; }
		}

		/// <summary>
		/// The setter adds, it does not assign. At day 5, ElapseDays = 3 advances both buff stages
		/// by 3, makes the day 8 and raises DayElapsing(8). Assigning 0 changes no number but still
		/// runs the stage updates and the event.
		/// </summary>
		public int ElapseDays {
			get { return GameManager._elapsedDay; }
			private set {
				RegisterElapsedDay (value);
				_elapsedDay += value;
				this.DayElapsing (GameManager._elapsedDay);
			}
		}

		/// <summary>
		/// Lets both staged action lists count down by the number of days that passed.
		/// </summary>
		private void RegisterElapsedDay (int elapsed) {
			StagedAction<IntAction>.UpdateStage (elapsed);
			StagedAction<EnumAction>.UpdateStage (elapsed);
		}

		/// <summary>
		/// Unlike ElapseDays, this resets the counter without touching the buff stages or raising
		/// DayElapsing.
		/// </summary>
		public void ResetDayCounter () {
			GameManager._elapsedDay = 1;
		}

		/// <summary>
		/// Fills QuestScroll.tempAlert with language lists keyed by quest GUID, passes scene
		/// references to QuestScroll, clears the travel and quest flags, and then runs Initialize.
		/// </summary>
		public void Awake () {
			// This one list object is passed as the value for all thirteen GUIDs below, so
			// changing it changes the entry for every one of them.
			List<Language> langsMin = new List<Language> ();
			langsMin.Add (Language.ITA);
			langsMin.Add (Language.ENG);
			langsMin.Add (Language.DEU);
			langsMin.Add (Language.FRE);
			langsMin.Add (Language.SPA);
			langsMin.Add (Language.BRA);
			langsMin.Add (Language.POL);
			langsMin.Add (Language.RUS);
			// Codice è alto max. 2 righe
			QuestScroll.tempAlert.Add (new System.Guid("6ad5e72f-e272-4d02-a435-e5dcaa279128"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("e10db348-1fe7-465b-aa2c-05e728f02771"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("617f1b41-53dc-4b45-99eb-a8c6e51077d7"), langsMin);
			// Codice è alto max. 4 righe
			QuestScroll.tempAlert.Add (new System.Guid("679b1986-4b88-45bd-9e1f-41b817371f51"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("fc46b7d3-d74d-4694-8916-7db113ba17c1"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("efa96b87-99e1-4b28-9e72-f036b3db7f23"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("1e4c0382-6c05-456c-8a57-726e9f1afb08"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("d48787a8-c129-4a25-a9e2-98d7bf9d0433"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("1021eb99-2f5e-4eef-9e06-cb73961734fa"), langsMin);
			// Codice è alto max. 2 righe
			QuestScroll.tempAlert.Add (new System.Guid("22d511d7-5a3a-4578-b8ac-b9e3bb88a59e"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add(new System.Guid("afe894e4-3ec0-4106-a093-fd8cef577436"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add(new System.Guid("a7e16039-cbfa-4570-a372-ceda55f19cfd"), langsMin);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add(new System.Guid("0e24d65a-4be4-433d-8197-16d39641900a"), langsMin);

			// The first GUID gets this list itself; the second gets a separate copy. The same
			// holds for the next group.
			List<Language> langsNorus = new List<Language> ();
			langsNorus.Add (Language.ENG);
			langsNorus.Add (Language.ITA);
			langsNorus.Add (Language.SPA);
			langsNorus.Add (Language.BRA);
			langsNorus.Add (Language.POL);
			langsNorus.Add (Language.RUS);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("fa3d8a82-6fb2-411b-b096-e03adbec2f19"), langsNorus);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("f5f7e85b-a56c-43ad-8f11-e6a1fb3388e4"), new List<Language> (langsNorus));

			List<Language> langsNoGerrus = new List<Language> ();
			langsNoGerrus.Add (Language.ENG);
			langsNoGerrus.Add (Language.ITA);
			langsNoGerrus.Add (Language.SPA);
			langsNoGerrus.Add (Language.RUS);
			// Codice è alto max. 4 righe
			QuestScroll.tempAlert.Add (new System.Guid("58127d9b-c01f-4481-9a08-90da26a30ff9"), langsNoGerrus);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("02928e22-de06-4dda-acf0-452341c36410"), new List<Language> (langsNoGerrus));

			List<Language> langsNoPorgerrus = new List<Language> ();
			langsNoPorgerrus.Add (Language.ENG);
			langsNoPorgerrus.Add (Language.ITA);
			langsNoPorgerrus.Add (Language.RUS);
			// Codice è alto max. 3 righe
			QuestScroll.tempAlert.Add (new System.Guid("9e93325a-9c52-401b-9657-8f87fb2c43c7"), langsNoPorgerrus);

			// QuestScroll keeps these as static references, so they must be set before any quest
			// scroll is shown.
			QuestScroll.tempAlertNotice = tempAlertGO;
			QuestScroll.FactionSprites = FactionSprites;//add the Faction Sprites array during Awake
			GameManager.Traveling = GameManager.Questing = false;
			this.SpecialButtonUIFX = this.SpecialButton.gameObject.GetComponent<UIFX_Bump> ();
			// Called last, because Initialize relies on SpecialButtonUIFX and on QuestScroll
			// already having its references.
			Initialize ();
		}

		public void Store () {
			// empty for now
		}

		public void Restore () {
			// empty for now
		}

		/// <summary>
		/// Sets up localisation, buff listeners, button slots, the player, the Ref table, quest
		/// loading and the button handlers. The order matters. The Ref lambdas read fields such as
		/// questManager and currentQuest only when they are called, so those fields need to be set
		/// only before the first Ref read, not before registration.
		/// </summary>
		public void Initialize () {
			Locale.Init ();
			// Each call to Initialize adds another handler, so a second call would refresh the
			// profiles twice on each language change.
			Locale.LanguageChanged += Locale_LanguageChanged;

			GameManager.StaticInfoPopup = this._infoPopup;
			TutorialMgr = this.GetComponent<TutorialManager> ();

			// Staging a buff plays a sound and rebuilds the list; unstaging only rebuilds it.
			StagedAction<IntAction>.StagingAction += delegate (IntAction a) {
				this.PlayModifierSound (a, null);
				this.UpdateModifierList ();
			};
			StagedAction<IntAction>.UnstagedAction += delegate (IntAction a) {
				this.UpdateModifierList ();
			};
			StagedAction<EnumAction>.StagingAction += delegate (EnumAction a) {
				this.PlayModifierSound (null, a);
				this.UpdateModifierList ();
			};
			StagedAction<EnumAction>.UnstagedAction += delegate (EnumAction a) {
				this.UpdateModifierList ();
			};

			// All four buttons use opt0's sprites as their normal and highlighted look.
			interactionNormal = opt0.image.sprite;
			interactionSelected = opt0.spriteState.highlightedSprite;
			optTs = new Vector3[4];
			optTs [0] = opt0.transform.localPosition;
			optTs [1] = opt1.transform.localPosition;
			optTs [2] = opt2.transform.localPosition;
			optTs [3] = opt3.transform.localPosition;
			btns = new Button[4];
			btns [0] = opt0;
			btns [1] = opt1;
			btns [2] = opt2;
			btns [3] = opt3;
			DebugInteractionIdsPos = new Vector3[4];
			DebugInteractionIdsPos [0] = DebugInteractionIds [0].transform.localPosition;
			DebugInteractionIdsPos [1] = DebugInteractionIds [1].transform.localPosition;
			DebugInteractionIdsPos [2] = DebugInteractionIds [2].transform.localPosition;
			DebugInteractionIdsPos [3] = DebugInteractionIds [3].transform.localPosition;

			// The toggle writes the static flag, then pushes it to the labels, QuestScroll and the
			// leaderboard panel through UpdateImmersive.
			this.immersive.onValueChanged.AddListener (delegate(bool value) {
				isImmersive = value;
				this.UpdateImmersive ();
			});
			QuestScroll.Immersive = isImmersive;

			// A new Player replaces the static one each time Initialize runs, and every Ref lambda
			// then reads the new one.
			player = new Player(1, 1, 1, 0, 0, 0, 1000, 0, 0);
			// Adds zero days: the day number stays the same, but the stage updates and DayElapsing
			// still run.
			this.ElapseDays = 0;
			player.InvalidateSocials ();

			bulletin = this.GetComponent<Bulletin> ();
			this.achievementMgr = this.GetComponent<AchievementManager> ();
			this.titleManager = this.GetComponent<TitleManager> ();
			this.leaderboard = this.GetComponent<Leaderboard> ();
			diary = this.GetComponent<Diary> ();
			optionsManager = this.GetComponent<OptionsManager> ();
			this.statsManager = this.GetComponent<Proxy.StatsManager> ();

			// Cleared first, because the entries below are added under fixed integer keys. The
			// lambdas read the static player field each time they are called, so they follow any
			// later replacement of the player.
			Ref.RefList.Clear();
			Ref.RefList.Add (0, new Ref (() => player.HPMax, (object v) => player.HPMax = (int)v) { Label = "HP Max" });
			Ref.RefList.Add (1, new Ref (() => player.Gold, (object v) => player.Gold = (int)v) { Label = "Gold" });
			Ref.RefList.Add (2, new Ref (() => player.Mental, (object v) => player.Mental = (int)v ) { Label = "Wit" });
			Ref.RefList.Add (3, new Ref (() => player.Physical, (object v) => player.Physical = (int)v ) { Label = "Power" });
			Ref.RefList.Add (4, new Ref (() => player.Social, (object v) => player.Social = (int)v ) { Label = "Cunning" });
			// Adds one relation entry per value of the "class" enum at key i + 5. With n values
			// the keys run from 5 to n + 4, and Fame uses key 15 next, so n must stay at or below
			// 10 for the keys to stay distinct.
			for (int i = 0; i < EnumManager.Get ("class").Count; i++) {
				// A C# for loop shares one variable across all its steps. Without this copy, every
				// relation lambda would see the final value of i.
				int index = i;
				int refId = i + 5;   // offset
				Ref.RefList.Add (refId, new Ref (() => player.Relation (index), (object v) => player.Relation (index, (int)v)) { Label = EnumManager.Get ("class") [i] });
			}
			Ref.RefList.Add (15, new Ref (() => player.Fame, (object v) => player.Fame = (int)v) { Label = "Fame" });
			Ref.RefList.Add (16, new Ref (() => player.Loyalty, (object v) => player.Loyalty = (int)v) { Label = "Honor" });
			Ref.RefList.Add (17, new Ref (() => player.Morality, (object v) => player.Morality = (int)v) { Label = "Morality" });
			Ref.RefList.Add (18, new Ref (() => player.Renown, (object v) => player.Renown = (int)v) { Label = "Renown" });
			// The setter takes either a CustomEnum, using its SelectedValue, or a plain int.
			// Entries 20 and 26 work the same way.
			Ref.RefList.Add (19, new Ref (() => player.CE_Race, (object v) => player.RaceIndex = v is CustomEnum ? ((CustomEnum)v).SelectedValue : (int)v) { Label = "Race" });
			Ref.RefList.Add (20, new Ref (() => player.CE_Background, (object v) => player.BackgroundIndex = v is CustomEnum ? ((CustomEnum)v).SelectedValue : (int)v) { Label = "Class" });
			// A write-only entry: reading it throws RefException. Entries 25, 27 to 40 and the
			// result entries below do the reverse, or have a null getter or setter.
			Ref.RefList.Add (21, new Ref (() => { throw new Ref.RefException (); }, (object v) => titleManager.RegisterTitle ((string)v)) { Label = "Gain Title" });
			// The value is a node id as a string; int.Parse throws if it is not numeric. The Day
			// set here is overwritten when Display writes the article at quest end.
			Ref.RefList.Add (22, new Ref (() => { throw new Ref.RefException (); }, (object v) => {
				int day = _elapsedDay;
				articles.Add (
					new Bulletin.Article () { 
						Day = day, 
						Text = this.currentQuest.GetLocalizableText (int.Parse ((string)v), 0), 
						NodeId = int.Parse ((string)v), 
						QuestUUID = this.currentQuest.UUID 
						}
					);
			}) { Label = "Write in bulletin" });
			// A read-only entry that reads currentQuest, so it works only after a quest has
			// started.
			Ref.RefList.Add (23, new Ref (() => this.currentQuest.Time, (object v) => { throw new Ref.RefException ("Time cannot be changed"); }) { Label = "Quest Time" });
			Ref.RefList.Add (24, new Ref (() => EnumManager.Get ("Achievement"), (object v) => achievementMgr.UnlockQuestAchievement (((CustomEnum)v).SelectedValue)) { Label = "Unlock Achievement" });
			// Draws the roll on first read and returns the cached number until RNG is cleared, so
			// several checks in one step agree.
			Ref.RefList.Add (25, new Ref (() => {
				if (!RNG.HasValue) {
					RNG = (int)Mathf.Round (UnityEngine.Random.value * 100);
				}
				return RNG;
			}, (object v) => { throw new Ref.RefException (); }) { Label = "Random" });
			Ref.RefList.Add (26, new Ref (() => player.Gender, (object v) => player.GenderIndex = v is CustomEnum ? ((CustomEnum)v).SelectedValue : (int)v) { Label = "Gender" });
			// Keys 27, 28 and 36 only raise PlayerReceivingDamage; the subscribers decide what the
			// damage does.
			Ref.RefList.Add (27, new Ref (null, (object v) => this.OnPlayerReceivingDamage ((int)v, Entity.AEntity.DamageType.MAGIC)) { Label = "Magic Damage" });
			Ref.RefList.Add (28, new Ref (null, (object v) => this.OnPlayerReceivingDamage ((int)v, Entity.AEntity.DamageType.TRAP)) { Label = "Trap Damage" });
			Ref.RefList.Add (36, new Ref (null, (object v) => this.OnPlayerReceivingDamage ((int)v, Entity.AEntity.DamageType.FIGHT)) { Label = "Fight Damage" });
			// Adds to any damage still pending; EnterSituation consumes the total when the next
			// Fight is entered.
			Ref.RefList.Add (31, new Ref (null, (object v) => { this.NextFightDamage += (int)v; }) { Label = "Next Fight Damage" });
			Ref.RefList.Add (32, new Ref (() => player.Damage, (object v) => player.Damage = (int)v) { Label = "Player Damage Modifier" });
			Ref.RefList.Add (33, new Ref (() => player.Weapon.Category.TypeCE, (object v) => { throw new Ref.RefException ("Weapon Type cannot be changed"); }) { Label = "Weapon Type" });
			Ref.RefList.Add (34, new Ref (() => player.Weapon.Category.ReachCE, (object v) => { throw new Ref.RefException ("Weapon Reach cannot be changed"); }) { Label = "Weapon Reach" });
			Ref.RefList.Add (35, new Ref (() => player.WearsShield (), (object v) => { throw new Ref.RefException ("Shield cannot be changed"); }) { Label = "Shield" });
			Ref.RefList.Add (37, new Ref (null, (object v) => player.Heal ((int)v)) { Label = "Heal" });
			Ref.RefList.Add (38, new Ref (() => player.CurrentHP, null) { Label = "Current HP" });
			Ref.RefList.Add (39, new Ref(() => EnumManager.Get("Title"), (object v) => titleManager.AddTitle(((CustomEnum)v).SelectedValue)) { Label = "Gain Title" });
			Ref.RefList.Add (40, new Ref(null, (object v) => player.SetHPToPercentage((int)v)){ Label="HP to percentage" });
			// Each decrypted JSON array holds elements whose [0] is the Ref key and whose [1] is a
			// GUID string; quest elements also carry a label in [2]. The GUID is passed to the Ref
			// as its argument, and the getter casts it back to look up the state or result.
			foreach (var el in (JSON.Parse (EncryptionManager.DecryptTextAssetResource ("JQS/QuestUuid")) as JSONArray).Children) {
				// questManager is assigned only later in this method. The lambda reads the field
				// when it is called, so this works as long as no quest entry is read before that
				// assignment.
				Ref.RefList.Add (el [0].AsInt, new Ref ((object uuid) => (int)questManager.GetQuestState ((System.Guid)uuid), (object v) => { throw new Ref.RefException(); }, new System.Guid(el[1].Value)) { Label = "Quest " + el[2].Value });
			}
			foreach (var el in (JSON.Parse (EncryptionManager.DecryptTextAssetResource ("JQS/FightUuid")) as JSONArray).Children) {
				// Fight and interaction labels use the GUID text, because their elements are not
				// read for a name.
				Ref.RefList.Add (el [0].AsInt, new Ref (GetFightResult, (object v) => { throw new Ref.RefException (); }, new System.Guid(el[1].Value)) { Label = "Fight " + el [1].Value });
			}
			foreach (var el in (JSON.Parse (EncryptionManager.DecryptTextAssetResource ("JQS/AdvSitUuid")) as JSONArray).Children) {
				Ref.RefList.Add (el [0].AsInt, new Ref (GetInteractionResult, (object v) => { throw new Ref.RefException (); }, new System.Guid(el[1].Value)) { Label = "Interaction " + el [1].Value });
			}

			this.SpecialButton.onClick.AddListener (delegate {
				this.OnSpecialActive ();
			});
			// The sharing option is visible only while sending to the leaderboard is checked.
			this.RetirementToLeaderboard.onValueChanged.AddListener (delegate(bool v) {
				this.RetirementShareFB.SetActive (v);
			});

			this.questManager = this.GetComponent<QuestManager> ();
			// Quests are loaded after the Ref table is filled, so any Ref lookups that loading
			// performs can find their keys.
			this.questManager.LoadQuests ();

			this.SpecialEnd += delegate {
				this.SpecialBGButton.interactable = false;
				this.graphicRaycaster.enabled = true;
			};
			
			// Opens the background picker with every toggle off. Each toggle's name is parsed as
			// its background index; a Toggle child with a non-numeric name makes int.Parse throw.
			// Backgrounds 1 to 3 are offered only when the player's RaceIndex is the same number;
			// for example, RaceIndex 2 allows background 2 but not background 3. Every background
			// also needs to be unlocked or stashed.
			this.BtnComSkill.GetComponent<Button> ().onClick.AddListener (delegate {
				this.ModalComSkill.SetActive (true);
				this.TogNewBackground.SetAllTogglesOff ();
				foreach (Transform child in this.TogNewBackground.transform) {
					Toggle el = child.gameObject.GetComponent<Toggle> ();
					if (el != null) {
						int bgIndex = int.Parse (el.name);
						if (bgIndex == 1 || bgIndex == 2 || bgIndex == 3) {
							el.interactable = player.RaceIndex == bgIndex && (player.IsBackgroundUnlocked (bgIndex) || player.IsBackgroundUnlockStashed (bgIndex));
						} else {
							el.interactable = player.IsBackgroundUnlocked (bgIndex) || player.IsBackgroundUnlockStashed (bgIndex);
						}
					}
				}
				this.BtnComSkillDone.interactable = false;
			});
			// Takes the first active toggle. If none is on, Current is null and reading its name
			// throws. The new background is applied, commoner items are handed back, the skill
			// button and character info are refreshed, and then progress is saved.
			this.BtnComSkillDone.onClick.AddListener (delegate {
				IEnumerator<Toggle> toggles = 	this.TogNewBackground.ActiveToggles ().GetEnumerator ();
				toggles.MoveNext ();
				Toggle bg = toggles.Current;
				int bgIndex = int.Parse (bg.name);

				this.ModalComSkill.SetActive (false);
				player.BackgroundIndex = bgIndex;
				this.shopCtrl.ReturnCommonerItemsUponClassChange ();
				this.SetCommonerSkillButton ();
				this.statsManager.DisplayCharacterInfo ();
				this.SaveProgress ();
			});
		}

		/// <summary>
		/// Redraws the profile summaries and relocalises the diary and bulletin, both of which look
		/// up quest text through questManager.
		/// </summary>
		void Locale_LanguageChanged (object pre, object current) {
			this.FillProfilesInfo ();
			diary.UpdateLanguage (this.questManager);
			bulletin.UpdateLanguage (this.questManager);
		}

		/// <summary>
		/// With no network, the error modal is shown and no request is made. Otherwise the request
		/// is polled in a loop that blocks this frame until it finishes, and any reply other than
		/// "1" also shows the modal. The retirement statistics are filled in whichever way the
		/// check went.
		/// </summary>
		public void FillRetirement () {
			// Without network reachability the error modal is shown, and no request is made.
			if (Application.internetReachability == NetworkReachability.NotReachable) {
				this.MdlRetirementError.SetActive (true);
			} else {
				WWW www = new WWW(GameManager.JOLURL +
					"game_ajax.php?a=CanSendToLeaderboard");
				while (!www.isDone) {}// wait for www
				if (www.text != "1") {
					this.MdlRetirementError.SetActive (true);
				}
			}
			this.RetirementQuestCompleted.text = Locale.@_("Completed Quests") + ": " + this.questManager.CompletedQuests;
			this.RetiriementDaysElapsed.text = GameManager._elapsedDay.ToString ();
			this.StatsInfo.text = string.Empty;
			this.Scroll_StatsInfo.value = 1;
			this.StatsInfo.text = this.statsManager.GetStats ();
		}

		/// <summary>
		/// Unlocks are stored on the player before SaveProgress serializes them.
		/// </summary>
		public void StorePlayerProgress () {
			player.StoreUnlocks ();
			this.SaveProgress ();
		}

		/*--------------------------- BUILDER-MANAGER COMMUNICATION CHANNELS -------------------*/

		/// Mark the state of the game as travelling
		public void StartTravel () {
			GameManager.Traveling = true;
		}

		/// Unmark traveling state
		public void EndTravel () {
			GameManager.Traveling = false;
		}

		/// Resets the game hand to its status at the beginning of a new game
		public void ResetGame () {
			// Returns the session to a fresh state: the special is usable again, flags and buffs
			// are cleared, all result tables are emptied, and the stats, titles and tutorial are
			// reset. The day counter is left alone; ResetDayCounter handles that.
			this.showSpecial = true;
			GameManager.Traveling = GameManager.Questing = false;
			player.Reset ();
			StagedAction<IntAction>.Stage.Clear ();
			StagedAction<EnumAction>.Stage.Clear ();
			UpdateModifierList ();
			questManager.ResetAllQuestsStatus ();
			Situation.SituationResults.Clear ();
			Fight.FightResults.Clear ();
			Interaction.InteractionResults.Clear ();
			statsManager.Reset ();
			this.titleManager.ResetTitles ();
			GameManager.TutorialMgr.SoftReset ();
			this.UpdateImmersive ();
			this.DmgRedIcon.SetActive (false);
		}

		/// <summary>
		/// Redraw selected quests of the QuestBoard (debug useful)
		/// </summary>
		public void DebugRedrawQuests () {
			// Empties the quest board and fills it again from the quest manager.
			questManager.ClearQuestboard ();
			questManager.PopulateBoard ();
		}

		/// Resets the game hand to its status at the beginning of a session allow for quest restart
		public void DebugRestart () {
			// Clears quest status and every result table, like ResetGame, but leaves the player,
			// buffs and stats untouched.
			questManager.ResetAllQuestsStatus ();
			Situation.SituationResults.Clear ();
			Fight.FightResults.Clear ();
			Interaction.InteractionResults.Clear ();
			DebugRedrawQuests ();
		}

		/*--------------------------- REF METHODS ----------------------------*/

		private object GetSitResult (object u) {
			// Returns 0 when there is no result or it is null. Otherwise it returns the stored
			// value plus 1, so a stored 0 reads as 1 and 0 always means "no result".
			System.Guid uuid = (System.Guid)u;
			return !Situation.SituationResults.ContainsKey (uuid) || !Situation.SituationResults [uuid].HasValue ?
				0 : Situation.SituationResults [uuid].Value + 1;
		}

		private object GetInteractionResult (object u) {
			System.Guid uuid = (System.Guid)u;
			// Returns 0 when there is no result. Otherwise it returns the Interaction.Result cast
			// to int, with no offset.
			return !Interaction.InteractionResults.ContainsKey (uuid) || !Interaction.InteractionResults [uuid].HasValue ?
				0 : (int)Interaction.InteractionResults [uuid].Value;
		}

		private object GetFightResult (object u) {
			System.Guid uuid = (System.Guid)u;
			// Returns 0 when there is no result. Otherwise it returns the stored value as it is.
			return !Fight.FightResults.ContainsKey (uuid) || !Fight.FightResults [uuid].HasValue ?
				0 : Fight.FightResults [uuid].Value;
		}

		/// <summary>
		/// Starts quest
		/// </summary>
		public void StartQuest (int index) {
			// currentQuest must be set before Play, which starts it. Questing is set and
			// QuestStart raised only after Play has drawn the first situation.
			this.currentQuest = questManager.StartQuest (index);
			this.canvas.gameObject.SetActive (true);
			this.DmgRedIcon.SetActive (player.DamageReduction > 0);
			RNG = null;//force the RNG to reset for every quest
			// The tooltip shows the label, a line break, then the player's DamageReduction number.
			this.DmgRedIcon.transform.Find ("tooltip/Text").GetComponent<Text> ().text = Locale.@_ ("Damage Reduction") + System.Environment.NewLine + player.DamageReduction;
			Play ();
			GameManager.Questing = true;
			if (this.QuestStart != null) {
				this.QuestStart ();
			}
		}

		/// <summary>
		/// Starts the current selected quest from the questboard
		/// </summary>
		public void StartSelectedQuest () {
			// Same steps as StartQuest(int), but the quest manager picks the quest currently
			// selected on the board.
			this.currentQuest = questManager.StartQuest ();
			this.canvas.gameObject.SetActive (true);
			this.DmgRedIcon.SetActive (player.DamageReduction > 0);
			RNG = null;//force the RNG to reset for every quest
			this.DmgRedIcon.transform.Find ("tooltip/Text").GetComponent<Text> ().text = Locale.@_ ("Damage Reduction") + System.Environment.NewLine + player.DamageReduction;
			Play ();
			GameManager.Questing = true;
			if (this.QuestStart != null) {
				this.QuestStart ();
			}
		}

		public Quest GetSelectedQuest () {
			return this.questManager.RetrieveSelected ();
		}

		/// <summary>
		/// null hides both popups, true shows only success and false shows only failure.
		/// </summary>
		private void SetPopupSuccess (bool? status) {
			bool success = true;
			if (!status.HasValue) {
				this.SuccPopupSprite.SetActive (false);
				this.FailPopupSprite.SetActive (false);
			}
			else if (status.GetValueOrDefault () == success && status.HasValue) {
				this.SuccPopupSprite.SetActive (true);
				this.FailPopupSprite.SetActive (false);
			}
			else {
				this.FailPopupSprite.SetActive (true);
				this.SuccPopupSprite.SetActive (false);
			}
		}

		/// <summary>
		/// Gets last interaction description
		/// </summary>
		/// <value>The last interaction description.</value>
		public string lastInteractionDescription {
			get;
			private set;
		}

		/// <summary>
		/// Runs 0.25 s after the click. If option 0 is available, it first registers the leave,
		/// success and fail callbacks on the current situation, so they are in place when
		/// ChooseInteraction resolves. It then moves to the returned situation through the
		/// CurrentSit setter and clears the roll. Of the four option coroutines, only this one
		/// raises PlayerFighting. Display runs whether or not the option was taken.
		/// </summary>
		System.Collections.IEnumerator ChooseOption0 () {
			yield return new WaitForSeconds (0.25f);
			opt0.transform.localScale = Vector3.one;
			if (CurrentSit.IsInteractionAvailable (0)) {
				if (CurrentSit is Fight) {
					this.OnPlayerFighting (CurrentSit as Fight); // send fight for achievements
				}
				CurrentSit.OnInteractionLeave (0, OnInteractionLeave);
				CurrentSit.OnInteractionSuccess (0, delegate(Interaction i) {
					SetPopupSuccess (true);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				CurrentSit.OnInteractionFail (0, delegate(Interaction i) {
					SetPopupSuccess (false);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				lastInteractionDescription = CurrentSit.GetInteractionDescription (0);
				// The right side reads the old situation; the setter then runs EnterSituation on
				// the new one.
				this.CurrentSit = CurrentSit.ChooseInteraction (0);
				RNG = null;
			}
			Display ();
		}

		/// <summary>
		/// Same steps as ChooseOption0 for index 1, without raising PlayerFighting.
		/// </summary>
		System.Collections.IEnumerator ChooseOption1 () {
			yield return new WaitForSeconds (0.25f);
			opt1.transform.localScale = Vector3.one;
			if (CurrentSit.IsInteractionAvailable (1)) {
				CurrentSit.OnInteractionLeave (1, OnInteractionLeave);
				CurrentSit.OnInteractionSuccess (1, delegate(Interaction i) {
					SetPopupSuccess (true);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				CurrentSit.OnInteractionFail (1, delegate(Interaction i) {
					SetPopupSuccess (false);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				lastInteractionDescription = CurrentSit.GetInteractionDescription (1);
				this.CurrentSit = CurrentSit.ChooseInteraction (1);
				RNG = null;
			}
			Display ();
		}

		/// <summary>
		/// Same steps as ChooseOption0 for index 2, without raising PlayerFighting.
		/// </summary>
		System.Collections.IEnumerator ChooseOption2 () {
			yield return new WaitForSeconds (0.25f);
			opt2.transform.localScale = Vector3.one;
			if (CurrentSit.IsInteractionAvailable (2)) {
				CurrentSit.OnInteractionLeave (2, OnInteractionLeave);
				CurrentSit.OnInteractionSuccess (2, delegate(Interaction i) {
					SetPopupSuccess (true);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				CurrentSit.OnInteractionFail (2, delegate(Interaction i) {
					SetPopupSuccess (false);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				lastInteractionDescription = CurrentSit.GetInteractionDescription (2);
				this.CurrentSit = CurrentSit.ChooseInteraction (2);
				RNG = null;
			}
			Display ();
		}

		/// <summary>
		/// Same steps as ChooseOption0 for index 3, without raising PlayerFighting.
		/// </summary>
		System.Collections.IEnumerator ChooseOption3 () {
			yield return new WaitForSeconds (0.25f);
			opt3.transform.localScale = Vector3.one;
			if (CurrentSit.IsInteractionAvailable (3)) {
				CurrentSit.OnInteractionLeave (3, OnInteractionLeave);
				CurrentSit.OnInteractionSuccess (3, delegate(Interaction i) {
					SetPopupSuccess (true);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				CurrentSit.OnInteractionFail (3, delegate(Interaction i) {
					SetPopupSuccess (false);
					StaticInfoPopup.ShowPanel (InfoPopup.PopupType.BRANCHING);
				});
				lastInteractionDescription = CurrentSit.GetInteractionDescription (3);
				this.CurrentSit = CurrentSit.ChooseInteraction (3);
				RNG = null;
			}
			Display ();
		}

		/// <summary>
		/// If the raycaster is already off, because a special is running or another click came
		/// within the last 0.4 s, it does nothing. That way it never turns back on a raycaster that
		/// the special turned off.
		/// </summary>
		System.Collections.IEnumerator WaitBetweenClicks () {
			if (!this.graphicRaycaster.enabled) {
				yield break;
			}
			graphicRaycaster.enabled = false;
			yield return new WaitForSeconds (0.4f);
			graphicRaycaster.enabled = true;
		}

		/// Updates the special button
		private void SetSpecialButton () {
			// BackgroundIndex indexes both SpecialSprites and Background.SpecialAttacks, so both
			// arrays must cover every background. The key is localised, and the result is passed
			// through Locale once more.
			showSpecial = true;
			this.SpecialButton.image.sprite = this.SpecialSprites [player.BackgroundIndex];
			string textKey = Locale.@_ (Background.SpecialAttacks [player.BackgroundIndex]);
			this.SpecialDescription.text = Locale.@_ (textKey);
			this.SpecialButton.transform.Find ("Tooltip").Find ("Text").GetComponent<Text> ().text = Locale.@_ (textKey);
		}

		/// Begins Quest
		private void Play () {
			// Starts the quest, clears pending fight damage, resets the special button, and then
			// enters the first situation through the setter. Listeners are removed before they are
			// added, so restarting a quest does not stack click handlers. The option coroutines
			// are started by name.
			this.currentQuest.Start ();
			this.NextFightDamage = 0;
			this.SetSpecialButton ();
			CurrentSit = currentQuest.FirstSituation;

			opt0.onClick.RemoveAllListeners ();
			opt1.onClick.RemoveAllListeners ();
			opt2.onClick.RemoveAllListeners ();
			opt3.onClick.RemoveAllListeners ();
			opt0.onClick.AddListener (delegate {
				StartCoroutine (WaitBetweenClicks ());
				StartCoroutine ("ChooseOption0");
			});
			opt1.onClick.AddListener (delegate {
				StartCoroutine (WaitBetweenClicks ());
				StartCoroutine ("ChooseOption1");
			});
			opt2.onClick.AddListener (delegate {
				StartCoroutine (WaitBetweenClicks ());
				StartCoroutine ("ChooseOption2");
			});
			opt3.onClick.AddListener (delegate {
				StartCoroutine (WaitBetweenClicks ());
				StartCoroutine ("ChooseOption3");
			});

			this.UpdateModifierList ();
			Display ();
		}

		/// <summary>
		/// Shows the node id plus 182 in uppercase hex; for example, NodeId 10 becomes 192, shown
		/// as "C0".
		/// </summary>
		public void PrintSituationId () {
			if (this.DebugSituationId != null) {
				DebugSituationId.text = (CurrentSit.NodeId + 182).ToString ("X");
			}
		}

		#region UI

		/// Update immersive mode.
		public void UpdateImmersive () {
			// Keeps the labels, QuestScroll and the leaderboard info panel in step with the static
			// flag.
			this.TxtImmersiveYes.SetActive (isImmersive);
			this.TxtImmersiveNo.SetActive (!isImmersive);
			QuestScroll.Immersive = GameManager.isImmersive;
			leaderboard.SetSendInfoPanelActive (isImmersive);
		}

		#region OPTIONS

		/// Display button data.
		public void DisplayButton (Button b, int interactionIndex) {
			// Resets the text and sprites first, so the look from the previous situation does not
			// carry over. An interaction that exists but is unavailable gets empty text. An
			// interaction that does not exist gets grey colours and empty text.
			Text text = b.transform.Find ("Text").GetComponent<Text> ();
			text.text = string.Empty;
			SpriteState spriteState = new SpriteState ();
			Sprite sp = this.interactionSelected;
			spriteState.highlightedSprite = sp;
			spriteState.pressedSprite = sp;
			b.spriteState = spriteState;
			b.image.sprite = interactionNormal;

			if (CurrentSit.InteractionExists (interactionIndex)) {
				text.text = CurrentSit.GetInteractionDescription (interactionIndex);
				if (CurrentSit.IsInteractionAvailable (interactionIndex)) {
					text.color = Color.black;
					//DOC2: [0]= top triangle; [1]= bottom triangle
					Image[] interFace = new Image[2];
					interFace [0] = b.transform.Find ("n_immersive1").GetComponent<Image>();
					interFace [1] = b.transform.Find ("n_immersive2").GetComponent<Image>();

					// The difficulty triangles are shown only outside immersive mode. EASY is
					// green, AVERAGE yellow, DIFFICULT orange (255, 120, 0), HARD red, and any
					// other value hides them.
					if (isImmersive) {
						for (int i = 0; i < interFace.Length; i++) {
							interFace [i].gameObject.SetActive (false);
						}
					}
					else {
						for (int i = 0; i < interFace.Length; i++) {
							interFace [i].gameObject.SetActive (true);
							switch (CurrentSit.GetInteractionDifficulty (interactionIndex)) {
							case CheckDifficulty.DifficultyType.EASY:
								interFace [i].color = new Color (0f, 1f, 0f, 1f);
								break;
							case CheckDifficulty.DifficultyType.AVERAGE:
								interFace [i].color = new Color (1f, 1f, 0f, 1f);
								break;
							case CheckDifficulty.DifficultyType.DIFFICULT:
								interFace [i].color = new Color (1f, 120 / 255f, 0f, 1f);
								break;
							case CheckDifficulty.DifficultyType.HARD:
								interFace [i].color = new Color (1f, 0f, 0f, 1f);
								break;
							default:
								interFace [i].gameObject.SetActive (false);
								break;
							}
						}
					}

					//only displays lighted button when effectively there is the special modifier
					if (CurrentSit.IsInteractionHoldingOnAnyPreReq (interactionIndex)) {
						sp = this.specialInteractionSelected;
						spriteState.highlightedSprite = sp;
						spriteState.pressedSprite = sp;
						b.spriteState = spriteState;
						b.image.sprite = specialInteractionNormal;
					}
				}
				else {
					text.text = string.Empty;
				}
			}
			else {
				ColorBlock c = b.colors;
				c.normalColor = new Color (126 / 255f, 126 / 255f, 126 / 255f, 1f);
				c.highlightedColor = new Color (194 / 255f, 194 / 255f, 194 / 255f, 1f);
				b.colors = c;
				text.text = string.Empty;
			}

			// Applies the same +182 hex display as PrintSituationId, using the interaction's id.
			if (DebugInteractionIds != null && DebugInteractionIds [interactionIndex] != null) {
				DebugInteractionIds [interactionIndex].text = (CurrentSit.GetInteractionId (interactionIndex) + 182).ToString ("X");
			}
		}

		public void DebugExplain (int intIndex) {
		}

		/// <summary>
		/// Rebuilds the rating row: it destroys every sibling of the template except the template
		/// itself, then adds cr active copies. A cr of 0 or less leaves the row empty.
		/// </summary>
		private void SetCRInGUI (int cr) {
			// delete old set
			foreach (Transform child in CRTemplate.transform.parent) {
				if (child == CRTemplate.transform)
					continue;
				GameObject.Destroy (child.gameObject);
			}

			for (int i = 0; i < cr; i++) {
				GameObject o = GameObject.Instantiate (CRTemplate);
				o.SetActive (true);
				o.transform.SetParent (CRTemplate.transform.parent, false);
			}
		}

		#endregion

		#endregion


		#region SAVING AND LOADING

		/// <summary>
		/// Delegate ReceiveDamageHandler.
		/// </summary>
		public delegate void PlayerReceiveDamageHandler (int damage, Entity.AEntity.DamageType type);

		/// <summary>
		/// Save options 
		/// </summary>
		public void SaveOptions () {
			// Options are stored at the data root, not in the profile, so they apply across
			// profiles.
			this.ShowProgressIcon ();
			ProfileManager.DataRoot ["options"] = this.optionsManager.Serialize ();
			ProfileManager.CommitWrite ();
			StartCoroutine ("HideProgressIcon");
		}

		/// <summary>
		/// Save all game data
		/// </summary>
		public void SaveProgress () {
			// ProgresSaving is raised first, so subscribers can update their state before it is
			// serialized. With no profile selected (index -1), only pending writes are committed;
			// DeleteProfile relies on this.
			if (this.ProgresSaving != null) {
				this.ProgresSaving ();
			}
			this.ShowProgressIcon ();

			if (ProfileManager.CurrProfileIndex == -1) {
				ProfileManager.CommitWrite ();
				return;
			}
			ProfileManager.Data ["slot"] = new JSONData (ProfileManager.CurrProfileIndex);

			// Starts from the character controller's data. Each interaction and situation result
			// becomes a {k, v} pair with the GUID string as k; v is null when the result is null
			// and the number as text otherwise.
			JSONNode store = this.charCtrl.Serialize ();
			int i = 0;
			foreach (var entry in Interaction.InteractionResults) {
				if (!entry.Value.HasValue) {
					store ["int"] [i] ["k"] = entry.Key.ToString ();
					store ["int"] [i++] ["v"] = null;
				}
				else {
					store ["int"] [i] ["k"] = entry.Key.ToString ();
					store ["int"] [i++] ["v"] = ((int)entry.Value.Value).ToString ();
				}
			}
			i = 0;
			foreach (var entry in Situation.SituationResults) {
				if (!entry.Value.HasValue) {
					store ["fig"] [i] ["k"] = entry.Key.ToString ();
					store ["fig"] [i++] ["v"] = null;
				}
				else {
					store ["fig"] [i] ["k"] = entry.Key.ToString ();
					store ["fig"] [i++] ["v"] = entry.Value.Value.ToString ();
				}
			}
			store ["days"] = new JSONData (_elapsedDay);
			store ["quests"] = this.questManager.Serialize ();
			store ["completed_quests"] = new JSONData (questManager.CompletedQuests);
			store ["shop"] = this.shopCtrl.Serialize ();
			i = 0;
			// Each staged buff is written through its own Serialize. LoadProgress splits every
			// entry at ':' into an action and an int, so the two formats must agree.
			foreach (var entry in StagedAction<IntAction>.Stage) {
				store ["intBuff"] [i++] = entry.Serialize ();
			}
			i = 0;
			foreach (var entry in StagedAction<EnumAction>.Stage) {
				store ["enumBuff"] [i++] = entry.Serialize ();
			}
			store ["bulletin"] = bulletin.Serialize ();
			store ["diary"] = diary.Serialize ();
			store ["titles"] = this.titleManager.Serialize ();
			store ["stats"] = this.statsManager.Serialize ();
			store ["immersive"] = new JSONData (isImmersive);
			// The character record is stored first and the player's fields are merged into it
			// next, so both end up under "char".
			ProfileManager.Data ["char"] = store;
			
			ProfileManager.Data ["trl"] = GameManager.TutorialMgr.Serialize ();
			ProfileManager.Data ["unlocks"] = player.SerializeUnlocks ();

			ProfileManager.Data.Merge ("char", player.Serialize ());
			// Achievements are stored at the data root, so every profile shares them.
			ProfileManager.DataRoot ["achievements"] = achievementMgr.Serialize ();

			ProfileManager.CommitWrite ();
			StartCoroutine ("HideProgressIcon");
		}

		/// <summary>
		/// Only the character record is removed; unlocks, tutorial progress and achievements stay.
		/// </summary>
		public void DeleteCharacterProgress () {
			ProfileManager.Data.Remove ("char");
			ProfileManager.CommitWrite ();
		}

		/// Loads initial progress.
		public void LoadInitProgress () {
			// Reads only root-level data, so it can run before any profile is chosen.
			this.ShowProgressIcon ();
			if (ProfileManager.DataRoot ["options"] != null) {
				optionsManager.Deserialize (ProfileManager.DataRoot ["options"]);
			}
			if (ProfileManager.DataRoot ["achievements"] != null) {
				achievementMgr.Deserialize (ProfileManager.DataRoot ["achievements"]);
			}
			// fills the profile information
			this.FillProfilesInfo ();

			StartCoroutine("HideProgressIcon");
		}

		/// <summary>
		/// Finds the profile entry whose "slot" equals the argument. Clearing the profile index
		/// before replacing the entry with an empty object makes SaveProgress only commit. If no
		/// entry matches, nothing is removed and the summaries are simply redrawn.
		/// </summary>
		public void DeleteProfile (int slot) {
			this.ShowProgressIcon ();
			JSONArray data = ProfileManager.DataRoot ["profile"].AsArray;
			for (int i = 0; i < data.Count; i++) {
				if (data [i] ["slot"] != null) {
					if (data [i] ["slot"].AsInt == slot) {
						ProfileManager.CurrProfileIndex = -1;
						ProfileManager.DataRoot ["profile"] [i] = new JSONClass ();
						SaveProgress ();
						break;
					}
				}
			}
			this.FillProfilesInfo ();
			StartCoroutine("HideProgressIcon");
		}

		/// <summary>
		/// Needs TxtProfileInfos to have an entry for every profile and for every stored slot
		/// number. The character summary goes to the label at the profile's slot number, while the
		/// clearing, unlock counts, memorial count and empty marker use the loop index. A profile
		/// with no content shows "&lt;EMPTY&gt;" and its Erase button is disabled.
		/// </summary>
		private void FillProfilesInfo () {
			JSONNode profiles = ProfileManager.DataRoot ["profile"];
			if (profiles == null || profiles.AsArray.Count == 0) { // do not clean messages if no profiles are found
				return;
			}
			for (int i = 0; i < profiles.AsArray.Count; i++) {
				this.TxtProfileInfos [i].text = string.Empty;
				this.TxtProfileInfos [i].gameObject.transform.parent.Find ("Erase").gameObject.GetComponent<Button>().interactable = true;
				if (profiles [i] ["char"] != null) {
					int slotHolder = profiles [i] ["slot"].AsInt;
					CustomEnum race = EnumManager.Get ("Race");
					race.SelectedValue = profiles [i] ["char"] ["race"].AsInt;
					CustomEnum background = EnumManager.Get ("Class");
					background.SelectedValue = profiles [i] ["char"] ["background"].AsInt;
					int completedQuests = profiles [i] ["char"] ["completed_quests"].AsInt;
					bool immersiveMode = profiles [i] ["char"] ["immersive"].AsBool;
					this.TxtProfileInfos[slotHolder].text = Locale.@_("Race")+": "+Locale.@_(Race.Names[race.SelectedValue])+System.Environment.NewLine+System.Environment.NewLine
						+Locale.@_("Background")+": "+Locale.@_(Background.Names[background.SelectedValue])+System.Environment.NewLine+System.Environment.NewLine
						+Locale.@_("Completed Quests")+": "+completedQuests+System.Environment.NewLine+System.Environment.NewLine
						+Locale.@_("Immersive")+": "+(immersiveMode?"On":"Off")+System.Environment.NewLine+System.Environment.NewLine;
				}
				if(profiles[i]["unlocks"] != null) {
					int unlockedRaces = 0; // UNLOCKS
					JSONArray storedUnlocks = profiles [i] ["unlocks"]["stored_race"].AsArray;
					for (int j = 0; j < storedUnlocks.Count; j++) {
						if (storedUnlocks [j].AsBool) {
							unlockedRaces++;
						}
					}
					int unlockedBackgrounds = 0;
					storedUnlocks = profiles [i] ["unlocks"]["stored_background"].AsArray;
					for (int j = 0; j < storedUnlocks.Count; j++) {
						if (storedUnlocks [j].AsBool) {
							unlockedBackgrounds++;
						}
					}
					// Unlock counts are listed when a character exists or when more than one race
					// or background is unlocked.
					if (profiles [i] ["char"] != null || unlockedRaces > 1 || unlockedBackgrounds > 1) {
						this.TxtProfileInfos[i].text +=Locale.@_("Unlocked Races")+": "+unlockedRaces + 
							System.Environment.NewLine+System.Environment.NewLine + Locale.@_("Unlocked Backgrounds")+": " + unlockedBackgrounds
							+System.Environment.NewLine+System.Environment.NewLine;
					}
				}
				if(profiles[i]["defunct"] != null && profiles[i]["defunct"].AsArray.Count > 0) {
					this.TxtProfileInfos [i].text += Locale.@_ ("Adventurers in Memorial") + ": " + profiles [i] ["defunct"].AsArray.Count + System.Environment.NewLine + System.Environment.NewLine;
				}
				//for every profile empty none or one, disable erase button
				if(this.TxtProfileInfos [i].text == string.Empty) {
					this.TxtProfileInfos [i].text = "<" + Locale.@_ ("EMPTY") + ">";
					this.TxtProfileInfos [i].gameObject.transform.parent.Find ("Erase").gameObject.GetComponent<Button>().interactable = false;
				}
			}
		}

		/// Loads game progress.
		public void LoadProgress () {
			// When there are no stored unlocks or tutorial data, both are reset instead. The
			// character data is restored only if "char" exists. The immersive toggle is set first,
			// so its listener brings the immersive UI up to date before the rest loads.
			this.ShowProgressIcon ();
			if (ProfileManager.Data ["unlocks"] != null) {
				player.DeserializeUnlocks (ProfileManager.Data ["unlocks"]);
			}
			else {
				player.ResetUnlocks ();
			}

			if (ProfileManager.Data ["trl"] != null) {
				GameManager.TutorialMgr.Deserialize (ProfileManager.Data ["trl"]);
			}
			else {
				GameManager.TutorialMgr.Reset ();
			}

			if (ProfileManager.Data ["char"] != null) {
				this.immersive.isOn = ProfileManager.Data ["char"] ["immersive"].AsBool;
				player.Deserialize (ProfileManager.Data ["char"]);
				// Replaces the day counter directly, without the stage updates or the event that
				// ElapseDays would run.
				_elapsedDay = ProfileManager.Data ["char"] ["days"].AsInt;
				Interaction.InteractionResults.Clear ();
				JSONArray intArray = ProfileManager.Data ["char"]["int"].AsArray;
				foreach (JSONNode entry in intArray) {
					// Each stored v is read as an int and cast to Interaction.Result; the
					// situation results below keep the int as it is. The tables are cleared first,
					// so no loaded key can collide with an old one.
					Interaction.InteractionResults.Add (new System.Guid (entry ["k"].Value), (Interaction.Result)entry ["v"].AsInt);
				}
				Situation.SituationResults.Clear ();
				intArray = ProfileManager.Data ["char"]["fig"].AsArray;
				foreach (JSONNode entry in intArray) {
					Situation.SituationResults.Add (new System.Guid (entry ["k"].Value), entry ["v"].AsInt);
				}
				charCtrl.Deserialize (ProfileManager.Data ["char"]);
				questManager.Deserialize (ProfileManager.Data ["char"]["quests"]);
				shopCtrl.Deserialize (ProfileManager.Data ["char"]["shop"]);
				StagedAction<IntAction>.Stage.Clear ();
				foreach (JSONNode entry in ProfileManager.Data["char"]["intBuff"].AsArray) {
					// Expects "action:count"; an entry without ':' or with a non-numeric count
					// throws.
					string[] split = entry.Value.Split (':');
					StagedAction<IntAction>.Stage.Add (new StagedAction<IntAction> (new IntAction (split [0]), int.Parse (split [1])));
				}
				StagedAction<EnumAction>.Stage.Clear ();
				foreach (JSONNode entry in ProfileManager.Data["char"]["enumBuff"].AsArray) {
					string[] split = entry.Value.Split (':');
					StagedAction<EnumAction>.Stage.Add (new StagedAction<EnumAction> (new EnumAction (split [0]), int.Parse (split [1])));
				}
				bulletin.Deserialize (ProfileManager.Data ["char"]["bulletin"], this.questManager);
				diary.Deserialize (ProfileManager.Data ["char"]["diary"].AsArray, this.questManager);
				this.titleManager.Deserialize (ProfileManager.Data ["char"]["titles"]);
				// Stats are optional in the character record; when they are missing, the current
				// stats are kept.
				if (ProfileManager.Data ["char"] ["stats"] != null) {
					this.statsManager.Deserialize (ProfileManager.Data ["char"] ["stats"]);
				}
				if (OnLoadProgress != null) {
					OnLoadProgress ();
				}
			}
			StartCoroutine("HideProgressIcon");
		}

		#endregion

		/// <summary>
		/// Writes the same text and colour to all four option buttons.
		/// </summary>
		public void EmptyOptions (string toText, Color toColor) {
			this.opt0.GetComponentInChildren<Text> ().color = 
				this.opt3.GetComponentInChildren<Text> ().color = 
				this.opt2.GetComponentInChildren<Text> ().color = 
				this.opt1.GetComponentInChildren<Text> ().color = 
				this.opt0.GetComponentInChildren<Text> ().color = toColor;
			this.opt3.GetComponentInChildren<Text> ().text = 
				this.opt2.GetComponentInChildren<Text> ().text = 
				this.opt1.GetComponentInChildren<Text> ().text = 
				this.opt0.GetComponentInChildren<Text> ().text = toText;
		}

		/// Displays Context
		public void Display () {
			// Does nothing when there is no situation or the canvas is hidden, which is the case
			// after a quest ends. While a fight's enemy is alive, it updates the HP bar and the
			// damage vignette. When the situation is terminal, it settles the quest. Otherwise it
			// lays out the option buttons.
			if (CurrentSit == null || !this.canvas.activeSelf) {
				return;
			}
			GameManager.TutorialMgr.SubmitTutorialStage (TutorialManager.Stage.QuestInfo);

			// ativa os botões necessarios, situacao normal
			foreach (Button b in btns) {
				b.gameObject.SetActive (true);
			}

			interactionDescription.text = CurrentSit.Description;
			PrintSituationId ();
			Fight fight = CurrentSit as Fight;
			if (fight != null && fight.EnemyFought.CurrentCondition != Enemy.Condition.DEAD) {
				GameManager.TutorialMgr.SubmitTutorialStage (TutorialManager.Stage.Fight);

				// The bar's x scale is enemy HP divided by max HP, never below 0; the y scale
				// stays 1.
				float p = Mathf.Max (0, (float)fight.EnemyFought.CurrentHP / fight.EnemyFought.MaxHP);
				enemyHPBar.localScale = Vector3.right * p + Vector3.up;
				iTween.ShakePosition (this.CameraMap.gameObject, new Vector3 (1.75f, 1.75f, 0f), 0.8f);
				// The vignette alpha is 1 minus the missing-HP fraction, never below 0.5. With
				// HPMax 11: HP 11 gives 0, raised to 0.5; HP 6 gives 1 - 5/10 = 0.5; HP 2 gives
				// 0.9.
				float dmgFactor = System.Math.Max (0.5f, 1 - (float)(player.CurrentHP - 1) / (player.HPMax - 1));
				Color col = this.BoundaryDamage.color;
				this.BoundaryDamage.color = new Color (col.r, col.g, col.b, dmgFactor);
				// Runs once when a fight starts: the rating is set if it is not yet set, the
				// weakness icon is chosen, the combat UI and special button are switched on, and
				// the engage sound plays.
				if (!fighting) {
					if (!fight.IsCRSet) {
						fight.SetCR (player);
					}
					this.WeaknessIcon.SetActive (false);
					// The weakness icon appears for three pairs: default enemy type with default
					// weapon type, ARMORED with Blunt, and BEAST with Pierce. Its sprite is
					// indexed by the weapon type's int value.
					if ((fight.EnemyFought.Type == default (Enemy.Category) &&
					      player.Weapon.Category.Type == default (WeaponType)) ||
					     (fight.EnemyFought.Type == Enemy.Category.ARMORED &&
					      player.Weapon.Category.Type == WeaponType.Blunt) ||
					     (fight.EnemyFought.Type == Enemy.Category.BEAST &&
					      player.Weapon.Category.Type == WeaponType.Pierce)) {
						this.WeaknessIcon.GetComponent<Image> ().sprite = 
							this.EffectivenessSprites [(int)player.Weapon.Category.Type];
						this.WeaknessIcon.SetActive (true);
					}
					SetCRInGUI (fight.ChallengeRating);
					CombatUI.SetBool ("isFight", true);
					this.TmpUtils.ExecuteBlock("TestShake");
					this.SpecialButton.interactable = showSpecial;
					if (this.showSpecial) {this.SpecialButtonUIFX.enabled = true;}
					AudioClipManager.Play (SoundSource.SFX, "engage_fight", false);
					this.BoundaryDamageContainer.SetActive (true);
				}
				fighting = true;
			}
			else {
				if (fighting) {
					CombatUI.SetBool ("isFight", false);
					this.SpecialButton.interactable = false;
					this.SpecialButtonUIFX.enabled = false;
					this.BoundaryDamageContainer.SetActive (false);
				}
				fighting = false;
			}
			// Success and failure each mark the quest, dispose of it, raise their event, close the
			// popup, hide the canvas and advance the days by the quest's Duration. They then add a
			// diary entry and write the queued articles stamped with the new day.
			if (CurrentSit.State == Situation.SituationType.SUCCESS) {
				CombatUI.SetBool ("isFight", false);
				EmptyOptions ("SUCCESS!", Color.green);
				interactionDescription.text = interactionDescription.text + System.Environment.NewLine + "Quest Successfully completed!";
				currentQuest.DoSuccess (CurrentSit.Description);
				currentQuest.Dispose ();
				this.OnQuestSuccess ();
				StaticInfoPopup.Terminate ();
				canvas.SetActive (false);
				// For example, on day 4 a quest with Duration 3 moves the counter to 7, and its
				// articles are dated 7.
				ElapseDays = currentQuest.Duration;
				diary.AddQuestResult (
					new QuestResult () { 
						Title = currentQuest.Title, 
						Description = CurrentSit.Description, 
						Result = Quest.State.SUCCEEDED, 
						QuestUUID = currentQuest.UUID, 
						NodeId = CurrentSit.NodeId, 
						IsAltDesc = CurrentSit.AltDescriptionCheck.Count > 0 && CurrentSit.AltDescriptionCheck.Evaluate ()
					}
				);
				this.showSpecial = true;
				// write stactic text, then dinamic text
				for (int i = 0; i < articles.Count; i++) {
					articles [i].Day = _elapsedDay;
					bulletin.WriteArticle (articles [i]);
				}
				articles.Clear ();
			}
			else if (CurrentSit.State == Situation.SituationType.FAILURE) {
				CombatUI.SetBool ("isFight", false);
				EmptyOptions ("FAIL!", Color.red);
				interactionDescription.text = interactionDescription.text + System.Environment.NewLine + "Quest failed!";
				currentQuest.DoFail (CurrentSit.Description);
				currentQuest.Dispose ();
				this.OnQuestFail ();
				StaticInfoPopup.Terminate ();
				canvas.SetActive (false);
				ElapseDays = currentQuest.Duration;
				diary.AddQuestResult (
					new QuestResult () { 
						Title = currentQuest.Title, 
						Description = CurrentSit.Description, 
						Result = Quest.State.FAILED, 
						QuestUUID = currentQuest.UUID, 
						NodeId = CurrentSit.NodeId,
						IsAltDesc = CurrentSit.AltDescriptionCheck.Count > 0 && CurrentSit.AltDescriptionCheck.Evaluate()
						}
				);
				this.showSpecial = true;
				for (int i = 0; i < articles.Count; i++) {
					articles [i].Day = _elapsedDay;
					bulletin.WriteArticle (articles [i]);
				}
				articles.Clear ();
			}
			else if (CurrentSit.State == Situation.SituationType.DIE) {
				CombatUI.SetBool ("isFight", false);
				EmptyOptions ("DEAD!", Color.red);
				interactionDescription.text = interactionDescription.text + System.Environment.NewLine + "You are dead as sh*t!";
				currentQuest.DoDie (CurrentSit.Description);
				currentQuest.Dispose ();
				this.OnPlayerDying ();
				StaticInfoPopup.Terminate ();
				canvas.SetActive (false);
				showSpecial = true;
				articles.Clear ();
			}
			else {
				// posiciona os botões de acordo com a quantidade de interações disponíveis
				opt0.transform.localPosition = optTs [0];
				opt1.transform.localPosition = optTs [1];
				opt2.transform.localPosition = optTs [2];
				opt3.transform.localPosition = optTs [3];
				DebugInteractionIds [0].transform.localPosition = DebugInteractionIdsPos [0];
				DebugInteractionIds [1].transform.localPosition = DebugInteractionIdsPos [1];
				DebugInteractionIds [2].transform.localPosition = DebugInteractionIdsPos [2];
				DebugInteractionIds [3].transform.localPosition = DebugInteractionIdsPos [3];
				DisplayButton (opt0, 0);
				DisplayButton (opt1, 1);
				DisplayButton (opt2, 2);
				DisplayButton (opt3, 3);
				int c = 0;
				int d = 3;
				// Available buttons fill slots from 0 upward, in order; unavailable ones take
				// slots from 3 downward and are hidden. With only options 0 and 2 available, opt0
				// goes to slot 0, opt1 to slot 3, opt2 to slot 1 and opt3 to slot 2.
				for (int i = 0; i < 4; i++) {
					if (!CurrentSit.IsInteractionAvailable (i)) {
						btns [i].transform.localPosition = optTs [d]; // puts unused button out of screen
						DebugInteractionIds [i].transform.localPosition = DebugInteractionIdsPos [d];
						btns [i].gameObject.SetActive (false);
						d--;
					}
					else {
						btns [i].transform.localPosition = optTs [c]; // puts used button in one new spot after the other
						DebugInteractionIds [i].transform.localPosition = DebugInteractionIdsPos [c];
						c++;
					}
				}
				intersKeyboard.BlurUI ();
			}
		}

		/// <summary>
		/// Restarts the current quest by its UUID and plays it again. Unlike StartQuest, it neither
		/// activates the canvas nor raises QuestStart.
		/// </summary>
		public void RestartQuest () {
			this.currentQuest = questManager.RestartQuest (this.currentQuest.UUID);
			Play ();
		}

		/// <summary>
		/// The keypad * key shows or hides the debug labels.
		/// </summary>
		void Update () {
			// Debug Labels
			if (Input.GetKeyDown (KeyCode.KeypadMultiply)) {
				this.DebugLabels.SetActive (!this.DebugLabels.activeSelf);
			}
		}

		/// <summary>
		/// The index must be set first, because LoadProgress reads ProfileManager.Data for the
		/// chosen profile.
		/// </summary>
		public void SelectProfile (int profile) {
			ProfileManager.CurrProfileIndex = profile;
			LoadProgress ();
		}

		/// <summary>
		/// Ends the quest session and refreshes the skill button, since a finished quest may have
		/// changed the player's eligibility.
		/// </summary>
		public void EndQuest () {
			achievementMgr.Terminate ();
			GameManager.Questing = false;
			this.SetCommonerSkillButton ();
		}

		/// <summary>
		/// Shows the progress icon in the interface
		/// </summary>
		void ShowProgressIcon () {
			// Stopping any pending hide lets each save restart the 3 s timer. StopCoroutine with a
			// string stops only coroutines started by name, which is how every HideProgressIcon
			// call here starts it.
			this.StopCoroutine ("HideProgressIcon");
			this.SavingIcon.SetActive (true);
		}

		/// <summary>
		/// Hides the progress icon in the interface
		/// </summary>
		System.Collections.IEnumerator HideProgressIcon () {
			// Keeps the saving icon visible for 3 s after the last save or load.
			yield return new WaitForSeconds (3f);
			this.SavingIcon.SetActive (false);
		}
	}

}
