/*
 * Each 3Play product is described by fixed overrides of ProductConfig, and a shared abstract base
 * holds drive-assignment state and rewrites a launcher XML script for a recording session. Callers
 * fill the drive state through the two SetDriveRecordings overloads, which write either a single
 * recording list or primary and backup pools. CreateNewSession then checks that state and may pick
 * a dedicated thumbnail drive. CustomizeLauncherScript uses the same state to load or create the
 * session, write per-camera recording paths and remapped ndi output channels into the launcher,
 * and save it over the original. ClearDriveRecordings resets all of this state, and the span and
 * mount queries load the session again on each call.
 */
using Components.UI.Config.Config2;
using FrameWork.Versions.Base.CLR;
using Framework.Licensing.TELDEVEL;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Software-only configuration with eight inputs by default; it is the only subclass in this
    /// file that turns on UsingNDIRecorder, which changes how the base class picks a thumbnail
    /// drive and fills the #DEDICATED_THUMB_VOLUME constant.
    /// </summary>
    public class ThreePlay3P2SWConfig : ThreePlayBaseConfig
    {
        public override bool UsesExportMedia => true;
        public override bool UsesImportMedia => true;
        public override bool UsesSocialMedia => true;

        /// <summary>
        /// Input count is kept in a mutable field, so the default of 8 can be replaced at runtime
        /// to meet the get/set contract of the abstract base property.
        /// </summary>
        public override int NumInputs { get { return _numInputs; } set { _numInputs = value; } }
        private int _numInputs = 8;
        /// <summary>
        /// Getter only, so whitelisting can never be disabled for this product.
        /// </summary>
        public override bool DisableWhitelist { get => false; }
        public override bool RequiresLatestSessionType => true;
        public override bool UsesAnimationStoreCreator => false;

        public override string Name => "3P2_SW";
        public override ProductType ProductType => ProductType.PRODUCT_3PUPLAY_3P2_SW;
        public override string VerboseName => "Galvavik 3Play 3PV";
        public override string GenericName => "3Play";
        public override ProductCategory Category => ProductCategory.BROADCAST;
        public override bool SelrotoLicensing => true;
        public override bool SelrotoLicensingNoRegistration => true;
        public override bool SelrotoLicensingNoRuntimeChecks => true;
        /// <summary>
        /// A new list is built on every read, so a caller that changes the returned list does not
        /// affect later reads.
        /// </summary>
        public override List<TELDEVELProductCode> CoreProductCodes => new List<TELDEVELProductCode>(){ TELDEVELProductCode.PRODUCT_3PUPLAY_3P2_SW};

        public override bool UsesTimecodePanel => true;

        public override bool Supports4kp60 => true;
        public override bool Supports4kp30 => true;
        public override bool Supports1440_60p => true;
        public override bool Supports1080_60p => true;
        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => true;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => true;
        public override bool SupportsInterlacedSd => true;
        public override bool SupportsProgressiveSd => false;

        public override bool SupportsNtscJ => true;
        public override bool RequiresNvidiaGpu => true;
        public override string ProductID => "??";
        public override string UpdateVersion => "??";
        public override string UpdateLevel => "??";
        /// <summary>
        /// All five subclasses here raise the base minimum width of 1440 to 1600.
        /// </summary>
        public override int MinimumResX => 1600;
        public override int MinimumResY => 1050;

        public override bool SupportsKvm => true;

        public override bool SupportsSessionCleanup => true;

        public override bool ShowWatermarkWhenUnregistered => false;
        public override bool SupportsHDROptions => true;

        public override bool IsSoftwareOnly => true;
        /// <summary>
        /// When true, GuessDedicatedThumbnailDrive treats every listed primary drive as in use,
        /// even one with no cameras assigned.
        /// </summary>
        public override bool UsingNDIRecorder => true;
        public override bool CanConfigureNDICodecQuality => true;

        /// <summary>
        /// Replaces the base boilerplate launcher path with a script specific to this product.
        /// </summary>
        public override string LauncherScriptPath => "3Play3P2_SW.xml";
        public override string AppSplashPath => "Images/3PLAY_AppSplashScreen.bmp";
        public override string BrandingPath => "Images/3PLAY_Horizontal.PNG";
    }

    /// <summary>
    /// Six-input configuration that supports 4K and KVM and sets the SDI card flag; it keeps the
    /// base session and drive logic unchanged.
    /// </summary>
    public class ThreePlay3PlayProConfig : ThreePlayBaseConfig
    {
        public override bool UsesExportMedia => true;
        public override bool UsesImportMedia => true;
        public override bool UsesSocialMedia => true;

        public override int NumInputs { get { return _numInputs; } set { _numInputs = value; } }
        private int _numInputs = 6;
        public override bool DisableWhitelist { get => false; }
        public override bool RequiresLatestSessionType => false;
        public override bool UsesAnimationStoreCreator => false;

        public override string Name => "3PLAYPRO";
        public override ProductType ProductType => ProductType.PRODUCT_3PUPLAYPRO;
        public override string VerboseName => "3Play PRO";
        public override string GenericName => "3Play";
        public override ProductCategory Category => ProductCategory.BROADCAST;

        public override bool UsesTimecodePanel => true;

        public override bool Supports4kp60 => true;
        public override bool Supports4kp30 => true;
        public override bool Supports1440_60p => true;
        public override bool Supports1080_60p => true;
        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => true;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => true;
        public override bool SupportsInterlacedSd => true;
        public override bool SupportsProgressiveSd => false;

        public override bool SupportsNtscJ => true;
        public override bool RequiresNvidiaGpu => true;
        public override string ProductID => "??";
        public override string UpdateVersion => "??";
        public override string UpdateLevel => "??";
        public override int MinimumResX => 1600;
        public override int MinimumResY => 1050;

        public override bool SupportsKvm => true;

        public override bool UsingMatroxSdiCard => true;

        public override string LauncherScriptPath => "3Play.xml";
        public override string AppSplashPath => "Images/3PLAY_AppSplashScreen.bmp";
        public override string BrandingPath => "Images/3PLAY_Horizontal.PNG";
    }

    /// <summary>
    /// Four-input configuration whose highest listed rate is 1080p60, with no 4K, 1440p or KVM
    /// support.
    /// </summary>
    public class ThreePlay440Config : ThreePlayBaseConfig
    {
        public override bool UsesExportMedia => true;
        public override bool UsesImportMedia => true;
        public override bool UsesSocialMedia => true;

        public override int NumInputs { get { return _numInputs; } set { _numInputs = value; } }
        private int _numInputs = 4;
        public override bool DisableWhitelist { get => false; }
        public override bool RequiresLatestSessionType => false;
        public override bool UsesAnimationStoreCreator => false;

        public override string Name => "3PXD440";
        public override ProductType ProductType => ProductType.PRODUCT_3PUPLAY_440;
        public override string VerboseName => "3Play 3PXD440";
        public override string GenericName => "3Play";
        public override ProductCategory Category => ProductCategory.BROADCAST;

        public override bool UsesTimecodePanel => true;

        public override bool Supports4kp60 => false;
        public override bool Supports4kp30 => false;
        public override bool Supports1440_60p => false;
        public override bool Supports1080_60p => true;
        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => true;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => true;
        public override bool SupportsInterlacedSd => true;
        public override bool SupportsProgressiveSd => false;
        public override bool SupportsNtscJ => true;
        public override bool RequiresNvidiaGpu => true;
        public override string ProductID => "54";
        public override string UpdateVersion => "76";
        public override string UpdateLevel => "1";
        public override int MinimumResX => 1600;
        public override int MinimumResY => 1050;

        public override bool SupportsKvm => false;
        
        public override string LauncherScriptPath => "3Play.xml";
        public override string AppSplashPath => "Images/3PLAY_AppSplashScreen.bmp";
        public override string BrandingPath => "Images/3PLAY_Horizontal.PNG";
    }

    /// <summary>
    /// Four-input configuration that supports only the 30p rates at 1080 and 720; it is the one
    /// class in this file that swaps the base SD defaults, allowing progressive SD and dropping
    /// interlaced SD.
    /// </summary>
    public class ThreePlay440HDMIConfig : ThreePlayBaseConfig
    {
        public override bool UsesExportMedia => true;
        public override bool UsesImportMedia => true;
        public override bool UsesSocialMedia => true;

        public override int NumInputs { get { return _numInputs; } set { _numInputs = value; } }
        private int _numInputs = 4;
        public override bool DisableWhitelist { get => false; }
        public override bool RequiresLatestSessionType => false;
        public override bool UsesAnimationStoreCreator => false;

        public override string Name => "3PXD440HDMI";
        public override ProductType ProductType => ProductType.PRODUCT_3PUPLAY_440HDMI;
        public override string VerboseName => "3Play Mini";
        public override string GenericName => "3Play";
        public override ProductCategory Category => ProductCategory.BROADCAST;

        public override bool UsesTimecodePanel => true;

        public override bool Supports4kp60 => false;
        public override bool Supports4kp30 => false;
        public override bool Supports1440_60p => false;
        public override bool Supports1080_60p => false;
        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => false;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => false;


        public override bool SupportsProgressiveSd => true;
        public override bool SupportsInterlacedSd => false;

        public override bool SupportsNtscJ => true;
        public override bool RequiresNvidiaGpu => true;
        public override string ProductID => "58";
        public override string UpdateVersion => "83";
        public override string UpdateLevel => "1";
        public override int MinimumResX => 1600;
        public override int MinimumResY => 1050;

        public override bool SupportsKvm => false;

        public override string LauncherScriptPath => "3Play.xml";
        public override string AppSplashPath => "Images/3PLAY_AppSplashScreen.bmp";
        public override string BrandingPath => "Images/3PLAY_Horizontal.PNG";
    }

    /// <summary>
    /// Eight-input configuration with rates up to 1080p60, no 4K and no KVM; its Name value does
    /// not follow the class name.
    /// </summary>
    public class ThreePlay830Config : ThreePlayBaseConfig
    {
        public override bool UsesExportMedia => true;
        public override bool UsesImportMedia => true;
        public override bool UsesSocialMedia => true;
        
        public override int NumInputs { get { return _numInputs; } set { _numInputs = value; } }
        private int _numInputs = 8;
        public override bool DisableWhitelist { get => false; }
        public override bool RequiresLatestSessionType => false;
        public override bool UsesAnimationStoreCreator => false;

        public override string Name => "3PXD4800";
        public override ProductType ProductType => ProductType.PRODUCT_3PUPLAY_830;
        public override string VerboseName => "3Play 3PXD4800";
        public override string GenericName => "3Play";
        public override ProductCategory Category => ProductCategory.BROADCAST;

        public override bool UsesTimecodePanel => true;

        public override bool Supports4kp60 => false;
        public override bool Supports4kp30 => false;
        public override bool Supports1440_60p => false;
        public override bool Supports1080_60p => true;
        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => true;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => true;

        public override bool SupportsProgressiveSd => false;
        public override bool SupportsInterlacedSd => true;


        public override bool SupportsNtscJ => true;
        public override bool RequiresNvidiaGpu => true;
        public override string ProductID => "48";
        public override string UpdateVersion => "70";
        public override string UpdateLevel => "1";
        public override int MinimumResX => 1600;
        public override int MinimumResY => 1050;

        public override bool SupportsKvm => false;

        public override string LauncherScriptPath => "3Play.xml";
        public override string AppSplashPath => "Images/3PLAY_AppSplashScreen.bmp";
        public override string BrandingPath => "Images/3PLAY_Horizontal.PNG";
    }

    /// <summary>
    /// Supplies 3Play defaults that subclasses may override, and keeps the drive-to-camera
    /// assignments that the session and launcher methods below read.
    /// </summary>
    public abstract class ThreePlayBaseConfig : ProductConfig
    {
        public override string GenericName => "3Play";
        public override bool UsesTimecodePanel => true;

        public override bool UsesImportMedia => true;

        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => true;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => true;
        public override bool SupportsInterlacedSd => true;
        public override bool SupportsProgressiveSd => false;
        public override bool RequiresNvidiaGpu => true;

        /// <summary>
        /// Every subclass in this file overrides this default with 1600.
        /// </summary>
        public override int MinimumResX => 1440;

        /// <summary>
        /// Fallback launcher script; every subclass in this file overrides it with its own path.
        /// </summary>
        public override string LauncherScriptPath => "XML/XD BoilerPlate.xml";

        public override string AppSplashPath => "Images/3PLAY_AppSplashScreen.bmp";

        public override string BrandingPath => "Images/3PLAY_Horizontal.PNG";

        /// <summary>
        /// Declared abstract with a setter so each product can choose its own default count and
        /// still allow it to be changed.
        /// </summary>
        public abstract int NumInputs
        {
            get;set;
        }

        /// <summary>
        /// Customize the launcher config
        /// </summary>
        /// <param name="launcherPath">Path to the launcher</param>
        /// <returns>True if success, false otherwise</returns>
        public override bool CustomizeLauncherScript(string launcherPath, string sessionPath, string sessionName)
        {
            // The whole file is parsed into memory and the reader is disposed before the method
            // writes back to the same launcherPath at the end.
            XElement config;
            using (System.IO.StreamReader oStreamReader = new System.IO.StreamReader(launcherPath))
            {
                config = XElement.Parse(oStreamReader.ReadToEnd());
                oStreamReader.Close();
            }

            IEnumerable<XElement> video_outputs = null;
            IEnumerable<XElement> audio_outputs = null;

            // Searches for the first module whose filename attribute, compared in lower case,
            // names the replay module and that has parameters/input_tee_config/outputs. If none is
            // found, both output sequences stay null and the later channel remapping is skipped.
            foreach (XElement module in config.Descendants("module"))
            {
                string filename = (string)module.Attribute("filename");
                if (filename?.ToLower() == "modules2.replay.wpf.dll")
                {
                    XElement parameters = module.Element("parameters");
                    XElement input_tee_config = parameters?.Element("input_tee_config");
                    XElement outputs = input_tee_config?.Element("outputs");
                    if (outputs != null)
                    {
                        XElement video = outputs.Element("video");
                        XElement audio = outputs.Element("audio");
                        // Elements() returns a lazy sequence over the live tree, so it is
                        // enumerated, and its attributes changed, only during the remap pass
                        // below.
                        video_outputs = video?.Elements("output");
                        audio_outputs = audio?.Elements("output");
                        break;
                    }
                }
            }

            // An existing session is reused; when none loads, a new one is created from whichever
            // drive state the SetDriveRecordings overloads filled.
            var sess = Show.Load(sessionPath, sessionName);

            /// Check wether the session exists already if not create a new one
            if (sess == null)
            {
                // A non-empty primary pool takes precedence; the single recording list is used
                // only when no primary drives were registered.
                if (m_PrimaryDrives.Count > 0)
                    sess = Show.New(sessionPath, sessionName, m_PrimaryDrives, m_BackupDrives, m_dedicated_thumb_drive_name);
                else
                    sess = Show.New(sessionPath, sessionName, m_recordingDrives, m_dedicated_thumb_drive_name, false);
            }

            // On failure the method returns before the launcher file has been changed.
            if (sess == null)
                return false;



            /// Go through the recording drives and update the session path in the launcher.
            sess.ValidateDrives();
            // Descendants finds every config element at any depth, and each one that has
            // record_configs gets its own queues and camera count.
            foreach (XElement config2 in config.Descendants("config"))
            {
                XElement record_configs = config2.Element("record_configs");
                if (record_configs != null)
                {
                    // Two parallel queues pair a camera number with a session path on an extra
                    // drive that also records that camera; they are always enqueued and dequeued
                    // together, so they stay aligned.
                    Queue<int> missing_paths = new Queue<int>();
                    Queue<string> missing_paths_path = new Queue<string>();

                    IEnumerable<XElement> settings = record_configs.Elements("settings");
                    // Cameras are numbered from 1 in document order, so the Nth settings element
                    // is bound to camera N.
                    int camera_num = 1;
                    foreach (XElement config3 in settings)
                    {
                        string path = string.Empty;

                        /// Go through the mount points and fill in the blanks.
                        for (int driveNo = 0; driveNo < sess.DriveCount; driveNo++)
                        {
                            // The first drive that records this camera supplies the path, and each
                            // further drive is queued. For example, if drives 0 and 2 both record
                            // camera 1, settings 1 gets the path on drive 0 and (1, path on drive
                            // 2) is queued.
                            if (sess.IsDriveRecordingInputNo(driveNo, camera_num))
                            {
                                if (string.IsNullOrEmpty(path))
                                {
                                    path = sess.GetSessionPathOnDrive(driveNo);
                                }
                                else
                                {
                                    missing_paths.Enqueue(camera_num);
                                    missing_paths_path.Enqueue(sess.GetSessionPathOnDrive(driveNo));
                                }
                            }
                        }

                        // If no drive records this camera, the path attribute is set to an empty
                        // string, and the second pass looks for exactly that to find free slots.
                        string fin_path = string.Empty;
                        if (!string.IsNullOrEmpty(path))
                        {
                            /// Construct recording path for the camera.
                            string file_name = string.Format(sess.RecordedFilenameFormat, camera_num, "%d");
                            fin_path = System.IO.Path.Combine(path, file_name);
                        }
                        // Both attributes are always overwritten, replacing whatever path and
                        // camera_num the launcher held before.
                        config3.SetAttributeValue("path", fin_path);
                        config3.SetAttributeValue("camera_num", camera_num.ToString());
                        camera_num++;
                    }

                    // Zero-based position of the current settings element, matched as text against
                    // the channel attribute of the outputs.
                    int valid_config = 0;
                    // Enumerating settings again walks the same elements in the same order, now
                    // carrying the attributes written in the first pass. The loop stops once the
                    // queue is empty, so Dequeue never runs on an empty queue.
                    foreach (XElement config3 in settings)
                    {
                        if (missing_paths.Count == 0)
                            break;

                        /// If the config has no path, we have to fill it in.
                        if (string.IsNullOrEmpty((string)config3.Attribute("path")))
                        {
                            int channel_config = missing_paths.Dequeue();
                            string sessionPath2 = missing_paths_path.Dequeue();

                            // Example: the third settings element (index 2) has no path and the
                            // queue holds camera 1. The ndi video and audio outputs on channel "2"
                            // move to channel "0", and that slot records camera 1 on the second
                            // drive with camera_num "1".
                            string pair_num = valid_config.ToString();
                            if (video_outputs != null)
                            {
                                foreach (XElement video_output in video_outputs)
                                {
                                    string channel = (string)video_output.Attribute("channel");
                                    string category = (string)video_output.Attribute("category");
                                    // Only the first matching ndi output in each list is
                                    // retargeted, because of the break.
                                    if (pair_num == channel && "ndi" == category)
                                    {
                                        video_output.SetAttributeValue("channel", (channel_config - 1).ToString());
                                        break;
                                    }
                                }
                            }

                            if (audio_outputs != null)
                            {
                                foreach (XElement audio_output in audio_outputs)
                                {
                                    string channel = (string)audio_output.Attribute("channel");
                                    string category = (string)audio_output.Attribute("category");
                                    if (pair_num == channel && "ndi" == category)
                                    {
                                        audio_output.SetAttributeValue("channel", (channel_config - 1).ToString());
                                        break;
                                    }
                                }
                            }

                            // Uses the same file name pattern as the first pass, but with the
                            // queued camera's number and the extra drive's session path.
                            string file_name = string.Format(sess.RecordedFilenameFormat, channel_config, "%d");
                            config3.SetAttributeValue("path", System.IO.Path.Combine(sessionPath2, file_name));
                            config3.SetAttributeValue("camera_num", channel_config.ToString());
                        }
                        // Incremented for every element, filled or not, so it always equals the
                        // element's position.
                        valid_config++;
                    }
                }
            }

            // Every define whose key is #DEDICATED_THUMB_VOLUME, in any constants block, receives
            // the thumbnail drive chosen by the session.
            foreach (XElement config2 in config.Descendants("constants"))
            {
                foreach (XElement config3 in config2.Elements("define"))
                {
                    if ("#DEDICATED_THUMB_VOLUME" == (string)config3.Attribute("key"))
                    {
                        config3.SetAttributeValue("value", sess.GetDedicatedThumbnailDrive(false, UsingNDIRecorder));
                    }
                }
            }

            /// Write the update launcher file.
            XmlWriterSettings xws = new XmlWriterSettings();
            // The rewritten launcher is saved without an XML declaration and overwrites
            // launcherPath; parse or I/O exceptions are not caught and reach the caller.
            xws.OmitXmlDeclaration = true;
            using (XmlWriter xw = XmlWriter.Create(launcherPath, xws))
            {
                config.Save(xw);
            }

            return true;
        }

        /// <summary>
        /// Check whether the session name is unique.
        /// </summary>
        public override bool IsSessionNameUnique(string sessionPath, string sessionName)
        {
            // Uniqueness is decided entirely by the Show class for the given path and name.
            return Show.IsUniqueName(sessionPath, sessionName);
        }

        /// <summary>
        /// Empty until GuessDedicatedThumbnailDrive picks a drive; passed to Show.New when a
        /// session is created and cleared by ClearDriveRecordings.
        /// </summary>
        private string m_dedicated_thumb_drive_name = "";

        /// <summary>
        /// Set the cameras recorded on a drive.
        /// </summary>
        public void SetDriveRecordings(string driveRoot, int cameraA, int cameraB)
        {
            // Drive names are lowercased when stored and compared, so "D:\" and "d:\" update the
            // same entry. An existing drive gets its camera pair replaced; otherwise a new entry
            // is appended.
            driveRoot = driveRoot.ToLower();
            foreach (Components.UI.Config.Config2.ShowDrive showDrive in m_recordingDrives)
            {
                if (driveRoot == showDrive.m_drive_name)
                {
                    showDrive.m_camA = cameraA;
                    showDrive.m_camB = cameraB;
                    return;
                }
            }

            Components.UI.Config.Config2.ShowDrive showDrive2 = new Components.UI.Config.Config2.ShowDrive();
            showDrive2.m_drive_name = driveRoot;
            showDrive2.m_camA = cameraA;
            showDrive2.m_camB = cameraB;
            m_recordingDrives.Add(showDrive2);
        }

        /// <summary>
        /// Set the drive recording a camera pair in the primary or backup pool.
        /// </summary>
        public void SetDriveRecordings(int cameraA, int cameraB, string driveRoot, bool primary)
        {
            // This overload is keyed by the camera pair rather than the drive. The same pair
            // registered again moves to the new drive within the chosen pool, so one pair can map
            // to one primary and one backup drive.
            List<ShowDrive> pool = primary ? m_PrimaryDrives : m_BackupDrives;
            foreach (ShowDrive showDrive in pool)
            {
                if (showDrive.m_camA == cameraA && showDrive.m_camB == cameraB)
                {
                    showDrive.m_drive_name = driveRoot.ToLower();
                    return;
                }
            }

            ShowDrive showDrive2 = new ShowDrive();
            showDrive2.m_camA = cameraA;
            showDrive2.m_camB = cameraB;
            showDrive2.m_drive_name = driveRoot.ToLower();
            pool.Add(showDrive2);
        }

        /// <summary>
        /// Used only when the primary pool is empty, both when creating the session and in
        /// CreateNewSession.
        /// </summary>
        private List<Components.UI.Config.Config2.ShowDrive> m_recordingDrives = new List<Components.UI.Config.Config2.ShowDrive>();
        private List<Components.UI.Config.Config2.ShowDrive> m_PrimaryDrives = new List<Components.UI.Config.Config2.ShowDrive>();
        private List<Components.UI.Config.Config2.ShowDrive> m_BackupDrives = new List<Components.UI.Config.Config2.ShowDrive>();

        /// <summary>
        /// Prepare a new session; returns whether any drive is set up for recording.
        /// </summary>
        public override bool CreateNewSession(string sessionPath, string sessionName)
        {
            // Ignores its arguments. With any primary drive it picks a thumbnail drive and returns
            // true, whatever cameras are assigned. Otherwise it returns true only if some drive in
            // the single recording list has a positive camera number, so an empty list gives
            // false.
            if (m_PrimaryDrives.Count > 0)
            {
                GuessDedicatedThumbnailDrive();
                return true;
            }
            else
            {
                for (int i = 0; i < m_recordingDrives.Count; i++)
                    if (m_recordingDrives[i].m_camA > 0 || m_recordingDrives[i].m_camB > 0)
                        return true;
                return false;
            }
        }

        /// <summary>
        /// Get the paths across which the session is spanned.
        /// </summary>
        public override List<string> GetDiskSpanningPaths(string sessionPath, string sessionName)
        {
            List<string> paths = new List<string>();
            // Returns an empty list when the session cannot be loaded. The result of
            // ValidateDrives is ignored here, and only mounted drives contribute a path.
            Show sess = Show.Load(sessionPath, sessionName);
            if (sess != null)
            {
                sess.ValidateDrives();

                for (int i = 0; i < sess.DriveCount; i++)
                {
                    if (sess.IsDriveMounted(i))
                    {
                        paths.Add(sess.GetSessionPathOnDrive(i));
                    }
                }
            }
            return paths;
        }

        /// <summary>
        /// Check whether the drives required for the session are mounted.
        /// </summary>
        public override bool AreAllSpannedDisksMounted(string sessionPath, string sessionName)
        {
            Show sess = Show.Load(sessionPath, sessionName);
            // A session that cannot be loaded counts as fully mounted; otherwise the result of
            // ValidateDrives is returned.
            if (sess == null)
                return true;

            return sess.ValidateDrives();
        }

        /// <summary>
        /// Always true for every 3Play product.
        /// </summary>
        public override bool CanUseMultidrive()
        {
            return true;
        }

        /// <summary>
        /// Resets every pool and the thumbnail choice, so assignments from an earlier setup do not
        /// carry into the next session.
        /// </summary>
        public void ClearDriveRecordings()
        {
            m_PrimaryDrives.Clear();
            m_BackupDrives.Clear();
            m_recordingDrives.Clear();
            m_dedicated_thumb_drive_name = "";
        }

        private void GuessDedicatedThumbnailDrive()
        {
            // Reset first, so the name stays empty when backup drives exist or no candidate is
            // found. The first non-network drive in GetDrives order that is not an in-use primary
            // becomes the thumbnail drive.
            m_dedicated_thumb_drive_name = "";
            if (m_BackupDrives.Count == 0)
            {
                foreach (System.IO.DriveInfo di in Components.UI.Config.Config2.DiskManager.Inst.GetDrives(true))
                {
                    if (di.DriveType != System.IO.DriveType.Network)
                    {
                        string di_name = di.Name.ToLower();

                        bool not_primary = true;
                        // Example: primaries d:\ with cameras 1/2 and e:\ with 0/0, drives listed
                        // as d:\, e:\. With UsingNDIRecorder false, e:\ is chosen; with it true,
                        // neither drive qualifies and the name stays empty.
                        for (int i = 0; i < m_PrimaryDrives.Count && not_primary; i++)
                        {
                            // Both sides are lowercased, so the match works even if a stored name
                            // was not.
                            if (di_name == m_PrimaryDrives[i].m_drive_name.ToLower())
                            {
                                if (m_PrimaryDrives[i].m_camA > 0 || m_PrimaryDrives[i].m_camB > 0 || UsingNDIRecorder)
                                {
                                    not_primary = false;
                                }
                            }
                        }

                        if (not_primary)
                        {
                            m_dedicated_thumb_drive_name = di_name;
                            return;
                        }
                    }
                }
            }
        }
    }
}
