using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Components.UI.Record.Drives
{
    /// <summary>
    /// How safe a recording drive is, from fine to fatal.
    /// </summary>
    public enum DriveRestriction
    {
        None,
        Warning,
        PreFatal,
        NotReady,
        Fatal,
        // The names 051's main window gives them: no restriction, free space low (the space
        // warning), about to fail, not ready, failed.
        Unknown = None,
        Available = Warning,
        NA = PreFatal,
        Disabled = NotReady,
        Disconnected = Fatal
    }

    /// <summary>
    /// A drive that recordings can go to: its root as "C:".
    /// </summary>
    public class RecordDrive
    {
        public RecordDrive(string drive)
        {
            Drive = drive;
        }

        public string Drive { get; private set; }
    }

    /// <summary>
    /// The drives that recordings go to and how close each is to full. Free space under 10 GB
    /// warns, under 2 GB is about to fail, under 500 MB fails; a
    /// drive that is missing or not ready cannot record.
    /// </summary>
    public class DriveManager
    {
        public const long WarningBytes = 10L * 1024 * 1024 * 1024;
        public const long PreFatalBytes = 2L * 1024 * 1024 * 1024;
        public const long FatalBytes = 500L * 1024 * 1024;

        private static readonly DriveManager ms_instance = new DriveManager();

        public static DriveManager Singleton
        {
            get { return ms_instance; }
        }

        /// <summary>
        /// The ready fixed drives, in name order; "C:" when none can be listed.
        /// </summary>
        public static List<RecordDrive> Drives
        {
            get
            {
                List<RecordDrive> drives;
                try
                {
                    drives = DriveInfo.GetDrives()
                        .Where(d => d.DriveType == DriveType.Fixed && d.IsReady && d.Name.Length >= 2 && d.Name[1] == ':')
                        .OrderBy(d => d.Name)
                        .Select(d => new RecordDrive(d.Name.Substring(0, 2).ToUpper()))
                        .ToList();
                }
                catch (Exception)
                {
                    drives = new List<RecordDrive>();
                }
                if (drives.Count == 0)
                    drives.Add(new RecordDrive("C:"));
                return drives;
            }
        }

        /// <summary>
        /// The worst restriction among the drives ("E:"), with the drive that has it (upper
        /// case); None, and no drive, when all are fine.
        /// </summary>
        public DriveRestriction GetDrviesRestriction(IEnumerable<string> drives, out string driveId)
        {
            driveId = null;
            var worst = DriveRestriction.None;
            foreach (var drive in drives.Where(d => !string.IsNullOrEmpty(d)).Select(d => d.ToUpper()).Distinct())
            {
                var restriction = GetRestriction(drive);
                if (restriction > worst)
                {
                    worst = restriction;
                    driveId = drive;
                }
            }
            return worst;
        }

        /// <summary>
        /// The restriction of one drive from its free space.
        /// </summary>
        public static DriveRestriction RestrictionForFreeSpace(long freeBytes)
        {
            if (freeBytes < FatalBytes) return DriveRestriction.Fatal;
            if (freeBytes < PreFatalBytes) return DriveRestriction.PreFatal;
            if (freeBytes < WarningBytes) return DriveRestriction.Warning;
            return DriveRestriction.None;
        }

        private static DriveRestriction GetRestriction(string drive)
        {
            try
            {
                var info = new DriveInfo(drive);
                if (!info.IsReady)
                    return DriveRestriction.NotReady;
                return RestrictionForFreeSpace(info.AvailableFreeSpace);
            }
            catch (Exception)
            {
                return DriveRestriction.NotReady;
            }
        }
    }
}
