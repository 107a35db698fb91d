/*
 * Runs the connection, record and client-key calls of CoreConnectionV8 against the in-process stub
 * server that the core server collection shares. Each class receives the one CoreServerFixture
 * through its primary constructor and opens connections with Connect, by default as admin. Records
 * are written with Upsert and read back with Get, FirstOrDefault, Query or the client-key lookups,
 * so most assertions check that a write is visible to a later read. Tests use fresh names or GUID
 * keys wherever a lookup must find exactly one record on the shared server.
 */
using System.Diagnostics;
using CORE.Encryption;
using CORE.Exceptions;
using CORE.Repositories;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CORE.Tests;

[Collection("core server")]
public class LoginTests(CoreServerFixture server)
{
    [Fact]
    public void GoodCredentialsLogIn()
    {
        var core = server.Connect();
        Assert.True(core.IsOnline(true));
        Assert.Equal("admin", core.GetCurrentUser().UserName);
    }

    [Fact]
    public void AWrongPasswordOrUserIsRefused()
    {
        var core = server.Connect("admin", "nope");
        // IsOnline(false) reports a refused login as false, while IsOnline(true) throws
        // CoreOfflineException, and its message names the reason the server gave.
        Assert.False(core.IsOnline(false));
        var refused = Assert.Throws<CoreOfflineException>(() => core.IsOnline(true));
        Assert.Contains("InvalidPassword", refused.Message);
        Assert.Contains("UserNotFound", Assert.Throws<CoreOfflineException>(() => server.Connect("nobody", "x").IsOnline(true)).Message);
    }

    [Fact]
    public void AnEncodedPasswordIsDecodedBeforeLogin()
    {
        // The password is passed in encoded form, so the login can only succeed if the connection
        // decodes it first.
        var core = server.Connect("lab", TK5Cryptography.EncodeString("lab-pass"));
        Assert.True(core.IsOnline(true));
        Assert.Equal("lab", core.GetCurrentUser().UserName);
    }

    [Fact]
    public async Task AStoppedServerAnswersFalseWithinSeconds()
    {
        // A second app is started from the same settings only to get a URL that is known to be
        // dead once stopped; the shared server keeps running.
        var app = CoreServerFixture.Start(server.SettingsPath);
        await app.StartAsync();
        var url = app.Urls.First() + "/";
        await app.StopAsync();

        var watch = Stopwatch.StartNew();
        Assert.False(new Support.CoreConnectionV8(url, "admin", "admin-pass").IsOnline(false));
        // The five-second bound checks that an unreachable server gives false quickly; the elapsed
        // time serves as the failure message.
        Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), watch.Elapsed.ToString());
    }
}

[Collection("core server")]
public class RecordTests(CoreServerFixture server)
{
    /// <summary>
    /// Stores a facility through a fresh admin connection and returns the stored record, whose Key
    /// the server assigns.
    /// </summary>
    private FacilityInfo Stored(string name, string city = "Albany") =>
        server.Connect().Upsert("Facility", new FacilityInfo { Name = name, City = city });

    [Fact]
    public void UpsertGivesAKeyAndGetReadsTheRecordBack()
    {
        var core = server.Connect();
        var stored = Stored("North Lab");
        Assert.False(string.IsNullOrEmpty(stored.Key));

        Assert.Equal("North Lab", core.Get<FacilityInfo>("Facility", stored.Key).Name);
        Assert.Equal("Albany", core.Get("Facility", stored.Key).Get("City").Value<string>());
        Assert.Null(core.Get("Facility", "NO-SUCH-KEY"));
        Assert.Null(core.Get<FacilityInfo>("Facility", "NO-SUCH-KEY"));

        stored.City = "Troy";
        // The cast to object picks the untyped overload, whose result is read as JSON. The Query
        // by Key that follows finds one record, which shows that the second Upsert updated the
        // record instead of adding one.
        Assert.Equal("Troy", core.Upsert("Facility", (object)stored).Get("City").Value<string>());
        Assert.Single(core.Query("Facility", "Key", stored.Key).Data);
    }

    [Fact]
    public void EntityUpdateStoresTheChange()
    {
        var core = server.Connect();
        var stored = Stored("East Lab");
        stored.City = "Utica";
        Assert.Equal("Utica", core.EntityUpdate("Facility", stored).Get("City").Value<string>());
        Assert.Equal("Utica", core.Get<FacilityInfo>("Facility", stored.Key).City);
    }

    [Fact]
    public void DeleteRemovesTheRecord()
    {
        var core = server.Connect();
        var stored = Stored("West Lab");
        core.Delete("Facility", stored.Key);
        Assert.Null(core.Get("Facility", stored.Key));
    }

    [Fact]
    public void FirstOrDefaultFindsByFieldAndByFilters()
    {
        var core = server.Connect();
        var name = "Lab " + Guid.NewGuid();
        var stored = Stored(name, "Buffalo");

        Assert.Equal(stored.Key, core.FirstOrDefault("Facility", "Name", name).Get("Key").Value<string>());
        // The field name is given in lower case here, so field matching ignores case.
        Assert.Equal(stored.Key, core.FirstOrDefault<FacilityInfo>("Facility", "name", name).Key);
        var filters = new List<QueryFieldFilterInfo> { QueryFieldFilterInfo.EqualsValue("Name", name), QueryFieldFilterInfo.EqualsValue("City", "Buffalo") };
        Assert.Equal(stored.Key, core.FirstOrDefault<FacilityInfo>("Facility", filters).Key);
        // Every filter in the list must match: once the city is changed to one the record lacks,
        // the lookup returns null.
        filters[1] = QueryFieldFilterInfo.EqualsValue("City", "Albany");
        Assert.Null(core.FirstOrDefault("Facility", filters));
        Assert.Null(core.FirstOrDefault("Facility", "Name", null));
    }
}

[Collection("core server")]
public class ClientKeyTests(CoreServerFixture server)
{
    [Fact]
    public void UpsertClientKeyThenGetByClientKeyFindsTheRecord()
    {
        var core = server.Connect();
        var stored = core.Upsert("Facility", new FacilityInfo { Name = "Keyed Lab" });
        var clientKey = "L-" + Guid.NewGuid().ToString("N");

        Assert.True(core.UpsertClientKey(new RepositoryItemKeyInfo { RepoName = "Facility", Key = stored.Key, ClientName = "LIMS", ClientKey = clientKey }));

        // The client name was stored as LIMS and is looked up as lims, so client names compare
        // without regard to case.
        var found = core.GetByClientKey<FacilityInfo>("Facility", "lims", clientKey);
        Assert.Equal(stored.Key, found.Key);
        Assert.Equal(clientKey, found.GetClientKey("lims"));
        Assert.Null(core.GetByClientKey("Facility", "lims", "NO-SUCH"));
    }

    [Fact]
    public void GetOrNewByClientKeyFindsOrMakesANewRecord()
    {
        var core = server.Connect();
        var facility = new FacilityInfo { Name = "Old Lab" };
        var clientKey = "L-" + Guid.NewGuid().ToString("N");
        facility.UpsertClientKey("lims", clientKey);
        var stored = core.Upsert("Facility", facility);

        Assert.Equal(stored.Key, core.GetOrNewByClientKey<FacilityInfo>("Facility", "lims", clientKey).Key);

        // An unknown client key gives a new record that has a server-assigned key and the client
        // key set, with no other fields filled.
        var fresh = core.GetOrNewByClientKey<FacilityInfo>("Facility", "lims", "NEW-1");
        Assert.False(string.IsNullOrEmpty(fresh.Key));
        Assert.NotEqual(stored.Key, fresh.Key);
        Assert.Equal("NEW-1", fresh.GetClientKey("lims"));
        Assert.Null(fresh.Name);
    }

    [Fact]
    public void GetUserInfoByClientKeyFindsTheUser()
    {
        var core = server.Connect();
        // Relies on the server already holding the user lab with this lims client key.
        Assert.Equal("lab", core.GetUserInfoByClientKey("lims", "LAB-2").UserName);
        Assert.Null(core.GetUserInfoByClientKey("lims", "NOBODY"));
    }
}
