/*
 * Provides one running stub server per test collection. InitializeAsync copies settings.json to a
 * unique temp path, then creates and starts the app on that copy, and DisposeAsync stops the app
 * and deletes the copy. Tests open connections through Connect against Url.
 */
using CORE.Support;
using CoreServer;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace CORE.Tests;

/// <summary>
/// Starts stubs/CoreServer in-process on a free loopback port, with a copy of its settings file.
/// </summary>
public sealed class CoreServerFixture : IAsyncLifetime
{
    public string SettingsPath { get; } = Path.Combine(Path.GetTempPath(), "core-settings-" + Guid.NewGuid().ToString("N") + ".json");
    public string Url { get; private set; }
    private WebApplication _app;

    /// <summary>
    /// Port 0 lets the operating system pick a free port, and the real address is read from Urls
    /// after start. Start is static so tests can launch a second app on the same settings.
    /// </summary>
    public static WebApplication Start(string settingsPath) =>
        CoreServerApp.Create(new[] { "--urls", "http://127.0.0.1:0", "--settings", settingsPath, "--Logging:LogLevel:Default=Warning" });

    public async Task InitializeAsync()
    {
        // The copy is made before the app is created, so the app gets a file that exists, and
        // tests that rewrite settings change only this copy.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "settings.json"), SettingsPath);
        _app = Start(SettingsPath);
        await _app.StartAsync();
        Url = _app.Urls.First() + "/";
    }

    public CoreConnectionV8 Connect(string user = "admin", string password = "admin-pass") => new(Url, user, password);

    public async Task DisposeAsync()
    {
        await _app.StopAsync();
        File.Delete(SettingsPath);
    }
}

/// <summary>
/// Ties the collection name to the fixture, so every class marked with that name shares one server.
/// </summary>
[CollectionDefinition("core server")]
public class CoreServerCollection : ICollectionFixture<CoreServerFixture>
{
}
