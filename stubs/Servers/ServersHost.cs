// Starts the stand-ins of the outside servers on loopback: Sync Gateway (public and admin port), Couchbase
// Server, Hubtel and SMTP, over one document store in the data folder, seeded from seed.json when empty.
using System.Net;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace Servers;

public sealed class ServersHost : IAsyncDisposable
{
    private readonly WebApplication _app;
    private readonly SmtpStandIn _smtp;

    private ServersHost(WebApplication app, SmtpStandIn smtp, DocumentStore store, string mailFolder)
    {
        _app = app;
        _smtp = smtp;
        Store = store;
        MailFolder = mailFolder;
    }

    public DocumentStore Store { get; }
    public string MailFolder { get; }

    /// <summary>Starts all four with the settings given (see appsettings.json for the keys).</summary>
    public static async Task<ServersHost> StartAsync(IConfiguration settings)
    {
        var dataFolder = Path.GetFullPath(settings["DataFolder"] ?? "data");
        Directory.CreateDirectory(dataFolder);
        var store = new DocumentStore(Path.Combine(dataFolder, "store.json"));
        if (store.IsEmpty) Seed(store);

        int Port(string key) => int.Parse(settings[key] ?? throw new InvalidOperationException($"setting {key} is missing"));
        int publicPort = Port("Gateway:PublicPort"), adminPort = Port("Gateway:AdminPort"),
            serverPort = Port("Couchbase:Port"), hubtelPort = Port("Hubtel:Port");

        var builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions());
        builder.WebHost.UseKestrelCore().ConfigureKestrel(k =>
        {
            foreach (var port in new[] { publicPort, adminPort, serverPort, hubtelPort })
                k.Listen(IPAddress.Loopback, port);
        });
        builder.Services.AddRouting();
        var app = builder.Build();
        Gateway.Map(app, store, settings, publicPort, adminPort);
        CouchbaseServer.Map(app, store, settings, serverPort);
        Hubtel.Map(app, settings, hubtelPort);

        var certificate = SmtpStandIn.LoadOrCreateCertificate(Path.Combine(dataFolder, "smtp-certificate.pfx"));
        if (bool.Parse(settings["Smtp:TrustCertificate"] ?? "false")) SmtpStandIn.Trust(certificate);
        var mailFolder = Path.Combine(dataFolder, "mail");
        var smtp = new SmtpStandIn(Port("Smtp:Port"), certificate, mailFolder, settings["Smtp:UserName"], settings["Smtp:Password"]);

        await app.StartAsync();
        smtp.Start();
        Console.WriteLine($"Servers: Sync Gateway http://127.0.0.1:{publicPort} (admin {adminPort}), Couchbase Server couchbase://127.0.0.1:{serverPort}, " +
                          $"Hubtel http://127.0.0.1:{hubtelPort}, SMTP 127.0.0.1:{Port("Smtp:Port")}; data in {dataFolder}");
        return new ServersHost(app, smtp, store, mailFolder);
    }

    public Task WaitForShutdownAsync() => _app.WaitForShutdownAsync();

    public async ValueTask DisposeAsync()
    {
        _smtp.Stop();
        await _app.StopAsync();
        await _app.DisposeAsync();
    }

    /// <summary>Loads seed.json (built into this program): documents by scope and collection, and gateway users.</summary>
    private static void Seed(DocumentStore store)
    {
        using var stream = typeof(ServersHost).Assembly.GetManifestResourceStream("seed.json")!;
        var seed = JsonNode.Parse(stream)!;
        foreach (var doc in seed["documents"]!.AsArray())
            store.Put((string?)doc!["scope"] ?? "_default", (string)doc["collection"]!, (string)doc["id"]!, doc["body"]!.AsObject());
        foreach (var user in seed["gatewayUsers"]!.AsArray())
            store.PutUser((string)user!["name"]!, user.AsObject());
        Console.WriteLine("Servers: empty store seeded from seed.json");
    }
}
