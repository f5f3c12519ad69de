/*
 * Maps string keys to inspector-assigned clips and plays them through two scene AudioSources found
 * by name, "AudioSFX" and "AudioAmbient". SFX requests add a new AudioSource component to the SFX
 * object, so sounds can overlap, while ambient requests reuse one source and replace what it was
 * playing. The table, the sources and the list are static so the static Play and Stop can be
 * called from anywhere, but they are only filled in Start, which has to run before any call.
 */
using UnityEngine;
using System.Collections.Generic;

// Store all audio clips and handle playing them.
// Every SFX sound gets its own audio source, which is destroyed when it ends.

public class AudioClipManager : MonoBehaviour
{

    /// <summary>
    /// Shared by every instance, so the last Start to run decides which scene objects these point
    /// to.
    /// </summary>
    private static AudioSource sfx;
    private static AudioSource ambient;

    public AudioClip missingClip;

    [Header("SFX")]
    public AudioClip buttonPositive;
    public AudioClip buttonNegative;
    public AudioClip buttonHover;
    public AudioClip buyClick;
    public AudioClip questHover;
    public AudioClip questClick;
    public AudioClip buyWeapon;
    public AudioClip equipWeapon;
    public AudioClip buyWeaponMagic;
    public AudioClip equipWeaponMagic;
    public AudioClip buyArmor;
    public AudioClip equipArmor;
    public AudioClip buyShield;
    public AudioClip equipShield;
    public AudioClip buyPotion;
    public AudioClip doorOpen;
    public AudioClip innCrowd;
    public AudioClip questButtonClick;
    public AudioClip engageFight;
    public AudioClip specialAttack;
    public AudioClip popup;
    public AudioClip buff;
    public AudioClip debuff;

    [Header("Player SFX")]
    public AudioClip fail;
    public AudioClip success;
    public AudioClip attackBlunt;
    public AudioClip attackSlash;
    public AudioClip attachMagic;
    public AudioClip attackPierce;
    public AudioClip hitMale;
    public AudioClip hitFemale;

    [Header("Ambient")]
    public AudioClip ambientMill;
    public AudioClip ambientSwamp;
    public AudioClip ambientSpire;
    public AudioClip ambientElvenStones;
    public AudioClip ambientVillage;
    public AudioClip ambientDwarfEntrance;
    public AudioClip ambientPit;



    /// <summary>
    /// Null until Start runs, so Play before then fails on the lookup. Several keys differ from
    /// their field names, e.g. "ambient_windmill" for ambientMill and "attack_magic" for
    /// attachMagic.
    /// </summary>
    private static Dictionary<string, AudioClip> audioClips;

    private static List<AudioSource> sfxSources = new List<AudioSource>();

    private void Start()
    {
        sfx = GameObject.Find("AudioSFX").GetComponent<AudioSource>();
        // A new list is assigned here, so sources tracked by an earlier manager in a previous
        // scene are no longer tracked.
        sfxSources = new List<AudioSource>();
        ambient = GameObject.Find("AudioAmbient").GetComponent<AudioSource>();
        audioClips = new Dictionary<string, AudioClip>();

        // KEYS
        audioClips["missing"] = missingClip;
        audioClips["button_positive"] = buttonPositive;
        audioClips["button_negative"] = buttonNegative;
        audioClips["button_hover"] = buttonHover;
        audioClips["buy_click"] = buyClick;
        audioClips["quest_hover"] = questHover;
        audioClips["quest_click"] = questClick;
        audioClips["buy_weapon"] = buyWeapon;
        audioClips["equip_weapon"] = equipWeapon;
        audioClips["buy_weapon_magic"] = buyWeaponMagic;
        audioClips["equip_weapon_magic"] = equipWeaponMagic;
        audioClips["buy_armor"] = buyArmor;
        audioClips["equip_armor"] = equipArmor;
        audioClips["buy_shield"] = buyShield;
        audioClips["equip_shield"] = equipShield;
        audioClips["door_open"] = doorOpen;
        audioClips["inn_crowd"] = innCrowd;
        audioClips["quest_button_click"] = questButtonClick;
        audioClips["engage_fight"] = engageFight;
        audioClips["special_attack"] = specialAttack;
        audioClips["popup"] = popup;
        audioClips["buff"] = buff;
        audioClips["debuff"] = debuff;

        audioClips["ambient_windmill"] = ambientMill;
        audioClips["ambient_swamp"] = ambientSwamp;
        audioClips["ambient_spire"] = ambientSpire;
        audioClips["ambient_elvenstones"] = ambientElvenStones;
        audioClips["ambient_village"] = ambientVillage;
        audioClips["ambient_dwarfentrance"] = ambientDwarfEntrance;
        audioClips["ambient_pit"] = ambientPit;

        audioClips["fail"] = fail;
        audioClips["success"] = success;
        audioClips["attack_blunt"] = attackBlunt;
        audioClips["attack_pierce"] = attackPierce;
        audioClips["attack_slash"] = attackSlash;
        audioClips["attack_magic"] = attachMagic;

        audioClips["buy_potion"] = buyPotion;

        audioClips["hit_male"] = hitMale;
        audioClips["hit_female"] = hitFemale;
    }

    // Called by event handlers when trying to play a sound
    public void PlaySound(SoundSource source, string clip, bool loop = false)
    {
        Play(source, clip, loop);
    }

    public void StopSound(SoundSource source)
    {
        Stop(source);
    }

    private void Update()
    {
        // Walks backwards so RemoveAt does not shift an unvisited entry into the current index.
        for (int i = sfxSources.Count - 1; i >= 0; i--)
        {
            if (sfxSources[i] != sfx)
            {// Child sources
                if (!sfxSources[i].isPlaying)
                {// Sound ended
                    // Destroys only the AudioSource component, not the shared GameObject. Looping
                    // sounds never end on their own and stay until Stop(SFX).
                    Destroy(sfxSources[i]);
                    sfxSources.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// An unknown key plays the "missing" clip. A known key whose field was left unassigned gives
    /// the source a null clip.
    /// </summary>
    public static void Play(SoundSource source, string clip, bool loop = false)
    {
        // Validate key
        if (!audioClips.ContainsKey(clip))
        {// No key exists, set to missing
            clip = "missing";
        }
        switch (source)
        {
            case SoundSource.SFX:
                // Create a new SFX audio source for this sound
                AudioSource newSource = sfx.gameObject.AddComponent<AudioSource>();
                // Mute and volume are copied once at creation, so later changes to the AudioSFX
                // source do not reach sounds already playing.
                newSource.mute = sfx.mute;
                newSource.volume = sfx.volume;

                newSource.clip = audioClips[clip];
                newSource.playOnAwake = true;
                newSource.loop = loop;
                newSource.Play();
                sfxSources.Add(newSource);
                break;
            case SoundSource.AMBIENT:
                // Only one ambient clip plays at a time. A new request cuts off the current one.
                ambient.Stop();
                ambient.clip = audioClips[clip];
                ambient.loop = loop;
                ambient.Play();
                break;
        }
    }

    public static void Stop(SoundSource source)
    {
        switch (source)
        {
            // Destroys every tracked SFX source at once, including looping ones.
            case SoundSource.SFX:
                // Destroy all SFX audio sources
                for (int i = sfxSources.Count - 1; i >= 0; i--)
                {
                    Destroy(sfxSources[i]);
                    sfxSources.RemoveAt(i);
                }
                break;
            case SoundSource.AMBIENT:
                ambient.Stop();
                break;
        }
    }
}
