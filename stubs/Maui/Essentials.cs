// Stands in for MAUI's platform APIs (Microsoft.Maui.Storage, .Devices.Sensors, .ApplicationModel, .Networking):
// preferences and secure storage are JSON files in the app data folder, the device's position comes from the
// settings (Maui:Geolocation), permissions are granted and the machine has internet access.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        // Setting Maui:AppDataDirectory, else the user's local application data folder under the app's name.
        public static string AppDataDirectory
        {
            get
            {
                var dir = MauiPlatform.Configuration["Maui:AppDataDirectory"];
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), MauiPlatform.AppName);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    // A string map kept as one JSON file in the app data folder.
    internal static class JsonStore
    {
        static readonly object Gate = new();

        public static T Use<T>(string fileName, Func<Dictionary<string, string>, T> use)
        {
            lock (Gate)
            {
                var path = Path.Combine(FileSystem.AppDataDirectory, fileName);
                var values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
                var before = JsonSerializer.Serialize(values);
                var result = use(values);
                var after = JsonSerializer.Serialize(values);
                if (after != before)
                    File.WriteAllText(path, after);
                return result;
            }
        }
    }

    public static class Preferences
    {
        const string File = "preferences.json";

        /// <summary>
        /// A null value is stored as null here, while MAUI removes the key instead.
        /// </summary>
        public static void Set(string key, string value) => JsonStore.Use(File, v => v[key] = value);
        public static string Get(string key, string defaultValue) => JsonStore.Use(File, v => v.TryGetValue(key, out var s) ? s : defaultValue);
        public static void Remove(string key) => JsonStore.Use(File, v => v.Remove(key));
        public static bool ContainsKey(string key) => JsonStore.Use(File, v => v.ContainsKey(key));
        public static void Clear() => JsonStore.Use(File, v => { v.Clear(); return 0; });
    }

    /// <summary>
    /// Values sit as plain text in the JSON file, while MAUI encrypts them through the platform's
    /// key store.
    /// </summary>
    public static class SecureStorage
    {
        const string File = "securestorage.json";

        public static Task<string> GetAsync(string key) => Task.FromResult(JsonStore.Use(File, v => v.TryGetValue(key, out var s) ? s : null));
        public static Task SetAsync(string key, string value) => Task.FromResult(JsonStore.Use(File, v => v[key] = value));
        public static bool Remove(string key) => JsonStore.Use(File, v => v.Remove(key));
        public static void RemoveAll() => JsonStore.Use(File, v => { v.Clear(); return 0; });
    }
}

namespace Microsoft.Maui.Devices.Sensors
{
    public enum GeolocationAccuracy { Default, Medium, Best }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeolocationRequest
    {
        public GeolocationRequest(GeolocationAccuracy accuracy) { }
    }

    public class GeolocationListeningRequest
    {
        public GeolocationListeningRequest(GeolocationAccuracy accuracy) { }

        public GeolocationListeningRequest(GeolocationAccuracy accuracy, TimeSpan minimumTime) { }
    }

    public class GeolocationLocationChangedEventArgs : EventArgs
    {
        public GeolocationLocationChangedEventArgs(Location location) => Location = location;
        public Location Location { get; }
    }

    public interface IGeolocation
    {
        Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken);
    }

    // The device's GPS: it stays at the position of settings Maui:Geolocation:Latitude/Longitude.
    public static class Geolocation
    {
        sealed class Device : IGeolocation
        {
            public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
            {
                cancelToken.ThrowIfCancellationRequested();
                return Task.FromResult(Position());
            }
        }

        public static IGeolocation Default { get; } = new Device();

        public static event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;

        // Listening reports the position once; a device that does not move reports nothing more.
        public static Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request)
        {
            // The event fires synchronously before the task is returned, so only handlers attached
            // before the call see it. MAUI raises it later, whenever the device reports a new
            // position.
            LocationChanged?.Invoke(null, new GeolocationLocationChangedEventArgs(Position()));
            return Task.FromResult(true);
        }

        public static void StopListeningForeground() { }

        static Location Position()
        {
            var c = MauiPlatform.Configuration;
            return new Location(
                double.Parse(c["Maui:Geolocation:Latitude"] ?? "0", CultureInfo.InvariantCulture),
                double.Parse(c["Maui:Geolocation:Longitude"] ?? "0", CultureInfo.InvariantCulture));
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public enum PermissionStatus { Unknown, Disabled, Granted }

    public static class Permissions
    {
        public abstract class BasePermission { }
        public class LocationWhenInUse : BasePermission { }
        public class LocationAlways : BasePermission { }

        // A process on this machine needs no grant from a user.
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(PermissionStatus.Granted);
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess { Unknown, None, Local, Internet }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access) => NetworkAccess = access;
        public NetworkAccess NetworkAccess { get; }
    }

    // The machine is taken to be online all the time, so the access never changes.
    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
    }
}
