using System;
using System.IO;
using System.Threading.Tasks;
using ALLALIO.AppUI;
using Microsoft.Maui.Hosting;

namespace ALLALIO.Tests;

/// <summary>
/// The app as MauiProgram.CreateMauiApp() builds it, with its data folder in a new temporary folder and its URL
/// on a free loopback port (both set through configuration, as environment variables read at build time).
/// </summary>
public sealed class StartApp : IAsyncDisposable
{
    static readonly object Gate = new();

    public MauiApp App { get; }
    public string DataDirectory { get; } = Directory.CreateTempSubdirectory("allalio-").FullName;

    public StartApp()
    {
        lock (Gate)
        {
            Environment.SetEnvironmentVariable("Maui__Urls", "http://127.0.0.1:0");
            Environment.SetEnvironmentVariable("Maui__AppDataDirectory", DataDirectory);
            try { App = MauiProgram.CreateMauiApp(); }
            finally
            {
                Environment.SetEnvironmentVariable("Maui__Urls", null);
                Environment.SetEnvironmentVariable("Maui__AppDataDirectory", null);
            }
        }
    }

    public async ValueTask DisposeAsync()
    {
        await App.DisposeAsync();
        try { Directory.Delete(DataDirectory, true); } catch (IOException) { }
    }
}
