// A stand-in for the CORE server (see README.md). It answers just the calls of
// ../shared/core-api.md, from what it holds in memory and from its settings file.
//   dotnet run --project stubs/CoreServer -- --urls http://127.0.0.1:5080 [--settings <file>]
using CORE;
using CORE.Repositories;
using CORE.RequestAndResponses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static CoreServer.RecordQuery;
using DataRequestFilter = CORE.Support.CoreConnectionV8.DataRequestFilter;

CoreServer.CoreServerApp.Create(args).Run();

namespace CoreServer
{
    public static class CoreServerApp
    {
        private const string SessionCookie = "CoreSession";

        private static readonly JsonSerializerSettings ReadSettings = new() { DateParseHandling = DateParseHandling.None };

        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var store = new CoreStore(app.Configuration["settings"] ?? Path.Combine(AppContext.BaseDirectory, "settings.json"));

            app.MapPost("LoginPage/SyncLogin", async (HttpContext context) =>
            {
                var login = (await Body(context.Request))?.ToObject<LoginRequest>();
                if (login == null) return Results.BadRequest();
                var result = store.Login(login.UserName, login.Password, out var sessionId);
                if (sessionId != null) context.Response.Cookies.Append(SessionCookie, sessionId, new CookieOptions { HttpOnly = true });
                return Json(new { result = (int)result, resultString = result.ToString() });
            });
            app.MapGet("LimsConnect/GetCurrentUser", (HttpContext context) =>
            {
                var user = store.UserOfSession(context.Request.Cookies[SessionCookie]);
                return user == null ? Results.Unauthorized() : Json(user);
            });
            app.MapGet("LimsConnect/GetServiceSettings", () => Json(store.ServiceSettings));
            app.MapGet("LimsConnect/EncryptionKeys", () => Json(store.EncryptionKeys));
            app.MapGet("LimsConnect/GetSyncs", () => Json(store.Repositories));
            app.MapPost("LimsConnect/RestartService", () => { store.ReadSettings(); return Json(true); });

            app.MapPost("Account/GetUserByClientKey", async (HttpRequest request) =>
            {
                var body = await Body(request);
                return Json(store.UserByClientKey(Text(Field(body, "ClientName")), Text(Field(body, "Value"))));
            });
            app.MapGet("Admin/Users", () => Json(store.Users()));
            app.MapPost("Admin/User", async (HttpRequest request) =>
                await Body(request) is JObject user ? Json(store.UpdateUser(user)) : Results.BadRequest());

            app.MapGet("Entity/{repo}/{key}", (string repo, string key) => Json(store.Get(repo, key)));
            app.MapDelete("Entity/{repo}/{key}", (string repo, string key) => Json(store.Delete(repo, key, true)));
            app.MapPut("Entity/{repo}", async (string repo, HttpRequest request) =>
                await Body(request) is JObject record ? Json(store.Upsert(repo, record, true)) : Results.BadRequest());
            app.MapPost("LimsConnect/Upsert", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var json = Text(Field(body, "JsonObjectString"));
                if (json == null) return Results.BadRequest();
                var record = JsonConvert.DeserializeObject<JObject>(json, ReadSettings);
                var journalize = string.Equals(Text(Field(body, "RecordJournal")), "True", StringComparison.OrdinalIgnoreCase);
                return Json(store.Upsert(Text(Field(body, "EntityName")), record, journalize));
            });
            app.MapPost("Reporting/AddReportInfoFromClient", async (HttpRequest request) =>
                await Body(request) is JObject report ? Json(store.Upsert("Report", report, true)) : Results.BadRequest());
            app.MapGet("GetReportbyKey/{key}", (string key) =>
            {
                var bytes = store.Get("Report", key)?.ToObject<ReportInfo>().AttachmentFileBytes;
                return bytes == null ? Results.NotFound() : Results.File(bytes, "application/pdf");
            });

            app.MapPost("LimsConnect/GetByClientKey", async (HttpRequest request) =>
            {
                var ask = (await Body(request))?.ToObject<ClientKeyRequest>();
                return ask == null ? Results.BadRequest() : Json(store.ByClientKey(ask.RepositoryName, ask.ClientName, ask.ClientKey));
            });
            app.MapPost("LimsConnect/GetOrNewByClientKey", async (HttpRequest request) =>
            {
                var ask = (await Body(request))?.ToObject<ClientKeyRequest>();
                if (ask == null) return Results.BadRequest();
                return Json(store.ByClientKey(ask.RepositoryName, ask.ClientName, ask.ClientKey)
                    ?? store.NewWithClientKey(ask.RepositoryName, ask.ClientName, ask.ClientKey));
            });
            app.MapPut("LimsConnect/UpsertClientKey", async (HttpRequest request) =>
            {
                var body = await Body(request);
                var record = store.SetClientKey(Text(Field(body, "EntityName")), Text(Field(body, "LWPKey")),
                    Text(Field(body, "ClientName")), Text(Field(body, "ClientKey")));
                return record == null ? Results.NotFound() : Json(record);
            });
            app.MapPost("Entity/IsUniqueValue/{repo}", async (string repo, HttpRequest request) =>
            {
                var ask = await Body(request);
                if (ask == null) return Results.BadRequest();
                return Json(store.IsUnique(repo, Text(Field(ask, "FieldName")), Field(ask, "FieldValue"), Text(Field(ask, "CurrentKey"))));
            });

            app.MapPost("Data/Query", async (HttpRequest request) =>
            {
                var filter = (await Body(request))?.ToObject<DataRequestFilter>();
                return filter == null ? Results.BadRequest() : Json(store.Query(filter.DataRequestKey, filter));
            });
            app.MapPost("Data/GetData/{key}", async (string key, HttpRequest request) =>
            {
                var filter = (await Body(request))?.ToObject<DataRequestFilter>() ?? new DataRequestFilter();
                return Json(store.Query(key, filter));
            });

            app.MapPut("LimsConnect/SendEmail", async (HttpRequest request) =>
                await Body(request) is JObject email ? Json(store.Upsert("Email", email, false)) : Results.BadRequest());
            app.MapPost("LimsConnect/RecordError", async (HttpContext context) =>
            {
                var email = (await Body(context.Request))?.ToObject<CORE.Notifications.EmailItem>();
                if (email == null) return Results.BadRequest();
                var user = store.UserOfSession(context.Request.Cookies[SessionCookie]);
                var error = JObject.FromObject(new ErrorLogInfo { From = Text(Field(user, "UserName")), Subject = email.Subject, Message = email.Message });
                return Json(store.Upsert("ErrorLog", error, false));
            });

            app.MapPut("LimsConnect/FromClient", async (HttpRequest request) =>
            {
                var sync = await Body(request);
                if (Field(sync, "EntityObject") is not JObject record) return Results.BadRequest();
                var repo = Text(Field(sync, "LWPEntityName"));
                if (string.Equals(Text(Field(sync, "CrudAction")), "Delete", StringComparison.OrdinalIgnoreCase))
                    store.Delete(repo, Text(Field(record, "Key")), false);
                else
                    store.Upsert(repo, record, false);
                return Json(Text(Field(record, "Key")));
            });
            app.MapGet("LimsConnect/GetSyncJournals/{max:int}", (int max) => Json(store.Journals(max)));
            app.MapPut("LimsConnect/ArchiveJournal", async (HttpRequest request) =>
                Json(store.Archive(Text(await Body(request)))));
            app.MapGet("LimsConnect/CleanUp", () => Json(store.CleanUp()));
            app.MapGet("LimsConnect/GetSyncRunners/{max:int}", (int max) => Json(store.Records("Runner", max)));
            app.MapGet("LimsConnect/ProcessNotifications", () => Json(store.ProcessNotifications()));

            app.MapGet("Admin/DashboardPageInfo", () => Json(store.Dashboard));
            app.MapPost("Admin/DashboardPageInfo", async (HttpRequest request) =>
            {
                if (await Body(request) is not JObject page) return Results.BadRequest();
                store.Dashboard = page;
                return Json(true);
            });
            return app;
        }

        private static JToken Field(JToken body, string name) => body is JObject o ? RecordQuery.Field(o, name) : null;

        private static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

        private static async Task<JToken> Body(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonConvert.DeserializeObject<JToken>(text, ReadSettings);
        }
    }
}
