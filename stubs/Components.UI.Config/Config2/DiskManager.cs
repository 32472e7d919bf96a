// Replacement for Components.UI.Config's drive list (Config2.DiskManager), written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Components.UI.Config.Config2
{
    /// <summary>
    /// The drives of this machine.
    /// </summary>
    public class DiskManager
    {
        public static DiskManager Inst { get; } = new DiskManager();

        /// <summary>
        /// Raised when the drives of the machine have changed, so that drive lists read them again.
        /// </summary>
        public event EventHandler DiskEnumEvent;

        private System.Threading.Timer m_monitor;
        private string m_drivesSeen = "";

        /// <summary>
        /// Starts the drive list; with monitorDrives it watches the machine's ready drives (every
        /// two seconds) and raises DiskEnumEvent when they change. The other options of the
        /// callers are not read here.
        /// </summary>
        public static void InitDiskManager(bool monitorDrives, int maxDrives, bool option = false)
        {
            if (monitorDrives && Inst.m_monitor == null)
            {
                Inst.m_drivesSeen = Inst.ReadyDriveNames();
                Inst.m_monitor = new System.Threading.Timer(_ => Inst.CheckDrives(), null, 2000, 2000);
            }
        }

        /// <summary>Stops watching the drives.</summary>
        public void DriveMonitoring_Stop()
        {
            m_monitor?.Dispose();
            m_monitor = null;
        }

        /// <summary>Forgets the drives seen, so the next look reports them all as changed.</summary>
        public void ClearCache()
        {
            m_drivesSeen = "";
        }

        /// <summary>Tells the drive lists to read the drives again.</summary>
        public void SignalDiskEnumEvent()
        {
            m_drivesSeen = ReadyDriveNames();
            DiskEnumEvent?.Invoke(this, EventArgs.Empty);
        }

        private void CheckDrives()
        {
            if (ReadyDriveNames() != m_drivesSeen)
            {
                SignalDiskEnumEvent();
            }
        }

        private string ReadyDriveNames()
        {
            return string.Join("|", GetDrives(true).Select(drive => drive.Name));
        }

        /// <summary>
        /// The ready drives that can be written (fixed, and network or removable ones when asked)
        /// with at least the free bytes given.
        /// </summary>
        public List<DriveInfo> GetWritableDrives(long minimumFreeBytes, bool includeNetwork, bool includeRemovable)
        {
            return GetDrives(true).Where(drive =>
                (drive.DriveType == DriveType.Fixed
                 || (includeNetwork && drive.DriveType == DriveType.Network)
                 || (includeRemovable && drive.DriveType == DriveType.Removable))
                && drive.AvailableFreeSpace >= minimumFreeBytes).ToList();
        }

        /// <summary>
        /// Every drive, or with readyOnly only those that can be read now.
        /// </summary>
        public List<DriveInfo> GetDrives(bool readyOnly)
        {
            return DriveInfo.GetDrives().Where(drive => !readyOnly || drive.IsReady).ToList();
        }
    }
}
