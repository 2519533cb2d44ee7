// Stand-in for Couchbase Lite namespaces that the program only imports (no member is used).
namespace Couchbase.Lite.Logging { public static class CblLoggingStandIn { } }
namespace Couchbase.Lite.Info { public static class CblInfoStandIn { } }
