/*
 * Runs an in-game equipment shop. At start it reads armor, weapon, skin and proficiency tables
 * from CSV resources and builds one list button per armor category, weapon category, shield,
 * trinket and potion; each button sets a single selection. A selection fills the variant and skin
 * carousels, shows the item's stat modifiers and spawns a 3D preview under previewSpot. Buy then
 * charges gold, records the purchase in the bought lists and equips or unequips the item through
 * the CharacterController on the same object. The selection fields, variantIndex, skinIndex and
 * the bought lists are shared by many methods, and a bought base skin is stored as the sentinel
 * -variantID-1, including in the JSON written by Serialize and DumpSerialize and read back by
 * Deserialize.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.Rendering;
using MIDALIN.Backend;
using MIDALIN.Proxy;
using MIDALIN;

/// <summary>
/// MonoBehaviour that has to sit on the same GameObject as the CharacterController it fetches in
/// Start. That controller supplies the shield, trinket and potion catalogs, and this class calls it
/// to add, remove and refund equipment.
/// </summary>
public class ShopController : MonoBehaviour
{
    /// <summary>
    /// Filter choices for FilterEquipment. The int overload casts raw UI values in declaration
    /// order, so 0 is POWER, 1 is WIT, 2 is CUNNING and 3 is ALL.
    /// </summary>
    public enum AttributeFilter
    {
        POWER, WIT, CUNNING, ALL
    }
    /// <summary>
    /// Character whose equipment the shop changes. It is assigned only in Start, so methods that
    /// read it can run only after Start.
    /// </summary>
    private CharacterController charCtrl;
	/// <summary>
	/// Stat badges filled by DisplayModifiers. Each one needs an Icon/ScrollIcon/Text child path,
	/// because the value is written there through Find.
	/// </summary>
	public GameObject AtkPreview, DefPreview, RedPreview, PowPreview, WitPreview, CunPreview;
	public Text itemDescription;
    public Text weaponNote;
	public GameObject buyButton;
	/// <summary>
	/// Prefab pools searched by exact name against an item's ModelName. The armor and weapon arrays
	/// are grown at load time with prefabs from DLC resource folders and then handed to the
	/// character controller. Shield models are looked up in weaponPrefabs.
	/// </summary>
	public GameObject[] armorPrefabs, weaponPrefabs, trinketPrefabs, potionPrefabs;
	#region Armor UI Elements
	// Armor UI Elements
	public GameObject shopArmorList;
	public Scrollbar shopArmorListScrollbar;
	/// <summary>
	/// Indexed by category ID, not by list position, so every category ID must be below the number
	/// of categories. The slot of a category that has no variants stays null.
	/// </summary>
	private GameObject[] armButtons;
	public GameObject shopArmorItemTemplate;
	/// <summary>
	/// Current armor selection. An empty Armor whose Category is null means no armor is selected,
	/// and the other methods test for exactly that.
	/// </summary>
	private Armor selectedArm = new Armor ();
	/// <summary>
	/// Armor categories keyed by ID, loaded from Armory/Armors by InitializeArmors.
	/// </summary>
	private Dictionary<int, ArmorCategory> arm = new Dictionary<int, ArmorCategory>();
	/// <summary>
	/// Variants per category ID. A category maps to an empty list when every one of its variant
	/// rows had no FBX model, and such categories get no shop button.
	/// </summary>
	private Dictionary<int, List<ArmorVariant>> aVariants = new Dictionary<int, List<ArmorVariant>>();
	/// <summary>
	/// Skin lists keyed by the Item column of the skin table, which is looked up with a variant ID.
	/// The table also holds null values under the negative keys -variantID-1.
	/// </summary>
	private Dictionary<int, List<ArmorSkin>> aSkins = new Dictionary<int, List<ArmorSkin>>();
	/// <summary>
	/// Original prefab material of each variant, captured the first time that variant is previewed.
	/// Selecting the base skin restores it after a DLC skin material was assigned.
	/// </summary>
	private Dictionary<int, Material> baseArmSkins = new Dictionary<int, Material>();
	/// <summary>
	/// Variants of the selected armor category in CSV order; variantIndex points into this list.
	/// </summary>
	private List<ArmorVariant> shopArmVars = new List<ArmorVariant>();
	/// <summary>
	/// Skins of the selected variant with a null inserted at index 0 for the base skin, so a
	/// skinIndex of 0 means the base look.
	/// </summary>
	private List<ArmorSkin> shopArmSkins = new List<ArmorSkin>();
	/// <summary>
	/// IDs of the armor variants the player owns.
	/// </summary>
	private List<int> boughtArmVar;
	/// <summary>
	/// IDs of the bought armor skins. Owning the base skin is recorded as -variantID-1, so variant
	/// 0 is stored as -1 and variant 4 as -5.
	/// </summary>
	private List<int> boughtArmSkin;
	#endregion
	
	#region Weapon UI Elements
	// Weapon UI Elements
	public GameObject shopWeaponList;
	public Scrollbar shopWeaponListScrollbar;
	/// <summary>
	/// Weapon counterparts of the armor fields above. They are keyed and indexed the same way, and
	/// boughtWeapSkin uses the same -variantID-1 sentinel for a base skin.
	/// </summary>
	private GameObject[] weapButtons;
	public GameObject shopWeaponItemTemplate;
	private Weapon selectedWeap = new Weapon ();
	private Dictionary<int, WeaponCategory> weap = new Dictionary<int, WeaponCategory> ();
	private Dictionary<int, List<WeaponVariant>> wVariants = new Dictionary<int, List<WeaponVariant>> ();
	private Dictionary<int, List<WeaponSkin>> wSkins = new Dictionary<int, List<WeaponSkin>> ();
	private Dictionary<int, Material> baseWeapSkins = new Dictionary<int, Material> ();
	private List<WeaponVariant> shopWeapVars = new List<WeaponVariant>();
	private List<WeaponSkin> shopWeapSkins = new List<WeaponSkin>();
	private List<int> boughtWeapVar;
	private List<int> boughtWeapSkin;
	#endregion

	#region Shield UI Elements
	// Shield UI Elements
	public GameObject shopShieldList;
	public Scrollbar shopShieldListScrollbar;
	/// <summary>
	/// Shield catalog taken from the character controller. A shield's ID is used directly as its
	/// index here and in shieldButtons.
	/// </summary>
	private Shield[] shields;
	public GameObject shopShieldItemTemplate;
	private GameObject[] shieldButtons;
	/// <summary>
	/// ID of the selected shield, or null when no shield is selected. Trinkets and potions use the
	/// same nullable pattern.
	/// </summary>
	private int? selectedShield;
	private List<int> shieldBought;
	#endregion

	#region Trinket UI Elements
	public GameObject shopTrinketList;
	public Scrollbar shopTrinketListScrollbar;
	/// <summary>
	/// Its ColorAssociation table is indexed by a trinket's or potion's ColorIndex. The chosen
	/// color is written into every material in PotionTrinketMaterials before that item's preview
	/// spawns.
	/// </summary>
	public Alvadex_MeshColorChanger TrinketPotionColorChanger;
	public Material[] PotionTrinketMaterials;
	private Trinket[] trinkets;
	private GameObject[] trinketButtons;
	public GameObject shopTrinketItemTemplate;
	private int? selectedTrinket;
	private List<int> trinketBought;
	#endregion

	#region Potion UI Elements
	public GameObject shopPotionList;
	public Scrollbar shopPotionListScrollbar;
	private Potion[] potions;
	private GameObject[] potionButtons;
	public GameObject shopPotionItemTemplate;
	private int? selectedPotion;
	private List<int> potionBought;
	#endregion

	#region Variants and Skins
	[Header("Variants and Skins")]
	public Sprite NormalVariantElement;
	public Sprite HighlitVariantElement;
	public Sprite NormalSkinElement;
	public Sprite HighlitSkinElement;
	public GameObject VariantsContainer;
	public Button PreviousVariant, NextVariant;
	public Text VariantName;
	/// <summary>
	/// Images of the variant carousel, rebuilt with the carousel. The arrow handlers swap the
	/// highlighted sprite through variantIndex.
	/// </summary>
	private Image[] VariantElements;
	/// <summary>
	/// Shared by armor and weapon browsing. Whether it indexes shopWeapVars or shopArmVars depends
	/// on which selection has a category, and the weapon is checked first.
	/// </summary>
	private int variantIndex = 0;
	public GameObject SkinsContainer;
	public Button PreviousSkin, NextSkin;
	public Text SkinName;
	private Image[] SkinElements;
	/// <summary>
	/// Index into shopArmSkins or shopWeapSkins, where 0 is the inserted null base-skin entry.
	/// </summary>
	private int skinIndex = 0;
	#endregion

	#region Main Shop UI Elements
	/// <summary>
	/// Parent of the preview clones; its children are destroyed before each new preview.
	/// </summary>
	public Transform previewSpot;
	public Fungus.Flowchart flo_equip;
	/// <summary>
	/// Head model that PreviewSelectedItem switches on only while armor is previewed.
	/// </summary>
	public GameObject FakeHead;
	#endregion

	#region Proficiencies
	/// <summary>
	/// One proficiency list per background index, built by InitializeProficiencies. It is indexed
	/// with the player's BackgroundIndex when Buy and the list colouring decide whether an item is
	/// allowed.
	/// </summary>
	private List<Profinciency>[] armorProficiencies;
	private List<Profinciency>[] weaponAndShieldProficiencies;
	/// <summary>
	/// Fixed proficiency sets for the POWER, WIT and CUNNING filters, filled in Start. Each one
	/// contains BAS.
	/// </summary>
	private List<Profinciency> powProf = new List<Profinciency>();
	private List<Profinciency> witProf = new List<Profinciency>();
	private List<Profinciency> cunProf = new List<Profinciency>();
	#endregion

	/// <summary>
	/// Layer index of the character, used for layering the preview character accordingly
	/// </summary>
	private int characterLayer;

	/// <summary>
	/// Clears the selected item.
	/// </summary>
	public void ClearSelectedItem(){
		// The badges are cleared first. The previous category's list-button labels are then
		// restored through SetArmorButtonPrice and SetWeaponButtonPrice, because browsing variants
		// wrote the browsed variant's name and price onto that button. Only after that are the
		// selections dropped.
		DisplayModifiers(Modifier.Empty);
		if (selectedArm.Category != null) SetArmorButtonPrice(selectedArm.Category.ID);
		selectedArm = new Armor ();
		if (selectedWeap.Category != null) SetWeaponButtonPrice (selectedWeap.Category.ID);
		selectedWeap = new Weapon ();
		selectedShield = null;
		selectedTrinket = null;
		selectedPotion = null;
		// Removes the carousel clones and hides both carousels, so a shield, trinket or potion
		// chosen next shows no variant or skin controls.
		RemoveCustomizationPanel ();
	}

	/// <summary>
	/// Displays the modifiers.
	/// </summary>
	/// <param name="mod">Mod.</param>
	public void DisplayModifiers(Modifier mod){
		// All six badges are hidden first so a value from the previously shown item never lingers.
		// Each badge is shown again only when its stat is non-zero: Damage 5 with HP 0 shows just
		// the attack badge reading 5, and negative values are shown as well.
		AtkPreview.SetActive (false);
		DefPreview.SetActive (false);
		RedPreview.SetActive (false);
        PowPreview.SetActive(false);
        WitPreview.SetActive(false);
        CunPreview.SetActive(false);
        if (mod.Damage != 0) {
			AtkPreview.transform.Find ("Icon").Find ("ScrollIcon").Find ("Text").GetComponent<Text> ().text = mod.Damage.ToString();
			AtkPreview.SetActive (true);
		}
		if(mod.HP != 0){
			DefPreview.transform.Find ("Icon").Find ("ScrollIcon").Find ("Text").GetComponent<Text> ().text = mod.HP.ToString();
			DefPreview.SetActive (true);
		}
		if(mod.DamageReduction != 0){
			RedPreview.transform.Find ("Icon").Find ("ScrollIcon").Find ("Text").GetComponent<Text> ().text = mod.DamageReduction.ToString();
			RedPreview.SetActive (true);
		}
        if (mod.Power != 0)
        {
            PowPreview.transform.Find("Icon").Find("ScrollIcon").Find("Text").GetComponent<Text>().text = mod.Power.ToString();
            PowPreview.SetActive(true);
        }
        if (mod.Wit != 0)
        {
            WitPreview.transform.Find("Icon").Find("ScrollIcon").Find("Text").GetComponent<Text>().text = mod.Wit.ToString();
            WitPreview.SetActive(true);
        }
        if (mod.Cunning != 0)
        {
            CunPreview.transform.Find("Icon").Find("ScrollIcon").Find("Text").GetComponent<Text>().text = mod.Cunning.ToString();
            CunPreview.SetActive(true);
        }
	}

	/// <summary>
	/// Sets the buy/equip/unequip button text
	/// </summary>
	/// <param name="boughtList">Bought items.</param>
	/// <param name="item">Selected item.</param>
	/// <param name="compareItem">Equipped item.</param>
	public void UpdateShopButton(List<int> boughtList, int item, int? compareItem){
		// There are three outcomes. An item that is not bought shows Buy; a bought item equal to
		// the equipped index shows Unequip; any other bought item shows Equip. For example, with
		// trinket 2 bought and worn, item 2 shows Unequip, while a bought item 3 shows Equip.
		if(boughtList.Contains(item)){
			if(compareItem != null && compareItem == item){	
				buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Unequip");
			} else {
				buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Equip");
			}
		} else {
			buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Buy");
        }
	}
	
	/// <summary>
	/// Initializes the shop armor.
	/// </summary>
	public void InitializeShopArmor() {
		// The bought lists are created here. This has to run before any purchase, Deserialize or
		// SetArmorButtonPrice call.
		boughtArmVar = new List<int>();
		boughtArmSkin = new List<int>();
		armButtons = new GameObject[arm.Count];
		foreach (ArmorCategory item in arm.Values) {
			// Categories whose variant rows were all skipped for lacking a model get no button, so
			// their slot in armButtons stays null.
			if (item == null || aVariants[item.ID].Count == 0) continue;
			var g = Instantiate (shopArmorItemTemplate);
			g.name = item.Name;
			
			// Scale and position are reset, then the clone is parented with worldPositionStays
			// false, so it takes the list layout instead of the template's world transform.
			g.transform.localScale = Vector3.one;
			g.transform.position = Vector3.zero;
			g.transform.SetParent (shopArmorList.transform, false);
			g.transform.SetAsLastSibling ();
			
			g.SetActive (true);
			g.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(item.Name);
			g.transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.GetComponent<Button> ().interactable = true;
			// The ID is copied into a local so that each listener captures its own category value.
			int id = item.ID;
			g.transform.GetComponent<Button> ().onClick.AddListener (() => {SelectArmorFromButton (id);});
			armButtons [item.ID] = g;
			// Fills the name and price labels straight away, from whatever is already in the
			// bought lists.
			SetArmorButtonPrice (item.ID);
		}
	}

	/// <summary>
	/// Sets the armor button price.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void SetArmorButtonPrice(int id){
		// Builds the label from the variant list. It starts with the first variant's name and
		// gold, then walks every variant: each bought one overwrites the name and blanks the
		// price, and a worn one writes Equipped and stops the walk. With variants A (100 gold) and
		// B (200 gold), where B is bought but not worn, the button reads B with an empty price.
		var button = armButtons [id];
		var variants = aVariants [id];
		// A category with no variants keeps its current labels.
		if (variants.Count == 0) return;
		button.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(variants[0].Name);
		button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = variants[0].Gold.ToString();
		for (int i=0; i<variants.Count; i++) {
			if (boughtArmVar.Contains (variants[i].ID)) {
				button.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(variants[i].Name);
				if (charCtrl.CurrentArmor.Variant != null && charCtrl.CurrentArmor.Variant.ID == variants[i].ID) {
					button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
					return;
                }
                else
                {
                    button.transform.FindChild("Text (1)").GetComponent<Text>().text = string.Empty;
                }
			}
		}
	}

	/// <summary>
	/// Sets the weapon button price.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void SetWeaponButtonPrice(int id){
		// Weapon form of SetArmorButtonPrice, following the same walk over wVariants and
		// boughtWeapVar.
		var button = weapButtons [id];
		var variants = wVariants [id];
		if (variants.Count == 0) return;
		button.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(variants[0].Name);
		button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = variants[0].Gold.ToString();
		for (int i=0; i<variants.Count; i++) {
			if (boughtWeapVar.Contains (variants[i].ID)) {
				button.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(variants[i].Name);
				if (charCtrl.CurrentWeapon.Variant != null && charCtrl.CurrentWeapon.Variant.ID == variants[i].ID) {
					button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
					return;
                }
                else
                {
                    button.transform.FindChild("Text (1)").GetComponent<Text>().text = string.Empty;
                }
			}
		}
	}

	/// <summary>
	/// Updates the armor button price.
	/// </summary>
	public void UpdateArmorButtonPrice(){
		// Uses the selected variant and skin to set both the list button's price label and the
		// main buy button's text. A bought variant whose chosen skin, or base sentinel, is also
		// bought shows Equip. If it also matches the worn variant and skin, it shows Unequip and
		// the list button reads Equipped. Anything not yet bought shows the variant's gold and
		// Buy.
		if (selectedArm == null) return;
		// The button is found through the variant's ArmorId, which is its category ID.
		GameObject button = armButtons [selectedArm.Variant.ArmorId];
		button.GetComponent<Button> ().Select ();
		button.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(selectedArm.Variant.Name);
		if (boughtArmVar.Contains (selectedArm.Variant.ID)) {
			if (selectedArm.Skin != null) {
				if (boughtArmSkin.Contains (selectedArm.Skin.ID)) {
					if (charCtrl.CurrentArmor != Armor.Unarmored && charCtrl.CurrentArmor.Variant.ID == selectedArm.Variant.ID &&
					    charCtrl.CurrentArmor.Skin != null && charCtrl.CurrentArmor.Skin.ID == selectedArm.Skin.ID) {
						button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
                        buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Unequip");
					} else {
                        button.transform.FindChild("Text (1)").GetComponent<Text>().text = string.Empty;
                        buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Equip");
					}
				} else {
                    button.transform.FindChild("Text (1)").GetComponent<Text>().text = selectedArm.Variant.Gold.ToString();
                    buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Buy");
				}
			} else if (boughtArmSkin.Contains (-selectedArm.Variant.ID-1)) {
				if (charCtrl.CurrentArmor != Armor.Unarmored && charCtrl.CurrentArmor.Variant.ID == selectedArm.Variant.ID &&
				    charCtrl.CurrentArmor.Skin == null) {
					button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
                    buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Unequip");
				} else {
                    button.transform.FindChild("Text (1)").GetComponent<Text>().text = string.Empty;
                    buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Equip");
				}
			} else {
                button.transform.FindChild("Text (1)").GetComponent<Text>().text = selectedArm.Variant.Gold.ToString();
                buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Buy");
			}
		} else {
            button.transform.FindChild("Text (1)").GetComponent<Text>().text = selectedArm.Variant.Gold.ToString();
            buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Buy");
		}
	}

	/// <summary>
	/// Updates the weapon button price.
	/// </summary>
	public void UpdateWeaponButtonPrice(){
		// Same decision tree as UpdateArmorButtonPrice, applied to the weapon lists, with
		// Weapon.Unarmed as the empty case.
		if (selectedWeap == null) return;
		GameObject button = weapButtons [selectedWeap.Variant.WeaponId];
		button.GetComponent<Button> ().Select ();
		button.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(selectedWeap.Variant.Name);
		if (boughtWeapVar.Contains (selectedWeap.Variant.ID)) {
			if (selectedWeap.Skin != null) {
				if (boughtWeapSkin.Contains (selectedWeap.Skin.ID)) {
					if (charCtrl.CurrentWeapon != Weapon.Unarmed && charCtrl.CurrentWeapon.Variant.ID == selectedWeap.Variant.ID &&
					    charCtrl.CurrentWeapon.Skin != null && charCtrl.CurrentWeapon.Skin.ID == selectedWeap.Skin.ID) {
						button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
                        buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Unequip");
					} else {
                        button.transform.FindChild("Text (1)").GetComponent<Text>().text = string.Empty;
                        buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Equip");
					}
				} else {
                    button.transform.FindChild("Text (1)").GetComponent<Text>().text = selectedWeap.Variant.Gold.ToString();
                    buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Buy");
				}
			} else if (boughtWeapSkin.Contains (-selectedWeap.Variant.ID-1)) {
				if (charCtrl.CurrentWeapon != Weapon.Unarmed && charCtrl.CurrentWeapon.Variant.ID == selectedWeap.Variant.ID &&
				    charCtrl.CurrentWeapon.Skin == null) {
					button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
                    buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Unequip");
				} else {
                    button.transform.FindChild("Text (1)").GetComponent<Text>().text = string.Empty;
                    buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Equip");
				}
			} else {
                button.transform.FindChild("Text (1)").GetComponent<Text>().text = selectedWeap.Variant.Gold.ToString();
                buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Buy");
			}
		} else {
			button.transform.FindChild ("Text (1)").GetComponent<Text> ().text = selectedWeap.Variant.Gold.ToString();
            buyButton.transform.Find ("Text").GetComponent<Text>().text = Locale._("Buy");
		}
	}
	
	/// <summary>
	/// Does the previous variant.
	/// </summary>
	private void DoPreviousVariant() {
		// The old highlight is reset before the index moves. Stepping back from 0 wraps to the
		// last variant, so with three variants index 0 goes to 2. The weapon branch is tested
		// before armor; selecting from a list button clears whichever kind was selected before.
		VariantElements [variantIndex].sprite = NormalVariantElement;
		variantIndex--;
		if (selectedWeap.Category != null) {
			if (variantIndex < 0) variantIndex = shopWeapVars.Count - 1;
			VariantElements [variantIndex].sprite = HighlitVariantElement;
			selectedWeap.Variant = shopWeapVars [variantIndex];
			// The new variant has its own skin list, so a skin is chosen and the skin carousel
			// rebuilt before the price labels and the preview read skinIndex.
			AutoselectWeaponSkin ();
			UpdateWeaponSkins ();
			UpdateWeaponButtonPrice ();
			PreviewSelectedItem ();
		} else if (selectedArm.Category != null) {
			if (variantIndex < 0) variantIndex = shopArmVars.Count - 1;
			VariantElements [variantIndex].sprite = HighlitVariantElement;
			selectedArm.Variant = shopArmVars [variantIndex];
			AutoselectArmorSkin ();
			UpdateArmorSkins ();
			UpdateArmorButtonPrice ();
			PreviewSelectedItem ();
		}
	}
	
	/// <summary>
	/// Does the next variant.
	/// </summary>
	private void DoNextVariant() {
		VariantElements [variantIndex].sprite = NormalVariantElement;
		// Stepping forward past the last variant wraps to 0, so with three variants index 2 goes
		// to 0.
		variantIndex++;
		if (selectedWeap.Category != null) {
			if (variantIndex >= shopWeapVars.Count) variantIndex = 0;
			VariantElements [variantIndex].sprite = HighlitVariantElement;
			selectedWeap.Variant = shopWeapVars [variantIndex];
			AutoselectWeaponSkin ();
			UpdateWeaponSkins ();
			UpdateWeaponButtonPrice ();
			PreviewSelectedItem ();
		} else if (selectedArm.Category != null) {
			if (variantIndex >= shopArmVars.Count) variantIndex = 0;
			VariantElements [variantIndex].sprite = HighlitVariantElement;
			selectedArm.Variant = shopArmVars [variantIndex];
			AutoselectArmorSkin ();
			UpdateArmorSkins ();
			UpdateArmorButtonPrice ();
			PreviewSelectedItem ();
		}
	}
	
	/// <summary>
	/// Does the previous skin.
	/// </summary>
	private void DoPreviousSkin() {
		// Skins wrap the same way over a list that includes the base entry at index 0: with the
		// base plus two skins, stepping back from 0 lands on 2. Only the labels and the preview
		// change; the variant carousel is left as it is.
		SkinElements [skinIndex].sprite = NormalSkinElement;
		skinIndex--;
		if (selectedWeap.Category != null) {
			if (skinIndex < 0) skinIndex = shopWeapSkins.Count - 1;
			SkinElements [skinIndex].sprite = HighlitSkinElement;
			selectedWeap.Skin = shopWeapSkins [skinIndex];
			UpdateWeaponButtonPrice ();
			PreviewSelectedItem ();
		} else if (selectedArm.Category != null) {
			if (skinIndex < 0) skinIndex = shopArmSkins.Count - 1;
			SkinElements [skinIndex].sprite = HighlitSkinElement;
			selectedArm.Skin = shopArmSkins [skinIndex];
			UpdateArmorButtonPrice ();
			PreviewSelectedItem ();
		}
	}
	
	/// <summary>
	/// Does the next skin.
	/// </summary>
	private void DoNextSkin() {
		SkinElements [skinIndex].sprite = NormalSkinElement;
		// Stepping forward past the last skin wraps back to the base entry at index 0.
		skinIndex++;
		if (selectedWeap.Category != null) {
			if (skinIndex >= shopWeapSkins.Count) skinIndex = 0;
			SkinElements [skinIndex].sprite = HighlitSkinElement;
			selectedWeap.Skin = shopWeapSkins [skinIndex];
			UpdateWeaponButtonPrice ();
			PreviewSelectedItem ();
		} else if (selectedArm.Category != null) {
			if (skinIndex >= shopArmSkins.Count) skinIndex = 0;
			SkinElements [skinIndex].sprite = HighlitSkinElement;
			selectedArm.Skin = shopArmSkins [skinIndex];
			UpdateArmorButtonPrice ();
			PreviewSelectedItem ();
		}
	}
	
	/// <summary>
	/// Removes the customization panel.
	/// </summary>
	private void RemoveCustomizationPanel() {
		// Destroys every carousel child except the one named element, which is the template that
		// the Update methods clone.
		foreach (Transform child in SkinsContainer.transform.Find("Carousel")) {
			if(child.name != "element"){Destroy(child.gameObject);}
		}
		SkinsContainer.SetActive(false);
		foreach (Transform child in VariantsContainer.transform.Find("Carousel")) {
			if(child.name != "element"){Destroy(child.gameObject);}
		}
		VariantsContainer.SetActive(false);
	}
	
	/// <summary>
	/// Updates the armor skins.
	/// </summary>
	private void UpdateArmorSkins() {
		// Rebuilds the skin carousel from shopArmSkins, with one cloned element per entry and the
		// entry at skinIndex highlighted. The carousel stays hidden when the list holds one entry
		// or fewer; after autoselection that single entry is the null base skin.
		Transform parentCarousel = SkinsContainer.transform.Find ("Carousel");
		foreach (Transform child in parentCarousel) {
			if(child.name != "element"){Destroy(child.gameObject);}
		}
		SkinsContainer.SetActive(false);
		if (shopArmSkins != null && shopArmSkins.Count > 1) {
			SkinsContainer.SetActive(true);
			SkinElements = new Image[shopArmSkins.Count];
			for (int i=0; i<shopArmSkins.Count; i++) {
				var elementItem = Instantiate (parentCarousel.Find("element").gameObject);
				elementItem.transform.localScale = Vector3.one;
				elementItem.transform.position = Vector3.zero;
				elementItem.transform.SetParent (parentCarousel, false);
				elementItem.transform.SetAsLastSibling ();
				elementItem.SetActive (true);
				if(i == skinIndex) {
					elementItem.GetComponent<Image> ().sprite = HighlitSkinElement;
				}
				SkinElements [i] = elementItem.GetComponent<Image> ();
			}
		}
	}
	
	/// <summary>
	/// Updates the weapon skins.
	/// </summary>
	private void UpdateWeaponSkins() {
		// Weapon form of UpdateArmorSkins, driven by shopWeapSkins.
		Transform parentCarousel = SkinsContainer.transform.Find ("Carousel");
		foreach (Transform child in parentCarousel) {
			if(child.name != "element"){Destroy(child.gameObject);}
		}
		SkinsContainer.SetActive(false);
		if (shopWeapSkins != null && shopWeapSkins.Count > 1) {
			SkinsContainer.SetActive(true);
			SkinElements = new Image[shopWeapSkins.Count];
			for (int i=0; i<shopWeapSkins.Count; i++) {
				var elementItem = Instantiate (parentCarousel.Find("element").gameObject);
				elementItem.transform.localScale = Vector3.one;
				elementItem.transform.position = Vector3.zero;
				elementItem.transform.SetParent (parentCarousel, false);
				elementItem.transform.SetAsLastSibling ();
				elementItem.SetActive (true);
				if(i == skinIndex) {
					elementItem.GetComponent<Image> ().sprite = HighlitSkinElement;
				}
				SkinElements [i] = elementItem.GetComponent<Image> ();
			}
		}
	}

	/// <summary>
	/// Updates the armor variants.
	/// </summary>
	private void UpdateArmorVariants() {
		// The variant carousel is shown only for categories with more than one variant. The
		// element at variantIndex is highlighted and its name written to VariantName.
		Transform parentCarousel = VariantsContainer.transform.Find ("Carousel");
		foreach (Transform child in parentCarousel) {
			if(child.name != "element"){Destroy(child.gameObject);}
		}
		VariantsContainer.SetActive(false);
		if (shopArmVars.Count > 1) {
			VariantsContainer.SetActive(true);
			VariantElements = new Image[shopArmVars.Count];
			for (int i=0; i<shopArmVars.Count; i++) {
				var elementItem = Instantiate (parentCarousel.Find("element").gameObject);
				elementItem.transform.localScale = Vector3.one;
				elementItem.transform.position = Vector3.zero;
				elementItem.transform.SetParent (parentCarousel, false);
				elementItem.transform.SetAsLastSibling ();
				elementItem.SetActive (true);
				if(i == variantIndex) {
					elementItem.GetComponent<Image> ().sprite = HighlitVariantElement;
					VariantName.text = Locale._(shopArmVars[i].Name);
				}
				VariantElements [i] = elementItem.GetComponent<Image> ();
			}
		}
	}

	/// <summary>
	/// Updates the weapon variants.
	/// </summary>
	private void UpdateWeaponVariants() {
		// Weapon form of UpdateArmorVariants, driven by shopWeapVars.
		Transform parentCarousel = VariantsContainer.transform.Find ("Carousel");
		foreach (Transform child in parentCarousel) {
			if(child.name != "element"){Destroy(child.gameObject);}
		}
		VariantsContainer.SetActive(false);
		if (shopWeapVars.Count > 1) {
			VariantsContainer.SetActive(true);
			VariantElements = new Image[shopWeapVars.Count];
			for (int i=0; i<shopWeapVars.Count; i++) {
				var elementItem = Instantiate (parentCarousel.Find("element").gameObject);
				elementItem.transform.localScale = Vector3.one;
				elementItem.transform.position = Vector3.zero;
				elementItem.transform.SetParent (parentCarousel, false);
				elementItem.transform.SetAsLastSibling ();
				elementItem.SetActive (true);
				if(i == variantIndex) {
					elementItem.GetComponent<Image> ().sprite = HighlitVariantElement;
					VariantName.text = Locale._(shopWeapVars[i].Name);
				}
				VariantElements [i] = elementItem.GetComponent<Image> ();
			}
		}
	}
	
	/// <summary>
	/// Autoselects the armor skin.
	/// </summary>
	private void AutoselectArmorSkin(){
		// Picks the starting skin for the current variant. The list is copied out of aSkins so the
		// null inserted at index 0 below leaves the catalog untouched. If the base skin is bought
		// and the worn armor has no skin, base is kept. Otherwise the last bought skin wins,
		// unless one matches the worn skin, which ends the search. Example: skins [10, 11] with 11
		// bought give skinIndex 2 and the list [null, 10, 11].
		skinIndex = 0;
		selectedArm.Skin = null;
		if (!aSkins.ContainsKey (shopArmVars [variantIndex].ID)) {
			shopArmSkins = new List<ArmorSkin>();
		} else {
			shopArmSkins = new List<ArmorSkin>(aSkins[shopArmVars[variantIndex].ID]);
		}
		if (boughtArmSkin.Contains (-shopArmVars [variantIndex].ID-1) &&
		    charCtrl.CurrentArmor != Armor.Unarmored && charCtrl.CurrentArmor.Skin == null) {
			skinIndex = 0;
			selectedArm.Skin = null;
		} else {
			for (int i=0; i<shopArmSkins.Count; i++) {
				if (boughtArmSkin.Contains (shopArmSkins [i].ID)) {
					selectedArm.Skin = shopArmSkins [i];
					skinIndex = i+1;
					if (charCtrl.CurrentArmor.Skin != null && charCtrl.CurrentArmor.Skin.ID == shopArmSkins[i].ID) {
						break;
					}
				}
			}
		}
		// The null is inserted only after the search, which is why the loop stored i+1.
		shopArmSkins.Insert (0, null);
		// Reading back from the list keeps the selected skin and skinIndex in step, including the
		// case where nothing is bought and index 0 yields the base skin.
		selectedArm.Skin = shopArmSkins [skinIndex];
	}
	
	/// <summary>
	/// Autoselects the weapon skin.
	/// </summary>
	private void AutoselectWeaponSkin(){
		// Weapon form of AutoselectArmorSkin, following the same rules over wSkins and
		// boughtWeapSkin.
		skinIndex = 0;
		selectedWeap.Skin = null;
		if (!wSkins.ContainsKey (shopWeapVars [variantIndex].ID)) {
			shopWeapSkins = new List<WeaponSkin>();
		} else {
			shopWeapSkins = new List<WeaponSkin>(wSkins[shopWeapVars[variantIndex].ID]);
		}
		if (boughtWeapSkin.Contains (-shopWeapVars [variantIndex].ID-1) &&
		    charCtrl.CurrentWeapon != Weapon.Unarmed && charCtrl.CurrentWeapon.Skin == null) {
			skinIndex = 0;
			selectedWeap.Skin = null;
		} else {
			for (int i=0; i<shopWeapSkins.Count; i++) {
				if (boughtWeapSkin.Contains (shopWeapSkins [i].ID)) {
					selectedWeap.Skin = shopWeapSkins [i];
					skinIndex = i+1;
					if (charCtrl.CurrentWeapon.Skin != null && charCtrl.CurrentWeapon.Skin.ID == shopWeapSkins[i].ID) {
						break;
					}
				}
			}
		}
		shopWeapSkins.Insert (0, null);
		selectedWeap.Skin = shopWeapSkins [skinIndex];
	}
	
	/// <summary>
	/// Selects the armor from button.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void SelectArmorFromButton(int id) {
		// Clearing first resets every selection, so afterwards only the armor fields are set. The
		// method starts at the first variant with Buy, then walks the variants: each bought one
		// becomes the selection with Equip, and the worn one ends the walk with Unequip. The
		// carousels are rebuilt after AutoselectArmorSkin because they read variantIndex and
		// skinIndex.
		ClearSelectedItem();
		variantIndex = 0;
		selectedArm.Category = ArmorCategory.Category [id];
		shopArmVars = new List<ArmorVariant>(aVariants [id]);
		// Fetched from the static variant table by the ID of the category's first variant.
		selectedArm.Variant = ArmorVariant.Variants [shopArmVars [0].ID];
		buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Buy");
        for (int i=0; i<shopArmVars.Count; i++) {
			if (boughtArmVar.Contains (shopArmVars [i].ID)) {
				variantIndex = i;
				selectedArm.Variant = shopArmVars [i];
				if (charCtrl.CurrentArmor.Variant != null && charCtrl.CurrentArmor.Variant.ID == shopArmVars [i].ID) {
					buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Unequip");
                    break;
				} else {
					buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Equip");
                }
			}
		}
		AutoselectArmorSkin ();
		UpdateArmorVariants ();
		UpdateArmorSkins ();
		PreviewSelectedItem ();
		buyButton.SetActive (true);
		buyButton.GetComponent<Button> ().interactable = true;
	}

	/// <summary>
	/// Selects the weapon from button.
	/// </summary>
	/// <param name="id">Identifier.</param>
	private void SelectWeaponFromButton(int id) {
		// Weapon form of SelectArmorFromButton, using the same walk and button texts over
		// shopWeapVars.
		ClearSelectedItem();
		variantIndex = 0;
		selectedWeap.Category = WeaponCategory.Category [id];
		shopWeapVars = new List<WeaponVariant>(wVariants [id]);
		selectedWeap.Variant = WeaponVariant.Variants [shopWeapVars [0].ID];
		buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Buy");
        for (int i=0; i<shopWeapVars.Count; i++) {
			if (boughtWeapVar.Contains (shopWeapVars [i].ID)) {
				variantIndex = i;
				selectedWeap.Variant = shopWeapVars [i];
				if (charCtrl.CurrentWeapon.Variant != null && charCtrl.CurrentWeapon.Variant.ID == shopWeapVars [i].ID) {
					buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Unequip");
                    break;
				} else {
					buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Equip");
                }
			}
		}
		AutoselectWeaponSkin ();
		UpdateWeaponVariants ();
		UpdateWeaponSkins ();
		PreviewSelectedItem ();
		buyButton.SetActive (true);
		buyButton.GetComponent<Button> ().interactable = true;
	}
	
	/// <summary>
	/// Initializes the shop weapon.
	/// </summary>
	public void InitializeShopWeapon() {
		// Same steps as InitializeShopArmor, using the weapon template, list and tables.
		boughtWeapVar = new List<int>();
		boughtWeapSkin = new List<int>();
		weapButtons = new GameObject[weap.Count];
		foreach (var item in weap.Values) {
			if (item == null || wVariants[item.ID].Count == 0) continue;
			var g = Instantiate (shopWeaponItemTemplate);
			g.name = item.Name;

			g.transform.localScale = Vector3.one;
			g.transform.position = Vector3.zero;
			g.transform.SetParent (shopWeaponList.transform, false);
			g.transform.SetAsLastSibling ();
			
			g.SetActive (true);
			g.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(item.Name);
			g.transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.GetComponent<Button> ().interactable = true;
            int id = item.ID;
			g.transform.GetComponent<Button> ().onClick.AddListener (() => {SelectWeaponFromButton (id);});
			weapButtons [item.ID] = g;
			SetWeaponButtonPrice (item.ID);
		}
	}

	/// <summary>
	/// Initializes the shop shield.
	/// </summary>
	public void InitializeShopShield() {
		// Shield buttons are cloned from the armor template into the armor list, so shields appear
		// among the armor entries. Unlike category buttons, each one shows its gold from the
		// start.
		shieldBought = new List<int>();
		selectedShield = null;
		shieldButtons = new GameObject[shields.Length];
		foreach (var item in shields) {
			var g = Instantiate (shopArmorItemTemplate);
			g.name = item.Name;
			
			g.transform.localScale = Vector3.one;
			g.transform.position = Vector3.zero;
			g.transform.SetParent (shopArmorList.transform, false);
			g.transform.SetAsLastSibling ();
			
			g.SetActive (true);
			g.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(item.Name);
			g.transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().text = item.Gold.ToString();
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.GetComponent<Button> ().interactable = true;
            int id = item.ID;
			string description = item.Description;
			// Clicking selects this shield after clearing the others. It then previews the shield,
			// shows its modifiers and localized description, enables the buy button and sets that
			// button's text against the worn shield index.
			g.transform.GetComponent<Button> ().onClick.AddListener (() => {
				ClearSelectedItem();
				selectedShield = id;
				PreviewSelectedItem ();
				DisplayModifiers (shields[selectedShield.Value].Modifiers);
				itemDescription.text = Locale._(description);
				buyButton.SetActive (true);
				buyButton.GetComponent<Button> ().interactable = true;
				UpdateShopButton(shieldBought, selectedShield.Value, charCtrl.shieldIndex);
			});
			shieldButtons [id] = g;
		}
	}
	
	/// <summary>
	/// Initializes the shop trinkets.
	/// </summary>
	public void InitializeShopTrinkets() {
		// Trinket buttons go into their own list and show their gold from the start.
		trinketBought = new List<int>();
		selectedTrinket = null;
		trinketButtons = new GameObject[trinkets.Length];
		foreach (var item in trinkets) {
			var g = Instantiate (shopTrinketItemTemplate);
			g.name = item.Name;
			
			g.transform.localScale = Vector3.one;
			g.transform.position = Vector3.zero;
			g.transform.SetParent (shopTrinketList.transform, false);
			g.transform.SetAsLastSibling ();
			
			g.SetActive (true);
			g.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(item.Name);
			g.transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().text = item.Gold.ToString();
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.GetComponent<Button> ().interactable = true;
            int id = item.ID;
			string description = item.Description;
			g.transform.GetComponent<Button> ().onClick.AddListener (() => {
				ClearSelectedItem();
				selectedTrinket = id;
				// The trinket's color is taken from the changer's table and written into each
				// shared material before the preview is built, so the clone shows it. The
				// materials are changed in place.
				foreach (Material mat in PotionTrinketMaterials) {
					mat.color = TrinketPotionColorChanger.ColorAssociation[trinkets[selectedTrinket.Value].ColorIndex].Color;
				}
				PreviewSelectedItem ();
				DisplayModifiers (trinkets[selectedTrinket.Value].Modifiers);
                itemDescription.text = Locale._(description);
				buyButton.SetActive (true);
				buyButton.GetComponent<Button> ().interactable = true;
				UpdateShopButton(trinketBought, selectedTrinket.Value, charCtrl.trinketIndex);
			});
			trinketButtons [id] = g;
		}
	}

	/// <summary>
	/// Initializes the potions shop.
	/// </summary>
	public void InitializeShopPotions(){
		// Same steps as the trinket buttons. Clicking a potion colours the shared materials,
		// previews and describes it, and enables the buy button.
		potionBought = new List<int>();
		selectedPotion = null;
		potionButtons = new GameObject[potions.Length];
		foreach (var item in potions) {
			var g = Instantiate (shopPotionItemTemplate);
			g.name = item.Name;
			
			g.transform.localScale = Vector3.one;
			g.transform.position = Vector3.zero;
			g.transform.SetParent (shopPotionList.transform, false);
			g.transform.SetAsLastSibling ();
			
			g.SetActive (true);
			g.transform.FindChild ("Text").GetComponent<Text> ().text = Locale._(item.Name);
			g.transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().text = item.Gold.ToString();
			g.transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
			g.transform.GetComponent<Button> ().interactable = true;
            int id = item.ID;
			string description = item.Description;
			g.transform.GetComponent<Button> ().onClick.AddListener (() => {
				ClearSelectedItem();
				selectedPotion = id;
				foreach (Material mat in PotionTrinketMaterials) {
					mat.color = TrinketPotionColorChanger.ColorAssociation[potions[selectedPotion.Value].ColorIndex].Color;
				}
				PreviewSelectedItem ();
				DisplayModifiers (potions[selectedPotion.Value].Modifiers);
                itemDescription.text = Locale._(description);
				buyButton.SetActive (true);
				buyButton.GetComponent<Button> ().interactable = true;
			});
			potionButtons [id] = g;
		}
	}

	/// <summary>
	/// Filters the equipment.
	/// </summary>
	/// <param name="filter">Filter.</param>
	public void FilterEquipment(int filter) {
           // UI events can pass only ints, so the value is cast to AttributeFilter; 3 maps to ALL.
           FilterEquipment((AttributeFilter)filter); 
   }

    /// <summary>
    /// Holds the last applied filter so that choosing the same filter again switches back to ALL.
    /// </summary>
    private AttributeFilter lastFilter = AttributeFilter.ALL;

	/// <summary>
	/// Filters the equipment.
	/// </summary>
	/// <param name="filter">Filter.</param>
	public void FilterEquipment(AttributeFilter filter) {
        // Example: POWER chosen while POWER is active becomes ALL, and ALL chosen after ALL stays
        // ALL.
        if (filter == lastFilter)
        {
            filter = AttributeFilter.ALL;
        }
        lastFilter = filter;

		List<Profinciency> prof = null;
		// Both scroll lists jump to the top (value 1) whenever a filter is applied.
		shopArmorListScrollbar.value = shopWeaponListScrollbar.value = 1f;
		switch (filter) {
			case AttributeFilter.POWER:
				prof = powProf;
				break;
			case AttributeFilter.WIT:
				prof = witProf;
				break;
			case AttributeFilter.CUNNING:
				prof = cunProf;
				break;
			// ALL shows every existing button in all five arrays and returns, which skips the
			// proficiency tests below.
			case AttributeFilter.ALL:
				foreach (GameObject item in weapButtons) {
					if (item != null) item.SetActive (true);
				}
				foreach (GameObject item in armButtons) {
					if (item != null) item.SetActive (true);
				}
				foreach (GameObject item in shieldButtons) {
					if (item != null) item.SetActive (true);
				}
				foreach (GameObject item in trinketButtons) {
					if (item != null) item.SetActive (true);
				}
				foreach (GameObject item in potionButtons) {
					if (item != null) item.SetActive (true);
				}
				return;
		}
		// A weapon category, armor category or shield is shown when IsProficient accepts the
		// chosen list. Null categories and those without variants are skipped because they have no
		// button.
		foreach (WeaponCategory item in weap.Values) {
			if (item == null || wVariants[item.ID].Count == 0) continue;
			if (item.IsProficient (prof)) {
				weapButtons [item.ID].SetActive (true);
			} else {
				weapButtons [item.ID].SetActive (false);
			}
		}
		foreach (ArmorCategory item in arm.Values) {
			if (item == null || aVariants[item.ID].Count == 0) continue;
			if (item.IsProficient (prof)) {
				armButtons [item.ID].SetActive (true);
			} else {
				armButtons [item.ID].SetActive (false);
			}
		}
		foreach (Shield item in shields) {
			if (item == null) continue;
			if (item.IsProficient (prof)) {
				shieldButtons [item.ID].SetActive (true);
			} else {
				shieldButtons [item.ID].SetActive (false);
			}
		}
		// The list is copied before BAS is removed, so the shared powProf, witProf and cunProf
		// keep BAS for later calls; trinkets and potions are tested without it.
		if (filter != AttributeFilter.ALL) {
			prof = new List<Profinciency>(prof);
			prof.Remove(Profinciency.BAS);
		}
		foreach (Trinket item in trinkets) {
            if (item == null) continue;
			if (item.IsProficient (prof)) {
				trinketButtons [item.ID].SetActive (true);
			} else {
				trinketButtons [item.ID].SetActive (false);
			}
		}
		foreach (Potion item in potions) {
            if (item == null) continue;
            if (item.IsProficient (prof)) {
				potionButtons [item.ID].SetActive (true);
			} else {
				potionButtons [item.ID].SetActive (false);
			}
		}
	}

	/// <summary>
	/// Resets the armor prices.
	/// </summary>
	private void ResetArmorPrices() {
		// Blanks the price label of every category that owns any bought variant. This clears an
		// Equipped mark left on another category before Buy writes the new one.
		foreach (ArmorCategory item in arm.Values) {
			if (item == null || aVariants[item.ID].Count == 0) continue;
			var variants = aVariants [item.ID];
			for (int i=0; i<variants.Count; i++) {
				if (boughtArmVar.Contains (variants[i].ID)) {
					armButtons [variants[i].ArmorId].transform.FindChild ("Text (1)").GetComponent<Text> ().text = string.Empty;
                    break;
				}
			}
		}
	}

	/// <summary>
	/// Resets the weapon prices.
	/// </summary>
	private void ResetWeaponPrices(){
		foreach (WeaponCategory item in weap.Values) {
			if (item == null || wVariants[item.ID].Count == 0) continue;
			var variants = wVariants [item.ID];
			for (int i=0; i<variants.Count; i++) {
				if (boughtWeapVar.Contains (variants[i].ID)) {
					weapButtons [variants[i].WeaponId].transform.FindChild ("Text (1)").GetComponent<Text> ().text = string.Empty;
                    break;
				}
			}
		}
	}

	/// <summary>
	/// Resets the shield prices.
	/// </summary>
	private void ResetShieldPrices(){
		// Shields use their Bought flag rather than a list of variants.
		foreach (Shield item in shields) {
			if (item == null) continue;
			if (item.Bought) {
				shieldButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().text = string.Empty;
            }
		}
	}

	/// <summary>
	/// Resets the trinket prices.
	/// </summary>
	private void ResetTrinketPrices() {
		foreach (Trinket item in trinkets) {
			if (item == null) continue;
			if (item.Bought) {
				trinketButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().text = string.Empty;
            }
		}
	}

	/// <summary>
	/// Resets the potion prices.
	/// </summary>
	private void ResetPotionPrices() {
		// Bought potions are relabelled Drunk instead of being blanked.
		foreach (Potion item in potions) {
			if (item == null) continue;
			if (item.Bought) {
				potionButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Drunk");
            }
		}
	}

	/// <summary>
	/// Resets the shop.
	/// </summary>
	public void ResetShop() {
		// Shows every item and clears the badges. Then, for each kind, it clears the bought
		// records, removes the item from the character and restores the prices. Armor and weapon
		// labels are rebuilt only after their bought lists are empty, so they fall back to the
		// first variant's name and gold. Finally the player's properties are invalidated.
		FilterEquipment (AttributeFilter.ALL);
		DisplayModifiers (Modifier.Empty);
		foreach (Shield item in shields) {
			if (item == null) continue;
			item.Bought = false;
			shieldButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().text = item.Gold.ToString();
        }
		shieldBought.Clear ();
		charCtrl.RemoveShield ();
		
		boughtArmVar.Clear ();
		boughtArmSkin.Clear ();
		charCtrl.TakeOffArmor ();
		selectedArm = new Armor ();
		foreach (ArmorCategory item in arm.Values) {
			if (item == null || aVariants[item.ID].Count == 0) continue;
			SetArmorButtonPrice(item.ID);
		}

		boughtWeapVar.Clear ();
		boughtWeapSkin.Clear ();
		charCtrl.RemoveWeapon ();
		selectedWeap = new Weapon ();
		foreach (WeaponCategory item in weap.Values) {
			if (item == null || wVariants[item.ID].Count == 0) continue;
			SetWeaponButtonPrice (item.ID);
		}

		foreach (Trinket item in trinkets) {
			if (item == null) continue;
			item.Bought = false;
			trinketButtons [item.ID].GetComponent<Button> ().interactable = true;
			trinketButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().text = item.Gold.ToString();
        }
		trinketBought.Clear ();
		charCtrl.RemoveTrinket ();

		ResetDrunkPotions ();
		charCtrl.RemovePotions ();
		GameManager.StaticPlayerInstance.InvalidateProperties ();
	}

	/// <summary>
	/// Resets the drunk potions.
	/// </summary>
	private void ResetDrunkPotions(){
		// Re-enables each potion button and restores its gold, since buying a potion disables the
		// button.
		foreach (Potion item in potions) {
			if (item == null) continue;
			item.Bought = false;
			potionButtons[item.ID].GetComponent<Button> ().interactable = true;
			potionButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().text = item.Gold.ToString();
        }
		potionBought.Clear ();
	}
	
	/// <summary>
	/// Updates the list on proficiencies.
	/// </summary>
	public void UpdateListOnProficiencies() {
		// This grey is about 200 out of 255 on each channel. Armor categories are tested against
		// the armor list for the player's background, and weapons and shields against the
		// weapon-and-shield list. Items that fail get grey name and price text, the rest black;
		// trinkets and potions are set to black.
		UnityEngine.Color gray = new UnityEngine.Color(0.784f, 0.784f, 0.784f);
		foreach (ArmorCategory item in arm.Values) {
			if (item == null || aVariants [item.ID].Count == 0)
				continue;
			if (!item.IsProficient (armorProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
				if (aSkins.ContainsKey (item.ID) || aVariants [item.ID].Count > 1) {
					armButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = gray;
					armButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = gray;
				} else {
					armButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = gray;
					armButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = gray;
				}
			} else {
				if (aSkins.ContainsKey (item.ID) || aVariants [item.ID].Count > 1) {
					armButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
					armButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
				} else {
					armButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
					armButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
				}
			}
		}
		foreach (WeaponCategory item in weap.Values) {
			if (item == null || wVariants[item.ID].Count == 0) continue;
			if (!item.IsProficient (weaponAndShieldProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
				if (wSkins.ContainsKey (item.ID) || wVariants [item.ID].Count > 1) {
					weapButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = gray;
					weapButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = gray;
				} else {
					weapButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = gray;
					weapButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = gray;
				}
			} else {
				if (wSkins.ContainsKey (item.ID) || wVariants [item.ID].Count > 1) {
					weapButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
					weapButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
				} else {
					weapButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
					weapButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
				}
			}
		}
		foreach (Shield item in shields) {
            if (item == null) continue;
			if (!item.IsProficient (weaponAndShieldProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
				shieldButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = gray;
				shieldButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = gray;
			} else {
				shieldButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
				shieldButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
			}
		}
		foreach (Trinket item in trinkets) {
            if (item == null) continue;
			trinketButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			trinketButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
		}
		foreach (Potion item in potions) {
            if (item == null) continue;
			potionButtons [item.ID].transform.FindChild ("Text").GetComponent<Text> ().color = UnityEngine.Color.black;
			potionButtons [item.ID].transform.FindChild ("Text (1)").GetComponent<Text> ().color = UnityEngine.Color.black;
		}
	}

	/// <summary>
	/// Selects the armor of the specified index and buys it.
	/// </summary>
	/// <param name="index">Index.</param>
	public void BuyArmor(int index) {
		// The same index picks both the category and the variant. The skin is null, so Buy treats
		// the purchase as the base skin.
		if (ArmorCategory.Category [index] != null) {
			ArmorCategory category = ArmorCategory.Category [index];
			ArmorVariant variant = ArmorVariant.Variants [index];
			selectedArm = new Armor ();
			selectedArm.Category = category;
			selectedArm.Variant = variant;
			selectedArm.Skin = null;
			Buy ();
		}
	}
	
	/// <summary>
	/// Buy this instance.
	/// </summary>
	public void Buy() {
		// Handles the armor, weapon, shield, trinket and potion selections in that order, and each
		// block clears its own selection at the end. A failed proficiency or gold check plays a
		// negative sound, runs the matching error block on flo_equip, clears the selection and
		// preview, and returns, which skips the later blocks and the final property refresh.
		string sound = string.Empty;
		if (selectedArm.Category != null) {
			// If selected armor is proficient..
			if (!selectedArm.Category.IsProficient (armorProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
				//Sorry, you're not proficient with this armor!
				AudioClipManager.Play(SoundSource.SFX, "button_negative");
                // Proficiency is tested against the armor list for the player's BackgroundIndex.
                flo_equip.ExecuteBlock ("error armor");
				selectedArm = new Armor ();
				ClearSelectedItem ();
				ClearPreview ();
				return;
			}
			
			// First, reset the armor prices
			ResetArmorPrices();
			
			// Second, determine whether the player has already bought the variant and the skin
			if (boughtArmVar.Contains (selectedArm.Variant.ID) &&
			    ((selectedArm.Skin == null && boughtArmSkin.Contains (-selectedArm.Variant.ID-1)) ||
			     (selectedArm.Skin != null && boughtArmSkin.Contains (selectedArm.Skin.ID)))) {
				// Variant and skin are bought. Equip or unequip the item
				sound = "equip_armor";
				armButtons[selectedArm.Category.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(selectedArm.Variant.Name);
				// Choosing the worn variant again with the same skin takes the armor off; any
				// other owned combination is put on.
				if (charCtrl.CurrentArmor.Variant != null && charCtrl.CurrentArmor.Variant == selectedArm.Variant &&
				    charCtrl.CurrentArmor.Skin == selectedArm.Skin) {
					charCtrl.TakeOffArmor();
					armButtons[selectedArm.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._(string.Empty);
				} else {
					charCtrl.AddArmor(selectedArm);
					armButtons[selectedArm.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				}
			} else {
				// Variant or skin is not bought
				sound = "buy_armor";
				// Check if the player has enough money
				if (GameManager.StaticPlayerInstance.Gold < selectedArm.Variant.Gold) {
					// Sorry, you don't have enough money!!
					AudioClipManager.Play(SoundSource.SFX, "button_negative");
                    flo_equip.ExecuteBlock ("error gold");
					selectedArm = new Armor ();
					ClearSelectedItem ();
					ClearPreview ();
					return;
				}
				// Buy the armor variant
				if (!boughtArmVar.Contains (selectedArm.Variant.ID))
					boughtArmVar.Add (selectedArm.Variant.ID);
				// Buy the armor skin
				if (selectedArm.Skin != null)
					boughtArmSkin.Add (selectedArm.Skin.ID);
				else
					boughtArmSkin.Add (-selectedArm.Variant.ID - 1);
				// The variant ID is added only once, but a skin entry, or the base sentinel, is
				// added on every purchase. Buying another skin for an owned variant also costs the
				// variant's gold.
				charCtrl.AddArmor (selectedArm);
				armButtons[selectedArm.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				// Gold is taken after equipping, and the same amount is added to the TGOL_SPE
				// stat.
				GameManager.StaticPlayerInstance.Gold -= selectedArm.Variant.Gold;
				StatsManager.AddValue (StatsManager.Stats.TGOL_SPE, selectedArm.Variant.Gold);
			}
			AudioClipManager.Play (SoundSource.SFX, sound);
			selectedArm = new Armor();
			RemoveCustomizationPanel ();
		}
		
		// Weapons go through the same proficiency, toggle and gold steps as armor, checked against
		// the weapon-and-shield list.
		if (selectedWeap.Category != null) {
			// If selected weapon is proficient..
			if (!selectedWeap.Category.IsProficient (weaponAndShieldProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
				//Sorry, you're not proficient with this weapon!
				AudioClipManager.Play(SoundSource.SFX, "button_negative");
                flo_equip.ExecuteBlock ("error weapon");
				selectedWeap = new Weapon ();
				ClearSelectedItem ();
				ClearPreview ();
				return;
			}
			
			// First, reset the weapon prices
			ResetWeaponPrices();

			// Computed before the shield check, because that check must know whether the purchase
			// can go through.
			bool bought = boughtWeapVar.Contains (selectedWeap.Variant.ID) &&
			    ((selectedWeap.Skin == null && boughtWeapSkin.Contains (-selectedWeap.Variant.ID-1)) ||
			     (selectedWeap.Skin != null && boughtWeapSkin.Contains (selectedWeap.Skin.ID)));

			// If player has shield and weapon doesn't allow it, unequip shield (not when the weapon
			// is refused for lack of gold below)
			if (charCtrl.shieldIndex != null && !selectedWeap.Category.AllowShield &&
			    (bought || GameManager.StaticPlayerInstance.Gold >= selectedWeap.Variant.Gold)) {
				// Clears the worn shield's Equipped label before removing it, since a weapon
				// without AllowShield is about to be equipped or bought.
				flo_equip.ExecuteBlock ("error encumbrance");
				shieldButtons[charCtrl.shieldIndex.Value].transform.FindChild ("Text (1)")
					.GetComponent<Text> ().text = Locale._(string.Empty);
				charCtrl.RemoveShield();
			}
			
			// Second, determine whether the player has already bought the variant and the skin
			if (bought) {
				// Variant and skin are bought. Equip or unequip the item
				if (selectedWeap.Category.Type != WeaponType.Magic) {
					// Magic weapons use their own equip and buy sounds.
					sound = "equip_weapon";
				} else {
					sound = "equip_weapon_magic";
				}
				weapButtons[selectedWeap.Category.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(selectedWeap.Variant.Name);
				// Same toggle rule as armor: selecting the worn variant and skin again removes the
				// weapon.
				if (charCtrl.CurrentWeapon.Variant != null && charCtrl.CurrentWeapon.Variant == selectedWeap.Variant &&
				    charCtrl.CurrentWeapon.Skin == selectedWeap.Skin) {
					charCtrl.RemoveWeapon();
					weapButtons[selectedWeap.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._(string.Empty);
				} else {
					charCtrl.AddWeapon(selectedWeap);
					weapButtons[selectedWeap.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				}
			} else {
				// Variant or skin is not bought
				if (selectedWeap.Category.Type != WeaponType.Magic) {
					sound = "buy_weapon";
				} else {
					sound = "buy_weapon_magic";
				}
				// Check if the player has enough money
				if (GameManager.StaticPlayerInstance.Gold < selectedWeap.Variant.Gold) {
					// Sorry, you don't have enough money!!
					AudioClipManager.Play(SoundSource.SFX, "button_negative");
                    flo_equip.ExecuteBlock ("error gold");
					selectedWeap = new Weapon ();
					ClearSelectedItem ();
					ClearPreview ();
					return;
				}
				// Buy the weapon variant
				if (!boughtWeapVar.Contains (selectedWeap.Variant.ID))
					boughtWeapVar.Add (selectedWeap.Variant.ID);
				// Buy the weapon skin
				if (selectedWeap.Skin != null)
					boughtWeapSkin.Add (selectedWeap.Skin.ID);
				else
					boughtWeapSkin.Add (-selectedWeap.Variant.ID - 1);
				charCtrl.AddWeapon (selectedWeap);
				weapButtons[selectedWeap.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				GameManager.StaticPlayerInstance.Gold -= selectedWeap.Variant.Gold;
				StatsManager.AddValue (StatsManager.Stats.TGOL_SPE, selectedWeap.Variant.Gold);
				// A weapon purchase dismisses the tutorial while it is at the shop stage.
				if(GameManager.TutorialMgr.IsInStage(MIDALIN.GUI.TutorialManager.Stage.Shop)) GameManager.TutorialMgr.DismissTutorial();
			}
			AudioClipManager.Play (SoundSource.SFX, sound);
			selectedWeap = new Weapon();
			RemoveCustomizationPanel ();
		}

		// Shields are checked against the same weapon-and-shield list as weapons.
		if (selectedShield != null) {
			// If selected shield is proficient..
			if (!shields[selectedShield.Value].IsProficient ( weaponAndShieldProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
				//Sorry, you're not proficient with this shield!
				AudioClipManager.Play(SoundSource.SFX, "button_negative");
                flo_equip.ExecuteBlock ("error shield");
				selectedShield = null;
				ClearSelectedItem ();
				ClearPreview ();
				return;
			}
			
			// First, reset the shield prices
			ResetShieldPrices();

			// If player has weapon and weapon doesn't allow shield, unequip the weapon (not when the
			// shield is refused for lack of gold below)
			if (charCtrl.CurrentWeapon != Weapon.Unarmed && !charCtrl.CurrentWeapon.Category.AllowShield &&
			    (shieldBought.Contains (selectedShield.Value) || GameManager.StaticPlayerInstance.Gold >= shields[selectedShield.Value].Gold)) {
				flo_equip.ExecuteBlock ("error encumbrance");
				weapButtons[charCtrl.CurrentWeapon.Category.ID].transform.FindChild ("Text (1)")
					.GetComponent<Text> ().text = Locale._(string.Empty);
				charCtrl.RemoveWeapon();
			}
			
			// Second, determine whether the player has already bought the shield
			if (shieldBought.Contains (selectedShield.Value)) {
				// Equip or unequip the item
				sound = "equip_shield";
				// Selecting the worn shield again removes it; any other owned shield is equipped.
				if (charCtrl.shieldIndex != null && charCtrl.shieldIndex == selectedShield.Value) {
					charCtrl.RemoveShield();
					shieldButtons[selectedShield.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._(string.Empty);
				} else {
					charCtrl.AddShield(selectedShield.Value);
					shieldButtons[selectedShield.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				}
			} else {
				// Shield is not bought
				sound = "buy_shield";
				// Check if the player has enough money
				if (GameManager.StaticPlayerInstance.Gold < shields[selectedShield.Value].Gold) {
					// Sorry, you don't have enough money!!
					AudioClipManager.Play(SoundSource.SFX, "button_negative");
                    flo_equip.ExecuteBlock ("error gold");
					selectedShield = null;
					ClearSelectedItem ();
					ClearPreview ();
					return;
				}
				// Buy the shield
				shieldBought.Add(selectedShield.Value);
				charCtrl.AddShield(selectedShield.Value);
				shields[selectedShield.Value].Bought = true;
				shieldButtons[selectedShield.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				GameManager.StaticPlayerInstance.Gold -= shields[selectedShield.Value].Gold;
				StatsManager.AddValue (StatsManager.Stats.TGOL_SPE, shields[selectedShield.Value].Gold);
			}
			AudioClipManager.Play (SoundSource.SFX, sound);
			selectedShield = null;
		}
		// Trinkets have no proficiency check. Owned ones toggle against the worn trinket index;
		// new ones need enough gold.
		if (selectedTrinket != null) {
			ResetTrinketPrices();
			if (trinketBought.Contains (selectedTrinket.Value)) {
				if (charCtrl.trinketIndex != null && charCtrl.trinketIndex == selectedTrinket) {
					charCtrl.RemoveTrinket();
					trinketButtons[selectedTrinket.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._(string.Empty);
				} else {
					charCtrl.AddTrinket(selectedTrinket.Value);
					trinketButtons[selectedTrinket.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				}
			} else {
				if (GameManager.StaticPlayerInstance.Gold < trinkets[selectedTrinket.Value].Gold) {
					AudioClipManager.Play(SoundSource.SFX, "button_negative");
                    flo_equip.ExecuteBlock ("error gold");
					selectedTrinket = null;
					ClearSelectedItem ();
					ClearPreview ();
					return;
				}
				trinketBought.Add(selectedTrinket.Value);
				charCtrl.AddTrinket(selectedTrinket.Value);
				trinkets[selectedTrinket.Value].Bought = true;
				trinketButtons[selectedTrinket.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
				GameManager.StaticPlayerInstance.Gold -= trinkets[selectedTrinket.Value].Gold;
				StatsManager.AddValue (StatsManager.Stats.TGOL_SPE, trinkets[selectedTrinket.Value].Gold);
			}
			// Both redundancy passes run after any trinket change, because the potion test
			// compares against the worn trinket.
			DisableRedundantPotions ();
			DisableRedundantTrinkets ();
			AudioClipManager.Play(SoundSource.SFX, "button_positive");
			selectedTrinket = null;
		}
		// Potions skip the proficiency and equip steps. Each purchase is drunk at once: the button
		// is disabled, labelled Drunk, and the potion is added to the character.
		if (selectedPotion != null) {
			if (GameManager.StaticPlayerInstance.Gold < potions[selectedPotion.Value].Gold) {
				AudioClipManager.Play(SoundSource.SFX, "button_negative");
                flo_equip.ExecuteBlock ("error gold");
				selectedPotion = null;
				ClearSelectedItem ();
				ClearPreview ();
				return;
			}
			// Runs before the new potion is marked, so only potions bought earlier are relabelled
			// here.
			ResetPotionPrices();
			potionBought.Add(selectedPotion.Value);
			potions[selectedPotion.Value].Bought = true;
			potionButtons[selectedPotion.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Drunk");
			potionButtons[selectedPotion.Value].GetComponent<Button>().interactable = false;
			charCtrl.AddPotion(selectedPotion.Value);
			DisableRedundantPotions ();
			DisableRedundantTrinkets ();
			AudioClipManager.Play (SoundSource.SFX, "buy_potion");
			GameManager.StaticPlayerInstance.Gold -= potions[selectedPotion.Value].Gold;
			StatsManager.AddValue (StatsManager.Stats.TGOL_SPE, potions[selectedPotion.Value].Gold);
			// Every potion purchase adds one to the TPOT_DRU stat.
			StatsManager.AddValue (StatsManager.Stats.TPOT_DRU, 1);
			selectedPotion = null;
		}
		// Reached only when no block returned early; afterwards the buy button reads Buy again.
		GameManager.StaticPlayerInstance.InvalidateProperties ();
		buyButton.transform.Find ("Text").GetComponent<Text> ().text = Locale._("Buy");
	}

	/// <summary>
	/// Disables the redundant potions.
	/// </summary>
	private void DisableRedundantPotions(){
		// Sums the modifiers of every drunk potion. Each entry in potionIndex is read with .Value,
		// so each one must hold a value.
		Modifier mod = new Modifier (0, 0, 0, 0, 0, 0);
		foreach (int? index in charCtrl.potionIndex) {
			mod += potions [index.Value].Modifiers;
		}
		Modifier trinketTotal = new Modifier(0,0,0,0,0,0);
		// Only the worn trinket counts here, and it is kept apart from the potion total so the two
		// can be compared stat by stat.
		if(charCtrl.trinketIndex != null) {
			trinketTotal += trinkets[charCtrl.trinketIndex.Value].Modifiers;
		}
		for (int i = 0; i < potions.Length; i++) {
			// A potion's button is turned off only when none of its six stats beats the larger of
			// two totals: everything already drunk, and the worn trinket. For example, with drunk
			// HP 10 and trinket HP 15, a potion giving HP 12 and nothing else stays disabled,
			// while one giving HP 20 stays clickable.
			bool redundant =  potions[i].Modifiers.HP <= ((mod.HP > trinketTotal.HP)?mod.HP:trinketTotal.HP) && 
				       potions[i].Modifiers.DamageReduction <= ((mod.DamageReduction > trinketTotal.DamageReduction)?mod.DamageReduction:trinketTotal.DamageReduction) &&
				       potions[i].Modifiers.Damage <= ((mod.Damage > trinketTotal.Damage)?mod.Damage:trinketTotal.Damage) &&
					   potions[i].Modifiers.Power <= ((mod.Power > trinketTotal.Power)?mod.Power:trinketTotal.Power) &&
						potions[i].Modifiers.Wit <= ((mod.Wit > trinketTotal.Wit)?mod.Wit:trinketTotal.Wit) &&
					   potions[i].Modifiers.Cunning <= ((mod.Cunning > trinketTotal.Cunning)?mod.Cunning:trinketTotal.Cunning);
			potionButtons[i].GetComponent<Button>().interactable = !redundant;
		}
	}

	/// <summary>
	/// Disables the redundant trinkets.
	/// </summary>
	private void DisableRedundantTrinkets() {
		// Trinkets are compared only with the total of the drunk potions. A trinket is disabled
		// when none of its six stats exceeds that total: with drunk Power 3 and everything else 0,
		// a trinket giving Power 2 is disabled and one giving Power 4 stays clickable. With no
		// potions drunk, any trinket with a positive stat stays enabled.
		Modifier mod = new Modifier (0, 0, 0, 0, 0, 0);
		foreach (int? index in charCtrl.potionIndex) {
			mod += potions [index.Value].Modifiers;
		}
		for (int i = 0; i < trinkets.Length; i++) {
			bool redundant = trinkets[i].Modifiers.HP <= mod.HP && 
					trinkets[i].Modifiers.DamageReduction <= mod.DamageReduction && 
					trinkets[i].Modifiers.Damage <= mod.Damage &&
					trinkets[i].Modifiers.Power <= mod.Power &&
					trinkets[i].Modifiers.Wit <= mod.Wit &&
					trinkets[i].Modifiers.Cunning <= mod.Cunning;
			// Buttons are indexed by array position here but by ID when they are created, so each
			// trinket's ID has to match its position.
			trinketButtons[i].GetComponent<Button>().interactable = !redundant;
		}
	}
	
	/// <summary>
	/// Expires the drunk potions.
	/// </summary>
	public void ExpirePotions(){
		// Empties the character's drunk list and removes the potion effects. It then resets every
		// potion button to its gold and enabled state, clears the Bought flags and re-enables all
		// trinkets. Both redundancy passes then run against an empty potion total.
		charCtrl.potionIndex.Clear ();
		charCtrl.RemovePotions ();

		for (int i=0; i<potions.Length; i++) {
			potionButtons[i].GetComponent<Button>().interactable = true;
			potionButtons[i].transform.FindChild("Text (1)").GetComponent<Text>().text = potions[i].Gold.ToString();
        }
		potionBought.Clear ();
		foreach (Potion item in potions) {
			if (item == null) continue;
			item.Bought = false;
		}
		for (int i=0; i<trinkets.Length; i++) {
			trinketButtons[i].GetComponent<Button>().interactable = true;
		}
		// Properties are invalidated before the redundancy passes re-disable buttons.
		GameManager.StaticPlayerInstance.InvalidateProperties ();
		DisableRedundantPotions ();
		DisableRedundantTrinkets ();
	}
	
	/// <summary>
	/// Clears the preview.
	/// </summary>
	public void ClearPreview() {
		// Remove all instances of prefabs
		foreach (Transform t in previewSpot) {
			// Unity's Destroy removes objects at the end of the frame, so the old clones still
			// exist until then.
			Destroy(t.gameObject);
		}
	}
	
	/// <summary>
	/// Previews the selected item.
	/// </summary>
	public void PreviewSelectedItem() {
		// Restores the camera size captured in Start, since an earlier Greater magic preview may
		// have changed it.
		ShopCamera.orthographicSize = baseShopCamSize;
		// Clone prefabs of the selected armor and weapon
		FakeHead.SetActive (false);
		// There is one branch per kind of selection, tried in the order armor, weapon, shield,
		// trinket, potion. Each branch destroys the old clones and spawns the first prefab whose
		// name equals the item's ModelName. When no prefab matches, the old preview is gone and
		// nothing takes its place.
		if (selectedArm.Category != null) {
			FakeHead.SetActive (true);
			foreach (Transform t in previewSpot) {
				Destroy(t.gameObject);
			}
			itemDescription.text = Locale._(selectedArm.Variant.Description);
			// Index 0 of the skin list is the null base entry and is labelled Base.
			SkinName.text = (shopArmSkins[skinIndex] == null)? Locale._("Base") : Locale._(shopArmSkins[skinIndex].Name);
			VariantName.text = Locale._(selectedArm.Variant.Name);
			DisplayModifiers (selectedArm.Variant.Modifiers);

			foreach (GameObject item in armorPrefabs) {
				if(item.name == selectedArm.Variant.ModelName){
					GameObject g = Instantiate(item);
					// The material is captured from the first clone of this variant, before any
					// skin is applied. It is read from the clone's own Renderer or, failing that,
					// from the first Renderer among its children.
					if (!baseArmSkins.ContainsKey (selectedArm.Variant.ID)) {
						if (g.GetComponent<Renderer>() != null) {
							baseArmSkins.Add(selectedArm.Variant.ID, g.GetComponent<Renderer>().material);
						} else {
							baseArmSkins.Add(selectedArm.Variant.ID, g.GetComponentInChildren<Renderer>().material);
						}
					}
					// The base entry gets the cached material; any other entry gets the selected
					// skin's DLC material.
					if (g.GetComponent<Renderer>() != null) {
						g.GetComponent<Renderer>().material = (shopArmSkins[skinIndex] == null)?
							baseArmSkins[selectedArm.Variant.ID] : selectedArm.Skin.Material;
					} else {
						g.GetComponentInChildren<Renderer>().material = (shopArmSkins[skinIndex] == null)?
							baseArmSkins[selectedArm.Variant.ID] : selectedArm.Skin.Material;
					}
					g.name = item.name + "_preview";
					// Children whose name contains Anano are kept and moved to the character
					// layer; every other child object is destroyed.
					foreach (Transform child in g.transform) {
						if (!child.name.Contains("Anano")) {
							Destroy(child.gameObject);
						} else {
							child.gameObject.layer = characterLayer;
                            
						}
					}
					g.layer = characterLayer;

					// The helmet child has to be named after the prefab plus _helm_Anano. It gets
					// the same material and a DuplicateFaces component.
					if (selectedArm.Variant.HasHelm) {
						GameObject helmet = g.transform.FindChild (item.name+"_helm_Anano").gameObject;
						if (helmet.GetComponent<Renderer>() != null) {
							helmet.GetComponent<Renderer>().material = (shopArmSkins[skinIndex] == null)?
								baseArmSkins[selectedArm.Variant.ID] : selectedArm.Skin.Material;
						} else {
							helmet.GetComponentInChildren<Renderer>().material = (shopArmSkins[skinIndex] == null)?
								baseArmSkins[selectedArm.Variant.ID] : selectedArm.Skin.Material;
						}
						helmet.AddComponent<DuplicateFaces> ();
					}
					
					// Scaled to 0.28 and placed 0.58 below previewSpot before parenting. SetParent
					// keeps world position by default, so the clone stays where it was placed.
					g.transform.localScale = Vector3.one * 0.28f;
					g.transform.position = previewSpot.transform.position - Vector3.up * 0.58f;
					g.transform.SetParent (previewSpot);
					break;
				}
			}
		} else if (selectedWeap.Category != null) {
			// Compared with the category's raw name, not its localized text.
			if (selectedWeap.Category.Name == "Greater magic") {
				ShopCamera.orthographicSize = CamFix_GreaSpel;
			}
			foreach (Transform t in previewSpot) {
				Destroy(t.gameObject);
			}
			string note = string.Empty;
			// Notes exist only for the four types below. For any other type the note stays empty
			// and its text object is hidden.
			switch (selectedWeap.Category.Type) {
				case WeaponType.Slash:
					note += Locale._("Effective against light armored foes") + ".";
					break;
				case WeaponType.Blunt:
					note += Locale._("Effective against heavy armored foes") + ".";
					break;
				case WeaponType.Pierce:
					note += Locale._("Effective against beasts") + ".";
					break;
				case WeaponType.Magic:
					note += Locale._("Cannot wield a shield") + ".";
					break;
			}
			itemDescription.text = Locale._(selectedWeap.Variant.Description);
            weaponNote.text = note;
            if (string.IsNullOrEmpty(note)) weaponNote.gameObject.SetActive(false);
            else weaponNote.gameObject.SetActive(true);
            SkinName.text = (shopWeapSkins[skinIndex] == null)? Locale._("Base") : Locale._(shopWeapSkins[skinIndex].Name);
			VariantName.text = Locale._(selectedWeap.Variant.Name);
			DisplayModifiers (selectedWeap.Variant.Modifiers);
			
			// Find now the value of the modifier for the scale of the shown variants
			foreach (GameObject item in weaponPrefabs) {
				if(item.name == selectedWeap.Variant.ModelName){
					GameObject g;
					// Thrown weapons are previewed from the prefab's Weapon child alone.
					if(selectedWeap.Category.Throw) {
						g = Instantiate(item.transform.Find("Weapon").gameObject);
					} else {
						g = Instantiate(item);
					}
					if (!baseWeapSkins.ContainsKey (selectedWeap.Variant.ID)) {
						if (g.GetComponent<Renderer>() != null) {
							baseWeapSkins.Add(selectedWeap.Variant.ID, g.GetComponent<Renderer>().material);
						} else {
							baseWeapSkins.Add(selectedWeap.Variant.ID, g.GetComponentInChildren<Renderer>().material);
						}
					}
					if (g.GetComponent<Renderer>() != null) {
						g.GetComponent<Renderer>().material = (shopWeapSkins[skinIndex] == null)?
							baseWeapSkins[selectedWeap.Variant.ID] : selectedWeap.Skin.Material;
					} else {
						g.GetComponentInChildren<Renderer>().material = (shopWeapSkins[skinIndex] == null)?
							baseWeapSkins[selectedWeap.Variant.ID] : selectedWeap.Skin.Material;
					}
					// Only the prefab's x scale is used. For example, x scale 1, ScaX 2 and
					// ShopSca 1.5 give 1 × 2 × 0.28 × 1.5 = 0.84 on every axis.
					var localScale = g.transform.localScale;
					float scale = localScale.x * selectedWeap.Variant.ScaX;
                    // Bows also clone the prefab's Back child, give it the same material, shift it
                    // 0.5 to the right and attach it to the clone.
                    if (selectedWeap.Category.Handle == HandleType.BOW) {
                        GameObject back = Instantiate(item.transform.Find("Back").gameObject);
                        if (back.GetComponent<Renderer>() != null)
                        {
                            back.GetComponent<Renderer>().material = (shopWeapSkins[skinIndex] == null) ?
                                baseWeapSkins[selectedWeap.Variant.ID] : selectedWeap.Skin.Material;
                        }
                        else
                        {
                            back.GetComponentInChildren<Renderer>().material = (shopWeapSkins[skinIndex] == null) ?
                                baseWeapSkins[selectedWeap.Variant.ID] : selectedWeap.Skin.Material;
                        }
                        back.transform.localPosition += Vector3.right * 0.5f;
                        back.transform.SetParent(g.transform);
                    }
                    g.name = item.name + "_preview";
					// GetComponentsInChildren includes the root, so the clone and all its
					// descendants end up on the character layer.
					foreach (Transform child in g.GetComponentsInChildren<Transform>()) {
						child.gameObject.layer = characterLayer;
                    }
					g.layer = characterLayer;
					
					g.transform.localScale = scale * Vector3.one * 0.28f * selectedWeap.Variant.ShopSca;
					// ShopPos raises the clone: with ShopPos 0.05 it sits 0.15 below previewSpot.
					// ShopRot sets the tilt around the x axis.
					g.transform.position = previewSpot.transform.position - Vector3.up * (0.2f - selectedWeap.Variant.ShopPos);
					g.transform.Rotate (selectedWeap.Variant.ShopRot, 0, 0);
					g.transform.SetParent (previewSpot);
					break;
				}
			}
		} else if (selectedShield != null) {
			int index = selectedShield.Value;
			// Remove all instances of prefabs
			foreach (Transform t in previewSpot) {
				Destroy(t.gameObject);
			}
			
			// Find now the value of the modifier for the scale of the shown variants
			foreach (GameObject item in weaponPrefabs) {
				// Shields get no skin handling and use the same scale and placement rule as
				// weapons.
				if(item.name == shields[index].ModelName){
					GameObject g = Instantiate(item);
					var localScale = g.transform.localScale;
					float scale = localScale.x * shields[index].ScaX;
					
					g.name = item.name + "_preview";
					foreach (Transform child in g.GetComponentsInChildren<Transform>()) {
						child.gameObject.layer = characterLayer;
					}
					g.layer = characterLayer;
					
					g.transform.localScale = scale * Vector3.one * 0.28f * shields[index].ShopSca;
					g.transform.position = previewSpot.transform.position - Vector3.up * (0.2f - shields[index].ShopPos);
					g.transform.Rotate (shields[index].ShopRot, 0, 0);
					g.transform.SetParent (previewSpot);
					break;
				}
			}
		} else if (selectedTrinket != null) {
			int index = selectedTrinket.Value;
			// Remove all instances of prefabs
			foreach (Transform t in previewSpot) {
				Destroy(t.gameObject);
			}
			
			// Find the prefab of the selected trinket
			foreach (GameObject item in trinketPrefabs) {
				if(item.name == trinkets[index].ModelName){
					GameObject g = Instantiate(item);
					g.name = item.name + "_preview";
					// Trinkets are drawn at 64 times their size, except the model named Cake at 6;
					// only the root object is put on the character layer.
					g.transform.localScale = Vector3.one * 64;
					if (trinkets[index].ModelName == "Cake") g.transform.localScale = Vector3.one * 6;
					g.transform.position = previewSpot.transform.position;
					g.layer = characterLayer;
					g.SetActive(true);
					g.transform.SetParent (previewSpot);
					break;
				}
			}
		} else if (selectedPotion != null) {
			int index = selectedPotion.Value;
			// Remove all instances of prefabs
			foreach (Transform t in previewSpot) {
				Destroy(t.gameObject);
			}
			
			// Find the prefab of the selected potion
			foreach (GameObject item in potionPrefabs) {
				if(item.name == potions[index].ModelName){
					GameObject g = Instantiate(item);
					g.name = item.name + "_preview";
					// Potions are drawn at 42 times their size, with only the root object on the
					// character layer.
					g.transform.localScale = Vector3.one * 42;
					g.transform.position = previewSpot.transform.position;
					g.layer = characterLayer;
					g.SetActive(true);
					g.transform.SetParent (previewSpot);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Initializes the proficiencies.
	/// </summary>
	private void InitializeProficiencies(out List<Profinciency>[] proficiencies, string CSV) {
		// Ten slots are allocated, one per background index, and CSV row i fills slot i. Each list
		// starts with BAS, adds every P, W and C column whose value converts to true, then adds
		// one fixed tag chosen by the row number.
		proficiencies = new List<Profinciency>[10];
		var csv = CSVReader.Read(CSV);
		for (int i=0; i<csv.Count; i++) {
			var dict = csv [i];
			proficiencies [i] = new List<Profinciency> ();
			proficiencies [i].Add (Profinciency.BAS);
			if (Convert.ToBoolean (dict ["P0"]))
				proficiencies [i].Add (Profinciency.P0);
			if (Convert.ToBoolean (dict ["P1"]))
				proficiencies [i].Add (Profinciency.P1);
			if (Convert.ToBoolean (dict ["P2"]))
				proficiencies [i].Add (Profinciency.P2);
			if (Convert.ToBoolean (dict ["P3"]))
				proficiencies [i].Add (Profinciency.P3);

			if (Convert.ToBoolean (dict ["W0"]))
				proficiencies [i].Add (Profinciency.W0);
			if (Convert.ToBoolean (dict ["W1"]))
				proficiencies [i].Add (Profinciency.W1);
			if (Convert.ToBoolean (dict ["W2"]))
				proficiencies [i].Add (Profinciency.W2);
			if (Convert.ToBoolean (dict ["W3"]))
				proficiencies [i].Add (Profinciency.W3);

			if (Convert.ToBoolean (dict ["C0"]))
				proficiencies [i].Add (Profinciency.C0);
			if (Convert.ToBoolean (dict ["C1"]))
				proficiencies [i].Add (Profinciency.C1);
			if (Convert.ToBoolean (dict ["C2"]))
				proficiencies [i].Add (Profinciency.C2);
			if (Convert.ToBoolean (dict ["C3"]))
				proficiencies [i].Add (Profinciency.C3);
			
			// Row 0 gets COM, row 1 WOO, and so on up to row 9, which gets BAR.
			switch (i) {
				case 0:
					proficiencies [i].Add (Profinciency.COM);
					break;
				case 1:
					proficiencies [i].Add (Profinciency.WOO);
					break;
				case 2:
					proficiencies [i].Add (Profinciency.STO);
					break;
				case 3:
					proficiencies [i].Add (Profinciency.BLO);
					break;
				case 4:
					proficiencies [i].Add (Profinciency.TRI);
					break;
				case 5:
					proficiencies [i].Add (Profinciency.TEM);
					break;
				case 6:
					proficiencies [i].Add (Profinciency.SHI);
					break;
				case 7:
					proficiencies [i].Add (Profinciency.MAG);
					break;
				case 8:
					proficiencies [i].Add (Profinciency.HUN);
					break;
				case 9:
					proficiencies [i].Add (Profinciency.BAR);
					break;
			}
		}
	}

	/// <summary>
	/// Initializes the armors.
	/// </summary>
	private void InitializeArmors() {
		// Both the local dictionary and the static ArmorCategory.Category table are cleared first,
		// so a repeated load does not hit duplicate keys in Dictionary.Add.
		arm.Clear ();
		ArmorCategory.Category.Clear ();
		var csv = CSVReader.Read ("Armory/Armors");
		for (int i=0; i<csv.Count; i++) {
			var dict = csv [i];
			List<Profinciency> proficiencies = new List<Profinciency>();
			// The Category column is parsed as a Profinciency value and becomes the category's
			// only proficiency.
			proficiencies.Add ((Profinciency) Enum.Parse (typeof(Profinciency), dict ["Category"].ToString()));
			ArmorCategory armor = new ArmorCategory ((int)dict ["ID"], (string)dict ["Name"], proficiencies);
			arm.Add (armor.ID, armor);
			ArmorCategory.Category.Add (armor.ID, armor);
		}

		aVariants.Clear ();
		ArmorVariant.Variants.Clear ();
		aSkins.Clear ();
		ArmorSkin.Skins.Clear ();

		csv.Clear ();
		csv = CSVReader.Read ("Armory/ArmorVariants");
		for (int i = 0; i < csv.Count; i++) {
			var dict = csv [i];
			ArmorVariant variant = new ArmorVariant((int)dict["ID"]);
			variant.ArmorId = (int)dict ["Category"];
			// The category gets its entry before the FBX check, so a category whose rows all lack
			// a model ends up with an empty list and no shop button.
			if (!aVariants.ContainsKey (variant.ArmorId)) aVariants.Add (variant.ArmorId, new List<ArmorVariant> ());
			if (string.IsNullOrEmpty(dict["FBX"].ToString())) continue;
			variant.Name = dict ["Name"].ToString ();
			variant.ModelName = dict ["FBX"].ToString ();
			variant.Description = dict ["Description"].ToString ();
			variant.Gold = (int)dict ["Gold"];
			// Armor variants pass 0 in the position that the weapon loader fills from the Dmg
			// column.
			variant.Modifiers = new Modifier ((int)dict ["Pow"], (int)dict ["Wit"], (int)dict ["Cun"], (int)dict ["HP"],  0, (int)dict ["Res"], 1, 1, 0);
			variant.HasHelm = Convert.ToBoolean (dict ["Has Helm?"]);
			variant.DisplayEars = Convert.ToBoolean (dict ["Ears"]);
			variant.DisplayHair = Convert.ToBoolean (dict ["Hair"]);
			variant.DisplayUpArms = Convert.ToBoolean (dict ["Arms U"]);
			variant.DisplayLowArms = Convert.ToBoolean (dict ["Arms L"]);
			variant.DisplayHands = Convert.ToBoolean (dict ["Hands"]);
			variant.DisplayBody = Convert.ToBoolean (dict ["Body"]);
			variant.DisplayUpLegs = Convert.ToBoolean (dict ["Legs U"]);
			variant.DisplayMidLegs = Convert.ToBoolean (dict ["Legs M"]);
			variant.DisplayLowLegs = Convert.ToBoolean (dict ["Legs L"]);
			variant.DisplayFeet = Convert.ToBoolean (dict ["Feet"]);
			variant.Owned = true;
			aVariants [variant.ArmorId].Add (variant);
			ArmorVariant.Variants.Add (variant.ID, variant);
			// Registers a null skin under -variantID-1 in both tables. This is the same sentinel
			// that Buy stores for a base skin.
			aSkins [-variant.ID - 1] = null;
			ArmorSkin.Skins.Add (-variant.ID - 1, null);
		}

		csv.Clear ();
		csv = CSVReader.Read ("Armory/ArmorSkins");
		for (int i = 0; i < csv.Count; i++) {
			var dict = csv [i];
			ArmorSkin skin = new ArmorSkin ();
			skin.ItemId = (int)dict ["Item"];
			skin.Name = dict ["Name"].ToString ();
			// The material is loaded from Resources under DLC/ASkins using the Material column;
			// the as cast gives null when the result is not a Material.
			skin.Material = Resources.Load ("DLC/ASkins/" + dict ["Material"].ToString()) as Material;
			skin.ID = (int)dict ["ID"];
			skin.Owned = true;
			// Skins are grouped by their Item value, which AutoselectArmorSkin looks up with a
			// variant ID.
			if (!aSkins.ContainsKey (skin.ItemId)) aSkins [skin.ItemId] = new List<ArmorSkin> ();
			aSkins [skin.ItemId].Add (skin);
			ArmorSkin.Skins.Add (skin.ID, skin);
		}

		// Load external expansions
		var expansionPrefabs = Resources.LoadAll<GameObject> ("DLC/AVariants");
		// Appends every GameObject found under DLC/AVariants after the inspector prefabs, so
		// previews can find them by name, and shares the grown array with the character
		// controller.
		int l = armorPrefabs.Length;
		Array.Resize<GameObject> (ref armorPrefabs, l + expansionPrefabs.Length);
		Array.Copy (expansionPrefabs, 0, armorPrefabs, l, expansionPrefabs.Length);
		charCtrl.armorPrefabs = armorPrefabs;
	}

	/// <summary>
	/// Initializes the weapons.
	/// </summary>
	private void InitializeWeapons(){
		// Same structure as InitializeArmors, with extra weapon columns for shield use, type,
		// reach, handle bone and animation set.
		weap.Clear ();
		WeaponCategory.Category.Clear ();
		var csv = CSVReader.Read ("Armory/Weapons");
		for (int i=0; i<csv.Count; i++) {
			var dict = csv [i];
			List<Profinciency> proficiencies = new List<Profinciency>();
			proficiencies.Add ((Profinciency) Enum.Parse (typeof(Profinciency), dict ["Category"].ToString()));
			WeaponCategory weapon = new WeaponCategory ((int)dict ["ID"], (string)dict ["Name"], proficiencies);
			weapon.AllowShield = Convert.ToBoolean (dict ["Shield"]);
			weapon.Type = (WeaponType) Enum.Parse (typeof(WeaponType), dict ["Type"].ToString());
			weapon.Reach = (WeaponReach) Enum.Parse (typeof(WeaponReach), dict ["Reach"].ToString());
			weapon.Handle = (HandleType) Enum.Parse (typeof(HandleType), dict ["Bone"].ToString());
			weapon.AnimSet = (int)dict ["AnimSet"];
			weapon.Throw = Convert.ToBoolean (dict ["Throw"]);
			// The three throw timing columns are read only for categories marked Throw.
			if(weapon.Throw) {
				weapon.WaitTime = Convert.ToSingle(dict["WaitTime"]);
				weapon.zDist = Convert.ToSingle(dict["zDist"]);
				weapon.zSpeed = Convert.ToSingle(dict["zSpeed"]);
			}
			weap.Add (weapon.ID, weapon);
			WeaponCategory.Category.Add (weapon.ID, weapon);
		}

		wVariants.Clear ();
		WeaponVariant.Variants.Clear ();
		wSkins.Clear ();
		WeaponSkin.Skins.Clear ();
		
		csv.Clear ();
		csv = CSVReader.Read ("Armory/WeaponVariants");
		for (int i = 0; i < csv.Count; i++) {
			var dict = csv [i];
			WeaponVariant variant = new WeaponVariant((int)dict["ID"]);
			variant.WeaponId = (int)dict ["Category"];
			if (!wVariants.ContainsKey (variant.WeaponId)) wVariants.Add (variant.WeaponId, new List<WeaponVariant> ());
			// Weapon rows are skipped when the Prefab column is empty. The category's list is
			// still created first, so such a category ends up with no button.
			if (string.IsNullOrEmpty(dict["Prefab"].ToString())) continue;
			variant.Name = dict ["Name"].ToString ();
			variant.ModelName = dict ["Prefab"].ToString ();
			variant.Description = dict ["Description"].ToString ();
			variant.Gold = (int)dict ["Gold"];
			variant.Modifiers = new Modifier((int)dict ["Pow"], (int)dict ["Wit"], (int)dict ["Cun"], (int)dict ["HP"], (int)dict ["Dmg"], (int)dict ["Res"], 1, 1, 0);
			variant.CustomAnim = Convert.ToBoolean (dict ["CustomAnim"]);
			variant.PosX = Convert.ToSingle (dict ["PosX"]);
			variant.PosY = Convert.ToSingle (dict ["PosY"]);
			variant.PosZ = Convert.ToSingle (dict ["PosZ"]);
			variant.RotX = Convert.ToSingle (dict ["RotX"]);
			variant.RotY = Convert.ToSingle (dict ["RotY"]);
			variant.RotZ = Convert.ToSingle (dict ["RotZ"]);
			variant.ScaX = Convert.ToSingle (dict ["ScaX"]);
			variant.ScaY = Convert.ToSingle (dict ["ScaY"]);
			variant.ScaZ = Convert.ToSingle (dict ["ScaZ"]);
			variant.ShopPos = Convert.ToSingle (dict ["ShopPos"]);
			variant.ShopRot = Convert.ToSingle (dict ["ShopRot"]);
			variant.ShopSca = Convert.ToSingle (dict ["ShopSca"]);
			variant.Owned = true;
			wVariants [variant.WeaponId].Add (variant);
			WeaponVariant.Variants.Add (variant.ID, variant);
			// Registers a null base skin under -variantID-1, the same sentinel used for armor.
			wSkins [-variant.ID - 1] = null;
			WeaponSkin.Skins.Add (-variant.ID - 1, null);
		}

		csv.Clear ();
		csv = CSVReader.Read ("Armory/WeaponSkins");
		for (int i = 0; i < csv.Count; i++) {
			var dict = csv [i];
			WeaponSkin skin = new WeaponSkin ();
			skin.ItemId = (int)dict ["Item"];
			skin.Name = dict ["Name"].ToString ();
			skin.Material = Resources.Load ("DLC/WSkins/" + dict ["Material"].ToString()) as Material;
			skin.ID = (int)dict ["ID"];
			skin.Owned = true;
			if (!wSkins.ContainsKey (skin.ItemId)) wSkins [skin.ItemId] = new List<WeaponSkin> ();
			wSkins [skin.ItemId].Add (skin);
			WeaponSkin.Skins.Add (skin.ID, skin);
		}

		// Load external expansions
		var expansionPrefabs = Resources.LoadAll<GameObject> ("DLC/WVariants");
		// Appends every GameObject found under DLC/WVariants and shares the grown array with the
		// character controller.
		int l = weaponPrefabs.Length;
		Array.Resize<GameObject> (ref weaponPrefabs, l + expansionPrefabs.Length);
		Array.Copy (expansionPrefabs, 0, weaponPrefabs, l, expansionPrefabs.Length);
		charCtrl.weaponPrefabs = weaponPrefabs;
	}

	#region Fix Shop Preview
	[Header("Fix Shop Preview")]
	public Camera ShopCamera;
	/// <summary>
	/// Orthographic size captured at the end of Start and restored at each preview.
	/// </summary>
	private float baseShopCamSize;

	/// <summary>
	/// Camera size used while a Greater magic weapon is previewed.
	/// </summary>
	public float CamFix_GreaSpel = 1.4f;
	#endregion

	/// <summary>
	/// Start this instance.
	/// </summary>
    void Start() {
		// Set the character layer
		characterLayer = LayerMask.NameToLayer ("character");

		// The order matters here. The controller is fetched first because the loaders hand it
		// prefab arrays and it supplies the shield, trinket and potion catalogs. Buttons are built
		// only after the catalogs and proficiency lists exist.
		charCtrl = GetComponent<CharacterController> ();
		InitializeArmors ();
		InitializeWeapons ();
		shields = charCtrl.GetShields ();
		trinkets = charCtrl.GetTrinkets ();
		potions = charCtrl.GetPotions ();
        // Removed again in OnDestroy.
        Locale.LanguageChanged += Locale_LanguageChanged;
        InitializeProficiencies (out armorProficiencies, "Armory/ArmorProficiencies");
		InitializeProficiencies (out weaponAndShieldProficiencies, "Armory/WeaponShieldProficiencies");
		// Fixed sets used by the POWER, WIT and CUNNING filters; each begins with BAS.
		powProf.Add (Profinciency.BAS);
		powProf.Add (Profinciency.COM);
		powProf.Add (Profinciency.P0);
		powProf.Add (Profinciency.P1);
		powProf.Add (Profinciency.P2);
		powProf.Add (Profinciency.P3);
		powProf.Add (Profinciency.SHI);
		powProf.Add (Profinciency.BLO);
		powProf.Add (Profinciency.HUN);
		witProf.Add (Profinciency.BAS);
		witProf.Add (Profinciency.W0);
		witProf.Add (Profinciency.W1);
		witProf.Add (Profinciency.W2);
		witProf.Add (Profinciency.W3);
		witProf.Add (Profinciency.MAG);
		witProf.Add (Profinciency.TEM);
		witProf.Add (Profinciency.WOO);
		cunProf.Add (Profinciency.BAS);
		cunProf.Add (Profinciency.C0);
		cunProf.Add (Profinciency.C1);
		cunProf.Add (Profinciency.C2);
		cunProf.Add (Profinciency.C3);
		cunProf.Add (Profinciency.TRI);
		cunProf.Add (Profinciency.BAR);
		cunProf.Add (Profinciency.STO);

		// Initialize items in the shop list
		InitializeShopShield ();
		// Shields are created before armor, so they appear first in the shared armor list.
		InitializeShopArmor ();
		InitializeShopWeapon ();
		InitializeShopTrinkets ();
		InitializeShopPotions ();
		
		// Show all items
		FilterEquipment (AttributeFilter.ALL);

		// Text colours are refreshed through UpdateListOnProficiencies whenever the player's
		// background changes.
		GameManager.StaticPlayerInstance.BackgroundChange += StaticPlayerInstance_BackgroundChange;
		
		#region Init Variants'n'Skins
		PreviousVariant.onClick.AddListener(DoPreviousVariant);
		NextVariant.onClick.AddListener(DoNextVariant);
		PreviousSkin.onClick.AddListener(DoPreviousSkin);
		NextSkin.onClick.AddListener(DoNextSkin);
		#endregion

		#region Fix Shop Preview
		baseShopCamSize = ShopCamera.orthographicSize;
		#endregion
	}

	/// <summary>
	/// Unsubscribes both handlers so the static events stop calling into this destroyed component.
	/// </summary>
	void OnDestroy() {
		Locale.LanguageChanged -= Locale_LanguageChanged;
		GameManager.StaticPlayerInstance.BackgroundChange -= StaticPlayerInstance_BackgroundChange;
	}

	void StaticPlayerInstance_BackgroundChange (int background)
	{
		UpdateListOnProficiencies ();
	}

	void Locale_LanguageChanged (object pre, object current)
	{
        // Rewrites category names, not variant names, on the armor and weapon buttons. It then
        // rewrites the names of shields, trinkets and potions, and puts the Equipped and Drunk
        // labels back in the new language.
        foreach (ArmorCategory item in arm.Values)
        {
            if (item == null || aVariants[item.ID].Count == 0) continue;
            armButtons[item.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(item.Name);
        }
        // Only the worn armor's price label is rewritten here.
        if (charCtrl.CurrentArmor != Armor.Unarmored)
            armButtons[charCtrl.CurrentArmor.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
        foreach (WeaponCategory item in weap.Values)
        {
            if (item == null || wVariants[item.ID].Count == 0) continue;
            weapButtons[item.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(item.Name);
        }
        if (charCtrl.CurrentWeapon.Category != null && charCtrl.CurrentWeapon != Weapon.Unarmed)
            weapButtons[charCtrl.CurrentWeapon.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
        foreach (Shield item in shields)
        {
            if (item == null) continue;
            shieldButtons[item.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(item.Name);
        }
        if (charCtrl.shieldIndex != null)
            shieldButtons[charCtrl.shieldIndex.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
        foreach (Trinket item in trinkets)
        {
            if (item == null) continue;
            trinketButtons[item.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(item.Name);
        }
        if (charCtrl.trinketIndex != null)
            trinketButtons[charCtrl.trinketIndex.Value].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Equipped");
        foreach (Potion item in potions)
        {
            if (item == null) continue;
            potionButtons[item.ID].transform.FindChild("Text").GetComponent<Text>().text = Locale._(item.Name);
        }
        foreach (int id in potionBought)
            potionButtons[id].transform.FindChild("Text (1)").GetComponent<Text>().text = Locale._("Drunk");
    }

	/// <summary>
	/// Returns the commoner items upon class change.
	/// </summary>
	public void ReturnCommonerItemsUponClassChange() {
		// After a background change, worn weapon or armor the player is no longer proficient with
		// is refunded at half the variant's gold, using integer division, so 75 gives 37. The
		// variant is removed from the bought list and taken off, and its button shows the full
		// price again. Bought skin entries are left as they are.
		if (charCtrl.CurrentWeapon.Category != null &&
		    !charCtrl.CurrentWeapon.Category.IsProficient (weaponAndShieldProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
			selectedWeap = charCtrl.CurrentWeapon;
			charCtrl.EarnGold(selectedWeap.Variant.Gold / 2);
			boughtWeapVar.Remove(selectedWeap.Variant.ID);
			charCtrl.RemoveWeapon();
			weapButtons[selectedWeap.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = selectedWeap.Variant.Gold.ToString();
		}
		
		if (charCtrl.CurrentArmor.Category != null &&
		    !charCtrl.CurrentArmor.Category.IsProficient (armorProficiencies [GameManager.StaticPlayerInstance.BackgroundIndex])) {
			selectedArm = charCtrl.CurrentArmor;
			charCtrl.EarnGold(selectedArm.Variant.Gold / 2);
			boughtArmVar.Remove(selectedArm.Variant.ID);
			charCtrl.TakeOffArmor();
			armButtons[selectedArm.Category.ID].transform.FindChild("Text (1)").GetComponent<Text>().text = selectedArm.Variant.Gold.ToString();
		}
		GameManager.StaticPlayerInstance.InvalidateProperties ();
	}

	/// <summary>
	/// Serializes the bought and equipped items.
	/// </summary>
	public JSONNode Serialize() {
		// Writes the bought variant and skin lists under long keys. The equipped weapon and armor
		// are written as a variant ID plus either a skin ID or the -variantID-1 base sentinel.
		JSONNode result = new JSONClass ();
		int counter = 0;
		foreach (int id in boughtWeapVar) {
			result ["weapon_v"] [counter++] = new JSONData (id);
		}
		foreach (int id in boughtWeapSkin) {
			result ["weapon_s"] [counter++] = new JSONData (id);
		}
		if (charCtrl.CurrentWeapon != null && charCtrl.CurrentWeapon != Weapon.Unarmed) {
			result ["eq_weapon_v"] = new JSONData (charCtrl.CurrentWeapon.Variant.ID);
			result ["eq_weapon_s"] = (charCtrl.CurrentWeapon.Skin != null) ?
				new JSONData (charCtrl.CurrentWeapon.Skin.ID) : new JSONData (-charCtrl.CurrentWeapon.Variant.ID - 1);
		}

		counter = 0;
		foreach (int id in boughtArmVar) {
			result ["armor_v"] [counter++] = new JSONData (id);
		}
		foreach (int id in boughtArmSkin) {
			result ["armor_s"] [counter++] = new JSONData (id);
		}
		if (charCtrl.CurrentArmor != null && charCtrl.CurrentArmor != Armor.Unarmored) {
			result ["eq_armor_v"] = new JSONData (charCtrl.CurrentArmor.Variant.ID);
			result ["eq_armor_s"] = (charCtrl.CurrentArmor.Skin != null) ?
				new JSONData (charCtrl.CurrentArmor.Skin.ID) : new JSONData (-charCtrl.CurrentArmor.Variant.ID - 1);
		}

		counter = 0;
		foreach (int id in shieldBought) {
			result ["shield"] [counter++] = new JSONData (id);
		}
		// A shield or trinket that is not worn is written as null.
		result ["equippedShield"] = charCtrl.shieldIndex.HasValue ? new JSONData (charCtrl.shieldIndex.Value) : null;

		counter = 0;
		foreach (int id in trinketBought) {
			result ["trinket"] [counter++] = new JSONData (id);
		}
		result ["equippedTrinket"] = charCtrl.trinketIndex.HasValue ? new JSONData (charCtrl.trinketIndex.Value) : null;

		counter = 0;
		// Potions are saved from the character's drunk list rather than from potionBought.
		foreach (int? id in charCtrl.potionIndex) {
			result ["potion"] [counter++] = id.HasValue ? new JSONData (id.Value) : null;
		}
		return result;
	}

	/// <summary>
	/// Serializes the bought and equipped items with short keys.
	/// </summary>
	public JSONNode DumpSerialize() {
		// Same content as Serialize under short keys: bw and ba for bought weapon and armor lists,
		// e_w and e_a for equipped items, bs, bt and bp for shields, trinkets and potions, and s
		// and t for the worn shield and trinket.
		JSONNode result = new JSONClass ();
		int counter = 0;
		foreach (int id in boughtWeapVar) {
			result ["bw_v"] [counter++] = new JSONData (id);
		}
		foreach (int id in boughtWeapSkin) {
			result ["bw_s"] [counter++] = new JSONData (id);
		}
		if (charCtrl.CurrentWeapon != null && charCtrl.CurrentWeapon != Weapon.Unarmed) {
			result ["e_w_v"] = new JSONData (charCtrl.CurrentWeapon.Variant.ID);
			result ["e_w_s"] = (charCtrl.CurrentWeapon.Skin != null) ?
				new JSONData (charCtrl.CurrentWeapon.Skin.ID) : new JSONData (-charCtrl.CurrentWeapon.Variant.ID - 1);
		}

		counter = 0;
		foreach (int id in boughtArmVar) {
			result ["ba_v"] [counter++] = new JSONData (id);
		}
		foreach (int id in boughtArmSkin) {
			result ["ba_s"] [counter++] = new JSONData (id);
		}
		if (charCtrl.CurrentArmor != null && charCtrl.CurrentArmor != Armor.Unarmored) {
			result ["e_a_v"] = new JSONData (charCtrl.CurrentArmor.Variant.ID);
			result ["e_a_s"] = (charCtrl.CurrentArmor.Skin != null) ?
				new JSONData (charCtrl.CurrentArmor.Skin.ID) : new JSONData (-charCtrl.CurrentArmor.Variant.ID - 1);
		}

		counter = 0;
		foreach (int id in shieldBought) {
			result ["bs"] [counter++] = new JSONData (id);
		}
		result ["s"] = charCtrl.shieldIndex.HasValue ? new JSONData (charCtrl.shieldIndex.Value) : null;

		counter = 0;
		foreach (int id in trinketBought) {
			result ["bt"] [counter++] = new JSONData (id);
		}
		result ["t"] = charCtrl.trinketIndex.HasValue ? new JSONData (charCtrl.trinketIndex.Value) : null;

		counter = 0;
		foreach (int? id in charCtrl.potionIndex) {
			result ["bp"] [counter++] = id.HasValue ? new JSONData (id.Value) : null;
		}
		return result;
	}

	/// <summary>
	/// Restores the bought items from a saved node.
	/// </summary>
	/// <param name="jShop">Saved shop node.</param>
	public void Deserialize(JSONNode jShop) {
		// Appends the saved IDs to the bought lists as they stand, then relabels every weapon and
		// armor button from the restored lists.
		foreach (JSONNode node in jShop ["weapon_v"].AsArray) {
			boughtWeapVar.Add (node.AsInt);
		}
		foreach (JSONNode node in jShop ["weapon_s"].AsArray) {
			boughtWeapSkin.Add (node.AsInt);
		}
		// Walks every button slot by index, so every slot up to weapButtons.Length is relabelled
		// from the restored lists.
		for (int i = 0; i < weapButtons.Length; i++) {
			SetWeaponButtonPrice (i);
		}

		foreach (JSONNode node in jShop ["armor_v"].AsArray) {
			boughtArmVar.Add (node.AsInt);
		}
		foreach (JSONNode node in jShop ["armor_s"].AsArray) {
			boughtArmSkin.Add (node.AsInt);
		}
		for (int i = 0; i < armButtons.Length; i++) {
			SetArmorButtonPrice (i);
		}

		// Shield IDs index the catalog and the buttons directly. Each bought shield is flagged and
		// gets a blank price, and the saved equipped one is labelled Equipped.
		foreach (JSONNode node in jShop ["shield"].AsArray) {
			shieldBought.Add (node.AsInt);
			shields [node.AsInt].Bought = true;
			shieldButtons [node.AsInt].transform.FindChild ("Text (1)").GetComponent<Text> ().text = string.Empty;
		}
		if (jShop ["equippedShield"] != null) {
			shieldButtons [jShop ["equippedShield"].AsInt].transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
		}

		foreach (JSONNode node in jShop ["trinket"].AsArray) {
			trinketBought.Add (node.AsInt);
			trinkets [node.AsInt].Bought = true;
			trinketButtons [node.AsInt].transform.FindChild ("Text (1)").GetComponent<Text> ().text = string.Empty;
		}
		if (jShop ["equippedTrinket"] != null) {
			trinketButtons [jShop ["equippedTrinket"].AsInt].transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Equipped");
		}

		// Drunk potions are flagged, labelled Drunk and disabled, just as Buy leaves them.
		foreach (JSONNode node in jShop ["potion"].AsArray) {
			potionBought.Add (node.AsInt);
			potions [node.AsInt].Bought = true;
			potionButtons [node.AsInt].transform.FindChild ("Text (1)").GetComponent<Text> ().text = Locale._("Drunk");
			potionButtons [node.AsInt].GetComponent<Button> ().interactable = false;
		}
		// Redundancy and proficiency colours are recomputed last, once every list has been
		// restored.
		DisableRedundantPotions ();
		DisableRedundantTrinkets ();
		UpdateListOnProficiencies ();
	}
}
