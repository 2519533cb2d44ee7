using ALLALIO.AppUI.Services;
using ALLALIO.RCLComponent.Extensions;
using ALLALIO.RCLComponent.Interfaces;
using CommunityToolkit.Maui.Storage;

namespace ALLALIO.AppUI;

public static class MauiProgram
{
    /// <summary>
    /// Builds the app: the component layer, the device services behind the component layer's interfaces and
    /// the BlazorWebView that shows the components.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder.UseMauiApp<App>();

        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddComponentLayer(builder.Configuration);
        builder.Services.AddScoped(sp => new HttpClient()); // injected by OrderForm

        builder.Services.AddSingleton<IFileSaver>(FileSaver.Default);
        builder.Services.AddSingleton<IGeoLocationService, GeolocationService>();
        builder.Services.AddSingleton<ILocationSyncService, LocationSyncService>();
        builder.Services.AddSingleton<INetworkService, NetworkService>();
        builder.Services.AddSingleton<IPersistenceSecureStorage, PersistenceSecureStorage>();
        builder.Services.AddSingleton<ISaveFile, SaveFile>();
        builder.Services.AddSingleton<IPreferencesStoreClone, PreferencesStoreClone>();

        return builder.Build();
    }
}
