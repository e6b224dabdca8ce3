// Replacement for the SimpleJSON library: a small JSON tree (parse, build, serialize), parsing handed on to System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    /// <summary>
    /// Builds the JSONNode tree from System.Text.Json's strict parser, so text that SimpleJSON's
    /// own lenient parser accepts, such as single-quoted strings, throws a JsonException here.
    /// Missing keys and indexes give JSONLazyCreator nodes that compare equal to null and attach
    /// themselves to their parent when assigned into.
    /// </summary>
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrEmpty(aJSON)) return null;
            using (JsonDocument doc = JsonDocument.Parse(aJSON)) return JSONNode.From(doc.RootElement);
        }
    }

    public class JSONNode
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }
        public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }
        public virtual string Value { get { return ""; } set { } }
        public virtual int Count { get { return 0; } }
        public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
        public virtual void Add(string aKey, JSONNode aItem) { }
        public virtual void Add(JSONNode aItem) { Add(null, aItem); }

        /// <summary>
        /// Falls back to the double value truncated, so "2.7" gives 2, where SimpleJSON's AsInt
        /// gives 0 for any text that int.TryParse rejects.
        /// </summary>
        public int AsInt { get { int v; return int.TryParse(Value, NumberStyles.Integer, inv, out v) ? v : (int)AsDouble; } }
        public float AsFloat { get { return (float)AsDouble; } }
        public double AsDouble { get { double v; return double.TryParse(Value, NumberStyles.Float, inv, out v) ? v : 0; } }
        public bool AsBool { get { bool v; return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value); } }
        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONClass AsObject { get { return this as JSONClass; } }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }
        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null) return a is null || a is JSONLazyCreator || (a is JSONData && ((JSONData)a).kind == JsonValueKind.Null);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString()
        {
            MemoryStream ms = new MemoryStream();
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w);
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
        internal virtual void Write(Utf8JsonWriter w) { w.WriteNullValue(); }

        internal static JSONNode From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass c = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject()) c.Add(p.Name, From(p.Value));
                    return c;
                case JsonValueKind.Array:
                    JSONArray a = new JSONArray();
                    foreach (JsonElement x in e.EnumerateArray()) a.Add(From(x));
                    return a;
                case JsonValueKind.String: return new JSONData(e.GetString());
                default: return new JSONData(e.ValueKind == JsonValueKind.Null ? "" : e.GetRawText(), e.ValueKind);
            }
        }
    }

    public class JSONArray : JSONNode
    {
        public List<JSONNode> list = new List<JSONNode>();

        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= list.Count ? new JSONLazyCreator(this, null) : list[aIndex]; }
            set { if (aIndex < 0 || aIndex >= list.Count) list.Add(value); else list[aIndex] = value; }
        }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, null); } set { list.Add(value); } }
        public override int Count { get { return list.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return list; } }
        public override void Add(string aKey, JSONNode aItem) { list.Add(aItem); }
        public JSONNode Remove(int aIndex) { JSONNode n = list[aIndex]; list.RemoveAt(aIndex); return n; }
        public IEnumerator<JSONNode> GetEnumerator() { return list.GetEnumerator(); }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartArray();
            foreach (JSONNode n in list) n.Write(w);
            w.WriteEndArray();
        }
    }

    public class JSONClass : JSONNode
    {
        public Dictionary<string, JSONNode> dict = new Dictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get { JSONNode n; return dict.TryGetValue(aKey, out n) ? n : new JSONLazyCreator(this, aKey); }
            set { dict[aKey] = value; }
        }
        public override JSONNode this[int aIndex]
        {
            get { return aIndex < 0 || aIndex >= dict.Count ? new JSONLazyCreator(this, null) : new List<JSONNode>(dict.Values)[aIndex]; }
        }
        public override int Count { get { return dict.Count; } }
        public override IEnumerable<JSONNode> Childs { get { return dict.Values; } }
        public IEnumerable<string> Keys { get { return dict.Keys; } }
        public override void Add(string aKey, JSONNode aItem) { dict[aKey ?? System.Guid.NewGuid().ToString()] = aItem; }
        public JSONNode Remove(string aKey) { JSONNode n; dict.Remove(aKey, out n); return n; }
        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator() { return dict.GetEnumerator(); }

        internal override void Write(Utf8JsonWriter w)
        {
            w.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> p in dict) { w.WritePropertyName(p.Key); p.Value.Write(w); }
            w.WriteEndObject();
        }
    }

    /// <summary>A leaf: a string, or a number/bool/null that keeps its JSON text.</summary>
    public class JSONData : JSONNode
    {
        string data;
        internal JsonValueKind kind;

        public JSONData(string aData) { data = aData; kind = JsonValueKind.String; }
        public JSONData(float aData) : this(aData.ToString(CultureInfo.InvariantCulture), JsonValueKind.Number) { }
        public JSONData(double aData) : this(aData.ToString(CultureInfo.InvariantCulture), JsonValueKind.Number) { }
        public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), JsonValueKind.Number) { }
        public JSONData(bool aData) : this(aData ? "true" : "false", JsonValueKind.True) { }
        internal JSONData(string text, JsonValueKind k) { data = text; kind = k; }

        public override string Value { get { return data; } set { data = value; kind = JsonValueKind.String; } }

        /// <summary>
        /// Numbers and booleans are written unquoted, so JSONData(3) serializes as 3, while the
        /// SimpleJSON built on JSONClass and JSONData quotes every leaf and gives "3".
        /// </summary>
        internal override void Write(Utf8JsonWriter w)
        {
            if (kind == JsonValueKind.String) w.WriteStringValue(data);
            else if (kind == JsonValueKind.Null) w.WriteNullValue();
            else w.WriteRawValue(data);
        }
    }

    /// <summary>What a missing key or index gives: == null, empty, and assigning into it adds it to its parent.</summary>
    internal class JSONLazyCreator : JSONNode
    {
        JSONNode parent;
        string key;

        public JSONLazyCreator(JSONNode aParent, string aKey) { parent = aParent; key = aKey; }

        T Set<T>(T n) where T : JSONNode
        {
            if (key == null) parent.Add(n); else parent[key] = n;
            return n;
        }
        public override JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { Set(new JSONClass()).Add(aKey, value); } }
        public override JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { Set(new JSONArray()).Add(value); } }
        public override void Add(string aKey, JSONNode aItem)
        {
            if (aKey == null) Set(new JSONArray()).Add(aItem); else Set(new JSONClass()).Add(aKey, aItem);
        }
        public override JSONArray AsArray { get { return Set(new JSONArray()); } }
        public override JSONClass AsObject { get { return Set(new JSONClass()); } }
        internal override void Write(Utf8JsonWriter w) { w.WriteStringValue(""); }
    }
}
