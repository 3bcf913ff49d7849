// Stand-in for SimpleJSON (its SimpleLongJSON flavour), handing on to Newtonsoft.Json: a node wraps a
// JToken. As in SimpleJSON, a missing key or index gives a node that equals null, whose Value is ""
// and whose AsInt is 0, and whose AsArray is an empty array.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleLongJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            // Dates stay plain strings, as SimpleJSON keeps them.
            JsonTextReader reader = new JsonTextReader(new StringReader(aJSON)) { DateParseHandling = DateParseHandling.None };
            return JSONNode.Wrap(JToken.ReadFrom(reader));
        }
    }

    public class JSONNode
    {
        protected readonly JToken token;

        protected JSONNode(JToken token)
        {
            this.token = token;
        }

        internal static JSONNode Wrap(JToken token)
        {
            if (token is JArray) return new JSONArray((JArray)token);
            if (token is JObject) return new JSONClass((JObject)token);
            return new JSONNode(token);
        }

        private bool IsMissing
        {
            get { return token == null || token.Type == JTokenType.Null; }
        }

        /// <summary>
        /// This indexer only reads; in SimpleJSON the indexers also set, and assigning to a missing
        /// key's node adds that key, so nodes here cannot be built up by assignment.
        /// </summary>
        public JSONNode this[string aKey]
        {
            get
            {
                JObject obj = token as JObject;
                return Wrap(obj == null ? null : obj[aKey]);
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                JArray arr = token as JArray;
                return Wrap(arr == null || aIndex < 0 || aIndex >= arr.Count ? null : arr[aIndex]);
            }
        }

        public int Count
        {
            get { return token is JContainer ? ((JContainer)token).Count : 0; }
        }

        public string Value
        {
            get
            {
                if (token == null || token is JContainer) return string.Empty;
                if (token.Type == JTokenType.Null) return "null";
                if (token.Type == JTokenType.Boolean) return (bool)token ? "true" : "false";
                if (token.Type == JTokenType.Float) return ((double)token).ToString(CultureInfo.InvariantCulture);
                return (string)token;
            }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public long AsLong
        {
            get
            {
                long v;
                return long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (long)AsDouble;
            }
        }

        public double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool v;
                if (bool.TryParse(Value, out v)) return v;
                return !string.IsNullOrEmpty(Value);
            }
        }

        // A missing node gives an empty array, as SimpleJSON's lazy node does; any other non-array gives null.
        public JSONArray AsArray
        {
            get
            {
                if (token is JArray) return (JSONArray)this;
                return token == null ? new JSONArray(new JArray()) : null;
            }
        }

        public override string ToString()
        {
            return token == null ? string.Empty : token.ToString(Formatting.None);
        }

        public static implicit operator string(JSONNode d)
        {
            return ((object)d == null) ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b)) return true;
            bool aIsNull = (object)a == null || a.IsMissing;
            JSONNode bNode = b as JSONNode;
            bool bIsNull = b == null || (bNode != null && bNode.IsMissing);
            if (aIsNull || bIsNull) return aIsNull && bIsNull;
            return a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            JSONNode other = obj as JSONNode;
            return ReferenceEquals(this, obj) || (other != null && JToken.DeepEquals(token, other.token));
        }

        public override int GetHashCode()
        {
            return token == null ? 0 : token.ToString().GetHashCode();
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JArray array) : base(array) { }
    }

    public class JSONClass : JSONNode
    {
        internal JSONClass(JObject obj) : base(obj) { }
    }
}
