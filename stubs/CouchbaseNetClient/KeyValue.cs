// Stands in for the Couchbase server SDK's key-value API (Couchbase.KeyValue): scopes, collections and their
// results, over HTTP to the server stand-in.
using System.Text;
using Couchbase.Core.Exceptions;
using Couchbase.Core.IO.Transcoders;
using Couchbase.Query;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Couchbase.KeyValue;

public interface IScope
{
    string Name { get; }
    ValueTask<ICouchbaseCollection> CollectionAsync(string collectionName);
    Task<IQueryResult<T>> QueryAsync<T>(string statement, QueryOptions? options = null);
}

public interface ICouchbaseCollection
{
    string Name { get; }
    Task<IExistsResult> ExistsAsync(string id);
    Task<IGetResult> GetAsync(string id);
    Task<IMutationResult> UpsertAsync<T>(string id, T content);
    Task<IMutationResult> InsertAsync<T>(string id, T content, Action<InsertOptions> configureOptions);
    Task RemoveAsync(string id);
}

public interface IExistsResult { bool Exists { get; } }
public interface IMutationResult { }
public interface IGetResult { T ContentAs<T>(); }

public class InsertOptions
{
    internal ITypeTranscoder TranscoderValue;
    public InsertOptions Transcoder(ITypeTranscoder transcoder) { TranscoderValue = transcoder; return this; }
}

internal sealed record ExistsResult(bool Exists) : IExistsResult;
internal sealed class MutationResult : IMutationResult { }
internal sealed class GetResult : IGetResult
{
    private readonly string _json;
    public GetResult(string json) => _json = json;
    public T ContentAs<T>() => JsonConvert.DeserializeObject<T>(_json);
}

internal sealed class Scope : IScope
{
    private readonly HttpClient _http;
    private readonly string _bucket;
    public Scope(HttpClient http, string bucket, string name) { _http = http; _bucket = bucket; Name = name; }
    public string Name { get; }

    public ValueTask<ICouchbaseCollection> CollectionAsync(string collectionName) =>
        ValueTask.FromResult<ICouchbaseCollection>(new CouchbaseCollection(_http, $"kv/{_bucket}/{Name}/{collectionName}", collectionName));

    public async Task<IQueryResult<T>> QueryAsync<T>(string statement, QueryOptions? options = null)
    {
        // The query service's REST form: statement, query context and $-named parameters.
        var request = new JObject
        {
            ["statement"] = statement,
            ["query_context"] = $"default:`{_bucket}`.`{Name}`"
        };
        if (options != null)
        {
            foreach (var (name, value) in options.Parameters)
                request["$" + name] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
        using var response = await _http.PostAsync("query/service",
            new StringContent(request.ToString(Formatting.None), Encoding.UTF8, "application/json"));
        await Errors.ThrowIfFailed(response);
        var body = JObject.Parse(await response.Content.ReadAsStringAsync());
        var rows = ((JArray?)body["results"] ?? new JArray()).Select(r => r.ToObject<T>()).ToList();
        // A non-success status in the body shows up only in MetaData here, while the real SDK
        // throws when a query fails.
        var status = (string?)body["status"] == "success" ? QueryStatus.Success : QueryStatus.Errors;
        return new QueryResult<T>(rows, new QueryMetaData { Status = status });
    }
}

internal sealed class CouchbaseCollection : ICouchbaseCollection
{
    private readonly HttpClient _http;
    private readonly string _path;
    public CouchbaseCollection(HttpClient http, string path, string name) { _http = http; _path = path; Name = name; }
    public string Name { get; }

    private string Url(string id) => $"{_path}/{Uri.EscapeDataString(id)}";

    public async Task<IExistsResult> ExistsAsync(string id)
    {
        using var response = await _http.SendAsync(new HttpRequestMessage(HttpMethod.Head, Url(id)));
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound) return new ExistsResult(false);
        await Errors.ThrowIfFailed(response);
        return new ExistsResult(true);
    }

    public async Task<IGetResult> GetAsync(string id)
    {
        using var response = await _http.GetAsync(Url(id));
        await Errors.ThrowIfFailed(response);
        return new GetResult(await response.Content.ReadAsStringAsync());
    }

    public Task<IMutationResult> UpsertAsync<T>(string id, T content) => Send(HttpMethod.Put, id, Body(content, null));

    public Task<IMutationResult> InsertAsync<T>(string id, T content, Action<InsertOptions> configureOptions)
    {
        var options = new InsertOptions();
        configureOptions(options);
        return Send(HttpMethod.Post, id, Body(content, options.TranscoderValue));
    }

    public async Task RemoveAsync(string id)
    {
        using var response = await _http.DeleteAsync(Url(id));
        await Errors.ThrowIfFailed(response);
    }

    // The default transcoder serialises the content as JSON; the raw JSON transcoder takes a string as the body.
    private static string Body<T>(T content, ITypeTranscoder? transcoder) =>
        transcoder is RawJsonTranscoder && content is string s ? s : JsonConvert.SerializeObject(content);

    private async Task<IMutationResult> Send(HttpMethod method, string id, string json)
    {
        using var response = await _http.SendAsync(new HttpRequestMessage(method, Url(id))
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        });
        await Errors.ThrowIfFailed(response);
        return new MutationResult();
    }
}
