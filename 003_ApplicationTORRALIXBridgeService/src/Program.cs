using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.Service.Data;
using Application.TORRALIX.Bridge.Service.Services;
using Application.TORRALIX.Common;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Web.NDI.Common.API;

namespace Application.TORRALIX.Bridge.Service;

/// <summary>
/// The Bridge service: the three bridge modes without a window, driven through the web API
/// (every [Get]/[Post] endpoint of this assembly, at "/" + its route; the address comes from
/// --urls, else http://localhost:5000). The bridge settings are saved on every change, and the
/// auto start mode's bridge starts with the service.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        AddBridgeServices(builder.Services);
        var app = builder.Build();
        app.MapServiceEndpoints(typeof(Program).Assembly);
        StartBridge(app.Services);
        app.Run();
    }

    /// <summary>
    /// The bridge's settings, services and modes, as the endpoints take them.
    /// </summary>
    public static void AddBridgeServices(IServiceCollection services)
    {
        services.AddSingleton<ApplicationSettingsService>();
        services.AddSingleton(x => x.GetRequiredService<ApplicationSettingsService>().Load<BridgeSettings>());
        services.AddSingleton<BridgeModel>(x => x.GetRequiredService<BridgeSettings>().LocalModel);
        services.AddSingleton<ProxyHXTestService>();
        services.AddSingleton<HostViewModel>();
        services.AddSingleton<ConnectionViewModel>();
        services.AddSingleton<LocalViewModel>();
        services.AddSingleton<RuntimeInformationService>();
    }

    /// <summary>
    /// Runs the GPU test, saves the settings on each change and starts the auto start mode.
    /// </summary>
    public static void StartBridge(IServiceProvider services)
    {
        var settings = services.GetRequiredService<BridgeSettings>();
        var settingsService = services.GetRequiredService<ApplicationSettingsService>();
        settings.PropertyChanged += (_, _) => settingsService.Save<BridgeSettings>();
        services.GetRequiredService<ProxyHXTestService>();
        services.GetRequiredService<RuntimeInformationService>();

        BridgeViewModel autoStart = settings.AutoStartMode switch
        {
            AutoStartMode.Host => services.GetRequiredService<HostViewModel>(),
            AutoStartMode.Join => services.GetRequiredService<ConnectionViewModel>(),
            AutoStartMode.Local => services.GetRequiredService<LocalViewModel>(),
            _ => null
        };
        if (autoStart is { CanExecuteStartCommand: true })
        {
            autoStart.StartCommand.Execute().Subscribe();
        }
    }
}
