using UnityEngine;

namespace MIDALIN.Backend
{
	/// <summary>
	/// Hover highlight of a quest scroll on the board.
	/// </summary>
	public class QuestScrollMouseEvent : MonoBehaviour
	{
		public GameObject Highlight;

		public void Select()
		{
			Highlight.SetActive(true);
		}

		public void Deselect()
		{
			Highlight.SetActive(false);
		}
	}
}
