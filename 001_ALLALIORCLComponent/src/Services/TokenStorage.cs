/*
 * Keeps one JSON-serialized AccessTokenData under a fixed key in an IPersistenceSecureStorage,
 * reads it back and deletes it. Storing and retrieving both catch every exception and return null,
 * so callers cannot tell failure from absence.
 */
using Blazored.LocalStorage;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using System.Text.Json;
namespace ALLALIO.RCLComponent.Services
{
    internal class TokenStorage
    {
        IPersistenceSecureStorage _localStorage;
        const string StorageKeyName = "accounttoken";

        public TokenStorage(IPersistenceSecureStorage localStorage)
        {
            _localStorage = localStorage;
        }
        public async Task<AccessTokenData> StoreTokenAsync(CBUser user, CustomUserData data)
        {
            AccessTokenData accessToken = null;
            try
            {
                // A null argument or empty user Id writes nothing and returns null, leaving any
                // earlier token in place.
                if (user != null && data != null && !string.IsNullOrEmpty(user.Id))
                {
                    accessToken = new AccessTokenData { User = user, CustomData = data };
                    await _localStorage.SetAsync(StorageKeyName, JsonSerializer.Serialize(accessToken));
                }
            }
            catch (Exception ex)
            {
                accessToken = null;
            }
            return accessToken;
        }
        public async Task<AccessTokenData> RetrieveTokenAsync()
        {
            try
            {
                var data = await _localStorage.GetAsync(StorageKeyName);
                // An empty or missing value returns null without attempting deserialization.
                if (!string.IsNullOrEmpty(data))
                {
                    return JsonSerializer.Deserialize<AccessTokenData>(data);
                }
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        public async Task RemoveTokenAsync()
        {
            // Unlike the other two methods, this lets storage exceptions reach the caller.
            await _localStorage.RemoveAsync(StorageKeyName);
        }
    }
}
