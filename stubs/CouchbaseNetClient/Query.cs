// Stands in for the Couchbase server SDK's query API (Couchbase.Query).
namespace Couchbase.Query;

public class QueryOptions
{
    internal readonly Dictionary<string, object?> Parameters = new();

    public QueryOptions Parameter(string name, object? value)
    {
        Parameters[name] = value;
        return this;
    }

    /// <summary>The server stand-in queries its store directly, so every query already sees every write.</summary>
    public QueryOptions ScanConsistency(QueryScanConsistency scanConsistency) => this;
}

public enum QueryScanConsistency { NotBounded, RequestPlus }

public enum QueryStatus { Running, Success, Errors, Completed, Stopped, Closed, Unknown }

public class QueryMetaData
{
    public QueryStatus Status { get; internal set; }
}

public interface IQueryResult<T>
{
    IAsyncEnumerable<T> Rows { get; }
    QueryMetaData MetaData { get; }
}

internal sealed class QueryResult<T> : IQueryResult<T>
{
    private readonly List<T> _rows;
    public QueryResult(List<T> rows, QueryMetaData metaData) { _rows = rows; MetaData = metaData; }
    public IAsyncEnumerable<T> Rows => _rows.ToAsyncEnumerable();
    public QueryMetaData MetaData { get; }
}
