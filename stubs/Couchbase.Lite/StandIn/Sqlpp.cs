// Stand-in for the SQL++ query engine of Couchbase Lite and Couchbase Server: parses a statement
// and evaluates it over the documents of an IDocumentSource (shared with the server stand-in).
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Couchbase.Lite.StandIn;

public enum SqlDialect { Lite, Server }

public interface IDocumentSource
{
    /// <summary>Documents of one collection: scope "_default" for `_.x` and bare names; key = document id.</summary>
    IEnumerable<KeyValuePair<string, JsonObject>> Scan(string scope, string collection);
    /// <summary>Writes a document back (UPDATE, server dialect).</summary>
    void Put(string scope, string collection, string id, JsonObject body);
}

public static class Sqlpp
{
    /// <summary>
    /// Runs a SELECT (or, in the server dialect, an UPDATE). One row = ordered (column, value)
    /// pairs; MISSING values are left out.
    /// </summary>
    public static List<List<KeyValuePair<string, JsonNode?>>> Execute(string statement,
        IReadOnlyDictionary<string, object?> parameters, IDocumentSource source, SqlDialect dialect,
        string defaultScope = "_default")
    {
        var st = new Parser(statement, defaultScope).Statement();
        var run = new Run(st, parameters, source, dialect);
        return st.IsUpdate ? run.Update() : run.Select();
    }

    /// <summary>The collections a statement reads (FROM and JOIN).</summary>
    internal static IEnumerable<string> Collections(string statement) =>
        new Parser(statement, "_default").Statement().Sources.Select(s => s.Collection).Distinct().ToList();

    internal static string Quote(string name) => "`" + name.Replace("`", "``") + "`";

    internal static double Number(JsonNode node) => double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);

    // ---- values: a JSON node, JSON null, or MISSING ----
    internal readonly record struct V(JsonNode? Node, bool Missing)
    {
        public static readonly V Miss = new(null, true);
        public static readonly V Null = new(null, false);
        public static V Of(JsonNode? n) => new(n, false);
        public static V Of(bool b) => new(JsonValue.Create(b), false);
    }

    private static int Rank(V v)
    {
        if (v.Missing) return 0;
        if (v.Node == null) return 1;
        return v.Node.GetValueKind() switch
        {
            JsonValueKind.Null => 1,
            JsonValueKind.False => 2,
            JsonValueKind.True => 3,
            JsonValueKind.Number => 4,
            JsonValueKind.String => 5,
            JsonValueKind.Array => 6,
            _ => 7,
        };
    }

    /// <summary>Collation: MISSING &lt; NULL &lt; false &lt; true &lt; numbers &lt; strings (ordinal) &lt; arrays &lt; objects.</summary>
    internal static int Compare(V a, V b)
    {
        int ra = Rank(a), rb = Rank(b);
        if (ra != rb) return ra.CompareTo(rb);
        switch (ra)
        {
            case 4: return Number(a.Node!).CompareTo(Number(b.Node!));
            case 5: return string.CompareOrdinal(a.Node!.GetValue<string>(), b.Node!.GetValue<string>());
            case 6:
                var x = a.Node!.AsArray(); var y = b.Node!.AsArray();
                for (int i = 0; i < Math.Min(x.Count, y.Count); i++)
                {
                    var c = Compare(Of(x[i]), Of(y[i]));
                    if (c != 0) return c;
                }
                return x.Count.CompareTo(y.Count);
            case 7: return string.CompareOrdinal(a.Node!.ToJsonString(), b.Node!.ToJsonString());
            default: return 0;
        }
    }

    private static V Of(JsonNode? n) => n == null ? V.Null : V.Of(n);

    private static bool Truthy(V v) => Rank(v) switch
    {
        3 => true,
        4 => Number(v.Node!) != 0,
        _ => false,
    };

    /// <summary>Key for equality lookups; null when the value equals nothing (MISSING, NULL).</summary>
    private static string? Key(V v) => Rank(v) switch
    {
        0 or 1 => null,
        4 => "n" + Number(v.Node!).ToString("R", CultureInfo.InvariantCulture),
        _ => "j" + v.Node!.ToJsonString(),
    };

    // ---- syntax ----
    private enum T { Ident, QIdent, Str, Num, Param, Sym, End }
    private readonly record struct Tok(T Kind, string Text);

    private sealed class Source
    {
        public string Scope = "", Collection = "", Alias = "";
        public bool Left;
        public Expr? On;
    }

    private sealed class Item
    {
        public Expr? Expr;  // null = *
        public string? As;
    }

    private sealed class Stmt
    {
        public bool IsUpdate;
        public List<Source> Sources = new();
        public List<Item> Items = new();
        public List<(Expr Path, Expr Value)> Sets = new();
        public Expr? Where;
        public List<Expr> GroupBy = new();
        public List<(Expr Expr, bool Desc)> OrderBy = new();
        public Expr? Limit, Offset;
    }

    private abstract class Expr { }
    private sealed class Lit : Expr { public V Value; }
    private sealed class Param : Expr { public string Name = ""; }
    private sealed class PathE : Expr
    {
        public List<string> Segs = new();
        public bool Star;
        public int Src = -1;        // resolved source
        public string[] Props = Array.Empty<string>();
    }
    private sealed class Call : Expr { public string Name = ""; public List<Expr> Args = new(); }
    private sealed class Prop : Expr { public Expr Target = null!; public string Name = ""; }
    private sealed class Bin : Expr { public string Op = ""; public Expr L = null!, R = null!; }
    private sealed class Not : Expr { public Expr E = null!; }

    private static readonly HashSet<string> Reserved = new(StringComparer.OrdinalIgnoreCase)
    {
        "select", "from", "as", "join", "inner", "left", "outer", "right", "on", "where", "and", "or", "not",
        "group", "by", "order", "asc", "desc", "limit", "offset", "update", "set", "having", "true", "false",
        "null", "missing", "distinct", "unnest", "use", "keys", "returning",
    };

    private sealed class Parser
    {
        private readonly List<Tok> _t = new();
        private int _i;
        private readonly string _defaultScope;

        public Parser(string text, string defaultScope)
        {
            _defaultScope = defaultScope;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (char.IsLetter(c) || c == '_')
                {
                    int s = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    _t.Add(new(T.Ident, text[s..i]));
                }
                else if (char.IsDigit(c))
                {
                    int s = i;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == 'e' || text[i] == 'E')) i++;
                    _t.Add(new(T.Num, text[s..i]));
                }
                else if (c == '$')
                {
                    int s = ++i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    _t.Add(new(T.Param, text[s..i]));
                }
                else if (c == '`' || c == '\'' || c == '"')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= text.Length) throw new FormatException("Unterminated quote in: " + text);
                        if (text[i] == c)
                        {
                            if (i + 1 < text.Length && text[i + 1] == c) { sb.Append(c); i += 2; continue; }
                            i++;
                            break;
                        }
                        if (text[i] == '\\' && c != '`' && i + 1 < text.Length) i++;
                        sb.Append(text[i++]);
                    }
                    _t.Add(new(c == '`' ? T.QIdent : T.Str, sb.ToString()));
                }
                else
                {
                    var two = i + 1 < text.Length ? text.Substring(i, 2) : "";
                    if (two is "<=" or ">=" or "!=" or "<>" or "==") { _t.Add(new(T.Sym, two)); i += 2; }
                    else if ("(),.*=<>;+-".IndexOf(c) >= 0) { _t.Add(new(T.Sym, c.ToString())); i++; }
                    else throw new FormatException($"Unexpected '{c}' in: {text}");
                }
            }
            _t.Add(new(T.End, ""));
        }

        private Tok Peek(int k = 0) => _t[Math.Min(_i + k, _t.Count - 1)];
        private bool IsKw(string kw, int k = 0) => Peek(k) is { Kind: T.Ident } t && t.Text.Equals(kw, StringComparison.OrdinalIgnoreCase);
        private bool IsSym(string s) => Peek() is { Kind: T.Sym } t && t.Text == s;
        private bool AcceptKw(string kw) { if (!IsKw(kw)) return false; _i++; return true; }
        private bool AcceptSym(string s) { if (!IsSym(s)) return false; _i++; return true; }
        private void ExpectKw(string kw) { if (!AcceptKw(kw)) throw Error("expected " + kw.ToUpperInvariant()); }
        private void ExpectSym(string s) { if (!AcceptSym(s)) throw Error($"expected '{s}'"); }
        private FormatException Error(string what) => new($"SQL++: {what} at '{Peek().Text}'");

        private string Name()
        {
            var t = Peek();
            if (t.Kind == T.QIdent || (t.Kind == T.Ident && !Reserved.Contains(t.Text))) { _i++; return t.Text; }
            throw Error("expected a name");
        }

        private bool AtName() => Peek().Kind == T.QIdent || (Peek().Kind == T.Ident && !Reserved.Contains(Peek().Text));

        public Stmt Statement()
        {
            var st = new Stmt();
            if (AcceptKw("update"))
            {
                st.IsUpdate = true;
                st.Sources.Add(SourceRef());
                ExpectKw("set");
                do
                {
                    var path = Primary();
                    ExpectSym("=");
                    st.Sets.Add((path, Expression()));
                } while (AcceptSym(","));
            }
            else
            {
                ExpectKw("select");
                // DISTINCT is accepted but ignored here, so duplicate rows stay; SQL++ removes
                // them.
                AcceptKw("distinct");
                do
                {
                    if (AcceptSym("*")) { st.Items.Add(new Item()); continue; }
                    var item = new Item { Expr = Expression() };
                    if (AcceptKw("as")) item.As = Name();
                    else if (AtName()) item.As = Name();
                    st.Items.Add(item);
                } while (AcceptSym(","));
                ExpectKw("from");
                st.Sources.Add(SourceRef());
                while (true)
                {
                    bool left = false;
                    if (AcceptKw("left")) { left = true; AcceptKw("outer"); }
                    else AcceptKw("inner");
                    if (!AcceptKw("join")) { if (left) throw Error("expected JOIN"); break; }
                    var s = SourceRef();
                    s.Left = left;
                    ExpectKw("on");
                    s.On = Expression();
                    st.Sources.Add(s);
                }
            }
            if (AcceptKw("where")) st.Where = Expression();
            // HAVING is not parsed, so a statement with it fails as unexpected text; SQL++
            // supports it.
            if (AcceptKw("group"))
            {
                ExpectKw("by");
                do st.GroupBy.Add(Expression()); while (AcceptSym(","));
            }
            if (AcceptKw("order"))
            {
                ExpectKw("by");
                do
                {
                    var e = Expression();
                    bool desc = AcceptKw("desc");
                    if (!desc) AcceptKw("asc");
                    st.OrderBy.Add((e, desc));
                } while (AcceptSym(","));
            }
            if (AcceptKw("limit")) st.Limit = Expression();
            if (AcceptKw("offset")) st.Offset = Expression();
            AcceptSym(";");
            if (Peek().Kind != T.End) throw Error("unexpected text");
            return st;
        }

        private Source SourceRef()
        {
            var s = new Source { Scope = _defaultScope, Collection = Name() };
            if (AcceptSym("."))
            {
                s.Scope = s.Collection == "_" ? "_default" : s.Collection;
                s.Collection = Name();
            }
            s.Alias = AcceptKw("as") ? Name() : AtName() ? Name() : s.Collection;
            return s;
        }

        private Expr Expression()
        {
            var e = AndExpr();
            while (AcceptKw("or")) e = new Bin { Op = "or", L = e, R = AndExpr() };
            return e;
        }

        private Expr AndExpr()
        {
            var e = NotExpr();
            while (AcceptKw("and")) e = new Bin { Op = "and", L = e, R = NotExpr() };
            return e;
        }

        private Expr NotExpr() => AcceptKw("not") ? new Not { E = NotExpr() } : Comparison();

        private Expr Comparison()
        {
            var e = Primary();
            // Only the six comparisons are parsed; LIKE, IN, BETWEEN, IS NULL, IS MISSING and
            // arithmetic, which SQL++ has, fail here.
            if (Peek() is { Kind: T.Sym } t && t.Text is "=" or "==" or "!=" or "<>" or "<" or "<=" or ">" or ">=")
            {
                _i++;
                e = new Bin { Op = t.Text == "==" ? "=" : t.Text == "<>" ? "!=" : t.Text, L = e, R = Primary() };
            }
            return e;
        }

        private Expr Primary()
        {
            var t = Peek();
            if (AcceptSym("("))
            {
                var e = Expression();
                ExpectSym(")");
                return e;
            }
            if (AcceptSym("-"))
            {
                var n = Peek();
                if (n.Kind != T.Num) throw Error("expected a number");
                _i++;
                return new Lit { Value = V.Of(JsonValue.Create(-double.Parse(n.Text, CultureInfo.InvariantCulture))) };
            }
            switch (t.Kind)
            {
                case T.Str: _i++; return new Lit { Value = V.Of(JsonValue.Create(t.Text)) };
                case T.Num:
                    _i++;
                    return new Lit
                    {
                        Value = long.TryParse(t.Text, NumberStyles.None, CultureInfo.InvariantCulture, out var l)
                            ? V.Of(JsonValue.Create(l)) : V.Of(JsonValue.Create(double.Parse(t.Text, CultureInfo.InvariantCulture)))
                    };
                case T.Param: _i++; return new Param { Name = t.Text };
            }
            if (AcceptKw("true")) return new Lit { Value = V.Of(true) };
            if (AcceptKw("false")) return new Lit { Value = V.Of(false) };
            if (AcceptKw("null")) return new Lit { Value = V.Null };
            if (AcceptKw("missing")) return new Lit { Value = V.Miss };
            if (t.Kind == T.Ident && Peek(1) is { Kind: T.Sym, Text: "(" })
            {
                _i += 2;
                var call = new Call { Name = t.Text.ToLowerInvariant() };
                if (!AcceptSym(")"))
                {
                    do call.Args.Add(AcceptSym("*") ? new Lit { Value = V.Of(true) } : Expression()); while (AcceptSym(","));
                    ExpectSym(")");
                }
                Expr e = call;
                while (AcceptSym(".")) e = new Prop { Target = e, Name = Member() };
                return e;
            }
            var path = new PathE();
            path.Segs.Add(Name());
            while (AcceptSym("."))
            {
                if (AcceptSym("*")) { path.Star = true; break; }
                path.Segs.Add(Member());
            }
            return path;
        }

        // After a dot any word is a property name.
        private string Member()
        {
            var t = Peek();
            if (t.Kind is T.Ident or T.QIdent) { _i++; return t.Text; }
            throw Error("expected a property name");
        }
    }

    // ---- evaluation ----
    private sealed class Row
    {
        public JsonObject?[] Docs = null!;
        public string?[] Ids = null!;
    }

    private sealed class Run
    {
        private readonly Stmt _st;
        private readonly IReadOnlyDictionary<string, object?> _params;
        private readonly IDocumentSource _source;
        private readonly SqlDialect _dialect;
        private List<Row>? _group;  // rows of the group being projected (aggregates)

        public Run(Stmt st, IReadOnlyDictionary<string, object?> ps, IDocumentSource source, SqlDialect dialect)
        {
            _st = st; _params = ps; _source = source; _dialect = dialect;
        }

        private List<KeyValuePair<string, JsonObject>> Docs(Source s) => _source.Scan(s.Scope, s.Collection).ToList();

        private List<Row> Rows()
        {
            var n = _st.Sources.Count;
            var rows = Docs(_st.Sources[0]).Select(d =>
            {
                var r = new Row { Docs = new JsonObject?[n], Ids = new string?[n] };
                r.Docs[0] = d.Value; r.Ids[0] = d.Key;
                return r;
            }).ToList();
            for (int i = 1; i < n; i++)
            {
                var src = _st.Sources[i];
                var docs = Docs(src);
                // An equality with this source on one side is looked up in a hash of its documents.
                Expr? mine = null, other = null;
                if (src.On is Bin { Op: "=" } eq)
                {
                    if (Only(eq.L, i) && Before(eq.R, i)) { mine = eq.L; other = eq.R; }
                    else if (Only(eq.R, i) && Before(eq.L, i)) { mine = eq.R; other = eq.L; }
                }
                Dictionary<string, List<KeyValuePair<string, JsonObject>>>? index = null;
                if (mine != null)
                {
                    index = new();
                    var probe = new Row { Docs = new JsonObject?[n], Ids = new string?[n] };
                    foreach (var d in docs)
                    {
                        probe.Docs[i] = d.Value; probe.Ids[i] = d.Key;
                        var k = Key(Eval(mine, probe));
                        if (k == null) continue;
                        if (!index.TryGetValue(k, out var list)) index[k] = list = new();
                        list.Add(d);
                    }
                }
                var next = new List<Row>();
                foreach (var r in rows)
                {
                    IEnumerable<KeyValuePair<string, JsonObject>> candidates = docs;
                    if (index != null)
                    {
                        var k = Key(Eval(other!, r));
                        candidates = k != null && index.TryGetValue(k, out var l) ? l : Enumerable.Empty<KeyValuePair<string, JsonObject>>();
                    }
                    bool matched = false;
                    foreach (var d in candidates)
                    {
                        var c = new Row { Docs = (JsonObject?[])r.Docs.Clone(), Ids = (string?[])r.Ids.Clone() };
                        c.Docs[i] = d.Value; c.Ids[i] = d.Key;
                        if (index == null && !Truthy(Eval(src.On!, c))) continue;
                        matched = true;
                        next.Add(c);
                    }
                    if (!matched && src.Left) next.Add(r);
                }
                rows = next;
            }
            if (_st.Where != null) rows = rows.Where(r => Truthy(Eval(_st.Where, r))).ToList();
            return rows;
        }

        private bool Only(Expr e, int src) { Resolve(e); return e is PathE { Src: var s } && s == src; }
        private bool Before(Expr e, int src) => Sources(e).All(s => s < src);

        private IEnumerable<int> Sources(Expr e)
        {
            Resolve(e);
            return e switch
            {
                PathE p => new[] { p.Src },
                Bin b => Sources(b.L).Concat(Sources(b.R)),
                Not n => Sources(n.E),
                Call c => c.Args.SelectMany(Sources),
                Prop p => Sources(p.Target),
                _ => Enumerable.Empty<int>(),
            };
        }

        /// <summary>
        /// A path starts with a source alias (matched without regard to case); else, with a single
        /// source, it is a property path of that source.
        /// </summary>
        private void Resolve(Expr e)
        {
            if (e is not PathE { Src: -1 } p) return;
            var i = _st.Sources.FindIndex(s => s.Alias.Equals(p.Segs[0], StringComparison.OrdinalIgnoreCase));
            if (i >= 0) { p.Src = i; p.Props = p.Segs.Skip(1).ToArray(); return; }
            if (_st.Sources.Count == 1) { p.Src = 0; p.Props = p.Segs.ToArray(); return; }
            throw new InvalidOperationException($"SQL++: property '{string.Join(".", p.Segs)}' does not begin with a declared alias");
        }

        private V Eval(Expr e, Row r)
        {
            switch (e)
            {
                case Lit l: return l.Value;
                case Param p:
                    if (!_params.TryGetValue(p.Name, out var pv)) return V.Miss;
                    return pv switch
                    {
                        null => V.Null,
                        JsonNode n => V.Of(n.DeepClone()),
                        string s => V.Of(JsonValue.Create(s)),
                        _ => Of(JsonSerializer.SerializeToNode(pv)),
                    };
                case PathE path:
                    Resolve(path);
                    JsonNode? cur = r.Docs[path.Src];
                    if (cur == null) return V.Miss;
                    foreach (var prop in path.Props)
                    {
                        if (cur is not JsonObject o || !o.TryGetPropertyValue(prop, out var child)) return V.Miss;
                        if (child == null) return V.Null;
                        cur = child;
                    }
                    return V.Of(cur);
                case Prop pr:
                    var t = Eval(pr.Target, r);
                    if (t.Node is not JsonObject to || !to.TryGetPropertyValue(pr.Name, out var pc)) return V.Miss;
                    return Of(pc);
                case Not n:
                    var v = Eval(n.E, r);
                    return Rank(v) <= 1 ? v : V.Of(!Truthy(v));
                // AND and OR always give true or false here; SQL++ gives NULL or MISSING when an
                // operand is unknown, so NOT over them can differ.
                case Bin b when b.Op == "and": return V.Of(Truthy(Eval(b.L, r)) && Truthy(Eval(b.R, r)));
                case Bin b when b.Op == "or": return V.Of(Truthy(Eval(b.L, r)) || Truthy(Eval(b.R, r)));
                case Bin b:
                    var x = Eval(b.L, r); var y = Eval(b.R, r);
                    if (x.Missing || y.Missing) return V.Miss;
                    if (Rank(x) == 1 || Rank(y) == 1) return V.Null;
                    var c = Compare(x, y);
                    return V.Of(b.Op switch
                    {
                        "=" => c == 0,
                        "!=" => c != 0,
                        "<" => c < 0,
                        "<=" => c <= 0,
                        ">" => c > 0,
                        _ => c >= 0,
                    });
                case Call call: return CallFn(call, r);
            }
            throw new InvalidOperationException("SQL++: cannot evaluate " + e.GetType().Name);
        }

        private V CallFn(Call call, Row r)
        {
            switch (call.Name)
            {
                case "sum":
                    double sum = 0; bool any = false, integral = true;
                    foreach (var gr in _group ?? new List<Row> { r })
                    {
                        var v = Eval(call.Args[0], gr);
                        if (Rank(v) != 4) continue;
                        var d = Number(v.Node!);
                        any = true; sum += d; integral &= d == Math.Floor(d);
                    }
                    if (!any) return V.Null;
                    return V.Of(integral && Math.Abs(sum) < 9e15 ? JsonValue.Create((long)sum) : JsonValue.Create(sum));
                case "meta":
                    int src = 0;
                    if (call.Args.Count > 0)
                    {
                        Resolve(call.Args[0]);
                        if (call.Args[0] is not PathE { Props.Length: 0 } p) throw new InvalidOperationException("SQL++: META takes an alias");
                        src = p.Src;
                    }
                    if (r.Docs[src] == null) return V.Miss;
                    // META() here carries only id; Couchbase Lite and Server also give fields such
                    // as expiration.
                    return V.Of(new JsonObject { ["id"] = r.Ids[src] });
            }
            // Only SUM and META exist here; other SQL++ functions such as COUNT or LOWER throw.
            throw new InvalidOperationException($"SQL++: function {call.Name}() is not supported");
        }

        private static bool HasAggregate(Expr? e) => e switch
        {
            Call { Name: "sum" } => true,
            Call c => c.Args.Any(HasAggregate),
            Bin b => HasAggregate(b.L) || HasAggregate(b.R),
            Not n => HasAggregate(n.E),
            Prop p => HasAggregate(p.Target),
            _ => false,
        };

        public List<List<KeyValuePair<string, JsonNode?>>> Select()
        {
            var rows = Rows();
            // Each output unit: its first row (for plain columns) and the rows of its group.
            List<(Row First, List<Row>? Group)> units;
            if (_st.GroupBy.Count > 0 || _st.Items.Any(i => HasAggregate(i.Expr)))
            {
                // With no rows this yields no units, so SELECT SUM(x) over nothing returns no row;
                // SQL++ returns one row holding NULL.
                units = rows.GroupBy(r => string.Join("\u0001", _st.GroupBy.Select(g => Key(Eval(g, r)) ?? (Eval(g, r).Missing ? "m" : "n"))))
                    .Select(g => (g.First(), (List<Row>?)g.ToList())).ToList();
            }
            else units = rows.Select(r => (r, (List<Row>?)null)).ToList();

            if (_st.OrderBy.Count > 0)
            {
                var keyed = units.Select(u => (u, keys: _st.OrderBy.Select(o => WithGroup(u.Group, () => Eval(o.Expr, u.First))).ToArray())).ToList();
                var sorted = keyed.OrderBy(k => k.keys, Comparer<V[]>.Create((a, b) =>
                {
                    for (int i = 0; i < a.Length; i++)
                    {
                        var c = Compare(a[i], b[i]);
                        if (c != 0) return _st.OrderBy[i].Desc ? -c : c;
                    }
                    return 0;
                }));
                units = sorted.Select(k => k.u).ToList();
            }
            IEnumerable<(Row First, List<Row>? Group)> result = units;
            if (_st.Offset != null) result = result.Skip((int)Number(Eval(_st.Offset, new Row()).Node!));
            if (_st.Limit != null) result = result.Take((int)Number(Eval(_st.Limit, new Row()).Node!));
            return result.Select(u => WithGroup(u.Group, () => Project(u.First))).ToList();
        }

        private TR WithGroup<TR>(List<Row>? group, Func<TR> f)
        {
            _group = group;
            try { return f(); } finally { _group = null; }
        }

        private List<KeyValuePair<string, JsonNode?>> Project(Row r)
        {
            var cols = new List<KeyValuePair<string, JsonNode?>>();
            void Add(string name, V v)
            {
                if (v.Missing) return;
                cols.RemoveAll(c => c.Key == name);
                cols.Add(new(name, v.Node?.DeepClone()));
            }
            int n = 0;
            foreach (var item in _st.Items)
            {
                n++;
                if (item.Expr == null)
                {
                    for (int i = 0; i < _st.Sources.Count; i++)
                        if (r.Docs[i] != null) Add(_st.Sources[i].Alias, V.Of(r.Docs[i]));
                    continue;
                }
                var v = Eval(item.Expr, r);
                if (item.Expr is PathE { Star: true } star && item.As == null)
                {
                    // x.* : the server flattens the object into the row; Couchbase Lite names the column x.
                    if (_dialect == SqlDialect.Server)
                    {
                        if (v.Node is JsonObject o) foreach (var (k, val) in o) Add(k, Of(val));
                        continue;
                    }
                    Add(star.Segs[^1], v);
                    continue;
                }
                var name = item.As ?? item.Expr switch
                {
                    PathE p => p.Segs[^1],
                    Prop p => p.Name,
                    _ => "$" + n,
                };
                Add(name, v);
            }
            return cols;
        }

        public List<List<KeyValuePair<string, JsonNode?>>> Update()
        {
            if (_dialect != SqlDialect.Server) throw new InvalidOperationException("SQL++: UPDATE is not supported here");
            var src = _st.Sources[0];
            foreach (var r in Rows())
            {
                var body = (JsonObject)r.Docs[0]!.DeepClone();
                foreach (var (pathE, valueE) in _st.Sets)
                {
                    Resolve(pathE);
                    if (pathE is not PathE { Src: 0, Props.Length: > 0 } path) throw new InvalidOperationException("SQL++: SET needs a property path");
                    var value = Eval(valueE, r);
                    var target = body;
                    foreach (var prop in path.Props[..^1])
                    {
                        if (target[prop] is not JsonObject child) target[prop] = child = new JsonObject();
                        target = child;
                    }
                    if (value.Missing) target.Remove(path.Props[^1]);
                    else target[path.Props[^1]] = value.Node?.DeepClone();
                }
                _source.Put(src.Scope, src.Collection, r.Ids[0]!, body);
            }
            return new();
        }
    }
}
