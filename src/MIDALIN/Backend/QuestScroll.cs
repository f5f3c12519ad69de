/*
 * Drives one scroll object on the board and fills a single panel that every scroll shares. The
 * static fields hold that shared UI and the sprite and mesh pools, and they must be assigned
 * before any scroll is created, because Awake reads PanelContainer. When QuestBoard adds this
 * component, Awake runs at once and caches the panel's widgets. InitQuestScroll then fixes the
 * scroll's background sprite, and Display later writes the quest into the panel, overwriting
 * whatever the previous scroll showed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MIDALIN.Backend
{
	public class QuestScroll : MonoBehaviour
	{
		/// <summary>
		/// Maps a quest UUID to the languages for which the alert notice stays hidden; see Display.
		/// </summary>
		public static Dictionary<Guid, List<Language>> tempAlert = new Dictionary<Guid, List<Language>>();
		public static GameObject tempAlertNotice;
		public static GameObject PanelContainer;
		public static GameObject[] ButtonsToHide;
		public static GameObject[] Meshes;
		public static bool Immersive;

		public Quest AssociatedQuest { get; set; }

		public static Sprite[] FactionSprites;
		public static Image QuestScrollUI;

		public static Sprite[] BaseQuestScrollsImg;
		public static Sprite UrgentQuestScrollImg;
		private Sprite currentImg;

		private GameObject panel;
		private Text title;
		private Text description;
		private Text reward;
		private GameObject typeH1;
		private Text type;
		private GameObject urgencyH1;
		private Text urgency;
		private GameObject durationH1;
		private Text duration;
		private GameObject difficultyH1;
		private Text difficulty;
		private Scrollbar scrollbar;
		private Image emblem;

		private QuestScrollMouseEvent questScrollMouseEvent;

		private void Awake()
		{
			// The hover handlers below rely on this component, which must already be on the object
			// when this one is added.
			this.questScrollMouseEvent = GetComponent<QuestScrollMouseEvent>();

			// Tilts each scroll by a random angle between -45 and 45 degrees about the z axis.
			transform.Rotate(Vector3.forward, UnityEngine.Random.Range(-45f, 45f));

			// Widgets are found by path under the container's first child, so renaming or moving
			// any of them in the scene breaks these lookups.
			this.panel = PanelContainer.transform.GetChild(0).gameObject;
			this.title = panel.transform.Find("title").GetComponent<Text>();
			this.emblem = panel.transform.Find("img_FactionEmblem").GetComponent<Image>();
			this.description = panel.transform.Find("pnl_description/ScrollRect/Content/description").GetComponent<Text>();
			this.reward = panel.transform.Find("pnl_description/ScrollRect/Content/reward").GetComponent<Text>();
			this.typeH1 = panel.transform.Find("pnl_description/ScrollRect/Content/TypeH1").gameObject;
			this.type = panel.transform.Find("pnl_description/ScrollRect/Content/type").GetComponent<Text>();
			this.urgencyH1 = panel.transform.Find("pnl_description/ScrollRect/Content/UrgencyH1").gameObject;
			this.urgency = panel.transform.Find("pnl_description/ScrollRect/Content/urgency").GetComponent<Text>();
			this.durationH1 = panel.transform.Find("pnl_description/ScrollRect/Content/DurationH1").gameObject;
			this.duration = panel.transform.Find("pnl_description/ScrollRect/Content/duration").GetComponent<Text>();
			this.difficultyH1 = panel.transform.Find("pnl_description/ScrollRect/Content/DifficultyH1").gameObject;
			this.difficulty = panel.transform.Find("pnl_description/ScrollRect/Content/difficulty").GetComponent<Text>();
			this.scrollbar = panel.transform.Find("pnl_description/ScrollBar").GetComponent<Scrollbar>();
		}

		public void InitQuestScroll(Quest quest)
		{
			this.AssociatedQuest = quest;

			// Urgency value 2 always gets the urgent sprite. Any other value draws a base sprite
			// at random once per scroll, so reopening the scroll shows the same image.
			if (quest.Urgency.SelectedValue == 2)  // if urgent
			{
				currentImg = UrgentQuestScrollImg;
			}
			else
			{
				currentImg = BaseQuestScrollsImg[UnityEngine.Random.Range(0, BaseQuestScrollsImg.Length)];
			}
		}

		public void MoveTo(Vector3 position)
		{
			transform.position = position;
		}

		public void Display()
		{
			// The notice is shown unless the quest's UUID has an entry that lists the current
			// language.
			tempAlertNotice.SetActive(!tempAlert.ContainsKey(AssociatedQuest.UUID) || !tempAlert[AssociatedQuest.UUID].Contains(Locale.CurrentLanguage));

			QuestScrollUI.sprite = currentImg;

			for (int i = 0; i < ButtonsToHide.Length; i++)
			{
				ButtonsToHide[i].SetActive(false);
			}

			// The panel is shared, so the scroll position is reset rather than kept from the
			// previous quest.
			scrollbar.value = 1.0f;

			// Paste info
			emblem.sprite = FactionSprites[AssociatedQuest.Giver.SelectedValue];
			title.text = AssociatedQuest.Title;
			description.text = AssociatedQuest.Description;

			// With a description "Gold" and a reward that prints as 50, the text becomes "Gold", a
			// newline, then "50"; with an empty description only "50" remains.
			if (AssociatedQuest.RewardDescription != string.Empty)
			{
				reward.text = AssociatedQuest.RewardDescription + System.Environment.NewLine;
			}
			else
			{
				reward.text = string.Empty;
			}

			reward.text += AssociatedQuest.Reward.ToString();

			PanelContainer.SetActive(true);

			// Immersive mode hides the type, urgency, duration and difficulty rows. Otherwise they
			// are shown and filled with labels translated through Locale._, with the duration
			// shown as its number followed by the translated "Days".
			if (!Immersive)
			{
				this.typeH1.SetActive(true);
				this.type.gameObject.SetActive(true);
				this.urgencyH1.SetActive(true);
				this.urgency.gameObject.SetActive(true);
				this.durationH1.SetActive(true);
				this.duration.gameObject.SetActive(true);
				this.difficultyH1.SetActive(true);
				this.difficulty.gameObject.SetActive(true);

				type.text = Locale._(AssociatedQuest.Type.SelectedLabel);
				urgency.text = Locale._(AssociatedQuest.Urgency.SelectedLabel);
				duration.text = AssociatedQuest.Duration + " " + Locale._("Days");
				difficulty.text = Locale._(AssociatedQuest.Difficulty.SelectedLabel);
			}
			else
			{
				this.typeH1.SetActive(false);
				this.type.gameObject.SetActive(false);
				this.urgencyH1.SetActive(false);
				this.urgency.gameObject.SetActive(false);
				this.durationH1.SetActive(false);
				this.duration.gameObject.SetActive(false);
				this.difficultyH1.SetActive(false);
				this.difficulty.gameObject.SetActive(false);
			}
		}

		private void OnMouseEnter()
		{
			this.questScrollMouseEvent.Select();
		}

		private void OnMouseExit()
		{
			this.questScrollMouseEvent.Deselect();
		}
	}

}
