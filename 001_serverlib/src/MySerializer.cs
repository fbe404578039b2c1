using Newtonsoft.Json;

/// <summary>
/// JSON for saved games and turn data; abstract members (effects, network messages) keep their
/// type names so they come back as what they were.
/// </summary>
public static class MySerializer {
    static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
        TypeNameHandling = TypeNameHandling.Auto,
    };

    public static string SerializeObject(object o) {
        return JsonConvert.SerializeObject(o, Settings);
    }

    public static T DeserializeObject<T>(string text) {
        return JsonConvert.DeserializeObject<T>(text, Settings);
    }
}
