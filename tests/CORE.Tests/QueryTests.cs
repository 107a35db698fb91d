/*
 * Checks the query calls of CoreConnectionV8 against the shared stub server: field filters,
 * combined and OR filters, ordering, paging, grouping, counts, global search and unique-value
 * checks. Samples writes five records into a repository with a GUID name, so each test queries
 * only its own data. Names reads the Name field back out of a QueryResult. When no ordering is
 * given, the expected lists follow the order in which the samples were written.
 */
using CORE.Enums;
using CORE.Repositories;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CORE.Tests;

[Collection("core server")]
public class QueryTests(CoreServerFixture server)
{
    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own connection.
    /// </summary>
    private readonly Support.CoreConnectionV8 _core = server.Connect();

    /// <summary>
    /// A repository of its own, holding five samples.
    /// </summary>
    private string Samples(string prefix = "Samples")
    {
        var repo = prefix + Guid.NewGuid().ToString("N");
        // Counts are 30, 5, 12, 40 and 21, and the cities run Albany, Troy, Albany, Utica, Troy;
        // the expected results below follow from these values.
        var rows = new[] { ("Ann", "Albany", 30, "2026-01-05"), ("Bob", "Troy", 5, "2026-02-10"), ("Cy", "Albany", 12, "2026-03-15"), ("Di", "Utica", 40, "2026-04-20"), ("Ed", "Troy", 21, "2026-05-25") };
        foreach (var (name, city, count, taken) in rows)
            _core.Upsert(repo, new JObject { ["Key"] = "", ["Name"] = name, ["City"] = city, ["Count"] = count, ["Taken"] = DateTime.Parse(taken + "T00:00:00Z").ToUniversalTime() }, false);
        return repo;
    }

    private List<string> Names(QueryResult result) => result.Data.Select(d => JObject.FromObject(d)["Name"].Value<string>()).ToList();

    private List<string> Find(string repo, params QueryFieldFilterInfo[] filters) => Names(_core.Query(repo, filters.ToList()));

    private static QueryFieldFilterInfo Filter(string field, FilterOperators op, params object[] values) =>
        new() { FieldName = field, Operator = op, Values = values.ToList() };

    [Fact]
    public void FiltersSelectTheMatchingRecords()
    {
        var repo = Samples();
        // The field name and value are both in lower case yet match both Albany rows, so equality
        // ignores case.
        Assert.Equal(new[] { "Ann", "Cy" }, Find(repo, Filter("city", FilterOperators.None, "albany")));
        Assert.Equal(new[] { "Bob" }, Find(repo, QueryFieldFilterInfo.EqualsValue("Count", 5)));
        Assert.Equal(new[] { "Bob", "Ed" }, Find(repo, QueryFieldFilterInfo.Contains("City", "RO")));
        // Between is inclusive at both ends, so counts 5, 12 and 21 are kept.
        Assert.Equal(new[] { "Bob", "Cy", "Ed" }, Find(repo, Filter("Count", FilterOperators.Between, 5, 21)));
        Assert.Equal(new[] { "Bob", "Cy" }, Find(repo, QueryFieldFilterInfo.BetweenDates("Taken", new DateTime(2026, 2, 10, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 3, 31, 0, 0, 0, DateTimeKind.Utc))));
        // A value that matches nothing is ignored, and the results keep the written order rather
        // than the order of the list.
        Assert.Equal(new[] { "Ann", "Di" }, Find(repo, QueryFieldFilterInfo.InValues("Name", new List<object> { "Di", "Ann", "Zed" })));
        // All filters must match: a count of 12 or more keeps four records, and excluding Troy
        // drops the one with 21.
        Assert.Equal(new[] { "Ann", "Cy", "Di" }, Find(repo, QueryFieldFilterInfo.GreaterThanOrEqualsValue("Count", 12), Filter("City", FilterOperators.NotEqual, "Troy")));

        var either = QueryFieldFilterInfo.EqualsValue("City", "Utica");
        // OrFilter widens the filter it is attached to: Utica or a count of at most 5 gives two
        // records.
        either.OrFilter = QueryFieldFilterInfo.LessThanOrEqualsValue("Count", 5);
        Assert.Equal(new[] { "Bob", "Di" }, Find(repo, either));
    }

    /// <summary>
    /// Makes the conversion step of Query fail with two causes at once.
    /// </summary>
    private class SeveralFailures(string url) : Support.CoreConnectionV8(url, "admin", "admin-pass")
    {
        public override DataRequestFilter ConvertToDataRequestFilter(QueryFilterInfo query) =>
            throw new AggregateException(new InvalidOperationException("first"), new InvalidOperationException("second"));
    }

    [Fact]
    public void AFailureWithSeveralCausesIsHandedOnWithoutHanging()
    {
        var query = Task.Run(() => new SeveralFailures(server.Url).Query("Facility", "Name", "North Lab"));
        // If the query hangs, Wait with a timeout returns false instead of throwing, so
        // Assert.Throws fails rather than blocking the run; the message of the first cause must
        // come through.
        var failure = Assert.Throws<AggregateException>(() => query.Wait(TimeSpan.FromSeconds(5)));
        Assert.Equal("first", failure.InnerException.Message);
    }

    [Fact]
    public void QueriesAreOrderedPagedAndCounted()
    {
        var repo = Samples();
        var filter = new QueryFilterInfo { ResourceName = repo, PageNumber = 2, NumberPerPage = 2 };
        // Sorted by city and then by count descending, the order is 30, 12 (Albany), 21, 5 (Troy),
        // 40 (Utica). The second page of two therefore holds the Troy records.
        filter.Ordering.Add(QueryOrderingInfo.AcendingOrder("City"));
        filter.Ordering.Add(QueryOrderingInfo.DecendingOrder("Count"));

        var page = _core.Query(filter);
        Assert.Equal(5, page.TotalItems);
        Assert.True(page.IsPaged);
        Assert.Equal(new[] { "Ed", "Bob" }, Names(page));

        // Page number 0 is expected to give the first page.
        filter.PageNumber = 0;
        Assert.Equal(new[] { "Ann", "Cy" }, Names(_core.Query(filter)));
        filter.GroupBy.Add("City");
        // Grouping by city makes TotalItems count the three groups instead of the five records.
        Assert.Equal(3, _core.Query(filter).TotalItems);

        Assert.Equal(2, _core.Count(repo, new List<QueryFieldFilterInfo> { QueryFieldFilterInfo.EqualsValue("City", "Troy") }));
    }

    [Fact]
    public void GlobalSearchKeepsRecordsWithAnyFieldContainingIt()
    {
        var repo = Samples();
        // Global search matches part of any field and ignores case.
        Assert.Equal(new[] { "Di" }, Names(_core.Query(new QueryFilterInfo { ResourceName = repo, GlobalSearchValue = "UTI" })));
        Assert.Equal(new[] { "Bob", "Ed" }, Names(_core.Query(new QueryFilterInfo { ResourceName = repo, GlobalSearchValue = "troy" })));
    }

    [Fact]
    public void AStaticDataKeyIsQueriedThroughGetData()
    {
        var repo = Samples("StaticData");
        Assert.Equal(new[] { "Bob", "Ed" }, Find(repo, QueryFieldFilterInfo.EqualsValue("City", "Troy")));
        Assert.Equal(new[] { "Ann" }, Names(_core.GetData(repo, new List<QueryFieldFilterInfo> { QueryFieldFilterInfo.EqualsValue("Name", "Ann") })));
    }

    [Fact]
    public void IsUniqueValueLooksAtTheOtherRecords()
    {
        var repo = Samples();
        var ann = _core.FirstOrDefault<JObject>(repo, "Name", "Ann");
        // With a different record's key and a value in different case, the existing record counts
        // as a clash.
        Assert.False(_core.IsUniqueValue(repo, "Name", "ann", "ANY-OTHER-KEY"));
        Assert.True(_core.IsUniqueValue(repo, "Name", "Zed", null));
        // Passing the record's own key excludes that record, so its own value counts as unique.
        Assert.True(_core.IsUniqueValue(repo, "Name", "Ann", ann["Key"].Value<string>()));
    }
}
