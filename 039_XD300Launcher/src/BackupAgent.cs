#region Using directives


using Components.UI.Config;
using Framework.UI;
using Framework.UI.Admin;
using Ionic.Zip;
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Xml.Linq;

#endregion

namespace XD300_Launcher
{
    /// <summary>
    /// Backs up, restores and imports media for one session, whose name is fixed at construction
    /// and used to build every session path below.
    /// </summary>
    public class BackupAgent
    {
        private string m_SessionName;
        public event EventHandler Finished;
        private AbortableTask m_ProcessingThread;

        private Popup m_Popup;

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupAgent" /> class.
        /// </summary>
        /// <param name="sessionName">Name of the session.</param>
        /// Creation Date: 12/23/2009
        public BackupAgent(string sessionName)
        {
            m_SessionName = sessionName;
        }

        /// <summary>
        /// True only when the file exists and sits at or below one of the session search folders;
        /// missing files always count as external.
        /// </summary>
        public bool IsFileInternalToSession(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return false;
            }

            // strip filename out
            ArrayList folders = new ArrayList(DirectoryProperties.GetSessionSearchPaths(m_SessionName));

            foreach (string folder in folders)
            {
                // Starts from the file itself and walks up one parent at a time, so a match at any
                // depth under the session folder counts.
                DirectoryInfo currentFile = new DirectoryInfo(filePath);
                // Hook into the folder named "Session".  This is where our session;'s media will be stored.
                DirectoryInfo sessionFolder = new DirectoryInfo(folder);
                // If we've hooked into the "Session" folder, it's guanteed ot be the top-level folder of our media.
                // Dependancy: Even of the session is empty the folder is created.
                do
                {
                    // Compared case-insensitively by lowering both sides, so "D:\Media\Show" and
                    // "d:\media\show" are treated as the same folder.
                    if (currentFile.FullName.ToLower() == sessionFolder.FullName.ToLower())
                    {
                        return true;
                    }
                    currentFile = Directory.GetParent(currentFile.FullName);
                }
                while (currentFile != null); // must have a parent in order to compare it to the session folder.          
            }

            return false;
        }

        /// <summary>
        /// Copies an external file into the session's "import" folder for its media type. Returns
        /// the new path on success, "" if the copy dialog fails, and null if the file is missing,
        /// the type is unknown, or no free name is found.
        /// </summary>
        public string Import(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            String fileExtention = Path.GetExtension(path).ToLower();

            // Figure out the file type using the extention
            ExtensionHandler extensions = ExtensionHandler.GetExtensionHandler();
            String destinationFolder = null;
            ExtensionHandler.FilterType fileType = extensions.GetExtensionType(fileExtention);
            string copiedImageSequencePath = null;
            switch (fileType)
            {
                case ExtensionHandler.FilterType.Video:
                    destinationFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Media);
                    break;
                case ExtensionHandler.FilterType.Image:
                    destinationFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Image);
                    // For Image Sequence, also grab the parent 
                    copiedImageSequencePath = Path.GetDirectoryName(path) + "\\" + Path.GetFileNameWithoutExtension(path);
                    break;
                case ExtensionHandler.FilterType.Audio:
                    destinationFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Audio);
                    break;
                case ExtensionHandler.FilterType.PSD:
                    destinationFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.PSDParts);
                    break;
                case ExtensionHandler.FilterType.IxteZo:
                    destinationFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Macro);
                    break;
                case ExtensionHandler.FilterType.Title:
                    destinationFolder = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Title);
                    break;
            }

            // Extensions that match none of the cases above leave the folder null, so the file is
            // not imported.
            if (string.IsNullOrEmpty(destinationFolder))
            {
                return null;
            }

            // The base folder is concatenated directly, so it must already end in a backslash.
            destinationFolder = destinationFolder + m_SessionName + "\\import\\";
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            string desiredPath = destinationFolder + System.IO.Path.GetFileName(path);
            string outputPath = desiredPath;
            int i = 0;
            // Adds a four-digit counter before the extension until the name is free, for example
            // "clip.mov" becomes "clip0001.mov", then "clip0002.mov".
            while (File.Exists(outputPath))
            {
                i++;
                outputPath = destinationFolder + Path.GetFileNameWithoutExtension(desiredPath) + string.Format("{0:d4}", i) +
                             Path.GetExtension(desiredPath);
                // The counter only goes negative after int overflow, so this exit is reached only
                // after every numbered name has been tried.
                if (i < 0)
                {
                    // Numbered backups maxed out.  Cannot save.
                    return null;
                }
            }

            // The folder with the image's base name next to the image is copied to a folder named
            // after the chosen output name, so the sequence follows any renumbering.
            if (copiedImageSequencePath != null && Directory.Exists(copiedImageSequencePath))
            {
                // Find Image Sequence.  If found, copy it 
                // Copy the Image Sequence.
                string newFolderPath = destinationFolder + Path.GetFileNameWithoutExtension(outputPath);
                // Copy the image sequence object
                CopyDirectory(copiedImageSequencePath, newFolderPath);
            }

            Copy_Dialog dialog = new Copy_Dialog(
                path,
                outputPath);
            dialog.ShowDialog();

            if (dialog.Succeeded)
            {
                return outputPath;
            }

            return "";
        }

        public bool Restore(string backupPath)
        {
            return Restore(backupPath, '\0');
        }

        /// <summary>
        /// Extracts the archive into a unique temporary folder, then moves each top-level folder
        /// and file into the matching session folder on a background task while a modal popup is
        /// shown; with a drive letter, the session folders are those on that drive. Returns false
        /// only when the archive is missing or has an entry outside the temporary folder.
        /// </summary>
        public bool Restore(string backupPath, char newDriveLetter)
        {
            if (!File.Exists(backupPath))
            {
                return false;
            }

            ZipFile zipFile = new ZipFile(backupPath);

            // Find the ixtezo's root directory.  
            // If root is c:\tc_media\ return c:\Temp\
            DirectoryInfo IxteZoDefault = new DirectoryInfo(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Media));
            string tempDir = null;
            string tempRoot = IxteZoDefault.Root.FullName + "Temp\\";
            // Recorded so that a Temp root created by this restore can be removed again
            // afterwards.
            bool tempRootExisted = Directory.Exists(tempRoot);

            // No folder "no name"
            do
            {
                // The name has one-second resolution in 12-hour form, so the loop spins until the
                // clock gives a name not yet on disk.
                tempDir = IxteZoDefault.Root.FullName + "Temp\\" + DateTime.Now.ToString("yyMMdd_hhmmss") + "\\";
            }
            while (Directory.Exists(tempDir));

            // Every entry has to extract to a location inside the temp folder
            string tempDirFullPath = Path.GetFullPath(tempDir);
            foreach (ZipEntry entry in zipFile.Entries)
            {
                // An entry whose resolved path leaves the temporary folder, for example through
                // "..\", rejects the whole archive before anything is written.
                string entryPath = Path.GetFullPath(Path.Combine(tempDirFullPath, entry.FileName));
                if (!entryPath.StartsWith(tempDirFullPath, StringComparison.OrdinalIgnoreCase))
                {
                    zipFile.Dispose();
                    return false;
                }
            }

            // Created only after every entry passes the check, so a rejected archive leaves
            // nothing behind.
            Directory.CreateDirectory(tempDir);

            Zip_Dialog zip = new Zip_Dialog(zipFile, Zip_Dialog.ZipAction.Extract, tempDir);
            zip.ShowDialog();

            // Create a dialog!
            Common_Dialog PickSession = new Common_Dialog();
            PickSession.Button_2.Visibility = Visibility.Hidden;
            PickSession.Focusable = true;
            PickSession.Dialog_Title.Content = Framework.UI.Localization.LocalizedString.GetStringResource("InstallingRestoredSession");
            PickSession.Dialog_Warning.Text = Framework.UI.Localization.LocalizedString.GetStringResource("PleaseWait");
            PickSession.Dialog_Message.Text = "Please wait as " + Framework.UI.Admin.ProductConfigRetriever.ProductName +
                                            " installs your Restored Session.";
            PickSession.Button_1.Content = Framework.UI.Localization.LocalizedString.GetStringResource("Cancel");


            m_Popup = new Popup();
            m_Popup.Placement = PlacementMode.Center;
            m_Popup.PlacementTarget = Application.Current.MainWindow;
            m_Popup.AllowsTransparency = true;
            m_Popup.Child = PickSession;
            // Cancel aborts the background task and closes the popup; the Closed handler below
            // then re-enables the main window and raises Finished.
            PickSession.Button_1.Click += (sender, e) =>
                                              {
                                                  if (m_ProcessingThread != null)
                                                  {
                                                      m_ProcessingThread.Abort();
                                                  }
                                                  if (m_Popup != null)
                                                  {
                                                      m_Popup.IsOpen = false;
                                                  }
                                              };
            // Every way of closing the popup, whether cancelled or completed, goes through this
            // handler, so Finished is raised exactly once per close.
            m_Popup.Closed += (sender, e) =>
                                  {
                                      Application.Current.MainWindow.IsEnabled = true;

                                      if (Finished != null)
                                      {
                                          Finished(this, new EventArgs());
                                      }
                                  };
            m_ProcessingThread = new AbortableTask(
                token =>
                    {
                        // Some partly hacky-but-clever code goes here.  Basically you start at the top level (root)
                        // step all the way down.  Since all our directories are the same structure he code goes something
                        // like down until the "Session" Folder of the new location is found or the path is empty,
                        // create it.  Then move to each subfolder if found.  Continue down until path is empty, create it.
                        // then move stuff. 
                        // Dependancy: Even of the session is empty the folder is created.
                        // Since we are copying stuff over that exists, we are going to throw warnings when there are orphan files left over
                        // everything else can't by copyied since it's being called.
                        foreach (string sessionPath in DirectoryProperties.GetSessionSearchPaths(m_SessionName))
                        {
                            string path = newDriveLetter == '\0' ? sessionPath : newDriveLetter + sessionPath.Substring(1);
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                            DirectoryInfo directoryDestination = new DirectoryInfo(path);
                            // Found our Session Folder, another folder by the name of 'input' or 'output' is the parent of this folder
                            if (directoryDestination.Parent != null)
                            {
                                // The backup stores each session folder under its parent's name,
                                // so that name locates the matching extracted folder in the
                                // temporary area.
                                String parentName = directoryDestination.Parent.Name;
                                // Direct to the correct input/output Folder
                                string sourceFolder = tempDir + parentName + "\\";
                                if (Directory.Exists(sourceFolder)) // User custom backup file with subfolders.
                                {
                                    foreach (string src in Directory.GetDirectories(sourceFolder))
                                    {
                                        string dest = null;
                                        try
                                        {
                                            DirectoryInfo directorySrc = new DirectoryInfo(src);
                                            dest = System.IO.Path.Combine(path, directorySrc.Name);
                                            // Existing destination content is deleted before the
                                            // move because Directory.Move fails when the target
                                            // already exists.
                                            if (Directory.Exists(dest))
                                            {
                                                // Clear old files
                                                Directory.Delete(dest, true);
                                            }
                                            Directory.Move(src, dest);
                                        }
                                        catch
                                        {
                                            // A failure is reported and skipped, so one locked
                                            // item never stops the rest of the restore.
                                            System.Windows.Forms.MessageBox.Show(new System.Windows.Forms.Form() { TopMost = true },
                                                                                 dest + " is in use, skipping.");
                                        }
                                    }
                                    //  Copy all the files!
                                    foreach (string src in Directory.GetFiles(sourceFolder))
                                    {
                                        string dest = null;
                                        try
                                        {
                                            FileInfo fileToBeCopied = new FileInfo(src);
                                            dest = System.IO.Path.Combine(path, fileToBeCopied.Name);
                                            if (File.Exists(dest))
                                            {
                                                File.Delete(dest);
                                            }
                                            File.Move(src, dest);
                                        }
                                        catch
                                        {
                                            System.Windows.Forms.MessageBox.Show(new System.Windows.Forms.Form() { TopMost = true },
                                                                                 dest + " is in use, skipping.");
                                        }
                                    }
                                }
                            }
                        }
                        // Clear the directory if possible!
                        try
                        {
                            Directory.Delete(tempDir, true);
                        }
                        catch
                        {
                            // Do nothing
                            // It's ok.  Let it sit there that way it won't conflict with a restore
                            // later, as everytime one is released it is guaranteed to be unique
                        }
                        // Non-recursive delete, so it succeeds only when the Temp root is empty.
                        if (!tempRootExisted)
                        {
                            Directory.Delete(tempRoot);
                        }
                        // Close the dialog when it's done
                        if (m_Popup != null)
                        {
                            // The task runs off the UI thread, so closing the popup has to be
                            // marshalled to the popup's dispatcher.
                            m_Popup.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                new Action(
                                    delegate()
                                    {
                                        m_Popup.IsOpen = false;
                                    }
                                    )
                                );
                        }
                    }, null);

            if ((m_Popup != null) && (m_ProcessingThread != null))
            {
                m_ProcessingThread.StartVoid();
                m_Popup.IsOpen = true;
                // The main window is disabled while the popup is open and re-enabled only in the
                // Closed handler.
                Application.Current.MainWindow.IsEnabled = false;
            }
            return true;
        }

        public ArrayList SearchForExternalMedia(bool peformImport)
        {
            return SearchForExternalMedia(peformImport, null);
        }

        /// <summary>
        /// Lists clips referenced by the session's presets that lie outside the session. With
        /// performImport, each clip is imported and its reference rewritten, and entries whose
        /// import fails are removed from the list. Otherwise, when RenameFromSessionName is given,
        /// the old session name inside the path is replaced with the current one. Returns null if
        /// the preset folder is missing, and an empty list on the first unparsable preset.
        /// </summary>
        public ArrayList SearchForExternalMedia(bool performImport, string RenameFromSessionName)
        {
            string SessionsPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Preset) + m_SessionName;

            if (!Directory.Exists(SessionsPath))
            {
                return null;
            }

            ArrayList outputList = new ArrayList();

            // Get only the preset files in the session folders
            string[] files = Directory.GetFiles(SessionsPath, "*.Preset", System.IO.SearchOption.AllDirectories);

            foreach (string presetFile in files)
            {
                bool madeChanges = false;

                StreamReader reader = new StreamReader(presetFile);

                XElement document = null;
                // Some error checking
                try
                {
                    document = XElement.Parse(reader.ReadToEnd());
                }
                catch
                {
                    System.Windows.MessageBox.Show("Session malformed.  Please create a new session or call customer support.");
                    // Returning here leaves the reader open, and presets already rewritten stay
                    // changed.
                    return new ArrayList();
                }


                if (document.Name.LocalName.ToLower() == "ddr") // Ok it's a DDR Recording!
                {
                    foreach (XElement node in document.Descendants("clip"))
                    {
                        string clipFilename = node.Attribute("filename").Value;
                        if (string.IsNullOrEmpty(clipFilename) == false)
                        {
                            if (!IsFileInternalToSession(clipFilename))
                            {
                                outputList.Add(clipFilename);
                                // DDR clips are listed even when the file is missing, but only
                                // existing ones are imported.
                                if (performImport && File.Exists(clipFilename))
                                {
                                    string result = Import(clipFilename);
                                    if (string.IsNullOrEmpty(result) == false)
                                    {
                                        node.Attribute("filename").Value = result;
                                        madeChanges = true;
                                    }
                                    else
                                    {
                                        // No changes were made
                                        outputList.RemoveAt(outputList.Count - 1);
                                    }
                                }
                                else
                                {
                                    // Update the preset file with the new location!
                                    if (string.IsNullOrEmpty(RenameFromSessionName) == false)
                                    {
                                        // Only a complete path segment such as "\Old\" is
                                        // replaced, so names that merely contain the old name are
                                        // left alone.
                                        node.Attribute("filename").Value = node.Attribute("filename").Value.Replace("\\" + RenameFromSessionName + "\\", "\\" + m_SessionName + "\\");
                                        madeChanges = true;
                                    }
                                }
                            }
                        }
                    }
                }

                if (document.Name.LocalName.ToLower() == "virtualinputstate")
                {
                    foreach (XElement node in document.Descendants("simulated_input"))
                    {
                        string clipFilename = node.Attribute("effect").Value;
                        if (string.IsNullOrEmpty(clipFilename) == false)
                        {
                            if (!IsFileInternalToSession(clipFilename))
                            {
                                // Unlike DDR clips, virtual-input effects are listed only when the
                                // file exists.
                                if (File.Exists(clipFilename))
                                {
                                    outputList.Add(clipFilename);
                                    if (performImport)
                                    {
                                        string result = Import(clipFilename);
                                        if (string.IsNullOrEmpty(result) == false)
                                        {
                                            // Update the preset file with the new location!
                                            node.Attribute("effect").Value = result;

                                            madeChanges = true;
                                        }
                                        else
                                        {
                                            outputList.RemoveAt(outputList.Count - 1);
                                        }
                                    }
                                    else
                                    {
                                        // Update the preset file with the new location!
                                        if (string.IsNullOrEmpty(RenameFromSessionName) == false)
                                        {
                                            node.Attribute("effect").Value = node.Attribute("effect").Value.Replace("\\" + RenameFromSessionName + "\\", "\\" + m_SessionName + "\\");
                                            madeChanges = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The reader has to be closed before the same file is reopened for writing.
                reader.Close();
                if (madeChanges)
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    // Presets are written back without an XML declaration.
                    settings.OmitXmlDeclaration = true;

                    using (XmlWriter writer = XmlWriter.Create(presetFile, settings))
                    {
                        document.Save(writer);
                    }
                }
            }
            return outputList;
        }

        /// <summary>
        /// Mirror of the external search: lists the clips in presets that resolve inside the
        /// session, and never writes anything.
        /// </summary>
        public ArrayList SearchForInternalMedia()
        {
            string SessionsPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Preset) + m_SessionName;

            if (!Directory.Exists(SessionsPath))
            {
                return null;
            }

            ArrayList outputList = new ArrayList();

            // Get only the preset files in the session folders
            string[] files = Directory.GetFiles(SessionsPath, "*.Preset", System.IO.SearchOption.AllDirectories);

            foreach (string presetFile in files)
            {
                StreamReader reader = new StreamReader(presetFile);

                // Insert the clips from this file into the saved list.
                XElement document = null;
                // Some error checking
                try
                {
                    document = XElement.Parse(reader.ReadToEnd());
                }
                catch
                {
                    System.Windows.MessageBox.Show("Session malformed.  Please create a new session or call customer support.");
                    return new ArrayList();
                }

                if (document.Name.LocalName.ToLower() == "ddr") // Ok it's a DDR Recording!
                {
                    foreach (XElement node in document.Descendants("clip"))
                    {
                        string clipFilename = node.Attribute("filename").Value;
                        if (string.IsNullOrEmpty(clipFilename) == false)
                        {
                            if (IsFileInternalToSession(clipFilename))
                            {
                                outputList.Add(clipFilename);
                            }
                        }
                    }
                }
                if (document.Name.LocalName.ToLower() == "virtualinputstate")
                {
                    foreach (XElement node in document.Descendants("simulated_input"))
                    {
                        string clipFilename = node.Attribute("effect").Value;
                        if (string.IsNullOrEmpty(clipFilename) == false)
                        {
                            if (IsFileInternalToSession(clipFilename))
                            {
                                if (File.Exists(clipFilename))
                                {
                                    outputList.Add(clipFilename);
                                }
                            }
                        }
                    }
                }
                reader.Close();
            }
            return outputList;
        }

        /// <summary>
        /// Rewrites the root Canvas "Tag" path in each title file under the session, replacing the
        /// old session name segment with the current one.
        /// </summary>
        public void FixTitlesTags(string RenameFromSessionName)
        {
            string SessionsPath = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Preset) + m_SessionName;

            if (!Directory.Exists(SessionsPath))
            {
                return;
            }
            // Get only the cgxml files in the session folders
            string[] files = Directory.GetFiles(SessionsPath, "*.cgxml", System.IO.SearchOption.AllDirectories);

            foreach (string cgxmlFile in files)
            {
                bool madeChanges = false;

                StreamReader reader = new StreamReader(cgxmlFile);

                XElement document = null;
                document = XElement.Parse(reader.ReadToEnd());

                if ((document.Name.LocalName == "Canvas") && (!string.IsNullOrEmpty(document.Attribute("Tag").Value)))
                {
                    // Update the preset file with the new location!
                    {
                        document.Attribute("Tag").Value = document.Attribute("Tag").Value.Replace("\\" + RenameFromSessionName + "\\", "\\" + m_SessionName + "\\");
                        madeChanges = true;
                    }
                }

                reader.Close();
                if (madeChanges)
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.OmitXmlDeclaration = true;

                    using (XmlWriter writer = XmlWriter.Create(cgxmlFile, settings))
                    {
                        document.Save(writer);
                    }
                }
            }
        }

        public string Backup(string backupsPath)
        {
            return Backup(backupsPath, null);
        }

        /// <summary>
        /// Zips the session's folders (or, when a source folder is given, that folder alone), each
        /// under its parent folder's name, into a new archive in backupsPath.
        /// </summary>
        public string Backup(string backupsPath, string source)
        {
            // The first candidate name has minute resolution in 12-hour form.
            string outputFile = backupsPath + m_SessionName + " - " + DateTime.Now.ToString("yyMMdd_hhmm") + ".Zip";

            long i = 1;
            // On a name clash the counter starts at 0002, and a different pattern is used with an
            // extra backslash after backupsPath.
            while (File.Exists(outputFile))
            {
                i++;
                string zeros = i.ToString().PadLeft(4, '0');
                outputFile = backupsPath + "\\" + m_SessionName + " " + DateTime.Now.ToString("yyMMddhhmm-") + zeros + ".Zip";
            }


            ZipFile zipFile = new ZipFile(outputFile);

            zipFile.UseZip64WhenSaving = Zip64Option.AsNecessary;
            // Media is stored without compression, which favours speed over size.
            zipFile.CompressionLevel = Ionic.Zlib.CompressionLevel.None;

            // For this one, we assume that user only went into the session folder and added what he wanted.
            // Search through all paths
            long totalSize = 0;

            foreach (string path in source == null ? DirectoryProperties.GetSessionSearchPaths(m_SessionName) : new[] { source })
            {
                if (Directory.Exists(path))
                {
                    DirectoryInfo directory = new DirectoryInfo(path);
                    // Later we will check and see if we are in the top-level (root) during the restore code
                    // This is a fix to that bug where it created extra folders in the path.
                    if (directory.Parent != null && string.IsNullOrEmpty(directory.Parent.Name) == false)
                    {
                        zipFile.AddDirectory(path, directory.Parent.Name);
                    }
                    totalSize += DirectorySize(directory);
                }
            }

            // The size total drives the save dialog's progress; an exit code of 0 means success,
            // and anything else returns "".
            Zip_Dialog zipDialog = new Zip_Dialog(zipFile, Zip_Dialog.ZipAction.Save, totalSize);
            zipDialog.ShowDialog();

            if (zipDialog.ExitCode == 0)
            {
                return outputFile;
            }

            return "";
        }

        /// <summary>Copy a directory.  Directory and all subdirectories and files will be copied</summary>
        /// <param name="sourceDirectory">The source directory.</param>
        /// <param name="destDirectory">The destination.</param>
        /// Creation Date: 12/23/2009 
        public void CopyDirectory(string sourceDirectory, string destDirectory)
        {
            DirectoryInfo directory = new DirectoryInfo(sourceDirectory);
            // Children are listed before the existence check, so a missing source throws from
            // GetDirectories rather than reaching the explicit exception.
            DirectoryInfo[] children = directory.GetDirectories();

            if (!directory.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirectory);
            }

            // Create the destination directory.
            if (!Directory.Exists(destDirectory)) // We want to copy the values over!
            {
                Directory.CreateDirectory(destDirectory);
            }

            // Copy all the files
            foreach (FileInfo file in directory.GetFiles())
            {
                string outputFile = System.IO.Path.Combine(destDirectory, file.Name);
                // Existing files at the destination are overwritten.
                file.CopyTo(outputFile, true);
            }


            // Copy all the sub-directories
            foreach (DirectoryInfo filesSubdirectory in children)
            {
                string destSubDirectory = System.IO.Path.Combine(destDirectory, filesSubdirectory.Name);
                CopyDirectory(filesSubdirectory.FullName, destSubDirectory);
            }
        }

        /// <summary>
        /// Merges source into destination: files are copied with overwrite, and subfolders are
        /// moved whole when absent at the destination or merged recursively when present. The
        /// source is then deleted if possible.
        /// </summary>
        public void MoveDirectory(string sourceDirectory, string destDirectory)
        {
            DirectoryInfo directory = new DirectoryInfo(sourceDirectory);
            DirectoryInfo[] subDirectories = directory.GetDirectories();

            if (!directory.Exists)
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirectory);
            }

            // Create the destination directory.
            if (!Directory.Exists(destDirectory)) // We want to copy the values over!
            {
                Directory.CreateDirectory(destDirectory);
            }

            // Copy all the files
            foreach (FileInfo file in directory.GetFiles())
            {
                string outputFile = System.IO.Path.Combine(destDirectory, file.Name);
                file.CopyTo(outputFile, true);
            }


            // Copy all the sub-directories
            foreach (DirectoryInfo subdirectory in subDirectories)
            {
                string destSubDirectory = System.IO.Path.Combine(destDirectory, subdirectory.Name);
                if (!Directory.Exists(destSubDirectory))
                {
                    // The directory doesn't exists, so we can't really copy it.  Move it!
                    Directory.Move(subdirectory.FullName, destSubDirectory);
                }
                else
                {
                    // Dispaths to nested merging, there can only be as many recursive calls
                    // as there are nested folders
                    MoveDirectory(subdirectory.FullName, destSubDirectory);
                }
            }

            // No children, we can safely delete the directory we were working with
            try
            {
                Directory.Delete(sourceDirectory, true);
            }
            catch
            {
                // There is a chance that while our merging was occuring something, for example Explorer.exe, grabbed a hook into this folder.
            }
        }

        private long DirectorySize(DirectoryInfo directory)
        {
            long size = 0;

            foreach (FileInfo file in directory.GetFiles())
            {
                size += file.Length;
            }

            foreach (DirectoryInfo subdir in directory.GetDirectories())
            {
                size += DirectorySize(subdir);
            }

            return size;
        }
    }
}
