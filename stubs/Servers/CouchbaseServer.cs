// Stands in for Couchbase Server as the server SDK stand-in (stubs/CouchbaseNetClient) reaches it over HTTP:
// the bucket, key-value access to its scopes and collections, and the SQL++ query service (QueryService.cs).
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Servers;

internal static partial class CouchbaseServer
{
    public static void Map(WebApplication app, DocumentStore store, IConfiguration settings, int port)
    {
        var bucket = settings["Couchbase:Bucket"] ?? "salesdb";
        var userName = settings["Couchbase:UserName"];
        var password = settings["Couchbase:Password"];
        var server = app.MapGroup("").RequireHost($"*:{port}")
            .AddEndpointFilter(async (context, next) =>
                Auth.Matches(context.HttpContext, userName, password) ? await next(context) : Results.Unauthorized());

        server.MapGet("/pools/default/buckets/{name}", (string name) =>
            name == bucket ? Results.Json(new JsonObject { ["name"] = name }) : Results.NotFound());

        var kv = server.MapGroup("/kv/{name}/{scope}/{collection}/{id}");
        kv.MapMethods("", new[] { "GET", "HEAD" }, (string name, string scope, string collection, string id) =>
        {
            if (name != bucket) return Results.NotFound();
            var doc = store.Get(scope, collection, id);
            return doc == null ? Results.NotFound($"document {id} not found") : Results.Json(doc);
        });
        // PUT upserts, POST inserts (fails when the id exists), DELETE removes (fails when it doesn't).
        kv.MapPut("", async (string name, string scope, string collection, string id, HttpContext ctx) =>
        {
            if (name != bucket) return Results.NotFound();
            store.Put(scope, collection, id, await Body(ctx));
            return Results.Ok();
        });
        kv.MapPost("", async (string name, string scope, string collection, string id, HttpContext ctx) =>
        {
            if (name != bucket) return Results.NotFound();
            return store.Insert(scope, collection, id, await Body(ctx)) ? Results.Ok() : Results.Conflict($"document {id} exists");
        });
        kv.MapDelete("", (string name, string scope, string collection, string id) =>
        {
            if (name != bucket) return Results.NotFound();
            return store.Delete(scope, collection, id) ? Results.Ok() : Results.NotFound($"document {id} not found");
        });

        MapQuery(server, store, bucket);
    }

    static partial void MapQuery(RouteGroupBuilder server, DocumentStore store, string bucket);

    private static async Task<JsonObject> Body(HttpContext ctx) =>
        (await JsonNode.ParseAsync(ctx.Request.Body))?.AsObject() ?? throw new JsonException("the document must be a JSON object");
}
