using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Application.TORRALIX.Bridge.Common.Services;

namespace Program.Tests.ApplicationTORRALIXBridge;

/// <summary>
/// A temporary folder of helper programs (shell scripts under the product's program names) that
/// ProcessHost runs while the test lasts.
/// </summary>
public sealed class FakeHelperProgram : IDisposable
{
    private readonly string m_previousFolder = ProcessHost.ExecutableFolder;

    public FakeHelperProgram()
    {
        Folder = Path.Combine(Path.GetTempPath(), "bridge-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        ProcessHost.ExecutableFolder = Folder;
    }

    public string Folder { get; }

    public void Write(string executable, string script)
    {
        var path = Path.Combine(Folder, executable);
        File.WriteAllText(path, "#!/bin/sh\n" + script + "\n");
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
    }

    public static void WaitFor(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(15))
        {
            Thread.Sleep(20);
        }
    }

    public void Dispose()
    {
        ProcessHost.ExecutableFolder = m_previousFolder;
        Directory.Delete(Folder, true);
    }
}
