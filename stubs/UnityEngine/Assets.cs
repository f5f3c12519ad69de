// Stand-in for the Unity engine's assets and rendering components. Art is missing here: assets are
// blank placeholders that hold the values the scripts set on them, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngineStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Asset classes keep what scripts set on them. MovieTexture, AudioSource and Animator derive
    /// their playing state from flags and Time.time. Resources reads only text files from the data
    /// folder's Resources directory.
    /// </summary>
    public class Sprite : Object { }

    public class Texture : Object { }

    /// A blank movie: it plays for Duration seconds of game time (none by default).
    public class MovieTexture : Texture
    {
        /// <summary>
        /// With the default Duration of 0, a non-looping movie stops reporting isPlaying at once,
        /// while Unity plays the real clip.
        /// </summary>
        public float Duration;
        float startedAt = -1;
        public bool loop { get; set; }
        public void Play() { startedAt = Time.time; }
        public void Stop() { startedAt = -1; }
        public bool isPlaying { get { return startedAt >= 0 && (loop || Time.time - startedAt < Duration); } }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mainTexture = source.mainTexture;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            keywords = new HashSet<string>(source.keywords);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public float GetFloat(string n) { return floats.TryGetValue(n, out float f) ? f : 0f; }
        public void SetFloat(string n, float v) { floats[n] = v; }
        public Color GetColor(string n) { return colors.TryGetValue(n, out Color c) ? c : Color.white; }
        public void SetColor(string n, Color c) { colors[n] = c; }
        public bool IsKeywordEnabled(string k) { return keywords.Contains(k); }
        public void EnableKeyword(string k) { keywords.Add(k); }
        internal override Object CloneAsset() { return new Material(this); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class AudioClip : Object { }

    public class AnimationClip : Object
    {
        public float frameRate { get; set; } = 30f;
        public float length { get; set; }
    }

    public class RuntimeAnimatorController : Object { }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes" };

        static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

        static TextAsset LoadText(string path)
        {
            foreach (string ext in textExtensions)
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static Object Load(string path) { return LoadText(path); }

        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object)) return (T)(Object)LoadText(path);
            // A missing asset of any other type still gives a named blank here, whereas Unity
            // gives null.
            return (T)World.Blank(typeof(T), Path.GetFileName(path));
        }

        /// No art ships with the game here, so a folder of assets loads as empty.
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
    }

    public class Renderer : Component
    {
        Material mat;
        /// <summary>
        /// material and sharedMaterial are the same lazily made object here, while Unity's material
        /// getter hands out a per-renderer copy. sharedMaterials holds only that one material, and
        /// its setter keeps only the first element.
        /// </summary>
        public Material material { get { return mat ?? (mat = new Material { name = name }); } set { mat = value; } }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] sharedMaterials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform[] bones { get; set; } = new Transform[0];
        public Transform rootBone { get; set; }
        public Mesh sharedMesh { get; set; } = new Mesh();
        /// <summary>
        /// Copies the shared mesh unchanged, so bones never deform the result as they do in Unity.
        /// </summary>
        public void BakeMesh(Mesh mesh)
        {
            mesh.vertices = (Vector3[])sharedMesh.vertices.Clone();
            mesh.uv = (Vector2[])sharedMesh.uv.Clone();
            mesh.normals = (Vector3[])sharedMesh.normals.Clone();
            mesh.triangles = (int[])sharedMesh.triangles.Clone();
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class Camera : Behaviour
    {
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get { return Screen.height == 0 ? 1 : (float)Screen.width / Screen.height; } }
        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }
        public float orthographicSize { get; set; } = 5f;
    }

    public class Light : Behaviour { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        public float volume { get; set; } = 1f;
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public bool isPlaying { get { return playing; } }
        /// <summary>
        /// Playback never ends by itself, while in Unity a non-looping source stops when its clip
        /// ends.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateLength, normalized;
        public int fullPathHash { get { return (stateName ?? string.Empty).GetHashCode(); } }
        public float normalizedTime { get { return normalized; } }
        public float length { get { return stateLength; } }
        public bool IsName(string n) { return stateName == n; }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipRef;
        public AnimationClip clip { get { return clipRef; } }
    }

    /// A blank animator holds its parameters. With no controller asset it has one state and no
    /// transitions; the scene may describe states (name, length, clip) and the triggers that enter
    /// them, and a state left by its length returns to the default state.
    public class Animator : Behaviour
    {
        public class State { public string Name; public float Length; public AnimationClip Clip; public string Next; }

        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public readonly Dictionary<string, State> States = new Dictionary<string, State>();
        public readonly Dictionary<string, string> TriggerTargets = new Dictionary<string, string>();
        public string DefaultState = string.Empty;
        string current;
        float enteredAt, playTime = -1;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }
        public float speed { get; set; } = 1f;

        public void SetInteger(string n, int v) { parameters[n] = v; }
        public void SetBool(string n, bool v) { parameters[n] = v; }

        public void SetTrigger(string n)
        {
            parameters[n] = true;
            if (TriggerTargets.TryGetValue(n, out string target)) Enter(target);
        }

        void Enter(string state) { current = state; enteredAt = Time.time; playTime = -1; }

        State Current
        {
            get
            {
                string n = current ?? DefaultState;
                States.TryGetValue(n, out State s);
                if (s != null && s.Length > 0 && playTime < 0 && Time.time - enteredAt >= s.Length / Math.Max(speed, 1e-4f))
                {
                    Enter(s.Next ?? DefaultState);
                    return Current;
                }
                return s ?? new State { Name = n };
            }
        }

        public bool IsInTransition(int layer) { return false; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            State s = Current;
            float norm = playTime >= 0 ? playTime : (s.Length > 0 ? (Time.time - enteredAt) * speed / s.Length : 0);
            return new AnimatorStateInfo { stateName = s.Name, stateLength = s.Length, normalized = norm };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return GetCurrentAnimatorStateInfo(layer); }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            State s = Current;
            return s.Clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clipRef = s.Clip } };
        }

        /// Jumps to a point of the current state (normalized time), where it stays while speed is 0.
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // stateNameHash and layer are ignored, so this stays in the current state, unlike
            // Unity, which switches to the hashed state.
            State s = Current;
            enteredAt = Time.time - normalizedTime * s.Length;
            playTime = speed == 0 ? normalizedTime : -1;
        }
    }
}
