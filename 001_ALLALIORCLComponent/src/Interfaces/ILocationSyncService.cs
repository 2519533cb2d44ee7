/*
 * Contract for a location sync worker with asynchronous start and synchronous stop.
 */
namespace ALLALIO.RCLComponent.Interfaces;

public interface ILocationSyncService
{
    bool _isListening { get; set; }
    bool isAvailable { get; }
    Task Start();
    void Stop();
}
