/*
 * Runs the built UpdateExe against two small shell scripts in a temporary directory, passing the
 * new path, the old path and the id of a short-lived process. It then checks that the process had
 * ended, which script ran and with what argument, what the old path holds, and whether one backup
 * exists.
 */
using System.Diagnostics;
using Xunit;

namespace UpdateExe.Tests;

public class UpdaterTests
{
    // Runs the built updater as an application does.
    [Theory]
    [InlineData(true)]
    [InlineData(false)] // the replace fails: the old file stays and is still started
    public void ReplacesFileOnceProcessExitedAndStartsIt(bool newFileExists)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        var ran = Path.Combine(dir, "ran");
        string Script(string name)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, $"#!/bin/sh\necho {name} $1 > '{ran}'\n");
            File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            return path;
        }
        var oldFile = Script("old");
        var newFile = newFileExists ? Script("new") : Path.Combine(dir, "new");
        // The updater gets this id; the assertion after WaitForExit shows it waited for the
        // process to end.
        using var running = Process.Start("sleep", "1");
        using var updater = Process.Start(Path.Combine(AppContext.BaseDirectory, "UpdateExe"),
            new[] { newFile, oldFile, running.Id.ToString() });
        updater.WaitForExit();
        Assert.True(running.HasExited);

        string Ran() => File.Exists(ran) ? File.ReadAllText(ran) : "";
        // Polls up to 50 times at 100 ms, because the script the updater starts may write after
        // the updater exits.
        for (var i = 0; i < 50 && !Ran().EndsWith('\n'); i++) Thread.Sleep(100);
        // With an unquoted empty $1, the old script prints just "old".
        var kept = newFileExists ? "new updated" : "old";
        Assert.Equal($"{kept}\n", Ran());
        Assert.Contains($"echo {kept[..3]}", File.ReadAllText(oldFile));
        var backups = Directory.GetFiles(dir, "old*").Except(new[] { oldFile });
        if (newFileExists) Assert.Contains("echo old", File.ReadAllText(Assert.Single(backups)));
        else Assert.Empty(backups);
        Directory.Delete(dir, true);
    }
}
