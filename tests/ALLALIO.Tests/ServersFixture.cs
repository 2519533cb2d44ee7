using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Extensions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Servers;

namespace ALLALIO.Tests;

/// <summary>
/// The outside servers (stubs/Servers: Sync Gateway, Couchbase Server, Hubtel, SMTP) started in this process on
/// free loopback ports over a new temporary data folder, seeded with the first administrator.
/// Use it with [Collection(ServersFixture.Collection)]; that collection runs apart from the others, because
/// AddComponentLayer keeps its settings in statics.
/// </summary>
public sealed class ServersFixture : IAsyncLifetime
{
    /// <summary>
    /// Must match the name given to [Collection] on the test classes and to the
    /// CollectionDefinition below.
    /// </summary>
    public const string Collection = "Servers";

    // The seeded administrator (stubs/Servers/seed.json).
    public const string AdminUserName = "admin@salesdb.example";
    public const string AdminPassword = "Admin#2026!";
    public const string AdminId = "5e1f0c9a2b7d4e3f8a6b1c2d3e4f5a6b";
    public const string AdminEmployeeNo = "EMP001";

    /// <summary>
    /// Each credential goes into both AppSettings (what the program sends) and the server settings
    /// in InitializeAsync (what the servers accept), so the two always agree.
    /// </summary>
    const string GatewayAdmin = "salesdbApp", GatewayAdminPassword = "gateway-admin-test";
    const string ServerUser = "salesdb", ServerPassword = "couchbase-test";
    const string HubtelClientId = "hubtel-client-test", HubtelClientSecret = "hubtel-secret-test";
    const string SmtpUser = "smtp-user-test", SmtpPassword = "smtp-password-test";

    /// <summary>
    /// A new folder for each fixture instance, so the servers start with no data other than the
    /// seed. DisposeAsync deletes it.
    /// </summary>
    public string DataFolder { get; } = Directory.CreateTempSubdirectory("allalio-servers-").FullName;
    public string MailFolder => Host.MailFolder;
    public int GatewayPort { get; }
    public int GatewayAdminPort { get; }
    public int CouchbasePort { get; }
    public int HubtelPort { get; }
    public int SmtpPort { get; }
    public ServersHost Host { get; private set; } = null!;

    /// <summary>The program's settings for these servers (sections CapellaConfig, HubtelConfig, EmailSettings).</summary>
    public IReadOnlyDictionary<string, string?> AppSettings { get; }
    public IConfiguration Configuration { get; }

    public ServersFixture()
    {
        // Ports are picked in the constructor so that AppSettings and Configuration are complete
        // before InitializeAsync starts the servers on those ports.
        var ports = FreePorts(5);
        (GatewayPort, GatewayAdminPort, CouchbasePort, HubtelPort, SmtpPort) = (ports[0], ports[1], ports[2], ports[3], ports[4]);
        AppSettings = new Dictionary<string, string?>
        {
            ["CapellaConfig:EndpointUrl"] = $"ws://127.0.0.1:{GatewayPort}/salesdb",
            ["CapellaConfig:AdminUrl"] = $"http://127.0.0.1:{GatewayAdminPort}/salesdb",
            ["CapellaConfig:PublicUrl"] = $"http://127.0.0.1:{GatewayPort}/salesdb",
            ["CapellaConfig:Username"] = GatewayAdmin,
            ["CapellaConfig:Password"] = GatewayAdminPassword,
            ["CapellaConfig:ConnectionString"] = $"couchbase://127.0.0.1:{CouchbasePort}",
            ["CapellaConfig:ServerUserName"] = ServerUser,
            ["CapellaConfig:ServerPassword"] = ServerPassword,
            ["HubtelConfig:ClientId"] = HubtelClientId,
            ["HubtelConfig:ClientSecret"] = HubtelClientSecret,
            ["HubtelConfig:OtpUrl"] = $"http://127.0.0.1:{HubtelPort}/otp",
            ["HubtelConfig:DevOtpUrl"] = $"http://127.0.0.1:{HubtelPort}/otp",
            ["HubtelConfig:SmsUrl"] = $"http://127.0.0.1:{HubtelPort}/v1/messages/send",
            ["EmailSettings:Server"] = "127.0.0.1",
            ["EmailSettings:Port"] = SmtpPort.ToString(),
            ["EmailSettings:UserName"] = SmtpUser,
            ["EmailSettings:Password"] = SmtpPassword,
        };
        // Built once from AppSettings. Every ConfigureComponentLayer call reads these same values.
        Configuration = new ConfigurationBuilder().AddInMemoryCollection(AppSettings).Build();
    }

    /// <summary>
    /// Registers the component layer (AddComponentLayer) against these servers and returns the provider.
    /// </summary>
    public ServiceProvider ConfigureComponentLayer(IServiceCollection? services = null)
    {
        services ??= new ServiceCollection();
        // If the caller passes a collection, it is extended in place. Because AddComponentLayer
        // keeps its settings in statics, a second call replaces them for every provider.
        services.AddComponentLayer(Configuration);
        return services.BuildServiceProvider();
    }

    /// <summary>
    /// The servers start before the environment variables are set, so the app only sees addresses
    /// that are already listening.
    /// </summary>
    public async Task InitializeAsync()
    {
        var settings = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["DataFolder"] = DataFolder,
            ["Gateway:PublicPort"] = GatewayPort.ToString(),
            ["Gateway:AdminPort"] = GatewayAdminPort.ToString(),
            ["Gateway:Database"] = "salesdb",
            ["Gateway:AdminUserName"] = GatewayAdmin,
            ["Gateway:AdminPassword"] = GatewayAdminPassword,
            ["Couchbase:Port"] = CouchbasePort.ToString(),
            ["Couchbase:Bucket"] = "salesdb",
            ["Couchbase:UserName"] = ServerUser,
            ["Couchbase:Password"] = ServerPassword,
            ["Hubtel:Port"] = HubtelPort.ToString(),
            ["Hubtel:ClientId"] = HubtelClientId,
            ["Hubtel:ClientSecret"] = HubtelClientSecret,
            ["Smtp:Port"] = SmtpPort.ToString(),
            ["Smtp:UserName"] = SmtpUser,
            ["Smtp:Password"] = SmtpPassword,
            // The start step that makes the mail client trust the SMTP stand-in's certificate.
            ["Smtp:TrustCertificate"] = "true",
        }).Build();
        // Everything the servers need comes from this in-memory configuration: the same ports and
        // credentials as AppSettings, plus the data folder.
        Host = await ServersHost.StartAsync(settings);
        // The app started by MauiProgram reads the same settings from the environment.
        foreach (var (key, value) in AppSettings) Environment.SetEnvironmentVariable(key.Replace(":", "__"), value);
    }

    public async Task DisposeAsync()
    {
        // Removes every variable that InitializeAsync set. The "__" form stands for ":" in an
        // environment variable, e.g. CapellaConfig:Username becomes CapellaConfig__Username.
        foreach (var key in AppSettings.Keys) Environment.SetEnvironmentVariable(key.Replace(":", "__"), null);
        // The host is stopped first so that its servers release the files in DataFolder before the
        // folder is deleted.
        await Host.DisposeAsync();
        // A file that is still held leaves the folder behind. It does not fail the test run.
        try { Directory.Delete(DataFolder, true); } catch (IOException) { }
    }

    /// <summary>
    /// Port 0 lets the OS choose. All listeners are started before any is stopped, so the count
    /// ports are distinct. Once stopped, they are free for the servers to bind.
    /// </summary>
    static int[] FreePorts(int count)
    {
        var listeners = Enumerable.Range(0, count).Select(_ => new TcpListener(IPAddress.Loopback, 0)).ToList();
        listeners.ForEach(l => l.Start());
        var ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
        listeners.ForEach(l => l.Stop());
        return ports;
    }
}

/// <summary>
/// DisableParallelization keeps this collection from running beside the others, which share the
/// component layer's statics.
/// </summary>
[CollectionDefinition(ServersFixture.Collection, DisableParallelization = true)]
public sealed class ServersCollection : ICollectionFixture<ServersFixture> { }
