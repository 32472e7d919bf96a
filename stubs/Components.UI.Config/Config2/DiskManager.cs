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

        /// <summary>
        /// Every drive, or with readyOnly only those that can be read now.
        /// </summary>
        public List<DriveInfo> GetDrives(bool readyOnly)
        {
            return DriveInfo.GetDrives().Where(drive => !readyOnly || drive.IsReady).ToList();
        }
    }
}
