// Stand-in for the outside servers (Sync Gateway, Couchbase Server, Hubtel, SMTP); filled in by its own issue.
var app = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder(args).Build();
app.Run();
