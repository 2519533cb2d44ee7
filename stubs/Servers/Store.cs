// Stands in for the storage of the outside servers: one document store (bucket salesdb, its scopes and
// collections) shared by the Sync Gateway and Couchbase Server stand-ins, plus the gateway's users, kept in
// one JSON file in the data folder. Every save and delete takes the next sequence number (the change feed).
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers;

public sealed class DocumentStore
{
    private sealed class Entry
    {
        public long Seq { get; set; }
        public JsonObject? Body { get; set; } // null: deleted
    }

    private sealed class State
    {
        public long Seq { get; set; }
        public Dictionary<string, Dictionary<string, Entry>> Collections { get; set; } = new();
        public Dictionary<string, JsonObject> Users { get; set; } = new();
    }

    private readonly object _lock = new();
    private readonly string _file;
    private readonly State _state;

    public DocumentStore(string file)
    {
        _file = file;
        _state = File.Exists(file) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file))! : new State();
    }

    public bool IsEmpty { get { lock (_lock) return _state.Seq == 0 && _state.Users.Count == 0; } }

    private static string Key(string scope, string collection) => scope + "." + collection;

    private Dictionary<string, Entry> Coll(string scope, string collection)
    {
        if (!_state.Collections.TryGetValue(Key(scope, collection), out var c))
            _state.Collections[Key(scope, collection)] = c = new Dictionary<string, Entry>();
        return c;
    }

    public JsonObject? Get(string scope, string collection, string id)
    {
        lock (_lock)
            return Coll(scope, collection).TryGetValue(id, out var e) ? (JsonObject?)e.Body?.DeepClone() : null;
    }

    public IEnumerable<KeyValuePair<string, JsonObject>> Scan(string scope, string collection)
    {
        lock (_lock)
            return Coll(scope, collection).Where(e => e.Value.Body != null)
                .Select(e => KeyValuePair.Create(e.Key, (JsonObject)e.Value.Body!.DeepClone())).ToList();
    }

    /// <summary>Saves (or, with a null body, deletes) a document; returns its sequence number.</summary>
    public long Put(string scope, string collection, string id, JsonObject? body)
    {
        lock (_lock)
        {
            var seq = ++_state.Seq;
            Coll(scope, collection)[id] = new Entry { Seq = seq, Body = (JsonObject?)body?.DeepClone() };
            Save();
            return seq;
        }
    }

    /// <summary>Saves only when no live document has that id.</summary>
    public bool Insert(string scope, string collection, string id, JsonObject body)
    {
        lock (_lock)
        {
            if (Coll(scope, collection).TryGetValue(id, out var e) && e.Body != null) return false;
            Put(scope, collection, id, body);
            return true;
        }
    }

    public bool Delete(string scope, string collection, string id)
    {
        lock (_lock)
        {
            if (!Coll(scope, collection).TryGetValue(id, out var e) || e.Body == null) return false;
            Put(scope, collection, id, null);
            return true;
        }
    }

    /// <summary>The latest state of each document changed after <paramref name="since"/>, in sequence order.</summary>
    public List<(long Seq, string Id, JsonObject? Body)> ChangesSince(string scope, string collection, long since)
    {
        lock (_lock)
            return Coll(scope, collection).Where(e => e.Value.Seq > since).OrderBy(e => e.Value.Seq)
                .Select(e => (e.Value.Seq, e.Key, (JsonObject?)e.Value.Body?.DeepClone())).ToList();
    }

    public JsonObject? GetUser(string name)
    {
        lock (_lock) return _state.Users.TryGetValue(name, out var u) ? (JsonObject)u.DeepClone() : null;
    }

    public void PutUser(string name, JsonObject user)
    {
        lock (_lock)
        {
            _state.Users[name] = (JsonObject)user.DeepClone();
            Save();
        }
    }

    private void Save()
    {
        var temp = _file + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(_state));
        File.Move(temp, _file, true);
    }
}
