// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects and components of a blank
// world. Only the members the game's scripts call, doing what the engine does for them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngineStandIn;

namespace UnityEngine
{
    /// <summary>
    /// Objects live in a blank world run by World. Every GameObject starts with a transform
    /// component at index 0. Adding a component fills its serialized fields and wakes it if the
    /// object is active in the hierarchy. Activation changes, parenting and destruction are
    /// reported to World, which sends the messages. Equality treats destroyed objects as null
    /// throughout.
    /// </summary>
    public class Object
    {
        static int nextId = 1;
        readonly int instanceId = nextId++;
        internal bool destroyed;

        public virtual string name { get; set; }

        public int GetInstanceID() { return instanceId; }

        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

        public override int GetHashCode() { return instanceId; }

        internal virtual Object CloneAsset() { return (Object)MemberwiseClone(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            if (original is GameObject go) return (T)(Object)World.CloneGameObject(go);
            if (original is Component c)
            {
                GameObject clone = World.CloneGameObject(c.gameObject, out Dictionary<Object, Object> map);
                return (T)map[c];
            }
            T copy = (T)original.CloneAsset();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            World.MarkForDestroy(obj);
        }

        /// Destroys at once, not at the end of the frame.
        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            World.DestroyNow(obj);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (GameObject go in World.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c)) found.Add(c);
            }
            Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
            found.CopyTo(typed);
            return typed;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool activeSelfValue = true;
        internal bool inScene;
        /// A prefab: an asset outside the scene, whose components never wake; its clones do.
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool addToScene)
        {
            this.name = name;
            // Every object gets a RectTransform here, while Unity gives a plain Transform to
            // objects that are not UI.
            components.Add(new RectTransform { gameObjectRef = this });
            if (addToScene) World.AddToScene(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || destroyed || isAsset) return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue) return;
            if (!value)
            {
                bool was = activeInHierarchy;
                if (was) World.OnHierarchyDeactivating(this);
                activeSelfValue = false;
            }
            else
            {
                activeSelfValue = true;
                if (activeInHierarchy) World.OnHierarchyActivated(this);
            }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetOwnComponent(t) == null) AddComponent(t);
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            components.Add(c);
            World.FillSerialized(c);
            if (activeInHierarchy) World.Awaken(c);
            return c;
        }

        internal Component GetOwnComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            Component c = GetOwnComponent(type);
            // A missing engine component type is added and returned, while Unity gives null.
            if (c == null && World.IsEngineType(type) && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                c = AddComponent(type);
            return c;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject go in transform.SelfAndDescendants(false))
            {
                Component c = go.GetOwnComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            // If no active object in the hierarchy holds T, this falls back to GetComponent, which
            // may add an engine component to this object. Unity gives null.
            return GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (GameObject go in transform.SelfAndDescendants(includeInactive))
                foreach (Component c in go.components)
                    if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in World.SceneObjects())
                if (go.activeInHierarchy && (go.name == name || go.transform.Path() == name.TrimStart('/')))
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } }

        public Transform transform { get { return gameObjectRef.transform; } }

        public override string name { get { return gameObjectRef.name; } set { gameObjectRef.name = value; } }

        public T GetComponent<T>() { return gameObjectRef.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObjectRef.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return gameObjectRef.GetComponentInChildren<T>(); }

        public void BroadcastMessage(string methodName)
        {
            foreach (GameObject go in transform.SelfAndDescendants(false).ToList())
                foreach (Component c in go.components.ToList())
                    World.SendMessageTo(c, methodName);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue) return;
                enabledValue = value;
                if (awoken && gameObject != null && gameObject.activeInHierarchy)
                    World.SendMessageTo(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string methodName;
        internal object waitingOn;
        internal bool finished;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = value == null ? World.FindMessage(GetType(), methodName)
                : GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
            return World.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
        }

        public void StopCoroutine(string methodName) { World.StopCoroutines(this, c => c.methodName == methodName); }

        public void StopCoroutine(IEnumerator routine) { World.StopCoroutines(this, c => ReferenceEquals(c.routine, routine)); }

        public void StopAllCoroutines() { World.StopCoroutines(this, c => true); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentRef; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return children.Count; } }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (parentRef != null) parentRef.children.Remove(this);
            parentRef = p;
            if (p != null)
            {
                p.children.Add(this);
                World.AdoptIntoSceneOf(gameObject, p.gameObject);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive) World.OnHierarchyActivated(gameObject);
        }

        public Transform GetChild(int index) { return children[index]; }

        public void SetAsLastSibling()
        {
            if (parentRef == null) return;
            parentRef.children.Remove(this);
            parentRef.children.Add(this);
        }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        // The named child; when the scene holds none, a blank one is made where it would be.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = t.children.FirstOrDefault(c => c.gameObject.name == part && !c.gameObject.destroyed);
                if (next == null)
                {
                    GameObject blank = new GameObject(part, t.gameObject.inScene) { isAsset = t.gameObject.isAsset };
                    blank.transform.SetParent(t, false);
                    next = blank.transform;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path) { return Find(path); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return gameObject;
            foreach (Transform c in children.ToList())
                foreach (GameObject go in c.SelfAndDescendants(includeInactive))
                    yield return go;
        }

        internal string Path() { return parentRef == null ? gameObject.name : parentRef.Path() + "/" + gameObject.name; }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }

        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        Vector3 LossyScale { get { return parentRef == null ? localScl : Vector3.Scale(parentRef.LossyScale, localScl); } }

        public Vector3 position
        {
            get { return parentRef == null ? localPos : parentRef.position + parentRef.rotation * Vector3.Scale(parentRef.LossyScale, localPos); }
            set
            {
                if (parentRef == null) { localPos = value; return; }
                Vector3 rel = Quaternion.Inverse(parentRef.rotation) * (value - parentRef.position);
                Vector3 s = parentRef.LossyScale;
                localPos = new Vector3(s.x == 0 ? 0 : rel.x / s.x, s.y == 0 ? 0 : rel.y / s.y, s.z == 0 ? 0 : rel.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentRef == null ? localRot : parentRef.rotation * localRot; }
            set { localRot = parentRef == null ? value : Quaternion.Inverse(parentRef.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }

        public void Rotate(float xAngle, float yAngle, float zAngle) { localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
