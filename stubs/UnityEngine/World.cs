// Stand-in for the Unity engine's player loop and scene handling: the part of the engine that the
// host (host/ and the tests) drives. The blank world: objects live in the loaded scene, their
// message methods are called by name, and serialized fields that hold nothing are filled with blank
// placeholders as Unity's serializer would fill them from a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace UnityEngineStandIn
{
    public static class World
    {
        /// Seconds of game time that one frame lasts (before Time.timeScale).
        public static float FrameStep = 0.05f;

        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
        static int? pendingScene;
        static bool inFrame, endOfFrame;

        public static int FrameCount { get; private set; }
        public static int LoadedScene { get; private set; } = -1;
        public static bool QuitRequested { get; internal set; }
        /// Errors and exceptions logged by the game since the last Reset.
        public static readonly List<string> Errors = new List<string>();
        public static bool Quiet;

        public static void RegisterScene(int buildIndex, Action build) { scenes[buildIndex] = build; }

        /// Empties the world: no scene, no time passed, no input.
        public static void Reset()
        {
            foreach (GameObject go in scene.ToList()) go.destroyed = true;
            scene.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            pendingScene = null;
            QuitRequested = false;
            Errors.Clear();
            FrameCount = 0;
            LoadedScene = -1;
            Time.Reset();
            Input.Clear();
            Screen.Reset();
            QualitySettings.Reset();
            UnityEngine.EventSystems.EventSystem.current = null;
        }

        /// Replaces the loaded scene with the one registered under the build index.
        public static void LoadScene(int buildIndex)
        {
            foreach (GameObject go in scene.Where(g => g.transform.parent == null).ToList())
                DestroyNow(go);
            scene.Clear();
            coroutines.Clear();
            pendingScene = null;
            LoadedScene = buildIndex;
            Time.timeSinceLevelLoad = 0;
            scenes[buildIndex]();
        }

        internal static void RequestLoad(int buildIndex)
        {
            if (!scenes.ContainsKey(buildIndex)) { Debug.LogError("Scene " + buildIndex + " is not in the build"); return; }
            pendingScene = buildIndex;
        }

        public static IEnumerable<GameObject> Roots { get { return SceneObjects().Where(g => g.transform.parent == null); } }

        /// The scene object at a path of names such as "Canvas/Menu/Start"; "Item[2]" names the
        /// third of the siblings called Item.
        public static GameObject Find(string path)
        {
            GameObject go = null;
            foreach (string part in path.Trim('/').Split('/'))
            {
                var indexed = System.Text.RegularExpressions.Regex.Match(part, @"^(.*)\[(\d+)\]$");
                string name = indexed.Success ? indexed.Groups[1].Value : part;
                IEnumerable<GameObject> candidates = go == null ? Roots : go.transform.children.Select(c => c.gameObject).Where(c => !c.destroyed);
                go = candidates.Where(c => c.name == name).Skip(indexed.Success ? int.Parse(indexed.Groups[2].Value) : 0).FirstOrDefault();
                if (go == null) return null;
            }
            return go;
        }

        public static string PathOf(GameObject go) { return go.transform.Path(); }

        // Input for the next frame, as the host says it.
        public static void PressKey(KeyCode key) { Input.PressKey(key); }
        public static void SetMouse(float x, float y, int? button) { Input.SetMouse(x, y, button); }
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }

        /// A prefab: an asset outside the scene, for Instantiate to copy into it.
        public static GameObject Prefab(string name) { return new GameObject(name, false) { isAsset = true }; }

        /// Runs one frame: Start, Update, coroutines, LateUpdate, end of frame, destruction.
        public static void Frame()
        {
            FrameCount++;
            Time.Advance(FrameStep);
            inFrame = true;
            try
            {
                foreach (Behaviour b in ActiveBehaviours())
                    if (b.awoken && b.enabled && !b.started && !b.destroyed && b.gameObject.activeInHierarchy)
                    {
                        b.started = true;
                        SendMessageTo(b, "Start");
                    }
                // Only Return and KeypadEnter submit here; Unity's input module reads the Submit
                // input axis, which by default also includes a joystick button.
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) UnityEngine.EventSystems.EventSystem.current.Submit();
                foreach (Behaviour b in ActiveBehaviours())
                    if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) SendMessageTo(b, "Update");
                RunCoroutines(false);
                foreach (Behaviour b in ActiveBehaviours())
                    if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) SendMessageTo(b, "LateUpdate");
                endOfFrame = true;
                RunCoroutines(true);
                endOfFrame = false;
                ProcessDestroys();
            }
            finally { inFrame = false; endOfFrame = false; }
            Input.EndFrame();
            if (pendingScene.HasValue) LoadScene(pendingScene.Value);
        }

        /// Runs frames until the given time has passed, paused game time or not, or the game quits.
        public static void Wait(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime + 1e-4f < end && !QuitRequested) Frame();
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToList())
                        if (c is Behaviour b && !IsEngineType(c.GetType())) list.Add(b);
            return list;
        }

        internal static List<GameObject> SceneObjects() { return scene.Where(g => !g.destroyed).ToList(); }

        internal static void AddToScene(GameObject go)
        {
            if (go.inScene) return;
            go.inScene = true;
            scene.Add(go);
        }

        internal static void AdoptIntoSceneOf(GameObject go, GameObject parent)
        {
            if (!parent.inScene || go.inScene) return;
            foreach (GameObject d in go.transform.SelfAndDescendants(true)) AddToScene(d);
        }

        public static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // ---------------------------------------------------------------- messages and lifecycle

        internal static MethodInfo FindMessage(Type type, string name)
        {
            string key = type.FullName + "::" + name;
            if (messageCache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            messageCache[key] = m;
            return m;
        }

        internal static void SendMessageTo(Component c, string name)
        {
            MethodInfo m = FindMessage(c.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(c, null);
                if (r is IEnumerator e && c is MonoBehaviour mb && name == "Start") StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException, c.GetType().Name + "." + name); }
        }

        public static void LogException(Exception e, string where)
        {
            string text = where + ": " + e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace;
            Errors.Add(text);
            if (!Quiet) Console.Error.WriteLine(text);
        }

        internal static void Log(string text, bool error)
        {
            if (error) Errors.Add(text);
            if (!Quiet) Console.Error.WriteLine(text);
        }

        /// Unity's serializer has filled a component's fields by the time it exists, and again
        /// before its Awake.
        internal static void FillSerialized(Component c)
        {
            if (!IsEngineType(c.GetType())) FillSerializedFields(c, c.GetType(), 0);
        }

        internal static void Awaken(Component c)
        {
            if (!(c is Behaviour b) || b.awoken) return;
            FillSerialized(c);
            b.awoken = true;
            SendMessageTo(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) SendMessageTo(b, "OnEnable");
        }

        internal static void OnHierarchyActivated(GameObject root)
        {
            foreach (GameObject go in root.transform.SelfAndDescendants(false).ToList())
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour b && !b.destroyed && go.activeInHierarchy)
                    {
                        if (!b.awoken) Awaken(b);
                        else if (b.enabled) SendMessageTo(b, "OnEnable");
                    }
        }

        internal static void OnHierarchyDeactivating(GameObject root)
        {
            foreach (GameObject go in root.transform.SelfAndDescendants(false).ToList())
                foreach (Component c in go.components.ToList())
                    if (c is Behaviour b && b.awoken && !b.destroyed)
                    {
                        if (b.enabled) SendMessageTo(b, "OnDisable");
                        if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
                    }
        }

        internal static void MarkForDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                bool active = go.activeInHierarchy;
                foreach (GameObject d in go.transform.SelfAndDescendants(true).ToList())
                    foreach (Component c in d.components.ToList()) DestroyComponent(c, active && d.activeInHierarchy);
                foreach (GameObject d in go.transform.SelfAndDescendants(true).ToList()) d.destroyed = true;
                if (go.transform.parentRef != null) go.transform.parentRef.children.Remove(go.transform);
                scene.RemoveAll(g => g.destroyed);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken && !b.destroyed)
            {
                if (active && b.enabled) SendMessageTo(b, "OnDisable");
                SendMessageTo(b, "OnDestroy");
            }
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines

        class WaitUntilFrame { public int frame; public bool endOfFrame; }
        class WaitUntilTime { public float time; }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = owner, methodName = methodName };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) { Finish(co); return; }
            }
            catch (Exception e)
            {
                LogException(e, co.owner.GetType().Name + " coroutine");
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            if (y is WaitForSeconds w) co.waitingOn = new WaitUntilTime { time = Time.time + w.seconds };
            else if (y is WaitForEndOfFrame)
                co.waitingOn = new WaitUntilFrame { frame = inFrame && !endOfFrame ? FrameCount : FrameCount + 1, endOfFrame = true };
            else if (y is Coroutine || y == null) co.waitingOn = y ?? new WaitUntilFrame { frame = FrameCount + 1 };
            else if (y is IEnumerator nested) co.waitingOn = StartCoroutine(co.owner, nested, null) ?? (object)new WaitUntilFrame { frame = FrameCount + 1 };
            else co.waitingOn = new WaitUntilFrame { frame = FrameCount + 1 };
        }

        static void Finish(Coroutine co)
        {
            co.finished = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool atEndOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.finished || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                bool ready;
                switch (co.waitingOn)
                {
                    case WaitUntilFrame f: ready = f.endOfFrame == atEndOfFrame && FrameCount >= f.frame; break;
                    case WaitUntilTime t: ready = !atEndOfFrame && Time.time + 1e-4f >= t.time; break;
                    case Coroutine nested: ready = !atEndOfFrame && nested.finished; break;
                    default: ready = !atEndOfFrame; break;
                }
                if (ready) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList()) Finish(co);
        }

        // ---------------------------------------------------------------- the blank world

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && !IsEngineType(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        static void FillSerializedFields(object target, Type type, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object value = f.GetValue(target);
                object filled = Fill(f.FieldType, f.Name, value, depth);
                if (!ReferenceEquals(filled, value)) f.SetValue(target, filled);
            }
        }

        static object Fill(Type t, string name, object current, int depth)
        {
            if (current is Object o && o.destroyed) current = null;
            if (current != null)
            {
                if (current is Array array && array.Rank == 1)
                    for (int i = 0; i < array.Length; i++)
                        if (array.GetValue(i) == null) array.SetValue(Blank(t.GetElementType(), name + i, depth), i);
                return current;
            }
            if (t == typeof(string)) return string.Empty;
            if (t.IsArray && t.GetArrayRank() == 1) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            return Blank(t, name, depth);
        }

        /// A blank placeholder for what a scene or the art would hold, named after its field.
        public static object Blank(Type t, string name, int depth = 0)
        {
            // An empty GameObject field gets a new GameObject named after the field, while Unity
            // leaves an unassigned reference null.
            if (t == typeof(GameObject)) return new GameObject(name, false);
            if (typeof(Component).IsAssignableFrom(t))
            {
                // Only engine component types get a placeholder, on a new GameObject. A field of a
                // game-defined component type stays null, as every unassigned reference does in
                // Unity.
                if (!IsEngineType(t) || t.IsAbstract) return null;
                GameObject holder = new GameObject(name, false);
                return typeof(Transform).IsAssignableFrom(t) ? holder.transform : holder.AddComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (!IsEngineType(t) || t.IsAbstract) return null;
                Object asset = (Object)Activator.CreateInstance(t, true);
                asset.name = name;
                return asset;
            }
            if (typeof(UnityEventBase).IsAssignableFrom(t) && !t.IsAbstract) return Activator.CreateInstance(t);
            // Serializable classes are created and filled only three levels deep here, while
            // Unity's serializer goes down to its depth limit of 10.
            if (depth < 3 && t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && t.Assembly != typeof(object).Assembly && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object inst = Activator.CreateInstance(t);
                FillSerializedFields(inst, t, depth + 1);
                return inst;
            }
            return null;
        }

        // ---------------------------------------------------------------- Instantiate

        internal static GameObject CloneGameObject(GameObject src) { return CloneGameObject(src, out _); }

        internal static GameObject CloneGameObject(GameObject src, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var clones = new List<Component>();
            GameObject root = CloneNode(src, null, map, clones);
            root.name = src.name + "(Clone)";
            foreach (Component c in clones) Remap(c, map);
            if (src.activeSelf)
            {
                SetActiveQuietly(root, true);
                OnHierarchyActivated(root);
            }
            return root;
        }

        static void SetActiveQuietly(GameObject go, bool value)
        {
            typeof(GameObject).GetField("activeSelfValue", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go, value);
        }

        static GameObject CloneNode(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> clones)
        {
            GameObject go = new GameObject(src.name, true);
            SetActiveQuietly(go, parent != null && src.activeSelf);
            go.layer = src.layer;
            Transform t = go.transform;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent != null) { t.parentRef = parent; parent.children.Add(t); }
            map[src] = go;
            map[src.transform] = t;
            foreach (Component c in src.components.Skip(1))
            {
                if (c.destroyed) continue;
                Component copy = CopyComponent(c);
                copy.gameObjectRef = go;
                go.components.Add(copy);
                map[c] = copy;
                clones.Add(copy);
            }
            foreach (Transform child in src.transform.children.ToList())
                if (!child.gameObject.destroyed) CloneNode(child.gameObject, t, map, clones);
            return go;
        }

        static readonly FieldInfo[] lifecycleFields =
        {
            typeof(Behaviour).GetField("awoken", BindingFlags.Instance | BindingFlags.NonPublic),
            typeof(Behaviour).GetField("started", BindingFlags.Instance | BindingFlags.NonPublic),
        };

        static Component CopyComponent(Component c)
        {
            Type type = c.GetType();
            Component copy;
            if (IsEngineType(type))
            {
                copy = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                if (copy is Behaviour) foreach (FieldInfo f in lifecycleFields) f.SetValue(copy, false);
            }
            else
            {
                copy = (Component)Activator.CreateInstance(type, true);
                foreach (FieldInfo f in SerializedFields(type)) f.SetValue(copy, f.GetValue(c));
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            }
            return copy;
        }

        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(c.GetType());
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly && !engine || (!engine && !IsSerialized(f))) continue;
                    object v = f.GetValue(c);
                    object r = RemapValue(v, map);
                    if (!ReferenceEquals(r, v)) f.SetValue(c, r);
                }
        }

        static object RemapValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case UnityEventBase e: return Activator.CreateInstance(e.GetType());
                case Array a:
                    Array copy = (Array)a.Clone();
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
                    return copy;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    IList l2 = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in list) l2.Add(RemapValue(x, map));
                    return l2;
                default: return v;
            }
        }
    }
}
