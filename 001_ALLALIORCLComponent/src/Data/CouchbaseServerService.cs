/*
 * Opens one Couchbase bucket on demand through the injected cluster provider and returns
 * collections by scope and collection name. TenantCollection calls InitDB first when no bucket is
 * open, then looks up the scope and the collection inside it. The service is registered as a
 * singleton, so once Bucket is set it is shared by every caller.
 */
using Couchbase;
using Couchbase.KeyValue;
using Couchbase.Lite.Logging;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.Extensions.Configuration;
using Couchbase.Extensions.DependencyInjection;

namespace ALLALIO.RCLComponent.Data
{
    public class CouchbaseServerService :ICouchbaseServerService
    {
        private readonly IClusterProvider _clusterProvider;

        public CouchbaseServerService(IClusterProvider clusterProvider)
        {
            _clusterProvider= clusterProvider;
        }
        public ICluster Cluster { get; private set; }
        public IBucket Bucket { get; private set; }
        public ICouchbaseCollection Collection { get; private set; }

        /// <summary>
        /// Connects only while Bucket is null, so later calls reuse the open bucket. Two callers
        /// that arrive together can both connect.
        /// </summary>
        public async Task InitDB()
        {
            try
            {
                if (Bucket == null)
                {
                    Cluster = await _clusterProvider.GetClusterAsync(); 
                    Bucket = await Cluster.BucketAsync(CouchbaseAppConfig.BucketName);
                }
            }
            catch (Exception)
            {
                // A failed connect leaves Bucket null, so the next InitDB or TenantCollection call
                // tries again; the caller sees only this generic message.
                throw new Exception("Error connecting to couchbase");
            }
        }
        public async Task<ICouchbaseCollection> TenantCollection(string scope, string collection)
        {
            if (Bucket == null)
            {
                await InitDB();
            }
            var scopes = await Bucket.ScopeAsync(scope);
            return await scopes.CollectionAsync(collection);
        }
    }
};
