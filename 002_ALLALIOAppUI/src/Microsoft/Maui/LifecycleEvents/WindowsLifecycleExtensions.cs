using Microsoft.Windows.AppLifecycle;

namespace Microsoft.Maui.LifecycleEvents;

public static class WindowsLifecycleExtensions
{
    /// <summary>
    /// Runs the handlers registered for the app-instance activation event with the activation handed over
    /// by a second start of the app.
    /// </summary>
    public static void OnAppInstanceActivated(this ILifecycleEventService lifecycle, object sender, AppActivationArguments e) =>
        lifecycle.InvokeEvents<OnAppInstanceActivated>(nameof(OnAppInstanceActivated), handler => handler(sender, e));
}
