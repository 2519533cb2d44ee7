// Stand-in internals for Couchbase Lite: the SQLite document store behind Database, its change
// feed and the live queries it notifies.
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;

namespace Couchbase.Lite.StandIn;

/// <summary>One stored change: Body is null when the document was deleted.</summary>
public sealed record StandInChange(string Collection, string Id, JsonObject? Body, bool Deleted, long Seq);

/// <summary>What the replicator needs from a database.</summary>
public static class DatabaseStandInExtensions
{
    /// <summary>Local saves and deletes after <paramref name="seq"/>, oldest first (changes applied with ApplyRemote are not listed).</summary>
    public static IEnumerable<StandInChange> ChangesSince(this Database db, long seq) => db.Open.ChangesSince(seq);

    /// <summary>Stores a change that came from the server (null body = deleted): live queries fire, the change feed does not list it.</summary>
    public static void ApplyRemote(this Database db, string collection, string id, JsonObject? body) =>
        db.Open.Put("_default", collection, id, body, remote: true);

    /// <summary>Called after every local save or delete, with the change.</summary>
    public static ListenerToken AddLocalChangeListener(this Database db, Action<StandInChange> listener) =>
        db.Open.AddLocalListener(listener);
}

internal sealed class DocumentStore : IDocumentSource
{
    private static readonly Dictionary<string, DocumentStore> Open_ = new();
    private readonly string _path;
    private readonly SqliteConnection _conn;
    private int _refs;
    private long _seq;
    private readonly List<LiveQuery> _live = new();
    private readonly List<Action<StandInChange>> _local = new();

    private DocumentStore(string path)
    {
        _path = path;
        _conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString());
        _conn.Open();
        Exec("create table if not exists docs(scope text not null, coll text not null, id text not null, body text," +
             " seq integer not null, remote integer not null, primary key(scope, coll, id));");
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = "select coalesce(max(seq), 0) from docs";
        _seq = Convert.ToInt64(cmd.ExecuteScalar());
    }

    public static DocumentStore Open(string path)
    {
        path = System.IO.Path.GetFullPath(path);
        lock (Open_)
        {
            if (!Open_.TryGetValue(path, out var s)) Open_[path] = s = new DocumentStore(path);
            s._refs++;
            return s;
        }
    }

    public void Release()
    {
        lock (Open_)
        {
            if (--_refs > 0) return;
            Open_.Remove(_path);
            lock (this) _conn.Dispose();
        }
    }

    private void Exec(string sql, params (string, object?)[] ps)
    {
        using var cmd = _conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (n, v) in ps) cmd.Parameters.AddWithValue(n, v ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    public JsonObject? Get(string scope, string coll, string id)
    {
        lock (this)
        {
            using var cmd = _conn.CreateCommand();
            cmd.CommandText = "select body from docs where scope = $s and coll = $c and id = $i and body is not null";
            cmd.Parameters.AddWithValue("$s", scope);
            cmd.Parameters.AddWithValue("$c", coll);
            cmd.Parameters.AddWithValue("$i", id);
            return cmd.ExecuteScalar() is string body ? JsonNode.Parse(body) as JsonObject : null;
        }
    }

    public IEnumerable<KeyValuePair<string, JsonObject>> Scan(string scope, string collection)
    {
        var rows = new List<KeyValuePair<string, JsonObject>>();
        lock (this)
        {
            using var cmd = _conn.CreateCommand();
            cmd.CommandText = "select id, body from docs where scope = $s and coll = $c and body is not null order by rowid";
            cmd.Parameters.AddWithValue("$s", scope);
            cmd.Parameters.AddWithValue("$c", collection);
            using var r = cmd.ExecuteReader();
            while (r.Read())
                if (JsonNode.Parse(r.GetString(1)) is JsonObject o) rows.Add(new(r.GetString(0), o));
        }
        return rows;
    }

    void IDocumentSource.Put(string scope, string collection, string id, JsonObject body) =>
        Put(scope, collection, id, body, remote: false);

    /// <summary>Saves (body) or deletes (null) a document, then notifies the live queries reading its collection.</summary>
    public void Put(string scope, string coll, string id, JsonObject? body, bool remote)
    {
        StandInChange change;
        Action<StandInChange>[] local;
        lock (this)
        {
            var seq = ++_seq;
            Exec("insert into docs(scope, coll, id, body, seq, remote) values($s, $c, $i, $b, $q, $r) " +
                 "on conflict(scope, coll, id) do update set body = excluded.body, seq = excluded.seq, remote = excluded.remote",
                 ("$s", scope), ("$c", coll), ("$i", id), ("$b", body?.ToJsonString()), ("$q", seq), ("$r", remote ? 1 : 0));
            change = new StandInChange(coll, id, (JsonObject?)body?.DeepClone(), body == null, seq);
            local = remote ? Array.Empty<Action<StandInChange>>() : _local.ToArray();
        }
        LiveQuery[] live;
        lock (_live) live = _live.Where(l => l.Reads(coll)).ToArray();
        foreach (var l in live) l.Fire();
        foreach (var l in local) l(change);
    }

    public IEnumerable<StandInChange> ChangesSince(long since)
    {
        var changes = new List<StandInChange>();
        lock (this)
        {
            using var cmd = _conn.CreateCommand();
            cmd.CommandText = "select coll, id, body, seq from docs where seq > $q and remote = 0 order by seq";
            cmd.Parameters.AddWithValue("$q", since);
            using var r = cmd.ExecuteReader();
            while (r.Read())
            {
                var body = r.IsDBNull(2) ? null : JsonNode.Parse(r.GetString(2)) as JsonObject;
                changes.Add(new StandInChange(r.GetString(0), r.GetString(1), body, body == null, r.GetInt64(3)));
            }
        }
        return changes;
    }

    public ListenerToken AddLocalListener(Action<StandInChange> listener)
    {
        lock (this) _local.Add(listener);
        return new ListenerToken(() => { lock (this) _local.Remove(listener); });
    }

    public ListenerToken AddLive(LiveQuery q)
    {
        lock (_live) _live.Add(q);
        q.Fire();
        return new ListenerToken(() => { lock (_live) _live.Remove(q); q.Stop(); });
    }
}

/// <summary>A query listener: runs the query again and calls back, off the caller's thread.</summary>
internal sealed class LiveQuery
{
    private readonly HashSet<string> _collections;
    private readonly Func<Query.IResultSet> _run;
    private readonly EventHandler<Query.QueryChangedEventArgs> _handler;
    private readonly object _sender;
    private readonly object _gate = new();
    private bool _stopped;

    public LiveQuery(object sender, IEnumerable<string> collections, Func<Query.IResultSet> run, EventHandler<Query.QueryChangedEventArgs> handler)
    {
        _sender = sender; _collections = new HashSet<string>(collections); _run = run; _handler = handler;
    }

    public bool Reads(string collection) => _collections.Contains(collection);

    public void Stop() { lock (_gate) _stopped = true; }

    /// <summary>
    /// Reruns and calls back on every write to a collection the query reads, even when the rows are
    /// unchanged; Couchbase Lite notifies only when the results change.
    /// </summary>
    public void Fire() => Task.Run(() =>
    {
        lock (_gate)
        {
            if (_stopped) return;
            Query.QueryChangedEventArgs args;
            try { args = new Query.QueryChangedEventArgs(_run(), null); }
            catch (Exception e) { args = new Query.QueryChangedEventArgs(null, e); }
            try { _handler(_sender, args); }
            catch (Exception e) { Console.Error.WriteLine("Live query listener failed: " + e); }
        }
    });
}
