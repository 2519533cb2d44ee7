namespace Microsoft.Maui.LifecycleEvents
{
    using global::System;

	delegate void OnAppInstanceActivated(object sender, global::Microsoft.Windows.AppLifecycle.AppActivationArguments e);
}
