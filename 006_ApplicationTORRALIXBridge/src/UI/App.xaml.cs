using System.ComponentModel;
using System.Windows;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Bridge.UI.ViewModels;
using Application.TORRALIX.Bridge.UI.Views;
using Application.TORRALIX.Common;
using Microsoft.Extensions.DependencyInjection;

namespace Application.TORRALIX.Bridge.UI;

// 033's Application.TORRALIX.DiscoveryService namespace would hide the bridge's service of that name.
using DiscoveryService = Application.TORRALIX.Bridge.Common.Services.DiscoveryService;

/// <summary>
/// The bridge's start: registers the bridge's settings, services, view models and windows with
/// the application host, runs the GPU test and shows the main window. The bridge settings are
/// saved on every change.
/// </summary>
public partial class App
{
    // The markup compiler writes no entry point for this application definition.
    [STAThread]
    public static void Main()
    {
        var app = new App();
        app.InitializeComponent();
        app.Run();
    }

    private async void Application_Startup(object sender, StartupEventArgs e)
    {
        NDIApplication._HostBuilder.ConfigureServices((context, services) =>
        {
            services.AddSingleton(new LaunchArgumentsService(e.Args));
            services.AddSingleton(x => x.GetRequiredService<ApplicationSettingsService>().Load<BridgeSettings>());
            services.AddSingleton<ProxyHXTestService>();
            services.AddSingleton<DiscoveryService>();
            services.AddSingleton<HostViewModel>();
            services.AddSingleton<ConnectionViewModel>();
            services.AddSingleton<LocalViewModel>();
            services.AddSingleton<MainWindowViewModel>();
            services.AddSingleton<MainWindow>();
            services.AddTransient<SystemStatsWindow>();
            services.AddTransient<LoggingWindow>();
        });
        NDIApplication.Build();
        await NDIApplication._Host.StartAsync();

        var services = NDIApplication._Host.Services;
        var settingsService = services.GetRequiredService<ApplicationSettingsService>();
        services.GetRequiredService<BridgeSettings>().PropertyChanged += (_, _) => settingsService.Save<BridgeSettings>();
        services.GetRequiredService<ProxyHXTestService>();
        services.GetRequiredService<MainWindow>().Show();
    }

    private async void Application_Exit(object sender, ExitEventArgs e)
    {
        using (NDIApplication._Host)
        {
            await NDIApplication._Host.StopAsync();
        }
    }
}
