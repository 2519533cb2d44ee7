/*
 * Declares an Auditable class that has no members of its own.
 */
using System.Text.Json.Serialization;
using static Couchbase.Query.QueryOptions;

namespace ALLALIO.RCLComponent.Data.Models
{
    public class Auditable
    {
        #region - Auditable -------------------------------------
        #endregion
    }
}
