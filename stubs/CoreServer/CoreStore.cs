// A stand-in for the CORE server (see README.md): what it holds in memory (records per
// repository, users and their sessions, journals, the dashboard page) and its settings file.
using CORE;
using CORE.Enums;
using CORE.Repositories;
using CORE.RequestAndResponses;
using Newtonsoft.Json.Linq;
using static CoreServer.RecordQuery;
using DataRequestFilter = CORE.Support.CoreConnectionV8.DataRequestFilter;

namespace CoreServer;

public class CoreStore
{
    private readonly object _lock = new();
    private readonly string _settingsPath;
    private readonly Dictionary<string, List<JObject>> _records = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<JObject> _users = new();
    private readonly Dictionary<string, string> _passwords = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, string> _sessions = new();
    private readonly List<JObject> _journals = new();
    private readonly HashSet<string> _archived = new();
    private JObject _dashboard;

    public JObject ServiceSettings { get; private set; }
    public JObject EncryptionKeys { get; private set; }
    public RepositoryListing Repositories { get; private set; }

    public CoreStore(string settingsPath)
    {
        _settingsPath = settingsPath;
        var settings = ReadSettings();
        foreach (JObject entry in settings["users"])
        {
            var user = new UserInfo
            {
                Key = NewKey(),
                UserName = (string)entry["userName"],
                IsAdmin = (bool?)entry["isAdmin"] ?? false,
                ClientKey = (string)entry["clientKey"]
            };
            _users.Add(JObject.FromObject(user));
            _passwords[user.Key] = (string)entry["password"];
        }
    }

    /// <summary>
    /// Reads the service settings, encryption keys and repositories of the settings file again.
    /// </summary>
    public JObject ReadSettings()
    {
        var settings = JObject.Parse(File.ReadAllText(_settingsPath));
        lock (_lock)
        {
            ServiceSettings = (JObject)settings["service"];
            EncryptionKeys = (JObject)settings["encryptionKeys"];
            Repositories = new RepositoryListing();
            foreach (var repo in ((JObject)settings["repositories"]).Properties())
                Repositories.Add(repo.Name, typeof(BaseRepositoryItem).Assembly.GetType((string)repo.Value, true));
        }
        return settings;
    }

    public static string NewKey() => Guid.NewGuid().ToString("N").ToUpperInvariant();

    /// <summary>
    /// The old name of the Report repository stands for it.
    /// </summary>
    private static string RepoName(string repo) => string.Equals(repo, "Reporting", StringComparison.OrdinalIgnoreCase) ? "Report" : repo;

    private List<JObject> List(string repo)
    {
        repo = RepoName(repo);
        if (!_records.TryGetValue(repo, out var list)) _records[repo] = list = new List<JObject>();
        return list;
    }

    private static string KeyOf(JObject record) => Text(Field(record, "Key"));

    private static bool IsKey(JObject record, string key) => string.Equals(KeyOf(record), key, StringComparison.OrdinalIgnoreCase);

    private static BaseRepositoryItem ClientKeysOf(JObject record) => new() { ClientKey = Text(Field(record, "ClientKey")) };

    /// <summary>
    /// Sets every property of that name, ignoring case, or adds it.
    /// </summary>
    private static void SetField(JObject record, JToken value, params string[] names)
    {
        var found = record.Properties().Where(p => names.Any(n => n.Equals(p.Name, StringComparison.OrdinalIgnoreCase))).ToList();
        if (found.Count == 0) record[names[0]] = value;
        found.ForEach(p => p.Value = value);
    }

    public LoginResult Login(string userName, string password, out string sessionId)
    {
        sessionId = null;
        lock (_lock)
        {
            var user = _users.FirstOrDefault(u => string.Equals(Text(Field(u, "UserName")), userName, StringComparison.OrdinalIgnoreCase));
            if (user == null) return LoginResult.UserNotFound;
            if (_passwords.GetValueOrDefault(KeyOf(user)) != password) return LoginResult.InvalidPassword;
            sessionId = Guid.NewGuid().ToString("N");
            _sessions[sessionId] = KeyOf(user);
            return LoginResult.Success;
        }
    }

    public JObject UserOfSession(string sessionId)
    {
        lock (_lock)
            return sessionId != null && _sessions.TryGetValue(sessionId, out var key) ? _users.FirstOrDefault(u => IsKey(u, key)) : null;
    }

    public List<JObject> Users()
    {
        lock (_lock) return _users.ToList();
    }

    public JObject UserByClientKey(string clientName, string value)
    {
        lock (_lock) return _users.FirstOrDefault(u => ClientKeysOf(u).GetClientKey(clientName) == value);
    }

    public JObject UpdateUser(JObject user)
    {
        lock (_lock)
        {
            if (string.IsNullOrEmpty(KeyOf(user))) SetField(user, NewKey(), "Key");
            var tempPassword = Text(Field(user, "TempPassword"));
            if (!string.IsNullOrEmpty(tempPassword))
            {
                _passwords[KeyOf(user)] = tempPassword;
                SetField(user, JValue.CreateNull(), "TempPassword");
            }
            var index = _users.FindIndex(u => IsKey(u, KeyOf(user)));
            if (index >= 0) _users[index] = user; else _users.Add(user);
            return user;
        }
    }

    public JObject Get(string repo, string key)
    {
        lock (_lock) return List(repo).FirstOrDefault(r => IsKey(r, key));
    }

    public List<JObject> Records(string repo, int max = int.MaxValue)
    {
        lock (_lock) return List(repo).Take(max).ToList();
    }

    public JObject Upsert(string repo, JObject record, bool journalize)
    {
        lock (_lock)
        {
            if (string.IsNullOrEmpty(KeyOf(record))) SetField(record, NewKey(), "Key");
            var list = List(repo);
            var index = list.FindIndex(r => IsKey(r, KeyOf(record)));
            if (index >= 0) list[index] = record; else list.Add(record);
            if (journalize) AddJournal(index >= 0 ? "Update" : "Insert", RepoName(repo), KeyOf(record));
            return record;
        }
    }

    public bool Delete(string repo, string key, bool journalize)
    {
        lock (_lock)
        {
            if (List(repo).RemoveAll(r => IsKey(r, key)) == 0) return false;
            if (journalize) AddJournal("Delete", RepoName(repo), key);
            return true;
        }
    }

    public JObject ByClientKey(string repo, string clientName, string clientKey)
    {
        lock (_lock) return List(repo).FirstOrDefault(r => ClientKeysOf(r).GetClientKey(clientName) == clientKey);
    }

    /// <summary>
    /// A new record of the repository's type, with a new Key and that client key; not stored.
    /// </summary>
    public JObject NewWithClientKey(string repo, string clientName, string clientKey)
    {
        var typeName = Repositories.Get(RepoName(repo));
        var item = (typeName == null ? null : Activator.CreateInstance(Type.GetType(typeName, true)) as BaseRepositoryItem) ?? new BaseRepositoryItem();
        item.Key = NewKey();
        item.UpsertClientKey(clientName, clientKey);
        return JObject.FromObject(item);
    }

    public JObject SetClientKey(string repo, string key, string clientName, string clientKey)
    {
        lock (_lock)
        {
            var record = List(repo).FirstOrDefault(r => IsKey(r, key));
            if (record == null) return null;
            var keys = ClientKeysOf(record);
            keys.UpsertClientKey(clientName, clientKey);
            SetField(record, keys.ClientKey, "ClientKey", "LimsKey");
            return record;
        }
    }

    public bool IsUnique(string repo, string fieldName, object value, string currentKey)
    {
        lock (_lock) return !List(repo).Any(r => !IsKey(r, currentKey) && Compare(Field(r, fieldName), value) == 0);
    }

    public QueryResult Query(string repo, DataRequestFilter request)
    {
        lock (_lock) return RecordQuery.Run(List(repo).ToList(), request);
    }

    private void AddJournal(string crudAction, string repo, string key)
    {
        _journals.Add(new JObject
        {
            ["crudAction"] = crudAction,
            ["lwpEntityName"] = repo,
            ["entityKey"] = key,
            ["clientSyncId"] = NewKey(),
            ["syncFilePath"] = ""
        });
    }

    public List<JObject> Journals(int max)
    {
        lock (_lock) return _journals.Where(j => !_archived.Contains((string)j["clientSyncId"])).Take(max).ToList();
    }

    public bool Archive(string clientSyncId)
    {
        lock (_lock) return _journals.Any(j => (string)j["clientSyncId"] == clientSyncId) && _archived.Add(clientSyncId);
    }

    public int CleanUp()
    {
        lock (_lock)
        {
            var dropped = _journals.RemoveAll(j => _archived.Contains((string)j["clientSyncId"]));
            _archived.Clear();
            return dropped;
        }
    }

    /// <summary>
    /// Puts each pending notification that is due into the Email repository and marks it sent.
    /// </summary>
    public int ProcessNotifications()
    {
        lock (_lock)
        {
            var sent = 0;
            foreach (var record in List("Notification"))
            {
                var notification = record.ToObject<NotificationInfo>();
                if (notification.Status != NotificationStatus.Pending || notification.TimeToSend.ToUniversalTime() > DateTime.UtcNow) continue;
                var email = new EmailSendRequest
                {
                    To = notification.SendTo,
                    Subject = notification.Template,
                    Message = string.Join("\n", (notification.AttachedToEntities ?? new()).Select(e => e.Key + ": " + e.Value))
                };
                Upsert("Email", JObject.FromObject(email), false);
                SetField(record, (int)NotificationStatus.Sent, "Status");
                sent++;
            }
            return sent;
        }
    }

    public JObject Dashboard
    {
        get { lock (_lock) return _dashboard ?? JObject.FromObject(CORE.Dashboard.DashboardPageInfo.Create()); }
        set { lock (_lock) _dashboard = value; }
    }
}
