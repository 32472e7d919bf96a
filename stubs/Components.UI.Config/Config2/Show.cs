// Replacement for Components.UI.Config's replay session (Config2.Show), written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Components.UI.Config.Config2
{
    /// <summary>
    /// A replay session: the folder &lt;sessions folder&gt;/&lt;name&gt; holding show_data.xml, which
    /// lists the drives that record the session's cameras. On each drive the session's recordings
    /// go to &lt;drive&gt;/&lt;name of the sessions folder&gt;/&lt;name&gt;, one file a camera and
    /// track (RecordedFilenameFormat). Primary drives come first, then the backup drives, which
    /// record the same cameras again. A saved state (LoadState) is &lt;id&gt;.xml in the session's
    /// folder.
    /// </summary>
    public class Show
    {
        private const string ShowFileName = "show_data.xml";

        private readonly List<Drive> m_drives = new List<Drive>();
        private string m_dedicatedThumbnailDrive = "";
        private string m_folder = "";

        private class Drive
        {
            public string Name;
            public int CamA;
            public int CamB;
            public bool Primary;
            public string SessionPath;
            public bool Mounted;
        }

        private Show()
        {
        }

        public string Name { get; private set; }

        public string GUID { get; private set; }

        public int DriveCount
        {
            get { return m_drives.Count; }
        }

        /// <summary>
        /// The name of one recorded file: {0} is the camera (from 1) and {1} the track.
        /// </summary>
        public string RecordedFilenameFormat
        {
            get { return "Zennonia_ReplayX_Stream{0}_Track{1}.mov"; }
        }

        /// <summary>
        /// True when no session of that name is in the sessions folder.
        /// </summary>
        public static bool IsUniqueName(string sessionPath, string sessionName)
        {
            return !Directory.Exists(Path.Combine(sessionPath, sessionName));
        }

        /// <summary>
        /// The session of that name, or null when it has no readable show_data.xml.
        /// </summary>
        public static Show Load(string sessionPath, string sessionName)
        {
            if (string.IsNullOrEmpty(sessionPath) || string.IsNullOrEmpty(sessionName))
            {
                return null;
            }
            string file = Path.Combine(sessionPath, sessionName, ShowFileName);
            if (!File.Exists(file))
            {
                return null;
            }
            XElement xml;
            try
            {
                xml = XElement.Load(file);
            }
            catch (Exception)
            {
                return null;
            }

            var show = new Show
            {
                Name = (string)xml.Attribute("name") ?? sessionName,
                GUID = (string)xml.Attribute("guid") ?? "",
                m_dedicatedThumbnailDrive = (string)xml.Attribute("thumbnail_drive") ?? "",
                IsDebug = (bool?)xml.Attribute("debug") ?? false
            };
            show.m_folder = Path.Combine(sessionPath, sessionName);
            foreach (XElement drive in xml.Elements("drive"))
            {
                show.m_drives.Add(new Drive
                {
                    Name = (string)drive.Attribute("name") ?? "",
                    CamA = (int?)drive.Attribute("cam_a") ?? 0,
                    CamB = (int?)drive.Attribute("cam_b") ?? 0,
                    Primary = (bool?)drive.Attribute("primary") ?? true,
                    SessionPath = (string)drive.Attribute("path") ?? ""
                });
            }
            show.ValidateDrives();
            return show;
        }

        /// <summary>
        /// Makes a session whose drives are the primary pool, then the backup pool.
        /// </summary>
        public static Show New(string sessionPath, string sessionName, List<ShowDrive> primaryDrives, List<ShowDrive> backupDrives, string dedicatedThumbnailDrive)
        {
            return Create(sessionPath, sessionName, primaryDrives, backupDrives, dedicatedThumbnailDrive, false);
        }

        /// <summary>
        /// The same, with the thumbnail drive given by its place in the list (none when outside it).
        /// </summary>
        public static Show New(string sessionPath, string sessionName, List<ShowDrive> drives, int dedicatedThumbnailVolume, bool overwrite)
        {
            return New(sessionPath, sessionName, drives, ThumbnailDriveOf(drives, dedicatedThumbnailVolume), overwrite);
        }

        private static string ThumbnailDriveOf(List<ShowDrive> drives, int volume)
        {
            return drives != null && volume >= 0 && volume < drives.Count ? drives[volume].m_drive_name : "";
        }

        /// <summary>
        /// A session marked for debugging ("debug" in show_data.xml) takes the drives of the
        /// launcher configuration each time it loads.
        /// </summary>
        public bool IsDebug { get; private set; }

        /// <summary>
        /// Records the session on these drives from now on (all primary) and saves the session.
        /// </summary>
        public void ReconfigureShowDrives(List<ShowDrive> drives, int dedicatedThumbnailVolume)
        {
            string sessionsFolderName = Path.GetFileName(Path.GetDirectoryName(m_folder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) ?? "");
            m_drives.Clear();
            foreach (ShowDrive drive in drives ?? new List<ShowDrive>())
            {
                m_drives.Add(new Drive
                {
                    Name = drive.m_drive_name,
                    CamA = drive.m_camA,
                    CamB = drive.m_camB,
                    Primary = true,
                    SessionPath = Path.Combine(drive.m_drive_name ?? "", sessionsFolderName, Name)
                });
            }
            m_dedicatedThumbnailDrive = ThumbnailDriveOf(drives, dedicatedThumbnailVolume);
            SaveShowFile();
            ValidateDrives();
        }

        /// <summary>
        /// The cameras (from 1) that a drive records which is not there now.
        /// </summary>
        public List<int> GetRecordedInputsMissingDrives()
        {
            return m_drives.Where(d => !d.Mounted).SelectMany(d => new[] { d.CamA, d.CamB }).Where(cam => cam > 0).Distinct().OrderBy(cam => cam).ToList();
        }

        /// <summary>
        /// Removes a saved state of the session.
        /// </summary>
        public void RemoveState(string id)
        {
            string file = Path.Combine(m_folder, id + ".xml");
            if (File.Exists(file))
                File.Delete(file);
        }

        /// <summary>
        /// A media path as the session saves it: the full path, which ToNativePath finds again
        /// (under another drive's root when the drive letters changed).
        /// </summary>
        public string ToSerializePath(string path)
        {
            return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
        }

        private void SaveShowFile()
        {
            Directory.CreateDirectory(m_folder);
            new XElement("show",
                new XAttribute("name", Name),
                new XAttribute("guid", GUID),
                new XAttribute("thumbnail_drive", m_dedicatedThumbnailDrive),
                IsDebug ? new XAttribute("debug", true) : null,
                m_drives.Select(d => new XElement("drive",
                    new XAttribute("name", d.Name ?? ""),
                    new XAttribute("cam_a", d.CamA),
                    new XAttribute("cam_b", d.CamB),
                    new XAttribute("primary", d.Primary),
                    new XAttribute("path", d.SessionPath ?? "")))).Save(Path.Combine(m_folder, ShowFileName));
        }

        /// <summary>
        /// Makes a session recorded on the drives given. An existing session of that name is
        /// replaced only with overwrite; otherwise no session is made and null is returned.
        /// </summary>
        public static Show New(string sessionPath, string sessionName, List<ShowDrive> drives, string dedicatedThumbnailDrive, bool overwrite)
        {
            return Create(sessionPath, sessionName, drives, new List<ShowDrive>(), dedicatedThumbnailDrive, overwrite);
        }

        private static Show Create(string sessionPath, string sessionName, List<ShowDrive> primaryDrives, List<ShowDrive> backupDrives, string dedicatedThumbnailDrive, bool overwrite)
        {
            if (string.IsNullOrEmpty(sessionPath) || string.IsNullOrEmpty(sessionName))
            {
                return null;
            }
            string folder = Path.Combine(sessionPath, sessionName);
            string file = Path.Combine(folder, ShowFileName);
            if (File.Exists(file) && !overwrite)
            {
                return null;
            }

            string sessionsFolderName = Path.GetFileName(sessionPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            var show = new Show
            {
                Name = sessionName,
                GUID = Guid.NewGuid().ToString(),
                m_dedicatedThumbnailDrive = dedicatedThumbnailDrive ?? ""
            };
            show.m_folder = folder;
            foreach (var (drive, primary) in primaryDrives.Select(d => (d, true)).Concat(backupDrives.Select(d => (d, false))))
            {
                show.m_drives.Add(new Drive
                {
                    Name = drive.m_drive_name,
                    CamA = drive.m_camA,
                    CamB = drive.m_camB,
                    Primary = primary,
                    SessionPath = Path.Combine(drive.m_drive_name, sessionsFolderName, sessionName)
                });
            }

            show.SaveShowFile();

            // The session's folder is made on every recording drive that is there now.
            show.ValidateDrives();
            foreach (Drive drive in show.m_drives.Where(d => d.Mounted))
            {
                Directory.CreateDirectory(drive.SessionPath);
            }
            return show;
        }

        /// <summary>
        /// Looks again which drives are there; true when all of them are.
        /// </summary>
        public bool ValidateDrives()
        {
            foreach (Drive drive in m_drives)
            {
                drive.Mounted = !string.IsNullOrEmpty(drive.Name) && Directory.Exists(drive.Name);
            }
            return m_drives.All(d => d.Mounted);
        }

        public bool IsDriveMounted(int driveNo)
        {
            return driveNo >= 0 && driveNo < m_drives.Count && m_drives[driveNo].Mounted;
        }

        /// <summary>
        /// Whether the drive records that camera (from 1).
        /// </summary>
        public bool IsDriveRecordingInputNo(int driveNo, int inputNo)
        {
            if (driveNo < 0 || driveNo >= m_drives.Count || inputNo <= 0)
            {
                return false;
            }
            return m_drives[driveNo].CamA == inputNo || m_drives[driveNo].CamB == inputNo;
        }

        /// <summary>
        /// The session's folder on the drive, or "" when the drive is not there.
        /// </summary>
        public string GetSessionPathOnDrive(int driveNo)
        {
            return IsDriveMounted(driveNo) ? m_drives[driveNo].SessionPath : "";
        }

        /// <summary>
        /// The drive kept for thumbnails ("" for none); with onlyIfMounted, "" also when that
        /// drive is not there. The NDI recorder keeps its thumbnails there too, so usingNdiRecorder
        /// changes nothing.
        /// </summary>
        public string GetDedicatedThumbnailDrive(bool onlyIfMounted, bool usingNdiRecorder)
        {
            if (onlyIfMounted && !Directory.Exists(m_dedicatedThumbnailDrive))
            {
                return "";
            }
            return m_dedicatedThumbnailDrive;
        }

        /// <summary>
        /// A saved state of the session (a clip list, the bucket...): the file &lt;id&gt;.xml in the
        /// session's folder, or null when it was never saved or cannot be read.
        /// </summary>
        public XElement LoadState(string id)
        {
            string file = Path.Combine(m_folder, id + ".xml");
            if (!File.Exists(file))
            {
                return null;
            }
            try
            {
                return XElement.Load(file);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The recording of a camera (input, from 1) on one track, on the first drive that is
        /// there and records that camera (primary drives before backups); null when there is none.
        /// </summary>
        public string ToNativePath(int inputNo, int trackNo)
        {
            for (int driveNo = 0; driveNo < m_drives.Count; driveNo++)
            {
                if (IsDriveMounted(driveNo) && IsDriveRecordingInputNo(driveNo, inputNo))
                {
                    return Path.Combine(m_drives[driveNo].SessionPath, string.Format(RecordedFilenameFormat, inputNo, trackNo));
                }
            }
            return null;
        }

        /// <summary>
        /// A saved media path as it is found on this machine, as the form with missing.
        /// </summary>
        public string ToNativePath(string path)
        {
            bool missing = false;
            return ToNativePath(path, ref missing);
        }

        /// <summary>
        /// The session's drives with the cameras each records, primary drives first; with
        /// onlyIfMounted, only those that are there now.
        /// </summary>
        public List<ShowDrive> GetShowDrives(bool onlyIfMounted)
        {
            return m_drives.Where(d => !onlyIfMounted || d.Mounted)
                .Select(d => new ShowDrive { m_drive_name = d.Name, m_camA = d.CamA, m_camB = d.CamB }).ToList();
        }

        /// <summary>
        /// The cameras (inputs, from 1) that some drive of the session records, in order.
        /// </summary>
        public List<int> GetRecordedInputs()
        {
            return m_drives.SelectMany(d => new[] { d.CamA, d.CamB }).Where(cam => cam > 0).Distinct().OrderBy(cam => cam).ToList();
        }

        /// <summary>
        /// Saves a state of the session as &lt;id&gt;.xml in its folder, where LoadState reads it;
        /// true once written.
        /// </summary>
        public bool SaveState(string id, XElement state)
        {
            Directory.CreateDirectory(m_folder);
            state.Save(Path.Combine(m_folder, id + ".xml"));
            return true;
        }

        /// <summary>
        /// A saved media path as it is found on this machine: the path itself when the file is
        /// there, else the same folders and file under the root of another ready drive. missing
        /// tells whether it was found; when not, the path is given back as it was.
        /// </summary>
        public string ToNativePath(string path, ref bool missing)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    missing = false;
                    return path;
                }
                string relative = path.Substring(Path.GetPathRoot(path).Length);
                foreach (DriveInfo drive in DiskManager.Inst.GetDrives(true))
                {
                    string candidate = Path.Combine(drive.RootDirectory.FullName, relative);
                    if (File.Exists(candidate))
                    {
                        missing = false;
                        return candidate;
                    }
                }
            }
            missing = true;
            return path;
        }
    }
}
