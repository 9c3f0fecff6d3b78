// Stand-in for LitJson's JsonData tree (outside library, stubs/LitJson).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public class JsonData
    {
        private object _value;
        private List<JsonData> _array;
        private Dictionary<string, JsonData> _object;

        public JsonData()
        {
        }

        /// <summary>
        /// Any value is stored as given, null included, whereas LitJson's object constructor throws
        /// an ArgumentException for a type it cannot wrap.
        /// </summary>
        public JsonData(object value)
        {
            _value = value is float f ? (double)f : value;
        }

        public bool IsObject => _object != null;

        public bool ContainsKey(string key) => _object != null && _object.ContainsKey(key);

        public JsonData this[string key]
        {
            get => AsObject()[key];
            set => AsObject()[key] = value;
        }

        private Dictionary<string, JsonData> AsObject()
        {
            if (_object == null)
            {
                if (_array != null || _value != null) throw new InvalidOperationException("Instance of JsonData is not a dictionary");
                _object = new Dictionary<string, JsonData>();
            }
            return _object;
        }

        public static implicit operator JsonData(bool v) => new JsonData(v);
        public static implicit operator JsonData(int v) => new JsonData(v);
        public static implicit operator JsonData(double v) => new JsonData(v);
        public static implicit operator JsonData(string v) => new JsonData(v);

        public string ToJson()
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            using (var w = new JsonTextWriter(sw)) Write(w);
            return sw.ToString();
        }

        private void Write(JsonWriter w)
        {
            if (_object != null)
            {
                w.WriteStartObject();
                foreach (var kv in _object)
                {
                    w.WritePropertyName(kv.Key);
                    if (kv.Value == null) w.WriteNull(); else kv.Value.Write(w);
                }
                w.WriteEndObject();
            }
            else if (_array != null)
            {
                w.WriteStartArray();
                foreach (var v in _array)
                    if (v == null) w.WriteNull(); else v.Write(w);
                w.WriteEndArray();
            }
            else w.WriteValue(_value);
        }

        /// <summary>
        /// For an object or array this gives the serialized JSON, and for an empty instance an
        /// empty string, where LitJson returns "JsonData object", "JsonData array" or
        /// "Uninitialized JsonData".
        /// </summary>
        public override string ToString()
        {
            if (_object != null || _array != null) return ToJson();
            return Convert.ToString(_value, CultureInfo.InvariantCulture) ?? string.Empty;
        }

        internal static JsonData Parse(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new JsonData();
            using (var r = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
                return From(JToken.ReadFrom(r));
        }

        private static JsonData From(JToken t)
        {
            var d = new JsonData();
            switch (t)
            {
                case JObject o:
                    d._object = new Dictionary<string, JsonData>();
                    foreach (var p in o.Properties()) d._object[p.Name] = From(p.Value);
                    break;
                case JArray a:
                    d._array = new List<JsonData>();
                    foreach (var e in a) d._array.Add(From(e));
                    break;
                case JValue v:
                    d._value = v.Value is long l && l >= int.MinValue && l <= int.MaxValue ? (int)l : v.Value;
                    break;
            }
            return d;
        }
    }
}
