// Stands in for .NET MAUI's app host (Microsoft.Maui.Hosting, Controls, BlazorWebView): instead of a native
// window with a web view, the app's BlazorWebView is served over HTTP by ASP.NET Core, and its root components
// render through interactive server rendering (Blazor Server) in the browser that opens the URL from settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Maui.LifecycleEvents;

namespace Microsoft.Maui
{
    public interface IApplication { }
}

namespace Microsoft.Maui.Controls
{
    public class View { }

    public class Page { }

    public class ContentPage : Page
    {
        public View Content { get; set; }
    }

    public class Application : IApplication
    {
        public Page MainPage { get; set; }
    }
}

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    public class RootComponent
    {
        public string Selector { get; set; }
        public Type ComponentType { get; set; }
    }

    public class BlazorWebView : Microsoft.Maui.Controls.View
    {
        public string HostPage { get; set; }
        public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();

        // The web view the app's main page shows; the host serves its page and its root components.
        internal static BlazorWebView Of(IServiceProvider services) =>
            ((services.GetRequiredService<Microsoft.Maui.IApplication>() as Microsoft.Maui.Controls.Application)
                ?.MainPage as Microsoft.Maui.Controls.ContentPage)?.Content as BlazorWebView
            ?? throw new InvalidOperationException("The application's MainPage shows no BlazorWebView.");

        // Name by which the host page adds a root component: the component's type name in lower case.
        public static string JavaScriptName(Type componentType) => componentType.Name.ToLowerInvariant();
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// Registers the web view's renderer: Blazor Server, with every root component of the app's web view
        /// made addable from the host page's script.
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
        {
            services.AddServerSideBlazor();
            services.AddOptions<CircuitOptions>().Configure<IServiceProvider>((options, sp) =>
            {
                foreach (var root in BlazorWebView.Of(sp).RootComponents)
                    options.RootComponents.RegisterForJavaScript(root.ComponentType, BlazorWebView.JavaScriptName(root.ComponentType));
            });
            return services;
        }
    }
}

namespace Microsoft.Maui.Hosting
{
    public sealed class MauiAppBuilder
    {
        readonly WebApplicationBuilder _web;

        internal MauiAppBuilder(Assembly appAssembly)
        {
            // The app's assembly names the application (so its static web assets are found) and its folder holds
            // the app's appsettings.json.
            _web = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                ApplicationName = appAssembly.GetName().Name,
                ContentRootPath = Path.GetDirectoryName(appAssembly.Location),
            });
            _web.Services.AddSingleton<ILifecycleEventService, LifecycleEventService>();
        }

        public IServiceCollection Services => _web.Services;
        public ConfigurationManager Configuration => _web.Configuration;

        public MauiAppBuilder UseMauiApp<TApp>() where TApp : class, IApplication
        {
            Services.AddSingleton<IApplication, TApp>();
            return this;
        }

        public MauiApp Build()
        {
            _web.WebHost.UseStaticWebAssets();
            _web.WebHost.UseUrls(Configuration["Maui:Urls"] ?? "http://127.0.0.1:5080");
            MauiPlatform.Set(Configuration, _web.Environment.ApplicationName);
            var web = _web.Build();
            web.MapStaticAssets();
            web.MapBlazorHub();
            var hostPage = BlazorWebView.Of(web.Services).HostPage;
            web.MapFallbackToFile(hostPage.StartsWith("wwwroot/") ? hostPage["wwwroot/".Length..] : hostPage);
            return new MauiApp(web);
        }
    }

    public sealed class MauiApp : IAsyncDisposable
    {
        readonly WebApplication _web;

        internal MauiApp(WebApplication web) => _web = web;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MauiAppBuilder CreateBuilder() => new MauiAppBuilder(Assembly.GetCallingAssembly());

        public IServiceProvider Services => _web.Services;
        public IConfiguration Configuration => _web.Configuration;

        // The addresses the app is served on, once started.
        public IEnumerable<string> Urls =>
            _web.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses ?? Array.Empty<string>();

        public Task StartAsync(CancellationToken cancellationToken = default) => _web.StartAsync(cancellationToken);

        // Serves until the process is asked to stop (Ctrl+C).
        public void Run()
        {
            _web.Start();
            Console.WriteLine($"Open {string.Join(", ", Urls)} in a browser.");
            _web.WaitForShutdown();
        }

        public ValueTask DisposeAsync() => _web.DisposeAsync();
    }

    // Settings of the platform stand-ins, taken from the app's configuration when its MauiApp is built: those of
    // the app built in the same flow of calls (so apps built side by side in one process keep apart), else of
    // the last app built.
    internal static class MauiPlatform
    {
        static readonly AsyncLocal<(IConfiguration, string)> Flow = new();
        static (IConfiguration Configuration, string AppName) _last =
            (new ConfigurationBuilder().Build(), Assembly.GetEntryAssembly()?.GetName().Name ?? "app");

        public static void Set(IConfiguration configuration, string appName) => Flow.Value = _last = (configuration, appName);

        static (IConfiguration Configuration, string AppName) Current => Flow.Value.Item1 != null ? Flow.Value : _last;
        public static IConfiguration Configuration => Current.Configuration;
        public static string AppName => Current.AppName;
    }
}
