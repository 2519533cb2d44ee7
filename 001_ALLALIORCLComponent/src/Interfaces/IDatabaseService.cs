/*
 * Contract for the local Couchbase Lite database: setup, collection access, replication with pause
 * and resume, live queries, typed document save, delete and lookup by id, and app user login and
 * update.
 */
using ALLALIO.RCLComponent.Data;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Interfaces;

public interface IDatabaseService
{
    AppUser CurrentUser { get; }
    CouchbaseAppConfig AppConfig { get; }

    Task Init();
    void InitDatabase();
    Database GetDatabase();
    Task<Collection> GetCollection(string collectionName);
    Task StartReplication(List<Collection> collections);
    /// <summary>
    /// Returns a result list and also takes a callback that receives lists of the same element
    /// type.
    /// </summary>
    Task<IList<T>> GetLiveQueryAsync<T>(IQuery query, Action<IList<T>> callback);
    void SaveDocument<T>(Collection collection, T obj);
    void DeleteDocument<T>(Collection collection, string id);
    T GetDocumentById<T>(Collection collection, string id);
    Task<bool> UpdateAppUser(string username, string password, CustomUserData data);
    Task<AppUser> LoginAsync(CBUser user);
    void Logout();
    void PauseSync();
    void ResumeSync();
   
}
