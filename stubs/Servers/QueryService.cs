// Stands in for Couchbase Server's query service: POST /query/service runs a SQL++ statement with the SQL++
// evaluator of the Couchbase Lite stand-in in its server dialect, over the shared document store.
using System.Text.Json.Nodes;
using Couchbase.Lite.StandIn;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace Servers;

internal static partial class CouchbaseServer
{
    private sealed class Source : IDocumentSource
    {
        private readonly DocumentStore _store;
        public Source(DocumentStore store) => _store = store;
        public IEnumerable<KeyValuePair<string, JsonObject>> Scan(string scope, string collection) => _store.Scan(scope, collection);
        public void Put(string scope, string collection, string id, JsonObject body) => _store.Put(scope, collection, id, body);
    }

    static partial void MapQuery(RouteGroupBuilder server, DocumentStore store, string bucket)
    {
        var source = new Source(store);
        server.MapPost("/query/service", async (HttpContext ctx) =>
        {
            var request = (await JsonNode.ParseAsync(ctx.Request.Body))!.AsObject();
            // query_context "default:`salesdb`.`_default`" makes bare collection names those of that scope.
            var context = ((string?)request["query_context"] ?? $"default:`{bucket}`.`_default`").Split(':')[^1].Replace("`", "").Split('.');
            if (context[0] != bucket) return Error($"bucket {context[0]} not found");
            var parameters = new Dictionary<string, object?>();
            foreach (var (name, value) in request)
                if (name.StartsWith('$')) parameters[name[1..]] = value?.DeepClone();
            try
            {
                var rows = Sqlpp.Execute((string)request["statement"]!, parameters, source, SqlDialect.Server,
                    context.Length > 1 ? context[1] : "_default");
                var results = new JsonArray();
                foreach (var row in rows)
                {
                    var obj = new JsonObject();
                    foreach (var (key, value) in row) obj[key] = value?.DeepClone();
                    results.Add(obj);
                }
                // Unlike the query service, the answer holds only status and results, with no
                // requestID, signature or metrics.
                return Results.Json(new JsonObject { ["status"] = "success", ["results"] = results });
            }
            catch (Exception ex)
            {
                return Error(ex.Message);
            }
        });
    }

    private static IResult Error(string message) => Results.Json(new JsonObject
    {
        ["status"] = "fatal",
        ["errors"] = new JsonArray(new JsonObject { ["code"] = 3000, ["msg"] = message })
    }, statusCode: 400);
}
