// Stand-in for the GameSparks SDK type GameSparks.Core.GSData (a game server's SDK that is not rebuilt): keyed data,
// nested objects as Dictionary<string, object>, lists as List<object>; it travels to and from the relay as JSON.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameSparks.Core
{
    public class GSData
    {
        readonly Dictionary<string, object> data;

        public GSData(Dictionary<string, object> data)
        {
            this.data = data ?? new Dictionary<string, object>();
        }

        public Dictionary<string, object> BaseData
        {
            get { return data; }
        }

        object Get(string key)
        {
            object value;
            data.TryGetValue(key, out value);
            return value is GSData gs ? gs.data : value;
        }

        public GSData GetGSData(string key)
        {
            var d = Get(key) as Dictionary<string, object>;
            return d == null ? null : new GSData(d);
        }

        public List<GSData> GetGSDataList(string key)
        {
            var list = Get(key) as List<object>;
            if (list == null)
                return null;
            var result = new List<GSData>();
            foreach (object o in list)
                result.Add(new GSData(o as Dictionary<string, object>));
            return result;
        }

        public List<string> GetStringList(string key)
        {
            object value = Get(key);
            if (value is List<string> strings)
                return strings;
            var list = value as List<object>;
            if (list == null)
                return null;
            var result = new List<string>();
            foreach (object o in list)
                result.Add(o as string);
            return result;
        }

        public string GetString(string key)
        {
            return Get(key) as string;
        }

        public int? GetInt(string key)
        {
            object value = Get(key);
            return value == null ? (int?)null : Convert.ToInt32(value);
        }

        public long? GetLong(string key)
        {
            object value = Get(key);
            return value == null ? (long?)null : Convert.ToInt64(value);
        }

        public bool? GetBoolean(string key)
        {
            return Get(key) as bool?;
        }

        public string JSON
        {
            get { return JsonSerializer.Serialize(data); }
        }

        public static GSData Parse(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return new GSData(FromJson(doc.RootElement) as Dictionary<string, object>);
        }

        static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var d = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject())
                        d[p.Name] = FromJson(p.Value);
                    return d;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray())
                        list.Add(FromJson(item));
                    return list;
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
