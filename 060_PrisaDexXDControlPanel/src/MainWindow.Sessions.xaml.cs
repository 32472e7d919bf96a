using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using Framework.Licensing;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Admin.SecureSettings;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Components.UI.Config;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.Styles;
using Microsoft.Win32;
using PrisaDex.XDControlPanel.CustomControls;
using BackupAgent = XD300_Launcher.BackupAgent;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary>
    public partial class MainWindow : INotifyPropertyChanged, ICancelsStartupEvents
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // This is used to try to make Surface Configuration run silently in the background as the Control Surface is
        // started, so the surface is usable by the application. Surface Configuration will be able to update
        // the condition of the surface as its own ui is passively started. This runs asynchronously, and does not
        // block the main thread, which will start the application.
        private void RunSilentSurfaceConfig()
        {
            // Fire-and-forget task. WaitForExit blocks only this worker thread. Any failure,
            // including a missing add-on path, is only logged.
            Task.Run(() =>
            {
                try
                {
                    String surfaceConfigPath = Path.Combine(ProductPaths.GetApplicationPath(ProductCategory.AddOn, IsZennoNiaProduct()), @"AddOns\Surface Configuration\Surface Configuration.exe");

                    // A missing executable is skipped silently, with no log entry.
                    if (File.Exists(surfaceConfigPath))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo()
                        {
                            FileName = surfaceConfigPath,
                            Arguments = "-silent",
                            CreateNoWindow = true,
                            UseShellExecute = false
                        };

                        Process process = new Process { StartInfo = startInfo };
                        process.Start();
                        process.WaitForExit();
                    }
                }
                catch
                {
                    Utilities.FrameworkDebugOutput("Silent Surface Configuration Failed.");
                }
            });

        }

        /// <summary>
        /// Any checks to the watermark settings that need to be passed to the launch script should be made here
        /// </summary>
        private void FixWatermarkSetting()
        {
            int waterMarkVal;

            // A forced watermark raises the licensing event and always writes num=2. It skips the
            // registration and product checks below.
            if (App._Force_WaterMark)
            {
                LicensingCommunicationServer.SetWatermarkEvent();
                waterMarkVal = 2;

                foreach (XElement swConfig in m_Launcher.Descendants("switcher_config"))
                {
                    // Only the first <watermark> under each switcher_config is updated. A new one
                    // is added when none exists.
                    if (swConfig.Descendants("watermark").Count() > 0)
                    {
                        swConfig.Descendants("watermark").First().SetAttributeValue("num", waterMarkVal);
                    }
                    else
                    {
                        XElement wmkElem = new XElement("watermark");
                        wmkElem.SetAttributeValue("num", waterMarkVal);
                        swConfig.Add(wmkElem);
                    }
                }

                return;
            }
            
            // Selroto licensing products can show watermark.
            if (m_ProductConfig.SelrotoLicensing)
            {
                return;
            }

            if (Registration.GetRegistrationObject().IsRegistered())
            {
                waterMarkVal = 0;
            }
            else if (m_ProductConfig.ShowWatermarkWhenUnregistered)
            {
                waterMarkVal = 2;
                //show warning dialog that the watermark is being displayed
                if (!m_HasShownWatermarkWarning)
                {
                    ShowWatermarkWarningDialog();
                    m_HasShownWatermarkWarning = true;
                }
            }
            else
            {
                waterMarkVal = 0;
            }

            foreach (XElement swConfig in m_Launcher.Descendants("switcher_config"))
            {
                if (swConfig.Descendants("watermark").Count() > 0)
                {
                    swConfig.Descendants("watermark").First().SetAttributeValue("num", waterMarkVal);
                }
                else
                {
                    XElement wmkElem = new XElement("watermark");
                    wmkElem.SetAttributeValue("num", waterMarkVal);
                    swConfig.Add(wmkElem);
                }
            }
        }

        private bool ShowWatermarkWarningDialog()
        {
            string message = LocalizedString.GetStringResource(@"AWatermarkWillBeDisplayedOnOutputPeriodOnceYourProductHasBeenRegisteredThisWillBePermanentlyRemovedPeriod");
            DisplayWarningDialogNoCancel dw = new DisplayWarningDialogNoCancel("Warning", message);
            return DialogModel.OpenDialog(dw, null).DialogResult.Value;
        }

        private XElement RetrieveLauncherXML()
        {
            return RetrieveLauncherXML(false);
        }

        private XElement RetrieveLauncherXML(bool reload)
        {
            if (m_Launcher == null || reload)
            {
                StreamReader reader = new StreamReader(System.Windows.Application.GetResourceStream(new System.Uri(Path.Combine("pack://application:,,,/Framework.UI.Admin;component/", m_ProductConfig.LauncherScriptPath)))?.Stream);

                // load the documents
                XElement launcher = XElement.Parse(reader.ReadToEnd());

                string decryptedString;

                if (SecureSettingsHandler.TryLoadAndValidateSecureSettings(out decryptedString))
                {
                    // The decrypted secure settings are placed under product/message/config. A
                    // launcher without that path gives null here and Add throws outside any catch.
                    XElement sswDoc = launcher.XPathSelectElement("./product/message/config");

                    var sswElem = XElement.Parse(decryptedString);

                    sswDoc.Add(sswElem);
                }
                else
                {
                    Utilities.FrameworkDebugOutput("Failed to validate secure settings.", "SECURE_SETTINGS");
                }

                try
                {
                    // m_Launcher is cleared so that a null after the loop means no product
                    // matched.
                    m_Launcher = null; // set it back to null for the next step

                    // In a "products" document, only the child <product> whose name matches this
                    // product becomes m_Launcher, wrapped in a fresh <product> element. Any other
                    // root, or a missing match, keeps the whole document.
                    if (launcher.Name == "products")
                    {
                        foreach (XElement product in launcher.Elements())
                        {
                            if (product.Name == "product")
                            {
                                XAttribute nameAtrribute = product.Attribute("name");
                                // G2 Addition - add valid product names to this list
                                if ((nameAtrribute != null) && !m_ValidProducts.Contains(nameAtrribute.Value))
                                {
                                    // Names are stored upper-cased, but the Contains check uses
                                    // the original case, so a mixed-case name may be added more
                                    // than once. LaunchXD300 compares case-insensitively.
                                    m_ValidProducts.Add(nameAtrribute.Value.ToUpper());
                                }
                                // End G2 Addition

                                if ((nameAtrribute != null) && (nameAtrribute.Value == m_ProductConfig.Name))
                                {
                                    m_Launcher = new XElement("product");
                                    m_Launcher.Add(product.Elements());

                                    // First() throws if the matched product has no <directories>.
                                    // That exception lands in the catch below, which shows the
                                    // message and returns the partly built state.
                                    foreach (XElement dir in m_Launcher.Descendants("directories").First().Descendants("dir"))
                                    {
                                        XAttribute tagAttribute = dir.Attribute("tag");
                                        XAttribute pathAttribute = dir.Attribute("path");

                                        if ((tagAttribute != null) && (tagAttribute.Value == "watch_folder") &&
                                            (pathAttribute != null) && !String.IsNullOrEmpty(pathAttribute.Value))
                                        {
                                            m_WatchRoot = pathAttribute.Value;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (m_Launcher == null)
                        m_Launcher = launcher;
                }
                catch
                {
                    // if for whatever reason this reparsing fails, we DO NOT want to
                    // put up a dialog box and exit the application, as that will burn
                    // the newteksoftwarecontrol launcher every time, so we will simple
                    // notify the user that the SSW will not work...
                    MessageBox.Show("Load from Boilerplate failed.  Please create a new session or call customer support.");

                    // This early return skips closing the reader and skips FixWatermarkSetting.
                    return m_Launcher;
                }

                reader.Close();
                // Runs on every load or reload so the watermark value always follows the current
                // registration state.
                FixWatermarkSetting();
            }

            return m_Launcher;
        }

        private bool IsValidSessionName(String SessionName)
        {
            // The ampersand is rejected along with the file-system invalid characters.
            int index = SessionName.IndexOfAny(Path.GetInvalidFileNameChars());
            if (index >= 0 || SessionName.Contains("&"))
            // Added the second condition above to satisfy the  
            //          SERT requirement preventing TC from crashing when
            //          an ampersand (&) is used in the session name.
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Session Name contains invalid characters."), this);
                return false;
            }
            // Names longer than MAX_SESSION_NAME_LENGTH are refused.
            if (SessionName.Length > MAX_SESSION_NAME_LENGTH)
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, Session Name Too Long."), this);
                return false;
            }
            // Compare SessionName against the name captured in the Session file
            //                  to ensure that differing case is tried
            if (string.Equals(m_SessionName, SessionName))
            {
                DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "Operation Could Not Be Completed, A Session Already Exists With that Name."), this);
                return false;
            }

            return true;
        }

        // pass in a true value to refresh the path to the sessions folder from the config file
        private string RetrieveSessionsPath(bool forceReload)
        {
            if (forceReload)
                m_SessionsPath = null;
            return RetrieveSessionsPath();
        }

        private string RetrieveSessionsPath()
        {
            XElement launcher = RetrieveLauncherXML();

            if (String.IsNullOrEmpty(m_SessionsPath) && (launcher != null))
            {
                // if they're not set yet
                foreach (XElement dir in launcher.Descendants("directories").First().Descendants("dir"))
                {
                    XAttribute tagAttribute = dir.Attribute("tag");
                    XAttribute pathAttribute = dir.Attribute("path");
                    XAttribute dev_only = dir.Attribute("dev_only");
                    // Avoid having the C:\sessions folder overwrite the session
                    //                  folder intended to be used.
                    if ((tagAttribute != null) && (pathAttribute != null) &&
                        (tagAttribute.Value == "sessions") && !string.Equals((string)dev_only, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        string path = pathAttribute.Value;

                        // Only use path values that exist or can be created
                        try
                        {
                            // Creation failures are ignored. SetProperties below then decides
                            // whether the path is usable.
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                        }
                        catch
                        {
                            // Ignore any issue that may occur from the above code.
                        }
                        if (DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.Sessions, path))
                        {
                            m_SessionsPath = path;
                        }
                    }
                }
            }

            // in some cases, the session may exist on a non-primary drive, so we want
            // to validate the path always, in case the user changes drives.
            if (!String.IsNullOrEmpty(m_SessionsPath))
            {
                // Swaps only the first character for the selected drive, so the stored path must
                // start with a drive letter. For example "C:\Sessions\" with drive 'E' becomes
                // "E:\Sessions\". This runs on every call, so changing m_SessionsDrive moves later
                // lookups to the new drive.
                m_SessionsPath = m_SessionsDrive + m_SessionsPath.Substring(1);
            }

            return m_SessionsPath;
        }

        // return true or false if the session exists locally.  if session exists on other drive, it returns the
        // session path in the other function below.
        private bool SessionExists(string SessionName)
        {
            string sessionPath;

            if (String.IsNullOrEmpty(RetrieveSessionsPath()))
            {
                MessageBox.Show("Error Creating Session.  Please check " + ProductConfigRetriever.ProductName + " installation.");
                return false;
            }

            // m_SessionsPath is expected to end with a separator, since the name is appended
            // directly.
            sessionPath = m_SessionsPath + SessionName + "\\";     // C:\\Program Files\\ZennoNia\\IxteZo\\Sessions

            return Directory.Exists(sessionPath);
        }

        // this function will return a string, with the path to the session, only
        // if the session exists locally (i.e. on the user's dekstop), otherwise it
        // returns null.
        private string GetSessionPath(string SessionName)
        {
            if (String.IsNullOrEmpty(RetrieveSessionsPath()))
            {
                MessageBox.Show("Error Creating Session.  Please check " + ProductConfigRetriever.ProductName + " installation.");
                return null;
            }

            string sessionPath = m_SessionsPath + SessionName + "\\";     // C:\\Program Files\\ZennoNia\\IxteZo\\Sessions

            if (Directory.Exists(sessionPath))
            {
                return sessionPath;
            }
            else
            {
                return null;
            }
        }

        private void SetNDIOutputCodecQuality()
        {
            try
            {
                XElement launchrml = RetrieveLauncherXML();

                if(launchrml != null)
                {
                    foreach (XElement m in launchrml.Descendants("module"))
                    {
                        // Throws on a module without a filename. The empty catch then abandons the
                        // remaining modules.
                        if (m.Attribute("filename").Value.ToLower() == "module.network.output.x64.dll" || m.Attribute("filename").Value.ToLower() == "module.network.output.x86.dll")
                        {
                            foreach (XElement m2 in m.Descendants("parameters"))
                            {
                                m2.SetAttributeValue("bandwidth_scale", NDIOutCodecQuality.ToString());
                                // The launcher is rewritten to the temp folder once per parameters
                                // element, so the last write holds all changes.
                                SaveWithoutXMLHeader(launchrml, Path.GetTempPath() + LAUNCH_CONFIG_FILE_NAME, null);
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        // This function will iterate through each local NewSessionDrive selected by user, and
        // will return a value indicating if the session exists locally on any of those.
        // returns 0 if session does not exist.  Otherwise, returns index of UI element containing
        // selected NewSessionDrive with that sesion. (0 is default, which is Main drive that the user
        // selected.  1 is Drive1, or session drive 1 in terms of 7x9xx enclosure scenario)
        private int SessionExistsOnAnyDrive(string SessionName)
        {
            if (String.IsNullOrEmpty(RetrieveSessionsPath()))
            {
                MessageBox.Show("Error Creating Session.  Please check " + ProductConfigRetriever.ProductName + " installation.");
                // 0 is also the value for "not found", so a sessions path error looks the same as
                // a missing session.
                return 0;
            }
            string sessionPath = m_SessionsPath + SessionName + "\\";     // C:\\Program Files\\ZennoNia\\IxteZo\\Sessions

            return PathExistsOnAnyDrive(sessionPath);
        }

        private void DeleteSession(string sessionName)
        {
            if (SessionExists(sessionName))
            {
                try
                {
                    // Delete is recursive. Any failure, including a partial delete, only shows the
                    // message, and the session selection stays unchanged.
                    Directory.Delete(GetSessionPath(sessionName), true);
                    LastSelectedSessionControl?.RefreshSessionList();
                    SelectedSessionDetails = null;
                    LastSelectedSessionControl = null;
                }
                catch
                {
                    OpenMsgBox("Error", "Delete from drive failed.");
                }
            }
        }

        //create a session on any drive from a template session on any drive
        //two sessions can have the same name if they are on different drives
        //sourceDrive and targetDrive are single chars, representing a drive letter
        private bool CreateSessionFromTemplate(string sourceName, char sourceDrive, string targetName, char targetDrive)
        {
            // The launcher and sessions path are reloaded against the source drive so that
            // SessionExists and the old paths resolve there.
            m_SessionsDrive = char.ToUpper(sourceDrive);
            m_MediaDrive = char.ToUpper(sourceDrive);
            m_Launcher = RetrieveLauncherXML(true);
            m_SessionsPath = RetrieveSessionsPath(true);
            if (SessionExists(sourceName))
            {
                if (CreateLauncherScript(false) == false)
                {
                    return false;
                }
                ConfigParser parser = new ConfigParser(m_ProductConfig.Name, sourceName);
                parser.Parse(m_Launcher, false);

                var oldSessionDirecory = m_SessionsPath + sourceName + "\\";
                var oldSessionFile = oldSessionDirecory + sourceName + ".Session";
                // Replace swaps every occurrence of the source drive character, not only the drive
                // letter. The source drive was upper-cased for m_SessionsPath, but the raw
                // argument is used here, so a lower-case source letter may match nothing.
                var newSessionDirectory = m_SessionsPath.Replace(sourceDrive, targetDrive) + targetName + "\\";
                var newSessionFile = newSessionDirectory + targetName + ".Session";
                XElement sessionInfo = null; // contains global settings such as frame rate

                if (File.Exists(oldSessionFile))
                {
                    StreamReader s = new StreamReader(oldSessionFile);

                    sessionInfo = XElement.Parse(s.ReadToEnd());
                    s.Close();

                    if (sessionInfo.Name.ToString().ToLower() == "session")
                    {
                        XAttribute p = sessionInfo.Attribute("name");
                        if (p == null)
                        {
                            sessionInfo.SetAttributeValue("name", targetName);
                        }
                        else
                        {
                            p.Value = targetName;
                        }
                    }
                }
                // Scope here changed to try/catch Directory.Move.  Move is not
                //          permanent, but Create gets reset on switch-away.
                try
                {
                    var ctSource = new CancellationTokenSource();
                    CancelDialogModel dialog = new CancelDialogModel(LocalizedString.GetStringResource("CreatingSession"), LocalizedString.GetStringResource("PleaseWaitEllipsis"));
                    // The copy runs off the UI thread while the modal cancel dialog blocks below.
                    // A copy failure cancels the token and closes the dialog. Either a failure or
                    // a user cancel makes the worker delete the partial target directory.
                    Task.Run(() 
                        => 
                        {
                            try // move from a separate thread so GUI can be updated...
                            {
                                IoPathUtilities.CopyDirectory(oldSessionDirecory, newSessionDirectory, true, ctSource.Token);
                            }
                            catch (Exception ex)
                            {
                                ctSource.Cancel();
                                this.Dispatcher.Invoke(() => { dialog.Cancel(); });

                            MessageBox.Show("Operation Could Not Be Completed, Copy to Drive Failed." + ex.Message.ToString());

                            }

                            this.Dispatcher.Invoke(() =>
                            {
                                // The dialog is closed with Ok only when nothing cancelled.
                                // Otherwise it is already closed by the failure path or by the
                                // user.
                                if (ctSource.IsCancellationRequested == false)
                                {
                                    Mouse.OverrideCursor = null;
                                    dialog.Ok();
                                }
                            });

                            if (ctSource.IsCancellationRequested == true)
                            {
                                // Runs after the copy task returns, so a user cancel during the
                                // copy also removes the partially copied directory.
                                Directory.Delete(newSessionDirectory, true);
                            }
                        }, ctSource.Token);

                    Mouse.OverrideCursor = Cursors.AppStarting; // Attention!
                    var result = DialogModel.OpenDialog(dialog, this);
                    // A cancelled dialog returns false. The partial copy is left for the worker
                    // task to delete once it sees the token.
                    if (result.DialogResult == false)
                    {
                        ctSource.Cancel();
                        Mouse.OverrideCursor = null;
                        return false;
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show("Operation Could Not Be Completed, Write to Drive Failed." + e.Message.ToString());
                    // an exception was caused by a situation where there was not enough space on 
                    // the target USB device.  Attempt to delete any partially finished sessions, 
                    // hold out hope that there isn't something else wrong...

                    try
                    {
                        Directory.Delete(newSessionDirectory, true);
                    }
                    // Added try/catch: just return...
                    catch
                    {
                        return false;
                    }

                }

                // before writing session file, delete extra data files to conserve space (eg thumbnail).
                var di = new DirectoryInfo(newSessionDirectory);
                // Only .data and .xdm files are kept in the copied session root; every other file,
                // such as a thumbnail, is deleted. Subdirectories are not touched. The .Session
                // file is also deleted here and rewritten just below.
                foreach (FileInfo fi in di.GetFiles().Where(fi => { return (fi.Extension != ".data" && fi.Extension != ".xdm"); }))
                {
                    fi.Delete();
                }
                if (sessionInfo != null)
                {
                    SaveWithoutXMLHeader(sessionInfo, newSessionFile, null);
                }
                // Once the copy is done, the drive state and cached launcher/sessions path are
                // switched to the target drive. The whole method depends on this shared drive
                // state, with the source drive set at the start and the target drive set here.
                m_SessionsDrive = char.ToUpper(targetDrive);
                m_MediaDrive = char.ToUpper(targetDrive);
                m_Launcher = RetrieveLauncherXML(true);
                m_SessionsPath = RetrieveSessionsPath(true);
                return true;
            }
            return false;
        }

        private bool RenameSession(string sessionName, string desiredName)
        {
            // Renaming is refused when the sessions drive has less than 60 MB free. The method
            // then returns false.
            if (DiskSpaceChecker.MegabytesOnDriveForPath(m_SessionsPath) < 60)
            {
                OpenMsgBox("Session Error", "Operation Could Not Be Completed, Out of Disk Space.");
                return false;
            }
            else if (SessionExists(sessionName))
            {
                if (CreateLauncherScript(false) == false)
                {
                    return false;
                }
                ConfigParser parser = new ConfigParser(m_ProductConfig.Name, sessionName);
                // Populate all global variables with server side directory and file mapping
                parser.Parse(m_Launcher, false);
                BackupAgent backup = new BackupAgent(desiredName);

                string oldSessionDirecory = m_SessionsPath + sessionName + "\\";
                string oldSessionFile = oldSessionDirecory + sessionName + ".Session";
                string newSessionDirectory = m_SessionsPath + desiredName + "\\";
                string newSessionFile = newSessionDirectory + desiredName + ".Session";

                // PathExistsOnAnyDrive returns 0 when the path is absent and a drive index from 1
                // upward when it is found.
                if (PathExistsOnAnyDrive(newSessionDirectory) > 0)
                {
                    /* Added test below: on case-insensitive file systems, Directory.Move handles rename
                     * to different case LOCAL sessions just fine.  A problem occurs when the files and directories
                     * in the session have UNC links to speed files and directories on network drives: these
                     * are serialized case-sensitively and cannot be deserialized with the new capitalized session name.
                     * A two step rename solves this conveniently. */
                    if (string.Compare(sessionName, desiredName, true) != 0)
                    {
                        Mouse.OverrideCursor = Cursors.Arrow;
                        DialogModel.OpenDialog(new DisplayWarningDialogNoCancel("Session Error", "A Session Already Exists With that Name."), this);
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                    // else, attempt a change to different case of session name...
                    else if (string.Compare(sessionName, desiredName, false) != 0)
                    {
                        // A case-only rename goes through a temporary "_temp" name, because a
                        // direct move to a name differing only in case is treated as an existing
                        // session. If the second step fails, the session is moved back to its
                        // original name. That restore step's own result is ignored.
                        string tempSessionName = sessionName + "_temp";
                        bool success = true;
                        success = RenameSession(sessionName, tempSessionName);
                        if (success == true)
                        {
                            success = RenameSession(tempSessionName, desiredName);
                            if (success == false)
                            {
                                RenameSession(tempSessionName, sessionName);
                            }
                        }
                        return success;
                    }
                    return false;
                }
                XElement sessionInfo = null; // contains global settings such as frame rate

                if (File.Exists(oldSessionFile))
                {
                    StreamReader s = new StreamReader(oldSessionFile);

                    sessionInfo = XElement.Parse(s.ReadToEnd());
                    s.Close();

                    if (sessionInfo.Name.ToString().ToLower() == "session")
                    {
                        XAttribute p = sessionInfo.Attribute("name");
                        if (p == null)
                        {
                            sessionInfo.SetAttributeValue("name", desiredName);
                        }
                        else
                        {
                            p.Value = desiredName;
                        }
                    }
                }
                // The old .Session file is removed before the move, and the renamed copy is
                // written afterwards from sessionInfo. If the move fails, the session is left
                // without its .Session file unless sessionInfo was read.
                File.Delete(oldSessionFile);

                // Scope here changed to try/catch Directory.Move.  Move is not
                //          permanent, but Create gets reset on switch-away.
                try
                {
                    IoPathUtilities.MoveDirectory(oldSessionDirecory, newSessionDirectory);
                }
                catch (Exception e)
                {
                    ExceptionLogger.LogException(e);
                    OpenMsgBox("Session Error", "Operation Could Not Be Completed, Write to Drive Failed.");
                    try
                    {
                        Directory.Delete(newSessionDirectory, true);
                    }
                    catch (Exception ex)
                    {
                        ExceptionLogger.LogException(ex);
                    }
                }
                // Still runs after a failed move, so the new .Session file can be written into a
                // directory that was just deleted or never created.
                if (sessionInfo != null)
                {
                    SaveWithoutXMLHeader(sessionInfo, newSessionFile, null);
                }
                string[] oldFilePaths = DirectoryProperties.GetSessionSearchPaths(sessionName);
                string[] newFilePaths = DirectoryProperties.GetSessionSearchPaths(desiredName);

                // move anything which is in a location relative to the session file.
                for (int i = 0; i < oldFilePaths.Count(); i++)
                {
                    string oldFilePath = oldFilePaths[i] + "\\";
                    string newFilePath = newFilePaths[i] + "\\";

                    if (Directory.Exists(oldFilePath))
                    {
                        IoPathUtilities.MoveDirectory(oldFilePath, newFilePath);
                    }
                }

                // ensure that the move was successfull, and that any related media search paths are remapped
                backup.SearchForExternalMedia(false, sessionName);
                return true;
            }
            else
            {
                return false;
            }
        }

        private bool CreateNewSession(String SessionName)
        {
            string newSessionDirectory = m_SessionsPath + SessionName + "\\";
            string newSessionFile = newSessionDirectory + SessionName + ".Session";

            // No need to catch exceptions: calling method has try/catch
            // that will display the appropriate alert.
            Directory.CreateDirectory(newSessionDirectory);

            // The file is created empty first, then overwritten by the writer below.
            File.Create(newSessionFile).Close();

            StreamWriter sw = new StreamWriter(newSessionFile);
            XElement sessionInfo = new XElement("session");
            sessionInfo.SetAttributeValue("name", SessionName);
            sessionInfo.SetAttributeValue("session_type", SessionHandler.SESSION_TYPE_NUMBER.ToString());
            sessionInfo.Add(new XElement("tabs"));

            if (m_MatroxCardCount > 0 && m_SdiConfigHelper != null)
            {
                XElement hw_element = new XElement("hw_connection_counts");
                
                // Populated available matrox card connections
                hw_element.SetAttributeValue("no_mv_ain", m_SdiConfigHelper.CardAInputCount);
                hw_element.SetAttributeValue("no_mv_aout", m_SdiConfigHelper.CardAOutputCount);

                // Card B counts are written only when exactly two cards are present.
                if (m_MatroxCardCount == 2)
                {
                    hw_element.SetAttributeValue("no_mv_bin", m_SdiConfigHelper.CardBInputCount);
                    hw_element.SetAttributeValue("no_mv_bout", m_SdiConfigHelper.CardBOutputCount);    
                }

                sessionInfo.Add(hw_element);
            }

            sessionInfo.Add(VideoFormat.SaveToXml());

            // A second copy of the format is saved as the user's last-used new-session format. The
            // preset title is name-encoded so it is valid as XML.
            var formatSaver = VideoFormat.SaveToXml();
            formatSaver.Name = "last_new_session_format";
            
            if (SelectedSessionPreset != null)
            {
                formatSaver.Add(new XAttribute("SessionPresetName", XmlConvert.EncodeName(SelectedSessionPreset.Title)));
            }

            UserHandler.GetUserHandler().SetXmlElement(formatSaver, true);

            sw.Write(sessionInfo.ToString());
            sw.Close();

            string formatTag = VideoFormat.ShortTag;

            if (VideoFormat.SupportsHDROptions)
            {
                formatTag = formatTag + " " + VideoFormat.ColorSpaceNameShort;
            }
            // Passes ShortTag, not formatTag, so the HDR colour-space suffix built above is not
            // used here.
            InitSession(SessionName, VideoFormat.ShortTag);
            ConfigParser parser = new ConfigParser(m_ProductConfig.Name, m_SessionName, m_SessionsPath);
            // Resolve any server side directory mapping for session.
            parser.Parse(m_Launcher, false);

            return true;
        }

        // Centralized setting watch folder paths which have dynamic drives
        private void SetWatchFolders(string sessionPath)
        {
            try
            {
                foreach (XElement dir in m_Launcher.Descendants("directories").First().Descendants("dir"))
                {
                    XAttribute tagAttribute = dir.Attribute("tag");

                    // Symbols in the path are resolved against this session and written back into
                    // the launcher, so later saves carry the concrete path.
                    if (tagAttribute != null && (tagAttribute.Value == "watch_folder" || tagAttribute.Value == "watch_folder_datalink"))
                    {
                        String watchVal = (String)dir.Attribute("path");
                        watchVal = IoPathUtilities.ReplaceDirectorySymbols(watchVal, sessionPath);
                        dir.SetAttributeValue("path", watchVal);

                        if (!Directory.Exists(watchVal))
                        {
                            Directory.CreateDirectory(watchVal);
                        }
                        if (tagAttribute != null && tagAttribute.Value != null)
                        {
                            DirectoryProperties.SetProperties(tagAttribute.Value.Contains("datalink") ? DirectoryProperties.ShortcutType.WatchFolderLiveData : DirectoryProperties.ShortcutType.WatchFolder, watchVal);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure stops the remaining watch folders and is only logged.
                ExceptionLogger.LogException(e);
            }
        }

        // When we jump to Graphics World, or the last app that executed was Graphics World, this function will be called.
        private void LaunchXD300()
        {
            // Re-entrancy guard. Every early exit below must reset it, and Start is expected to
            // own it afterwards.
            if (m_LaunchingApplication)
                return;
            m_LaunchingApplication = true;

            // Moved here so that the Switcher_base.xdb can be launched with the verdi config to prevent a race condition where
            //          the verdi config would always be loaded into the base host, ignoring any property mapping it may specify.  
            LaunchVerdiConfigToolCli();
            SetClockConfig();
            string applicationPath = ControlPanelUtilities.FindFilePath("Application.Launcher.x64.exe");
            // !Checking for new xd valid equipment and product!
            if (!File.Exists(applicationPath))
            {
                MessageBox.Show(applicationPath.ToString() + " not found!");
                m_LaunchingApplication = false;
                return;
            }

            if (m_ProductConfig.ProductType == ProductType.TCFlex)
            {
                MessageBox.Show("A IxteZo Flex Control Surface must be present on the network before launching.");
                m_LaunchingApplication = false;
                return;
            }

            // find if current device supports switcher
            if (!m_ValidProducts.Any(s => s.Equals(m_ProductConfig.Name, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("Serial Number Invalid for this software.  Please check serial number, and download correct software from http://reg.vendor.example.");
                m_LaunchingApplication = false;
                return;
            }

            // G2 Verify adequate versions
            if (App.ProductSupportsWindowsLocking && WindowsLock.ShouldWindowsBeLocked())
            {
                VideoDriverCheck driverCheck = new VideoDriverCheck(INTEL_MIN_DISPLAY_DRIVER_VERSION, INTEL_MIN_DISPLAY_DRIVER_DATE, NVIDIA_MIN_DISPLAY_DRIVER_VERSION, NVIDIA_MIN_DISPLAY_DRIVER_DATE);

                if (!driverCheck.CheckDrivers(true, true))
                {
                    m_LaunchingApplication = false;
                    return;
                }
            }

            // run synchronously
            m_CurrentAppType = AppType.XD;
            Start(applicationPath);
        }

        private void LaunchAddon(string applicationPath)
        {
            // The flag is set only after the add-on version checks, so those early returns need no
            // reset.
            if (m_LaunchingApplication)
                return;

            string appName = Path.GetFileName(applicationPath);
            bool isASC = appName != null && appName.Contains("Animation Store Creator");
            bool isVSE = appName != null && appName.Contains("Virtual Set Editor");
            bool isLiveText = appName != null && appName.Contains("ZennoNia LiveText");

            bool isSpecialCased = isASC || isVSE || isLiveText;

            // !Checking for new xd valid equipment and product!
            CreateLauncherScript(isSpecialCased);

            if (IsZennoNiaProduct() && isASC)
            {
                bool upgradeVersionIsValid = false;
                using (RegistryKey installationKey = GetLocalMachineRegistryKey(ASC_INSTALLED_VERSIONS_REGISTRY_PATH_VIZ, ASC_INSTALLED_VERSIONS_REGISTRY_PATH_NT))
                {
                    if (installationKey != null)
                    {
                        int? version = installationKey.GetValue("upgrade_version") as int?;
                        if (version.HasValue)
                        {
                            // Versions below 170314, or a missing or non-integer upgrade_version
                            // value, block the launch.
                            if (version.Value >= 170314)
                            {
                                upgradeVersionIsValid = true;
                            }
                        }
                    }
                }

                if (!upgradeVersionIsValid)
                {
                    MessageBox.Show("ASC installation is out of date. Please install the update available at https://www.vendor.example/downloads/.");
                    return;
                }
            }

            if (IsZennoNiaProduct() && isVSE)
            {
                bool upgradeVersionIsValid = false;
                using (RegistryKey installationKey = GetLocalMachineRegistryKey(VSE_INSTALLED_VERSIONS_REGISTRY_PATH_VIZ, VSE_INSTALLED_VERSIONS_REGISTRY_PATH_NT))
                {
                    if (installationKey != null)
                    {
                        int? version = installationKey.GetValue("upgrade_version") as int?;
                        if (version.HasValue)
                        {
                            if (version.Value >= 170314)
                            {
                                upgradeVersionIsValid = true;
                            }
                        }
                    }
                }

                if (!upgradeVersionIsValid)
                {
                    MessageBox.Show("VSE installation is out of date. Please install the update available at https://www.vendor.example/downloads/.");
                    return;
                }
            }

            if(IsZennoNiaProduct() && isLiveText)
            {
                // LaunchLiveText sets m_LaunchingApplication. Its own Start or reset happens
                // before control returns, so this method continues afterwards.
                LaunchLiveText(applicationPath);
            }

            m_LaunchingApplication = true;

            if (!File.Exists(applicationPath))
            {
                MessageBox.Show(applicationPath.ToString() + " not found!");
                m_LaunchingApplication = false;
                return;
            }

            m_CurrentAppType = AppType.AddOn;
            Start(applicationPath);
        }

        private void LaunchLiveText(string appPath)
        {
            if (m_LaunchingApplication)
                return;
            m_LaunchingApplication = true;

            // The launcher script is saved before LiveText starts so it reads the current
            // configuration.
            SaveWithoutXMLHeader(m_Launcher, m_launcherPath, "launcher");

            string basePathX64 = @"C:\";
            DirectoryInfo parentDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if(parentDir != null)
                basePathX64 = parentDir.FullName + @"\";

            string addonPath = @"Bin32\LiveText\LiveText.exe";

            // Some builds have LiveText located in the root folder, so accommodate for that before we do anything else
            if(!File.Exists(addonPath))
            {
                addonPath = AppDomain.CurrentDomain.BaseDirectory + @"Bin32\LiveText\LiveText.exe";
            }

            if (!File.Exists(addonPath))
            {
                addonPath = basePathX64 + @"Bin32\LiveText\LiveText.exe";
            }

            //No protocol for verifying this currently, but try to launch it from the root
            if (!File.Exists(addonPath))
            {
                addonPath = @"LiveText.exe";
            }

            if (!File.Exists(addonPath))
            {
                addonPath = @"C:\Program Files\ZennoNia\IxteZo\Bin32\LiveText\LiveText.exe";
            }

            if (!File.Exists(addonPath))
            {
                MessageBox.Show(addonPath.ToString() + " not found!");
                m_LaunchingApplication = false;
                return;
            }

            m_CurrentAppType = AppType.LiveText;

            Start(addonPath);
        }

    }
}
