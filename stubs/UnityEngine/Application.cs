// Stand-in for the Unity engine's application, time, input, settings, logging and web services.
// Input is what the host says this frame; WWW makes its HTTP request for real. The resolution, full
// screen and overall quality are kept between runs, as the engine keeps them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using UnityEngineStandIn;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English, Italian, German, French, Spanish, Portuguese, Polish, Russian, Unknown }

    public enum CursorLockMode { None, Locked, Confined }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, KeypadMultiply, KeypadEnter, F1
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }

        /// The build output: Resources/ and StreamingAssets/ are read from here.
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        /// Where the save file lives: the folder in GAME_PERSISTENT_DATA_PATH, else one in the home folder.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "quest-board-game");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// The machine's language: English unless GAME_SYSTEM_LANGUAGE names another.
        public static SystemLanguage systemLanguage
        {
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("GAME_SYSTEM_LANGUAGE"), out SystemLanguage l) ? l : SystemLanguage.English; }
        }

        /// <summary>
        /// This is always a local network here, unlike Unity, which reports the device's actual
        /// connection.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static void LoadLevel(int index) { World.RequestLoad(index); }

        /// Ends the player loop at the end of the frame.
        public static void Quit() { World.QuitRequested = true; }
    }

    public static class Time
    {
        static float scale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float timeScale { get { return scale; } set { scale = value; } }

        internal static void Advance(float step)
        {
            deltaTime = step * scale;
            time += deltaTime;
            unscaledTime += step;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset() { time = unscaledTime = deltaTime = timeSinceLevelLoad = 0; scale = 1f; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static readonly HashSet<int> buttonsHeld = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static bool anyKeyDown { get { return keysDown.Count > 0 || buttonsDown.Count > 0; } }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        public static bool GetKeyDown(string name)
        {
            // An unknown key name gives false here, unlike Unity, which throws an
            // ArgumentException for it. A name such as "up" matches UpArrow once "Arrow" is
            // dropped from the key's name.
            return keysDown.Any(k => k.ToString().Equals(name, StringComparison.OrdinalIgnoreCase)
                || name == "[*]" && k == KeyCode.KeypadMultiply
                || (k.ToString().Replace("Arrow", string.Empty)).Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public static bool GetMouseButtonDown(int button) { return buttonsDown.Contains(button); }

        public static bool GetMouseButton(int button) { return buttonsHeld.Contains(button); }

        /// <summary>
        /// An axis the host did not set this frame reads 0, and so does a name that no axis has.
        /// Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string name) { return axes.TryGetValue(name, out float v) ? v : 0f; }

        // What the host says for the next frame.
        internal static void PressKey(KeyCode key) { keysDown.Add(key); }

        internal static void SetMouse(float x, float y, int? button)
        {
            mousePosition = new Vector3(x, y, 0);
            if (button.HasValue)
            {
                if (!buttonsHeld.Contains(button.Value)) buttonsDown.Add(button.Value);
                buttonsHeld.Add(button.Value);
            }
            else buttonsHeld.Clear();
        }

        internal static void SetAxis(string name, float value) { axes[name] = value; }

        internal static void EndFrame()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            axes.Clear();
        }

        internal static void Clear() { EndFrame(); buttonsHeld.Clear(); mousePosition = Vector3.zero; }
    }

    public struct Resolution
    {
        public int width, height;
        public override string ToString() { return width + " x " + height; }
    }

    public static class Screen
    {
        /// <summary>
        /// The list of modes is fixed here, unlike Unity, which lists the modes the monitor
        /// supports.
        /// </summary>
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 },
        };

        static int w = 1920, h = 1080;
        static bool full = true;

        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        public static int width { get { KeptSettings.Read(); return w; } }
        public static int height { get { KeptSettings.Read(); return h; } }
        public static bool fullScreen { get { KeptSettings.Read(); return full; } }

        public static void SetResolution(int width, int height, bool fullScreen)
        {
            KeptSettings.Read();
            Keep(width, height, fullScreen);
            KeptSettings.Write();
        }

        internal static void Keep(int width, int height, bool fullScreen) { w = width; h = height; full = fullScreen; }

        internal static void Reset() { Keep(1920, 1080, true); KeptSettings.Forget(); }
    }

    public static class QualitySettings
    {
        static int level = 3;
        /// <summary>
        /// These names are fixed here; Unity gives the levels set in the project's quality
        /// settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { KeptSettings.Read(); return level; }
        public static void SetQualityLevel(int index) { KeptSettings.Read(); level = index; KeptSettings.Write(); }
        public static int antiAliasing { get; set; }

        internal static void Keep(int index) { level = index; }

        internal static void Reset() { level = 3; antiAliasing = 0; KeptSettings.Forget(); }
    }

    /// What the engine keeps between runs: the resolution, full screen and overall quality, in a
    /// small file of the persistent data folder, read at start (their first use after a reset).
    static class KeptSettings
    {
        static bool read;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "engine-settings.txt"); } }

        internal static void Read()
        {
            if (read) return;
            read = true;
            if (!File.Exists(FilePath)) return;
            string[] v = File.ReadAllText(FilePath).Split(' ');
            Screen.Keep(int.Parse(v[0]), int.Parse(v[1]), bool.Parse(v[2]));
            QualitySettings.Keep(int.Parse(v[3]));
        }

        internal static void Write()
        {
            File.WriteAllText(FilePath, Screen.width + " " + Screen.height + " " + Screen.fullScreen + " " + QualitySettings.GetQualityLevel());
        }

        internal static void Forget() { read = false; }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static float ambientIntensity { get; set; } = 1f;
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f);
        public static float fogDensity { get; set; } = 0.01f;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values are held only in memory and are gone when the program exits, unlike Unity, which
        /// saves them between runs.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) { ints[key] = value; }
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName)
        {
            // An unknown name is added as a new layer and its index is returned, so a new name
            // gives 6 the first time. Unity returns -1 for a layer that is not defined.
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { World.Log(Convert.ToString(message), false); }
        public static void LogError(object message) { World.Log(Convert.ToString(message), true); }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame { }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    /// Makes its request at once; it is done when the constructor returns.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url) { Send(new HttpRequestMessage(HttpMethod.Get, url)); }

        public WWW(string url, WWWForm form)
        {
            Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.fields) });
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = new ByteArrayContent(postData) };
            foreach (var h in headers)
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            Send(request);
        }

        void Send(HttpRequestMessage request)
        {
            try
            {
                // The call blocks until the reply arrives or the ten-second timeout ends, unlike
                // Unity's WWW, which loads in the background and sets isDone later.
                HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) error = ((int)response.StatusCode) + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                text = string.Empty;
                error = e.Message;
            }
        }

        public bool isDone { get { return true; } }
        public string text { get; private set; }
        public string error { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type a, Type b) { m_Type0 = a; m_Type1 = b; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

    public class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute(float height) { this.height = height; } }

    public class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
}

namespace UnityEngine.SceneManagement { internal static class Namespace { } }
namespace UnityEngine.SocialPlatforms { internal static class Namespace { } }
namespace UnityEngine.Rendering { internal static class Namespace { } }
