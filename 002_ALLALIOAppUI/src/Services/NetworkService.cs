/*
 * Reports internet reachability: IsOnline is set once at Start, and later changes are only
 * broadcast as NetworkStatusMessage, not written back to IsOnline.
 */
using CommunityToolkit.Mvvm.Messaging;
using ALLALIO.RCLComponent.Services;

namespace ALLALIO.AppUI.Services;

public class NetworkService : ALLALIO.RCLComponent.Interfaces.INetworkService
{
    public bool isAvailable => true;
    public bool IsOnline { get; set; }

    public async Task Start()
    {
        Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

        IsOnline = Connectivity.NetworkAccess == NetworkAccess.Internet;
    }

    public void Stop()
    {
        Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

        IsOnline = false;
    }

    void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
    {
        // Only full Internet access counts as online; any other access level, such as constrained
        // or local, sends false.
        var isOnline = e.NetworkAccess == NetworkAccess.Internet;

        WeakReferenceMessenger.Default.Send(new NetworkStatusMessage(isOnline));
    }

}
