/*
 * Runs the administration window that keeps six named session slots, each with its own video
 * format preset and title settings, and turns the active slot's format into a launcher
 * configuration file before launching. The constructor reads slot names, the selected index and
 * saved presets from the user handler, opens the selected session through the session handler,
 * then loads that session's title values. Switching slots follows a fixed order: store the
 * outgoing session's title data, point the session handler at the new name through the "Session"
 * application property, then reload. GenerateLauncherScript rewrites an embedded boilerplate XML
 * with the current format and writes one file; launching and renaming both call it first.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Xml.Linq;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Resources;
using System.Xml.XPath;
using System.Threading.Tasks;

using FrameWork.Versions.Base.CLR;
using Components.UI.Controls;
using Components.UI.Config;
using Components.UI.FileBrowsers;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.VideoControls;
using Framework.UI.Admin;
using Framework.UI.Commands;
using Framework.UI;
using Framework.UI.Localization;
using FrameWork.Win32Utilities;
using Components.UI.WindowedControls;
using System.Diagnostics;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using XD300_Launcher;

namespace PrisaDex.HlcAdmin
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Folder opened by the manual button; when it does not exist the button does nothing.
        /// </summary>
        public const string DOCUMENTATION_PATH = "c:\\ProgramData\\Lorvolin\\Documentation\\";
        /// <summary>
        /// Joined to LAUNCH_CONFIG_DIRECTORY_PATH by plain concatenation, so that directory string
        /// must keep its trailing backslash.
        /// </summary>
        public const string LAUNCH_CONFIG_FILE_NAME = "qkt44h.xml";
        public const string LAUNCH_CONFIG_DIRECTORY_PATH = "C:\\HLC\\";
        /// <summary>
        /// Root of every session folder. Session paths are built by concatenation, e.g.
        /// SESSIONS_PATH + "Session 1", so the trailing backslash is required.
        /// </summary>
        public const string SESSIONS_PATH = "C:\\Sessions\\";
        public const string INSTALL_ADDONS_URL = "https://www.zennonia.com/downloads";
        /// <summary>
        /// Fixed slot count. Indices run 0 to 5; user-handler keys use the zero-based index while
        /// default names are one-based.
        /// </summary>
        public const int NUM_SESSIONS = 6;

        /// <summary>
        /// Raised only by the VideoFormat setter; the dependency properties notify through WPF
        /// instead.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Backing field for the live format of the selected slot; inactive slots keep their own
        /// format objects in SessionSlot.VideoFormat.
        /// </summary>
        private Components.UI.VideoControls.NewSessionVideoFormat _VideoFormat;
        /// <summary>
        /// Kept for the restore dialog, which shows its registration code.
        /// </summary>
        private Registration _RegistrationObject;
        

        /// <summary>
        /// The field initializer runs before the constructor body, so the product name, launcher
        /// script path and verbose name are ready for the constructor's parse and about text.
        /// </summary>
        private ProductConfig _hlcProductConfig = ProductConfigRetriever.GetProductConfig(ProductType.HlcAdmin);

        /// <summary>
        /// Title fields edited in the window; StoreDataLink saves them per session and InitDataLink
        /// loads them back.
        /// </summary>
        public static readonly DependencyProperty TitleNameProperty = DependencyProperty.Register("TitleName", typeof(string), typeof(MainWindow), new PropertyMetadata("Name"));
        public static readonly DependencyProperty TitleDescriptionProperty = DependencyProperty.Register("TitleDescription", typeof(string), typeof(MainWindow), new PropertyMetadata("Description"));
        /// <summary>
        /// The change callback derives TitleImageShortName and TitleImageSource. It runs only when
        /// the value changes, so the default "Image" string never triggers it by itself.
        /// </summary>
        public static readonly DependencyProperty TitleImageProperty = DependencyProperty.Register("TitleImage", typeof(string), typeof(MainWindow), new PropertyMetadata("Image", OnTitleImageChanged));
        public static readonly DependencyProperty TitleImageSourceProperty = DependencyProperty.Register("TitleImageSource", typeof(ImageSource), typeof(MainWindow), new PropertyMetadata());
        /// <summary>
        /// Display-only file name derived by OnTitleImageChanged; StoreDataLink does not save it.
        /// </summary>
        public static readonly DependencyProperty TitleImageShortNameProperty = DependencyProperty.Register("TitleImageShortName", typeof(string), typeof(MainWindow), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Zero-based index into SessionSlots, used directly as a list index throughout the window.
        /// </summary>
        public static readonly DependencyProperty SelectedSessionProperty = DependencyProperty.Register("SelectedSession", typeof(int), typeof(MainWindow), new PropertyMetadata(0));
        /// <summary>
        /// Registered under the name "SessionSlotsProperty" while the CLR wrapper is SessionSlots.
        /// The list is created once in the constructor and its items are changed in place
        /// afterwards.
        /// </summary>
        public static readonly DependencyProperty SessionSlotsProperty = DependencyProperty.Register("SessionSlotsProperty", typeof(List<SessionSlot>), typeof(MainWindow), new PropertyMetadata());

        public string TitleName
        {
            get { return (string)GetValue(TitleNameProperty); }
            set { SetValue(TitleNameProperty, value); }
        }

        public string TitleDescription
        {
            get { return (string)GetValue(TitleDescriptionProperty); }
            set { SetValue(TitleDescriptionProperty, value); }
        }

        public string TitleImage
        {
            get { return (string)GetValue(TitleImageProperty); }
            set { SetValue(TitleImageProperty, value); }
        }

        public ImageSource TitleImageSource
        {
            get { return (ImageSource)GetValue(TitleImageSourceProperty); }
            set { SetValue(TitleImageSourceProperty, value); }
        }

        public string TitleImageShortName
        {
            get { return (string)GetValue(TitleImageShortNameProperty); }
            set { SetValue(TitleImageShortNameProperty, value); }
        }

        public int SelectedSession
        {
            get { return (int)GetValue(SelectedSessionProperty); }
            set { SetValue(SelectedSessionProperty, value); }
        }

        public List<SessionSlot> SessionSlots { get => (List<SessionSlot>)GetValue(SessionSlotsProperty); set => SetValue(SessionSlotsProperty, value); }

        /// <summary>
        /// Restores the selected slot and the six slot names from the user handler, builds each
        /// slot's saved video format, opens the selected session, then creates the UI and loads the
        /// title values. InitDataLink runs after the slot loop so it reads from the session that
        /// loop opened.
        /// </summary>
        public MainWindow()
        {
            _RegistrationObject = Registration.InitRegistrationObject(ProductCategory.HlcAdmin);

            // Slot 0 is the fallback when nothing valid is stored.
            SelectedSession = 0;
            string sessionString = UserHandler.GetUserHandler().GetAttribute("hlc_selected_session");
            if (!string.IsNullOrEmpty(sessionString))
            {
                try
                {
                    // The value is stored as text; a non-numeric value makes Convert.ToInt32
                    // throw, the empty catch swallows it, and slot 0 stays selected.
                    SelectedSession = Convert.ToInt32(sessionString);
                }
                catch { }
            }

            SessionSlots = new List<SessionSlot>();
            for (int i = 0; i < NUM_SESSIONS; i++)
            {
                // Each slot's name lives under key hlc_session{i}_name, for example
                // hlc_session2_name for the third slot.
                string name = UserHandler.GetUserHandler().GetAttribute("hlc_session" + i.ToString() + "_name");
                // A missing or empty name gets the one-based default, e.g. index 2 becomes
                // "Session 3", and it is written back at once so later reads find it.
                if (string.IsNullOrEmpty(name))
                {
                    name = "Session " + (i + 1).ToString();
                    UserHandler.GetUserHandler().SetAttribute("hlc_session" + i.ToString() + "_name", name);
                }
                // Only the slot whose index equals SelectedSession starts selected; a stored index
                // outside 0 to 5 matches none of them.
                SessionSlot newSlot = new SessionSlot(i, (i == SelectedSession), name);
                SessionSlots.Add(newSlot);
                // Each slot gets its own format object with the preset saved under
                // hlc_session{i}_format, so switching slots later swaps format objects instead of
                // reloading them.
                SessionSlots[i].VideoFormat = DeserializeVideoFormat(i);
                if (i == SelectedSession)
                {
                    // Opens the selected slot's session; assigning VideoFormat afterwards
                    // subscribes to its preset changes, which are saved under this slot's index.
                    InitSession(SessionSlots[i].SessionName);
                    VideoFormat = SessionSlots[i].VideoFormat;
                }
            }

            // The parser is given slot 0's name whichever slot is selected; here it supplies only
            // BuildNumber for the about text.
            ConfigParser parser = new ConfigParser(_hlcProductConfig.Name, SessionSlots[0].SessionName);
            parser.Parse(RetrieveLauncherXML(), false);

            // the about text properties
            Application.Current.Properties["about01"] = _hlcProductConfig.VerboseName;
            Application.Current.Properties["about02"] = "Build Number: " + parser.BuildNumber;
            // All three properties are read back by GenerateLauncherScript, which writes them as
            // product_info lines and to debug output.
            Application.Current.Properties["product_name"] = _hlcProductConfig.VerboseName;

            InitializeComponent();
            // Loads title name, description and image from the session opened in the loop above;
            // called earlier, it would read from a handler not yet pointed at that session.
            InitDataLink();

            // call in the statistics collector to
            // track installed features
            Task.Run(() =>
            {
                // Runs on a thread-pool thread so window creation is not held up; the task is not
                // awaited, so any exception it throws is not observed here.
                FeatureRegistration stats = new FeatureRegistration();
                stats.CheckOnInstalledFeatures();
            });
        }  

        /// <summary>
        /// Live format of the selected slot. The setter moves the preset-changed subscription from
        /// the old object to the new one, so only the current format can persist a preset, always
        /// under the current SelectedSession.
        /// </summary>
        public Components.UI.VideoControls.NewSessionVideoFormat VideoFormat
        {
            get { return _VideoFormat; }
            set
            {
                // Assigning the same object does nothing, so the handler is never attached twice.
                if (_VideoFormat != value)
                {
                    // The old format is unsubscribed so a slot that is no longer active cannot
                    // overwrite the saved preset of the newly selected slot.
                    if (_VideoFormat != null)
                    {
                        _VideoFormat.SelectedFormatPresetChanged -= OnSelectedFormatPresetChanged;
                    }

                    _VideoFormat = value;

                    if (_VideoFormat != null)
                    {
                        _VideoFormat.SelectedFormatPresetChanged += OnSelectedFormatPresetChanged;
                    }
                    
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("VideoFormat"));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the launcher configuration from the embedded boilerplate and the current
        /// VideoFormat, then writes it to LAUNCH_CONFIG_DIRECTORY_PATH + LAUNCH_CONFIG_FILE_NAME.
        /// It returns false only when the save step fails; a null VideoFormat, missing required
        /// attributes or non-numeric sizes throw instead. The XML is reloaded from the resource on
        /// every call, so edits never carry over between calls.
        /// </summary>
        public bool GenerateLauncherScript()
        {
            Registration registrationInfo = Registration.GetRegistrationObject();
            bool result = true;
            // These defaults are all overwritten from VideoFormat below before any of them is
            // used.
            string txtVideotype = "Format Not Available";
            string txtXresComposite = "1920";
            string txtYresComposite = "1080";
            string txtInterlaced = "true";
            string txtAspectRatio = "16:9";
            string txtEngineFramerateNum = "30000";
            string txtEngineFramerateDenom = "1001";
            string encodingSystem = "ntsc";
            string txtColorSpace = "ccir_709";
            string txtAudioLatency = "0";

            bool avTest = registrationInfo.IsAvTestMode();
            // Lower-cased "true" or "false" for the av_test attribute set on every version
            // element.
            string avTestInConfig = avTest.ToString().ToLower();
            txtAudioLatency = VideoFormat.AudioLatency.ToString();
            txtVideotype = VideoFormat.ShortTag;
            txtXresComposite = VideoFormat.XRes.ToString();
            txtYresComposite = VideoFormat.YRes.ToString();
            // Booleans are lower-cased so the XML carries "true"/"false" rather than .NET's
            // "True"/"False".
            txtInterlaced = VideoFormat.IsInterlaced.ToString().ToLowerInvariant();
            txtAspectRatio = VideoFormat.AspectRatioString;
            txtEngineFramerateNum = VideoFormat.Framerate.Numerator.ToString();
            txtEngineFramerateDenom = VideoFormat.Framerate.Denominator.ToString();
            BroadcastFormatType format = VideoFormat.BroadcastFormat;
            // The enum name lower-cased, e.g. NTSC gives "ntsc" and PAL_Square_Pixel gives
            // "pal_square_pixel"; isPal below tests this prefix.
            encodingSystem = format.ToString().ToLowerInvariant();
            txtColorSpace = VideoFormat.ColorSpace;
            bool useProgressiveSegmentedFrame = VideoFormat.IsPsf;

            // disallow non-standard aspect ratios as they are often heavier than standard ratios
            // allow 2 numbered value splitted at ':'
            if (txtAspectRatio.Contains(":"))
            {
                // The converted values are discarded; these calls act as a check that throws
                // FormatException when either side of the colon is not a number, ending the method
                // before any XML is loaded. A ratio without a colon is not checked.
                Convert.ToInt32(txtAspectRatio.Split(':')[0]);
                Convert.ToInt32(txtAspectRatio.Split(':')[1]);

            }

            // size values No need
            int.Parse(txtXresComposite);
            // Same kind of check: a non-numeric width or height throws here.
            int.Parse(txtYresComposite);

            // True for any broadcast format whose lower-cased name starts with "pal"; drives the
            // 480/576 swap on switcher outputs.
            bool isPal = encodingSystem.StartsWith("pal");

            // build the the launcher script
            XElement launcher = RetrieveLauncherXML();
            // Fresh copy of the product's boilerplate; every edit below is made on this in-memory
            // tree before a single save at the end.
            IEnumerable<XElement> configList = launcher.Descendants("config");
            // Collects the settings under each config's output_format so the format values can be
            // applied after the version pass.
            List<XElement> settingsList = new List<XElement>();

            // product/build information 0 out the existing string and replace
            if (Application.Current.Properties["about01"] != null && Application.Current.Properties["about01"] is string)
            {
                // The about strings and registration details only go to debug output here;
                // product_info below receives the same three strings.
                Utilities.FrameworkDebugOutput((string)Application.Current.Properties["about01"], "TCXDINFO");
            }
            if (Application.Current.Properties["about02"] != null && Application.Current.Properties["about02"] is string)
            {
                Utilities.FrameworkDebugOutput((string)Application.Current.Properties["about02"], "TCXDINFO");
            }
            if (Application.Current.Properties["product_name"] != null && Application.Current.Properties["product_name"] is string)
            {
                Utilities.FrameworkDebugOutput((string)Application.Current.Properties["product_name"], "TCXDINFO");
            }
            if (Registration.GetRegistrationObject().IsAvTestMode())
            {
                Utilities.FrameworkDebugOutput("AV Test Mode.", "TCXDINFO");
            }

            Utilities.FrameworkDebugOutput("Serial: " + Registration.GetRegistrationObject().SerialNumber(), "TCXDINFO");
            Utilities.FrameworkDebugOutput("HardwareId: " + Registration.GetRegistrationObject().HardwareId(), "TCXDINFO");
            

            foreach (XElement config in configList)
            {

                // Any old product_info is removed first, so each config ends with exactly one
                // block.
                config.Elements("product_info").Remove();
                config.Add(new XElement("product_info",
                                         new XElement("line", (string)Application.Current.Properties["about01"]),
                                         new XElement("line", (string)Application.Current.Properties["about02"]),
                                         new XElement("line", (string)Application.Current.Properties["product_name"])));

                // Name comes from the selected slot, so the script matches the session that will
                // be launched.
                string finalSessionName = SessionSlots[SelectedSession].SessionName;
                // Each config must carry session_tag, and session_name when the slot name is
                // non-empty; Attribute returns null for a missing one and the .Value access then
                // throws.
                config.Attribute("session_tag").Value = txtVideotype;
                if (!string.IsNullOrEmpty(finalSessionName))
                {
                    config.Attribute("session_name").Value = finalSessionName;
                }

                // Descendants rather than Elements, so settings nested at any depth under an
                // output_format are collected.
                foreach (XElement outputElement in config.Descendants("output_format"))
                {
                    foreach (XElement setting in outputElement.Descendants("settings"))
                    {
                        settingsList.Add(setting);
                    }
                }
            }

            // Set when any version's features element has advanced_aspect_configuration equal to
            // "true" in any case; it later exempts the script from the throughput clamp.
            bool allowCustomSurfaces = false;
            foreach (XElement version in launcher.Descendants("version"))
            {
                // dev_only is forced off and av_test follows the registration, overwriting
                // whatever the boilerplate holds.
                version.SetAttributeValue("dev_only", false);
                version.SetAttributeValue("av_test", avTestInConfig);

                foreach (XElement surface in version.Elements("surface"))
                {
                    surface.SetAttributeValue("manage_supported_surfaces", true);
                }

                foreach (XElement hardwareOutput in version.Elements("output_hw"))
                {
                    // Hardware output is enabled only for formats VideoFormat reports as normal;
                    // the same flag decides the HD module removal further down.
                    hardwareOutput.SetAttributeValue("is_enabled", VideoFormat.IsNormalVideoFormat);
                }

                foreach (XElement features in version.Elements("features"))
                {
                    if (string.Equals(
                        (string)features.Attribute("advanced_aspect_configuration")
                        , "true"
                        , StringComparison.OrdinalIgnoreCase))
                    {
                        allowCustomSurfaces = true;
                    }
                }
            }

            // The attributes set through .Value must already exist in the boilerplate or the
            // access throws; use_psf goes through SetAttributeValue and is added when absent.
            foreach (XElement setting in settingsList)
            {
                setting.Attribute("xres").Value = txtXresComposite;
                setting.Attribute("yres").Value = txtYresComposite;
                setting.Attribute("interlaced").Value = txtInterlaced;
                setting.Attribute("aspect_ratio").Value = txtAspectRatio;
                setting.Attribute("frame_rate_numerator").Value = txtEngineFramerateNum;
                setting.Attribute("frame_rate_denominator").Value = txtEngineFramerateDenom;
                setting.Attribute("encoding_system").Value = encodingSystem;
                setting.Attribute("color_space").Value = txtColorSpace;
                setting.SetAttributeValue("use_psf", useProgressiveSegmentedFrame.ToString().ToLower());
            }

            string path = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(new char[] { '\\', '/' });
            string sessionFolderPath = Environment.GetEnvironmentVariable("ProgramData") + "\\ZennoNia";

            // In each directories block, dev-only entries and any existing sessions entry are
            // dropped, then one sessions entry pointing at SESSIONS_PATH is inserted as the first
            // child.
            foreach (XElement dirs in launcher.Descendants("directories"))
            {
                // A HashSet because one dir can match both tests and must be removed once; removal
                // waits until the loop ends so the Elements enumeration is not changed while it
                // runs.
                HashSet<XElement> removeThese = new HashSet<XElement>();
                foreach (XElement dir in dirs.Elements("dir"))
                {
                    string devOnly = (string)(dir.Attribute("dev_only"));
                    if (string.Equals("true", devOnly, StringComparison.OrdinalIgnoreCase))
                    {
                        removeThese.Add(dir);
                    }

                    string tag = (string)(dir.Attribute("tag"));
                    if (string.Equals("sessions", tag, StringComparison.OrdinalIgnoreCase))
                    {
                        removeThese.Add(dir);
                    }
                }

                // Extensions.Remove detaches each collected node from its parent.
                removeThese.Remove();
                dirs.AddFirst(new XElement("dir", new XAttribute("tag", "sessions"), new XAttribute("path", SESSIONS_PATH)));
            }

            // When several modules match, the last one in document order is kept.
            XElement switcherElement = null;
            foreach (XElement moduleElement in launcher.Descendants("module"))
            {
                // Every module element must have a filename attribute; the comparison ignores case
                // through ToLower.
                if (moduleElement.Attribute("filename").Value.ToLower() == "module.switcher.x64.dll" ||
                    moduleElement.Attribute("filename").Value.ToLower() == "module.switcher.x86.dll")
                {
                    switcherElement = moduleElement;
                }
            }
            if (switcherElement != null)
            {
                foreach (XElement outputElement in switcherElement.Descendants("output"))
                {
                    // Swaps standard-definition heights to match the broadcast system: 480 becomes
                    // 576 for PAL, 576 becomes 480 otherwise. The !isPal test in the second branch
                    // keeps a value just changed to 576 from being turned straight back.
                    if (outputElement.Attribute("yres") != null && outputElement.Attribute("yres").Value == "480" && isPal)
                    {
                        outputElement.Attribute("yres").Value = "576";
                    }
                    if (outputElement.Attribute("yres") != null && outputElement.Attribute("yres").Value == "576" && !isPal)
                    {
                        outputElement.Attribute("yres").Value = "480";
                    }
                    // Outputs that carry aspect_ratio take the slot's ratio; those without it are
                    // left alone.
                    if (outputElement.Attribute("aspect_ratio") != null)
                    {
                        outputElement.Attribute("aspect_ratio").Value = txtAspectRatio;
                    }

                    foreach (XElement destinationElement in outputElement.Descendants("destination"))
                    {
                        // With a non-normal format, every destination under a switcher output is
                        // marked as not clocked.
                        if (!VideoFormat.IsNormalVideoFormat)
                        {
                            destinationElement.SetAttributeValue("clocked", "false");
                        }
                    }
                }
            }

            // Pixel throughput guard: width × height × frame rate above 124,416,000 turns the
            // clamp on unless custom surfaces are allowed. 1920 × 1080 at 60 fps gives exactly
            // 124,416,000 and is not clamped; 3840 × 2160 at 30000/1001 gives about 248.6 million
            // and is.
            bool clampForLimits = VideoFormat.XRes * VideoFormat.YRes * VideoFormat.Framerate.DecimalValue > 124416000.0 && !allowCustomSurfaces;
            if (clampForLimits)
            {
                // Handled in this order, so all define values are renumbered before netout and
                // destination elements are pruned.
                string[] types = new[] { "define", "netout", "destination" };
                int sidx = 0, hp = 0;
                foreach (string type in types)
                {
                    // ToList takes a snapshot so element.Remove() below does not disturb the
                    // enumeration.
                    var elements = launcher.Descendants(type).ToList();
                    foreach (XElement element in elements)
                    {
                        // Matching is done on the whole serialized element, so a name in any
                        // attribute or child counts.
                        string attr = element.ToString();
                        // Every clone other than NETOUT_OUTCLONE01 is dropped, in all three
                        // element types.
                        if (attr.Contains("NETOUT_OUTCLONE") && !attr.Contains("NETOUT_OUTCLONE01"))
                        {
                            element.Remove();
                        }
                        else
                        {
                            if (string.Equals(element.Name.LocalName, "define", StringComparison.OrdinalIgnoreCase))
                            {
                                // Surviving NETOUT_ defines are renumbered from 0; hp counts those
                                // that are not NETOUT_BFR. Totals take the counts reached where
                                // they appear, so they must come after the entries they count.
                                // Example order A, BFR, OUTCLONE01, OUTCLONE02, TOTAL,
                                // COUNT_HIGH_PRIORITY gives A=0, BFR=1, OUTCLONE01=2, OUTCLONE02
                                // removed, TOTAL=3, COUNT_HIGH_PRIORITY=2.
                                if (attr.Contains("NETOUT_") && !attr.Contains("NETOUT_TOTAL") && !attr.Contains("NETOUT_COUNT_HIGH_PRIORITY"))
                                {
                                    element.SetAttributeValue("value", sidx++);
                                    if (!attr.Contains("NETOUT_BFR"))
                                    {
                                        hp++;
                                    }
                                }
                                else if (attr.Contains("NETOUT_TOTAL"))
                                {
                                    element.SetAttributeValue("value", sidx);
                                }
                                else if (attr.Contains("NETOUT_COUNT_HIGH_PRIORITY"))
                                {
                                    element.SetAttributeValue("value", hp);
                                }
                            }
                        }
                    }
                }
            }


            if (clampForLimits)
            {
                // With the clamp on, every connections element allows a single video interface.
                foreach (XElement connectionsElement in launcher.Descendants("connections"))
                {
                    connectionsElement.SetAttributeValue("max_num_video_interfaces", 1);
                }
            }

            // Remove HD Module
            if (!VideoFormat.IsNormalVideoFormat)
            {
                // Last matching HD output module, removed whole when the format is not normal.
                XElement hdModuleElement = null;
                foreach (XElement moduleElement in launcher.Descendants("module"))
                {
                    if (moduleElement.Attribute("filename").Value.ToLower() == "module.hardware.hd.output.x64.dll" ||
                        moduleElement.Attribute("filename").Value.ToLower() == "module.hardware.hd.output.x86.dll")
                    {
                        hdModuleElement = moduleElement;
                    }
                }

                if (hdModuleElement != null)
                {
                    hdModuleElement.Remove();
                }

                // Another ToList snapshot, because matching destinations are removed during the
                // loop; any destination whose text contains "hd_output|" goes.
                foreach (XElement destination in launcher.Descendants("destination").ToList())
                {
                    if (destination.ToString().Contains("hd_output|"))
                    {
                        destination.Remove();
                    }
                }
            }

            // The audio mixer's parameters receive the slot's audio latency; with no mixer module
            // the latency is not written anywhere.
            XElement mixerElement = null;
            foreach (XElement moduleElement in launcher.Descendants("module"))
            {
                if (moduleElement.Attribute("filename").Value.ToLower() == "module.audiomixer.x64.dll" ||
                    moduleElement.Attribute("filename").Value.ToLower() == "module.audiomixer.x86.dll")
                {
                    mixerElement = moduleElement;
                }
            }

            if (mixerElement != null)
            {
                foreach (XElement paramElement in mixerElement.Descendants("parameters"))
                {
                    paramElement.SetAttributeValue("latency", txtAudioLatency);
                }
            }

            // resolve relate to absolute paths
            foreach (XElement element in launcher.Descendants("directories").First().Descendants("dir"))
            {
                // Only the first directories element is resolved, and First() throws if the
                // launcher has none. %AppDir% becomes the application base directory; the sessions
                // entry added above has no token and stays as is.
                string pathVal = (string)element.Attribute("path");

                if (pathVal != null && pathVal.Contains("%AppDir%"))
                {
                    string bd = AppDomain.CurrentDomain.BaseDirectory;
                    pathVal = pathVal.Replace("%AppDir%", bd);
                }

                // Writing back a null leaves the element without a path attribute, the same as
                // before when it had none.
                element.SetAttributeValue("path", pathVal);
            }

            // write out the launcher to a known location so it may be transported
            // to where it needs to be
            string filePath = LAUNCH_CONFIG_DIRECTORY_PATH + LAUNCH_CONFIG_FILE_NAME;

            // Any existing file is replaced; false here is the only way this method reports
            // failure.
            if (!SaveWithoutXMLHeader(launcher, filePath))
                result = false;

            return result;
        }

        /// <summary>
        /// This will save the xml without the xml declaration at the
        /// top.  It will overrite any existing xml files, so user beware.
        /// </summary>
        /// <param name="element">The XML element to save.</param>
        /// <param name="path">The the path including the XML file extension.</param>
        /// <param name="topElementName">This renames the element to be the topElementName.  When it goes to save, it will rename it back, so there shouldn't be any side effects to using this parameter. (Defaut is set to null)</param>
        /// <returns></returns>
        private bool SaveWithoutXMLHeader(XElement element, string path, string topElementName = null)
        {
            // Creates the target folder if needed so XmlWriter.Create can open the file; it does
            // nothing when the folder exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            string originalElementName = element.Name.LocalName;
            if (!string.IsNullOrEmpty(topElementName))
            {
                element.Name = topElementName;
            }
            
            bool result = true;
            // Less than 1 MB free counts as out of space: the user is told and nothing is written.
            bool OutOfDiskSpace = (DiskSpaceChecker.MegabytesOnDriveForPath(path) < 1) ? true : false;

            if (OutOfDiskSpace == true)
            {
                OpenMsgBox("XML Could Not Be Saved, Out of Disk Space.", "XML Save Failed");
                result = false;
            }
            else
            {
                XmlWriterSettings WriterSettings = new XmlWriterSettings();
                WriterSettings.OmitXmlDeclaration = true;
                WriterSettings.Indent = true;

                // Indented output with no XML declaration; the using block disposes the writer
                // before the root name is restored.
                using (XmlWriter writer = XmlWriter.Create(path, WriterSettings))
                {
                    element.Save(writer);
                }
            }

            // Restores the root name on both paths, the out-of-space one included.
            element.Name = originalElementName;
            return result;
        }


        /// <summary>
        /// Loads the boilerplate launcher XML embedded in the Framework.UI.Admin assembly at the
        /// product's LauncherScriptPath. A root named products is searched for a product whose name
        /// attribute equals the product config's Name, and its child elements are copied into a new
        /// product element without its attributes. Any other root, or no match, returns the whole
        /// document. A missing resource or stream returns null.
        /// </summary>
        private XElement RetrieveLauncherXML()
        {
            XElement outElement = null;

            StreamResourceInfo info = Application.GetResourceStream(new Uri(Path.Combine("pack://application:,,,/Framework.UI.Admin;component/", _hlcProductConfig.LauncherScriptPath)));
            if (info == null)
                return null;
            Stream stream = info.Stream;
            if (stream == null)
                return null;
            StreamReader reader = new StreamReader(stream);
            try
            {
                XElement fullXML = XElement.Parse(reader.ReadToEnd());
                if (fullXML.Name == "products")
                {
                    foreach (XElement product in fullXML.Elements())
                    {
                        if (product.Name == "product")
                        {
                            XAttribute productAttribute = product.Attribute("name");
                            if (productAttribute != null)
                            {
                                // When several products share the name, the last one wins because
                                // each match replaces outElement.
                                if (productAttribute.Value == _hlcProductConfig.Name)
                                {
                                    outElement = new XElement("product");
                                    outElement.Add(product.Elements());
                                }
                            }
                        }
                    }
                }

                if (outElement == null)
                {
                    outElement = fullXML;
                }
            }
            catch
            {
                // Reached on malformed XML; the message is shown and null comes back, since
                // outElement is still unset when Parse throws.
                OpenMsgBox("Load from Boilerplate failed.  Please create a new session or call customer support.", "Config Creation Failed");
                return outElement;
            }
            reader.Close();

            return outElement;
        }


        /// <summary>
        /// Persists the chosen preset name under hlc_session{SelectedSession}_format, which
        /// DeserializeVideoFormat reads on the next start.
        /// </summary>
        protected void OnSelectedFormatPresetChanged( object sender, EventArgs args )
        {
            if(VideoFormat != null && VideoFormat.SelectedFormatPreset != null )
            {
                UserHandler.GetUserHandler().SetAttribute("hlc_session" + SelectedSession.ToString() + "_format", VideoFormat.SelectedFormatPreset.Name);
            }
        }
		
        /// <summary>
        /// Ends the whole application as soon as this window closes, whatever the application's
        /// shutdown mode.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
			// shutdown enables fast loading
            Application.Current.Shutdown();
        }

        #region Button Events

        private void OnAccessManager(object sender, RoutedEventArgs args)
        {
            // The executable path is fixed under the application's Bin64 folder; Process.Start
            // throws if the file is missing, and nothing here catches it.
            string path = Path.Combine(ProductPaths.GetApplicationPath(ProductCategory.HlcAdmin), "Bin64\\NDI Access Manager.exe");

            var proc = new System.Diagnostics.Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = path,
                    WorkingDirectory = Path.GetDirectoryName(path),
                    Arguments = string.Empty,
                    WindowStyle = ProcessWindowStyle.Normal,
                    CreateNoWindow = false
                }
            };

            proc.Start();
        }

        private void OnInstallAddons(object sender, RoutedEventArgs args)
        {
            // UseShellExecute lets the shell open the link in the default browser; a URL cannot be
            // started as a process directly.
            Process.Start(new ProcessStartInfo
            {
                FileName = INSTALL_ADDONS_URL,
                UseShellExecute = true
            });
        }

        #endregion

        /// <summary>
        /// A new command object is built on every get; the bound parameter is the slot index as a
        /// string.
        /// </summary>
        public ICommand SessionCommand
        {
            get { return new DelegateCommandWithParameter(SelectSession); }
        }

        /// <summary>
        /// Switches the active slot. The outgoing format and title data are saved first, while the
        /// session handler still points at the old session; SelectedSession then changes before
        /// InitSession and VideoFormat, so preset events and InitDataLink both apply to the new
        /// slot. Reversing these steps would write one session's titles into another.
        /// </summary>
        private void SelectSession(Object sender)
        {
            int newSession = 0;
            try
            {
                // The cast sits inside the try, so a non-string or non-numeric parameter is
                // swallowed too and slot 0 is chosen.
                newSession = Convert.ToInt32((string)sender);
            }
            catch { }
            // Picking the slot that is already selected does nothing.
            if (SelectedSession != newSession)
            {
                SessionSlots[SelectedSession].VideoFormat = VideoFormat;
                StoreDataLink();

                SelectedSession = newSession;
                InitSession(SessionSlots[SelectedSession].SessionName);
                VideoFormat = SessionSlots[SelectedSession].VideoFormat;
                InitDataLink();

                // Exactly one slot ends up selected, matched by Index.
                foreach (SessionSlot slot in SessionSlots)
                {
                    if (slot.Index == SelectedSession)
                    {
                        slot.IsSelected = true;
                    }
                    else
                    {
                        slot.IsSelected = false;
                    }
                }
                // Saved so the constructor reopens this slot on the next start.
                UserHandler.GetUserHandler().SetAttribute("hlc_selected_session", SelectedSession.ToString());
            }
        }

        public ICommand RenameCommand
        {
            get { return new DelegateCommandWithParameter(RenameSession); }
        }

        /// <summary>
        /// Renames any slot, not only the selected one. When the rename succeeds, the slot, its
        /// stored name key and the session handler all take the new name. The handler is pointed
        /// back at the selected slot at the end, since the renamed slot may be another one.
        /// </summary>
        private void RenameSession(Object sender)
        {
            int session = 0;
            try
            {
                // Same parsing as SelectSession: bad input falls back to slot 0.
                session = Convert.ToInt32((string)sender);
            }
            catch { }

            // The dialog starts with the current name; its Name after OpenDialog returns is taken
            // as the desired name.
            var dialog = new Rename_Dialog
            {
                Name = SessionSlots[session].SessionName
            };

            dialog.OpenDialog(this);
            // When the slot has no folder yet, the session handler is initialized on that name
            // before the rename is tried.
            if (!Directory.Exists(SESSIONS_PATH + SessionSlots[session].SessionName))
            {
                Application.Current.Properties["Session"] = SessionSlots[session].SessionName;
                SessionHandler.GetSessionHandler().InitSessionHandler(SESSIONS_PATH);
            }
            // The string overload does the disk, launcher and folder work and reports whether the
            // rename happened.
            if (RenameSession(SessionSlots[session].SessionName, dialog.Name))
            {
                SessionSlots[session].SessionName = dialog.Name;
                UserHandler.GetUserHandler().SetAttribute("hlc_session" + session.ToString() + "_name", SessionSlots[session].SessionName);
                Application.Current.Properties["Session"] = SessionSlots[session].SessionName;
                SessionHandler.GetSessionHandler().InitSessionHandler(SESSIONS_PATH);
            }
            InitSession(SessionSlots[SelectedSession].SessionName);
        }

        // return false if there is an error on the rename or if duplicate session already exists
        private bool RenameSession(string sessionName, string desiredName)
        {
            // Null or empty desired names are refused before anything else.
            if (string.IsNullOrEmpty(desiredName))
            {
                return false;
            }

            // Needs at least 60 MB free on the sessions drive; below that the user is told and
            // false is returned.
            bool OutOfDiskSpace = (DiskSpaceChecker.MegabytesOnDriveForPath(SESSIONS_PATH) < 60) ? true : false;

            if (OutOfDiskSpace == true)
            {
                MessageBox.Show("Operation Could Not Be Completed, Out of Disk Space.");
            }
            else
            {

                // A slot with no folder is not renamed here and falls through to return false.
                if (Directory.Exists(SESSIONS_PATH + sessionName))
                {
                    // The launcher script is regenerated before anything moves; if saving it fails
                    // the rename stops.
                    if (!GenerateLauncherScript())
                    {
                        return false;
                    }

                    // fill out the default element before starting so
                    // references are overwritten where needed.
                    ConfigParser existingSettings = new ConfigParser(_hlcProductConfig.Name, sessionName);
                    existingSettings.Parse(RetrieveLauncherXML(), false);

                    // Created with the new name and used after the move for SearchForExternalMedia
                    // with the old name.
                    BackupAgent ba = new BackupAgent(desiredName);

                    string fromDirPath = SESSIONS_PATH + sessionName + "\\";
                    string fromSessionFile = fromDirPath + sessionName + ".Session";

                    string toDirPath = SESSIONS_PATH + desiredName + "\\";
                    string toSessionFile = toDirPath + desiredName + ".Session";

                    // Directory.Exists ignores case on Windows, so a case-only rename such as
                    // "Show" to "SHOW" finds the target already present.
                    if (Directory.Exists(toDirPath))
                    {
                        // A different name that already exists is refused with a message.
                        if (string.Compare(sessionName, desiredName, true) != 0)
                        {
                            MessageBox.Show("A Session Already Exists With that Name.");
                        }
                        else if (string.Compare(sessionName, desiredName, false) != 0)
                        {
                            // Case-only change: the rename goes through a temporary name in two
                            // steps, e.g. "Show" to "Show_temp" to "SHOW". If the second step
                            // fails the first is undone; each step repeats the disk check and
                            // launcher generation.
                            string tempSessionName = sessionName + "_temp";
                            bool result = true;
                            result = RenameSession(sessionName, tempSessionName);
                            if (result)
                            {
                                result = RenameSession(tempSessionName, desiredName);
                                if (!result)
                                {
                                    RenameSession(tempSessionName, sessionName);
                                }
                            }
                            return result;
                        }
                        // Reached when the names are identical including case, or after a
                        // different existing name was refused.
                        return false;
                    }
                    else
                    {
                        // The old .Session file is parsed before the move and its root name
                        // attribute updated in memory; a root not named session, in any case, is
                        // rewritten unchanged.
                        XElement originalSessionFileRoot = null;
                        if (File.Exists(fromSessionFile))
                        {
                            StreamReader sr = new StreamReader(fromSessionFile);
                            originalSessionFileRoot = XElement.Parse(sr.ReadToEnd());
                            sr.Close();

                            if (originalSessionFileRoot.Name.ToString().ToLower() == "session")
                            {
                                XAttribute rootName = originalSessionFileRoot.Attribute("name");
                                if (rootName == null)
                                {
                                    originalSessionFileRoot.SetAttributeValue("name", desiredName);
                                }
                                else
                                {
                                    rootName.Value = desiredName;
                                }
                            }
                        }

                        // The old .Session file is removed after the move and written again under
                        // the new name. A failed move returns false.
                        try
                        {
                            IoPathUtilities.MoveDirectory(fromDirPath, toDirPath);
                        }
                        catch
                        {
                            MessageBox.Show("Operation Could Not Be Completed, Write to Drive Failed.");
                            try
                            {
                                // Removing a partly moved target is best effort; errors here are
                                // ignored.
                                Directory.Delete(toDirPath, true);
                            }
                            catch { }
                            return false;
                        }
                        // After the move the file still carries the old name inside the new
                        // folder; File.Delete does nothing when it is absent.
                        File.Delete(toDirPath + sessionName + ".Session");

                        // No new .Session file is written when the old folder had none.
                        if (originalSessionFileRoot != null)
                        {
                            SaveWithoutXMLHeader(originalSessionFileRoot, toSessionFile);
                        }

                        // Old and new search paths are paired by index, so both calls must return
                        // them in the same order and count; each old folder that exists is moved
                        // to its new path.
                        string[] oldPaths = DirectoryProperties.GetSessionSearchPaths(sessionName);
                        string[] newPaths = DirectoryProperties.GetSessionSearchPaths(desiredName);

                        for (int i = 0; i < oldPaths.Count(); i++)
                        {
                            string oldPath = oldPaths[i] + "\\";
                            string newPath = newPaths[i] + "\\";
                            if (Directory.Exists(oldPath))
                            {
                                IoPathUtilities.MoveDirectory(oldPath, newPath);
                            }
                        }
                        ba.SearchForExternalMedia(false, sessionName);
                        return true;
                    }
                }
            }
            // Reached when disk space is low or the source folder does not exist.
            return false;
        }

        /// <summary>
        /// InitSessionHandler receives only the root folder; the name to open is set in the
        /// "Session" application property just before it, the order every caller in this window
        /// follows. Title data is not reloaded here; callers run InitDataLink when they need it.
        /// </summary>
        public void InitSession(String sessionName)
        {
            Application.Current.Properties["Session"] = sessionName;
            SessionHandler.GetSessionHandler().InitSessionHandler(SESSIONS_PATH);
        }

        /// <summary>
        /// Asks for confirmation in a centered popup, then deletes the selected slot's session
        /// folder and reopens it under its default name. The window stays disabled while the popup
        /// is open, and both buttons re-enable it.
        /// </summary>
        private void OnRestoreSession(object sender, RoutedEventArgs args)
        {
            Common_Dialog Restore_Confirmation_Dialog = null;
            Popup Confirmation_Dialog_Popup = null;

            Restore_Confirmation_Dialog = new Common_Dialog();
            Restore_Confirmation_Dialog.Focusable = true;
            Restore_Confirmation_Dialog.Dialog_Title.Content = "Warning";
            Restore_Confirmation_Dialog.Dialog_Warning.Text = "";
            Restore_Confirmation_Dialog.Dialog_Warning.Visibility = Visibility.Hidden;
            Restore_Confirmation_Dialog.Dialog_Message.Text = "\n" + LocalizedString.GetStringResource("RestoreSessionHLCWarningText1") + "\"" + SessionSlots[SelectedSession].SessionName + "\" " + LocalizedString.GetStringResource("RestoreSessionHLCWarningText2") + "\n\n" + LocalizedString.GetStringResource("DoYouWishToProcced") + "\n";
            Restore_Confirmation_Dialog.Button_1.Content = LocalizedString.GetStringResource("Cancel");
            Restore_Confirmation_Dialog.Button_2.Content = LocalizedString.GetStringResource("Proceed");

            Restore_Confirmation_Dialog.Warning_Border.Visibility = Visibility.Visible;
            Confirmation_Dialog_Popup = new Popup();
            Confirmation_Dialog_Popup.AllowsTransparency = true;
            this.IsEnabled = false;


            Restore_Confirmation_Dialog.Button_1.Click += (object sender2, RoutedEventArgs e2) =>
            {
                this.IsEnabled = true;
                Confirmation_Dialog_Popup.IsOpen = false;
                e2.Handled = true;
            };

            Restore_Confirmation_Dialog.Button_2.Click += (object sender2, RoutedEventArgs e2) =>
            {
                this.IsEnabled = true;
                Confirmation_Dialog_Popup.IsOpen = false;
                e2.Handled = true;

                // After deleting the session folder, the slot goes back to its default "Session N"
                // name unless another slot uses it, and any folder already using that name is
                // deleted too. InitSession then
                // starts the session from nothing.
                string sessionPath = SESSIONS_PATH + SessionSlots[SelectedSession].SessionName;

                if (Directory.Exists(sessionPath))
                {
                    try
                    {
                        Directory.Delete(sessionPath, true);
                        // One-based default, e.g. SelectedSession 1 gives "Session 2".
                        string defaultName = string.Format("Session {0}", SelectedSession + 1);
                        // The check ignores case and skips this slot itself, so a slot already
                        // named its default still resets.
                        if (!SessionSlots.Any(s => s.Index != SelectedSession && string.Equals(s.SessionName, defaultName, StringComparison.OrdinalIgnoreCase)))
                        {
                            SessionSlots[SelectedSession].SessionName = defaultName;

                            sessionPath = SESSIONS_PATH + SessionSlots[SelectedSession].SessionName;
                            if (Directory.Exists(sessionPath))
                            {
                                Directory.Delete(sessionPath, true);
                            }
                        }

                        // The handler reopens on the possibly new name and InitDataLink reloads
                        // the title fields from it; the slot's video format is left as it was.
                        InitSession(SessionSlots[SelectedSession].SessionName);
                        UserHandler.GetUserHandler().SetAttribute("hlc_session" + SelectedSession.ToString() + "_name", SessionSlots[SelectedSession].SessionName);
                        InitDataLink();

                        OpenMsgBox("Session restored successfully.", "Success");
                    }
                    catch
                    {
                        // Any exception from the deletes or the reinitialization is reported with
                        // this single message.
                        OpenMsgBox("Error restoring session. Please make sure HLC is not running and try again.", "Error");
                    }
                }
                else
                {
                    OpenMsgBox("Session not found.", "Not Found");
                }
            };

            Confirmation_Dialog_Popup.Placement = PlacementMode.Center;
            Confirmation_Dialog_Popup.PlacementTarget = this;
            Confirmation_Dialog_Popup.Child = Restore_Confirmation_Dialog;
            Confirmation_Dialog_Popup.IsOpen = true;
            // Focus starts on Button_1, the Cancel button.
            Keyboard.Focus(Restore_Confirmation_Dialog.Button_1);
        }

        /// <summary>
        /// Shows a message through MessageDialogModel owned by this window; the title defaults to
        /// "Message".
        /// </summary>
        private void OpenMsgBox(string message, string title = "Message")
        {
            MessageDialogModel model = new MessageDialogModel(title, message);

            model.OpenDialog(this);
        }

        private void OnManualClicked(object sender, RoutedEventArgs args)
        {
            if (Directory.Exists(DOCUMENTATION_PATH))
            {
                SystemUtilities.OpenExplorerWindow(DOCUMENTATION_PATH);
            }
        }

        private void OnCheckForUpdates(object sender, RoutedEventArgs args)
        {

            // The checker is looked up next to the executing assembly, not under the product
            // application path used by the access manager button.
            string assemblyDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string updateChecker = Path.Combine(assemblyDirectory, "Utilities\\Check For Updates.exe");

            // check if the updater exists
            if (File.Exists(updateChecker))
            {
                // copy the update checker to the temp folder
                // and then launch that to prevent the 
                // Check For Updates.exe from being locked
                string sourcePath = Path.GetTempFileName();
                try
                {
                    // GetTempFileName has already created an empty file, so the copy must
                    // overwrite it. A failure in copying or starting is ignored and nothing is
                    // shown.
                    File.Copy(updateChecker, sourcePath, true);
                    WindowsLock.StartBreakawayProcess(sourcePath, null);
                }
                catch
                {
                }
            }
            else
            {
                // fall back to the update dialog
                SystemUtilities.OpenUpdateDialog(_hlcProductConfig);
            }
        }

        private void OnAboutClicked(object sender, RoutedEventArgs args)
        {
            // NaN width and height let the dialog size to its content; ShowDialog blocks until it
            // closes.
            About_Dialog about = new About_Dialog
            {
                Owner = this,
                Width = Double.NaN,
                Height = Double.NaN
            };
            about.ShowDialog();
        }

        /// <summary>
        /// Confirms a full restore with the same popup pattern as OnRestoreSession; proceeding
        /// calls SetBootTimeout(300) and then ShutDownIxteZo(true).
        /// </summary>
        private void OnRestoreHlc(object sender, RoutedEventArgs args)
        {
            Common_Dialog Restore_Confirmation_Dialog = null;
            Popup Confirmation_Dialog_Popup = null;

            Restore_Confirmation_Dialog = new Common_Dialog();
            Restore_Confirmation_Dialog.Focusable = true;
            Restore_Confirmation_Dialog.Dialog_Title.Content = "Restore AV-HLC100";
            Restore_Confirmation_Dialog.Dialog_Warning.Text = "";
            Restore_Confirmation_Dialog.Dialog_Warning.Visibility = Visibility.Hidden;

            string regSerialTextOut = "";
            // The registration code is added to the message only when it is non-empty.
            if (!String.IsNullOrEmpty(_RegistrationObject.RegistrationCode()))
                regSerialTextOut = "\nImportant:\n\n" + LocalizedString.GetStringResource("Restore_MessageReg1") + "\n\n" + _RegistrationObject.RegistrationCode();

            Restore_Confirmation_Dialog.Dialog_Message.Text = LocalizedString.GetStringResource("Restore_MessageP1") + ProductConfigRetriever.ProductName + LocalizedString.GetStringResource("Restore_MessageP2") + regSerialTextOut;
            Restore_Confirmation_Dialog.Button_1.Content = LocalizedString.GetStringResource("Cancel");
            Restore_Confirmation_Dialog.Button_2.Content = "Begin Restore";

            Restore_Confirmation_Dialog.Warning_Border.Visibility = Visibility.Visible;

            Confirmation_Dialog_Popup = new Popup();
            Confirmation_Dialog_Popup.AllowsTransparency = true;
            this.IsEnabled = false;


            Restore_Confirmation_Dialog.Button_1.Click += (object sender2, RoutedEventArgs e2) =>
            {
                this.IsEnabled = true;
                Confirmation_Dialog_Popup.IsOpen = false;
                e2.Handled = true;
            };

            Restore_Confirmation_Dialog.Button_2.Click += (object sender2, RoutedEventArgs e2) =>
            {
                this.IsEnabled = true;
                Confirmation_Dialog_Popup.IsOpen = false;
                e2.Handled = true;
                // When SetBootTimeout returns null nothing else happens; otherwise the UI thread
                // waits for that process to exit before the shutdown call.
                var proc = SystemUtilities.SetBootTimeout(300);
                if (proc != null)
                {
                    if (!proc.HasExited)
                        proc.WaitForExit();
                    SystemUtilities.ShutDownIxteZo(true);
                }
            };

            Confirmation_Dialog_Popup.Placement = PlacementMode.Center;
            Confirmation_Dialog_Popup.PlacementTarget = this;
            Confirmation_Dialog_Popup.Child = Restore_Confirmation_Dialog;
            Confirmation_Dialog_Popup.IsOpen = true;
            Keyboard.Focus(Restore_Confirmation_Dialog.Button_1);
        }

        /// <summary>
        /// Saves title data to the session before closing; closing then ends the application
        /// through OnClosed.
        /// </summary>
        private void OnExitClick(Object sender, RoutedEventArgs e)
        {
            StoreDataLink();
            this.Close();
        }

        /// <summary>
        /// Saves title data and rebuilds the launcher file for the selected slot before launching;
        /// LaunchHlc is called only when the running application is an App.
        /// </summary>
        private void OnLaunchClick(Object sender, RoutedEventArgs e)
        {
            StoreDataLink();
            GenerateLauncherScript();

            if (Application.Current is App app)
            {
                app.LaunchHlc();                
            }
        }
		

        #region DataLink

        /// <summary>
        /// Rebuilds a slot's format from the preset name stored under hlc_session{n}_format. The
        /// first case-insensitive name match is selected along with the broadcast format it was
        /// found under. With no stored name or no match, the format comes back set to NTSC with no
        /// preset selected.
        /// </summary>
        private NewSessionVideoFormat DeserializeVideoFormat(int sessionIdx)
        {
            FormatFlags color_space = FormatFlags.XDROCK_ALL | FormatFlags.CaptureFps;
            FormatFlags resolution = FormatFlags.Resolution | FormatFlags.PictureAspectRatio;

            NewSessionVideoFormat format = new NewSessionVideoFormat(color_space, resolution, 0, false);

            string presetName = UserHandler.GetUserHandler().GetAttribute("hlc_session" + sessionIdx.ToString() + "_format");

            // isNtsc false comes first, so PAL_Square_Pixel presets are searched before NTSC and a
            // name found in both lists resolves to PAL.
            bool[] broadcastFormatsToCheck = new bool[] { false, true };
            foreach (bool isNtsc in broadcastFormatsToCheck)
            {
                 format.BroadcastFormat = isNtsc ? BroadcastFormatType.NTSC : BroadcastFormatType.PAL_Square_Pixel;
                
                foreach (XDFormat preset in format.FormatPresets)
                {
                    if (string.Equals(presetName, preset.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        format.SelectedFormatPreset = preset;
                        return format;
                    }
                }
            }
            return format;
        }

        /// <summary>
        /// Loads the title name, description and image for the session the handler is on. Each
        /// value falls back when its key is missing or empty: name and description to localized
        /// defaults, the image to the default title image found below.
        /// </summary>
        private void InitDataLink()
        {
            string defaultTitleImage = string.Empty;
            // Search paths are tried in order and the first existing Default\Default Title
            // Image.png wins; when none exists the fallback is an empty string.
            string[] searchPaths = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.NewSessionHlcBackgroundImages).ToArray();
  
            foreach (string path in searchPaths)
            {
                string fullDefaultTitleImagePath = System.IO.Path.Combine(path, @"Default\Default Title Image.png");
                if (File.Exists(fullDefaultTitleImagePath))
                {
                    defaultTitleImage = fullDefaultTitleImagePath;
                    break;
                }
            }

            
            XElement datalink_defaults = SessionHandler.GetSessionHandler().GetXmlElement("datalink_defaults");

            // A session without datalink_defaults is treated as empty, so all three values fall
            // back.
            if (datalink_defaults == null)
            {
                datalink_defaults = new XElement("datalink_defaults");
            }

            TitleName = GetChildKeyValue(datalink_defaults, "Session Title Name") ?? LocalizedString.GetStringResource("DefaultSessionTitleName");
            TitleDescription = GetChildKeyValue(datalink_defaults, "Session Title Description") ?? LocalizedString.GetStringResource("DefaultSessionTitleDescription");

            // Setting TitleImage runs OnTitleImageChanged when the value changes, which refreshes
            // the short name and preview.
            TitleImage = GetChildKeyValue(datalink_defaults, "Session Title Image") ?? defaultTitleImage;
        }

        /// <summary>
        /// Writes the three title values back as key/value default elements, the shape
        /// GetChildKeyValue reads. Nothing is written when the handler is missing or not
        /// initialized.
        /// </summary>
        private void StoreDataLink()
        {
            XElement datalink_defaults = new XElement("datalink_defaults",
                                              new XElement("default", new XAttribute("key", "Session Title Name"), new XAttribute("value", TitleName)),
                                              new XElement("default", new XAttribute("key", "Session Title Description"), new XAttribute("value", TitleDescription)),
                                              new XElement("default", new XAttribute("key", "Session Title Image"), new XAttribute("value", TitleImage)));

            SessionHandler sessionHandler = SessionHandler.GetSessionHandler();
            if ((sessionHandler != null) && sessionHandler.IsInitialized())
            {
                sessionHandler.SetXmlElement(datalink_defaults, true);
            }
        }
        
        

        /// <summary>
        /// Keeps TitleImageShortName and TitleImageSource in step with TitleImage. An empty path
        /// shows the localized "None"; a missing file, or one that fails to load, leaves no
        /// preview.
        /// </summary>
        private static void OnTitleImageChanged(
        object sender,
        DependencyPropertyChangedEventArgs e)
        {
            var window = sender as MainWindow;

            if (window == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(window.TitleImage))
            {
                window.TitleImageShortName = Framework.UI.Localization.LocalizedString.GetStringResource("None");
            }
            else
            {
                window.TitleImageShortName = System.IO.Path.GetFileName(window.TitleImage);
            }

            if (string.IsNullOrEmpty(window.TitleImage) || (File.Exists(window.TitleImage) == false))
            {
                window.TitleImageSource = null;
            }
            else
            {
                try
                {
                    // A relative path makes new Uri throw; the catch turns that, like an
                    // unreadable image, into no preview.
                    var bitmap = new BitmapImage(new Uri(window.TitleImage));
                    // Freezing makes the bitmap unmodifiable and usable from other threads.
                    bitmap.Freeze();

                    window.TitleImageSource = bitmap;
                }
                catch
                {
                    window.TitleImageSource = null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Opens a single-selection browser on the title image folders and sets TitleImage from the
        /// chosen file.
        /// </summary>
        private void OnDataLinkBrowseClick(object sender, RoutedEventArgs e)
        {
            XDFileBrowserController fileBrowser = new XDFileBrowserController();
            // RequestClose is a static event; this handler returns focus to the main window when
            // the browser asks to close.
            XDFileBrowserController.RequestClose += (s, o) => {
                Application.Current.MainWindow.Focus();
            };

            fileBrowser.FileBrowserFinished += (s, ee) =>
            {
                // Wait cursor while the result is applied, cleared at the end of the handler.
                Mouse.OverrideCursor = Cursors.Wait;

                if (ee.ListOfAssets.Count() > 0)
                {
                    foreach (var asset in ee.ListOfAssets)
                    {
                        if (asset != null)
                        {
                            // When several assets arrive, the last non-null one is kept.
                            TitleImage = asset.Filename;
                        }
                    }
                }

                Mouse.OverrideCursor = null;
            };

            fileBrowser.OpenFileBrowser(this,
                System.Windows.Controls.SelectionMode.Single,
                DirectoryProperties.ShortcutType.NewSessionHlcBackgroundImages,
                DirectoryProperties.ShortcutType.NewSessionHlcBackgroundImages);
        }

        /// <summary>
        /// Returns the value attribute of the first default child whose key matches exactly. Null
        /// comes back for a null or childless root, an empty key, no match, or a missing or empty
        /// value, which lets callers use ?? for their fallbacks.
        /// </summary>
        private string GetChildKeyValue(XElement root, string keyName)
        {
            string outVal = null;
            if (root != null && root.HasElements && !string.IsNullOrEmpty(keyName))
            {
                XElement Element = root.Elements("default").Where(e => (string)e.Attribute("key") == keyName).FirstOrDefault();
                if (Element != null)
                {
                    XAttribute valueAttr = Element.Attribute("value");
                    if (valueAttr != null && !string.IsNullOrEmpty(valueAttr.Value))
                    {
                        outVal = Element.Attribute("value").Value;
                    }
                }
            }
            return outVal;
        }

        /// <summary>
        /// Opens the live panel password dialog owned by this window.
        /// </summary>
        private void OnSetLivePanelPassword(object sender, RoutedEventArgs e)
        {
            new LivePanelPasswordDialogModel().OpenDialog(this);
        }

        /// <summary>
        /// One entry in the session list. Index, IsSelected and SessionName are kept in the base
        /// class's named property store through GetPropertyValue and SetPropertyValue; VideoFormat
        /// is a plain property that holds the slot's format while another slot is active.
        /// </summary>
        public class SessionSlot : DynamicBindableObject
        {
            public SessionSlot(int index, bool sel, string name)
            {
                Index = index;
                IsSelected = sel;
                SessionName = name;
            }

            public int Index
            {
                get { return GetPropertyValue<int>("Index"); }
                set { SetPropertyValue("Index", value); }
            }

            public bool IsSelected
            {
                get { return GetPropertyValue<bool>("IsSelected"); }
                set { SetPropertyValue("IsSelected", value); }
            }

            public string SessionName
            {
                get { return GetPropertyValue<string>("SessionName"); }
                set { SetPropertyValue("SessionName", value); }
            }

            public NewSessionVideoFormat VideoFormat { get; set; }
        }
    }
}
