/*
 * Wraps browser localStorage through JS interop, storing values as Newtonsoft JSON strings under
 * string keys; GetAsync reverses SetAsync by deserializing to the requested type.
 */
using Microsoft.JSInterop;
using Newtonsoft.Json;
namespace ALLALIO.RCLComponent.Data.Repositories
{

    public class LocalStorage
    {

        private readonly IJSRuntime runtime;

        public LocalStorage(IJSRuntime runtime)
        {
            this.runtime = runtime;
        }

        public async Task SetAsync(string key, object value)
        {
            // A null value is passed through as null rather than serialized.
            string jsonvalue = null;

            if (value != null)
            {
                jsonvalue = JsonConvert.SerializeObject(value, Formatting.None);
            }

            await runtime.InvokeVoidAsync("localStorage.setItem", key, jsonvalue);
        }

        public async Task<T> GetAsync<T>(string key)
        {
            var jsonvalue = await runtime.InvokeAsync<string>("localStorage.getItem", key);

            // A missing key comes back as null, which yields default(T) instead of a
            // deserialization attempt.
            if (jsonvalue == null)
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(jsonvalue);
        }

        public async Task RemoveAsync(string key)
        {
            await runtime.InvokeVoidAsync("localStorage.removeItem", key);
        }

        public async Task ClearAsync()
        {
            // Removes every key in the origin's storage, not only those set through this class.
            await runtime.InvokeVoidAsync("localStorage.clear");
        }
    }
}
