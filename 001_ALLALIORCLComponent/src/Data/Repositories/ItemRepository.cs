/*
 * Declares a repository for Item records with async methods that return all items as a queryable
 * and add or edit a single entry.
 */
using ALLALIO.RCLComponent.Data.Models;
using Couchbase;
using Couchbase.Core.Exceptions.KeyValue;
using Couchbase.KeyValue;
using Couchbase.Lite;
using Couchbase.Lite.Logging;
using Couchbase.Lite.Query;
using Microsoft.AspNetCore.Components.Forms;
using System.Threading.Tasks;
namespace ALLALIO.RCLComponent.Data.Repositories
{
    public class ItemRepository
    {
        public async Task<IQueryable<Item>> GetAll()
        {
            return null;
        }

        public async Task AddOrEditEntry(Item record)
        {
        }
    }
}
