namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// The device's position, sent between the location service and the layout by the messenger.
/// </summary>
public record DeviceLocation(double Latitude, double Longitude);
