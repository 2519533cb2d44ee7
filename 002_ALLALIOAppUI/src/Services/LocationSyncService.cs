/*
 * Streams foreground location updates to the rest of the app as DeviceLocation messages on the
 * default WeakReferenceMessenger, between Start and Stop.
 */
using CommunityToolkit.Mvvm.Messaging;
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.AppUI.Services;

public class LocationSyncService : ALLALIO.RCLComponent.Interfaces.ILocationSyncService
{
    public bool isAvailable => true;
    public bool _isListening { get; set; } = false;

    public async Task Start()
    {
        Geolocation.LocationChanged += Geolocation_LocationChanged;

        // Uses best accuracy with a one-second minimum interval; _isListening takes the success
        // flag that the start call returns.
        var request = new GeolocationListeningRequest(GeolocationAccuracy.Best, TimeSpan.FromSeconds(1));
        _isListening = await Geolocation.StartListeningForegroundAsync(request);
    }

    public void Stop()
    {
        Geolocation.LocationChanged -= Geolocation_LocationChanged;
        Geolocation.StopListeningForeground();
        _isListening = false;
    }

    void Geolocation_LocationChanged(object sender, GeolocationLocationChangedEventArgs e)
    {
        // Recipients registered for DeviceLocation get only latitude and longitude.
        var message = new DeviceLocation(e.Location.Latitude, e.Location.Longitude);

        WeakReferenceMessenger.Default.Send(message);
    }
}
