using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Application.TORRALIX.Bridge.Common.Services;

namespace Program.Tests.ApplicationTORRALIXBridge;

/// <summary>
/// Helper programs (shell scripts under the product's program names) written into the program's
/// own folder, where ProcessHost runs them, and removed when the test ends.
/// </summary>
public sealed class FakeHelperProgram : IDisposable
{
    private readonly List<string> m_written = [];

    public void Write(string executable, string script)
    {
        var path = Path.Combine(ProcessHost.ExecutableFolder, executable);
        File.WriteAllText(path, "#!/bin/sh\n" + script + "\n");
        File.SetUnixFileMode(path, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        m_written.Add(path);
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
        m_written.ForEach(File.Delete);
    }
}
