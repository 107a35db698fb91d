/*
 * Checks CommandLog, which keeps a named job's state and log lines in a pending file in Dir and
 * turns it into a complete file on Finish. Each test uses a unique job name so files from other
 * runs can't be picked up. It starts the log, sets properties or writes lines, and then reads the
 * files directly from disk.
 */
using CORE.Interfaces;
using CORE.Support;
using Xunit;

namespace CORE.Tests;

public class CommandLogTests
{
    /// <summary>
    /// Records each call with a prefix naming its kind, so the test can check the order and text of
    /// everything CommandLog passes on to the other logger.
    /// </summary>
    private class RecordingLogger : ILogger
    {
        public List<string> Calls { get; } = new();
        public void LogError(Exception exp) => Calls.Add("error: " + exp.Message);
        public void LogError(string message) => Calls.Add("error: " + message);
        public void LogEvent(string message) => Calls.Add("event: " + message);
        public void LogMessage(string message) => Calls.Add("message: " + message);
    }

    /// <summary>
    /// Folder of the assembly that holds CommandLog; the tests expect its pending and complete
    /// files to be written there.
    /// </summary>
    private static readonly string Dir = Path.GetDirectoryName(typeof(CommandLog).Assembly.Location);

    [Fact]
    public void StartKeepsStateInThePendingFileAndASecondStartResumesIt()
    {
        var name = "job" + Guid.NewGuid().ToString("N");
        var log = CommandLog.Start(name);
        log.Arguments = new Dictionary<string, string> { ["file"] = "a.csv" };
        log.Progress = "3 of 10";
        log.Status = "Running";
        var pending = Path.Combine(Dir, "_" + name + ".Pending");
        Assert.True(File.Exists(pending));

        // Calling Start again with the same name reads back the state saved by the setters above,
        // including the original start time.
        var resumed = CommandLog.Start(name);
        Assert.Equal("3 of 10", resumed.Progress);
        Assert.Equal("Running", resumed.Status);
        Assert.Equal("a.csv", resumed.Arguments["file"]);
        Assert.Equal(log.DateStarted, resumed.DateStarted);
    }

    [Fact]
    public void LogLinesAreWrittenAndHandedOnAndFinishLeavesACompleteFile()
    {
        var name = "job" + Guid.NewGuid().ToString("N");
        var other = new RecordingLogger();
        var log = CommandLog.Start(name);
        log.SetOtherLogger(other);

        log.LogMessage("reading rows");
        log.LogEvent("row 4 skipped");
        log.LogError("row 5 is bad");
        // The exception overload is expected to log the exception's message and forward it, just
        // as the string overload does.
        log.LogError(new InvalidOperationException("no such facility"));
        log.Progress = "done";

        var text = File.ReadAllText(Path.Combine(Dir, "_" + name + ".Pending"));
        Assert.Contains("MES:", text);
        Assert.Contains("reading rows", text);
        Assert.Contains("EVT:", text);
        Assert.Contains("row 5 is bad", text);
        Assert.Contains("no such facility", text);
        Assert.Equal(new[] { "message: reading rows", "event: row 4 skipped", "error: row 5 is bad", "error: no such facility" }, other.Calls);

        // Finish removes the pending file and leaves a complete file that contains the *FINISHED:
        // marker along with the earlier lines.
        log.Finish();
        Assert.False(File.Exists(Path.Combine(Dir, "_" + name + ".Pending")));
        var complete = File.ReadAllText(Path.Combine(Dir, name + ".Complete"));
        Assert.Contains("*FINISHED:", complete);
        Assert.Contains("row 4 skipped", complete);
    }
}
