// Stands in for the outside servers (Sync Gateway, Couchbase Server, Hubtel, SMTP): `dotnet run --project stubs/Servers`.
using Microsoft.Extensions.Configuration;

var settings = new ConfigurationBuilder()
    .SetBasePath(Directory.GetCurrentDirectory())
    .AddJsonFile("appsettings.json", optional: false)
    .AddCommandLine(args)
    .Build();
await using var servers = await Servers.ServersHost.StartAsync(settings);
await servers.WaitForShutdownAsync();
