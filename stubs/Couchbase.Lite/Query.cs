// Stand-in for Couchbase Lite's query API (namespace Couchbase.Lite.Query): SQL++ text and the
// QueryBuilder chain both run through the stand-in's SQL++ evaluator (StandIn/Sqlpp.cs).
using System.Text.Json.Nodes;
using Couchbase.Lite.StandIn;

namespace Couchbase.Lite.Query;

public sealed class Parameters
{
    internal readonly Dictionary<string, object?> Values = new();

    public Parameters SetString(string name, string? value) { Values[name] = value; return this; }
    public Parameters SetValue(string name, object? value) { Values[name] = value; return this; }
}

/// <summary>One result row: its columns in select order; MISSING values are left out.</summary>
public sealed class Result
{
    private readonly List<KeyValuePair<string, JsonNode?>> _columns;
    internal Result(List<KeyValuePair<string, JsonNode?>> columns) { _columns = columns; }

    /// <summary>The row as a JSON object, columns in select order.</summary>
    public string ToJSON()
    {
        var o = new JsonObject();
        foreach (var (k, v) in _columns) o[k] = v?.DeepClone();
        return o.ToJsonString();
    }
}

public interface IResultSet
{
    List<Result> AllResults();
}

public sealed class QueryChangedEventArgs : EventArgs
{
    public QueryChangedEventArgs(IResultSet? results, Exception? error) { Results = results; Error = error; }
    public IResultSet? Results { get; }
    public Exception? Error { get; }
}

public interface IQuery
{
    Parameters Parameters { get; set; }
    IResultSet Execute();
    ListenerToken AddChangeListener(EventHandler<QueryChangedEventArgs> handler);
}

internal sealed class ResultSet : IResultSet
{
    private readonly List<Result> _rows;
    public ResultSet(List<Result> rows) { _rows = rows; }
    public List<Result> AllResults() => _rows.ToList();
}

internal class SqlQuery : IQuery
{
    private readonly Database _db;
    protected string Text;

    public SqlQuery(Database db, string text) { _db = db; Text = text; }

    public Parameters Parameters { get; set; } = new();

    public IResultSet Execute() =>
        new ResultSet(Sqlpp.Execute(Text, Parameters.Values, _db.Open, SqlDialect.Lite).Select(r => new Result(r)).ToList());

    public ListenerToken AddChangeListener(EventHandler<QueryChangedEventArgs> handler) =>
        _db.Open.AddLive(new LiveQuery(this, Sqlpp.Collections(Text), Execute, handler));
}

// QueryBuilder: the chain writes the SQL++ text it stands for.
public interface ISelectResult { }
public interface IDataSource { }
public interface IOrdering { }
public interface ISortOrder : IOrdering
{
    IOrdering Ascending();
}
public interface ISelect { IFrom From(IDataSource source); }
public interface IFrom : IQuery { IOrderBy OrderBy(params IOrdering[] orderings); }
public interface IOrderBy : IQuery { }

public static class SelectResult
{
    /// <summary>
    /// A dotted path becomes one quoted name here, so "a.b" reads a property literally named a.b;
    /// Couchbase Lite reads b inside a.
    /// </summary>
    public static ISelectResult Property(string path) => new Item(Sqlpp.Quote(path));
    public static ISelectResult All() => new Item("*");
    internal sealed record Item(string Text) : ISelectResult;
}

public static class DataSource
{
    public static IDataSource Collection(Collection collection) => new Source(collection);
    internal sealed record Source(Collection Collection) : IDataSource;
}

public static class Ordering
{
    /// <summary>
    /// As with SelectResult.Property, a dotted path is taken as one property name.
    /// </summary>
    public static ISortOrder Property(string path) => new Order(Sqlpp.Quote(path), "");
    internal sealed record Order(string Text, string Direction) : ISortOrder
    {
        public IOrdering Ascending() => this with { Direction = " asc" };
    }
}

public static class QueryBuilder
{
    public static ISelect Select(params ISelectResult[] results) =>
        new Builder(string.Join(",", results.Cast<SelectResult.Item>().Select(r => r.Text)));

    private sealed class Builder : ISelect
    {
        private readonly string _what;
        public Builder(string what) { _what = what; }
        public IFrom From(IDataSource source)
        {
            var c = ((DataSource.Source)source).Collection;
            return new BuiltQuery(c.Database, $"select {_what} from {Sqlpp.Quote(c.Scope)}.{Sqlpp.Quote(c.Name)}");
        }
    }

    private sealed class BuiltQuery : SqlQuery, IFrom, IOrderBy
    {
        private readonly Database _db;
        public BuiltQuery(Database db, string text) : base(db, text) { _db = db; }
        public IOrderBy OrderBy(params IOrdering[] orderings) =>
            new BuiltQuery(_db, Text + " order by " + string.Join(",", orderings.Cast<Ordering.Order>().Select(o => o.Text + o.Direction)));
    }
}
