/*
 * Keeps one quest scroll per board region, with the scroll array indexed in parallel to the
 * collider array. Add places a new scroll in a random free slot, Pick opens a posted scroll, and
 * Discard and ClearAll destroy scroll objects and free their slots. Quests are matched by UUID,
 * and Add refuses a UUID already posted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MIDALIN.Backend
{
	public class QuestBoard
	{
		private QuestScroll[] questScrolls;
		private BoxCollider[] regions;

		/// <summary>
		/// Sizes the scroll array to the region count and disables every region collider; nothing
		/// in this class enables them again.
		/// </summary>
		public QuestBoard(BoxCollider[] regions)
		{
			this.regions = regions;
			this.questScrolls = new QuestScroll[regions.Length];

			// Initializes the colliders.
			for (int index = 0; index < regions.Length; index++)
			{
				regions[index].enabled = false;
			}
		}

		public bool IsFull()
		{
			int count = 0;

			for (int index = 0; index < questScrolls.Length; index++)
			{
				if (questScrolls[index] != null)
					count++;
			}

			return count >= regions.Length;
		}

		public bool IsEmpty()
		{
			for (int index = 0; index < questScrolls.Length; index++)
			{
				if (questScrolls[index] != null)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Retries random indices until it lands on an empty slot, so it only ends if one exists;
		/// Add calls IsFull first to ensure that.
		/// </summary>
		private int DrawRegionIndex()
		{
			int pick;

			do
			{
				pick = Random.Range(0, regions.Length);
			} while (questScrolls[pick] != null);

			return pick;
		}

		public bool Add(Quest quest)
		{
			if (IsFull())
				return false;

			// Check if quest already posted
			for (int index = 0; index < questScrolls.Length; index++)
			{
				if (questScrolls[index] != null)
				{
					if (questScrolls[index].AssociatedQuest.UUID.Equals(quest.UUID))
					{
						return false;
					}
				}
			}
			
			// Get random region
			int pick = DrawRegionIndex();

			// Scrolls land in the central 60% of the region: for a size of 10 by 4, the offset
			// from the region position runs from -3 to +3 in x and from -2 to +2 in y.
			float width = regions[pick].size.x * 0.6f;
			float height = regions[pick].size.y * 0.6f;

			GameObject scrollObject = Object.Instantiate(QuestScroll.Meshes[Random.Range(0, QuestScroll.Meshes.Length)]);
			scrollObject.transform.SetParent(regions[pick].transform, true);
			
			QuestScroll scroll = scrollObject.AddComponent<QuestScroll>();
			scroll.InitQuestScroll(quest);

			scroll.MoveTo(regions[pick].transform.position - new Vector3(width / 2, height / 2) + new Vector3(Random.Range(0, width), Random.Range(0, height)));

			questScrolls[pick] = scroll;

			return true;
		}

		/// <summary>
		/// Returns null when the slot is empty or GameManager.Traveling is set; otherwise it also
		/// opens the scroll's panel.
		/// </summary>
		public Quest Pick(int index)
		{
			if (questScrolls[index] != null && !GameManager.Traveling)
			{
				questScrolls[index].Display();
				return questScrolls[index].AssociatedQuest;
			}
			return null;
		}

		public void Discard(Quest quest)
		{
			for (int index = 0; index < regions.Length; index++)
			{
				if (questScrolls[index] != null)
				{
					if (questScrolls[index].AssociatedQuest.UUID.Equals(quest.UUID))
					{
						Object.Destroy(questScrolls[index].gameObject);
						questScrolls[index] = null;
						break;
					}
				}
			}
		}

		public void ClearAll()
		{
			for (int index = 0; index < regions.Length; index++)
			{
				if (questScrolls[index] != null)
				{
					Object.Destroy(questScrolls[index].gameObject);

					questScrolls[index] = null;
				}
			}
		}

		/// <summary>
		/// Swaps in the updated Quest object for each posted scroll whose UUID is in the list;
		/// scrolls with no match keep their old quest, and no scrolls are added or removed.
		/// </summary>
		public void SubstituteCurrentScrollsWithList(List<Quest> newQuests)
		{
			for (int i = 0; i < questScrolls.Length; i++)
			{
				if (questScrolls[i] != null)
				{
					if (newQuests.Exists(q => q.UUID.Equals(questScrolls[i].AssociatedQuest.UUID)))
					{
						questScrolls[i].AssociatedQuest = newQuests.First(q => q.UUID.Equals(questScrolls[i].AssociatedQuest.UUID));
					}
				}
			}
		}
	}
}
