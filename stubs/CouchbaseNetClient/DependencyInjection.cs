// Stands in for the Couchbase server SDK's dependency-injection extension (Couchbase.Extensions.DependencyInjection).
using Microsoft.Extensions.DependencyInjection;

namespace Couchbase.Extensions.DependencyInjection;

public interface IClusterProvider
{
    ValueTask<ICluster> GetClusterAsync();
}

internal sealed class ClusterProvider : IClusterProvider
{
    private readonly Lazy<ICluster> _cluster;
    public ClusterProvider(ClusterOptions options) => _cluster = new Lazy<ICluster>(() => new Cluster(options));
    public ValueTask<ICluster> GetClusterAsync() => ValueTask.FromResult(_cluster.Value);
}

public static class CouchbaseServiceCollectionExtensions
{
    public static IServiceCollection AddCouchbase(this IServiceCollection services, Action<ClusterOptions> configure)
    {
        // The options are read when the cluster is first asked for, as with the SDK's options pattern.
        services.AddSingleton<IClusterProvider>(_ =>
        {
            var options = new ClusterOptions();
            configure(options);
            return new ClusterProvider(options);
        });
        return services;
    }
}
