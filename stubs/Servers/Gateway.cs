// Stands in for Sync Gateway: the admin REST (_session, _user/{name}) and the public REST (_session with basic
// auth) of one database, and the replication endpoints the Couchbase Lite stand-in's Replicator uses:
// GET /{db}.{scope}.{collection}/_changes?since=N and POST /{db}.{scope}.{collection}/_bulk_docs.
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Servers;

internal static class Gateway
{
    public static void Map(WebApplication app, DocumentStore store, IConfiguration settings, int publicPort, int adminPort)
    {
        var database = settings["Gateway:Database"] ?? "salesdb";
        var adminUser = settings["Gateway:AdminUserName"];
        var adminPassword = settings["Gateway:AdminPassword"];

        // Admin port. Its _session answers without credentials (the app probes it to see whether the server is up).
        var admin = app.MapGroup("/{db}").RequireHost($"*:{adminPort}");
        admin.MapMethods("/_session", new[] { "GET", "HEAD" }, (string db) =>
            db != database ? Results.NotFound() : Results.Json(Session(null)));
        admin.MapGet("/_user/{name}", (string db, string name, HttpContext ctx) =>
        {
            if (db != database) return Results.NotFound();
            if (!Auth.Matches(ctx, adminUser, adminPassword)) return Results.Unauthorized();
            var user = store.GetUser(name);
            if (user == null) return Results.NotFound();
            user.Remove("password");
            return Results.Json(user);
        });
        admin.MapPut("/_user/{name}", async (string db, string name, HttpContext ctx) =>
        {
            if (db != database) return Results.NotFound();
            if (!Auth.Matches(ctx, adminUser, adminPassword)) return Results.Unauthorized();
            var body = (JsonObject)(await JsonNode.ParseAsync(ctx.Request.Body))!;
            var existing = store.GetUser(name);
            // A PUT replaces the user; without a password the old one is kept.
            if (body["password"] == null && existing?["password"] != null) body["password"] = existing["password"]!.DeepClone();
            body["name"] = name;
            store.PutUser(name, body);
            return existing == null ? Results.StatusCode(201) : Results.Ok();
        });

        // Public port.
        var pub = app.MapGroup("/{keyspace}").RequireHost($"*:{publicPort}");
        pub.MapMethods("/_session", new[] { "GET", "HEAD" }, (string keyspace, HttpContext ctx) =>
        {
            if (keyspace != database) return Results.NotFound();
            if (!Auth.HasBasic(ctx)) return Results.Json(Session(null));
            var name = UserOf(ctx);
            return name == null ? Results.Unauthorized() : Results.Json(Session(name));
        });
        pub.MapGet("/_changes", (string keyspace, long? since, HttpContext ctx) =>
        {
            if (!Keyspace(keyspace, database, out var scope, out var collection)) return Results.NotFound();
            if (UserOf(ctx) == null) return Results.Unauthorized();
            var changes = store.ChangesSince(scope, collection, since ?? 0);
            var results = new JsonArray();
            foreach (var (seq, id, body) in changes)
            {
                // Each change carries the whole body under "doc" and no revision. Sync Gateway's
                // entries list revisions under "changes" and add the body only with include_docs.
                var change = new JsonObject { ["seq"] = seq, ["id"] = id };
                if (body == null) change["deleted"] = true;
                else change["doc"] = body;
                results.Add(change);
            }
            return Results.Json(new JsonObject { ["results"] = results, ["last_seq"] = changes.Count > 0 ? changes[^1].Seq : since ?? 0 });
        });
        pub.MapPost("/_bulk_docs", async (string keyspace, HttpContext ctx) =>
        {
            if (!Keyspace(keyspace, database, out var scope, out var collection)) return Results.NotFound();
            if (UserOf(ctx) == null) return Results.Unauthorized();
            var request = await JsonNode.ParseAsync(ctx.Request.Body);
            var answer = new JsonArray();
            foreach (var node in request!["docs"]!.AsArray())
            {
                var doc = (JsonObject)node!.DeepClone();
                var id = (string)doc["_id"]!;
                var deleted = doc["_deleted"]?.GetValue<bool>() == true;
                doc.Remove("_id");
                doc.Remove("_deleted");
                // Every doc overwrites the stored one, and the answer gives the store's sequence.
                // Sync Gateway instead checks _rev, reports conflicts and answers with each new
                // rev.
                var seq = store.Put(scope, collection, id, deleted ? null : doc);
                answer.Add(new JsonObject { ["id"] = id, ["ok"] = true, ["seq"] = seq });
            }
            return Results.Json(answer, statusCode: 201);
        });

        // The user named by the request's basic credentials, when they match an enabled gateway user.
        string? UserOf(HttpContext ctx)
        {
            var (name, password) = Auth.Basic(ctx);
            if (name == null) return null;
            var user = store.GetUser(name);
            if (user == null || user["disabled"]?.GetValue<bool>() == true) return null;
            return (string?)user["password"] == password ? name : null;
        }
    }

    private static JsonObject Session(string? name) => new()
    {
        ["ok"] = true,
        ["authentication_handlers"] = new JsonArray("default"),
        ["userCtx"] = new JsonObject { ["name"] = name, ["channels"] = new JsonObject() }
    };

    // "salesdb" alone is the default collection; "salesdb.scope.collection" names one.
    private static bool Keyspace(string keyspace, string database, out string scope, out string collection)
    {
        var parts = keyspace.Split('.');
        scope = parts.Length == 3 ? parts[1] : "_default";
        collection = parts.Length == 3 ? parts[2] : "_default";
        return parts[0] == database && (parts.Length == 1 || parts.Length == 3);
    }
}

internal static class Auth
{
    public static bool HasBasic(HttpContext ctx) =>
        ctx.Request.Headers.Authorization.ToString().StartsWith("Basic ", StringComparison.OrdinalIgnoreCase);

    public static (string? User, string? Password) Basic(HttpContext ctx)
    {
        if (!HasBasic(ctx)) return (null, null);
        try
        {
            var text = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(ctx.Request.Headers.Authorization.ToString()[6..].Trim()));
            var colon = text.IndexOf(':');
            return colon < 0 ? (null, null) : (text[..colon], text[(colon + 1)..]);
        }
        catch (FormatException)
        {
            return (null, null);
        }
    }

    public static bool Matches(HttpContext ctx, string? user, string? password)
    {
        var (u, p) = Basic(ctx);
        return u != null && u == user && p == password;
    }
}
