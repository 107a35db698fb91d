/*
 * Checks the JSON file and cloning helpers of FileStorage, along with the JObject and time-zone
 * extensions. Files are written under GUID-named paths so runs don't collide. The dump and load
 * tests use the real file system beside the library.
 */
using CORE.Repositories;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CORE.Tests;

public class FileStorageTests
{
    [Fact]
    public void DumpAndLoadARelativePathBesideTheLibrary()
    {
        var relative = Path.Combine("storage-" + Guid.NewGuid().ToString("N"), "facility.json");
        var facility = new FacilityInfo { Key = "fid1", Name = "North Lab", Stamp = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc) };

        // A relative path is resolved against the folder of the FileStorage assembly, and the
        // GUID-named subfolder that doesn't exist yet gets created.
        FileStorage.DumpToFile(relative, facility);

        var besideDll = Path.Combine(Path.GetDirectoryName(typeof(FileStorage).Assembly.Location), relative);
        Assert.True(File.Exists(besideDll));
        var loaded = FileStorage.LoadFromFile<FacilityInfo>(relative);
        // The key comes back upper-cased because the Key setter upper-cases it, as
        // RepositoryItemTests also shows.
        Assert.Equal("FID1", loaded.Key);
        Assert.Equal("North Lab", loaded.Name);
        Assert.Equal(facility.Stamp, loaded.Stamp);
    }

    [Fact]
    public void LoadingAMissingFileGivesDefault()
    {
        Assert.Null(FileStorage.LoadFromFile<FacilityInfo>("no-such-" + Guid.NewGuid().ToString("N") + ".json"));
    }

    [Fact]
    public void CloneAsCopiesObjectsAndJsonText()
    {
        var facility = new FacilityInfo { Name = "North Lab", City = "Albany" };
        // CloneAs copies between different types by matching property names, and it also accepts
        // JSON text as its source.
        var copy = FileStorage.CloneAs<ReportInfo>(facility);
        Assert.Equal("North Lab", copy.Name);
        Assert.Equal("Albany", FileStorage.CloneAs<FacilityInfo>("{\"City\":\"Albany\"}").City);

        var list = FileStorage.CloneArrayAs<List<FacilityInfo>>(new[] { facility, new FacilityInfo { Name = "South" } });
        Assert.Equal(new[] { "North Lab", "South" }, list.Select(f => f.Name));
        // Property names in JSON text match without regard to case, so the lower-case name fills
        // Name.
        Assert.Equal("South", FileStorage.CloneArrayAs<List<FacilityInfo>>("[{\"name\":\"South\"}]")[0].Name);
    }
}

public class ExtensionsTests
{
    [Fact]
    public void GetAndSetFindAPropertyAcrossCasings()
    {
        var jo = JObject.Parse("{\"clientKey\":\"a\",\"Name\":\"b\"}");
        Assert.Equal("a", jo.Get("ClientKey").Value<string>());
        Assert.Equal("b", jo.Get("name").Value<string>());
        Assert.Null(jo.Get("City"));

        // Set replaces an existing property under its stored casing and position, and appends a
        // new property at the end, as the serialised text shows.
        jo.Set("ClientKey", "c");
        jo.Set("name", "d");
        jo.Set("City", "e");
        Assert.Equal("{\"clientKey\":\"c\",\"Name\":\"d\",\"City\":\"e\"}", jo.ToString(Newtonsoft.Json.Formatting.None));
    }

    [Fact]
    public void TimeZonesAreAddedAndReduced()
    {
        var noon = new DateTime(2026, 6, 1, 12, 0, 0, DateTimeKind.Utc);
        var zone = "'2026-06-01T00:00:00-05:00'";
        // The zone text carries a -05:00 offset. ToUserTimeZone applies it, so 12:00 UTC becomes
        // 07:00, and ReduceUserTimeZone goes the other way, giving 17:00.
        Assert.Equal(new DateTime(2026, 6, 1, 7, 0, 0), noon.ToUserTimeZone(zone));
        Assert.Equal(new DateTime(2026, 6, 1, 17, 0, 0), noon.ReduceUserTimeZone(zone));
        // Text that isn't a usable zone leaves the time unchanged in both directions.
        Assert.Equal(noon, noon.ToUserTimeZone("not a zone"));
        Assert.Equal(noon, noon.ReduceUserTimeZone("not a zone"));
    }
}
