// Stand-in for Couchbase Lite's Database, Collection and documents (namespace Couchbase.Lite):
// documents are kept as JSON in a SQLite file under DatabaseConfiguration.Directory, one file per
// database name, and reopened on the next start.
using System.Text.Json.Nodes;
using Couchbase.Lite.StandIn;

namespace Couchbase.Lite;

public sealed class DatabaseConfiguration
{
    public string Directory { get; set; } = Environment.CurrentDirectory;
}

public sealed class ListenerToken
{
    private Action? _remove;
    public ListenerToken(Action remove) { _remove = remove; }
    public void Remove() { Interlocked.Exchange(ref _remove, null)?.Invoke(); }
}

/// <summary>Argument type of a collection change handler (Pages/Index names it; no member is read).</summary>
public sealed class CollectionChangedEventArgs : EventArgs
{
}

public sealed class Database : IDisposable
{
    internal DocumentStore? Store;

    public Database(string name, DatabaseConfiguration? config = null)
    {
        Name = name;
        var dir = (config ?? new DatabaseConfiguration()).Directory;
        System.IO.Directory.CreateDirectory(dir);
        // Each database is a single name.sqlite file in this stub, whereas Couchbase Lite keeps a
        // database as a name.cblite2 folder inside the directory.
        Path = System.IO.Path.Combine(dir, name + ".sqlite");
        Store = DocumentStore.Open(Path);
    }

    public string Name { get; }
    public string Path { get; }

    internal DocumentStore Open => Store ?? throw new InvalidOperationException("The database is closed.");

    public Collection CreateCollection(string name, string scope = "_default") => new(this, name, scope);

    public void Close()
    {
        var s = Interlocked.Exchange(ref Store, null);
        s?.Release();
    }

    public void Dispose() => Close();
}

public sealed class Collection
{
    internal Collection(Database database, string name, string scope)
    {
        Database = database; Name = name; Scope = scope;
    }

    public Database Database { get; }
    public string Name { get; }
    public string Scope { get; }

    public Query.IQuery CreateQuery(string sqlpp) => new Query.SqlQuery(Database, sqlpp);

    public void Save(MutableDocument doc) => Database.Open.Put(Scope, Name, doc.Id, doc.Body, remote: false);

    public Document? GetDocument(string id)
    {
        var body = Database.Open.Get(Scope, Name, id);
        return body == null ? null : new Document(id, body);
    }

    public void Delete(Document doc) => Database.Open.Put(Scope, Name, doc.Id, null, remote: false);
}

public class Document
{
    internal Document(string id, JsonObject body) { Id = id; Body = body; }

    public string Id { get; }
    internal JsonObject Body { get; }

    public MutableDocument ToMutable() => new(Id, (JsonObject)Body.DeepClone());

    public bool Contains(string key) => Body.ContainsKey(key);
    /// <summary>
    /// Gives a clone of the stored JSON node in this stub, unlike Couchbase Lite, which gives plain
    /// values such as strings and numbers, or its own array and dictionary objects.
    /// </summary>
    public object? GetValue(string key) => Body[key]?.DeepClone();
}

public sealed class MutableDocument : Document
{
    public MutableDocument(string id, string json) : this(id, JsonNode.Parse(json) as JsonObject ?? new JsonObject()) { }

    internal MutableDocument(string id, JsonObject body) : base(id, body) { }

    public MutableDocument SetString(string key, string? value) { Body[key] = value; return this; }
    public MutableDocument SetInt(string key, int value) { Body[key] = value; return this; }
    public MutableDocument SetDouble(string key, double value) { Body[key] = value; return this; }
    public MutableDocument SetDate(string key, DateTimeOffset value) { Body[key] = value.ToString("o"); return this; }
    public MutableDocument SetValue(string key, object? value) { Body[key] = System.Text.Json.JsonSerializer.SerializeToNode(value); return this; }

    /// <summary>0 when the key is missing or does not hold a number.</summary>
    public int GetInt(string key) =>
        Body[key] is JsonValue v && v.GetValueKind() == System.Text.Json.JsonValueKind.Number
            ? (int)Sqlpp.Number(v) : 0;
}
