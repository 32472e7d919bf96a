/*
 * Runs an external ProxyHX helper process once, at construction, and turns its exit code and
 * output into observable flags for GPU video encoding and decoding. The base ProcessHost launches
 * the executable with fixed arguments and exposes ProcessState, Exit, Output and Errors. The
 * constructor wires reactive pipelines from these members into the [Reactive] properties and only
 * then calls LaunchAsync. The exit code is cast to the ProxyHXError flags enum and every
 * capability flag is derived from it, while output lines naming GPUs are collected into a list
 * that is published when the process exits.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Application.TORRALIX.Bridge.Common.Services;

/// <summary>
/// Registered as a singleton service, so one container-made instance holds the test result for the
/// process; it is also reachable through the static Instance property.
/// </summary>
public class ProxyHXTestService : ProcessHost, ISingletonService
{
    /// <summary>
    /// Event id 1 under the "ProxyHX" facility, attached to the log lines that come from process
    /// state, output and errors.
    /// </summary>
    private readonly EventId m_eventId;

    /// <summary>
    /// Decoded exit code, kept private; every public capability flag is computed from it by the
    /// pipelines in the constructor.
    /// </summary>
    [Reactive]
    private ProxyHXError ProxyHXErrors { get; set; }
    /// <summary>
    /// Becomes true once ProcessState reaches Exited, and that change is what publishes GPUList.
    /// </summary>
    [Reactive]
    public bool TestCompleted { get; private set; }
    /// <summary>
    /// True when there was no exit code, since a missing exit value maps to UNKNOWN_ERROR.
    /// </summary>
    [Reactive]
    public bool TestStateUnknown { get; private set; }
    /// <summary>
    /// Like the Supports* flags below, this stays at its default false until a decoded exit code is
    /// bound.
    /// </summary>
    [Reactive]
    public bool HasCompatibleGPU { get; private set; }
    [Reactive]
    public bool SupportsHEVCEncoding { get; private set; }
    [Reactive]
    public bool SupportsHEVCDecoding { get; private set; }
    [Reactive]
    public bool SupportsHEVC10Encoding { get; private set; }
    [Reactive]
    public bool SupportsHEVC10Decoding { get; private set; }
    [Reactive]
    public bool SupportsH264Encoding { get; private set; }
    [Reactive]
    public bool SupportsH264Decoding { get; private set; }
    [Reactive]
    public bool Windows10PlusError { get; private set; }
    /// <summary>
    /// Stays null until TestCompleted turns true; after that it always starts with "Auto", followed
    /// by each distinct GPU name parsed from the output.
    /// </summary>
    [Reactive]
    public IReadOnlyList<string> GPUList { get; private set; }

    /// <summary>
    /// The test service of this process, once the container has made it.
    /// </summary>
    public static ProxyHXTestService Instance { get; private set; }
        
    /// <summary>
    /// Every subscription is set up before the launch at the end, so no state change, output line
    /// or exit code can go by unobserved.
    /// </summary>
    public ProxyHXTestService(
        ILogger<ProxyHXTestService> logger)
        : base("Application.Network.ProxyHX.x64.exe", logger, ["-ntk", "-exit"])
    {
        // Set before any pipeline exists, so Instance already points at this object while the test
        // runs; a second construction would replace it.
        Instance = this;
        string facilityName = "ProxyHX";
        m_eventId = new EventId(1, facilityName);
        // Collects GPU names while the process runs. A line is taken only if it contains "GPU",
        // "#" and "is". It is split once at the first "is", and the remainder is trimmed with
        // trailing dots removed, e.g. "GPU #0 is Card A." gives "Card A". Empty or duplicate names
        // are dropped. The list is handed to GPUList only after exit.
        List<string> gpuList = ["Auto"];
        logger.Log(LogLevel.Information, $"[{facilityName}] running tests...");
            
        // Logs every process state change, including the current state emitted on subscription.
        this.WhenAnyValue(x => x.ProcessState)
            .Subscribe(x => logger.Log(LogLevel.Information, m_eventId, $"[{facilityName}] {x}"))
            .AddToDisposables(this);
            
        // Anything the process writes as an error is logged at Error level; ordinary output is
        // logged at Information.
        Errors.Subscribe(x => logger.Log(LogLevel.Error, m_eventId, $"[{facilityName}] {x}"))
            .AddToDisposables(this);
        Output.Subscribe(x => logger.Log(LogLevel.Information, m_eventId, $"[{facilityName}] {x}"))
            .AddToDisposables(this);

        // Exit code to ENUM conversion
        this.WhenAnyValue(x => x.Exit)
            .Select(x => x.HasValue ? (ProxyHXError)x.Value : ProxyHXError.UNKNOWN_ERROR)
            .BindTo(this, x => x.ProxyHXErrors)
            .AddToDisposables(this);

        // If unknown error -> flag unknown error
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => x == ProxyHXError.UNKNOWN_ERROR)
            .BindTo(this, x => x.TestStateUnknown)
            .AddToDisposables(this);

        // If no HEVC encoder / no GPU -> no HEVC encoding support
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_HEVC_ENC) && !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.SupportsHEVCEncoding)
            .AddToDisposables(this);
            
        // Each codec pipeline follows the same rule: the codec is supported only if its own NO_*
        // flag is absent and NO_GPU is absent too. For example, an exit code that carries NO_GPU
        // sets all six codec flags to false. Skip(1) drops the value emitted on subscription, so
        // only later changes to ProxyHXErrors are applied.
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_HEVC_DEC) && !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.SupportsHEVCDecoding)
            .AddToDisposables(this);
            
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_HEVC10_ENC) && !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.SupportsHEVC10Encoding)
            .AddToDisposables(this);
            
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_HEVC10_DEC) && !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.SupportsHEVC10Decoding)
            .AddToDisposables(this);

        // If no H264 encoder / no GPU -> no H264 encoding support
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_H264_ENC) && !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.SupportsH264Encoding)
            .AddToDisposables(this);
            
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_H264_DEC) && !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.SupportsH264Decoding)
            .AddToDisposables(this);

        // If no GPU -> no GPU
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => !x.HasFlag(ProxyHXError.NO_GPU))
            .BindTo(this, x => x.HasCompatibleGPU)
            .AddToDisposables(this);

        // If Windows 10 required -> flag Windows 10 error
        this.WhenAnyValue(x => x.ProxyHXErrors)
            .Skip(1)
            .Select(x => x.HasFlag(ProxyHXError.WINDOWS_10_REQUIRED))
            .BindTo(this, x => x.Windows10PlusError)
            .AddToDisposables(this);

        // Failure notification
        this.WhenAnyValue(x => x.Windows10PlusError)
            .Skip(1)
            .Where(x => x)
            .Subscribe(_ => logger.Log(LogLevel.Critical, $"[{facilityName}] Cannot run ProxyHX."))
            .AddToDisposables(this);
            
        // Failure notification
        this.WhenAnyValue(x => x.TestStateUnknown)
            .Skip(1)
            .Where(x => x)
            .Subscribe(_ => logger.Log(LogLevel.Error, $"[{facilityName}] Unable to determine if ProxyHX can run."))
            .AddToDisposables(this);
            
        // Skip(1) ignores the default false, so this line is written only after a bound result
        // reports NO_GPU.
        this.WhenAnyValue(x => x.HasCompatibleGPU)
            .Skip(1)
            .Where(x => !x)
            .Subscribe(_ => logger.Log(LogLevel.Information, $"[{facilityName}] No GPU found."))
            .AddToDisposables(this);

        // HEVC notification
        this.WhenAnyValue(x => x.SupportsHEVCEncoding)
            .Skip(1)
            .Subscribe(x => logger.Log(LogLevel.Information, $"[{facilityName}] Supports HEVC Encoding: {x}"))
            .AddToDisposables(this);
            
        // These log lines report codec support, and Skip(1) limits them to changes made after
        // subscription.
        this.WhenAnyValue(x => x.SupportsHEVCDecoding)
            .Skip(1)
            .Subscribe(x => logger.Log(LogLevel.Information, $"[{facilityName}] Supports HEVC Decoding: {x}"))
            .AddToDisposables(this);
            
        this.WhenAnyValue(x => x.SupportsHEVC10Encoding)
            .Skip(1)
            .Subscribe(x => logger.Log(LogLevel.Information, $"[{facilityName}] Supports HEVC 10-bit Encoding: {x}"))
            .AddToDisposables(this);
            
        this.WhenAnyValue(x => x.SupportsHEVC10Decoding)
            .Skip(1)
            .Subscribe(x => logger.Log(LogLevel.Information, $"[{facilityName}] Supports HEVC 10-bit Decoding: {x}"))
            .AddToDisposables(this);

        // H264 notification
        this.WhenAnyValue(x => x.SupportsH264Encoding)
            .Skip(1)
            .Subscribe(x => logger.Log(LogLevel.Information, $"[{facilityName}] Supports h264 Encoding: {x}"))
            .AddToDisposables(this);
            
        // Like the lines above it, this logs a support flag after it changes.
        this.WhenAnyValue(x => x.SupportsH264Decoding)
            .Skip(1)
            .Subscribe(x => logger.Log(LogLevel.Information, $"[{facilityName}] Supports h264 Decoding: {x}"))
            .AddToDisposables(this);

        // Test completed notification
        this.WhenAnyValue(x => x.ProcessState)
            .Where(x => x == ProcessState.Exited)
            .Subscribe(x => TestCompleted = true)
            .AddToDisposables(this);

        #region GPU List
            
        // GPU list
        Output
            .Where(x => !string.IsNullOrEmpty(x) 
                        && x.Contains("GPU") 
                        && x.Contains("#") 
                        && x.Contains("is"))
            .Select(x => x.Split(["is"], 2, StringSplitOptions.None)[1]?.Trim().TrimEnd('.'))
            .Where(x => !string.IsNullOrEmpty(x) && gpuList?.Contains(x) == false)
            .Subscribe(gpuList.Add)
            .AddToDisposables(this);
            
        // Transfer GPU list
        this.WhenAnyValue(x => x.TestCompleted)
            .Where(x => x)
            .Subscribe(_ => GPUList = gpuList)
            .AddToDisposables(this);
            
        #endregion
        
        // Launch comes last, once every pipeline above is attached to ProcessState, Exit, Output
        // and Errors.
        LaunchAsync();
    }
}
