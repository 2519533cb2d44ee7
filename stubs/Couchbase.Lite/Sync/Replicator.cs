// Stand-in for Couchbase Lite's replicator (Couchbase.Lite.Sync): while started it pushes the local saves and
// deletes of its collections to the Sync Gateway stand-in (POST /{db}.{scope}.{collection}/_bulk_docs) and pulls
// their changes from it (GET .../_changes?since=N), every second and at once after a local change, reporting
// Connecting, Busy, Idle, Offline and Stopped with progress. Checkpoints are kept per database and endpoint.
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using Couchbase.Lite.StandIn;

namespace Couchbase.Lite.Sync;

public enum ReplicatorType { PushAndPull, Push, Pull }

public enum ReplicatorActivityLevel { Stopped, Offline, Connecting, Idle, Busy }

public sealed class URLEndpoint
{
    public URLEndpoint(Uri url) { Url = url; }
    public Uri Url { get; }
}

public sealed class BasicAuthenticator
{
    public BasicAuthenticator(string username, string password) { Username = username; Password = password; }
    public string Username { get; }
    public string Password { get; }
}

public sealed class CollectionConfiguration
{
    public CollectionConfiguration(Collection collection) { Collection = collection; }
    public Collection Collection { get; }
}

public sealed class ReplicatorConfiguration
{
    public ReplicatorConfiguration(IEnumerable<CollectionConfiguration> collections, URLEndpoint target)
    {
        Collections = collections.Where(c => c != null).ToList();
        Target = target;
    }
    public IReadOnlyList<CollectionConfiguration> Collections { get; }
    public URLEndpoint Target { get; }
    public bool Continuous { get; init; }
    public ReplicatorType ReplicatorType { get; init; } = ReplicatorType.PushAndPull;
    public BasicAuthenticator? Authenticator { get; init; }
}

public readonly struct ReplicatorProgress
{
    public ReplicatorProgress(ulong completed, ulong total) { Completed = completed; Total = total; }
    public ulong Completed { get; }
    public ulong Total { get; }
}

public readonly struct ReplicatorStatus
{
    public ReplicatorStatus(ReplicatorActivityLevel activity, ReplicatorProgress progress, Exception? error)
    {
        Activity = activity; Progress = progress; Error = error;
    }
    public ReplicatorActivityLevel Activity { get; }
    public ReplicatorProgress Progress { get; }
    public Exception? Error { get; }
}

public sealed class ReplicatorStatusChangedEventArgs : EventArgs
{
    public ReplicatorStatusChangedEventArgs(ReplicatorStatus status) { Status = status; }
    public ReplicatorStatus Status { get; }
}

public sealed class Replicator : IDisposable
{
    private static readonly HttpClient Http = new();

    // How far each collection has been pushed and pulled, and the server sequences of our own pushes
    // (so that pulling them back does not store them again), per local database and endpoint.
    private sealed class Checkpoint
    {
        public readonly SemaphoreSlim Gate = new(1, 1);
        public readonly Dictionary<string, long> Pushed = new(), Pulled = new();
        public readonly HashSet<long> OwnSeqs = new();
    }
    /// <summary>
    /// Checkpoints live only in this process's memory here, so every run starts from sequence 0.
    /// Couchbase Lite stores its checkpoints in the database, so they survive a restart.
    /// </summary>
    private static readonly Dictionary<string, Checkpoint> Checkpoints = new();

    private readonly List<EventHandler<ReplicatorStatusChangedEventArgs>> _listeners = new();
    private readonly object _gate = new();
    private CancellationTokenSource? _run;
    private SemaphoreSlim? _wake;
    private ListenerToken? _localChanges;

    public Replicator(ReplicatorConfiguration config) { Config = config; }

    public ReplicatorConfiguration Config { get; }

    public ReplicatorStatus Status { get; private set; } =
        new(ReplicatorActivityLevel.Stopped, new ReplicatorProgress(0, 0), null);

    public ListenerToken AddChangeListener(EventHandler<ReplicatorStatusChangedEventArgs> handler)
    {
        lock (_listeners) _listeners.Add(handler);
        return new ListenerToken(() => { lock (_listeners) _listeners.Remove(handler); });
    }

    public void Start()
    {
        lock (_gate)
        {
            if (_run != null || Config.Collections.Count == 0) return;
            _run = new CancellationTokenSource();
            var wake = _wake = new SemaphoreSlim(0);
            _localChanges = Config.Collections[0].Collection.Database.AddLocalChangeListener(_ => { if (wake.CurrentCount == 0) wake.Release(); });
            var token = _run.Token;
            Report(ReplicatorActivityLevel.Connecting, Status.Progress, null);
            _ = Task.Run(() => Loop(wake, token));
        }
    }

    public void Stop()
    {
        lock (_gate)
        {
            if (_run == null) return;
            _run.Cancel();
            _run = null;
            _localChanges?.Remove();
            _localChanges = null;
        }
        // Stopped is reported at once, on the calling thread. In Couchbase Lite, stopping is
        // asynchronous and Stopped reaches the listeners later.
        Report(ReplicatorActivityLevel.Stopped, Status.Progress, null);
    }

    public void Dispose()
    {
        Stop();
        lock (_listeners) _listeners.Clear();
    }

    private async Task Loop(SemaphoreSlim wake, CancellationToken token)
    {
        var database = Config.Collections[0].Collection.Database;
        var endpoint = new UriBuilder(Config.Target.Url);
        // Couchbase Lite keeps the ws or wss scheme and replicates over a WebSocket; this stub
        // turns the URL into http or https and makes plain REST calls instead.
        endpoint.Scheme = endpoint.Scheme switch { "wss" => "https", "ws" => "http", _ => endpoint.Scheme };
        Checkpoint checkpoint;
        lock (Checkpoints)
        {
            var key = database.Path + "|" + endpoint.Uri;
            if (!Checkpoints.TryGetValue(key, out checkpoint!)) Checkpoints[key] = checkpoint = new Checkpoint();
        }
        while (!token.IsCancellationRequested)
        {
            try
            {
                await checkpoint.Gate.WaitAsync(token);
                try { await Cycle(database, endpoint, checkpoint, token); }
                finally { checkpoint.Gate.Release(); }
                if (!Config.Continuous) { Stop(); return; }
            }
            catch (OperationCanceledException) { return; }
            catch (HttpRequestException e) when (e.StatusCode is System.Net.HttpStatusCode.Unauthorized or System.Net.HttpStatusCode.Forbidden)
            {
                // Wrong credentials: the replicator stops with the error.
                lock (_gate) { _run = null; _localChanges?.Remove(); _localChanges = null; }
                Report(ReplicatorActivityLevel.Stopped, Status.Progress, e);
                return;
            }
            catch (HttpRequestException e)
            {
                Report(ReplicatorActivityLevel.Offline, Status.Progress, e);
            }
            catch (InvalidOperationException e) when (!token.IsCancellationRequested)
            {
                // The database was closed under a running replicator.
                lock (_gate) { _run = null; _localChanges?.Remove(); _localChanges = null; }
                Report(ReplicatorActivityLevel.Stopped, Status.Progress, e);
                return;
            }
            try { await wake.WaitAsync(TimeSpan.FromSeconds(1), token); }
            catch (OperationCanceledException) { return; }
        }
    }

    private async Task Cycle(Database database, UriBuilder endpoint, Checkpoint checkpoint, CancellationToken token)
    {
        var names = Config.Collections.Select(c => (c.Collection.Scope, c.Collection.Name)).Distinct().ToList();
        var push = Config.ReplicatorType != ReplicatorType.Pull;
        var pull = Config.ReplicatorType != ReplicatorType.Push;

        // Local changes of our collections not pushed yet.
        var toPush = new List<StandInChange>();
        if (push)
        {
            var since = names.Min(n => checkpoint.Pushed.GetValueOrDefault(n.Name));
            toPush = database.ChangesSince(since)
                .Where(c => names.Any(n => n.Name == c.Collection) && c.Seq > checkpoint.Pushed.GetValueOrDefault(c.Collection)).ToList();
        }
        // Remote changes of our collections.
        var pulled = new List<(string Collection, long Seq, string Id, JsonObject? Body)>();
        if (pull)
        {
            foreach (var (scope, name) in names)
            {
                var feed = await Send(HttpMethod.Get, Url(endpoint, scope, name, "_changes", $"since={checkpoint.Pulled.GetValueOrDefault(name)}"), null, token);
                foreach (var change in feed!["results"]!.AsArray())
                {
                    var seq = change!["seq"]!.GetValue<long>();
                    if (checkpoint.OwnSeqs.Remove(seq)) { checkpoint.Pulled[name] = seq; continue; }
                    pulled.Add((name, seq, (string)change["id"]!, change["deleted"]?.GetValue<bool>() == true ? null : change["doc"]?.AsObject()));
                }
            }
        }

        ulong total = (ulong)(toPush.Count + pulled.Count), done = 0;
        if (total > 0) Report(ReplicatorActivityLevel.Busy, new ReplicatorProgress(0, total), null);
        foreach (var group in toPush.GroupBy(c => c.Collection))
        {
            var scope = names.First(n => n.Name == group.Key).Scope;
            var docs = new JsonArray();
            foreach (var change in group)
            {
                var doc = (JsonObject?)change.Body?.DeepClone() ?? new JsonObject { ["_deleted"] = true };
                doc["_id"] = change.Id;
                docs.Add(doc);
            }
            var answer = await Send(HttpMethod.Post, Url(endpoint, scope, group.Key, "_bulk_docs"), new JsonObject { ["docs"] = docs }, token);
            foreach (var saved in answer!.AsArray()) checkpoint.OwnSeqs.Add(saved!["seq"]!.GetValue<long>());
            checkpoint.Pushed[group.Key] = group.Max(c => c.Seq);
            done += (ulong)group.Count();
            Report(ReplicatorActivityLevel.Busy, new ReplicatorProgress(done, total), null);
        }
        foreach (var change in pulled)
        {
            database.ApplyRemote(change.Collection, change.Id, change.Body);
            checkpoint.Pulled[change.Collection] = change.Seq;
            done++;
        }
        if (total > 0 || Status.Activity != ReplicatorActivityLevel.Idle)
            Report(ReplicatorActivityLevel.Idle, new ReplicatorProgress(done, total), null);
    }

    // ws://host:port/db → http://host:port/db.scope.collection/action
    private static Uri Url(UriBuilder endpoint, string scope, string collection, string action, string query = "") =>
        new UriBuilder(endpoint.Uri) { Path = $"{endpoint.Path.TrimEnd('/')}.{scope}.{collection}/{action}", Query = query }.Uri;

    private async Task<JsonNode?> Send(HttpMethod method, Uri url, JsonNode? body, CancellationToken token)
    {
        using var request = new HttpRequestMessage(method, url);
        if (Config.Authenticator is { } auth)
            request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                Convert.ToBase64String(Encoding.UTF8.GetBytes($"{auth.Username}:{auth.Password}")));
        if (body != null) request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = await Http.SendAsync(request, token);
        response.EnsureSuccessStatusCode();
        return JsonNode.Parse(await response.Content.ReadAsStringAsync(token));
    }

    private void Report(ReplicatorActivityLevel level, ReplicatorProgress progress, Exception? error)
    {
        Status = new ReplicatorStatus(level, progress, error);
        EventHandler<ReplicatorStatusChangedEventArgs>[] listeners;
        lock (_listeners) listeners = _listeners.ToArray();
        foreach (var l in listeners) l(this, new ReplicatorStatusChangedEventArgs(Status));
    }
}
