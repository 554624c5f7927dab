// Replacement for the SimpleJSON library (JSONNode, JSONObject, JSONArray): parses with System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode : IEnumerable<JSONNode>
    {
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            // Writing a key through a missing-key creator is dropped here, since JSONLazyCreator
            // does not override this setter; in SimpleJSON such a write creates the object in the
            // parent and stores the value.
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(this, null); }
            set { }
        }

        public virtual string Value
        {
            get { return ""; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { return Enumerable.Empty<JSONNode>(); }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public long AsLong
        {
            get { return (long)AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public virtual double AsDouble
        {
            get { return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0; }
        }

        public virtual bool AsBool
        {
            get { return bool.TryParse(Value, out bool v) ? v : !string.IsNullOrEmpty(Value); }
        }

        public virtual JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual bool HasKey(string key)
        {
            return false;
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Gives only Value, so an object or array prints as an empty string and a string prints
        /// without quotes; SimpleJSON's ToString writes the node out as JSON text.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument document = JsonDocument.Parse(aJSON))
            {
                return From(document.RootElement);
            }
        }

        private static JSONNode From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = From(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(From(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONValue(element.GetString(), false);
                case JsonValueKind.Number:
                    return new JSONValue(element.GetRawText(), true);
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return new JSONValue(element.GetRawText(), false);
                default:
                    return new JSONValue(null, false);
            }
        }

        public static implicit operator string(JSONNode node)
        {
            return node?.Value;
        }

        public static implicit operator int(JSONNode node)
        {
            return node?.AsInt ?? 0;
        }

        public static implicit operator long(JSONNode node)
        {
            return node?.AsLong ?? 0;
        }

        public static implicit operator float(JSONNode node)
        {
            return node?.AsFloat ?? 0;
        }

        public static implicit operator double(JSONNode node)
        {
            return node?.AsDouble ?? 0;
        }

        public static implicit operator bool(JSONNode node)
        {
            return !ReferenceEquals(node, null) && node.AsBool;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = a is null || a is JSONLazyCreator || (a is JSONValue v && v.IsNull);
            bool bNull = b is null || b is JSONLazyCreator || (b is JSONValue w && w.IsNull);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _items = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get { return _items.TryGetValue(key, out JSONNode node) ? node : new JSONLazyCreator(this, key); }
            set { _items[key] = value; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return _items.Values; }
        }

        public IEnumerable<string> Keys
        {
            get { return _items.Keys; }
        }

        public override bool HasKey(string key)
        {
            return _items.ContainsKey(key);
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONLazyCreator(this, null); }
            // An index past the end throws in this stub; SimpleJSON appends the value to the array
            // instead.
            set { _items[index] = value; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override IEnumerable<JSONNode> Children
        {
            get { return _items; }
        }

        public void Add(JSONNode node)
        {
            _items.Add(node);
        }
    }

    internal class JSONValue : JSONNode
    {
        private readonly string _value;
        private readonly bool _isNumber;

        public JSONValue(string value, bool isNumber)
        {
            _value = value;
            _isNumber = isNumber;
        }

        public bool IsNull
        {
            get { return _value == null; }
        }

        public override string Value
        {
            get { return _value ?? "null"; }
        }

        public override bool AsBool
        {
            get { return _isNumber ? AsDouble != 0 : _value != null && base.AsBool; }
        }
    }

    // A missing key: reads as empty, and becomes a real child when it is asked for as an object or array.
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode _parent;
        private readonly string _key;

        public JSONLazyCreator(JSONNode parent, string key)
        {
            _parent = parent;
            _key = key;
        }

        public override JSONObject AsObject
        {
            get { return Set(new JSONObject()); }
        }

        public override JSONArray AsArray
        {
            get { return Set(new JSONArray()); }
        }

        private T Set<T>(T node) where T : JSONNode
        {
            // A creator made for an array index has no key, so the new node is never attached to
            // its parent here, whereas SimpleJSON adds it to the parent array.
            if (_key != null)
            {
                _parent[_key] = node;
            }
            return node;
        }
    }
}
