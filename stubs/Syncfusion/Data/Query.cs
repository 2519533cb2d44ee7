// Stand-in for Syncfusion.Blazor.Data's query types (Query, WhereFilter): filters that are
// evaluated for real against the records of a data source (field paths such as "Employee.EmployeeName" included).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Syncfusion.Blazor.Data
{
    /// <summary>A filter on one field ("equal", "contains", "greaterThan"... matched case-insensitively), or an
    /// And/Or of several filters.</summary>
    public class WhereFilter
    {
        public string Field { get; set; }
        public string Operator { get; set; }
        public object value { get; set; }
        public bool IgnoreCase { get; set; }
        public bool IgnoreAccent { get; set; }
        internal string Condition { get; set; }
        internal bool IsComplex { get; set; }
        internal List<WhereFilter> predicates { get; set; } = new();

        public static WhereFilter And(List<WhereFilter> predicates) => new() { IsComplex = true, Condition = "and", predicates = predicates.ToList() };
        public static WhereFilter Or(List<WhereFilter> predicates) => new() { IsComplex = true, Condition = "or", predicates = predicates.ToList() };

        /// <summary>True when the record satisfies this filter.</summary>
        internal bool Matches(object record)
        {
            if (IsComplex)
            {
                if (predicates.Count == 0) return true;
                return string.Equals(Condition, "or", StringComparison.OrdinalIgnoreCase)
                    ? predicates.Any(p => p.Matches(record))
                    : predicates.All(p => p.Matches(record));
            }
            return DataOperations.Compare(DataOperations.GetValue(record, Field), Operator, value, IgnoreCase, IgnoreAccent);
        }
    }

    /// <summary>The filters and search a grid or dropdown applies to its data source: <see cref="Apply{T}"/> gives the
    /// records of a source that satisfy every Where and the Search.</summary>
    public class Query
    {
        readonly List<WhereFilter> filters = new();
        string searchKey, searchOperator = "contains";
        string[] searchFields;
        bool searchIgnoreCase = true;

        public Query Where(WhereFilter predicate)
        {
            if (predicate != null) filters.Add(predicate);
            return this;
        }

        public Query Where(string fieldName, string @operator, object value, bool ignoreCase = false, bool ignoreAccent = false)
            => Where(new WhereFilter { Field = fieldName, Operator = @operator, value = value, IgnoreCase = ignoreCase, IgnoreAccent = ignoreAccent });

        /// <summary>Keeps the records where any of the fields matches the key with the operator.</summary>
        public Query Search(string searchKey, string[] fieldNames, string @operator = "contains", bool ignoreCase = true)
        {
            this.searchKey = searchKey;
            searchFields = fieldNames;
            searchOperator = @operator ?? "contains";
            searchIgnoreCase = ignoreCase;
            return this;
        }

        public IEnumerable<T> Apply<T>(IEnumerable<T> source)
        {
            if (source == null) return Enumerable.Empty<T>();
            IEnumerable<T> result = source;
            foreach (var filter in filters.ToList()) result = result.Where(r => filter.Matches(r));
            if (!string.IsNullOrEmpty(searchKey) && searchFields?.Length > 0)
            {
                var key = searchKey; var fields = searchFields; var op = searchOperator; var ic = searchIgnoreCase;
                result = result.Where(r => fields.Any(f => DataOperations.Compare(DataOperations.ToText(DataOperations.GetValue(r, f)), op, key, ic, false)));
            }
            return result;
        }
    }

    /// <summary>Field access and comparisons shared by Query and the grid.</summary>
    public static class DataOperations
    {
        /// <summary>The value at a property path ("Employee.EmployeeName"); null when a step is missing.</summary>
        public static object GetValue(object record, string path)
        {
            if (record == null || string.IsNullOrEmpty(path)) return null;
            object current = record;
            foreach (var part in path.Split('.'))
            {
                if (current == null) return null;
                if (current is IDictionary<string, object> dict)
                {
                    var key = dict.Keys.FirstOrDefault(k => string.Equals(k, part, StringComparison.OrdinalIgnoreCase));
                    current = key == null ? null : dict[key];
                    continue;
                }
                var type = current.GetType();
                var prop = type.GetProperty(part) ?? type.GetProperties().FirstOrDefault(p => string.Equals(p.Name, part, StringComparison.OrdinalIgnoreCase));
                if (prop != null) { current = prop.GetIndexParameters().Length == 0 ? prop.GetValue(current) : null; continue; }
                var field = type.GetField(part) ?? type.GetFields().FirstOrDefault(f => string.Equals(f.Name, part, StringComparison.OrdinalIgnoreCase));
                current = field?.GetValue(current);
            }
            return current;
        }

        public static string ToText(object value) => value switch
        {
            null => null,
            IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
            _ => value.ToString()
        };

        static string Fold(string s, bool ignoreCase, bool ignoreAccent)
        {
            if (s == null) return null;
            if (ignoreAccent)
            {
                var d = s.Normalize(System.Text.NormalizationForm.FormD);
                s = new string(d.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
            }
            return ignoreCase ? s.ToLowerInvariant() : s;
        }

        static bool IsNumber(object v) => v is byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal;

        /// <summary>Orders two values of a field: numbers, dates and strings by their natural order; null first.</summary>
        internal static int CompareValues(object a, object b, bool ignoreCase = false)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (IsNumber(a) && IsNumber(b)) return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            if (a is DateTime or DateTimeOffset && b is DateTime or DateTimeOffset) return ToOffset(a).CompareTo(ToOffset(b));
            if (a is string sa && b is not string && b is IConvertible && TryConvert(sa, b, out var ca)) return CompareValues(ca, b, ignoreCase);
            if (b is string sb && a is not string && a is IConvertible && TryConvert(sb, a, out var cb)) return CompareValues(a, cb, ignoreCase);
            if (a.GetType() == b.GetType() && a is IComparable cmp && a is not string) return cmp.CompareTo(b);
            return string.Compare(ToText(a), ToText(b), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        static DateTimeOffset ToOffset(object v) => v is DateTimeOffset o ? o : new DateTimeOffset((DateTime)v);

        static bool TryConvert(string text, object like, out object converted)
        {
            converted = null;
            try
            {
                if (IsNumber(like) && decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var d)) converted = d;
                else if (like is DateTime or DateTimeOffset && DateTimeOffset.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out var o)) converted = o;
                else if (like is bool && bool.TryParse(text, out var b)) converted = b;
            }
            catch (FormatException) { }
            return converted != null;
        }

        /// <summary>Applies a filter operator ("equal", "notEqual", "contains", "startsWith", "endsWith", "greaterThan",
        /// "greaterThanOrEqual", "lessThan", "lessThanOrEqual"; case-insensitive names) to a field value.</summary>
        internal static bool Compare(object fieldValue, string op, object filterValue, bool ignoreCase, bool ignoreAccent)
        {
            switch ((op ?? "equal").ToLowerInvariant())
            {
                case "contains":
                case "startswith":
                case "endswith":
                case "doesnotcontain":
                {
                    if (fieldValue == null || filterValue == null) return op.Equals("doesnotcontain", StringComparison.OrdinalIgnoreCase);
                    var text = Fold(ToText(fieldValue), ignoreCase, ignoreAccent);
                    var key = Fold(ToText(filterValue), ignoreCase, ignoreAccent);
                    return op.ToLowerInvariant() switch
                    {
                        "contains" => text.Contains(key, StringComparison.Ordinal),
                        "startswith" => text.StartsWith(key, StringComparison.Ordinal),
                        "endswith" => text.EndsWith(key, StringComparison.Ordinal),
                        _ => !text.Contains(key, StringComparison.Ordinal)
                    };
                }
                case "equal":
                case "equals":
                    return AreEqual(fieldValue, filterValue, ignoreCase, ignoreAccent);
                case "notequal":
                    return !AreEqual(fieldValue, filterValue, ignoreCase, ignoreAccent);
                case "greaterthan":
                    return fieldValue != null && filterValue != null && CompareValues(fieldValue, filterValue, ignoreCase) > 0;
                case "greaterthanorequal":
                    return fieldValue != null && filterValue != null && CompareValues(fieldValue, filterValue, ignoreCase) >= 0;
                case "lessthan":
                    return fieldValue != null && filterValue != null && CompareValues(fieldValue, filterValue, ignoreCase) < 0;
                case "lessthanorequal":
                    return fieldValue != null && filterValue != null && CompareValues(fieldValue, filterValue, ignoreCase) <= 0;
                // Operators beyond the ones listed, such as "isnull", "isempty" or "like", throw
                // in this stub, though Syncfusion's data layer accepts them.
                default:
                    throw new NotSupportedException($"Filter operator '{op}' is not supported.");
            }
        }

        static bool AreEqual(object a, object b, bool ignoreCase, bool ignoreAccent)
        {
            if (a == null || b == null) return a == null && b == null;
            if (a is string || b is string)
            {
                if (a is string && b is string || !(IsNumber(a) || IsNumber(b) || a is DateTime or DateTimeOffset || b is DateTime or DateTimeOffset))
                    return Fold(ToText(a), ignoreCase, ignoreAccent) == Fold(ToText(b), ignoreCase, ignoreAccent);
            }
            return CompareValues(a, b, ignoreCase) == 0;
        }
    }
}
