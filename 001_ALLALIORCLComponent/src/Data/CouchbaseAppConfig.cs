/*
 * Holds the Couchbase endpoints, bucket name and credentials as static properties shared by the
 * whole process; each stays null until AddComponentLayer assigns it, and CouchbaseServerService
 * reads BucketName from here.
 */
using Couchbase;
using Couchbase.KeyValue;
using Couchbase.Lite.Logging;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.Extensions.Configuration;

namespace ALLALIO.RCLComponent.Data
{
    public class CouchbaseAppConfig
    {
        public static string EndpointUrl { get; set; }
        public static string CapellaUrl { get; set; }
        public static string AdminUrl { get; set; }
        public static string PublicUrl { get; set; }
        public static string ConnectionString { get; set; }
        public static string BucketName { get; set; }
        public static string Username { get; set; }
        public static string Password { get; set; }
    }
};
