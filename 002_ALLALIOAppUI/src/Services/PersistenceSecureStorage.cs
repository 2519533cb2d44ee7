/*
 * Thin async adapter over MAUI SecureStorage that turns missing or empty values into string.Empty.
 */
namespace ALLALIO.AppUI.Services;

public class PersistenceSecureStorage : ALLALIO.RCLComponent.Interfaces.IPersistenceSecureStorage
{
    public async Task<string> GetAsync(string key)
    {
        string objectString = await SecureStorage.GetAsync(key);
        if (!string.IsNullOrEmpty(objectString))
        {
            return objectString;
        }

        return string.Empty;
    }
    public async Task SetAsync(string key, string value)
    {
        await SecureStorage.SetAsync(key, value);
    }

    public async Task RemoveAsync(string key)
    {
        // Remove is synchronous, so it runs on the thread pool to give an awaitable task.
        await Task.Run(() => SecureStorage.Remove(key));
    }

    public async Task<bool> ContainsKeyAsync(string key)
    {
        var valueString = await SecureStorage.GetAsync(key);
        // A key stored with an empty string reports as absent, the same as a missing key.
        return !string.IsNullOrEmpty(valueString);
    }

    public async Task ClearAsync()
    {
        await Task.Run(() => SecureStorage.RemoveAll());
    }
}
