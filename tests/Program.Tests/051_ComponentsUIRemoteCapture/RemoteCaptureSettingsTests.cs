using System;
using Components.UI.RemoteCapture;
using Xunit;

namespace Program.Tests.ComponentsUIRemoteCapture
{
    // What the remote-capture windows keep: the monitor layouts and folders (SerializedSettings,
    // saved on exit and read at start), and the machine name check of the rename dialog
    // (MachineInfo, for TeldeFenWindow's rename, which is WPF).
    public class RemoteCaptureSettingsTests
    {
        [Fact]
        public void SettingsSavedOnExitAreReadAtTheNextStart()
        {
            var settings = new SerializedSettings(16);
            settings.PrimaryMonitorWorkspace = 7;
            settings.SecondaryMonitorWorkspace = 2;
            settings.RecordFolder = "/media/rec";
            settings.GrabFolder = "/media/grabs";
            settings.CanShareRecFolders = false;
            settings.Save();

            var reloaded = new SerializedSettings(16);

            Assert.Equal(7, reloaded.PrimaryMonitorWorkspace);
            Assert.Equal(2, reloaded.SecondaryMonitorWorkspace);
            Assert.Equal("/media/rec", reloaded.RecordFolder);
            Assert.Equal("/media/grabs", reloaded.GrabFolder);
            Assert.False(reloaded.CanShareRecFolders);
        }

        [Fact]
        public void OnlyNamesWindowsAcceptsRenameTheMachine()
        {
            // Letters, digits and hyphens, at most 15 (the NetBIOS name), not digits alone.
            Assert.True(MachineInfo.IsValidComputerName("ISO-CORDER-2"));
            Assert.False(MachineInfo.IsValidComputerName(""));
            Assert.False(MachineInfo.IsValidComputerName("IsoCorderStudio01"));
            Assert.False(MachineInfo.IsValidComputerName("1234"));
            Assert.False(MachineInfo.IsValidComputerName("Iso Corder"));
            Assert.False(MachineInfo.IsValidComputerName("Iso_Corder"));

            // A name Windows refuses is not passed on.
            Assert.False(MachineInfo.SetComputerName("Iso.Corder"));
        }
    }
}
