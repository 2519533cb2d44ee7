/*
 * Wraps the platform geolocation API and keeps one shared IG_Location that is updated in place.
 * GetCurrentLocation takes a single fix, copies its coordinates into that object and raises
 * OnLocationChanged. OnStartListening makes each foreground location change trigger another
 * GetCurrentLocation call until OnStopListening unsubscribes.
 */
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.AppUI.Services;

public class GeolocationService : ALLALIO.RCLComponent.Interfaces.IGeoLocationService
{
    IG_Location mLocation = new IG_Location();
    CancellationTokenSource _cancelTokenSource;

    public bool isAvailable => true;
    public bool isEnable { get; set; } = false;

    /// <summary>
    /// Returns the same instance every time, so callers holding it see later coordinate updates
    /// without reading the property again.
    /// </summary>
    public IG_Location CurrentLocation => mLocation;

    public event Action? OnLocationChanged;

    public bool IsLocation()
    {
        return false;
    }

    /// <summary>
    /// True when either the when-in-use or the always permission is granted; any exception from the
    /// check yields false.
    /// </summary>
    public async Task<bool> CheckLocationStatus()
    {
        try
        {
            bool locationStatus = false;
            PermissionStatus whenInUseStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            PermissionStatus alwaysStatus = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();

            if (whenInUseStatus == PermissionStatus.Granted
                || alwaysStatus == PermissionStatus.Granted)
            {
                locationStatus = true;
            }
            return locationStatus;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public async Task GetCurrentLocation()
    {
        try
        {
            GeolocationRequest request = new GeolocationRequest(GeolocationAccuracy.Medium); // location accuracy
            // A new token source replaces the previous one on each call.
            _cancelTokenSource = new CancellationTokenSource();
            Location location = await Geolocation.Default.GetLocationAsync(request, _cancelTokenSource.Token);
            // track location
            if (location != null)
            {
                CurrentLocation.Latitude = location.Latitude;
                CurrentLocation.Longitude = location.Longitude;
                NotifyStateChanged();
            }
            // Set after any request that did not throw, even when no location came back.
            isEnable = true;
        }
        catch (Exception ex)
        {
            isEnable = false;
        }
    }

    public async Task OnStartListening()
    {
        try
        {
            GeolocationListeningRequest request = new GeolocationListeningRequest(GeolocationAccuracy.Default);
            await Geolocation.StartListeningForegroundAsync(request);
            // Subscribed only after foreground listening starts, so a failure to start leaves no
            // handler attached.
            Geolocation.LocationChanged += Geolocation_LocationChanged;
        }
        catch (Exception ex)
        {
        }
    }

    private async void Geolocation_LocationChanged(object? sender, GeolocationLocationChangedEventArgs e)
    {
         // The event's own location is not read; each change runs a fresh one-off request instead.
         await GetCurrentLocation();
    }

    public void OnStopListening()
    {
        try
        {
            Geolocation.LocationChanged -= Geolocation_LocationChanged;
            Geolocation.StopListeningForeground();
        }
        catch (Exception ex)
        {
        }
    }

    void NotifyStateChanged() => OnLocationChanged?.Invoke();
}
