// Stands in for the Windows App SDK and MAUI's WinUI application base: the app starts as a plain process
// whose MauiApp is served over HTTP (see Hosting.cs); it is always the one current instance.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui
{
    public abstract class MauiWinUIApplication
    {
        public IServiceProvider Services { get; private set; }

        protected abstract MauiApp CreateMauiApp();

        // Generated from App.xaml by the XAML compiler in a WinUI build; App.xaml declares nothing more.
        protected void InitializeComponent() { }

        // What WinUI does on launch: builds the MauiApp and shows it, here by serving it until the process stops.
        public void Run()
        {
            var app = CreateMauiApp();
            Services = app.Services;
            app.Run();
        }
    }
}

namespace Microsoft.Maui.LifecycleEvents
{
    public interface ILifecycleEventService
    {
        IEnumerable<TDelegate> GetEventDelegates<TDelegate>(string eventName) where TDelegate : Delegate;
    }

    public static class LifecycleEventServiceExtensions
    {
        public static void InvokeEvents<TDelegate>(this ILifecycleEventService service, string eventName, Action<TDelegate> action)
            where TDelegate : Delegate
        {
            foreach (var handler in service.GetEventDelegates<TDelegate>(eventName))
                action(handler);
        }
    }

    // Holds the handlers registered per lifecycle event name.
    internal sealed class LifecycleEventService : ILifecycleEventService
    {
        readonly Dictionary<string, List<Delegate>> _events = new();

        public IEnumerable<TDelegate> GetEventDelegates<TDelegate>(string eventName) where TDelegate : Delegate =>
            _events.TryGetValue(eventName, out var handlers) ? handlers.OfType<TDelegate>().ToList() : Enumerable.Empty<TDelegate>();
    }
}

namespace Microsoft.Windows.AppLifecycle
{
    public class AppActivationArguments { }

    public class AppInstance
    {
        static readonly AppInstance Current = new();

        public bool IsCurrent => this == Current;

        public event EventHandler<AppActivationArguments> Activated;

        public static AppInstance GetCurrent() => Current;

        // One process serves the app, so the key always finds this instance.
        public static AppInstance FindOrRegisterForKey(string key) => Current;

        public AppActivationArguments GetActivatedEventArgs() => new();

        // Hands an activation to this instance, which raises Activated.
        public global::Windows.Foundation.IAsyncAction RedirectActivationToAsync(AppActivationArguments args)
        {
            Activated?.Invoke(this, args);
            return new global::Windows.Foundation.CompletedAction();
        }
    }
}

namespace Windows.Foundation
{
    public interface IAsyncAction
    {
        Task AsTask();
    }

    internal sealed class CompletedAction : IAsyncAction
    {
        public Task AsTask() => Task.CompletedTask;
    }
}
