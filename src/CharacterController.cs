/*
 * Drives the character-creation paperdoll: it builds a 3D character from gender and race prefabs,
 * dresses it with hair, beard, armor, helm, weapons and shields, and keeps the shared Player
 * object and the creation UI in step with each choice. Shield, trinket and potion catalogs are
 * read from CSV rows in Start, and their row numbers are the indexes stored in shieldIndex,
 * trinketIndex and potionIndex. Spawn must run before any Add* call, because those methods return
 * early while no character exists and reuse the bones and anchor transforms that Spawn looks up.
 * Respawn and Deserialize rebuild the model and then re-apply the remembered equipment, and
 * Serialize writes the same state out as JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using Fungus;
using UnityEngine.UI;
using MIDALIN.Backend;
using MIDALIN;
using MIDALIN.GUI;
using MIDALIN.Entity;
using System;
using Locale = MIDALIN.Locale;
using System.Collections;

public class CharacterController : MonoBehaviour {
	/// <summary>
	/// Number of skin colors each race owns in SkinColorChanger.ColorAssociation; UpdateSkinColor
	/// reads entry raceIndex * skinPerRace + skinColor, so the array must hold four consecutive
	/// entries per race, in race order.
	/// </summary>
	private const int skinPerRace = 4;
	public Flowchart flo_main;
	/// <summary>
	/// Reset by UpdateRace whenever the race changes.
	/// </summary>
	public CharacterMouseInteraction cameraInteractionScript;

	//Texts
	public GameObject TxtBgLocked;
	public GameObject TxtRaceLocked;
	public Text TxtBgTitle;
	public Text TxtBgInfo;
	public Text TxtRaceTitle;
	public Text TxtRaceInfo;
	public Text TxtPaperdollBgName;

	//Buttons
	public Button[] beardButtons;
	/// <summary>
	/// Indexed by background; Start wires button i to SetBackground(i), and UpdateRace treats
	/// indexes 1, 2 and 3 as bound to Elf, Dwarf and Orc.
	/// </summary>
	public Button[] BackgroundButtons;
	/// <summary>
	/// Parallel to BackgroundButtons; UpdateAvailableBackgrounds dims or brightens entry i together
	/// with button i.
	/// </summary>
	public Image[] BackgroundActiveButtons;
	/// <summary>
	/// One icon per background; StaticPlayerInstance_BackgroundChange shows only the icon at the
	/// chosen index, so it needs at least Background.Backgrounds.Length entries.
	/// </summary>
	public GameObject[] BackgroundIcons;
	public Button BtnDone;

	/// <summary>
	/// Gold given to the player every time UpdateCreationUI runs, so gold earned during creation is
	/// replaced by the next UI refresh.
	/// </summary>
	public int StartMoney = 100;

	public float rx;
	public float ry;
	public float rz;

	/// <summary>
	/// Values match genderIndex and the case labels in Spawn and DisplayHairStyle: 0 selects the
	/// male prefab arrays, 1 the female ones.
	/// </summary>
	public enum Gender {
		Male = 0, Female = 1
	}

	/// <summary>
	/// Indexed by raceIndex; both arrays need one prefab per race in the same order as Race.Races.
	/// </summary>
	public GameObject[] maleCharactersPrefabs;
	public GameObject[] femaleCharactersPrefabs;
	/// <summary>
	/// Assigned to every spawned character's Animator in Spawn, replacing the controller the prefab
	/// carried.
	/// </summary>
	public RuntimeAnimatorController characterController;
	/// <summary>
	/// Parent of the spawned character and of launched projectiles; Spawn destroys all of its
	/// children before building a new character.
	/// </summary>
	public Transform cameraSpot;

	//Body
	private GameObject character;
	/// <summary>
	/// Prefab asset the current character was cloned from; its name prefixes body-part child
	/// lookups and, with the first letter capitalized, forms the suffix for armor, helm, hair and
	/// beard meshes.
	/// </summary>
	private GameObject selectedPrefab;
	private int genderIndex;
	private int raceIndex;
	private int backgroundIndex;
	/// <summary>
	/// Order must match the BodyPart enum, because ShowBodyPart and HideBodyPart index this array
	/// with the enum value; each entry is appended to selectedPrefab.name to find a child mesh.
	/// </summary>
	private string[] _bodyParts = {
		"_arms_upper", "_arms_lower", "_hands", "_body", "_legs_upper", "_legs_middle", "_legs_lower", "_feet", "_ears"
	};
	/// <summary>
	/// Height is the y scale and weight the x and z scale; both persist across Spawn calls and are
	/// reapplied to each new model.
	/// </summary>
	private float _height = 1.0f;
	private float _weight = 1.0f;
	public Alvadex_MeshColorChanger SkinColorChanger;
	/// <summary>
	/// Skin color within the current race, kept in 0 to skinPerRace - 1 by the Next and Previous
	/// methods.
	/// </summary>
	private int skinColor;
	public Material SkinMaterial;
	/// <summary>
	/// Extra materials that always receive the same color as SkinMaterial.
	/// </summary>
	public Material[] OtherSkinMaterials;

	//Hair
	public enum BodyPart {
		/// <summary>
		/// Each value is the index of the matching suffix in _bodyParts.
		/// </summary>
		ArmsUpper = 0,
		ArmsLower = 1,
		Hands = 2,
		Body = 3,
		LegsUpper = 4,
		LegsMiddle = 5,
		LegsLower = 6,
		Feet = 7,
		Ears = 8
	}

	/// <summary>
	/// Index into HairColorChanger.ColorAssociation, shared by hair and beard.
	/// </summary>
	private int hairColor;
	public Alvadex_MeshColorChanger HairColorChanger;
	public GameObject[] femaleHairStyles;
	public GameObject[] maleHairStyles;
	private GameObject hair;
	/// <summary>
	/// 0 means no hair; a value n from 1 to the style array length selects style n - 1.
	/// </summary>
	private int hairStyleIndex;
	public GameObject[] maleBeardStyles;
	private GameObject beard;
	/// <summary>
	/// Same convention as hairStyleIndex, over maleBeardStyles only.
	/// </summary>
	private int beardStyleIndex;

	//Armor
	internal GameObject[] armorPrefabs;
	/// <summary>
	/// Armor.Unarmored when nothing is worn; most methods test Category against null to tell the
	/// two apart.
	/// </summary>
	public Armor CurrentArmor { get; private set; }
	private GameObject armor_go;
	private GameObject helm;

	//Weapon
	[HideInInspector]
	internal GameObject[] weaponPrefabs;
	/// <summary>
	/// Looked up by name in AddWeapon: a variant with CustomAnim gets the controller named after
	/// its prefab plus "AC".
	/// </summary>
	public RuntimeAnimatorController[] weaponAnimators;
	public Weapon CurrentWeapon { get; private set; }
	/// <summary>
	/// Equipment slots: weaponR and weaponL hold items on the right or left hand or forearm,
	/// weaponC holds items on the floor anchor, and WeaponBack holds the extra back model of BOW
	/// weapons. Shields occupy the same slots as weapons.
	/// </summary>
	private GameObject weaponR;
	private GameObject weaponC;
	private GameObject weaponL;
	private GameObject WeaponBack;
	/// <summary>
	/// Attachment anchors found by hierarchy path in Spawn; they belong to the current model and
	/// are refreshed on every Spawn.
	/// </summary>
	private Transform rightHand;
	private Transform leftHand;
	private Transform rightForearm;
	private Transform leftForearm;
	private Transform floor;
	private Transform back;
	/// <summary>
	/// Template for thrown or shot weapons, taken from the prefab's "Projectile" child in AddWeapon
	/// and cloned by Throw on each attack.
	/// </summary>
	private GameObject projectile;

	//Shield
	private Shield[] shields;
	/// <summary>
	/// Catalog row of the equipped shield, or null when none is equipped; SetAnimator gives it
	/// priority over the weapon.
	/// </summary>
	public int? shieldIndex { get; private set; }

	//Trinket
	private Trinket[] trinkets;
	public int? trinketIndex { get; private set; }

	//Potion
	private Potion[] potions;
	/// <summary>
	/// Catalog rows of the carried potions in the order they were added; the same row can appear
	/// more than once.
	/// </summary>
	public List<int?> potionIndex { get; private set; }

	//Animation
	private Transform[] bones;
	/// <summary>
	/// bones and rootBone come from the head's SkinnedMeshRenderer in Spawn and are copied onto
	/// every attached skinned mesh so armor, helm, hair and beard follow the character's skeleton.
	/// </summary>
	private Transform rootBone;
	private Animator characterAnimator;

	/// <summary>
	/// Layer index of the "character" layer, set in Start and applied to the character, every
	/// attached object and each projectile.
	/// </summary>
	private int characterLayer;

	/// <summary>
	/// The global player model from GameManager; this controller writes creation choices into it
	/// and listens to its change events.
	/// </summary>
	private Player player;

	private void SetBeardButtonsActive(bool active) {
		for (int i = 0; i < beardButtons.Length; i++) {
			beardButtons[i].interactable = active;
		}
	}

	/// <summary>
	/// Beards are offered only to male characters whose race is neither Elf nor Orc;
	/// DisplayBeardStyle applies the same rule by forcing beardStyleIndex to 0.
	/// </summary>
	private void UpdateBeardButtons() {
		if (genderIndex == (int) Gender.Female || raceIndex == Race.Elf.ID || raceIndex == Race.Orc.ID) {
			this.SetBeardButtonsActive(false);
		} else {
			this.SetBeardButtonsActive(true);
		}
	}

	/// <summary>
	/// Both overloads only store the value here and on the player; neither one rebuilds the model
	/// itself.
	/// </summary>
	public void SetGender(Gender gender) {
		genderIndex = (int) gender;
		player.GenderIndex = genderIndex;
	}

	public void SetGender(int g) {
		genderIndex = g;
		player.GenderIndex = g;
	}

	/// <summary>
	/// Chooses the "weapon" animator integer: 5 whenever a shield is equipped, otherwise the weapon
	/// category's AnimSet, and 4 when no real weapon is held, in which case CurrentWeapon is also
	/// normalized to Weapon.Unarmed.
	/// </summary>
	public void SetAnimator() {
		if (shieldIndex.HasValue) {
			characterAnimator.SetInteger("weapon", 5);
		} else if (CurrentWeapon.Category != null && (CurrentWeapon != Weapon.Unarmed)) {
			characterAnimator.SetInteger("weapon", CurrentWeapon.Category.AnimSet);
		} else { // Unarmed
			CurrentWeapon = Weapon.Unarmed;
			characterAnimator.SetInteger("weapon", 4);
		}
	}

    // Method returns animators of equipped objects (weapon/armor)
	private IEnumerable<Animator> EquipmentAnimators {
		// Yields lazily in slot order right, center, left, armor; empty slots and objects without
		// an Animator are skipped, and the back model and helm are never included.
		get {
			if (weaponR != null && weaponR.GetComponent<Animator>() != null)
				yield return weaponR.GetComponent<Animator>();
			if (weaponC != null && weaponC.GetComponent<Animator>() != null)
				yield return weaponC.GetComponent<Animator>();
			if (weaponL != null && weaponL.GetComponent<Animator>() != null)
				yield return weaponL.GetComponent<Animator>();
			if (armor_go != null && armor_go.GetComponent<Animator>() != null)
				yield return armor_go.GetComponent<Animator>();
		}
	}

	/// <summary>
	/// Picks the attack sound from the player's weapon category type; types other than these four
	/// play nothing.
	/// </summary>
	private void PlayAttackAudioClip() {
		if (player.Weapon.Category.Type == WeaponType.Slash) {
			AudioClipManager.Play(SoundSource.SFX, "attack_slash", false);
		} else if (player.Weapon.Category.Type == WeaponType.Blunt) {
			AudioClipManager.Play(SoundSource.SFX, "attack_blunt", false);
		} else if (player.Weapon.Category.Type == WeaponType.Pierce) {
			AudioClipManager.Play(SoundSource.SFX, "attack_pierce", false);
		} else if (player.Weapon.Category.Type == WeaponType.Magic) {
			AudioClipManager.Play(SoundSource.SFX, "attack_magic", false);
		}
	}

	/// <summary>
	/// Any gender label other than "male" plays the female hit sound.
	/// </summary>
	private void PlayHitAudioClip() {
		if (player.Gender.SelectedLabel.Equals("male")) {
			AudioClipManager.Play(SoundSource.SFX, "hit_male", false);
		} else {
			AudioClipManager.Play(SoundSource.SFX, "hit_female", false);
		}
	}

	/// <summary>
	/// Sends the same integer to the body and every equipment animator so equipment animations stay
	/// in step with the body.
	/// </summary>
	public void SetAnimatorInt(string key, int value) {
		if (character != null)
			characterAnimator.SetInteger(key, value);
		foreach (Animator animator in EquipmentAnimators)
			animator.SetInteger(key, value);
	}

    // Syncronized animators within equipment
	public void SetAnimatorTrigger(string key) {
		// Sounds play only when a character exists, but equipment triggers are set either way.
		if (character != null) {
			characterAnimator.SetTrigger(key);
			if (key.Equals("attack")) {
				this.PlayAttackAudioClip();
			} else if (key.Equals("hit")) {
				this.PlayHitAudioClip();
			}
		}

		foreach (Animator animator in EquipmentAnimators)
			animator.SetTrigger(key);

        // Special handling to spawn projectile
		if (key.Equals("attack") && CurrentWeapon.Category.Throw) {
			// Throw runs as a coroutine so the projectile can follow the attack animation's timing
			// across frames.
			StartCoroutine(Throw());
		}
	}

	/// <summary>
	/// Animates one projectile for the current weapon. For BOW it waits half of WaitTime, parents
	/// the clone to the right hand, waits the other half, then moves it to the left hand plus zDist
	/// along local forward, reparents it to cameraSpot and adds a Projectile moving at zSpeed; with
	/// WaitTime 1.0 each wait is 0.5 seconds. For HL it waits the full WaitTime and launches from
	/// the right hand with cameraSpot's rotation. Projectiles live under cameraSpot, so Spawn's
	/// cleanup removes any still in flight.
	/// </summary>
	private IEnumerator Throw() {
		GameObject g = UnityEngine.Object.Instantiate(projectile);
		g.layer = characterLayer;
		if (CurrentWeapon.Category.Handle == HandleType.BOW) {
			// A weapon skin also recolors the projectile clone.
			if (CurrentWeapon.Skin != null)
				g.GetComponentInChildren<Renderer>().material = CurrentWeapon.Skin.Material;
			yield return new WaitForSeconds(CurrentWeapon.Category.WaitTime / 2);

			g.transform.position = rightHand.transform.position;
			g.transform.SetParent(rightHand, true);
			g.transform.localEulerAngles = new Vector3(90, 0, 0);

			yield return new WaitForSeconds(CurrentWeapon.Category.WaitTime / 2);

			g.transform.position = leftHand.transform.position;
			g.transform.localPosition += Vector3.forward * CurrentWeapon.Category.zDist;
			// worldPositionStays true keeps the launch point fixed in world space while the
			// projectile is moved under cameraSpot.
			g.transform.SetParent(cameraSpot, true);
			g.transform.eulerAngles = new Vector3(0, 180, 0);
			Projectile proj = g.AddComponent<Projectile>();
			proj.Speed = CurrentWeapon.Category.zSpeed;
		}

		if (CurrentWeapon.Category.Handle == HandleType.HL) {
			yield return new WaitForSeconds(CurrentWeapon.Category.WaitTime);

			g.transform.position = rightHand.transform.position;
			g.transform.localPosition +=  Vector3.forward * CurrentWeapon.Category.zDist;
			g.transform.SetParent(cameraSpot, true);
			g.transform.rotation = cameraSpot.rotation;
			Projectile proj = g.AddComponent<Projectile>();
			proj.Speed = CurrentWeapon.Category.zSpeed;
		}
	}

	/// <summary>
	/// Builds the shield catalog from the Armory/Shields CSV, one array slot per row. Rows with an
	/// empty Prefab stay null so later rows keep their row number as index and ID; AddShield
	/// ignores null slots. Category is parsed before the Prefab check, so every row, even a skipped
	/// one, needs a valid Profinciency name or Enum.Parse throws.
	/// </summary>
	private void InitializeShields() {
		List<Dictionary<string, object>> s = CSVReader.Read("Armory/Shields");
		shields = new Shield[s.Count];
		for (int i = 0; i < s.Count; i++) {
			Dictionary<string, object> shield = s[i];
			List<Profinciency> shieldGroups = new List<Profinciency>();
			shieldGroups.Add((Profinciency)Enum.Parse(typeof(Profinciency), shield["Category"].ToString()));
			if (string.IsNullOrEmpty(shield["Prefab"].ToString())) {
				continue;
			}
			shields[i] = new Shield(i, shield["Name"].ToString(), shieldGroups);
			shields[i].ModelName = shield["Prefab"].ToString();
			shields[i].Description = shield["Description"].ToString();
			// These unboxing casts need the reader to have produced boxed int values in the
			// numeric columns; any other boxed type throws InvalidCastException.
			shields[i].Gold = (int)shield["Gold"];
			shields[i].Modifiers = new Modifier((int)shield["Pow"], (int)shield["Wit"], (int)shield["Cun"], (int)shield["HP"], (int)shield["Dmg"],
				(int)shield["Res"], 1, 1, 0);
			// Bone must name a HandleType; it decides which slot and anchor AddShield and
			// RemoveShield use.
			shields[i].Handle = (HandleType)Enum.Parse(typeof(HandleType), shield["Bone"].ToString());
			shields[i].CustomAnim = Convert.ToBoolean(shield["CustomAnim"]);
			shields[i].AnimSet = (int)shield["AnimSet"];
			shields[i].PosX = Convert.ToSingle(shield["PosX"]);
			shields[i].PosY = Convert.ToSingle(shield["PosY"]);
			shields[i].PosZ = Convert.ToSingle(shield["PosZ"]);
			shields[i].RotX = Convert.ToSingle(shield["RotX"]);
			shields[i].RotY = Convert.ToSingle(shield["RotY"]);
			shields[i].RotZ = Convert.ToSingle(shield["RotZ"]);
			shields[i].ScaX = Convert.ToSingle(shield["ScaX"]);
			shields[i].ScaY = Convert.ToSingle(shield["ScaY"]);
			shields[i].ScaZ = Convert.ToSingle(shield["ScaZ"]);
			shields[i].ShopPos = Convert.ToSingle(shield["ShopPos"]);
			shields[i].ShopRot = Convert.ToSingle(shield["ShopRot"]);
			shields[i].ShopSca = Convert.ToSingle(shield["ShopSca"]);
		}
	}

	/// <summary>
	/// Same row-indexed scheme as shields, without placement data; AddTrinket attaches no model.
	/// </summary>
	private void InitializeTrinkets() {
		List<Dictionary<string, object>> s = CSVReader.Read("Armory/Trinkets");
		trinkets = new Trinket[s.Count];
		for (int i = 0; i < s.Count; i++) {
			Dictionary<string, object> trinket = s[i];
			List<Profinciency> trinketGroups = new List<Profinciency>();
			trinketGroups.Add((Profinciency)Enum.Parse(typeof(Profinciency), trinket["Category"].ToString()));
			if (string.IsNullOrEmpty(trinket["Prefab"].ToString())) {
				continue;
			}
			trinkets[i] = new Trinket(i, trinket["Name"].ToString(), trinketGroups);
			trinkets[i].ModelName = trinket["Prefab"].ToString();
			trinkets[i].Description = trinket["Description"].ToString();
			trinkets[i].ColorIndex = (int)trinket["Color"];
			trinkets[i].Gold = (int)trinket["Gold"];
			trinkets[i].Modifiers = new Modifier((int)trinket["Pow"], (int)trinket["Wit"], (int)trinket["Cun"],
				(int)trinket["HP"], (int)trinket["Dmg"],
				(int)trinket["Res"], 1, 1, 0);
		}
	}

	/// <summary>
	/// Same row-indexed scheme again; these array indexes are what potionIndex and the saved
	/// "potions" array hold.
	/// </summary>
	private void InitializePotions() {
		List<Dictionary<string, object>> s = CSVReader.Read("Armory/Potions");
		potions = new Potion[s.Count];
		for (int i = 0; i < s.Count; i++) {
			Dictionary<string, object> potion = s[i];
			List<Profinciency> potionGroups = new List<Profinciency>();
			potionGroups.Add((Profinciency)Enum.Parse(typeof(Profinciency), potion["Category"].ToString()));
			if (string.IsNullOrEmpty(potion["Prefab"].ToString())) {
				continue;
			}
			potions[i] = new Potion(i, potion["Name"].ToString(), potionGroups);
			potions[i].ModelName = potion["Prefab"].ToString();
			potions[i].Description = potion["Description"].ToString();
			potions[i].ColorIndex = (int)potion["Color"];
			potions[i].Gold = (int)potion["Gold"];
			potions[i].Modifiers = new Modifier((int)potion["Pow"], (int)potion["Wit"], (int)potion["Cun"],
				(int)potion["HP"], (int)potion["Dmg"],
				(int)potion["Res"], 1, 1, 0);
		}
	}

	/// <summary>
	/// Shows the helm and, following the armor variant's flags, hides the hair object and the ears
	/// mesh; does nothing without a helm or with no armor.
	/// </summary>
	public void WearHelm() {
		if (helm != null && CurrentArmor.Category != null) {
			helm.SetActive(true);

			if (!CurrentArmor.Variant.DisplayHair) {
				if (hair != null)
					hair.SetActive(false);
			}

			if (!CurrentArmor.Variant.DisplayEars) {
				HideBodyPart(BodyPart.Ears);
			}
		}
	}

	/// <summary>
	/// Hides the helm and restores what WearHelm hid. DisplayHairStyle rebuilds the hair object
	/// first, so the hair re-enabled afterwards is a fresh instance.
	/// </summary>
	public void TakeOffHelm() {
		if (helm != null && CurrentArmor.Category != null) {
			helm.SetActive(false);
			DisplayHairStyle();
			if (!CurrentArmor.Variant.DisplayHair) {
				if (hair != null)
					hair.SetActive(true);
			}

			if (!CurrentArmor.Variant.DisplayEars) {
				ShowBodyPart(BodyPart.Ears);
			}
		}
	}

	/// <summary>
	/// Destroys armor and helm models and restores every body part, then resets the armor on both
	/// player and controller, even when no character exists.
	/// </summary>
	public void TakeOffArmor() {
		if (character != null) {
			if (armor_go != null)
				Destroy(armor_go);
			if (helm != null)
				Destroy(helm);
			TakeOffHelm();
			ShowFullBody();
		}
		player.Armor = Armor.Unarmored;
		CurrentArmor = Armor.Unarmored;
	}

	/// <summary>
	/// Dresses the character. The variant's ModelName selects a prefab whose child named prefab
	/// name + "_" + capitalized character prefab name is cloned; for a character prefab named abc
	/// the suffix is Abc. The clone is reskinned, bound to the character's bones, moved to the
	/// character layer, and the body parts the variant covers are hidden after ShowFullBody resets
	/// them. A child with "_helm_" in its name is added the same way and worn. Logs an error when
	/// no prefab matches.
	/// </summary>
	public void AddArmor(Armor armor) {
		// A variant ID of -1, or a call before Spawn, makes this a no-op.
		if (character == null || armor == null || armor.Variant == null || armor.Variant.ID == -1) return;
		if (armor_go != null)
			Destroy(armor_go);
		if (helm != null)
			Destroy(helm);

		foreach (GameObject armorPrefab in armorPrefabs) {
			ArmorVariant value = armor.Variant;
			if (armorPrefab.name == value.ModelName) {
				player.Armor = armor;
            
				// Only the first letter of the character prefab's name is capitalized to form the
				// mesh suffix.
				var suffix = selectedPrefab.name.Substring(0, 1).ToUpper() +
				             selectedPrefab.name.Substring(1);
				armor_go = Instantiate(armorPrefab.transform.FindChild(armorPrefab.name + "_" + suffix)).gameObject;
				armor_go.name = value.Name;

				// The skin goes to the root renderer when it has one, else to the first renderer
				// found among its children.
				if (armor.Skin != null) {
					if (armor_go.GetComponent<Renderer>() != null)
						armor_go.GetComponent<Renderer>().material = armor.Skin.Material;
					else
						armor_go.GetComponentInChildren<Renderer>().material = armor.Skin.Material;
				}

				armor_go.transform.parent = character.transform;
				// GetComponent on the clone root means the armor child itself must carry the
				// SkinnedMeshRenderer.
				armor_go.GetComponent<SkinnedMeshRenderer>().bones = bones;
				armor_go.GetComponent<SkinnedMeshRenderer>().rootBone = rootBone;
            
				// Resetting every part first lets parts hidden by the previous armor reappear
				// unless this variant hides them too.
				ShowFullBody();
				armor_go.layer = characterLayer;
				foreach (Transform child in armor_go.GetComponentsInChildren<Transform>(true)) {
					child.gameObject.layer = characterLayer;
				}

				if (!value.DisplayUpArms) {
					HideBodyPart(BodyPart.ArmsUpper);
				}

				if (!value.DisplayLowArms) {
					HideBodyPart(BodyPart.ArmsLower);
				}

				if (!value.DisplayHands) {
					HideBodyPart(BodyPart.Hands);
				}

				if (!value.DisplayBody) {
					HideBodyPart(BodyPart.Body);
				}

				if (!value.DisplayUpLegs) {
					HideBodyPart(BodyPart.LegsUpper);
				}

				if (!value.DisplayMidLegs) {
					HideBodyPart(BodyPart.LegsMiddle);
				}

				if (!value.DisplayLowLegs) {
					HideBodyPart(BodyPart.LegsLower);
				}

				if (!value.DisplayFeet) {
					HideBodyPart(BodyPart.Feet);
				}
                
				CurrentArmor = armor;

				// CurrentArmor already holds the new armor here, so the hair and ear flags
				// TakeOffHelm checks are the new variant's.
				TakeOffHelm();
				if (value.HasHelm) {
					helm = Instantiate(armorPrefab.transform.FindChild(armorPrefab.name + "_helm_" + suffix)).gameObject;
					helm.name = value.Name + " Helm";
					helm.layer = characterLayer;
					foreach (Transform child in helm.GetComponentsInChildren<Transform>(true)) {
						child.gameObject.layer = characterLayer;
					}

					if (armor.Skin != null) {
						if (helm.GetComponent<Renderer>() != null)
							helm.GetComponent<Renderer>().material = armor.Skin.Material;
						else
							helm.GetComponentInChildren<Renderer>().material = armor.Skin.Material;
					}

					helm.transform.parent = character.transform;
					helm.GetComponent<SkinnedMeshRenderer>().bones = bones;
					helm.GetComponent<SkinnedMeshRenderer>().rootBone = rootBone;
                    
					// A new helm starts worn; Respawn calls TakeOffHelm afterwards when the
					// previous helm was hidden.
					WearHelm();
				}
				return;
			}
		}
		Debug.LogError("Missing Armor FBX");
	}

	/// <summary>
	/// Clears every slot, including any shield model held in one, and sets the animator to the
	/// unarmed value 4; shieldIndex is left unchanged.
	/// </summary>
	public void RemoveWeapon() {
		if (character != null) {
			if (weaponR != null) {
				Destroy(weaponR);
				weaponR = null;
			}

			if (weaponL != null) {
				Destroy(weaponL);
				weaponL = null;
			}

			if (weaponC != null) {
				Destroy(weaponC);
				weaponC = null;
			}

			if (WeaponBack != null) {
				Destroy(WeaponBack);
				WeaponBack = null;
			}

			player.Weapon = Weapon.Unarmed;
			characterAnimator.SetInteger("weapon", 4);
		}
		CurrentWeapon = Weapon.Unarmed;
	}

	/// <summary>
	/// Equips a weapon. Slot objects are destroyed except the left one while a shield is equipped,
	/// so the shield survives a weapon change. The variant's ModelName picks the prefab; throwing
	/// weapons clone its "Weapon" child and keep its "Projectile" child for Throw. The clone gets
	/// the variant's transform and scale, an optional custom animator and the character layer, then
	/// goes into a slot chosen by the category's HandleType before SetAnimator updates the
	/// animation set.
	/// </summary>
	public void AddWeapon(Weapon weapon) {
		if (character == null || weapon == null || weapon.Variant == null || weapon.Variant.ID == -1) return;
		if (weaponR != null) {
			Destroy(weaponR);
		}
		if (weaponL != null) {
			if (!shieldIndex.HasValue) {
				Destroy(weaponL);
			}
		}
		if (weaponC != null) {
			Destroy(weaponC);
		}
		if (WeaponBack != null) {
			Destroy(WeaponBack);
		}

		foreach (GameObject weaponPrefab in weaponPrefabs) {
			WeaponVariant value = weapon.Variant;
			if (weaponPrefab.name == value.ModelName) {
				player.Weapon = weapon;
				GameObject go;
                
				if (weapon.Category.Throw) {
					go = Instantiate(weaponPrefab.transform.Find("Weapon").gameObject);
					projectile = weaponPrefab.transform.Find("Projectile").gameObject;
				} else {
					go = Instantiate(weaponPrefab);
				}
				go.name = value.Name;

				if (weapon.Skin != null) {
					if (go.GetComponent<Renderer>() != null)
						go.GetComponent<Renderer>().material = weapon.Skin.Material;
					else
						go.GetComponentInChildren<Renderer>().material = weapon.Skin.Material;
				}
				// These are set before parenting; SetParent with worldPositionStays false later
				// keeps them as local values relative to the anchor.
				go.transform.position = new Vector3(value.PosX, value.PosY, value.PosZ);
				go.transform.rotation = Quaternion.Euler(new Vector3(value.RotX, value.RotY, value.RotZ));
				// Variant scale multiplies the prefab's own x scale: a prefab at 0.5 with ScaX,
				// ScaY and ScaZ of 2 ends up at 1 on every axis.
				var scaleX = go.transform.localScale.x;
				go.transform.localScale = scaleX * new Vector3(value.ScaX, value.ScaY, value.ScaZ);

				if (value.CustomAnim) {
					foreach (RuntimeAnimatorController rac in weaponAnimators) {
						if (rac.name == weaponPrefab.name + "AC") {
							go.GetComponent<Animator>().runtimeAnimatorController = rac;
							break;
						}
					}
				}

				var layer = characterLayer;
				go.layer = layer;
				foreach (Transform child in go.GetComponentsInChildren<Transform>(true)) {
					child.gameObject.layer = layer;
				}

				// HandleType picks the slot and anchor; the two-sided cases clone the item so both
				// sides hold a copy.
				switch (weapon.Category.Handle) {
					case HandleType.FAL:
						weaponL = go;
						weaponL.name += "_left";
						weaponL.transform.SetParent(leftForearm, false);
						break;
					case HandleType.FAR:
						weaponR = go;
						weaponR.name += "_right";
						weaponR.transform.SetParent(rightForearm, false);
						break;
					case HandleType.FARL:
						weaponR = go;
						weaponR.name += "_right";
						weaponL = Instantiate(weaponR);
						weaponL.name += "_left";
						weaponR.transform.SetParent(rightForearm, false);
						weaponL.transform.SetParent(leftForearm, false);
						break;
					case HandleType.FLO:
						weaponC = go;
						weaponC.name += "_center";
						weaponC.transform.SetParent(floor, false);
						break;
					// BOW holds the main model in the left hand and places the prefab's "Back"
					// child on the back anchor with fixed local position and angles.
					case HandleType.BOW:
						weaponL = go;
						weaponL.name += "_left";
						weaponL.transform.SetParent(leftHand, false);
                    
						WeaponBack = Instantiate(weaponPrefab.transform.Find("Back").gameObject);
						WeaponBack.layer = layer;
						WeaponBack.name += "_back";
						WeaponBack.transform.position = new Vector3(-0.002f, -0.063f, -0.280f);
						WeaponBack.transform.eulerAngles = new Vector3(287.1133f, 50.88264f, 122.8595f);
						WeaponBack.transform.SetParent(back, false);
						if (weapon.Skin != null) {
							if (WeaponBack.GetComponent<Renderer>() != null)
								WeaponBack.GetComponent<Renderer>().material = weapon.Skin.Material;
							else
								WeaponBack.GetComponentInChildren<Renderer>().material = weapon.Skin.Material;
						}
						break;
					case HandleType.HL:
						weaponL = go;
						weaponL.name += "_left";
						weaponL.transform.SetParent(leftHand, false);
						break;
					case HandleType.HR:
						weaponR = go;
						weaponR.name += "_right";
						weaponR.transform.SetParent(rightHand, false);
						break;
					case HandleType.HRL:
						weaponR = go;
						weaponR.name += "_right";
						weaponL = Instantiate(weaponR);
						weaponL.name += "_left";
						weaponR.transform.SetParent(rightHand, false);
						weaponL.transform.SetParent(leftHand, false);
						break;
				}
				// CurrentWeapon must be set before SetAnimator, which reads its Category.
				CurrentWeapon = weapon;
				SetAnimator();
				return;
			}
		}
		Debug.LogError("Missing Weapon FBX");
	}

	/// <summary>
	/// Destroys the slot objects used by the shield's handle type, clears the shield from the
	/// player, then recomputes the animator value from the weapon. A handle type not listed here,
	/// such as BOW, destroys nothing.
	/// </summary>
	public void RemoveShield() {
		if (shieldIndex.HasValue) {
			switch (shields[shieldIndex.Value].Handle) {
				case HandleType.HL:
				case HandleType.FAL:
					Destroy(weaponL);
					break;
				case HandleType.HR:
				case HandleType.FAR:
					Destroy(weaponR);
					break;
				case HandleType.FLO:
					Destroy(weaponC);
					break;
				case HandleType.HRL:
					Destroy(weaponR);
					Destroy(weaponL);
					break;
				case HandleType.FARL:
					Destroy(weaponR);
					Destroy(weaponL);
					break;
			}
			player.Shield = null;
			shieldIndex = null;
			SetAnimator();
		}
	}

	/// <summary>
	/// Equips the shield at a catalog row. The left slot is always cleared first, even for shields
	/// that attach elsewhere. Placement and slot choice follow the same scheme as AddWeapon; only
	/// shieldIndex records the shield, and CurrentWeapon stays as it was.
	/// </summary>
	public void AddShield(int index) {
		if (character == null || shields[index] == null) return;
		if (weaponL != null) {
			Destroy(weaponL);
		}

		foreach (GameObject weaponPrefab in weaponPrefabs) {
			if (weaponPrefab.name == shields[index].ModelName) {
				player.Shield = shields[index];
				GameObject go = Instantiate(weaponPrefab);

				go.name = shields[index].Name;
				go.transform.position = new Vector3(shields[index].PosX, shields[index].PosY, shields[index].PosZ);
				go.transform.rotation =
					Quaternion.Euler(new Vector3(shields[index].RotX, shields[index].RotY, shields[index].RotZ));
				var scaleX = go.transform.localScale.x;
				go.transform.localScale = scaleX *
				                          new Vector3(shields[index].ScaX, shields[index].ScaY, shields[index].ScaZ);

				var layer = characterLayer;
				go.layer = layer;
				foreach (Transform child in go.GetComponentsInChildren<Transform>(true)) {
					child.gameObject.layer = layer;
				}

				switch (shields[index].Handle) {
					case HandleType.FAL:
						weaponL = go;
						weaponL.name += "_left";
						weaponL.transform.SetParent(leftForearm, false);
						break;
					case HandleType.FAR:
						weaponR = go;
						weaponR.name += "_right";
						weaponR.transform.SetParent(rightForearm, false);
						break;
					case HandleType.FARL:
						weaponR = go;
						weaponR.name += "_right";
						weaponL = Instantiate(weaponR);
						weaponL.name += "_left";
						weaponR.transform.SetParent(rightForearm, false);
						weaponL.transform.SetParent(leftForearm, false);
						break;
					case HandleType.FLO:
						weaponC = go;
						weaponC.name += "_center";
						weaponC.transform.SetParent(floor, false);
						break;
					case HandleType.HL:
						weaponL = go;
						weaponL.name += "_left";
						weaponL.transform.SetParent(leftHand, false);
						break;
					case HandleType.HR:
						weaponR = go;
						weaponR.name += "_right";
						weaponR.transform.SetParent(rightHand, false);
						break;
					case HandleType.HRL:
						weaponR = go;
						weaponR.name += "_right";
						weaponL = Instantiate(weaponR);
						weaponL.name += "_left";
						weaponR.transform.SetParent(rightHand, false);
						weaponL.transform.SetParent(leftHand, false);
						break;
				}
				// shieldIndex must be set before SetAnimator so the shield value 5 takes priority
				// over the weapon's.
				shieldIndex = index;
				SetAnimator();
				return;
			}
		}
		Debug.LogError("Missing Shield FBX");
	}

	/// <summary>
	/// Data only; trinkets have no model here.
	/// </summary>
	public void RemoveTrinket() {
		if (trinketIndex.HasValue) {
			player.Trinket = null;
			trinketIndex = null;
		}
	}

	public void AddTrinket(int index) {
		if (character == null || trinkets[index] == null) return;

		player.Trinket = trinkets[index];
		trinketIndex = index;
	}

	/// <summary>
	/// Empties both the player's potion list and the index list.
	/// </summary>
	public void RemovePotions() {
		if (potionIndex != null) {
			player.Potions.Clear();
			potionIndex.Clear();
		}
	}

	/// <summary>
	/// Adding the same index twice carries two of that potion.
	/// </summary>
	public void AddPotion(int index) {
		if (character == null || potions[index] == null) return;

		player.Potions.Add(potions[index]);
		potionIndex.Add(index);
	}

	/// <summary>
	/// Order matters: catalogs must exist before any Add* call, and potionIndex must be non-null
	/// before AddPotion, Reset or Serialize. Player events are subscribed after the catalogs are
	/// built.
	/// </summary>
	private void Start() {
		characterLayer = LayerMask.NameToLayer("character");
		CurrentArmor = Armor.Unarmored;
		CurrentWeapon = Weapon.Unarmed;
		potionIndex = new List<int?>();
		InitializeShields();
		InitializeTrinkets();
		InitializePotions();
		Locale.LanguageChanged += Locale_LanguageChanged;
       
		player = GameManager.StaticPlayerInstance;
		player.RaceChange += StaticPlayerInstance_RaceChange;
		player.BackgroundChange += StaticPlayerInstance_BackgroundChange;
		player.GenderChange += StaticPlayerInstance_GenderChange;

		for (int i = 0; i < BackgroundButtons.Length; i++) {
			// A per-iteration copy is captured because a lambda capturing i would see its final
			// value and wire every button to SetBackground(BackgroundButtons.Length).
			int buttonIndex = i;
			BackgroundButtons[i].onClick.AddListener(() => SetBackground(buttonIndex));
		}
	}

	/// <summary>
	/// Re-localizes the paperdoll background name when the language changes.
	/// </summary>
	private void Locale_LanguageChanged(object pre, object current) {
		TxtPaperdollBgName.text = Locale._(Background.Names[backgroundIndex]);
	}

	/// <summary>
	/// Builds a new character from genderIndex and raceIndex, discarding the old one and everything
	/// under cameraSpot. It moves body parts and head to the character layer, applies the stored
	/// height and weight, installs the shared animator controller, captures the head mesh's bones
	/// and rootBone for later skinned attachments, and looks up hand, forearm and back anchors by
	/// fixed hierarchy path. Equipment is not restored here; Respawn and Deserialize do that.
	/// </summary>
	public void Spawn() {
		if (character != null) {
			Destroy(character);
		}
		foreach (Transform oldSpot in cameraSpot) {
			Destroy(oldSpot.gameObject);
		}

		// Only 0 and 1 are handled; each case also records the source prefab for name lookups.
		switch (genderIndex) {
			case 0:
				character = Instantiate(maleCharactersPrefabs[raceIndex]);
				selectedPrefab = maleCharactersPrefabs[raceIndex];
				break;
			case 1:
				character = Instantiate(femaleCharactersPrefabs[raceIndex]);
				selectedPrefab = femaleCharactersPrefabs[raceIndex];
				break;
		}

		for (var i = 0; i < _bodyParts.Length; i++) {
			character.transform.FindChild(selectedPrefab.name + _bodyParts[i]).gameObject.layer = characterLayer;
		}
		character.transform.FindChild(selectedPrefab.name + "_head").gameObject.layer = characterLayer;
		character.transform.position = cameraSpot.transform.position;
		character.transform.localScale = new Vector3(_weight, _height, _weight);
		character.transform.parent = cameraSpot;
		character.GetComponent<Animator>().runtimeAnimatorController = characterController;
		characterAnimator = character.GetComponent<Animator>();
		// Root motion is off so animations play in place under cameraSpot.
		characterAnimator.applyRootMotion = false;
		bones = character.transform.FindChild(selectedPrefab.name + "_head").GetComponent<SkinnedMeshRenderer>().bones;
		rootBone = character.transform.FindChild(selectedPrefab.name + "_head").GetComponent<SkinnedMeshRenderer>()
			.rootBone;

		// Anchor paths start at a child named suffix + "2"; for a prefab named abc that is Abc2.
		var suffix = selectedPrefab.name.Substring(0, 1).ToUpper() + selectedPrefab.name.Substring(1);
		rightHand = character.transform.FindChild(suffix +
		                                          "2/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:RightShoulder/mixamorig:RightArm/mixamorig:RightForeArm/mixamorig:RightHand/mixamorig:RightHandIndex1");
		rightForearm = character.transform.FindChild(suffix +
		                                             "2/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:RightShoulder/mixamorig:RightArm/mixamorig:RightForeArm");
		leftHand = character.transform.FindChild(suffix +
		                                         "2/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:LeftShoulder/mixamorig:LeftArm/mixamorig:LeftForeArm/mixamorig:LeftHand/mixamorig:LeftHandIndex1");
		leftForearm = character.transform.FindChild(suffix +
		                                            "2/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:LeftShoulder/mixamorig:LeftArm/mixamorig:LeftForeArm");
		back = character.transform.FindChild(suffix +
		                                     "2/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2");

		//add floor
		var floorGo = new GameObject();
		// An empty child at the character's origin anchors FLO items.
		floorGo.transform.SetParent(character.transform, false);
		floorGo.name = "floor";
		floor = floorGo.transform;

		// Colors and styles are reapplied from the stored indexes so the new model keeps the
		// chosen look.
		UpdateHairColor();
		UpdateSkinColor();
		DisplayHairStyle();
		DisplayBeardStyle();
	}

	/// <summary>
	/// Rebuilds the model and re-equips current gear. Each item is copied to a local first because
	/// the matching remove call resets CurrentArmor, CurrentWeapon or shieldIndex. The helm's
	/// visibility is read before TakeOffArmor destroys it and restored afterwards. The shield is
	/// removed and re-added last, after RemoveWeapon has destroyed every slot object.
	/// </summary>
	public void Respawn() {
		Spawn();
		ShowFullBody();
		if (CurrentArmor.Category != null) {
			Armor _tmpArmor = CurrentArmor;
			bool helmActive = helm == null ? false : helm.activeSelf;
			TakeOffArmor();
			AddArmor(_tmpArmor);
			if (helmActive) {
				WearHelm();
			} else {
				TakeOffHelm();
			}
		}
		if (CurrentWeapon.Category != null) {
			Weapon _tmpWeapon = CurrentWeapon;
			RemoveWeapon();
			AddWeapon(_tmpWeapon);
		}
		if (shieldIndex.HasValue) {
			var _tmpShieldIndex = shieldIndex.Value;
			RemoveShield();
			AddShield(_tmpShieldIndex);
		}
	}

	/// <summary>
	/// Returns creation choices to defaults: male, first race and background, first style and color
	/// indexes, unit scale, no attribute and no gear. It destroys no models; only body parts are
	/// shown again when a character exists.
	/// </summary>
	public void Reset() {
		skinColor = 0;
		hairColor = 0;
		hairStyleIndex = 0;
		beardStyleIndex = 0;
		_weight = _height = 1;
		SetGender(Gender.Male);
		raceIndex = 0;
		backgroundIndex = 0;
		// Going through SetChoosenAttribute also refreshes the attribute labels and disables Done.
		SetChoosenAttribute(Attrib.NONE);
		CurrentArmor = Armor.Unarmored;
		CurrentWeapon = Weapon.Unarmed;
		shieldIndex = null;
		trinketIndex = null;
		potionIndex.Clear();

		UpdateBeardButtons();
		if (character != null) {
			ShowFullBody();
		}
	}

	/// <summary>
	/// These four methods need a spawned character; they find parts by name under the current
	/// model.
	/// </summary>
	public void HideFullBody() {
		for (var i = 0; i < _bodyParts.Length; i++) {
			character.transform.FindChild(selectedPrefab.name + _bodyParts[i]).gameObject.SetActive(false);
		}
	}

	public void ShowFullBody() {
		for (var i = 0; i < _bodyParts.Length; i++) {
			character.transform.FindChild(selectedPrefab.name + _bodyParts[i]).gameObject.SetActive(true);
		}
	}

	public void ShowBodyPart(BodyPart bodyPart) {
		character.transform.FindChild(selectedPrefab.name + _bodyParts[(int)bodyPart]).gameObject.SetActive(true);
	}

	public void HideBodyPart(BodyPart bodyPart) {
		character.transform.FindChild(selectedPrefab.name + _bodyParts[(int)bodyPart]).gameObject.SetActive(false);
	}

	/// <summary>
	/// Deltas accumulate with no bound in this method, and x and z share the weight value. From
	/// 1.0, two calls with 0.1 give a height scale of 1.2.
	/// </summary>
	public void ScaleHeight(float delta) {
		_height += delta;
		if (character != null) {
			character.transform.localScale = new Vector3(_weight, _height, _weight);
		}
	}

	public void ScaleWeight(float delta) {
		_weight += delta;
		if (character != null) {
			character.transform.localScale = new Vector3(_weight, _height, _weight);
		}
	}

	/// <summary>
	/// Wraps downward: from 0 the previous color is skinPerRace - 1, that is 3.
	/// </summary>
	public void PreviousSkinColor() {
		skinColor--;
		if (skinColor < 0) {
			skinColor = skinPerRace - 1;
		}
		UpdateSkinColor();
	}

	public void NextSkinColor() {
		// Wraps upward with modulo: 3 becomes 0.
		skinColor = (skinColor + 1) % skinPerRace;
		UpdateSkinColor();
	}

	/// <summary>
	/// Sets the color on the material assets, so every renderer using SkinMaterial or
	/// OtherSkinMaterials changes. For race 2 and skin 3 the entry read is 2 * 4 + 3 = 11.
	/// </summary>
	public void UpdateSkinColor() {
		SkinMaterial.color = SkinColorChanger.ColorAssociation[raceIndex * skinPerRace + skinColor].Color;
		foreach (Material extraMat in OtherSkinMaterials) {
			extraMat.color = SkinColorChanger.ColorAssociation[raceIndex * skinPerRace + skinColor].Color;
		}
	}

	/// <summary>
	/// Hair color wraps over the whole ColorAssociation array, unlike skin colors, which are
	/// grouped by race.
	/// </summary>
	public void PreviusHairColor() {
		hairColor--;
		if (hairColor < 0) {
			hairColor = HairColorChanger.ColorAssociation.Length - 1;
		}
		UpdateHairColor();
	}

	public void NextHairColor() {
		hairColor = (hairColor + 1) % HairColorChanger.ColorAssociation.Length;
		UpdateHairColor();
	}

	/// <summary>
	/// Changes the sharedMaterial color, so all renderers sharing that material change. When a hair
	/// object exists only its material is set; the beard branch runs only when there is no hair.
	/// </summary>
	public void UpdateHairColor() {
		if (hair != null) {
			hair.GetComponent<Renderer>().sharedMaterial.color = HairColorChanger.ColorAssociation[hairColor].Color;
		} else if (beard != null) {
			beard.GetComponent<Renderer>().sharedMaterial.color = HairColorChanger.ColorAssociation[hairColor].Color;
		}
	}

	/// <summary>
	/// Replaces the hair model for the current gender. hairStyleIndex wraps over 0 to Length, where
	/// 0 means no hair: with five styles, 6 wraps to 0 and -1 wraps to 5, and index n clones the
	/// child of style n - 1 named after the style plus the capitalized character prefab name. The
	/// clone is colored, bound to the skeleton and moved to the character layer.
	/// </summary>
	private void DisplayHairStyle() {
		if (character == null) {
			return;
		}
		if (hair != null) {
			Destroy(hair);
		}
		switch (genderIndex) {
			case 0:
				if (hairStyleIndex > maleHairStyles.Length) {
					hairStyleIndex = 0;
				}
				if (hairStyleIndex < 0) {
					hairStyleIndex = maleHairStyles.Length;
				}
				if (hairStyleIndex > 0) {
					var suffix = selectedPrefab.name.Substring(0, 1).ToUpper() +
					           selectedPrefab.name.Substring(1);
					hair = Instantiate(
						maleHairStyles[hairStyleIndex - 1].transform
							.FindChild(maleHairStyles[hairStyleIndex - 1].name + "_" + suffix).gameObject);
				}
				break;
			case 1:
				if (hairStyleIndex > femaleHairStyles.Length) {
					hairStyleIndex = 0;
				}
				if (hairStyleIndex < 0) {
					hairStyleIndex = femaleHairStyles.Length;
				}
				if (hairStyleIndex > 0) {
					var suffix = selectedPrefab.name.Substring(0, 1).ToUpper() +
					           selectedPrefab.name.Substring(1);
					hair = Instantiate(
						femaleHairStyles[hairStyleIndex - 1].transform
							.FindChild(femaleHairStyles[hairStyleIndex - 1].name + "_" + suffix).gameObject);
				}
				break;
		}
		if (hair != null) {
			UpdateHairColor();
			hair.transform.parent = character.transform;
			hair.GetComponent<SkinnedMeshRenderer>().bones = bones;
			hair.GetComponent<SkinnedMeshRenderer>().rootBone = rootBone;
			hair.layer = characterLayer;
		}
	}

	/// <summary>
	/// The index is corrected inside DisplayHairStyle, so stepping past either end wraps there.
	/// </summary>
	public void NextHairStyle() {
		hairStyleIndex++;
		DisplayHairStyle();
	}

	public void PreviousHairStyle() {
		hairStyleIndex--;
		DisplayHairStyle();
	}

	/// <summary>
	/// Race index wraps over Race.Races in both directions; every step refreshes the UI through
	/// UpdateRace.
	/// </summary>
	public void PreviousRace() {
		raceIndex--;
		if (raceIndex < 0) {
			raceIndex = Race.Races.Length - 1;
		}
		UpdateRace();
	}

	public void NextRace() {
		raceIndex = (raceIndex + 1) % Race.Races.Length;
		UpdateRace();
	}

	/// <summary>
	/// Applies raceIndex to the player and creation UI: resets the camera interaction, refreshes
	/// race texts, runs the flowchart's race_updater block with the race variable, updates
	/// attribute labels and background availability, and falls back to background 0 when the
	/// current race-bound background no longer matches.
	/// </summary>
	public void UpdateRace() {
		cameraInteractionScript.Reset();
		player.RaceIndex = raceIndex;

		TxtRaceTitle.text = Locale._(Race.Names[raceIndex]);
		TxtRaceInfo.text = Locale._(Locale.RaceDescriptions[raceIndex]);
		flo_main.SetIntegerVariable("race", raceIndex);
		flo_main.ExecuteBlock("race_updater");
		UpdateAttribLabels();
		UpdateAvailableBackgrounds();

		if (backgroundIndex == 1 && player.Race != Race.Elf ||
		    backgroundIndex == 2 && player.Race != Race.Dwarf ||
		    backgroundIndex == 3 && player.Race != Race.Orc) {
			backgroundIndex = 0;
			// Invoking the button's onClick runs the listener from Start, SetBackground(0), so
			// texts and player state follow the fallback.
			BackgroundButtons[0].onClick.Invoke();
		}
		player.SetBackgroundBaseRelations(backgroundIndex);
		UpdateCreationUI();
	}

	/// <summary>
	/// Handler for the player's RaceChange event: syncs the local index, invalidates derived player
	/// properties, refreshes beard buttons and rebuilds the model with current gear.
	/// </summary>
	private void StaticPlayerInstance_RaceChange(int race) {
		raceIndex = race;
		player.InvalidateProperties();

		UpdateBeardButtons();
		Respawn();
	}

	/// <summary>
	/// Called by background buttons; writes the choice to both this controller and the player, then
	/// recomputes relations and the UI.
	/// </summary>
	public void SetBackground(int background) {
		TxtBgTitle.text = Locale._(Background.Names[background]);
		TxtPaperdollBgName.text = Locale._(Background.Names[background]);
		TxtBgInfo.text = Locale._(Locale.BGDescriptions[background]);

		player.BackgroundIndex = backgroundIndex = background;
		player.SetBackgroundBaseRelations(background);
		UpdateCreationUI();
	}

	/// <summary>
	/// Handler for the player's BackgroundChange event; shows only the icon of the chosen
	/// background.
	/// </summary>
	private void StaticPlayerInstance_BackgroundChange(int background) {
		backgroundIndex = background;
		player.InvalidateProperties();
		TxtPaperdollBgName.text = Locale._(Background.Names[background]);

		for (int i = 0; i < Background.Backgrounds.Length; i++) {
			BackgroundIcons[i].SetActive(false);
		}
		BackgroundIcons[background].SetActive(true);
	}

	/// <summary>
	/// Handler for GenderChange; the respawn swaps to the prefab set for the new gender.
	/// </summary>
	private void StaticPlayerInstance_GenderChange(int gender) {
		genderIndex = gender;
		UpdateBeardButtons();
		Respawn();
	}

	public void SetChoosenAttribute(Attrib attrib) {
		player.AttribChoice = attrib;
		UpdateAttribLabels();
		UpdateCreationUI();
	}
    
	/// <summary>
	/// Submits the tutorial stage, resets gold to StartMoney, recomputes player properties and HP,
	/// shows the locked notices, and enables Done only when an attribute is chosen and both
	/// background and race are unlocked.
	/// </summary>
	private void UpdateCreationUI() {
		GameManager.TutorialMgr.SubmitTutorialStage(TutorialManager.Stage.CharCre);

		player.Gold = StartMoney;
		player.DoInvalidatePropertiesOnly();
		player.RestoreHP();

		if (!player.IsBackgroundUnlocked(backgroundIndex)) {
			TxtBgLocked.SetActive(true);
		} else {
			TxtBgLocked.SetActive(false);
		}

		if (!player.IsRaceUnlocked(raceIndex)) {
			TxtRaceLocked.SetActive(true);
		} else {
			TxtRaceLocked.SetActive(false);
		}

		BtnDone.interactable = player.AttribChoice != Attrib.NONE && player.IsBackgroundUnlocked(backgroundIndex) &&
		                       player.IsRaceUnlocked(raceIndex);
	}

	/// <summary>
	/// Writes the three attribute values into the first three SetText commands of the flowchart's
	/// SetAttributes block and runs it. Each value is 1, plus 1 if that attribute is chosen, plus
	/// the race modifier; choosing POW for a race with Power 1 shows 3. Those three commands must
	/// be SetText, in this order.
	/// </summary>
	private void UpdateAttribLabels() {
		Block flow = flo_main.FindBlock("SetAttributes");
		(flow.commandList[0] as SetText).text.Value = (1 + (player.AttribChoice == Attrib.POW ? 1 : 0) + player.Race.Modifiers.Power).ToString();
		(flow.commandList[1] as SetText).text.Value = (1 + (player.AttribChoice == Attrib.WIT ? 1 : 0) + player.Race.Modifiers.Wit).ToString();
		(flow.commandList[2] as SetText).text.Value = (1 + (player.AttribChoice == Attrib.CUN ? 1 : 0) + player.Race.Modifiers.Cunning).ToString();
		flow.Execute();
	}

	/// <summary>
	/// Dimmed tint for locked backgrounds and full tint for unlocked ones.
	/// </summary>
	private Color cTransparent = new Color(1.0f, 1.0f, 1.0f, 0.3f);
	private Color cOpaque = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	/// <summary>
	/// Tints backgrounds from 1 upward by unlock state, and among the three race-bound buttons
	/// makes only the one matching the player's race clickable. BackgroundActiveButtons[0] is not
	/// recolored.
	/// </summary>
	private void UpdateAvailableBackgrounds() {
		// reset the backgrounds for elf, dwarf, and orc
		for (int i = 1; i < BackgroundButtons.Length; i++) {
			BackgroundButtons[i].image.color = cTransparent;
			BackgroundActiveButtons[i].color = cTransparent;

			// recolor based on what is unlocked
			if (player.IsBackgroundUnlocked(i)) {
				BackgroundButtons[i].image.color = cOpaque;
				BackgroundActiveButtons[i].color = cOpaque;
			}
		}
		// recolor the bg for human always
		BackgroundButtons[0].image.color = cOpaque;
		// deactivate the buttons by default
		BackgroundButtons[(int)BackgroundIndex.ELF].interactable = false;
		BackgroundButtons[(int)BackgroundIndex.DWARF].interactable = false;
		BackgroundButtons[(int)BackgroundIndex.ORC].interactable = false;

		// activate the right background button
		if (player.Race == Race.Elf) {
			BackgroundButtons[(int)BackgroundIndex.ELF].interactable = true;
		} else if (player.Race == Race.Dwarf) {
			BackgroundButtons[(int)BackgroundIndex.DWARF].interactable = true;
		} else if (player.Race == Race.Orc) {
			BackgroundButtons[(int)BackgroundIndex.ORC].interactable = true;
		}
	}

	/// <summary>
	/// Zero or negative amounts are ignored.
	/// </summary>
	public void EarnGold(int gold) {
		if (gold > 0) {
			player.Gold += gold;
		}
	}

	/// <summary>
	/// Beard counterpart of DisplayHairStyle over maleBeardStyles only; female, Elf and Orc
	/// characters are forced to index 0, meaning no beard.
	/// </summary>
	private void DisplayBeardStyle() {
		if (character == null) {
			return;
		}
		if (beard != null) {
			Destroy(beard);
		}

		if (genderIndex == (int) Gender.Female || player.Race == Race.Elf || player.Race == Race.Orc) {
			beardStyleIndex = 0;
		}
        
		if (beardStyleIndex > maleBeardStyles.Length) {
			beardStyleIndex = 0;
		}
		if (beardStyleIndex < 0) {
			beardStyleIndex = maleBeardStyles.Length;
		}
		if (beardStyleIndex > 0) {
			var suffix = selectedPrefab.name.Substring(0, 1).ToUpper() +
				selectedPrefab.name.Substring(1);
			beard = Instantiate(
				maleBeardStyles[beardStyleIndex - 1].transform
					.FindChild(maleBeardStyles[beardStyleIndex - 1].name + "_" + suffix).gameObject);
		}
		if (beard != null) {
			UpdateHairColor();
			beard.transform.parent = character.transform;
			beard.GetComponent<SkinnedMeshRenderer>().bones = bones;
			beard.GetComponent<SkinnedMeshRenderer>().rootBone = rootBone;
			beard.layer = characterLayer;
		}
	}

	public void NextBeardStyle() {
		beardStyleIndex++;
		DisplayBeardStyle();
	}

	public void PreviousBeardStyle() {
		beardStyleIndex--;
		DisplayBeardStyle();
	}

	/// <summary>
	/// Returns the catalog array itself, so callers share its entries, including null slots for
	/// skipped rows.
	/// </summary>
	internal Shield[] GetShields() {
		return shields;
	}

	internal Trinket[] GetTrinkets() {
		return trinkets;
	}

	internal Potion[] GetPotions() {
		return potions;
	}

	/// <summary>
	/// Builds the leaderboard record: the player's JSON is merged with this controller's Serialize
	/// output plus elapsed days, profile guid and save slot, and UpdateOn is called on a node
	/// holding only the whitelisted keys. Trinket and potions are not in the list.
	/// </summary>
	public JSONNode SerializeForLeaderboard() {
		JSONNode jCharacter = new JSONClass();
		JSONNode jWhitelist = new JSONClass();
		string[] whitelist = new string[] {
			"profile_guid",
			"guid",
			"name",
			"title",
			"gold",
			"days",
			"race",
			"gender",
			"renown",
			"fame",
			"morality",
			"honor",
			"hair",
			"beard",
			"hair_color",
			"skin_color",
			"weapon",
			"weapon_v",
			"weapon_s",
			"shield",
			"armor",
			"armor_v",
			"armor_s",
			"timestamp",
			"background",
			"slot"
		};

		for (int i = 0; i < whitelist.Length; i++) {
			// Creates each whitelisted key on jWhitelist before UpdateOn is called with the full
			// record.
			jWhitelist[whitelist[i]] = null;
		}

		Player player = GameManager.StaticPlayerInstance;
		jCharacter = player.Serialize();
		jCharacter.Merge(this.Serialize());
		jCharacter["days"] = GameManager.ElapsedDays.ToString();
		jCharacter["profile_guid"] = ProfileManager.DataRoot["guid"];
		jCharacter["slot"] = new JSONData(ProfileManager.Data["slot"].AsInt);

		jWhitelist.UpdateOn(jCharacter);

		return jWhitelist;
	}

	/// <summary>
	/// Writes appearance indexes and equipment IDs, with -1 for no weapon, shield, armor or
	/// trinket; variant IDs appear only when a weapon or armor is equipped, and skin IDs only when
	/// a skin is set. Potions become an array of indexes, and timestamp is local time as a
	/// 14-character yyyyMMddHHmmss string.
	/// </summary>
	public JSONNode Serialize() {
		JSONNode jCharacter = new JSONClass();
		jCharacter["hair"] = new JSONData(hairStyleIndex);
		jCharacter["beard"] = new JSONData(beardStyleIndex);
		jCharacter["hair_color"] = new JSONData(hairColor);
		jCharacter["skin_color"] = new JSONData(skinColor);
		if (CurrentWeapon.Category != null) {
			jCharacter["weapon"] = new JSONData(CurrentWeapon.Category.ID);
			jCharacter["weapon_v"] = new JSONData(CurrentWeapon.Variant.ID);
			if (CurrentWeapon.Skin != null) {
				jCharacter["weapon_s"] = new JSONData(CurrentWeapon.Skin.ID);
			}
		} else {
			jCharacter["weapon"] = new JSONData(-1);
		}
		jCharacter["shield"] = new JSONData(shieldIndex.HasValue ? shieldIndex.Value : -1);
		if (CurrentArmor.Category != null) {
			jCharacter["armor"] = new JSONData(CurrentArmor.Category.ID);
			jCharacter["armor_v"] = new JSONData(CurrentArmor.Variant.ID);
			if (CurrentArmor.Skin != null) {
				jCharacter["armor_s"] = new JSONData(CurrentArmor.Skin.ID);
			}
		} else {
			jCharacter["armor"] = new JSONData(-1);
		}
		jCharacter["trinket"] = new JSONData(trinketIndex.HasValue ? trinketIndex.Value : -1);
		int i = 0;
		foreach (int? pIndex in potionIndex) {
			jCharacter["potions"][i++] = new JSONData(pIndex.HasValue ? pIndex.Value : -1);
		}
		jCharacter["timestamp"] = new JSONData(DateTime.Now.ToString("yyyyMMddHHmmss"));

		return jCharacter;
	}

	/// <summary>
	/// Restores appearance from JSON, spawns the model, then equips gear; Spawn must come first
	/// because every Add* call is ignored while no character exists. Race, background and gender
	/// are set on this controller only, not on the player.
	/// </summary>
	public void Deserialize(JSONNode jCharacter) {
		raceIndex = jCharacter["race"].AsInt;
		backgroundIndex = jCharacter["background"].AsInt;
		genderIndex = jCharacter["gender"].AsInt;
		hairStyleIndex = jCharacter["hair"].AsInt;
		beardStyleIndex = jCharacter["beard"].AsInt;
		hairColor = jCharacter["hair_color"].AsInt;
		skinColor = jCharacter["skin_color"].AsInt;

        Spawn();

		//fix the weapon items to the character
		if (jCharacter["weapon"].AsInt != -1) {
			// When the saved variant ID is not a known variant key, the category ID is used as the
			// variant key instead.
			int index = WeaponVariant.Variants.ContainsKey(jCharacter["weapon_v"].AsInt) ? jCharacter["weapon_v"].AsInt
				: jCharacter["weapon"].AsInt;

			AddWeapon(new Weapon {
				Category = WeaponCategory.Category[jCharacter["weapon"].AsInt],
				Variant = WeaponVariant.Variants[index],
				Skin = jCharacter["weapon_s"] == null || !WeaponSkin.Skins.ContainsKey(jCharacter["weapon_s"].AsInt)
					? null : WeaponSkin.Skins[jCharacter["weapon_s"].AsInt]
			});
		} else {
			RemoveWeapon();
		}

		//fix the shield items to the character
		if (jCharacter["shield"].AsInt != -1) {
			AddShield(jCharacter["shield"].AsInt);
		} else {
			RemoveShield();
		}

		//fix the armor items to the character
		if (jCharacter["armor"].AsInt != -1) {
			int index = ArmorVariant.Variants.ContainsKey(jCharacter["armor_v"].AsInt) ? jCharacter["armor_v"].AsInt
				: jCharacter["armor"].AsInt;
			AddArmor(new Armor {
				Category = ArmorCategory.Category[jCharacter["armor"].AsInt],
				Variant = ArmorVariant.Variants[index],
				Skin = jCharacter["armor_s"] == null || !ArmorSkin.Skins.ContainsKey(jCharacter["armor_s"].AsInt)
					? null
					: ArmorSkin.Skins[jCharacter["armor_s"].AsInt]
			});
		} else {
			TakeOffArmor();
		}

		//fix the trinket item to the character
		if (jCharacter["trinket"].AsInt != -1) {
			AddTrinket(jCharacter["trinket"].AsInt);
		} else {
			RemoveTrinket();
		}

		//fix the potion items to the character
		foreach (JSONNode potion in jCharacter["potions"].AsArray) {
			// Entries of -1 are skipped; the rest are appended to any potions already carried.
			if (potion.AsInt != -1) {
				AddPotion(potion.AsInt);
			}
		}

		// Refreshes the paperdoll label for the restored background.
		TxtPaperdollBgName.text = Locale._(Background.Names[backgroundIndex]);
	}
}
