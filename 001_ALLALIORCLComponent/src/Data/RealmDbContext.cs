/*
 * Static class holding only a private initialisation flag.
 */
using ALLALIO.RCLComponent.Data.Models;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using static Couchbase.Lite.Query.QueryBuilder;

namespace ALLALIO.RCLComponent.Data;



public static class RealmDbContext
{
        
    private static bool serviceInitialised; 
}
