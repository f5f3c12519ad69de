using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using System.Collections.Generic;

namespace MIDALIN.GUI {
	/// <summary>
	/// Responsible for every element in the in-game Guide.
	/// </summary>
	public class GuideManager : MonoBehaviour {
		/// <summary>
		/// Title and Description are locale IDs passed to Locale._. Image -1 means the entry has no
		/// image.
		/// </summary>
		private struct GuideEntry {
			public int Title;
			public int Description;
			public int Image;
			public int Group;
		}
		private List<GuideEntry> entries = new List<GuideEntry>();
		public Camera CharacterPreview;

		[Header("GUI Components")]
		public Button BtnFilterLore;
		public Button BtnFilterHelp;
		public Button BtnTemplate;
		public Scrollbar ScrollBtns;
		public Scrollbar ScrollContent;
		public Text TxtTitle;
		public Text TxtDescription;
		public Image HeaderImage;
		private GameObject ItemList;
		bool WasCameraActive;

		/// <summary>
		/// Prepare first-use refs.
		/// </summary>
		void Start() {
			// Entries are read once. Group decides whether an entry is lore or help.
			var list = CSVReader.Read("Localization/Guide");
			foreach(var e in list) {
				entries.Add(new GuideEntry {
					Title = System.Convert.ToInt32(e["Title"]),
					Description = System.Convert.ToInt32(e["Description"]),
					Image = System.Convert.ToInt32(e["Image"]),
					Group = System.Convert.ToInt32(e["Group"])
				});
			}
			// The template's parent is the container that filters fill with copies.
			ItemList = BtnTemplate.transform.parent.gameObject;
			BtnFilterLore.onClick.AddListener(PopulateLore);
			BtnFilterHelp.onClick.AddListener(PopulateHelp);
		}

		/// <summary>
		/// Opens the main Guide, containing Lore and Help messages.
		/// </summary>
		public void OpenFull() {
			// The preview's state is remembered here so Close can restore it.
			WasCameraActive = CharacterPreview.gameObject.activeSelf;
			CharacterPreview.gameObject.SetActive(false);

			BtnFilterHelp.gameObject.SetActive(true);
			BtnFilterLore.gameObject.SetActive(true);
			ScrollBtns.value = ScrollContent.value = 1;
			PopulateLore();
		}

		/// <summary>
		/// Open the simplified version of the Guide, limited to the Help topic.
		/// </summary>
		public void OpenHelp() {
			WasCameraActive = CharacterPreview.gameObject.activeSelf;
			CharacterPreview.gameObject.SetActive(false);

			// The filter buttons are hidden so only help topics can be reached.
			BtnFilterHelp.gameObject.SetActive(false);
			BtnFilterLore.gameObject.SetActive(false);
			ScrollBtns.value = ScrollContent.value = 1;
			PopulateHelp();
		}

		/// <summary>
		/// Reset the topic display.
		/// </summary>
		private void Clear() {
			foreach(Transform child in ItemList.transform) {
				// The template is kept because every new button is cloned from it.
				if(child != BtnTemplate.transform) {
					Destroy(child.gameObject);
				}
			}
			TxtDescription.text = TxtTitle.text = string.Empty;
			HeaderImage.gameObject.SetActive(false);
		}

		/// <summary>
		/// Create buttons representing lore entries.
		/// </summary>
		public void PopulateLore() {
			Clear();
			foreach(var e in entries.Where(e => e.Group == (int)Group.Lore)) {
				var newButton = Instantiate(BtnTemplate.gameObject);
				newButton.transform.localScale = Vector3.one;
				newButton.transform.position = Vector3.zero;
				// false keeps the local transform rather than world position, so the button sizes
				// itself inside the layout.
				newButton.transform.SetParent(ItemList.transform, false);
				newButton.transform.Find("Text").GetComponent<Text>().text = Locale._(e.Title);
				newButton.SetActive(true);
				newButton.GetComponent<Button>().onClick.AddListener(() => { ClickHandle(e); });
			}
		}

		/// <summary>
		/// Create buttons representing help entries
		/// </summary>
		public void PopulateHelp() {
			Clear();
			foreach(var e in entries.Where(e => e.Group == (int)Group.Help)) {
				var newButton = Instantiate(BtnTemplate.gameObject);
				newButton.transform.localScale = Vector3.one;
				newButton.transform.position = Vector3.zero;
				newButton.transform.SetParent(ItemList.transform, false);
				newButton.transform.Find("Text").GetComponent<Text>().text = Locale._(e.Title);
				newButton.SetActive(true);
				newButton.GetComponent<Button>().onClick.AddListener(() => { ClickHandle(e); });
			}
		}

		/// <summary>
		/// Display the chosen Guide entry on the screen.
		/// </summary>
		/// <param name="e">Guide entry</param>
		private void ClickHandle(GuideEntry e) {
			ScrollContent.value = 1;
			TxtTitle.text = Locale._(e.Title);
			// The two trailing newlines leave blank space below the scrolled text.
			TxtDescription.text = Locale._(e.Description) + System.Environment.NewLine + System.Environment.NewLine;
			if(e.Image > -1) {
				// Sprites are loaded from Resources/Guide, named by the Image number.
				HeaderImage.sprite = Resources.Load<Sprite>("Guide/" + e.Image);
				HeaderImage.gameObject.SetActive(true);
			}
			else {
				HeaderImage.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Close the guide and restore the camera to its prior state.
		/// </summary>
		public void Close() {
			CharacterPreview.gameObject.SetActive(WasCameraActive);
		}
	}
}
