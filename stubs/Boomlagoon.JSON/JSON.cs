// Stand-in for the Boomlagoon JSON library (Boomlagoon.JSON): only the members the project calls, parsing handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public enum JSONValueType
    {
        String,
        Number,
        Object,
        Array,
        Boolean,
        Null
    }

    public class JSONValue
    {
        public JSONValueType Type { get; private set; }
        public string Str { get; set; }
        public double Number { get; set; }
        public JSONObject Obj { get; set; }
        public JSONArray Array { get; set; }
        public bool Boolean { get; set; }

        public JSONValue(JSONValueType type)
        {
            Type = type;
        }

        public JSONValue(string str) : this(JSONValueType.String) { Str = str; }
        public JSONValue(double number) : this(JSONValueType.Number) { Number = number; }
        public JSONValue(JSONObject obj) : this(JSONValueType.Object) { Obj = obj; }
        public JSONValue(JSONArray array) : this(JSONValueType.Array) { Array = array; }
        public JSONValue(bool boolean) : this(JSONValueType.Boolean) { Boolean = boolean; }

        public static implicit operator JSONValue(double number) { return new JSONValue(number); }

        internal static JSONValue FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return new JSONValue(element.GetString());
                case JsonValueKind.Number: return new JSONValue(element.GetDouble());
                case JsonValueKind.True: return new JSONValue(true);
                case JsonValueKind.False: return new JSONValue(false);
                case JsonValueKind.Object: return new JSONValue(JSONObject.FromElement(element));
                case JsonValueKind.Array: return new JSONValue(new JSONArray(element.EnumerateArray().Select(FromElement)));
                default: return new JSONValue(JSONValueType.Null);
            }
        }

        internal void Write(Utf8JsonWriter writer)
        {
            switch (Type)
            {
                case JSONValueType.String: writer.WriteStringValue(Str); break;
                case JSONValueType.Number: writer.WriteNumberValue(Number); break;
                case JSONValueType.Boolean: writer.WriteBooleanValue(Boolean); break;
                case JSONValueType.Object: Obj.Write(writer); break;
                case JSONValueType.Array:
                    writer.WriteStartArray();
                    foreach (JSONValue value in Array)
                        value.Write(writer);
                    writer.WriteEndArray();
                    break;
                default: writer.WriteNullValue(); break;
            }
        }
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> _values;

        public JSONArray(IEnumerable<JSONValue> values)
        {
            _values = values.ToList();
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly Dictionary<string, JSONValue> _values = new Dictionary<string, JSONValue>();

        public static JSONObject Parse(string jsonString)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(jsonString, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    return document.RootElement.ValueKind == JsonValueKind.Object ? FromElement(document.RootElement) : null;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        internal static JSONObject FromElement(JsonElement element)
        {
            JSONObject obj = new JSONObject();
            foreach (JsonProperty property in element.EnumerateObject())
                obj._values[property.Name] = JSONValue.FromElement(property.Value);
            return obj;
        }

        public void Add(string key, JSONValue value)
        {
            _values[key] = value;
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public JSONValue GetValue(string key)
        {
            JSONValue value;
            return _values.TryGetValue(key, out value) ? value : null;
        }

        public string GetString(string key)
        {
            JSONValue value = GetValue(key);
            return value != null ? value.Str : null;
        }

        public double GetNumber(string key)
        {
            JSONValue value = GetValue(key);
            return value != null ? value.Number : double.NaN;
        }

        public bool GetBoolean(string key)
        {
            JSONValue value = GetValue(key);
            return value != null && value.Boolean;
        }

        public JSONArray GetArray(string key)
        {
            JSONValue value = GetValue(key);
            return value != null ? value.Array : null;
        }

        public JSONObject GetObject(string key)
        {
            JSONValue value = GetValue(key);
            return value != null ? value.Obj : null;
        }

        internal void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONValue> pair in _values)
            {
                writer.WritePropertyName(pair.Key);
                pair.Value.Write(writer);
            }
            writer.WriteEndObject();
        }

        public override string ToString()
        {
            using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream))
                    Write(writer);
                return System.Text.Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
