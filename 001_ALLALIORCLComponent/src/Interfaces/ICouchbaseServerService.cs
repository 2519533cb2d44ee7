/*
 * Contract over the Couchbase server SDK that exposes the cluster, bucket and default collection,
 * with InitDB setup and a collection lookup by tenant and name.
 */
using Couchbase;
using Couchbase.KeyValue;

namespace ALLALIO.RCLComponent.Interfaces;

public interface ICouchbaseServerService
{
    public ICluster Cluster { get; }
    public IBucket Bucket{ get; }
    public ICouchbaseCollection Collection { get; }
    public Task InitDB();
    public Task<ICouchbaseCollection> TenantCollection(string tenant, string collection);


}
