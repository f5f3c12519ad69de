// Stand-in for the SimpleJSON package (namespace MIDALIN.Backend, as JSONBinaryTag.cs shows), with
// the project's own Merge, UpdateOn and AsKeyValue. A missing key or index reads as a node equal to
// null with default values; writing through it creates the objects and arrays on the way. Parsing
// and writing hand on to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MIDALIN.Backend
{
    public static class JSON
    {
        /// The node the text holds; null for an empty text.
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            using (var reader = new JsonTextReader(new System.IO.StringReader(text)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                return FromToken(JToken.Load(reader));
        }

        static JSONNode FromToken(JToken token)
        {
            switch (token)
            {
                case JObject o:
                    var c = new JSONClass();
                    foreach (JProperty p in o.Properties()) c[p.Name] = FromToken(p.Value);
                    return c;
                case JArray a:
                    var arr = new JSONArray();
                    foreach (JToken t in a) arr.Add(FromToken(t));
                    return arr;
                default:
                    return new JSONData(((JValue)token).Value);
            }
        }

        internal static JToken ToToken(JSONNode node)
        {
            switch ((object)node)
            {
                case JSONClass c: return new JObject(c.AsKeyValue.Select(kv => new JProperty(kv.Key, ToToken(kv.Value))));
                case JSONArray a: return new JArray(a.Children.Select(ToToken));
                case JSONData d: return new JValue(d.data);
                default: return JValue.CreateNull();
            }
        }
    }

    public class JSONNode : IEnumerable
    {
        public virtual JSONNode this[string key] { get { return new JSONLazyCreator(null, key); } set { } }

        public virtual JSONNode this[int index] { get { return new JSONLazyCreator(null, null); } set { } }

        public virtual string Value { get { return string.Empty; } set { } }

        public virtual int Count { get { return 0; } }

        public virtual IEnumerable<JSONNode> Children { get { yield break; } }

        public virtual IEnumerable<KeyValuePair<string, JSONNode>> AsKeyValue { get { yield break; } }

        public virtual void Add(JSONNode item) { }

        public virtual JSONNode Remove(string key) { return null; }

        public virtual int AsInt
        {
            get
            {
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
                // The text is read with the invariant culture. Text such as "2.5" is cut toward
                // zero and gives 2, where SimpleJSON's AsInt gives 0 for any text that is not a
                // whole number.
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual float AsFloat
        {
            // The text is read with the invariant culture, so "1.5" gives 1.5 on any machine.
            // SimpleJSON's AsFloat reads it with the machine's culture.
            get { return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
            set { Value = value.ToString("R", CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool
        {
            // Apart from "true" and "false", empty text and "0" read as false and any other text
            // reads as true. SimpleJSON's AsBool counts "0" as true.
            get { return bool.TryParse(Value, out bool b) ? b : !string.IsNullOrEmpty(Value) && Value != "0"; }
            set { Value = value ? "true" : "false"; }
        }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }

        public virtual string ToJSON(int prefix) { return JSON.ToToken(this).ToString(Formatting.None); }

        public override string ToString() { return ToJSON(0); }

        /// Copies every key of the other object into this one, replacing what this one held.
        public virtual void Merge(JSONNode other)
        {
            foreach (var kv in other.AsKeyValue.ToList()) this[kv.Key] = kv.Value;
        }

        /// Merges the other object into the object under key.
        public virtual void Merge(string key, JSONNode other) { this[key].Merge(other); }

        /// Takes the other object's value for each key this one already holds; other keys are left out.
        public virtual void UpdateOn(JSONNode other)
        {
            foreach (var kv in AsKeyValue.ToList())
            {
                JSONNode v = other[kv.Key];
                if (v != null) this[kv.Key] = v;
            }
        }

        public IEnumerator GetEnumerator() { return Children.GetEnumerator(); }

        internal static bool IsNull(object o) { return o == null || o is JSONLazyCreator l && l.Target == null || o is JSONData d && d.data == null; }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull) return aNull && bNull;
            return false;
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }

        public override bool Equals(object o) { return this == o; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public static implicit operator JSONNode(string s) { return s == null ? null : new JSONData(s); }

        public static implicit operator string(JSONNode d) { return ReferenceEquals(d, null) ? null : d.Value; }
    }

    public class JSONData : JSONNode
    {
        internal object data;

        internal JSONData(object value) { data = value; }
        public JSONData(string value) { data = value; }
        public JSONData(int value) { data = value; }
        public JSONData(float value) { data = value; }
        public JSONData(bool value) { data = value; }

        public override string Value
        {
            get
            {
                switch (data)
                {
                    case null: return string.Empty;
                    case bool b: return b ? "true" : "false";
                    case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                    case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                    case IFormattable n: return n.ToString(null, CultureInfo.InvariantCulture);
                    default: return data.ToString();
                }
            }
            set { data = value; }
        }
    }

    public class JSONClass : JSONNode
    {
        readonly List<KeyValuePair<string, JSONNode>> pairs = new List<KeyValuePair<string, JSONNode>>();

        int IndexOf(string key) { return pairs.FindIndex(p => p.Key == key); }

        public override JSONNode this[string key]
        {
            get { int i = IndexOf(key); return i < 0 ? new JSONLazyCreator(this, key) : pairs[i].Value; }
            set
            {
                JSONNode v = value ?? new JSONData((object)null);
                int i = IndexOf(key);
                if (i < 0) pairs.Add(new KeyValuePair<string, JSONNode>(key, v));
                else pairs[i] = new KeyValuePair<string, JSONNode>(key, v);
            }
        }

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < pairs.Count ? pairs[index].Value : new JSONLazyCreator(null, null); }
            set { if (index >= 0 && index < pairs.Count) this[pairs[index].Key] = value; }
        }

        public override int Count { get { return pairs.Count; } }

        public override IEnumerable<JSONNode> Children { get { return pairs.Select(p => p.Value).ToList(); } }

        public override IEnumerable<KeyValuePair<string, JSONNode>> AsKeyValue { get { return pairs.ToList(); } }

        public override void Add(JSONNode item) { this[Guid.NewGuid().ToString()] = item; }

        public override JSONNode Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) return null;
            JSONNode v = pairs[i].Value;
            pairs.RemoveAt(i);
            return v;
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : new JSONLazyCreator(this, index); }
            set
            {
                JSONNode v = value ?? new JSONData((object)null);
                if (index >= 0 && index < items.Count) items[index] = v;
                else items.Add(v);
            }
        }

        public override int Count { get { return items.Count; } }

        public override IEnumerable<JSONNode> Children { get { return items.ToList(); } }

        public override void Add(JSONNode item) { items.Add(item ?? new JSONData((object)null)); }

        public new IEnumerator GetEnumerator() { return items.ToList().GetEnumerator(); }
    }

    /// What a missing key or index reads as: equal to null until something is written through it.
    class JSONLazyCreator : JSONNode
    {
        readonly JSONNode parent;
        readonly string key;
        readonly int? index;
        internal JSONNode Target;

        public JSONLazyCreator(JSONNode parent, string key) { this.parent = parent; this.key = key; }
        public JSONLazyCreator(JSONNode parent, int index) { this.parent = parent; this.index = index; }

        T Create<T>() where T : JSONNode, new()
        {
            if (Target is T existing) return existing;
            T node = new T();
            Set(node);
            return node;
        }

        void Set(JSONNode node)
        {
            Target = node;
            if (parent is JSONLazyCreator lazy)
            {
                if (key != null) lazy.Create<JSONClass>()[key] = node;
                else lazy.Create<JSONArray>().Add(node);
            }
            else if (parent != null)
            {
                if (key != null) parent[key] = node;
                else parent[index ?? parent.Count] = node;
            }
        }

        public override JSONNode this[string k]
        {
            get { return Target != null ? Target[k] : new JSONLazyCreator(this, k); }
            set { Create<JSONClass>()[k] = value; }
        }

        public override JSONNode this[int i]
        {
            get { return Target != null ? Target[i] : new JSONLazyCreator(this, i); }
            set { Create<JSONArray>()[i] = value; }
        }

        public override string Value
        {
            get { return Target != null ? Target.Value : string.Empty; }
            set { if (Target != null) Target.Value = value; else Set(new JSONData(value)); }
        }

        public override int Count { get { return Target != null ? Target.Count : 0; } }
        public override IEnumerable<JSONNode> Children { get { return Target != null ? Target.Children : new JSONNode[0]; } }
        public override IEnumerable<KeyValuePair<string, JSONNode>> AsKeyValue { get { return Target != null ? Target.AsKeyValue : new KeyValuePair<string, JSONNode>[0]; } }
        public override JSONArray AsArray { get { return Target != null ? Target.AsArray : Create<JSONArray>(); } }
        public override void Add(JSONNode item) { Create<JSONArray>().Add(item); }
        public override JSONNode Remove(string k) { return Target?.Remove(k); }
        public override void Merge(JSONNode other) { Create<JSONClass>().Merge(other); }
        public override string ToJSON(int prefix) { return Target != null ? Target.ToJSON(prefix) : "null"; }
    }
}
