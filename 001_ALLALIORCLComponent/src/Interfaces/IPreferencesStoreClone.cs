/*
 * Preferences store that sets and deletes values synchronously but reads typed values
 * asynchronously.
 */
namespace ALLALIO.RCLComponent.Interfaces;

public interface IPreferencesStoreClone
{
    void Set(string key, object value);
    
    Task<T> Get<T>(string key);

    void Delete(string key);
    
    bool Exists(string key);

    void ClearAll();
}
