// A stand-in for the CORE server (see README.md): the queries of Data/Query and Data/GetData
// over the records it keeps in memory, as ../shared/core-api.md describes them.
using System.Globalization;
using CORE.Enums;
using CORE.Repositories;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DataRequestFilter = CORE.Support.CoreConnectionV8.DataRequestFilter;

namespace CoreServer;

public static class RecordQuery
{
    public static QueryResult Run(IEnumerable<JObject> records, DataRequestFilter request)
    {
        var found = records.Where(r => request.Filters.All(f => Matches(r, f)));
        if (!string.IsNullOrEmpty(request.GlobalSearchValue))
            found = found.Where(r => r.Properties().Any(p => Contains(Text(p.Value), request.GlobalSearchValue)));

        IOrderedEnumerable<JObject> ordered = null;
        foreach (var order in request.Ordering ?? new List<QueryOrderingInfo>())
        {
            var descending = string.Equals(order.Direction, "DESC", StringComparison.OrdinalIgnoreCase);
            Func<JObject, JToken> field = r => Field(r, order.FieldName);
            var comparer = Comparer<JToken>.Create((a, b) => Compare(a, b));
            ordered = ordered == null
                ? (descending ? found.OrderByDescending(field, comparer) : found.OrderBy(field, comparer))
                : (descending ? ordered.ThenByDescending(field, comparer) : ordered.ThenBy(field, comparer));
        }
        var list = (ordered ?? found).ToList();

        if (request.GroupBy != null && request.GroupBy.Count > 0)
            list = list.GroupBy(r => string.Join("\u0001", request.GroupBy.Select(g => Text(Field(r, g))?.ToLowerInvariant())))
                .Select(g => g.First()).ToList();

        var result = new QueryResult { TotalItems = list.Count, PageNumber = Math.Max(request.PageNumber, 1) };
        if (request.NumberPerPage > 0)
        {
            result.IsPaged = true;
            list = list.Skip((result.PageNumber - 1) * request.NumberPerPage).Take(request.NumberPerPage).ToList();
        }
        result.Data = list;
        return result;
    }

    public static JToken Field(JObject record, string name) => record.GetValue(name ?? "", StringComparison.OrdinalIgnoreCase);

    public static bool Matches(JObject record, QueryFieldFilterInfo filter)
    {
        if (filter.OrFilter != null && Matches(record, filter.OrFilter)) return true;

        var field = Field(record, filter.FieldName);
        var values = filter.Values ?? new List<object>();
        var first = values.FirstOrDefault();
        switch (filter.Operator)
        {
            case FilterOperators.None:
            case FilterOperators.Equals: return Compare(field, first) == 0;
            case FilterOperators.NotEqual: return Compare(field, first) != 0;
            case FilterOperators.Contains: return Contains(Text(field), Text(first));
            case FilterOperators.DoesNotContain: return !Contains(Text(field), Text(first));
            case FilterOperators.IsNull: return string.IsNullOrEmpty(Text(field));
            case FilterOperators.IsNotNull: return !string.IsNullOrEmpty(Text(field));
            case FilterOperators.Between: return values.Count > 1 && Compare(field, values[0]) >= 0 && Compare(field, values[1]) <= 0;
            case FilterOperators.StartWith: return Text(field)?.StartsWith(Text(first) ?? "", StringComparison.OrdinalIgnoreCase) == true;
            case FilterOperators.EndWith: return Text(field)?.EndsWith(Text(first) ?? "", StringComparison.OrdinalIgnoreCase) == true;
            case FilterOperators.Greater: return Text(field) != null && Compare(field, first) > 0;
            case FilterOperators.GreaterEquals: return Text(field) != null && Compare(field, first) >= 0;
            case FilterOperators.Less: return Text(field) != null && Compare(field, first) < 0;
            case FilterOperators.LessEquals: return Text(field) != null && Compare(field, first) <= 0;
            case FilterOperators.Includes: return values.Any(v => Compare(field, v) == 0);
            case FilterOperators.IncludesString: return values.Any(v => Contains(Text(field), Text(v)));
            default: return false;
        }
    }

    /// <summary>
    /// Numbers when both sides are numbers, dates when both are dates, else text ignoring case;
    /// a missing value comes first.
    /// </summary>
    public static int Compare(object x, object y)
    {
        string a = Text(x), b = Text(y);
        if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
        if (double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out var m)
            && double.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
            return m.CompareTo(n);
        var styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
        if (DateTime.TryParse(a, CultureInfo.InvariantCulture, styles, out var d)
            && DateTime.TryParse(b, CultureInfo.InvariantCulture, styles, out var e))
            return d.CompareTo(e);
        return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The text of a stored value or of a filter value; null for a missing one.
    /// </summary>
    public static string Text(object value)
    {
        switch (value)
        {
            case null: return null;
            case JValue { Type: JTokenType.Null or JTokenType.Undefined }: return null;
            case JValue v: return Convert.ToString(v.Value, CultureInfo.InvariantCulture);
            case JToken t: return t.ToString(Formatting.None);
            default: return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    private static bool Contains(string text, string part) =>
        text != null && text.Contains(part ?? "", StringComparison.OrdinalIgnoreCase);
}
