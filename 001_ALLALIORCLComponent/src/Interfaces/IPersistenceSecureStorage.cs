/*
 * Asynchronous string key-value storage. The authentication state provider reaches it through
 * TokenStorage.
 */
namespace ALLALIO.RCLComponent.Interfaces;

public interface IPersistenceSecureStorage
{
    Task<string> GetAsync(string key);
    Task SetAsync(string key, string value);
    Task RemoveAsync(string key);
    Task<bool> ContainsKeyAsync(string key);
    Task ClearAsync();
}
