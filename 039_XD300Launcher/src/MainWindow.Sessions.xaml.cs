/*
 * Manages launcher sessions and starts companion executables. Each session is a folder under
 * m_SessionsPath that holds a <name>.Session XML file whose root element is "session". Sessions
 * are created blank or copied from a template, can be renamed, and can be marked for cleanup
 * exclusion. Blank and template creation first check the trimmed name with CheckSessionName.
 * Template copy and rename call CreateLauncherScript and run ConfigParser over m_Launcher before
 * touching files. The XD300, LiveText, add-on and SpeedEdit launchers share the
 * m_LaunchingApplication flag, which is set before a start and cleared here only when no
 * executable is found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using System.Xml.Serialization;
using Components.UI.Config;
using Components.UI.Config.Config2;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Framework.UI;
using Framework.UI.Admin;

namespace XD300_Launcher
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Checks the trimmed target name and, if it fails, shows a warning and returns null.
        /// Otherwise it returns the template item's caption with its first three characters
        /// removed, so a caption of "abcDemo" gives "Demo". The result is the template's name, not
        /// targetName.
        /// </summary>
        private string GetSessionNameFromTemplateCombo(ComboBoxItem template, string targetName)
        {
            targetName = targetName.Trim();
            string message = CheckSessionName(targetName);
            if (message != null)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", message), this);
                return null;
            }
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(m_SessionsPath);
            string templateTag = template.Tag as string;
            stringBuilder[0] = templateTag[0];
            stringBuilder.ToString();
            return (template.Content as string).Remove(0, 3);
        }

        /// <summary>
        /// Copies a template session into a new session named targetName under m_SessionsPath. It
        /// rewrites the name in the .Session file, copies only the bucket, output and tag state
        /// files, and rebuilds the show with the template's drives and thumbnail drive. Returns
        /// false if the launcher script fails, the name is invalid, the template folder is
        /// missing or a copy step fails.
        /// </summary>
        private bool CreateSessionFromTemplate(ComboBoxItem template, string targetName)
        {
            // The launcher script is produced before anything is read or written. If it fails,
            // nothing is created and this method opens no dialog.
            if (!CreateLauncherScript())
            {
                return false;
            }
            targetName = targetName.Trim();
            string message = CheckSessionName(targetName);
            if (message != null)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", message), this);
                return false;
            }
            // The template's sessions root is m_SessionsPath with its first character replaced by
            // the first character of the template item's Tag. For a rooted path that character is
            // the drive letter: m_SessionsPath "D:\Sessions\" and a Tag starting with "E" give
            // "E:\Sessions\". The Tag must be a non-empty string.
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(m_SessionsPath);
            string templateTag = template.Tag as string;
            stringBuilder[0] = templateTag[0];
            string templateSessionsPath = string.Empty;
            string templateName = string.Empty;
            templateSessionsPath = stringBuilder.ToString();
            templateName = template.Content as string;
            templateName = templateName.Remove(0, 3);
            string sourcePath = templateSessionsPath + templateName + "\\";
            string sourceSessionFile = sourcePath + templateName + ".Session";
            string destPath = m_SessionsPath + targetName + "\\";
            string destSessionFile = destPath + targetName + ".Session";
            // A missing template folder returns false without a dialog, before any destination
            // folder exists.
            if (!Directory.Exists(sourcePath))
            {
                return false;
            }
            // This parse and the .Session read below run before the try block. An exception from
            // them reaches the caller, and no cleanup is needed because nothing has been written
            // yet.
            new ConfigParser(m_ProductConfig.Name, templateName, null).Parse(m_Launcher, false);
            XElement xElement = null;
            if (File.Exists(sourceSessionFile))
            {
                StreamReader streamReader = new StreamReader(sourceSessionFile);
                xElement = XElement.Parse(streamReader.ReadToEnd());
                streamReader.Close();
                // Only a root named "session", in any letter case, gets its name attribute set to
                // targetName. Any other root is still saved unchanged as the new .Session file.
                if (xElement.Name.ToString().ToLower() == "session")
                {
                    if (xElement.Attribute("name") == null)
                    {
                        xElement.SetAttributeValue("name", targetName);
                    }
                    else
                    {
                        xElement.Attribute("name").Value = targetName;
                    }
                }
            }
            try
            {
                DirectoryInfo sourceDirectory = new DirectoryInfo(sourcePath);
                DirectoryInfo destDirectory = new DirectoryInfo(destPath);
                if (!destDirectory.Exists)
                {
                    destDirectory.Create();
                }
                if (xElement != null)
                {
                    SaveWithoutXMLHeader(xElement, destSessionFile);
                }
                FileInfo[] files = sourceDirectory.GetFiles();
                foreach (FileInfo fileInfo in files)
                {
                    // A file is copied only if both tests pass. The extension must be empty,
                    // ".csv" or ".data". The full name, extension included, must be exactly
                    // Bucket, Output0 or Output1, or start with FC4_serialization or TagsList. So
                    // "Bucket" and "TagsList.data" are copied, but "Bucket.csv" (not an exact
                    // match) and "TagsList.xml" (wrong extension) are not.
                    if ((string.IsNullOrEmpty(fileInfo.Extension) || !(fileInfo.Extension != ".csv") || !(fileInfo.Extension != ".data"))
                        && (fileInfo.Name.Equals("Bucket") || fileInfo.Name.Equals("Output0")
                        || fileInfo.Name.Equals("Output1") || fileInfo.Name.StartsWith("FC4_serialization") || fileInfo.Name.StartsWith("TagsList")))
                    {
                        string destFileName = Path.Combine(destPath, fileInfo.Name);
                        // CopyTo without overwrite throws if destPath already holds a file of that
                        // name, which sends control to the catch below.
                        fileInfo.CopyTo(destFileName);
                    }
                }
                // The show is rebuilt rather than copied. The template show is loaded from the
                // template root and its drives are validated. A new show is then created under
                // m_SessionsPath with the template's drive list and dedicated thumbnail drive, and
                // LoadBucket carries over only the tab names.
                Show oldshow = Components.UI.Config.Config2.Show.Load(templateSessionsPath, templateName);
                oldshow.ValidateDrives();
                List<ShowDrive> showDrives = oldshow.GetShowDrives(true);
                string dedicatedThumbnailDrive = oldshow.GetDedicatedThumbnailDrive(true, true);
                Show newShow = Components.UI.Config.Config2.Show.New(m_SessionsPath, targetName, showDrives, dedicatedThumbnailDrive, false);
                LoadBucket(oldshow, newShow);
            }
            catch
            {
                // Any failure inside the try removes the destination folder recursively, including
                // files already copied into it. If that delete also fails, the result is still
                // false.
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Create session from template failed."), this);
                try
                {
                    Directory.Delete(destPath, recursive: true);
                }
                catch
                {
                    return false;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the clip-list and playlist tab names from the old show's saved state into the new
        /// show. The tab counts come from the num_clip_collections and num_playlist_collections
        /// attributes of the old Bucket state. Each count falls back to DEFAULT_TAB_NUM_COLLECTION
        /// when its attribute or the Bucket state is missing. For example, num_clip_collections="3"
        /// with no playlist attribute handles ClipList0 to ClipList2 plus
        /// DEFAULT_TAB_NUM_COLLECTION playlists. If either show is null, nothing happens.
        /// </summary>
        private void LoadBucket(Show oldshow, Show newShow)
        {
            int clipListCount = DEFAULT_TAB_NUM_COLLECTION;
            int playlistCount = clipListCount;
            if (oldshow != null && newShow != null)
            {
                XElement xElement = oldshow.LoadState("Bucket");
                if (xElement != null)
                {
                    // The nullable int cast throws FormatException for a value that is not an
                    // integer. When called from CreateSessionFromTemplate, that exception ends in
                    // its catch.
                    clipListCount = (int?)xElement.Attribute("num_clip_collections") ?? clipListCount;
                    playlistCount = (int?)xElement.Attribute("num_playlist_collections") ?? playlistCount;
                }
                for (int i = 0; i < clipListCount; i++)
                {
                    LoadTabName(string.Format("ClipList{0}", i), oldshow, newShow);
                }
                for (int i = 0; i < playlistCount; i++)
                {
                    LoadTabName(string.Format("Playlist{0}", i), oldshow, newShow);
                }
            }
        }

        /// <summary>
        /// Writes a fresh state element for the tab into the new show, keeping only the old state's
        /// name attribute and dropping all other content. If the old show has no state under
        /// filename, nothing is written.
        /// </summary>
        private void LoadTabName(string filename, Show oldshow, Show newShow)
        {
            if (oldshow == null || newShow == null)
            {
                return;
            }
            XElement xElement = oldshow.LoadState(filename);
            if (xElement != null)
            {
                // The match ignores case, so "ClipList0" yields a clip_list element and every
                // other filename yields playlist.
                XName name = filename.StartsWith("cliplist", StringComparison.OrdinalIgnoreCase) ? "clip_list" : "playlist";
                string value = (string)xElement.Attribute("name");
                // XElement ignores null content, so a tab without a name attribute becomes an
                // element with no attributes.
                XElement element = new XElement(name, value == null ? null : new XAttribute("name", value));
                newShow.SaveState(filename, element);
            }
        }

        /// <summary>
        /// Sets exclude_from_cleanup on the session root, rewrites the file, and returns the flag
        /// value now in effect as far as this method knows. On success that is excludeFromCleanup.
        /// When the file is missing or its root is not "session" in any letter case, it returns the
        /// opposite and leaves the file untouched: asking for true on a missing file returns false.
        /// An unparsable file makes XElement.Parse throw out of this method.
        /// </summary>
        private bool ChangeSessionCleanupExclusion(string sessionFile, bool excludeFromCleanup)
        {
            if (File.Exists(sessionFile))
            {
                XElement xElement = null;
                if (File.Exists(sessionFile))
                {
                    StreamReader streamReader = new StreamReader(sessionFile);
                    xElement = XElement.Parse(streamReader.ReadToEnd());
                    streamReader.Close();
                    if (xElement.Name.ToString().ToLower() == "session")
                    {
                        // The boolean is stored through XAttribute's conversion as the text "true"
                        // or "false".
                        xElement.SetAttributeValue("exclude_from_cleanup", excludeFromCleanup);
                    }
                    else
                    {
                        return !excludeFromCleanup;
                    }
                    // The whole element is written back with XElement.ToString, replacing the
                    // previous file contents.
                    StreamWriter streamWriter = new StreamWriter(sessionFile);
                    streamWriter.Write(xElement.ToString());
                    streamWriter.Close();
                }
            }
            else
            {
                return !excludeFromCleanup;
            }
            return excludeFromCleanup;
        }

        /// <summary>
        /// Renames a session in three steps: it writes a renamed .Session file into a new folder,
        /// moves the spanned-disk folders and moves the search-path folders to desiredName. It
        /// stops early when DiskSpaceChecker reports fewer than 60 megabytes (with a warning), when
        /// the session does not exist, or when the launcher script fails. It also stops when
        /// desiredName is not unique, and warns only if desiredName differs from sessionName, so
        /// renaming to the same name returns quietly.
        /// </summary>
        private void RenameSession(string sessionName, string desiredName)
        {
            if (DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsPath) < 60)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Out of Disk Space."), this);
            }
            else
            {
                if (!SessionExists(sessionName))
                {
                    return;
                }
                if (!CreateLauncherScript())
                {
                    return;
                }
                new ConfigParser(m_ProductConfig.Name, sessionName, null).Parse(m_Launcher, false);
                if (!m_ProductConfig.IsSessionNameUnique(m_SessionsPath, desiredName))
                {
                    if (sessionName != desiredName)
                    {
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "A Session Already Exists With that Name."), this);
                    }
                    return;
                }
                // If not all spanned disks are mounted, the rename continues only when
                // Prompt_MissingDrives returns true.
                if (!m_ProductConfig.AreAllSpannedDisksMounted(m_SessionsPath, sessionName) && !Prompt_MissingDrives())
                {
                    return;
                }
                string oldSessionFile = m_SessionsPath + sessionName + "\\" + sessionName + ".Session";
                string newSessionFolder = m_SessionsPath + desiredName + "\\";
                string newSessionFile = newSessionFolder + desiredName + ".Session";
                XElement xElement = null;
                // 259 characters is the longest path accepted, which keeps within the usual
                // 260-character Windows path limit. The check runs before any folder is touched.
                if (newSessionFile.Length > 259)
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Path length", "Filename plus path length should be less than 260 characters."), this);
                    return;
                }
                // If the old .Session file is missing, xElement stays null and no new .Session
                // file is written, but the folders below are still moved.
                if (File.Exists(oldSessionFile))
                {
                    StreamReader streamReader = new StreamReader(oldSessionFile);
                    xElement = XElement.Parse(streamReader.ReadToEnd());
                    streamReader.Close();
                    if (xElement.Name.ToString().ToLower() == "session")
                    {
                        if (xElement.Attribute("name") == null)
                        {
                            xElement.SetAttributeValue("name", desiredName);
                        }
                        else
                        {
                            xElement.Attribute("name").Value = desiredName;
                        }
                    }
                }
                // Each spanned folder is renamed inside its own parent, so E:\Spans\Old becomes
                // E:\Spans\New. A folder moves only when the old one exists and the new one does
                // not. A move error shows the out-of-disk-space warning and continues with the
                // next path.
                string[] diskSpanningPaths = m_ProductConfig.GetDiskSpanningPaths(m_SessionsPath, sessionName).ToArray();
                foreach (string spanningPath in diskSpanningPaths)
                {
                    string newSpanningFolder = Path.Combine(Path.GetDirectoryName(spanningPath), desiredName);
                    newSpanningFolder += "\\";
                    string oldSpanningFolder = spanningPath + "\\";
                    try
                    {
                        if (Directory.Exists(oldSpanningFolder) && !Directory.Exists(newSpanningFolder))
                        {
                            Directory.Move(oldSpanningFolder, newSpanningFolder);
                        }
                    }
                    catch
                    {
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Out of Disk Space."), this);
                    }
                }
                // If creating the folder throws, the error is swallowed and newFolderExists stays
                // false, so the .Session file is not written.
                bool newFolderExists = Directory.Exists(newSessionFolder);
                if (!newFolderExists)
                {
                    try
                    {
                        Directory.CreateDirectory(newSessionFolder);
                        newFolderExists = true;
                    }
                    catch
                    {
                    }
                }
                if (xElement != null && newFolderExists)
                {
                    SaveWithoutXMLHeader(xElement, newSessionFile);
                }
                // The old and new search-path arrays are paired by index, so GetSessionSearchPaths
                // must return the same count and order for both names. Directory.Move throws when
                // the destination exists, so an existing target folder is merged with
                // BackupAgent.MoveDirectory instead. Exceptions in this loop are not caught here.
                string[] sessionSearchPaths = DirectoryProperties.GetSessionSearchPaths(sessionName);
                string[] newSessionSearchPaths = DirectoryProperties.GetSessionSearchPaths(desiredName);
                BackupAgent backupAgent = new BackupAgent(desiredName);
                for (int j = 0; j < sessionSearchPaths.Count(); j++)
                {
                    string oldSearchFolder = sessionSearchPaths[j] + "\\";
                    string newSearchFolder = newSessionSearchPaths[j] + "\\";
                    if (Directory.Exists(oldSearchFolder))
                    {
                        if (!Directory.Exists(newSearchFolder))
                        {
                            Directory.Move(oldSearchFolder, newSearchFolder);
                        }
                        else
                        {
                            backupAgent.MoveDirectory(oldSearchFolder, newSearchFolder);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the message for the first rule the name breaks, or null if it passes. The rules,
        /// in order: no trailing period; no character from the platform's invalid path or file-name
        /// sets, and no "&amp;"; at most MAX_SESSION_NAME_LENGTH characters. "Game 1." fails the
        /// first rule and "A/B" the second. Callers trim beforehand. An empty string passes every
        /// check, and a null name throws.
        /// </summary>
        private string CheckSessionName(string session_name)
        {
            char[] invalidPathChars = Path.GetInvalidPathChars();
            char[] invalidFileNameChars = Path.GetInvalidFileNameChars();
            if (session_name.EndsWith("."))
            {
                return "Session name can't end with a period !";
            }
            if (session_name.IndexOfAny(invalidPathChars) > -1 || session_name.IndexOfAny(invalidFileNameChars) > -1 || session_name.Contains("&"))
            {
                return "Session name contains invalid characters.";
            }
            if (session_name.Length > MAX_SESSION_NAME_LENGTH)
            {
                return "Session name too long.";
            }
            return null;
        }

        /// <summary>
        /// Creates a blank session folder and .Session file, makes it current with InitSession,
        /// then parses m_Launcher for it. m_ProductConfig.CreateNewSession is asked first, with the
        /// untrimmed name, and a false result stops creation without a dialog. Then disk space
        /// below 1 megabyte, the trimmed name, the sessions path, an existing folder and the
        /// 259-character limit are checked, each with its own dialog. Any exception is shown as a
        /// dialog and returns false.
        /// </summary>
        private bool CreateNewSession(string SessionName)
        {
            try
            {
                if (!m_ProductConfig.CreateNewSession(m_SessionsPath, SessionName))
                {
                    return false;
                }
                if (DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsPath) < 1)
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Disk Space Error", "Operation could not be completed. Out of Disk Space."), this);
                    return false;
                }
                SessionName = SessionName.Trim();
                string nameError = CheckSessionName(SessionName);
                if (nameError != null)
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Name Error", nameError), this);
                    return false;
                }
                // RetrieveSessionsPath is only tested for emptiness. The paths below are still
                // built from m_SessionsPath.
                if (string.IsNullOrEmpty(RetrieveSessionsPath()))
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Creation Error", "Error creating session.  Please check " + ProductConfigRetriever.ProductName + " installation."), this);
                    return false;
                }
                string sessionFolder = m_SessionsPath + SessionName + "\\";
                if (Directory.Exists(sessionFolder))
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Duplicate Session Error", "Session already exists with this name."), this);
                    return false;
                }
                string sessionFile = sessionFolder + SessionName + ".Session";
                if (sessionFile.Length > 259)
                {
                    DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Path length", "Filename plus path length should be less than 260 characters."), this);
                    return false;
                }
                Directory.CreateDirectory(sessionFolder);
                // The new file is closed at once so the StreamWriter below can open it for
                // writing.
                File.Create(sessionFile).Close();
                StreamWriter streamWriter = new StreamWriter(sessionFile);
                XElement xElement = new XElement("session");
                xElement.SetAttributeValue("name", SessionName);
                xElement.SetAttributeValue("no_inputs", ThreePlayBaseConfig.NumInputs);
                xElement.SetAttributeValue("session_type", SessionHandler.SESSION_TYPE_NUMBER.ToString());
                // IsChecked is a nullable bool. An indeterminate checkbox passes null, and
                // SetAttributeValue with null leaves the attribute out.
                xElement.SetAttributeValue("exclude_from_cleanup", NewSessionCleanupCheckbox.IsChecked);
                // The write date is stored as eight digits, year then month then day.
                xElement.SetAttributeValue("session_write_date", DateTime.Now.ToString("yyyyMMdd"));
                xElement.SetAttributeValue("color_space", VideoFormat.ColorSpaceNameShort);
                xElement.Add(new XElement("tabs"));
                xElement.Add(VideoFormat.SaveToXml());
                // A second, separate copy of the current video format is renamed
                // last_new_session_format and handed to the user handler. The session file keeps
                // its copy under the original element name.
                XElement lastFormat = VideoFormat.SaveToXml();
                lastFormat.Name = "last_new_session_format";
                UserHandler.GetUserHandler().SetXmlElement(lastFormat, true);
                streamWriter.Write(xElement.ToString());
                streamWriter.Close();
                string video_format_tag = VideoFormat.ShortTag;
                if (VideoFormat.SupportsHDROptions)
                {
                    video_format_tag += " " + VideoFormat.ColorSpaceNameShort;
                }
                InitSession(SessionName, VideoFormat.ShortTag);
                // The parse uses the field m_SessionName, not the local SessionName, so it reads
                // whatever value that field holds after InitSession.
                new ConfigParser(m_ProductConfig.Name, m_SessionName, m_SessionsPath).Parse(m_Launcher, false);
                return true;
            }
            catch (Exception ex)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("New Session Error", ex.Message.ToString()), this);
                return false;
            }
        }

        /// <summary>
        /// For each dir element tagged watch_folder in the first directories element of m_Launcher,
        /// this sets the path to m_WatchRoot with %SessionDir% replaced by sessionPath. It then
        /// creates that folder if needed and applies the Extra shortcut properties. For example,
        /// m_WatchRoot "%SessionDir%Watch" with sessionPath "D:\S\Game\" gives "D:\S\Game\Watch".
        /// An empty m_WatchRoot changes nothing, and First throws if no directories element exists.
        /// </summary>
        private void SetWatchFolder(string sessionPath)
        {
            foreach (XElement item in m_Launcher.Descendants("directories").First().Descendants("dir"))
            {
                if (item.Attribute("tag") != null && item.Attribute("tag").Value == "watch_folder" && !string.IsNullOrEmpty(m_WatchRoot))
                {
                    string directory = string.Empty;
                    directory = ((!m_WatchRoot.Contains("%SessionDir%")) ? m_WatchRoot : m_WatchRoot.Replace("%SessionDir%", sessionPath));
                    // The path attribute is set before the folder work, so it stays updated even
                    // when creating the folder or setting its properties fails and the error is
                    // ignored.
                    item.SetAttributeValue("path", directory);
                    try
                    {
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }
                        DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.Extra, directory, "");
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs SetClockConfig, then looks for Application.Launcher.x64.exe and starts the first
        /// existing path as AppType.XD. The search order is: Bin64 under the current directory,
        /// Bin64 under the application base directory, the base directory itself, Bin64 under the
        /// base directory's parent, then the current directory. If no path exists, a warning is
        /// shown and m_LaunchingApplication is cleared.
        /// </summary>
        private void LaunchXD300()
        {
            if (m_LaunchingApplication)
            {
                return;
            }
            m_LaunchingApplication = true;
            SetClockConfig();
            string parentFolder = "C:\\";
            // The parent is null when the base directory is a drive root, in which case
            // parentFolder stays "C:\".
            DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (directoryInfo != null)
            {
                parentFolder = directoryInfo.FullName + "\\";
            }
            string exePath = "Bin64\\Application.Launcher.x64.exe";
            if (!File.Exists(exePath))
            {
                exePath = AppDomain.CurrentDomain.BaseDirectory + "\\Bin64\\Application.Launcher.x64.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = AppDomain.CurrentDomain.BaseDirectory + "\\Application.Launcher.x64.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = parentFolder + "\\Bin64\\Application.Launcher.x64.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = "Application.Launcher.x64.exe";
            }
            if (!File.Exists(exePath))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Launch Error", exePath.ToString() + " not found!"), this);
                m_LaunchingApplication = false;
            }
            else
            {
                Start(exePath, AppType.XD);
            }
        }

        /// <summary>
        /// Searches for LiveText.exe in Bin32\LiveText under the current directory, the base
        /// directory and the base directory's parent, then in the current directory. The search
        /// ends at the first path that exists, and the file is started as AppType.LiveText.
        /// </summary>
        private void LaunchLiveText()
        {
            if (m_LaunchingApplication)
            {
                return;
            }
            m_LaunchingApplication = true;
            string parentFolder = "C:\\";
            DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (directoryInfo != null)
            {
                parentFolder = directoryInfo.FullName + "\\";
            }
            string exePath = "Bin32\\LiveText\\LiveText.exe";
            if (!File.Exists(exePath))
            {
                exePath = AppDomain.CurrentDomain.BaseDirectory + "Bin32\\LiveText\\LiveText.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = parentFolder + "Bin32\\LiveText\\LiveText.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = "LiveText.exe";
            }
            if (!File.Exists(exePath))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Launch Error", exePath.ToString() + " not found!"), this);
                m_LaunchingApplication = false;
            }
            else
            {
                // The working directory is switched to the folder of m_launcherPath only for the
                // Start call, then restored to its previous value.
                string currentDirectory = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(Path.GetDirectoryName(m_launcherPath));
                Start(exePath, AppType.LiveText);
                Directory.SetCurrentDirectory(currentDirectory);
            }
        }

        /// <summary>
        /// Starts applicationPath as AppType.AddOn with no search. A missing file shows a warning
        /// and clears m_LaunchingApplication so another launch can be tried.
        /// </summary>
        private void LaunchAddon(string applicationPath)
        {
            if (m_LaunchingApplication)
            {
                return;
            }
            m_LaunchingApplication = true;
            if (!File.Exists(applicationPath))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Launch Error", applicationPath.ToString() + " not found!"), this);
                m_LaunchingApplication = false;
            }
            else
            {
                Start(applicationPath, AppType.AddOn);
            }
        }

        /// <summary>
        /// Uses the same search as LiveText, with Bin32\SpeedEdit and SpeedEdit.exe, and starts the
        /// first path found as AppType.SpeedEdit.
        /// </summary>
        private void LaunchSpeedEdit()
        {
            if (m_LaunchingApplication)
            {
                return;
            }
            m_LaunchingApplication = true;
            string parentFolder = "C:\\";
            DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (directoryInfo != null)
            {
                parentFolder = directoryInfo.FullName + "\\";
            }
            string exePath = "Bin32\\SpeedEdit\\SpeedEdit.exe";
            if (!File.Exists(exePath))
            {
                exePath = AppDomain.CurrentDomain.BaseDirectory + "Bin32\\SpeedEdit\\SpeedEdit.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = parentFolder + "Bin32\\SpeedEdit\\SpeedEdit.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = "SpeedEdit.exe";
            }
            if (!File.Exists(exePath))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Launch Error", exePath.ToString() + " not found!"), this);
                m_LaunchingApplication = false;
            }
            else
            {
                Start(exePath, AppType.SpeedEdit);
            }
        }

        /// <summary>
        /// Uses the same search for Bin32\Transcoder\Transcoder.exe and starts it with no AppType.
        /// This method neither checks nor sets m_LaunchingApplication, but it clears the flag when
        /// the file is missing.
        /// </summary>
        private void LaunchTranscoder()
        {
            string parentFolder = "C:\\";
            DirectoryInfo directoryInfo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (directoryInfo != null)
            {
                parentFolder = directoryInfo.FullName + "\\";
            }
            string exePath = "Bin32\\Transcoder\\Transcoder.exe";
            if (!File.Exists(exePath))
            {
                exePath = AppDomain.CurrentDomain.BaseDirectory + "Bin32\\Transcoder\\Transcoder.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = parentFolder + "Bin32\\Transcoder\\Transcoder.exe";
            }
            if (!File.Exists(exePath))
            {
                exePath = "Transcoder.exe";
            }
            if (!File.Exists(exePath))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Launch Error", exePath.ToString() + " not found!"), this);
                m_LaunchingApplication = false;
            }
            else
            {
                Start(exePath);
            }
        }

        /// <summary>
        /// Loads the session's video format into VideoFormat and returns VideoFormat.ShortTag, or
        /// null when the .Session file is missing or cannot be parsed. A video_format child is
        /// loaded first. A non-empty format attribute that matches an XDFormats entry by name,
        /// ignoring case, is applied afterwards and so overrides it. With neither present, the tag
        /// of the format VideoFormat already held is returned.
        /// </summary>
        private string RetrieveFormatFromSession(string sessionName)
        {
            string sessionFolder = RetrieveSessionsPath() + sessionName + "\\";
            string sessionFile = sessionFolder + sessionName + ".Session";
            string lastKnownGoodFile = sessionFolder + sessionName + ".LastKnownGoodSession";
            if (!File.Exists(sessionFile))
            {
                return null;
            }
            XElement xElement = null;
            int attempt = 0;
            // Up to three read attempts. After a parse failure, the .Session file is replaced by
            // the .LastKnownGoodSession copy, when one exists, and read again. An exception from
            // that restore is not caught here.
            do
            {
                StreamReader streamReader = new StreamReader(sessionFile);
                try
                {
                    xElement = XElement.Parse(streamReader.ReadToEnd());
                    streamReader.Close();
                }
                catch
                {
                    streamReader.Close();
                    if (File.Exists(lastKnownGoodFile))
                    {
                        File.Delete(sessionFile);
                        File.Copy(lastKnownGoodFile, sessionFile);
                    }
                }
                // The counter is incremented after each try, so the parse can run three times.
                // After the third failure attempt is 3 and the loop ends with xElement still null.
                attempt++;
            }
            while (xElement == null && attempt <= 2);
            if (xElement == null)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Session malformed.  Please create a new session or call customer support."), this);
                return null;
            }
            // Element returns null when there is no video_format child, so a session without one
            // keeps the current VideoFormat.
            XElement videoFormatElement = xElement.Element("video_format");
            if (videoFormatElement != null)
            {
                VideoFormat.LoadFromXml(videoFormatElement);
            }
            XAttribute xAttribute = xElement?.Attribute("format");
            if (xAttribute != null && !string.IsNullOrEmpty(xAttribute.Value))
            {
                XDFormat xDFormat = XDFormats.Formats.Where((XDFormat f) => string.Equals(f.Name, (string)xAttribute, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (xDFormat != null)
                {
                    VideoFormat.LoadFromFormat(xDFormat);
                }
            }
            return VideoFormat.ShortTag;
        }

        /// <summary>
        /// Returns the no_inputs attribute of the session root as text, using the same
        /// three-attempt parse and last-known-good restore as RetrieveFormatFromSession. It returns
        /// null when the file is missing or cannot be parsed. It returns an empty string when
        /// no_inputs is absent or empty, and otherwise the raw value without checking that it is a
        /// number.
        /// </summary>
        private string RetrieveInputCountFromSession(string sessionName)
        {
            string sessionFolder = RetrieveSessionsPath() + sessionName + "\\";
            string sessionFile = sessionFolder + sessionName + ".Session";
            string lastKnownGoodFile = sessionFolder + sessionName + ".LastKnownGoodSession";
            string result = string.Empty;
            if (!File.Exists(sessionFile))
            {
                return null;
            }
            XElement xElement = null;
            int attempt = 0;
            do
            {
                StreamReader streamReader = new StreamReader(sessionFile);
                try
                {
                    xElement = XElement.Parse(streamReader.ReadToEnd());
                    streamReader.Close();
                }
                catch
                {
                    streamReader.Close();
                    if (File.Exists(lastKnownGoodFile))
                    {
                        File.Delete(sessionFile);
                        File.Copy(lastKnownGoodFile, sessionFile);
                    }
                }
                attempt++;
            }
            while (xElement == null && attempt <= 2);
            if (xElement == null)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Session malformed.  Please create a new session or call customer support."), this);
                return null;
            }
            if (xElement.Attribute("no_inputs") != null && !string.IsNullOrEmpty(xElement.Attribute("no_inputs").Value))
            {
                result = xElement.Attribute("no_inputs").Value;
            }
            return result;
        }
    }
}
