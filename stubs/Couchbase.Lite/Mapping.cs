// Stand-in for the object/document mapping extensions used beside Couchbase Lite
// (namespace Couchbase.Lite.Mapping): objects become documents through System.Text.Json.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Couchbase.Lite.Mapping;

public static class MappingExtensions
{
    private static readonly JsonSerializerOptions Options = new() { NumberHandling = JsonNumberHandling.AllowReadingFromString };

    /// <summary>The object's JSON becomes the document body; its "id" (a new id when absent) the document id.</summary>
    public static MutableDocument ToMutableDocument<T>(this T obj)
    {
        var body = JsonSerializer.SerializeToNode(obj, Options) as JsonObject ?? new JsonObject();
        var id = body["id"] is JsonValue v && v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : Guid.NewGuid().ToString();
        return new MutableDocument(id, body);
    }

    public static T ToObject<T>(this Document doc) => doc.Body.Deserialize<T>(Options)!;
}
