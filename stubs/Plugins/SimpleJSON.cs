// Stand-in for the SimpleJSON library's nodes: JSONNode and JSONArray as the scripts read them
// (indexers, Count, AsArray, AsFloat, conversion to string). Parsing is done by System.Text.Json;
// a missing key or index gives an empty node (null string, 0 number), so chained reads never throw.
using System.Globalization;
using System.Text.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        // ValueKind Undefined stands for a missing key or index.
        protected JsonElement element;

        internal JSONNode(JsonElement element)
        {
            this.element = element;
        }

        static JSONNode Wrap(JsonElement e)
        {
            return e.ValueKind == JsonValueKind.Array ? new JSONArray(e) : new JSONNode(e);
        }

        public static JSONNode Parse(string aJSON)
        {
            if (string.IsNullOrWhiteSpace(aJSON))
            {
                return new JSONNode(default(JsonElement));
            }
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return Wrap(doc.RootElement.Clone());
            }
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonElement value;
                if (element.ValueKind == JsonValueKind.Object && aKey != null && element.TryGetProperty(aKey, out value))
                {
                    return Wrap(value);
                }
                return new JSONNode(default(JsonElement));
            }
        }

        public JSONNode this[int aIndex]
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array && aIndex >= 0 && aIndex < element.GetArrayLength())
                {
                    return Wrap(element[aIndex]);
                }
                return new JSONNode(default(JsonElement));
            }
        }

        public int Count
        {
            get
            {
                if (element.ValueKind == JsonValueKind.Array)
                {
                    return element.GetArrayLength();
                }
                if (element.ValueKind == JsonValueKind.Object)
                {
                    int n = 0;
                    foreach (JsonProperty p in element.EnumerateObject())
                    {
                        n++;
                    }
                    return n;
                }
                return 0;
            }
        }

        // Not an array (or missing): an empty array, so Count is 0.
        public JSONArray AsArray
        {
            get
            {
                return this as JSONArray ?? new JSONArray(default(JsonElement));
            }
        }

        public float AsFloat
        {
            get
            {
                float f;
                switch (element.ValueKind)
                {
                    case JsonValueKind.Number:
                        return (float)element.GetDouble();
                    case JsonValueKind.String:
                        return float.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
                    case JsonValueKind.True:
                        return 1;
                    default:
                        return 0;
                }
            }
        }

        // Missing or JSON null gives null; strings their value; numbers, bools and containers
        // their JSON text.
        public static implicit operator string(JSONNode d)
        {
            if (d == null)
            {
                return null;
            }
            switch (d.element.ValueKind)
            {
                case JsonValueKind.Undefined:
                case JsonValueKind.Null:
                    return null;
                case JsonValueKind.String:
                    return d.element.GetString();
                default:
                    return d.element.GetRawText();
            }
        }
    }

    public class JSONArray : JSONNode
    {
        internal JSONArray(JsonElement element) : base(element)
        {
        }
    }
}
