/*
 * Contract for network status: an online flag, availability, asynchronous start and synchronous
 * stop.
 */
namespace ALLALIO.RCLComponent.Interfaces;

public interface INetworkService
{
    bool isAvailable { get; }
    bool IsOnline { get; set; }
    Task Start();
    void Stop();
}
