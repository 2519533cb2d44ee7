// Stands in for the Couchbase server SDK's cluster and bucket (namespace Couchbase): it talks HTTP to the
// server stand-in (stubs/Servers) named by ClusterOptions.ConnectionString.
using System.Net.Http.Headers;
using Couchbase.Core.Exceptions;
using Couchbase.KeyValue;

namespace Couchbase;

public class ClusterOptions
{
    public string ConnectionString { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }

    /// <summary>Profiles only tune timeouts; the stand-in has none to tune.</summary>
    public ClusterOptions ApplyProfile(string profileName) => this;
}

public interface ICluster
{
    ValueTask<IBucket> BucketAsync(string name);
}

public interface IBucket
{
    string Name { get; }
    IScope Scope(string scopeName);
    ValueTask<IScope> ScopeAsync(string scopeName);
}

internal sealed class Cluster : ICluster
{
    internal readonly HttpClient Http;

    public Cluster(ClusterOptions options)
    {
        // couchbase://host:port and couchbases://host:port name the server stand-in's HTTP(S) address.
        var uri = new UriBuilder(options.ConnectionString);
        uri.Scheme = uri.Scheme switch { "couchbases" => "https", "couchbase" => "http", _ => uri.Scheme };
        Http = new HttpClient { BaseAddress = uri.Uri };
        Http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes($"{options.UserName}:{options.Password}")));
    }

    public async ValueTask<IBucket> BucketAsync(string name)
    {
        // Opening a bucket checks that the server knows it, as the SDK does on connect.
        using var response = await Http.GetAsync($"pools/default/buckets/{Uri.EscapeDataString(name)}");
        await Errors.ThrowIfFailed(response);
        return new Bucket(this, name);
    }
}

internal sealed class Bucket : IBucket
{
    private readonly Cluster _cluster;
    public Bucket(Cluster cluster, string name) { _cluster = cluster; Name = name; }
    public string Name { get; }
    public IScope Scope(string scopeName) => new Scope(_cluster.Http, Name, scopeName);
    public ValueTask<IScope> ScopeAsync(string scopeName) => ValueTask.FromResult(Scope(scopeName));
}
