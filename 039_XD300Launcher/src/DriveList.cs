/*
 * Lists the writable removable and fixed drives, wrapping each DriveInfo in NTDriveInfo, which
 * forwards its properties and adds display strings. DriveList fills its observable Drives
 * collection in RefreshList at construction, rebuilds it each time the disk manager raises
 * DiskEnumEvent, and then raises ListUpdated. A drive is kept only if it is ready, its root is not
 * read-only, it is not C: unless the system drive is asked for, and a probe file can be created
 * and deleted at its root.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Each property reads the wrapped DriveInfo on every access rather than caching, so values
    /// describe the drive at the moment of the call.
    /// </summary>
    public sealed class NTDriveInfo
    {
        private DriveInfo m_driveinfo;

        public NTDriveInfo(string driveName)
        {
            m_driveinfo = new DriveInfo(driveName);
        }

        public NTDriveInfo(DriveInfo drive)
        {
            m_driveinfo = drive;
        }

        public long AvailableFreeSpace
        {
            get { return m_driveinfo.AvailableFreeSpace; }
        }

        public string DriveFormat
        {
            get { return m_driveinfo.DriveFormat; }
        }

        public System.IO.DriveType DriveType
        {
            get { return m_driveinfo.DriveType; }
        }

        public bool IsReady
        {
            get { return m_driveinfo.IsReady; }
        }

        public string Name
        {
            get { return m_driveinfo.Name; }
        }

        public DirectoryInfo RootDirectory
        {
            get { return m_driveinfo.RootDirectory; }
        }

        public long TotalFreeSpace
        {
            get { return m_driveinfo.TotalFreeSpace; }
        }

        public long TotalSize
        {
            get { return m_driveinfo.TotalSize; }
        }

        public string VolumeLabel
        {
            get { return m_driveinfo.VolumeLabel; }
            set { m_driveinfo.VolumeLabel = value; }
        }
        /// <summary>
        /// Strips backslashes from the root name, so a drive named "D:\" gives " (D:)" with a
        /// leading space, ready to append to a label.
        /// </summary>
        public string DriveLetterPretty
        {
            get
            {
                return " (" + m_driveinfo.Name.Replace("\\", "") + ")";
            }
        }
        /// <summary>
        /// Label followed by the drive letter, e.g. label DATA on "E:\" gives "DATA (E:)".
        /// </summary>
        public override string ToString()
        {
            return m_driveinfo.VolumeLabel + " (" + m_driveinfo.Name.Replace("\\", "") + ")";
        }
    }

    /////////////////////////////////////////////////////////////////////////
    public class DriveList
    {
        public event EventHandler<EventArgs> ListUpdated;
        public ObservableCollection<NTDriveInfo> Drives = new ObservableCollection<NTDriveInfo>();
        /// <summary>
        /// Per-instance lock, so RefreshList calls from different threads don't interleave Clear
        /// and Add on Drives.
        /// </summary>
        private object lockThis = new object();
        /// <summary>
        /// Leaves m_includeSystemDrive at its default false, so C: is excluded.
        /// </summary>
        public DriveList()
        {
            RefreshList();
            // Subscribes after the first fill; the disk manager's handler list then holds a
            // reference to this instance, and every later DiskEnumEvent rebuilds the list.
            Components.UI.Config.Config2.DiskManager.Inst.DiskEnumEvent += UpdateEvent;
        }
        private readonly bool m_includeSystemDrive;
        /// <summary>
        /// With <paramref name="includeSystemDrive"/> the C: drive is listed too (its callers, 060
        /// and 046, pass over C: themselves where they look for a media drive).
        /// </summary>
        public DriveList(bool includeSystemDrive)
        {
            m_includeSystemDrive = includeSystemDrive;
            RefreshList();
            Components.UI.Config.Config2.DiskManager.Inst.DiskEnumEvent += UpdateEvent;
        }
        /// <summary>
        /// Rebuilds Drives from scratch on each call; a drive that fails a check or throws during
        /// the checks is left out without any error, so an empty result only means no drive passed.
        /// </summary>
        public void RefreshList()
        {
            lock (lockThis)
            {
                Drives.Clear();
                foreach (DriveInfo d in DriveInfo.GetDrives())
                {
                    if (d.IsReady)
                    {
                        if (d.DriveType == DriveType.Removable || d.DriveType == DriveType.Fixed)
                        {
                            try
                            {
                                DirectoryInfo di = new DirectoryInfo(d.Name);
                                if (di != null && (di.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                                {
                                    // Unless the system drive is asked for, any drive whose name
                                    // contains "C:\" is left out, so the system drive is assumed
                                    // to be C:.
                                    if (m_includeSystemDrive || d.Name.Contains("C:\\") == false)
                                    {
                                        // The create-then-delete probe proves write access at the
                                        // root; if either step throws, the drive is not added.
                                        try
                                        {
                                            //might not have permissions to write here...
                                            File.Create(d.Name + "qjjvus.txt").Close();
                                            File.Delete(d.Name + "qjjvus.txt");
                                            NTDriveInfo info = new NTDriveInfo(d);
                                            Drives.Add(info);
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                            }
                            catch { }
                        }
                    }
                }

                // Raised while the lock is still held and after the collection is final, so
                // handlers see the complete list.
                if (ListUpdated != null)
                    ListUpdated(this, EventArgs.Empty);
            }
            
        }
        /// <summary>
        /// Every disk manager notification leads to a full rebuild; sender and arguments are
        /// ignored.
        /// </summary>
        private void UpdateEvent(object sender, EventArgs e)
        {
            RefreshList();
        }
    }
}
