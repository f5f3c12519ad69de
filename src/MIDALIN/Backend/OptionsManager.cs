/*
 * Runs the options menu. Start fills the quality, anti-aliasing and resolution dropdowns from
 * Unity's QualitySettings and Screen, hooks each UI control to a handler that applies the change
 * to the cameras, lights or screen, and picks a starting language. The handlers write to engine
 * state, to component enable flags on the camera objects, and to the static Options dictionary and
 * CurrentLanguage, and CamMovChange is raised after the camera-movement setting changes. Serialize
 * turns the control values into a JSON node and Deserialize applies one back, running Start first
 * if needed. Setting a Unity UI control's value from code fires its listener when the value
 * differs, so restoring values also reapplies them.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityStandardAssets.ImageEffects;
using Steamworks;
using System.Collections.Generic;

namespace MIDALIN.Backend {
    public class OptionsManager : MonoBehaviour {
        /// <summary>
        /// Static, so shared by every instance. Start adds the "CamMov" key once, behind the
        /// isStarted guard, and CamMovChanged overwrites it later.
        /// </summary>
        public static Dictionary<string, object> Options = new Dictionary<string, object>();
        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check even when nothing has
        /// subscribed.
        /// </summary>
        public static event Action<bool> CamMovChange = (a) => { };
        //SFX
        [Header("SFX AudioSource")]
        public Slider SFX_Level;
        public Toggle SFX_Mute;
        //BGM
        [Header("BGM AudioSource")]
        public Slider BGM_Level;
        public Toggle BGM_Mute;
        //Ambient
        [Header("Ambient AudioSource")]
        public Slider Ambient_Level;
        public Toggle Ambient_Mute;
        //Overall Quality
        [Header("Quality")]
        public Dropdown Overall_Dropdown;
        /// <summary>
        /// AA_Names and AA_Samples are parallel arrays: the dropdown index picks the label from one
        /// and the sample count from the other.
        /// </summary>
        string[] AA_Names = new string[] { "Off", "2x", "4x", "8x" };
        int[] AA_Samples = new int[] { 0, 2, 4, 8 };
        //AntiAliasing
        [Header("AA")]
        public Dropdown AntiAliasing_Dropdown;
        //SSAO
        [Header("SSAO")]
        public Toggle SSAO_Toggle;
        //PostProcessing
        [Header("PostProc")]
        public Toggle PostProc_Toggle;
        //Resolutions
        [Header("Resolutions")]
        public Dropdown Resolutions_Dropdown;
        public Toggle Fullscreen_Toggle;
        //Gameplay
        [Header("Gameplay")]
        public HoverChangeTransparency[] TransparentControls;
        public Slider Transparency_Slider;
        public Toggle CameraMov_Toggle;
        //Language
        [Header("Language")]
        public Button[] LanguageButtons;
        /// <summary>
        /// The integer value of this enum is used as an index into LanguageButtons, so the button
        /// order must match the Language values (ENG is 0, ITA is 1, and so on).
        /// </summary>
        public static Language CurrentLanguage { get; protected set; }
        //Cameras
        [Header("Cameras")]
        public GameObject MainCamera;
        public GameObject MainZoomCamera;
        public GameObject CharacterCamera;
        public GameObject InnCamera;
        public GameObject MapCamera;
        //OptionalLights
        [Header("Optional Lights")]
        public Toggle OptLights_Toggle;
        public GameObject[] OptionalLights;
        //Texts
        [Header("Texts")]
        public Text[] AlignedTexts;
        /// <summary>
        /// Holds the filtered list of resolutions; dropdown option i stands for resolutions[i].
        /// </summary>
        List<Resolution> resolutions = new List<Resolution>();
        /// <summary>
        /// Static, so it outlives any one instance; once it is true, every later Start call returns
        /// at once.
        /// </summary>
        static bool isStarted = false;

        void Start() {
            if (isStarted) {
                return;
            }
            //Overall Quality
            for (int i = 0; i < QualitySettings.names.Length; i++) {
                // Each option index equals a quality level index, so OverallChanged can pass the
                // dropdown value straight to SetQualityLevel.
                Overall_Dropdown.options.Add(new Dropdown.OptionData(QualitySettings.names[i]));
            }
            // The value is set before the listener is added, so this first sync calls nothing;
            // OverallChanged is called on purpose further down.
            Overall_Dropdown.value = QualitySettings.GetQualityLevel();
            Overall_Dropdown.onValueChanged.AddListener(OverallChanged);

            //Antialiasing
            for (int i = 0; i < 4; i++) {
                AntiAliasing_Dropdown.options.Add(new Dropdown.OptionData(AA_Names[i]));
            }
            // The dropdown index picks the QualitySettings.antiAliasing sample count, so option 1
            // ("2x") sets antiAliasing to 2.
            AntiAliasing_Dropdown.value = System.Array.IndexOf(AA_Samples, QualitySettings.antiAliasing);
            AntiAliasing_Dropdown.onValueChanged.AddListener(AAChanged);

            //Resolutions
            resolutions.Clear();
            for (int i = 0; i < Screen.resolutions.Length; i++) {
                // The float cast matters: integer division would give 1 for 1920/1080.
                float ratio = (float)Screen.resolutions[i].width / Screen.resolutions[i].height;
                // Keeps only aspect ratios between 1.55 and 1.8, roughly 16:10 to 16:9. For
                // example 1920x1080 gives 1.78 and stays, while 1280x1024 gives 1.25 and is
                // dropped. If nothing matches, the list is empty and ResolutionChanged keeps the
                // current size.
                if (ratio > 1.55f && ratio < 1.8f) {
                    resolutions.Add(Screen.resolutions[i]);
                }
            }

            // Stays 0 when the current screen size is not in the filtered list, so the first entry
            // is shown.
            int currentResolution = 0;
            for (int i = 0; i < resolutions.Count; i++) {
                Resolutions_Dropdown.options.Add(new Dropdown.OptionData(resolutions[i].width + "x" + resolutions[i].height));
                if (resolutions[i].width == Screen.width && resolutions[i].height == Screen.height) {
                    currentResolution = i;
                }
            }
            Resolutions_Dropdown.value = currentResolution;
            // Passes the current fullscreen toggle state, so picking a resolution keeps the window
            // mode. The fullscreen listener below passes the dropdown index the same way.
            Resolutions_Dropdown.onValueChanged.AddListener((v) => ResolutionChanged(v, Fullscreen_Toggle.isOn));

            //Fullscreen
            if (Screen.fullScreen) {
                // Set before its listener is added, so starting up does not call SetResolution.
                Fullscreen_Toggle.isOn = true;
            } else {
                Fullscreen_Toggle.isOn = false;
            }
            Fullscreen_Toggle.onValueChanged.AddListener((v) => ResolutionChanged(Resolutions_Dropdown.value, v));

            //SSAO
            SSAO_Toggle.onValueChanged.AddListener(SSAOChanged);

            //PostProc
            PostProc_Toggle.onValueChanged.AddListener(PostProcChanged);

            //OptionalLights
            OptLights_Toggle.onValueChanged.AddListener(OptLightsChanged);

            // Called after the SSAO, post-processing and lights listeners are added, so the toggle
            // changes it makes reach the cameras and lights.
            OverallChanged(QualitySettings.GetQualityLevel());

            //Transparency
            Transparency_Slider.onValueChanged.AddListener(TransparencyChanged);

            //CamMov
            Options.Add("CamMov", true);
            // "CamMov" starts as true whatever the toggle shows; only a toggle change updates it.
            CameraMov_Toggle.onValueChanged.AddListener(CamMovChanged);

            //Language
            for (int i = 0; i < LanguageButtons.Length; i++) {
                LanguageButtons[i].interactable = true;
                // The loop variable is copied because a C# for-loop shares one i across
                // iterations. Without the copy, every lambda would see the final value,
                // LanguageButtons.Length.
                int locale = i;
                LanguageButtons[i].onClick.AddListener(() => LanguageChanged(locale));
            }

            // Without Steam the operating system language picks the button; with it, the Steam
            // game language string does. Invoking onClick runs LanguageChanged, which sets
            // CurrentLanguage again from the button index, saves it and updates Locale. Any
            // language not listed falls back to button 0, ENG.
            if (!SteamManager.Initialized) {
                switch (Application.systemLanguage) {
                    case SystemLanguage.Italian: {
                        CurrentLanguage = Language.ITA;
                        // Invoke also runs any other listeners attached to this button, not only
                        // the one added above.
                        LanguageButtons[1].onClick.Invoke();
                        LanguageButtons[1].interactable = false;
                        break;
                    }

                    case SystemLanguage.German: {
                        CurrentLanguage = Language.DEU;
                        LanguageButtons[2].onClick.Invoke();
                        LanguageButtons[2].interactable = false;
                        break;
                    }

                    case SystemLanguage.French: {
                        CurrentLanguage = Language.FRE;
                        LanguageButtons[3].onClick.Invoke();
                        LanguageButtons[3].interactable = false;
                        break;
                    }

                    case SystemLanguage.Spanish: {
                        CurrentLanguage = Language.SPA;
                        LanguageButtons[4].onClick.Invoke();
                        LanguageButtons[4].interactable = false;
                        break;
                    }

                    case SystemLanguage.Portuguese: {
                        CurrentLanguage = Language.BRA;
                        LanguageButtons[5].onClick.Invoke();
                        LanguageButtons[5].interactable = false;
                        break;
                    }

                    case SystemLanguage.Polish: {
                        CurrentLanguage = Language.POL;
                        LanguageButtons[6].onClick.Invoke();
                        LanguageButtons[6].interactable = false;
                        break;
                    }

                    case SystemLanguage.Russian: {
                        CurrentLanguage = Language.RUS;
                        LanguageButtons[7].onClick.Invoke();
                        LanguageButtons[7].interactable = false;
                        break;
                    }

                    default: {
                        CurrentLanguage = Language.ENG;
                        LanguageButtons[0].onClick.Invoke();
                        LanguageButtons[0].interactable = false;
                        break;
                    }
                }
            } else {
                // Compared against lowercase language names. Portuguese in the system branch and
                // "brazilian" here both map to BRA.
                string systemLanguage = SteamApps.GetCurrentGameLanguage();
                if (systemLanguage == "italian") {
                    CurrentLanguage = Language.ITA;
                    LanguageButtons[1].onClick.Invoke();
                    LanguageButtons[1].interactable = false;
                } else if (systemLanguage == "german") {
                    CurrentLanguage = Language.DEU;
                    LanguageButtons[2].onClick.Invoke();
                    LanguageButtons[2].interactable = false;
                } else if (systemLanguage == "french") {
                    CurrentLanguage = Language.FRE;
                    LanguageButtons[3].onClick.Invoke();
                    LanguageButtons[3].interactable = false;
                } else if (systemLanguage == "spanish") {
                    CurrentLanguage = Language.SPA;
                    LanguageButtons[4].onClick.Invoke();
                    LanguageButtons[4].interactable = false;
                } else if (systemLanguage == "brazilian") {
                    CurrentLanguage = Language.BRA;
                    LanguageButtons[5].onClick.Invoke();
                    LanguageButtons[5].interactable = false;
                } else if (systemLanguage == "polish") {
                    CurrentLanguage = Language.POL;
                    LanguageButtons[6].onClick.Invoke();
                    LanguageButtons[6].interactable = false;
                } else if (systemLanguage == "russian") {
                    CurrentLanguage = Language.RUS;
                    LanguageButtons[7].onClick.Invoke();
                    LanguageButtons[7].interactable = false;
                } else {
                    CurrentLanguage = Language.ENG;
                    LanguageButtons[0].onClick.Invoke();
                    LanguageButtons[0].interactable = false;
                }
            }
            // isStarted is set last, so if anything above throws it stays false and a later Start
            // or Deserialize runs the setup again.
            PlayerPrefs.SetInt("lang", (int)CurrentLanguage);
            isStarted = true;
        }

        /// <summary>
        /// Each entry in OptionalLights must carry a Light component, or the access throws.
        /// </summary>
        void OptLightsChanged(bool v) {
            foreach (GameObject obj in OptionalLights) {
                obj.GetComponent<Light>().enabled = v;
            }
        }

        /// <summary>
        /// Vignette and sun shafts are switched on the main, zoom and map cameras only; the
        /// character and inn cameras are left alone.
        /// </summary>
        void PostProcChanged(bool v) {
            MainCamera.GetComponent<VignetteAndChromaticAberration>().enabled = v;
            MainZoomCamera.GetComponent<VignetteAndChromaticAberration>().enabled = v;
            MapCamera.GetComponent<VignetteAndChromaticAberration>().enabled = v;
            MainCamera.GetComponent<SunShafts>().enabled = v;
            MainZoomCamera.GetComponent<SunShafts>().enabled = v;
            MapCamera.GetComponent<SunShafts>().enabled = v;
        }

        /// <summary>
        /// Ambient occlusion is switched on the character, inn and map cameras, and the map
        /// camera's obscurance effect follows the same flag.
        /// </summary>
        void SSAOChanged(bool v) {
            CharacterCamera.GetComponent<ScreenSpaceAmbientOcclusion>().enabled = v;
            InnCamera.GetComponent<ScreenSpaceAmbientOcclusion>().enabled = v;
            MapCamera.GetComponent<ScreenSpaceAmbientOcclusion>().enabled = v;
            MapCamera.GetComponent<ScreenSpaceAmbientObscurance>().enabled = v;
        }

        /// <summary>
        /// Public wrapper that switches language by button index and keeps the same rules as
        /// LanguageChanged.
        /// </summary>
        public void Fungus_LC(int lang) {
            LanguageChanged(lang);
        }

        /// <summary>
        /// lang must be a valid index into LanguageButtons and a valid Language value. Example: 2
        /// enables every button, disables button 2, sets CurrentLanguage to (Language)2, stores 2
        /// under "lang" and passes it to Locale, so only one button is ever greyed out.
        /// </summary>
        void LanguageChanged(int lang) {
            for (int i = 0; i < LanguageButtons.Length; i++) {
                LanguageButtons[i].interactable = true;
            }
            LanguageButtons[lang].interactable = false;
            Language language = (Language)lang;
            CurrentLanguage = language;
            PlayerPrefs.SetInt("lang", (int)CurrentLanguage);
            Locale.CurrentLanguage = language;
        }

        void CamMovChanged(bool value) {
            // Uses the indexer rather than Add because Start has already added the key.
            Options["CamMov"] = value;
            CamMovChange(value);
        }

        /// <summary>
        /// Pushes the same transparency value to every control in TransparentControls.
        /// </summary>
        void TransparencyChanged(float value) {
            for (int i = 0; i < TransparentControls.Length; i++) {
                TransparentControls[i].Transparency = value;
            }
        }

        /// <summary>
        /// quality is the dropdown index 0 to 3. Example: 3 sets antiAliasing to 8 and turns on the
        /// Antialiasing effect on the character, inn and map cameras; 0 sets it to 0 and turns the
        /// effect off.
        /// </summary>
        void AAChanged(int quality) {
            QualitySettings.antiAliasing = AA_Samples[quality];
            bool enabled = false;
            if (quality > 0) {
                enabled = true;
            }
            CharacterCamera.GetComponent<Antialiasing>().enabled = enabled;
            InnCamera.GetComponent<Antialiasing>().enabled = enabled;
            MapCamera.GetComponent<Antialiasing>().enabled = enabled;
        }

        /// <summary>
        /// Only levels 0 and 1 force the effect settings. Level 0 turns everything off with AA
        /// "Off"; level 1 turns everything on and picks the last AA option, "8x". Higher levels
        /// leave the toggles as they are. The toggle setters fire their listeners, so the cameras
        /// follow.
        /// </summary>
        void OverallChanged(int quality) {
            QualitySettings.SetQualityLevel(quality);
            if (quality == 0) {
                SSAO_Toggle.isOn = false;
                PostProc_Toggle.isOn = false;
                OptLights_Toggle.isOn = false;
                AntiAliasing_Dropdown.value = 0;
            } else if (quality == 1) {
                SSAO_Toggle.isOn = true;
                PostProc_Toggle.isOn = true;
                OptLights_Toggle.isOn = true;
                AntiAliasing_Dropdown.value = (AntiAliasing_Dropdown.options.Count - 1);
            }
        }

        /// <summary>
        /// resIndex must be below resolutions.Count when the list is not empty.
        /// </summary>
        void ResolutionChanged(int resIndex, bool fullScreen) {
            // With no listed resolution only the full screen setting changes.
            if (resolutions.Count == 0) Screen.SetResolution(Screen.width, Screen.height, fullScreen);
            else Screen.SetResolution(resolutions[resIndex].width, resolutions[resIndex].height, fullScreen);
        }

        /// <summary>
        /// Applies the stored language again by clicking its button, which reruns LanguageChanged
        /// and any other listeners on that button.
        /// </summary>
        public void DeferredSetLanguage() {
            LanguageButtons[(int)CurrentLanguage].onClick.Invoke();
        }

        /// <summary>
        /// Audio settings nest under "sfx", "bgm" and "ambient" as "lvl" and "m". "aa" stores the
        /// dropdown index, not the sample count, and "lang" stores the enum's integer value. No
        /// overall quality level is written.
        /// </summary>
        public JSONNode Serialize() {
            JSONNode options = new JSONClass();
            options["sfx"]["lvl"] = new JSONData(SFX_Level.value);
            options["sfx"]["m"] = new JSONData(SFX_Mute.isOn);
            options["bgm"]["lvl"] = new JSONData(BGM_Level.value);
            options["bgm"]["m"] = new JSONData(BGM_Mute.isOn);
            options["ambient"]["lvl"] = new JSONData(Ambient_Level.value);
            options["ambient"]["m"] = new JSONData(Ambient_Mute.isOn);
            options["aa"] = new JSONData(AntiAliasing_Dropdown.value);
            options["transparency"] = new JSONData(Transparency_Slider.value);
            options["mov"] = new JSONData(CameraMov_Toggle.isOn);
            options["lang"] = new JSONData((int)CurrentLanguage);
            options["ssao"] = new JSONData(SSAO_Toggle.isOn);
            options["pp"] = new JSONData(PostProc_Toggle.isOn);
            options["lights"] = new JSONData(OptLights_Toggle.isOn);
            return options;
        }

        public void Deserialize(JSONNode jOptions) {
            // Start must have run first, so the dropdown options and listeners exist before values
            // are set and fire.
            if (!isStarted) {
                Start();
            }
            SFX_Level.value = jOptions["sfx"]["lvl"].AsFloat;
            SFX_Mute.isOn = jOptions["sfx"]["m"].AsBool;
            BGM_Level.value = jOptions["bgm"]["lvl"].AsFloat;
            BGM_Mute.isOn = jOptions["bgm"]["m"].AsBool;
            Ambient_Level.value = jOptions["ambient"]["lvl"].AsFloat;
            Ambient_Mute.isOn = jOptions["ambient"]["m"].AsBool;
            // The audio keys are always read. Each later key is applied only when its lookup is
            // not null, so a node without it keeps the current setting.
            if (jOptions["transparency"] != null) {
                Transparency_Slider.value = jOptions["transparency"].AsFloat;
                // Called directly because setting the slider fires its listener only when the
                // value changes; this way the controls update even when the value is the same.
                TransparencyChanged(jOptions["transparency"].AsFloat);
            }
            if (jOptions["mov"] != null) {
                CameraMov_Toggle.isOn = jOptions["mov"].AsBool;
            }
            if (jOptions["lang"] != null) {
                // The stored integer is used as a button index, so it must be within
                // LanguageButtons; clicking the button runs LanguageChanged.
                LanguageButtons[jOptions["lang"].AsInt].onClick.Invoke();
            }
            if (jOptions["aa"] != null) {
                AntiAliasing_Dropdown.value = jOptions["aa"].AsInt;
            }
            if (jOptions["pp"] != null) {
                PostProc_Toggle.isOn = jOptions["pp"].AsBool;
            }
            if (jOptions["ssao"] != null) {
                SSAO_Toggle.isOn = jOptions["ssao"].AsBool;
            }
            if (jOptions["lights"] != null) {
                OptLights_Toggle.isOn = jOptions["lights"].AsBool;
            }

        }

        /// <summary>
        /// Flips left-anchored texts to right-anchored, keeping their row.
        /// </summary>
        private void SwapTextAlignment() {
            // Only the three left anchors change, so running this twice does not flip the texts
            // back, and centred or right texts stay as they are.
            foreach (Text t in AlignedTexts) {
                if (t.alignment == TextAnchor.MiddleLeft) {
                    t.alignment = TextAnchor.MiddleRight;
                } else if (t.alignment == TextAnchor.LowerLeft) {
                    t.alignment = TextAnchor.LowerRight;
                } else if (t.alignment == TextAnchor.UpperLeft) {
                    t.alignment = TextAnchor.UpperRight;
                }
            }
        }
    }
}
