using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Windows.AppLifecycle;

namespace ALLALIO.AppUI.WinUI;

public partial class App : MauiWinUIApplication
{
    public App()
    {
        // Force single-instance on WinUI 3
        var mainInstance = AppInstance.FindOrRegisterForKey("SingleInstanceApp");

        if (!mainInstance.IsCurrent)
        {
            // Bring the currently registered instance to the foreground
            var activatedEventArgs = AppInstance.GetCurrent().GetActivatedEventArgs();
            // Blocks synchronously because a constructor cannot await; the activation must be
            // handed over before this process ends.
            mainInstance.RedirectActivationToAsync(activatedEventArgs).AsTask().GetAwaiter().GetResult();

            // This duplicate instance has been redirected; exit and let the main instance handle activation.
            Process.GetCurrentProcess().Kill();
            return;
        }

        // Main instance continues to start normally
        mainInstance.Activated += OnAppInstanceActivated;

        this.InitializeComponent();
    }

    void OnAppInstanceActivated(object sender, AppActivationArguments e)
    {
        Microsoft.Maui.LifecycleEvents.WindowsLifecycleExtensions.OnAppInstanceActivated(
            this.Services.GetRequiredService<ILifecycleEventService>(), sender!, e);
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
