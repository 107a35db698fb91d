/*
 * Exercises the service calls of CoreConnectionV8 against the shared stub server. These cover
 * reports, settings, users, restarts, emails and error logs, journals, runners, notifications, the
 * dashboard page and raw controller calls. Most tests write through Upsert or a service call, then
 * read the outcome back with Get, Query or a second connection. Unique subjects, names and
 * addresses keep Assert.Single from seeing records left by other tests. The restart test puts the
 * settings file back, so later tests see the original service code.
 */
using CORE.Dashboard;
using CORE.Enums;
using CORE.Repositories;
using CORE.RequestAndResponses;
using CORE.Synchronizing;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CORE.Tests;

[Collection("core server")]
public class ServiceTests(CoreServerFixture server)
{
    private readonly Support.CoreConnectionV8 _core = server.Connect();

    [Fact]
    public void AReportIsStoredAndItsPdfFetched()
    {
        var pdf = "%PDF-1.4 report " + Guid.NewGuid();
        var bytes = System.Text.Encoding.ASCII.GetBytes(pdf);
        // The PDF bytes are sent up inside the Report record.
        var key = _core.Upsert("Report", new ReportInfo { Name = "Result", AttachmentFileBytes = bytes }).Key;

        Assert.Equal("Result", _core.Get<ReportInfo>("Report", key).Name);
        // GetReport returns the path of a file that holds the stored bytes. An unknown key
        // surfaces as HttpRequestException with status NotFound.
        Assert.Equal(bytes, File.ReadAllBytes(_core.GetReport(key)));
        var missing = Assert.Throws<HttpRequestException>(() => _core.GetReport("NO-SUCH-REPORT"));
        Assert.Equal(System.Net.HttpStatusCode.NotFound, missing.StatusCode);
    }

    [Fact]
    public void SettingsListingAndKeysComeFromTheServer()
    {
        var settings = _core.GetCoreSettings();
        // These values come from the settings file the fixture copied, and the connection's
        // ServiceCode reports the same code.
        Assert.Equal("CORE-DEMO", settings.ServiceCode);
        Assert.Equal("support@core.local", settings.SupportEmailAddress);
        Assert.Equal("CORE-DEMO", _core.ServiceCode);

        var listing = _core.GetRepositoryListing();
        // Repository names in the listing match without regard to case, and each one maps to the
        // assembly-qualified type name of its record class.
        Assert.True(listing.Has("facility"));
        Assert.Equal(typeof(ReportInfo).AssemblyQualifiedName, listing.Get("Report"));
        Assert.Equal("reports-key-4c1f", _core.GetEncryptionKeys()["Reports"]);
    }

    [Fact]
    public void UsersAreListedAndUpdated()
    {
        Assert.Contains(_core.GetAllUsers(), u => JObject.FromObject(u)["UserName"].Value<string>() == "lab");

        var name = "user" + Guid.NewGuid().ToString("N");
        // UpdateUser creates a new user with a TempPassword, and that user can log in with the
        // password at once. The returned JObject carries the server-assigned Key.
        var user = (JObject)_core.UpdateUser(JObject.FromObject(new UserInfo { UserName = name, TempPassword = "first-pass", Profile = { EmailAddress = name + "@core.local" } }));
        Assert.False(string.IsNullOrEmpty(user["Key"].Value<string>()));
        var current = server.Connect(name, "first-pass").GetCurrentUser();
        Assert.Equal(name, current.UserName);
        // With only an email address in the profile, AddressingName is expected to be that
        // address.
        Assert.Equal(name + "@core.local", current.Profile.AddressingName);

        user["TempPassword"] = "second-pass";
        // Sending the stored user back with a new TempPassword replaces the password: the old one
        // fails and the new one works.
        _core.UpdateUser(user);
        Assert.False(server.Connect(name, "first-pass").IsOnline(false));
        Assert.True(server.Connect(name, "second-pass").IsOnline(false));
    }

    [Fact]
    public void RestartServiceRereadsTheSettingsAndKeepsTheRecords()
    {
        var stored = _core.Upsert("Facility", new FacilityInfo { Name = "Kept Lab" });
        var original = File.ReadAllText(server.SettingsPath);
        try
        {
            // Only the fixture's copy is changed, and a fresh connection reads the service code
            // after the restart.
            File.WriteAllText(server.SettingsPath, original.Replace("CORE-DEMO", "CORE-NEXT"));
            _core.RestartService();
            Assert.Equal("CORE-NEXT", server.Connect().ServiceCode);
            Assert.Equal("Kept Lab", _core.Get<FacilityInfo>("Facility", stored.Key).Name);
            Assert.True(server.Connect("lab", "lab-pass").IsOnline(false));
        }
        finally
        {
            // Restores the settings and restarts even if an assertion failed, because every other
            // test in the collection shares this server.
            File.WriteAllText(server.SettingsPath, original);
            _core.RestartService();
        }
    }

    [Fact]
    public void EmailsAndErrorsAreKeptAsRecords()
    {
        var subject = "Subject " + Guid.NewGuid();
        _core.SendEmail(new EmailSendRequest { Subject = subject, To = "lab@core.local", Message = "Samples received" });
        var email = JObject.FromObject(Assert.Single(_core.Query("Email", "Subject", subject).Data));
        Assert.Equal("lab@core.local", email["To"].Value<string>());

        _core.ReportError(subject, "The import failed");
        var error = JObject.FromObject(Assert.Single(_core.Query("ErrorLog", "Subject", subject).Data)).ToObject<ErrorLogInfo>();
        Assert.Equal("The import failed", error.Message);
        // The error record's From is the name of the user who is logged in.
        Assert.Equal("admin", error.From);
    }

    [Fact]
    public void SendJournalAppliesItsRecord()
    {
        var item = JObject.FromObject(new FacilityInfo { Key = "J-" + Guid.NewGuid().ToString("N"), Name = "Journal Lab" });
        var journal = new JournalRecord { RepoName = "Facility", RepoItem = item, From = "lims", ItemKey = "L-9", CrudAction = "Insert", JournalRecordKey = "J1" };

        // An Insert journal applies its RepoItem and returns the item's key. Afterwards, the
        // journal's Keys maps its From client to its ItemKey.
        var key = _core.SendJournal(journal);
        Assert.Equal(item["Key"].Value<string>(), key);
        Assert.Equal("Journal Lab", _core.Get<FacilityInfo>("Facility", key).Name);
        Assert.Equal("L-9", journal.Keys["lims"]);

        // Sending the same journal again as a Delete removes the record.
        journal.CrudAction = "Delete";
        _core.SendJournal(journal);
        Assert.Null(_core.Get("Facility", key));
    }

    [Fact]
    public void JournalisedChangesAreHandedOutUntilArchived()
    {
        // Passing false writes without a journal entry, so only the second facility's insert and
        // delete show up below, in that order.
        var quiet = _core.Upsert("Facility", new FacilityInfo { Name = "Quiet Lab" }, false);
        var loud = _core.Upsert("Facility", new FacilityInfo { Name = "Loud Lab" });
        _core.Delete("Facility", loud.Key);

        // 10000 is a maximum count large enough to include this test's entries among everything
        // else on the shared server.
        var journals = _core.GetServiceJournals(10000);
        Assert.DoesNotContain(journals, j => j.ItemKey == quiet.Key);
        var mine = journals.Where(j => j.ItemKey == loud.Key).ToList();
        Assert.Equal(new[] { "Insert", "Delete" }, mine.Select(j => j.CrudAction));
        Assert.Equal("Facility", mine[0].RepoName);

        // An archived journal is no longer handed out, and the argument still caps how many
        // journals come back.
        Assert.True(_core.ArchiveJournal(mine[0].JournalRecordKey));
        Assert.Equal(new[] { "Delete" }, _core.GetServiceJournals(10000).Where(j => j.ItemKey == loud.Key).Select(j => j.CrudAction));
        Assert.Single(_core.GetServiceJournals(1));

        _core.TellCoreToCleanUp();
        // After cleanup, a further CleanUp call through the controller is expected to answer 0.
        Assert.Equal("0", _core.RunControllerGetMethod("LimsConnect", "CleanUp", null));
    }

    [Fact]
    public void RunnersAreHandedOutUpToTheMaximum()
    {
        for (var i = 0; i < 3; i++) _core.Upsert("Runner", new RunnerInfo(), false);
        Assert.Equal(2, _core.GetServiceRunners(2).Count);
        // The check is for at least three because the shared server may already hold runners from
        // other tests.
        Assert.True(_core.GetServiceRunners(50).Count >= 3);
    }

    [Fact]
    public void ProcessNotificationsSendsOnlyTheDueOnes()
    {
        var to = Guid.NewGuid() + "@core.local";
        // One notification is a minute overdue and the other is an hour ahead. Only the overdue
        // one is sent, as an email whose subject is its template name.
        var due = _core.Upsert("Notification", new NotificationInfo { SendTo = to, Template = "NewReportAvailable", TimeToSend = DateTime.UtcNow.AddMinutes(-1) });
        var later = _core.Upsert("Notification", new NotificationInfo { SendTo = to, Template = "DailySummary", TimeToSend = DateTime.UtcNow.AddHours(1) });

        _core.ProcessNotifications();

        Assert.Equal(NotificationStatus.Sent, _core.Get<NotificationInfo>("Notification", due.Key).Status);
        Assert.Equal(NotificationStatus.Pending, _core.Get<NotificationInfo>("Notification", later.Key).Status);
        var sent = JObject.FromObject(Assert.Single(_core.Query("Email", "To", to).Data));
        Assert.Equal("NewReportAvailable", sent["Subject"].Value<string>());
    }

    [Fact]
    public void TheDashboardPageIsStored()
    {
        // A page with an Announcements list already exists before any page is set.
        Assert.NotNull(_core.GetDashboardPage().Announcements);
        var page = DashboardPageInfo.Create();
        page.Announcements.Add(new AnnouncementInfo { Key = "A1", Title = "Maintenance tonight" });
        // SetDashboardPage replaces the whole page, so exactly one announcement comes back: the
        // new one.
        _core.SetDashboardPage(page);
        Assert.Equal("Maintenance tonight", Assert.Single(_core.GetDashboardPage().Announcements).Title);
    }

    [Fact]
    public void ControllerMethodsReachTheNamedCalls()
    {
        var request = new UniqueCheckRequest { RepositoryName = "Facility", FieldName = "Name", FieldValue = "No Such Lab " + Guid.NewGuid() };
        // Controller calls return raw response text, and the method path can carry the repository
        // name as a segment.
        Assert.Equal("true", _core.RunControllerPostMethod("Entity", "IsUniqueValue/Facility", request));
        var settings = JObject.Parse(_core.RunControllerGetMethod("LimsConnect", "GetServiceSettings", new List<string>()));
        // The settings JSON uses camel-case property names.
        Assert.Equal("CORE-DEMO", settings["clientCode"].Value<string>());
        // A journalled upsert makes sure at least one journal exists, so asking for one returns
        // exactly one.
        _core.Upsert("Facility", new FacilityInfo { Name = "Journalled Lab" });
        Assert.Single(JArray.Parse(_core.RunControllerGetMethod("LimsConnect", "GetSyncJournals", new List<string> { "1" })));
    }
}
