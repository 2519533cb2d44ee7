/*
 * Contract for device location: availability, a settable enabled flag, the current location, a
 * change event, and listening that starts asynchronously and stops synchronously.
 */
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Interfaces;

public interface IGeoLocationService
{
    bool isAvailable { get; }
    
    bool isEnable { get; set; }

    IG_Location CurrentLocation { get;  }
    
    event Action OnLocationChanged;
    Task<bool> CheckLocationStatus();
    bool IsLocation();

    Task GetCurrentLocation();
    Task OnStartListening();

    void OnStopListening();
    
}
