/*
 * Stores values in MAUI Preferences as JSON strings under the caller's keys, and Get deserializes
 * them back into T.
 */
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace ALLALIO.AppUI;

public class PreferencesStoreClone : IPreferencesStoreClone {
    public void Set(string key, object value) {
        var PackedValue = JsonConvert.SerializeObject(value);
        // A null value serializes to the non-empty text "null", so it is stored, and Get later
        // returns default(T).
        if (PackedValue != null && !string.IsNullOrEmpty(PackedValue)) {
            Preferences.Set(key, PackedValue);
        }
    }

    public Task<T> Get<T>(string key) {
        T UnpackedValue = default(T);
        // A missing key reads as empty, so Get<int> on an absent key returns 0.
        var PackedValue = Preferences.Get(key, string.Empty);
    
        if (PackedValue != null && !string.IsNullOrEmpty(PackedValue) ) {
            UnpackedValue = JsonConvert.DeserializeObject<T>(PackedValue);
        }

        // Deserialization runs synchronously, so a bad payload throws from Get itself, not from
        // the returned task.
        return Task.Run(() => {
			return UnpackedValue;
        });
    }

    public void Delete(string key) {
        Preferences.Remove(key);
    }

    public bool Exists(string key) {
        return Preferences.ContainsKey(key);
    }

    public void ClearAll() {
        Preferences.Clear();
    }
}
