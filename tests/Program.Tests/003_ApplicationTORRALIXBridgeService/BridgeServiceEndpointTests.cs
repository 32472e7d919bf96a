using System.Collections.Generic;
using System.Linq;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.Service.Data;
using Application.TORRALIX.Bridge.Service.Services;
using Microsoft.Extensions.DependencyInjection;
using Program.Tests.ApplicationTORRALIXBridge;
using Web.NDI.Common.API;
using Web.NDI.Common.Data;
using Xunit;
using ServiceProgram = Application.TORRALIX.Bridge.Service.Program;

namespace Program.Tests.ApplicationTORRALIXBridgeService;

/// <summary>
/// The service's endpoints, built through its own registrations as the web host builds them for
/// each call, with a fresh settings object and the helper programs in a temporary folder.
/// </summary>
public class BridgeServiceEndpointTests
{
    private static ServiceProvider CreateServices(BridgeSettings settings)
    {
        var services = new ServiceCollection();
        services.AddLogging();
        ServiceProgram.AddBridgeServices(services);
        services.AddSingleton(settings);
        var provider = services.BuildServiceProvider();
        provider.GetRequiredService<ProxyHXTestService>();
        provider.GetRequiredService<RuntimeInformationService>();
        return provider;
    }

    private static ServiceResponse Call(ServiceProvider services, string method, string route, string value = null)
    {
        var endpoint = EndpointCatalog.Find(typeof(ServiceProgram).Assembly).Single(x => x.Method == method && x.Route == route);
        var instance = EndpointCatalog.Create(services, endpoint.Type);
        return method == "GET"
            ? instance.Get()
            : instance.Post(value == null ? new Dictionary<string, string>() : new Dictionary<string, string> { ["value"] = value });
    }

    [Fact]
    public void EveryRouteIsBuiltAndAnswers()
    {
        using var programs = new FakeHelperProgram();
        using var services = CreateServices(new BridgeSettings());

        var endpoints = EndpointCatalog.Find(typeof(ServiceProgram).Assembly);

        Assert.Equal(30, endpoints.Count(x => x.Method == "GET"));
        Assert.Equal(33, endpoints.Count(x => x.Method == "POST"));
        foreach (var endpoint in endpoints.Where(x => x.Method == "GET"))
        {
            Assert.Null(EndpointCatalog.Create(services, endpoint.Type).Get().Error);
        }
    }

    [Fact]
    public void SettingsAreCheckedAndReachTheSavedModels()
    {
        using var programs = new FakeHelperProgram();
        var settings = new BridgeSettings();
        using var services = CreateServices(settings);

        Assert.Equal(100u, Call(services, "POST", "host/buffer", "0100").Content);
        Assert.Equal(100u, settings.HostModel.BufferLength);
        var tooLong = Call(services, "POST", "host/buffer", "3001");
        Assert.NotNull(tooLong.Error);
        Assert.Equal(100u, tooLong.Content);
        Assert.Equal("'value' is required.", Call(services, "POST", "host/buffer").Error);

        Assert.NotNull(Call(services, "POST", "join/port", "0").Error);
        Assert.Equal("6000", Call(services, "POST", "join/port", "6000").Content);
        Assert.Equal("6000", settings.JoinModel.PortString);

        Assert.Equal("10.1.0.8", Call(services, "POST", "join/ip_address", "10.1.010").Content);
        Assert.NotNull(Call(services, "POST", "join/ip_address", "::1").Error);

        Assert.Equal(AutoStartMode.Join, Call(services, "POST", "auto_start", "2").Content);
        Assert.Equal(2u, Call(services, "POST", "auto_start", "4").Content);
        Assert.Equal(AutoStartMode.Join, settings.AutoStartMode);

        Assert.Equal("1 : HEVC", Call(services, "POST", "host/hx_encoder", "1").Content);
        Assert.NotNull(Call(services, "POST", "host/hx_quality", "9").Error);
        Assert.Equal("2 : NONE", Call(services, "POST", "join/hx_output", "2").Content);

        Assert.Equal("Host encryption key set.", Call(services, "POST", "host/set_encryption_key", "secret").Content);
        Assert.Equal("secret", settings.HostModel.EncryptionKey);
        Call(services, "POST", "host/clear_encryption_key");
        Assert.Equal(string.Empty, settings.HostModel.EncryptionKey);
    }

    [Fact]
    public void GpuIsChosenFromTheTestsList()
    {
        using var programs = new FakeHelperProgram();
        programs.Write("Application.Network.ProxyHX.x64.exe", "echo 'GPU #0 is NVIDIA RTX 4000.'\nexit 0");
        var settings = new BridgeSettings();
        using var services = CreateServices(settings);
        FakeHelperProgram.WaitFor(() => ProxyHXTestService.Instance.GPUList != null);

        Assert.Equal("nvidia rtx 4000", Call(services, "POST", "join/hx_gpu", "nvidia rtx 4000").Content);
        Assert.Equal("nvidia rtx 4000", settings.JoinModel.SelectedGPU);
        var unknown = Call(services, "POST", "host/hx_gpu", "Radeon");
        Assert.Equal("'Radeon' is not a known GPU or is null or empty.", unknown.Error);
        Assert.Equal("Auto", Call(services, "GET", "local/hx_gpu").Content);
    }

    [Fact]
    public void GpuListMissingIsReported()
    {
        using var programs = new FakeHelperProgram();
        using var services = CreateServices(new BridgeSettings());

        Assert.Equal("Failed to obtain GPU list.", Call(services, "POST", "host/hx_gpu", "Auto").Error);
    }

    [Fact]
    public void OneModeRunsAtATime()
    {
        using var programs = new FakeHelperProgram();
        programs.Write(Application.TORRALIX.Bridge.Common.ViewModels.BridgeViewModel.BridgeExecutable, "echo \"bridge $*\"\nexec sleep 30");
        using var services = CreateServices(new BridgeSettings());
        var local = services.GetRequiredService<LocalViewModel>();

        Assert.Equal("Local started.", Call(services, "POST", "local/start").Content);
        FakeHelperProgram.WaitFor(() => local.StatusMessage.StartsWith("bridge"));
        Assert.True(local.IsRunning);
        Assert.Contains("-local", local.StatusMessage);

        Assert.Equal("Bridge service is already running in Local mode.", Call(services, "POST", "host/start").Error);
        Assert.Equal("Host is not running or failed to stop.", Call(services, "POST", "host/stop").Error);

        Assert.Equal("Local stopped.", Call(services, "POST", "local/stop").Content);
        FakeHelperProgram.WaitFor(() => !local.IsRunning && !local.IsShuttingDown);
        Assert.False(services.GetRequiredService<RuntimeInformationService>().IsRunning);
    }
}
