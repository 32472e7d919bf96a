using System;
using System.IO;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.ViewModels;
using Application.TORRALIX.Common;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Program.Tests.ApplicationTORRALIXBridge;

/// <summary>
/// The integrated bridge of the hosted apps (043's and 049's LoadBridgeSettings): each mode's saved
/// settings are copied into its tab's view model and bound both ways, and every change is saved.
/// </summary>
public class IntegratedBridgeSettingsTests
{
    [Fact]
    public void HostTabEditsReachTheHostSettingsAndAreSaved()
    {
        var folder = Path.Combine(Path.GetTempPath(), "bridge-settings-" + Guid.NewGuid().ToString("N"));
        try
        {
            var service = new ApplicationSettingsService(folder);
            var settings = service.Load<BridgeSettings>();
            var host = new HostViewModel(settings, NullLogger<HostViewModel>.Instance);
            settings.HostModel.VerifyIPSettings = true;

            settings.HostModel.CopyTo(host);
            host.CopyTo(settings.HostModel);
            host.ReactiveBindTwoWay(settings.HostModel);
            host.AfterCopy();
            settings.PropertyChanged += (_, _) => service.Save<BridgeSettings>();

            Assert.True(host.VerifyIPSettings);
            host.PortString = "6010";
            settings.HostModel.EncryptionKey = "key";

            Assert.Equal("key", host.EncryptionKey);
            var saved = new ApplicationSettingsService(folder).Load<BridgeSettings>();
            Assert.Equal("6010", saved.HostModel.PortString);
            Assert.Equal("key", saved.HostModel.EncryptionKey);
            Assert.Equal("5990", saved.JoinModel.PortString);
        }
        finally
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
