// Stand-in for Couchbase Lite's replicator (Couchbase.Lite.Sync): same constructor and status shape;
// for now it only reports its status and moves no documents.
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
    private readonly List<EventHandler<ReplicatorStatusChangedEventArgs>> _listeners = new();

    public Replicator(ReplicatorConfiguration config) { Config = config; }

    public ReplicatorConfiguration Config { get; }

    public ReplicatorStatus Status { get; private set; } =
        new(ReplicatorActivityLevel.Stopped, new ReplicatorProgress(0, 0), null);

    public ListenerToken AddChangeListener(EventHandler<ReplicatorStatusChangedEventArgs> handler)
    {
        lock (_listeners) _listeners.Add(handler);
        return new ListenerToken(() => { lock (_listeners) _listeners.Remove(handler); });
    }

    public void Start() => Report(ReplicatorActivityLevel.Idle);

    public void Stop() => Report(ReplicatorActivityLevel.Stopped);

    public void Dispose() { lock (_listeners) _listeners.Clear(); }

    private void Report(ReplicatorActivityLevel level)
    {
        Status = new ReplicatorStatus(level, Status.Progress, null);
        EventHandler<ReplicatorStatusChangedEventArgs>[] listeners;
        lock (_listeners) listeners = _listeners.ToArray();
        foreach (var l in listeners) l(this, new ReplicatorStatusChangedEventArgs(Status));
    }
}
