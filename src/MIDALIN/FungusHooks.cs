/*
 * Connects game events from the GameManager, QuestManager, Player, options and locale to Fungus
 * flowcharts and Unity UI elements. Awake subscribes the handlers. Most UI refresh methods look up
 * a named block on UtilsFlowchart, overwrite its commands by index and execute it, so each block's
 * command order is a fixed contract with this code. Quest start stores gold and attributes in
 * startValues. On quest success or failure, DisplayRecap runs the Recapping coroutine, which
 * compares current values with that snapshot and then shows the unlocks queued during the quest.
 * Incoming damage, fight rounds and death presentation are handled here as well.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using Fungus;
using MIDALIN;
using MIDALIN.Proxy;
using MIDALIN.Backend;
using MIDALIN.Entity;
using MIDALIN.GUI;

namespace MIDALIN
{
	/// <summary>
	/// Awake uses GetComponent for GameManager and QuestManager, so this component must sit on the
	/// same GameObject as both.
	/// </summary>
	public class FungusHooks : MonoBehaviour
	{
		/// <summary>
		/// QuestFlowchart receives quest lifecycle messages and the daytime and ambient_clip
		/// variables; UtilsFlowchart holds the UI update blocks and the animation message handlers.
		/// </summary>
		public Fungus.Flowchart QuestFlowchart;
		public Fungus.Flowchart UtilsFlowchart;

		 //UI Elems
		public Animator UnlockAnimator;
		public UnityEngine.UI.Text UnlockTitle;
		public UnityEngine.UI.Image UnlockImage;
		public UnityEngine.UI.Text UnlockText;
		public UnityEngine.UI.Text UnlockDescr;
		public GameObject BtnContinue;
		public UnityEngine.UI.Text RecapDescription;
		public UnityEngine.UI.Text DeathDescription;
		public UnityEngine.UI.Text RecapReward;
		public UnityEngine.UI.Text Days;
		
		private Player player;
		private GameManager gameManager;
		private QuestManager questManager;
		
		/// <summary>
		/// Alternates between 0 and 1 across fights to choose an attack or a hit animation.
		/// </summary>
		private int fightAnimIndex;
		public Animator damageUI;
		
		/// <summary>
		/// Grows by one per fight and is taken modulo bloodStains.Length, so the stains are used in
		/// rotation; it is never reset.
		/// </summary>
		private int bloodStainIndex;
		public Animator[] bloodStains;

		/// <summary>
		/// Recapping uses indices 0 to 2 for attribute differences, 3 to 16 for social deltas and
		/// 17 for gold, so at least 18 entries are required.
		/// </summary>
		public GameObject[] RecapTexts;
		public UnityEngine.UI.Button EndRecap;

		public GameObject[] RepuRelaBars;
		public GameObject GoldRecap;

		/// <summary>
		/// These arrays are indexed by race or background id when an unlock is shown; ultimates use
		/// the background count because each ultimate id is a background index.
		/// </summary>
		public Sprite[] RaceUnlockSprites = new Sprite[Race.Races.Length];
		public Sprite[] BackgroundUnlockSprites = new Sprite[Background.Backgrounds.Length];
		public Sprite[] UltimateUnlockSprites = new Sprite[Background.Backgrounds.Length];
		
		public UnityEngine.UI.Text TxtRenownLevel;
		
		/// <summary>
		/// Holds the keys gold, power, wit and cunning, which are written in
		/// gameManager_QuestStart; DisplayRecap and Recapping read them and throw
		/// KeyNotFoundException if no quest has started yet.
		/// </summary>
		private Dictionary<string, int> startValues = new Dictionary<string, int>();
		
		public GameObject InteractionToDeath;
		
		public GameObject[] UltimateSidePanelIcons;

		/// <summary>
		/// Indexed by the selected quest's Location.SelectedValue, so that value must be below the
		/// array length.
		/// </summary>
		public Transform[] locations = new Transform[18];

		[HeaderAttribute("AttrTips")]
		public UnityEngine.UI.Text[] PowerTips;
		public UnityEngine.UI.Text[] WitTips;
		public UnityEngine.UI.Text[] CunningTips;
		public UnityEngine.UI.Text LblPowerSideStats, LblWitSideStats, LblCunningSideStats;
		/// <summary>
		/// Sets how many tip labels per attribute UpdateAttribs fills, so each tips array needs at
		/// least this many entries.
		/// </summary>
		private int attrTipsAmount = 2;

		/// <summary>
		/// GameManager.StaticPlayerInstance must already exist here. OnInteractionLeave is assigned
		/// with = and not +=, so it replaces any handler set earlier. Player.Dying is routed to the
		/// same handler as GameManager.PlayerDying.
		/// </summary>
		void Awake()
		{
			gameManager = GetComponent<GameManager>();
			questManager = GetComponent<QuestManager>();
			player = GameManager.StaticPlayerInstance;

			OptionsManager.CamMovChange += OptionsManager_CamMovChange;

			Locale.LanguageChanged += Locale_LanguageChanged;
			
			gameManager.QuestStart += gameManager_QuestStart;

			gameManager.QuestSuccess += FungusHooks_QuestSuccess;
			gameManager.QuestFail += gameManager_QuestFail;
			
			gameManager.PlayerFighting += gameManager_PlayerFighting;
			gameManager.PlayerDying += gameManager_PlayerDying;
			gameManager.PlayerReceivingDamage += gameManager_PlayerReceivingDamage;

			gameManager.OnInteractionLeave = HandleLeaveSituation;
			
			gameManager.DayElapsing += gameManager_DayElapsing;
			gameManager.OnLoadProgress += gameManager_OnLoadProgress;
			
			questManager.GameEnd += this.EndGame;
			
			player.GoldChange += player_GoldChange;
			player.CurrentHPChange += player_CurrentHPChange;
			player.PropertiesInvalidate += player_PropertiesInvalidate;

			player.UltimateUnlocking += player_UltimateUnlocking;
			player.RaceUnlocking += player_RaceUnlocking;
			player.BackgroundUnlocking += player_BackgroundUnlocking;
			player.Invalidating += player_Invalidating;
			player.Dying += gameManager_PlayerDying;
			
			Days.text = gameManager.ElapseDays.ToString();
			
			// Rewinds the unlock panel that Recapping leaves visible after its last unlock, so the
			// next recap starts from the reset state.
			EndRecap.transform.GetComponent<Button>().onClick.AddListener(() => 
			{
				UnlockAnimator.SetTrigger("reset");
				UnlockText.text = string.Empty;
				UnlockText.transform.parent.gameObject.SetActive(false);
			});
		}

		/// <summary>
		/// Reruns the full refresh so every localized label is rebuilt in the new language.
		/// </summary>
		void Locale_LanguageChanged (object pre, object current)
		{
			player_Invalidating();
		}

		/// <summary>
		/// Acts only during a quest. It rewrites the CameraMovement block's command 0 (the animator
		/// bool), command 1 (MoveTo) and command 2 (RotateTo) to the current quest location, then
		/// runs the block.
		/// </summary>
		void OptionsManager_CamMovChange(bool moving)
		{
			if(GameManager.Questing)
			{
				Block camMvmt = UtilsFlowchart.FindBlock("CameraMovement");
				if(!moving)
					((SetAnimBool)camMvmt.commandList[0]).value = new BooleanData(false);
				else
					((SetAnimBool)camMvmt.commandList[0]).value = new BooleanData(true);

				((MoveTo)camMvmt.commandList[1]).toTransform = locations[gameManager.GetSelectedQuest().Location.SelectedValue];
				((RotateTo)camMvmt.commandList[2]).toTransform = locations[gameManager.GetSelectedQuest().Location.SelectedValue];
				camMvmt.Execute();
			}
		}
		
		void gameManager_DayElapsing(int obj)
		{
			Days.text = gameManager.ElapseDays.ToString();
		}
		
		/// <summary>
		/// Full refresh of every side panel; PropertiesInvalidate runs a smaller subset that leaves
		/// relations, reputation and ultimate icons untouched.
		/// </summary>
		void player_Invalidating()
		{
			UpdateAttribs();
			UpdateHP();
			UpdateDamage();
			UpdateGold();
			UpdateRelationsUI();
			UpdateCreationRelationsUI();
			UpdateReputationUI();
			UpdateTrinket();
		}
		
		/// <summary>
		/// Unlock events are recorded only during a quest and are drained in first-in, first-out
		/// order by Recapping after the stat recap.
		/// </summary>
		private struct Unlock { public int id; public UnlockType unlockType; }
		private enum UnlockType { RACE, BACKGROUND, ULTIMATE }
		private List<Unlock> currentUnlocks = new List<Unlock>();

		void player_BackgroundUnlocking(int index)
		{
			if(GameManager.Questing)
				currentUnlocks.Add(new Unlock(){id=index, unlockType=UnlockType.BACKGROUND});
		}

		void player_RaceUnlocking(int index)
		{
			if(GameManager.Questing)
				currentUnlocks.Add(new Unlock(){id=index, unlockType=UnlockType.RACE});
		}

		void player_UltimateUnlocking(int index)
		{
			if(GameManager.Questing)
				currentUnlocks.Add(new Unlock(){id=index, unlockType=UnlockType.ULTIMATE});
		}
		
		void player_PropertiesInvalidate()
		{
			UpdateAttribs();
			UpdateDamage();
			UpdateTrinket();
			UpdateGold();
			UpdateHP();
		}
		
		void player_CurrentHPChange ()
		{
			UpdateHP();
		}
		
		void UpdateAttribs()
		{
		LblPowerSideStats.text = player.Physical.ToString();
		LblWitSideStats.text = player.Mental.ToString();
		LblCunningSideStats.text = player.Social.ToString();

		for(int i=0; i<attrTipsAmount; i++)
		{
			PowerTips[i].text = player.PhysicalToStr;
			WitTips[i].text = player.MentalToStr;
			CunningTips[i].text = player.SocialToStr;
		}
		}

		/// <summary>
		/// A negative HP is clamped to 0 so neither the label nor the bar goes below zero. For
		/// example, 15 of 60 HP gives the text "15/60" and a y scale of 0.25, with the x scale
		/// fixed at 0.7.
		/// </summary>
		void UpdateHP()
		{
			int currHP = player.CurrentHP < 0 ? 0 : player.CurrentHP;
			Block block = UtilsFlowchart.FindBlock("UpdateUI_HP");
			((SetText)block.commandList[0]).text = new StringData(currHP + "/" + player.HPMax);
			float scaleFactor = (float)currHP/player.HPMax;
			((ScaleTo)block.commandList[1]).toScale = new Vector3(0.7f, scaleFactor, 1);
			UtilsFlowchart.ExecuteBlock(block);
		}

		void UpdateDamage()
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_Damage");
			((SetText)block.commandList[0]).text = new StringData(player.Damage.ToString());
			UtilsFlowchart.ExecuteBlock(block);
		}

		/// <summary>
		/// Writes the same gold value to both text commands. It shows no popup and leaves
		/// lastGoldValue unchanged.
		/// </summary>
		void UpdateGold()
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_Gold");
			((SetText)block.commandList[0]).text = new StringData(player.Gold.ToString());
			((SetText)block.commandList[1]).text = new StringData(player.Gold.ToString());
			UtilsFlowchart.ExecuteBlock(block);
		}

		/// <summary>
		/// During a quest this shows a popup with the change since lastGoldValue. For example, a
		/// previous value of 40 and a new value of 55 show "15" as a gain. The new value then
		/// becomes the baseline.
		/// </summary>
		void UpdateGold(int value)
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_Gold");
			((SetText)block.commandList[0]).text = new StringData(value.ToString());
			((SetText)block.commandList[1]).text = new StringData(value.ToString());
			UtilsFlowchart.ExecuteBlock(block);
			if(GameManager.Questing)
				GameManager.StaticInfoPopup.ShowPanel(InfoPopup.PopupType.GOLD, (value - lastGoldValue).ToString(), (value - lastGoldValue) > 0);

			lastGoldValue = value;
		}

		/// <summary>
		/// Baseline for gold popups; gameManager_QuestStart resets it to the gold held at quest
		/// start.
		/// </summary>
		private int lastGoldValue;

		/// <summary>
		/// One icon per background index, shown only if that background's ultimate is unlocked.
		/// </summary>
		void UpdateUltimatesUI()
		{
			for(int i=0; i<Background.Backgrounds.Length; i++)
			{
				UltimateSidePanelIcons[i].SetActive(player.IsUltimateUnlocked(i));
			}
		}
		
		/// <summary>
		/// Commands come in pairs per background: index 2i is the label and 2i+1 is the bar. The
		/// relation is clamped to the range 0 to 68 and used directly as the bar's y scale, so 80
		/// becomes 68 and -5 becomes 0.
		/// </summary>
		void UpdateRelationsUI()
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_Relations");
			for (int i = 0; i < Background.Backgrounds.Length; i++)
			{
				int relaValue = player.Relation(i);
				((SetText)block.commandList[i * 2]).text = new StringData(Locale._(Background.Factions[i]) + ": " + relaValue);
				((ScaleTo)block.commandList[i * 2 + 1]).toScale = new Vector3(0.6f, relaValue < 0 ? 0 : relaValue>68?68:relaValue, 1);
			}
			UtilsFlowchart.ExecuteBlock(block);
			UpdateUltimatesUI();
		}
		
		/// <summary>
		/// Same mapping as UpdateRelationsUI but on the character creation block, and it does not
		/// refresh the ultimate icons.
		/// </summary>
		void UpdateCreationRelationsUI()
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_CreationRelation");
			for (int i = 0; i < Background.Backgrounds.Length; i++)
			{
				int relaValue = player.Relation(i);
				((SetText)block.commandList[i * 2]).text = new StringData(Locale._(Background.Factions[i]) + ": " + relaValue);
				((ScaleTo)block.commandList[i * 2 + 1]).toScale = new Vector3(0.6f, relaValue < 0 ? 0 : relaValue > 68 ? 68 : relaValue, 1);
			}
			UtilsFlowchart.ExecuteBlock(block);
		}

		/// <summary>
		/// Uses seven commands in a fixed order. The renown bar goes through Player.BarLength;
		/// Fame, Morality and Loyalty are clamped to plus or minus BalancedBarLimit; Loyalty is
		/// shown under the Honor label. Integer division gives the renown level, so 250 renown with
		/// a divisor of 100 shows level 3. Recapping parses this label to detect a level change.
		/// </summary>
		void UpdateReputationUI()
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_Reputations");
			((SetText)block.commandList[0]).text = new StringData(Locale._("Renown") + ": " + player.Renown + Environment.NewLine + Locale._("Fame") + ": " + player.Fame);
			((ScaleTo)block.commandList[1]).toScale = new Vector3(1, Player.BarLength(player.Renown, Player.RenownDivisor, Player.RenownBarLimit), 1);
			((ScaleTo)block.commandList[2]).toScale = new Vector3(1, player.Fame > Player.BalancedBarLimit ? Player.BalancedBarLimit : player.Fame < -Player.BalancedBarLimit ? -Player.BalancedBarLimit : player.Fame , 1);
			((SetText)block.commandList[3]).text = new StringData(Locale._("Morality") + ": " + player.Morality);
			((ScaleTo)block.commandList[4]).toScale = new Vector3(.6f, player.Morality > Player.BalancedBarLimit ? Player.BalancedBarLimit : 
			                                                               player.Morality < -Player.BalancedBarLimit ? -Player.BalancedBarLimit : player.Morality, 1);
			((SetText)block.commandList[5]).text = new StringData(Locale._("Honor") + ": " + player.Loyalty);
			((ScaleTo)block.commandList[6]).toScale = new Vector3(.6f, player.Loyalty > Player.BalancedBarLimit ? Player.BalancedBarLimit : 
			                                                             player.Loyalty < -Player.BalancedBarLimit ? -Player.BalancedBarLimit : player.Loyalty, 1);
			UtilsFlowchart.ExecuteBlock(block);
			TxtRenownLevel.text = ((player.Renown / Player.RenownDivisor) + 1).ToString();
		}

		void UpdateTrinket()
		{
			Block block = UtilsFlowchart.FindBlock("UpdateUI_Trinket");
			if(player.Trinket != null)
				((SetText)block.commandList[0]).text = new StringData(Locale._(player.Trinket.Name));
			else
				((SetText)block.commandList[0]).text = new StringData("-");

			UtilsFlowchart.ExecuteBlock(block);
		}

		#region questing methods
		/// <summary>
		/// Refreshes the panels, restores HP and stores the starting values for the recap. The
		/// chained assignment also sets lastGoldValue, so gold popups during the quest are measured
		/// from the starting gold.
		/// </summary>
		void gameManager_QuestStart()
		{
			UpdateAttribs();
			UpdateDamage();
			UpdateTrinket();
			UpdateGold();

			player.RestoreHP();

			startValues["gold"] = (lastGoldValue = player.Gold);
			startValues["power"] = player.Physical;
			startValues["wit"] = player.Mental;
			startValues["cunning"] = player.Social;
		}

		/// <summary>
		/// Whether saved data has a character entry decides the playing flag and whether the
		/// continue button is shown.
		/// </summary>
		public void CheckProgress()
		{
			if(ProfileManager.Data["char"] != null)
			{
				UtilsFlowchart.SetBooleanVariable("playing", true);
				BtnContinue.SetActive(true);
			}
			else
			{
				UtilsFlowchart.SetBooleanVariable("playing", false);
				BtnContinue.SetActive(false);
			}
		}

		/// <summary>
		/// Does nothing when the save has no character entry.
		/// </summary>
		void gameManager_OnLoadProgress()
		{
			if(ProfileManager.Data["char"] != null)
			{
				UtilsFlowchart.SetBooleanVariable("playing", true);
				Days.text = gameManager.ElapseDays.ToString();
				player.DoInvalidate();
			}
		}
		#endregion

		/// <summary>
		/// Rejects enums other than Animation. A value of 0 means no animation, and values above 4
		/// match no case and do nothing.
		/// </summary>
		void PlayAnim(CustomEnum anim)
		{
			if(anim.Id != EnumManager.Get("Animation").Id)
				throw new Exception("Enumeration is not Animation");

			switch(anim.SelectedValue)
			{
			case 0:
				return;
			case 1: //Attack
				UtilsFlowchart.SendFungusMessage("attack_anim");
				PlayAttackAudioClip();
				break;
			case 2: //Hit
				UtilsFlowchart.SendFungusMessage("hit_anim");
				PlayHitAudioClip();
				break;
			case 3: //Victory
				UtilsFlowchart.SendFungusMessage("victory_anim");
				break;
			case 4: //Defeat
				UtilsFlowchart.SendFungusMessage("fail_anim");
				break;
			}
		}

		void HandleLeaveSituation(Interaction i, bool success)
		{
			if(success)
				PlayAnim(i.SuccAnimation);
			else
				PlayAnim(i.FailAnimation);
		}
		
		/// <summary>
		/// Damage is reduced by DamageReductionBeta, then by 2 more if the matching ultimate is
		/// unlocked (trap 4, magic 1, fight 6), and is never below 1. For example, 5 trap damage
		/// with a reduction of 2 and ultimate 4 gives 1. Other damage types use the fight popup
		/// with no extra reduction.
		/// </summary>
		void gameManager_PlayerReceivingDamage(int damage, AEntity.DamageType type)
		{
			int finalDamage = damage - player.DamageReductionBeta;
			InfoPopup.PopupType infoPopupType = InfoPopup.PopupType.DMG_FIG;
			switch(type)
			{
				case AEntity.DamageType.TRAP:
					infoPopupType = InfoPopup.PopupType.DMG_TRA;
					if(player.IsUltimateUnlocked(4))
						finalDamage -= 2;
					break;
				case AEntity.DamageType.MAGIC:
					infoPopupType = InfoPopup.PopupType.DMG_MAG;
					if(player.IsUltimateUnlocked(1))
						finalDamage -= 2;
					break;
				case AEntity.DamageType.FIGHT:
					infoPopupType = InfoPopup.PopupType.DMG_FIG;
					if(player.IsUltimateUnlocked(6))
						finalDamage -= 2;
					break;
					default:
					break;
			}	
			if(finalDamage < 1)
				finalDamage = 1;					
			
			GameManager.StaticInfoPopup.ShowPanel(infoPopupType, finalDamage.ToString(), false);
			// Checks HP before ReceiveDamage runs, so the death overlay starts for the blow that
			// will kill the player.
			if(player.CurrentHP - finalDamage <= 0)
			{
				StartCoroutine(ShowInteractionToDeath());
			}
			
			UtilsFlowchart.SendFungusMessage("hit_anim");
			player.ReceiveDamage(finalDamage, type);
		}
		
		/// <summary>
		/// HP at or below 0 gives the generic death text. Otherwise the sender is cast to Quest and
		/// its ResultMessage explains the death. The Dead message then opens the recap.
		/// </summary>
		void gameManager_PlayerDying(object sender, EventArgs e)
		{
			GameManager.StaticInfoPopup.Terminate();
			
			//Play character's death animation
			UtilsFlowchart.SendFungusMessage("death_anim");

			if(player.CurrentHP <= 0)
				DeathDescription.text = Locale._("You used to be an adventurer but: You Died! Be careful with your next adventurer.");
			else
				DeathDescription.text = (sender as Quest).ResultMessage;
			//Show recap window with updated information
			QuestFlowchart.SendFungusMessage("Dead");
		}
		
		void gameManager_PlayerFighting(object sender, EventArgs e)
		{
			StartCoroutine(DoFight(sender as Fight));
		}
		
		/// <summary>
		/// Weapon types other than the four listed play no sound.
		/// </summary>
		void PlayAttackAudioClip()
		{
			if(player.Weapon.Category.Type == WeaponType.Slash)
				AudioClipManager.Play(SoundSource.SFX, "attack_slash");
			else if(player.Weapon.Category.Type == WeaponType.Blunt)
				AudioClipManager.Play(SoundSource.SFX, "attack_blunt");
			else if(player.Weapon.Category.Type == WeaponType.Pierce)
				AudioClipManager.Play(SoundSource.SFX, "attack_pierce");
			else if(player.Weapon.Category.Type == WeaponType.Magic)
				AudioClipManager.Play(SoundSource.SFX, "attack_magic");
		}

		/// <summary>
		/// Any gender label other than exactly "male" plays the female clip.
		/// </summary>
		void PlayHitAudioClip()
		{
			if(player.Gender.SelectedLabel.Equals("male"))
				AudioClipManager.Play(SoundSource.SFX, "hit_male");
			else
				AudioClipManager.Play(SoundSource.SFX, "hit_female");
		}
		
		/// <summary>
		/// Contains no yield that waits, so a fight resolves within a single frame.
		/// </summary>
		IEnumerator DoFight(Fight fight)
		{
			if(fight.IsFightValid() == true)
			{
				Enemy enemy = fight.EnemyFought;
				int playerDamage, enemyDamage;
				// Per-round damage is computed once and reused for every round.
				fight.ComputeDamages(player, out playerDamage, out enemyDamage);
				
				Enemy.Condition initialCondition = enemy.CurrentCondition;
				// Rounds continue until the enemy is dead, the player is down or the enemy's
				// condition changes from its starting value. The player takes damage before the
				// enemy in each round.
				while(enemy.CurrentCondition != Enemy.Condition.DEAD
					&& player.CurrentHP > 0
					&& enemy.CurrentCondition == initialCondition )
				{
					player.ReceiveDamage(enemyDamage, AEntity.DamageType.FIGHT);
					enemy.ReceiveDamage(playerDamage, AEntity.DamageType.FIGHT);
				}
				
				if(player.CurrentHP <= 0)
				{
					// Returning here skips UpdateDescription and UpdateInteractions when the
					// player falls, while an invalid fight still reaches them.
					yield break;
				}

				//Play character's animation
				switch(fightAnimIndex)
				{
					case 0:
						PlayAttackAudioClip();
						UtilsFlowchart.SendFungusMessage("attack_anim");
						break;
					case 1:
						PlayHitAudioClip();
						UtilsFlowchart.SendFungusMessage("hit_anim");
						break;
				}

				damageUI.SetTrigger("damage");
				bloodStains[(bloodStainIndex++) % bloodStains.Length].SetTrigger("damage");

				fightAnimIndex++;
				if(fightAnimIndex > 1)
					fightAnimIndex = 0;
				
				// Stores the per-round damage values once each, not multiplied by the number of
				// rounds.
				StatsManager.AddValue(StatsManager.Stats.TDMG_FIGDAE, playerDamage);
				StatsManager.AddValue(StatsManager.Stats.TDMG_FIGREC, enemyDamage);
			}
			fight.UpdateDescription();
			fight.UpdateInteractions();
		}

		/// <summary>
		/// pre and current arrive boxed and are cast to int. Earned gold counts only increases
		/// during a quest, and the clamp to 0 applies to the display and to lastGoldValue.
		/// </summary>
		void player_GoldChange (object pre, object current)
		{
			// Gold gained while questing is gold earned.
			if(GameManager.Questing && (int)current > (int)pre)
				StatsManager.AddValue(StatsManager.Stats.TGOL_EAR, (int)current - (int)pre);
			if((int)current<0)current=0;
			UpdateGold((int)current);
		}
		
		private int GetFlowchartIntVar(Fungus.Flowchart fc, string key)
		{
			IntegerVariable var = fc.GetVariable<IntegerVariable>(key);
			
			return var.value;
		}
		
		private float GetFlowchartFloatVar(Fungus.Flowchart fc, string key)
		{
			FloatVariable var = fc.GetVariable<FloatVariable>(key);
			return var.value;
		}

		public void ResetSystem()
		{
			gameManager.ResetDayCounter();			
			Days.text = gameManager.ElapseDays.ToString();
		}

		public void RegisterToFungusFromMIDALINSys()
		{
			Days.text = gameManager.ElapseDays.ToString();
		}
		
		/// <summary>
		/// Returns text such as "Gold +15" followed by a newline for 55 against 40, "Gold -10" for
		/// 30 against 40 (the minus sign comes from the number after a space), and an empty string
		/// when there is no difference.
		/// </summary>
		string DiffResult(string prefix, int current, int start)
		{
			return (current - start != 0) ? 
				prefix + (current > start ? " +" : " ") + (
				          current - start) + Environment.NewLine
					: string.Empty;
		}
		
		/// <summary>
		/// With ultimate 2 unlocked, the player gains 25% of the absolute gold change, truncated,
		/// so a loss also pays a bonus: a start of 100 and a current 60 adds 10. Recapping is
		/// started by name.
		/// </summary>
		void DisplayRecap(Quest quest)
		{
			GoldRecap.SetActive(false);
			RecapDescription.text = quest.ResultMessage;
		
			if(player.IsUltimateUnlocked(2))
			{
				player.Gold += (int)(Math.Abs(player.Gold - startValues["gold"]) * 0.25f);
			}
			
			StartCoroutine("Recapping");
		}

		/// <summary>
		/// With no difference, the label is neither changed nor activated, so ResetRecapValues must
		/// have hidden it beforehand. Otherwise the label starts at scale 4, shrinks to 1 over one
		/// second, and the caller waits waitTime before the next entry.
		/// </summary>
		IEnumerator RecapDiff(GameObject go, int current, int start, float waitTime = 0.20f)
		{
			bool positive = false;
			if((current - start) > 0)
			{
				go.GetComponent<Text>().color = Color.green;
				positive = true;
			}
			else if((current - start) < 0)
			{
				go.GetComponent<Text>().color = Color.red;
			}
			else
				yield break;

			go.GetComponent<Text>().text = (positive?"+":string.Empty) + (current - start);
			go.transform.localScale = new Vector3(4f, 4f, 4f);
			go.SetActive(true);
			iTween.ScaleTo(go, new Vector3(1f, 1f, 1f), 1f);
			yield return new WaitForSeconds(waitTime);
		}

		/// <summary>
		/// Same presentation as RecapDiff, but takes an already computed delta.
		/// </summary>
		IEnumerator RecapDelta(GameObject go, int delta, float waitTime = 0.20f)
		{
			bool positive = false;
			if(delta > 0)
			{
				go.GetComponent<Text>().color = Color.green;
				positive = true;
			}
			else if(delta < 0)
			{
				go.GetComponent<Text>().color = Color.red;
			}
			else
				yield break;
			
			go.GetComponent<Text>().text = (positive?"+":string.Empty) + delta;
			go.transform.localScale = new Vector3(4f, 4f, 4f);
			go.SetActive(true);
			iTween.ScaleTo(go, new Vector3(1f, 1f, 1f), 1f);
			yield return new WaitForSeconds(waitTime);
		}

		IEnumerator Recapping()
		{
			// deltas must hold at least 14 entries. They map to RecapTexts 3 to 16, except that
			// texts 3 and 4 take deltas 0 and 1 in swapped display order.
			int[] deltas = player.InvalidateSocials();
			EndRecap.interactable = false;
			yield return new WaitForSeconds(1.5f);
			yield return StartCoroutine(RecapDiff(RecapTexts[0], player.Physical, startValues["power"], 0.20f));
			yield return StartCoroutine(RecapDiff(RecapTexts[1], player.Mental, startValues["wit"], 0.20f));
			yield return StartCoroutine(RecapDiff(RecapTexts[2], player.Social, startValues["cunning"], 0.20f));
			// Reads the renown level shown before UpdateReputationUI rewrites it, so a level up
			// can be punched.
			int oldLevel = int.Parse(TxtRenownLevel.text);
			UpdateReputationUI();
			if(int.Parse(TxtRenownLevel.text) != oldLevel)
				iTween.PunchScale(TxtRenownLevel.transform.parent.gameObject, new Vector3(3,9,1.5f), 2);

			yield return StartCoroutine(RecapDelta(RecapTexts[4], deltas[1], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[3], deltas[0], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[5], deltas[2], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[6], deltas[3], 0.25f));
			UtilsFlowchart.ExecuteBlock("BalanceBars");
			UpdateRelationsUI();
			yield return StartCoroutine(RecapDelta(RecapTexts[7], deltas[4], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[8], deltas[5], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[9], deltas[6], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[10], deltas[7], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[11], deltas[8], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[12], deltas[9], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[13], deltas[10], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[14], deltas[11], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[15], deltas[12], 0.25f));
			yield return StartCoroutine(RecapDelta(RecapTexts[16], deltas[13], 0.25f));
			if((player.Gold - startValues["gold"]) != 0)
			{
				GoldRecap.SetActive(true);
			}
			yield return StartCoroutine(RecapDiff(RecapTexts[17], player.Gold, startValues["gold"], 0.20f));

			float waitTime = 1f;
			// Each unlock fades in, and after it reaches UnlockFadeIn the loop waits the clip
			// length plus waitTime. The last unlock skips the fade out and stays on screen until
			// the EndRecap click resets it. Race and background unlocks report to the tutorial,
			// while ultimates do not.
			while(currentUnlocks.Count > 0)
			{
				switch (currentUnlocks[0].unlockType)
				{
					case UnlockType.RACE:
						waitTime = 1.75f;
						UnlockTitle.text=Locale._("New race stashed").ToUpper() + "!";
						UnlockImage.sprite = RaceUnlockSprites[currentUnlocks[0].id];
						UnlockText.text=Locale._(Race.Names[currentUnlocks[0].id]).ToUpper();
						UnlockDescr.text = string.Empty;
						GameManager.TutorialMgr.SubmitTutorialStage(MIDALIN.GUI.TutorialManager.Stage.Unlock);
						break;
					case UnlockType.BACKGROUND:
						waitTime = 1.75f;
						UnlockTitle.text=Locale._("New background stashed").ToUpper() + "!";
						UnlockImage.sprite = BackgroundUnlockSprites[currentUnlocks[0].id];
						UnlockText.text=Locale._(Background.Names[currentUnlocks[0].id]).ToUpper();
						UnlockDescr.text = string.Empty;
						GameManager.TutorialMgr.SubmitTutorialStage(MIDALIN.GUI.TutorialManager.Stage.Unlock);
						break;
					case UnlockType.ULTIMATE:
						waitTime = 3.5f;
						UnlockTitle.text=Locale._("New unlock").ToUpper() + "!";
						UnlockImage.sprite = UltimateUnlockSprites[currentUnlocks[0].id];
						UnlockText.text=Locale._("Mastery").ToUpper() + ": " + Locale._(Background.Names[currentUnlocks[0].id]).ToUpper();
						UnlockDescr.text = Locale._(Locale.UltimateDescriptions[currentUnlocks[0].id]);
						break;
				}
				UnlockAnimator.SetTrigger("fade_in");
				while(!UnlockAnimator.GetCurrentAnimatorStateInfo(0).IsName("UnlockFadeIn"))
					yield return new WaitForSeconds(0.05f);
				yield return new WaitForSeconds(UnlockAnimator.GetCurrentAnimatorStateInfo(0).length);
				yield return new WaitForSeconds(waitTime);
				currentUnlocks.RemoveAt(0);
				if(currentUnlocks.Count == 0)
					break;

				UnlockAnimator.SetTrigger("fade_out");
				while(UnlockAnimator.GetCurrentAnimatorStateInfo(0).IsName("UnlockFadeIn"))
					yield return new WaitForSeconds(0.05f);
				yield return new WaitForSeconds(UnlockAnimator.GetCurrentAnimatorStateInfo(0).length);
				yield return new WaitForSeconds(0.5f);
			}

			// The close button stays disabled for the whole sequence and is enabled only after the
			// unlocks are shown.
			iTween.PunchScale(EndRecap.gameObject,new Vector3(1,1,0),1);
			EndRecap.interactable = true;

			yield return null;
		}
		
		/// <summary>
		/// Must run before a recap, because RecapDiff and RecapDelta leave unchanged entries as
		/// they are.
		/// </summary>
		public void ResetRecapValues()
		{
			foreach(GameObject go in RecapTexts)
			{
				go.SetActive(false);
			}
		}
		
		/// <summary>
		/// The recap starts before the flowchart message, so startValues are compared while this
		/// quest's results are current.
		/// </summary>
		void FungusHooks_QuestSuccess(object sender, EventArgs e)
		{
			DisplayRecap(sender as Quest);
			QuestFlowchart.SendFungusMessage("QuestSucceeded");
		}
		
		void gameManager_QuestFail(object sender, EventArgs e)
		{
			DisplayRecap(sender as Quest);
			QuestFlowchart.SendFungusMessage("QuestFailed");
		}
		
		/// <summary>
		/// Maps the quest time to a daytime value. Unknown values fall back to 10, the same as
		/// early morning.
		/// </summary>
		public void SetQuestTime()
		{
			switch(gameManager.GetSelectedQuest().Time.SelectedValue)
			{
			case 0: //Morning
				QuestFlowchart.SetIntegerVariable("daytime", 30);
				break;
			case 1: //Afternoon
				QuestFlowchart.SetIntegerVariable("daytime", 39);
				break;
			case 2: //Early morning
				QuestFlowchart.SetIntegerVariable("daytime", 10);
				break;
			case 3: //Early evening
				QuestFlowchart.SetIntegerVariable("daytime", 21);
				break;
			default:
				QuestFlowchart.SetIntegerVariable("daytime", 10);
				break;
			}
		}
		
		/// <summary>
		/// Commands 0 and 1 of GoToLocation point at the quest location and command 2 follows the
		/// CamMov option. The ambient clip name is "ambient_" plus the lowercased location label,
		/// so Forest becomes ambient_forest.
		/// </summary>
		public void SetQuestLocation()
		{
			Block block = QuestFlowchart.FindBlock("GoToLocation");
			((MoveTo)block.commandList[0]).toTransform = locations[gameManager.GetSelectedQuest().Location.SelectedValue];
			((RotateTo)block.commandList[1]).toTransform = locations[gameManager.GetSelectedQuest().Location.SelectedValue];

			if(System.Convert.ToBoolean(OptionsManager.Options["CamMov"]))
				((SetAnimBool)block.commandList[2]).value = new BooleanData(true);
			else
				((SetAnimBool)block.commandList[2]).value = new BooleanData(false);

			QuestFlowchart.SetStringVariable("ambient_clip","ambient_" + gameManager.GetSelectedQuest().Location.SelectedLabel.ToLower());
		}
			
		/// <summary>
		/// Broadcasts to every flowchart only when no playable quests remain.
		/// </summary>
		public void EndGame()
		{
			if(!questManager.PlayableQuestsLeft)
				Flowchart.BroadcastFungusMessage("EndGame");
		}
		
		/// <summary>
		/// Resets scale and rotation first so a repeat showing starts from the same pose. After one
		/// second, once both 0.75 second tweens have ended, it destroys an iTween component left on
		/// the overlay.
		/// </summary>
		IEnumerator ShowInteractionToDeath()
		{
			InteractionToDeath.transform.localScale = Vector3.one;
			InteractionToDeath.transform.eulerAngles = new Vector3(0,0,0);
			InteractionToDeath.transform.Find("Text").GetComponent<Text>().text = gameManager.lastInteractionDescription;
			InteractionToDeath.SetActive(true);
			iTween.PunchRotation(InteractionToDeath, Vector3.one * 8, 0.75f);
			iTween.ScaleTo(InteractionToDeath, Vector3.one * 1.5f, 0.75f);
			yield return new WaitForSeconds(1f);
			Destroy(InteractionToDeath.GetComponent<iTween>());
		}

	}
}
