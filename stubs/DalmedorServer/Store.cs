// DalmedorServer's state: the JSON data file, loaded at start and kept in memory (nothing is
// written back). Each top-level list holds objects shaped like the app's models (PascalCase
// names), plus the server's own lists: follows, likes, comments, flags, subscriptions, threadReads.
// Also the login codes sent, the tokens given out and the uploaded images' bytes. Callers lock the
// store while they use it.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace DalmedorServer;

public sealed class Store
{
    public JsonObject Data { get; }

    /// <summary>The login code last mailed to each address (case-insensitive).</summary>
    public Dictionary<string, int> Codes { get; } = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>Token handed out at login -> person id.</summary>
    public Dictionary<string, int> Tokens { get; } = new();

    /// <summary>Uploaded images by file name ("1000001.jpg"): their bytes and content type.</summary>
    public Dictionary<string, (byte[] Data, string Type)> Files { get; } = new();

    /// <summary>The current request's own host ("http://127.0.0.1:5080"): image addresses are built on it.</summary>
    public static readonly AsyncLocal<string> Host = new();

    // Ids for nested entities (personal plan days and their parts, images), apart from the data's.
    int seq = 1_000_000;

    public Store(string dataPath)
    {
        Data = JsonNode.Parse(File.ReadAllText(dataPath))!.AsObject();
        foreach (var day in All("trainingPlanDays"))
            Normalize(day);
    }

    public int NewId() => ++seq;

    public JsonArray List(string name)
    {
        if (Data[name] is JsonArray a)
            return a;
        var list = new JsonArray();
        Data[name] = list;
        return list;
    }

    public IEnumerable<JsonObject> All(string name) => List(name).OfType<JsonObject>().ToList();

    public JsonObject? Find(string name, int id, string key = "Id") => All(name).FirstOrDefault(o => Int(o, key) == id);

    /// <summary>Appends the object with the next free id of its list.</summary>
    public JsonObject Add(string name, JsonObject o, string key = "Id")
    {
        o[key] = All(name).Select(x => Int(x, key)).DefaultIfEmpty(0).Max() + 1;
        List(name).Add(o);
        return o;
    }

    public void Remove(string name, Func<JsonObject, bool> match)
    {
        var list = List(name);
        foreach (var o in list.OfType<JsonObject>().Where(match).ToList())
            list.Remove(o);
    }

    public JsonObject? Person(int id) => Find("persons", id);

    /// <summary>A Dalmedor user, always with an Avatar whose Url loads (the blank picture when the member has none).</summary>
    public JsonObject? User(int id)
    {
        var u = Copy(Find("users", id));
        if (u != null && string.IsNullOrEmpty(Str(u["Avatar"], "Url")))
            u["Avatar"] = new JsonObject { ["Url"] = $"{Host.Value}/Files/avatar_100/avatar_{id}.jpg" };
        return u;
    }

    /// <summary>Entity trees (days, sessions, parts) get the lists the app iterates.</summary>
    static void Normalize(JsonObject e)
    {
        foreach (var key in new[] { "SubEntities", "Images", "Videos", "Links" })
            e[key] ??= new JsonArray();
        foreach (var sub in e["SubEntities"]!.AsArray().OfType<JsonObject>())
            Normalize(sub);
    }

    /// <summary>Finds an entity by id in trees of days (recursively).</summary>
    public static JsonObject? FindEntity(IEnumerable<JsonObject> roots, int id)
    {
        foreach (var e in roots)
        {
            if (Int(e, "Id") == id)
                return e;
            var found = FindEntity(e["SubEntities"]?.AsArray().OfType<JsonObject>() ?? [], id);
            if (found != null)
                return found;
        }
        return null;
    }

    public static JsonObject? Copy(JsonObject? o) => (JsonObject?)o?.DeepClone();

    public static double Num(JsonNode? n) =>
        n is JsonValue v && v.GetValueKind() == JsonValueKind.Number ? double.Parse(v.ToJsonString(), CultureInfo.InvariantCulture) : 0;

    public static int Int(JsonNode? o, string key) => (int)Num(o?[key]);

    public static double Dbl(JsonNode? o, string key) => Num(o?[key]);

    public static bool Bool(JsonNode? o, string key) => o?[key] is JsonValue v && v.GetValueKind() == JsonValueKind.True;

    public static string? Str(JsonNode? o, string key) =>
        o?[key] is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : null;

    public static DateTime? Date(JsonNode? o, string key) =>
        Str(o, key) is string s && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d)
            ? (d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : d)
            : null;

    public static string Iso(DateTime d) => d.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
}
