// Stand-in for the MiniJSON, TPMiniJSON and SimpleJSON scripts: JSON to and from
// Dictionary<string, object>, List<object>, string, long, double and bool, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) return From(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object From(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => From(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(From).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>
        /// System.Text.Json writes other objects by their public properties, whereas MiniJSON
        /// writes a type it doesn't know as the string from its ToString.
        /// </summary>
        public static string Serialize(object obj) => JsonSerializer.Serialize(obj);
    }
}

namespace TPMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json) => MiniJSON.Json.Deserialize(json);
    }
}

