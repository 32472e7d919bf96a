using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.Services;

/// <summary>
/// Runs one helper program of the product (looked for in <see cref="ExecutableFolder"/>) and
/// publishes its output and error lines, its exit code and its state. Every host made is listed in
/// <see cref="_ProcessHosts"/>, so the application can stop them all when it quits.
/// </summary>
public class ProcessHost : ReactiveObjectBase
{
    private static readonly List<ProcessHost> s_processHosts = [];

    private readonly string m_executable;
    private readonly string[] m_arguments;
    private readonly ILogger m_logger;
    private readonly Subject<string> m_output = new();
    private readonly Subject<string> m_errors = new();
    private Process m_process;

    public ProcessHost(string executable, ILogger logger, string[] arguments)
    {
        m_executable = executable;
        m_logger = logger;
        m_arguments = arguments;
        lock (s_processHosts)
        {
            s_processHosts.Add(this);
        }
    }

    /// <summary>
    /// The folder that holds the product's helper programs: the program's own folder.
    /// </summary>
    public static string ExecutableFolder { get; } = AppContext.BaseDirectory;

    public static IReadOnlyList<ProcessHost> _ProcessHosts
    {
        get
        {
            lock (s_processHosts)
            {
                return s_processHosts.ToArray();
            }
        }
    }

    public IObservable<string> Output => m_output;

    public IObservable<string> Errors => m_errors;

    [Reactive]
    public ProcessState ProcessState { get; private set; }

    /// <summary>
    /// The exit code, once the program has ended.
    /// </summary>
    [Reactive]
    public int? Exit { get; private set; }

    /// <summary>
    /// Starts the program; the returned task ends once it has started or failed to start. A
    /// program that cannot be started leaves the host Faulted, with the reason on <see cref="Errors"/>.
    /// </summary>
    public Task LaunchAsync()
    {
        var startInfo = new ProcessStartInfo(Path.Combine(ExecutableFolder, m_executable))
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = ExecutableFolder
        };
        foreach (var argument in m_arguments)
        {
            startInfo.ArgumentList.Add(argument);
        }

        var process = new Process { StartInfo = startInfo };
        process.OutputDataReceived += (_, e) => { if (e.Data != null) m_output.OnNext(e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) m_errors.OnNext(e.Data); };
        try
        {
            process.Start();
        }
        catch (Exception ex)
        {
            m_logger.LogError(ex, "{Executable} could not be started.", m_executable);
            process.Dispose();
            m_errors.OnNext($"{m_executable}: {ex.Message}");
            ProcessState = ProcessState.Faulted;
            return Task.CompletedTask;
        }

        m_process = process;
        ProcessState = ProcessState.Running;
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        _ = WaitForExitAsync(process);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Ends the program if it runs, and completes once it has exited.
    /// </summary>
    public async Task StopAsync()
    {
        var process = m_process;
        if (process == null || ProcessState != ProcessState.Running)
        {
            return;
        }

        ProcessState = ProcessState.Terminating;
        try
        {
            process.Kill(true);
        }
        catch (InvalidOperationException)
        {
            // It ended by itself meanwhile.
        }
        await process.WaitForExitAsync();
    }

    private async Task WaitForExitAsync(Process process)
    {
        // Waits for the end of the output too, so every line is published before the exit code.
        await process.WaitForExitAsync();
        Exit = process.ExitCode;
        ProcessState = ProcessState.Exited;
    }

    public override void Dispose()
    {
        m_process?.Dispose();
        m_output.OnCompleted();
        m_errors.OnCompleted();
        base.Dispose();
    }
}
