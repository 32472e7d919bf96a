using System;
using System.Collections;
using System.Collections.Generic;
using Components.UI.Config;
using Components.UI.RemoteCapture;
using Xunit;

namespace Program.Tests.ComponentsUIRemoteCapture
{
    // What the remote-capture windows keep in the session: the monitor layouts and folders
    // (SerializedSettings, saved on exit and read at start) and the audio routing masks.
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
        public void RoutingMasksAreSavedToAndReadFromTheSession()
        {
            string tag = "Product_RoutingMasks_16ch_" + Guid.NewGuid().ToString("N");
            var saved = new List<BitArray> { new BitArray(256), new BitArray(256) };
            saved[0][0] = true;     // first block, most significant bit
            saved[0][63] = true;    // first block, least significant bit
            saved[0][64] = true;    // second block
            saved[1][255] = true;   // the last bit of the second display

            RoutingMaskStore.Save(SessionHandler.GetSessionHandler(), tag, saved, 16, 2);
            Assert.Equal("9223372036854775809|9223372036854775808|0|0#0|0|0|1",
                SessionHandler.GetSessionHandler().GetAttribute("value", tag));

            var loaded = new List<BitArray> { new BitArray(256), new BitArray(256) };
            Assert.True(RoutingMaskStore.Load(SessionHandler.GetSessionHandler(), tag, loaded));
            for (int display = 0; display < 2; display++)
            {
                for (int bit = 0; bit < 256; bit++)
                {
                    Assert.Equal(saved[display][bit], loaded[display][bit]);
                }
            }
        }

        [Fact]
        public void RoutingMasksThatAreMissingOrDoNotFitAreNotLoaded()
        {
            string tag = "Product_RoutingMasks_8ch_" + Guid.NewGuid().ToString("N");
            var masks = new List<BitArray> { new BitArray(64) };

            // Nothing saved: the window applies its default.
            Assert.False(RoutingMaskStore.Load(SessionHandler.GetSessionHandler(), tag, masks));

            // Two displays saved for a window of one.
            SessionHandler.GetSessionHandler().SetAttribute("value", "1#1", tag, false);
            Assert.False(RoutingMaskStore.Load(SessionHandler.GetSessionHandler(), tag, masks));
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
