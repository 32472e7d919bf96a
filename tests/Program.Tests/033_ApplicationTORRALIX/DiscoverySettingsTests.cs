using System;
using System.IO;
using System.Text.Json;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.UI.Data;
using Application.TORRALIX.DiscoveryService.UI.Services;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;
using Xunit;

namespace Program.Tests.ApplicationTORRALIX
{
    // The discovery tool's settings: the settings view model is bound to the saved model as
    // MainWindowViewModel binds them, and SettingsService saves discovery_service_settings.json on
    // every change. The services' timers are WPF's, so only the paths that reach no service run here.
    public class DiscoverySettingsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "discovery-settings-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }

        [Fact]
        public void EditingTheSettingsViewModelSavesTheSettingsFile()
        {
            var store = new ApplicationSettingsService(_folder);
            var settings = store.Load<DiscoveryServiceSettings>();
            _ = new SettingsService(store, settings);
            var viewModel = new DiscoverySettingsViewModel();

            settings.DiscoverySettingsModel.CopyTo(viewModel);
            viewModel.CopyTo(settings.DiscoverySettingsModel);
            using var binding = viewModel.ReactiveBindTwoWay(settings.DiscoverySettingsModel);

            viewModel.UseLocalHost = true;
            viewModel.IPAddressString = "discovery.example";
            settings.SelectedTab = 1;

            var path = Path.Combine(_folder, "discovery_service_settings.json");
            using (var saved = JsonDocument.Parse(File.ReadAllText(path)))
            {
                var model = saved.RootElement.GetProperty("DiscoverySettingsModel");
                Assert.True(model.GetProperty("uselocalhost").GetBoolean());
                Assert.Equal("discovery.example", model.GetProperty("ipaddressstring").GetString());
            }

            var reloaded = new ApplicationSettingsService(_folder).Load<DiscoveryServiceSettings>();
            Assert.Equal(1u, reloaded.SelectedTab);
            Assert.True(reloaded.DiscoverySettingsModel.UseLocalHost);
            Assert.Equal("discovery.example", reloaded.DiscoverySettingsModel.IPAddressString);

            // A change on the saved side reaches the view model too.
            settings.DiscoverySettingsModel.ShowSenderAdvertiserOnly = true;
            Assert.True(viewModel.ShowSenderAdvertiserOnly);
        }

        [Fact]
        public void AnUnreadableSettingsFileGivesTheDefaults()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "discovery_service_settings.json"), "{ not json");

            var settings = new ApplicationSettingsService(_folder).Load<DiscoveryServiceSettings>();

            Assert.Equal(2u, settings.SelectedTab);
            Assert.Equal("127.0.0.1", settings.DiscoverySettingsModel.IPAddressString);
        }

        [Theory]
        [InlineData("192.168.0.10", true)]
        [InlineData("discovery-server", true)]
        [InlineData("10.1", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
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
