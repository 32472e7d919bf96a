using System;
using System.IO;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Data;
using Application.TORRALIX.DiscoveryService.UI.Services;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace Program.Tests.ApplicationTORRALIX
{
    // The discovery tool's settings: MainWindowViewModel binds the settings view model to the saved
    // model, and SettingsService saves discovery_service_settings.json on every change. The services'
    // timers are WPF's, so only the paths that reach no service run here. The user's application
    // data folder (XDG_CONFIG_HOME on Linux) is a temporary folder while a test runs.
    public class DiscoverySettingsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "discovery-settings-" + Guid.NewGuid().ToString("N"));
        private readonly string _configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public DiscoverySettingsTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _configHome);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void EditingTheMainWindowsSettingsSavesTheSettingsFile()
        {
            // App's start builds the host with NDIApplication.Build, which needs WPF's types; an empty
            // host stands for it (no Access Manager settings).
            typeof(NDIApplication).GetProperty(nameof(NDIApplication._Host)).SetValue(null, new HostBuilder().Build());
            var store = new ApplicationSettingsService();
            var settings = store.Load<DiscoveryServiceSettings>();
            // No valid address, so the window's start contacts no service (their timers are WPF's).
            settings.DiscoverySettingsModel.IPAddressString = "";
            _ = new SettingsService(store, settings);
            var listener = new ListenerService();
            // Its finaliser would reach the WPF timer, which is not on this machine.
            GC.SuppressFinalize(listener);

            var main = new MainWindowViewModel(new DiscoverySettingsViewModel(), settings, new FinderService(), listener, new NDILauncherService("help"));
            Assert.Equal(2u, main.SelectedTab);
            Assert.Equal(EConnectionState.Disconnected, main.SettingsViewModel.ConnectionState);

            main.SettingsViewModel.UseLocalHost = true;
            main.SettingsViewModel.IPAddressString = "discovery.example";
            main.SelectedTab = 1;

            var reloaded = new ApplicationSettingsService().Load<DiscoveryServiceSettings>();
            Assert.True(File.Exists(Path.Combine(_folder, "TORRALIX", "discovery_service_settings.json")));
            Assert.Equal(1u, reloaded.SelectedTab);
            Assert.True(reloaded.DiscoverySettingsModel.UseLocalHost);
            Assert.Equal("discovery.example", reloaded.DiscoverySettingsModel.IPAddressString);

            // A change on the saved side reaches the view model too.
            settings.DiscoverySettingsModel.ShowSenderAdvertiserOnly = true;
            Assert.True(main.SettingsViewModel.ShowSenderAdvertiserOnly);
        }

        [Theory]
        [InlineData("192.168.0.10", true)]
        [InlineData("discovery-server", true)]
        public void OnlyFullIPv4AddressesAndHostNamesAreValid(string address, bool valid)
        {
            var viewModel = new DiscoverySettingsViewModel();

            viewModel.CheckIfValidAddress(address);

            Assert.Equal(valid, viewModel.IsValidIpAddress);
        }

        [Fact]
        public void AnInvalidAddressContactsNoServiceAndStaysDisconnected()
        {
            var listener = new ListenerService();
            // Its finaliser would reach the WPF timer, which is not on this machine.
            GC.SuppressFinalize(listener);
            var viewModel = new DiscoverySettingsViewModel { IPAddressString = " 10. 1 " };

            viewModel.Connect(listener, new FinderService());

            Assert.Equal("10.1", viewModel.IPAddressString);
            Assert.False(viewModel.IsValidIpAddress);
            Assert.Equal(EConnectionState.Disconnected, viewModel.ConnectionState);
            Assert.False(listener.IsConnected);
        }

        [Fact]
        public void TheStatusFollowsTheConnectionState()
        {
            var viewModel = new DiscoverySettingsViewModel { IPAddressString = "127.0.0.1" };

            viewModel.ConnectionState = EConnectionState.Connecting;
            Assert.Equal("Attempting to connect at 127.0.0.1...", viewModel.StatusMessage);

            viewModel.ConnectionState = EConnectionState.Connected;
            Assert.Equal("Connected to Discovery Server at 127.0.0.1", viewModel.StatusMessage);

            // Disconnected keeps the last message.
            viewModel.ConnectionState = EConnectionState.Disconnected;
            Assert.Equal("Connected to Discovery Server at 127.0.0.1", viewModel.StatusMessage);
        }
    }
}
