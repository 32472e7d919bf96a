/*
 * Runs the main window of a virtual set editor. It loads a project into a preview control on a
 * worker thread, then builds angle thumbnails, layer and lens flare panels, and camera presets
 * from the loaded project. A timer moves a 0–1 T-bar to animate the camera between presets.
 * Saving, multi-angle export (local, to a media folder or to a remote host) and installer
 * compilation are chained through the preview's progress callbacks. A separate STA thread hosts a
 * progress window that is driven only by XML messages. Settings and recent-file lists are read
 * back in the constructor and written out in OnCloseClick.
 */
using System;
using System.Management;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Components.UI.Styles;
using System.Xml;
using System.Windows.Threading;
using System.Configuration;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Permissions;
using System.Threading;
using Components.LiveSet.Preview.CLR;
using Framework.UI.Localization;
using Framework.UI.Admin;
using System.Linq;
using Components.UI.Config;
using Components.UI.Holoset;
using System.Windows.Interop;
using Components.UI.WindowedControls;
using System.Drawing;
using VSE;
using VSE.Models;
using Components.UI.FileBrowsers;
using FileBrowserHelper = Components.UI.FileBrowsers.FileBrowserHelper;
using SaveCheckDialog = Video_Effect_Editor.SaveCheckDialog;
using Components.UI.LiveSetControls;
using System.Windows.Input;
using System.Xml.Linq;

using System.Runtime.InteropServices;
using Framework.UI;
using Point = System.Windows.Point;

namespace VSE
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, IVSE_app
    {
        /// <summary>
        /// Transition position of the camera move, from 0 to 1. Its change callback passes every
        /// new value to the preview, so the timer, preset selection and speed changes all drive the
        /// preview animation just by setting this property.
        /// </summary>
        public static readonly DependencyProperty TBarPositionProperty = DependencyProperty.Register("TBarPosition", typeof(double), typeof(MainWindow), new PropertyMetadata(0.0, new PropertyChangedCallback(TBarChangedCallback)));

        /// <summary>
        /// Transition speed, default 5. Its callback recomputes barstep as 1/(Speed*30), so 5 gives
        /// 1/150: the T-bar needs 150 timer ticks to go from 0 to 1. A value of 0 means cut instead
        /// of animate.
        /// </summary>
        public static readonly DependencyProperty SpeedProperty = DependencyProperty.Register("Speed", typeof(double), typeof(MainWindow), new UIPropertyMetadata(5.0, new PropertyChangedCallback(SpeedChangedCallback)));
        /// <summary>
        /// While true, updateTimer_Tick advances TBarPosition on each tick. Key presses, manual
        /// zoom, a new angle and the T-bar reaching 1 set it back to false.
        /// </summary>
        public static readonly DependencyProperty IsAnimatingProperty = DependencyProperty.Register("IsAnimating", typeof(bool), typeof(MainWindow), new UIPropertyMetadata(false));

        const string RESOURCELOCATION = "VSE.Resources";
        /// <summary>
        /// Section name under which GetSavedString and SetSavedString keep every setting of this
        /// window.
        /// </summary>
        const string MODULESETTINGS = "VSE3_Settings";
        /// <summary>
        /// Caps applied by AddMRUimage, AddMRUproject and AddMRUflare, which trim from the end. The
        /// restore loops in the constructor add every saved entry up to the first empty key and
        /// apply no cap.
        /// </summary>
        const int MAXMRUimages = 6;
        const int MAXMRUprojects = 6;
        const int MAXMRUflares = 6;
        /// <summary>
        /// Used only by the progress thread, which ORs WS_CHILD into the progress window's style
        /// once that window has a handle.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_CHILD = 0x40000000;

        /// <summary>
        /// Passed to SetWindowPos in OpenPDFWindow to make the reader window topmost without
        /// moving, resizing or activating it.
        /// </summary>
        public const int HWND_TOP = 0;
        public const int HWND_BOTTOM = 1;
        public const int HWND_TOPMOST = -1;
        public const int HWND_NOTOPMOST = -2;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOACTIVATE = 0x0010;

        public const string VSE_PRODUCT = "VSE";
        public const string REGISTRATION_URL = "http://register.vendor.example/register.aspx?ProductID={0}&VersionId={1}&ToasterId={2}";
        public const string UPDATE_URL_USA = "http://support.vendor.example/updates/updates.aspx?p={0}&v={1}&s=1&l={2}";
        public const string UPDATE_URL_MULTISTANDARD = "http://support.vendor.example/updates/updates.aspx?p={0}&v={1}&s=2&l={2}";
        /// <summary>
        /// OnUpdateClicked fills the three placeholders of the update address with PRODUCTID_VSE,
        /// REGISTRATION_VERSION_VSE and UPDATE_LEVEL_VSE, in that order.
        /// </summary>
        public const string PRODUCTID_VSE = "47";
        public const string REGISTRATION_VERSION_VSE = "67";
        public const string UPDATE_VERSION_VSE = "1";
        public const string UPDATE_LEVEL_VSE = "2";

        /// <summary>
        /// Folders are derived from the executable's base directory, and all but the configuration
        /// folder are lowercased. ParseCmdArgs can repoint the content, templates, flares and PSD
        /// folders before the constructor reads them, so these initial values hold only when it
        /// does not.
        /// </summary>
        private static string m_exConfig = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration\\");
        private static string m_contentDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\").ToLower();
        private static string m_templatesDir = System.IO.Path.Combine(m_contentDir, "Templates\\").ToLower();
        private static string m_flaresDir = System.IO.Path.Combine(m_contentDir, "Lens Flares\\").ToLower();
        private static string m_stillsDir = System.IO.Path.Combine(m_contentDir, "Stills\\").ToLower();
        private static string m_psdDir = System.IO.Path.Combine(m_contentDir, "Example PSDs\\").ToLower();


        /// <summary>
        /// Dirty flag. Layer, flare, angle-name and zoom edits set it. A successful
        /// FileSaveProject, EndLoad and a plain (non-angle-chain) export completion clear it.
        /// CheckForSave and OnFileRender ask to save while it is set.
        /// </summary>
        private bool ProjectChanged = false;
        /// <summary>
        /// Set in the constructor from an install-info registry value, only when that value is
        /// stored as an integer greater than 0. When set, two content Save items are added to the
        /// File menu, and Ctrl+S and Ctrl+Shift+S go to the content save handlers.
        /// </summary>
        private bool contentdev = false;

        /// <summary>
        /// MainPreview sits in TargetGrid and HolosetEditor spans TopLevelGrid. ShowHoloset always
        /// makes exactly one of the two visible.
        /// </summary>
        private PreviewControl MainPreview;
        private HolosetEditorControl HolosetEditor;

        /// <summary>
        /// Decided by ParseCmdArgs. It is true when launched with a project file, or when there is
        /// neither a config nor a product configuration folder. It selects file dialogs, export
        /// targets, the help path, the maximize hook and limits.
        /// </summary>
        private bool standalone = true;
        /// <summary>
        /// False only when an external config disables holosets. StartupDialog, the New Project
        /// menu item and the .hsproj branch of ShowStartupDialog check it.
        /// </summary>
        private bool supportsHolosets = true;

        /// <summary>
        /// Started in BeginInit and stopped in OnClosing. Each tick advances the T-bar while
        /// IsAnimating is true.
        /// </summary>
        DispatcherTimer updateTimer = new DispatcherTimer();

        private Thread progressThread;
        /// <summary>
        /// SelectedAngle indexes both the preview's angles and AnglesBin_stack.Children, which are
        /// built in the same order with the index in each thumb's Tag. SelectedPreset indexes the
        /// angle's CameraKeyframes and PresetItems.
        /// </summary>
        private int SelectedAngle;
        private int SelectedPreset;
        /// <summary>
        /// True from the start of an export until its final completion, cancel or failure, or until
        /// the installer compile is launched. CheckForSave and OnCloseClick pump the dispatcher
        /// until it drops.
        /// </summary>
        private bool exportinprogress;
        /// <summary>
        /// Amount added to TBarPosition per timer tick. It is 1/(Speed*30) for a non-zero Speed and
        /// 1.0 at Speed 0.
        /// </summary>
        public double barstep;
        private StartupDialog startupdialog;
        private bool localInitialized;
        private bool TitleSafeOverlay;
        private bool ActionafeOverlay;
        private bool CenterCrossOverlay;
        /// <summary>
        /// m_currentangle is the angle being exported, stepped up by ProgressUpdated. m_savedangle
        /// is the angle selected when the export began, and it is reselected when the export ends.
        /// </summary>
        private int m_currentangle;
        private int m_savedangle;
        /// <summary>
        /// Set by OnCreateInstaller so that finishing the last angle's export calls
        /// CompileInstaller instead of finishing plainly. Cleared by ShowInstallerError and
        /// CompilerProcess_Exited.
        /// </summary>
        private bool MakeInstaller;
        private Process CompilerProcess;
        /// <summary>
        /// Product name read from the config's product/version/product element. It stays null when
        /// no such element is found, and it is passed to the holoset editor, About dialog and
        /// startup dialog.
        /// </summary>
        private string m_ProdName;

        /// <summary>
        /// Recent lists, newest first. Images and flares are observable because the layer and flare
        /// controls receive them in SetLayer. Projects are a plain list handed to the startup
        /// dialog and the Recent menu.
        /// </summary>
        public ObservableCollection<string> MRUimages = new ObservableCollection<string>();
        public List<string> MRUprojects = new List<string>();
        public ObservableCollection<string> MRUflares = new ObservableCollection<string>();
        private string m_defaultProjectDir = string.Empty;
        private string m_lastPSDdir = string.Empty;
        private string m_lastPanoDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        private string m_lastProjecDir = string.Empty;
        private string remoteExportLoc = string.Empty;
        public bool updatesenabled = true;
        private string ProjectName = "Untitled";
        /// <summary>
        /// Project path given on the command line. window_Loaded opens it instead of the startup
        /// dialog when running standalone.
        /// </summary>
        private string preloadproject = string.Empty;
        private string ImageExtString = string.Empty;
        /// <summary>
        /// Defaults of 4 sources and 9 keyframes. ParseCmdArgs lowers both to 2 for hosted runs
        /// unless the config enables the 3D set version. They are passed to the preview, to mapping
        /// and box controls, and to the preset cap in AngleSelected.
        /// </summary>
        private int maxVideoSources = 4;
        private int maxKeyFrames = 9;
        /// <summary>
        /// Hands the path from FileLoad on the UI thread to BeginLoad on its worker thread. It is
        /// written before that thread starts.
        /// </summary>
        private string filetoload = string.Empty;
        /// <summary>
        /// Compared with the wParam of WM_SYSCOMMAND in WndProc so that a restore from minimized
        /// refreshes the preview zoom.
        /// </summary>
        private IntPtr SC_RESTORE = new IntPtr(0xF120);
        private IntPtr retInt = IntPtr.Zero;
        /// <summary>
        /// Reused for each mouse wheel message to split wParam into its 16-bit halves. See
        /// WParamUnion.
        /// </summary>
        private WParamUnion mwu = new WParamUnion { Number = 0 };
        /// <summary>
        /// Filled from the Installer dialog. tempdir must contain InstallScript.iss for
        /// CompileInstaller and CreateEffectInstaller to go on.
        /// </summary>
        private string tempdir = string.Empty;
        private string outputname = string.Empty;
        private string outputdirectory = string.Empty;
        /// <summary>
        /// NDI finder handle. It is created once, on the first opening of the export submenu, and
        /// then reused.
        /// </summary>
        private IntPtr _NdiFind = IntPtr.Zero;

        public double TBarPosition
        {
            get { return (double)GetValue(TBarPositionProperty); }
            set { SetValue(TBarPositionProperty, value); }
        }

        public double Speed
        {
            get { return (double)GetValue(SpeedProperty); }
            set { SetValue(SpeedProperty, value); }
        }

        public bool IsAnimating
        {
            get { return (bool)GetValue(IsAnimatingProperty); }
            set { SetValue(IsAnimatingProperty, value); }
        }

        /// <summary>
        /// Saved as "installerdir" on close and handed to each Installer dialog as its starting
        /// folder.
        /// </summary>
        public string LastInstallerDir { get; set; }

        /// <summary>
        /// Order matters here. UserHandler is set up before the first GetSavedString. ParseCmdArgs
        /// runs after InitializeComponent, because it changes logos and the About header, and
        /// before HolosetEditor and the preview limits, because it decides m_ProdName, standalone,
        /// supportsHolosets and the caps.
        /// </summary>
        public MainWindow(string paletteName)
        {
            // Eight placeholder presets titled 0 to 7 stand in until AngleSelected refills them
            // from the selected angle's keyframes. They are skipped in the designer.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                PresetItems = new ObservableCollection<LiveSetItem>();
                for (int i = 0; i < 8; i++)
                {
                    PresetItems.Add(new LiveSetItem { Title = i.ToString() });
                }
            }

            // Optional extensions.xml in the configuration folder. If the file is missing, no
            // extensions are registered.
            string extensionsFile = m_exConfig + "extensions.xml";
            if (File.Exists(extensionsFile))
                ExtensionHandler.GetExtensionHandler().ParseExtensionsXML(extensionsFile);

            FrameWork.Communication3.CLR.Utilities.SetLibraryIdentifier("VSE_ADV_");
            InitializeComponent();
            _liveSetsCombo.Preset.Title = LocalizedString.GetStringResource("Num1");
            FrameWork.Versions.Base.CLR.Registration.InitRegistrationObject(FrameWork.Versions.Base.CLR.ProductCategory.VSE);
            Thread.CurrentThread.Priority = ThreadPriority.Highest;

            // A missing key or value leaves contentdev false. Only a value stored as an int
            // counts, and it must be greater than 0.
            using (RegistryKey installInfo = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\ZennoNiaInstallInfo\\InstallInfo\\0b57ac1e\\", false))
            {
                if (installInfo != null)
                {
                    object value = installInfo.GetValue("ContentDev");
                    if (value != null && value.GetType() == typeof(int))
                        contentdev = Convert.ToInt32(value) > 0;
                }
            }

            if (contentdev)
            {
                // Each insert recomputes IndexOf(FileExitItem) - 1. The four entries therefore
                // land in order (separator, Save, Save As, separator) just before the item that
                // sits above Exit.
                FileMenu.Items.Insert(FileMenu.Items.IndexOf(FileExitItem) - 1, new Separator());

                MenuItem contentSave = new MenuItem();
                contentSave.Header = LocalizedString.GetStringResource("ContentSave");
                contentSave.IsCheckable = false;
                contentSave.Click += new RoutedEventHandler(OnContentFileSave);
                FileMenu.Items.Insert(FileMenu.Items.IndexOf(FileExitItem) - 1, contentSave);

                MenuItem contentSaveAs = new MenuItem();
                contentSaveAs.Header = LocalizedString.GetStringResource("ContentSaveAsEllipsis");
                contentSaveAs.IsCheckable = false;
                contentSaveAs.Click += new RoutedEventHandler(OnContentFileSaveAs);
                FileMenu.Items.Insert(FileMenu.Items.IndexOf(FileExitItem) - 1, contentSaveAs);

                FileMenu.Items.Insert(FileMenu.Items.IndexOf(FileExitItem) - 1, new Separator());
            }

            // Initial step from the default Speed of 5: 1/150.
            barstep = 1.0 / (Speed * 30.0);
            ParseCmdArgs();

            // The holoset editor spans the full 2×3 top grid, so when visible it covers the
            // live-set UI.
            HolosetEditor = new HolosetEditorControl(m_ProdName, paletteName);
            HolosetEditor.ParentApp = this;
            HolosetEditor.IsStandalone = standalone;
            TopLevelGrid.Children.Add(HolosetEditor);
            Grid.SetColumnSpan(HolosetEditor, 2);
            Grid.SetRowSpan(HolosetEditor, 3);

            // A failed OpenGL device only shows a message; construction goes on. The preview is
            // inserted at index 0 of TargetGrid, behind the other children, and hidden until
            // ShowHoloset(false).
            MainPreview = new PreviewControl();
            if (MainPreview.Error())
                MessageBox.Show("Can't create OpenGL device.", "Error");
            MainPreview.Visibility = Visibility.Hidden;
            TargetGrid.Children.Insert(0, MainPreview);

            // SelectedAngle is still 0 here, so the preset combo starts with the first angle's
            // thumbnail.
            _liveSetsCombo.ThumbnailSource = MainPreview.AngleThumbs[SelectedAngle];
            _liveSetsCombo.ItemPasted += new EventHandler<LiveSetPresetItemEventArgs>(_liveSetsCombo_ItemPasted);
            MainPreview.ExportProgressCallback += new PreviewControl.ExportProgressEventHandler(ProgressUpdated);
            MainPreview.LoadProgressCallback += new PreviewControl.LoadProgressEventHandler(LoadProgressUpdated);
            MainPreview.PreviewZoomChanged += new EventHandler(MainPreview_PreviewZoomChanged);
            MainPreview.AnimatingChanged += new EventHandler(OnAnimatingChanged);

            // Starts in the holoset editor when holosets are supported. The New Project item is
            // shown only in that case.
            ShowHoloset(supportsHolosets);
            NewProjectMenuItem.Visibility = supportsHolosets ? Visibility.Visible : Visibility.Collapsed;

            // Window procedure hooks need the HWND, so they are added when the source is
            // initialized. OnCloseClick detaches this handler.
            this.SourceInitialized += new EventHandler(InitializeWindowSource);
            MainPreview.maxKeyframes(maxKeyFrames);
            MainPreview.maxSources(maxVideoSources);

            UserHandler.GetUserHandler().InitUserHandler(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TCXD\\");

            // Standalone runs get a Minimize button.
            if (standalone)
            {
                if (!string.IsNullOrEmpty(m_lastProjecDir))
                    m_defaultProjectDir = m_lastProjecDir;
                Minimize_Button.Visibility = Visibility.Visible;
            }
            else
            {
                // Hosted runs pick the first drive that is not C: and has a Media folder. A "VSE
                // Projects" folder is created there if missing and used as the default project
                // folder. A drive that throws is skipped.
                foreach (NTDriveInfo drive in new DriveList(true).Drives)
                {
                    try
                    {
                        if (!drive.RootDirectory.FullName.ToLower().Contains("c:") && Directory.Exists(System.IO.Path.Combine(drive.RootDirectory.FullName, "Media")))
                        {
                            string projectsDir = System.IO.Path.Combine(drive.RootDirectory.FullName, "VSE Projects");
                            if (!Directory.Exists(projectsDir))
                                Directory.CreateDirectory(projectsDir);
                            m_defaultProjectDir = projectsDir;
                            break;
                        }
                    }
                    catch { }
                }

                // A demo.flag file next to the entry assembly is deleted if present. Deletion
                // errors are ignored.
                string appDir = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                if (File.Exists(appDir + "\\demo.flag"))
                {
                    try
                    {
                        File.Delete(appDir + "\\demo.flag");
                    }
                    catch { }
                }
            }

            // A saved value that does not parse as a bool leaves the overlay at false. Key
            // "safe_area_16x9" feeds the action-safe overlay and "safe_area_4x3" the title-safe
            // one.
            bool overlay = false;
            if (bool.TryParse(GetSavedString("safe_area_16x9"), out overlay))
                ActionafeOverlay = overlay;
            if (bool.TryParse(GetSavedString("safe_area_4x3"), out overlay))
                TitleSafeOverlay = overlay;
            if (bool.TryParse(GetSavedString("center_cross"), out overlay))
                CenterCrossOverlay = overlay;
            ActionSafeMenu.IsChecked = ActionafeOverlay;
            TitleSafeMenu.IsChecked = TitleSafeOverlay;
            CenterCrossMenu.IsChecked = CenterCrossOverlay;
            HolosetEditor.SetOverlays(ActionafeOverlay, TitleSafeOverlay, CenterCrossOverlay);

            // A saved PSD folder that no longer exists falls back to the content PSD folder.
            string psddir = GetSavedString("psddir");
            if (!string.IsNullOrEmpty(psddir) && Directory.Exists(psddir))
                m_lastPSDdir = psddir;
            else
                m_lastPSDdir = m_psdDir;

            // A missing pano folder keeps the field's default, the user's Pictures folder.
            string panodir = GetSavedString("panodir");
            if (!string.IsNullOrEmpty(panodir) && Directory.Exists(panodir))
                m_lastPanoDir = panodir;

            // If no saved project folder exists, standalone runs use none and hosted runs use the
            // default project folder found above.
            string projectdir = GetSavedString("projectdir");
            if (!string.IsNullOrEmpty(projectdir) && Directory.Exists(projectdir))
                m_lastProjecDir = projectdir;
            else if (standalone)
                m_lastProjecDir = string.Empty;
            else
                m_lastProjecDir = m_defaultProjectDir;

            MainPreview.FlaresDirectory = m_flaresDir;

            // LastInstallerDir is empty unless the saved folder still exists.
            string installerdir = GetSavedString("installerdir");
            if (!string.IsNullOrEmpty(installerdir) && Directory.Exists(installerdir))
                LastInstallerDir = installerdir;
            else
                LastInstallerDir = string.Empty;

            // restore recent lists
            int index = 0;
            // Keys are numbered from 0, and reading stops at the first empty one. Entries whose
            // file is gone are skipped, but counting goes on. Example: 0 exists, 1 is missing, 2
            // exists, 3 is empty, so the list gets entries 0 and 2.
            bool more = true;
            while (more)
            {
                string file = GetSavedString("RecentProject" + index.ToString());
                if (string.IsNullOrEmpty(file))
                {
                    more = false;
                }
                else if (File.Exists(file))
                {
                    file = System.IO.Path.GetDirectoryName(file) + "\\" + System.IO.Path.GetFileName(file);
                    // The path is rebuilt as directory, backslash and file name before the
                    // duplicate check. Projects under a folder whose path contains \templates\
                    // (any case) are never added.
                    if (!MRUprojects.Contains(file) && !System.IO.Path.GetDirectoryName(file).ToLower().Contains("\\templates\\"))
                        MRUprojects.Add(file);
                }
                index++;
            }

            index = 0;
            more = true;
            while (more)
            {
                string file = GetSavedString("RecentImage" + index.ToString());
                if (string.IsNullOrEmpty(file))
                {
                    more = false;
                }
                else if (File.Exists(file))
                {
                    file = System.IO.Path.GetDirectoryName(file) + "\\" + System.IO.Path.GetFileName(file);
                    if (!MRUimages.Contains(file))
                        MRUimages.Add(file);
                }
                index++;
            }

            index = 0;
            more = true;
            while (more)
            {
                string file = GetSavedString("RecentFlare" + index.ToString());
                if (string.IsNullOrEmpty(file))
                {
                    more = false;
                }
                else if (File.Exists(file))
                {
                    file = System.IO.Path.GetDirectoryName(file) + "\\" + System.IO.Path.GetFileName(file);
                    if (!MRUflares.Contains(file))
                        MRUflares.Add(file);
                }
                index++;
            }
        }

        /// <summary>
        /// OnCloseClick writes every setting through here and then calls TriggerSaveForExit.
        /// </summary>
        private void SetSavedString(string setting, string value)
        {
            UserHandler.GetUserHandler().SetAttribute(setting, value, MODULESETTINGS, true);
        }

        /// <summary>
        /// Returns what the user handler holds for the key. Callers treat null or empty as not set.
        /// </summary>
        private string GetSavedString(string setting)
        {
            return UserHandler.GetUserHandler().GetAttribute(setting, MODULESETTINGS);
        }

        /// <summary>
        /// Buffer of 260 characters for the shell folder path. The result is whatever the shell
        /// wrote into it.
        /// </summary>
        public string GetCommonDocumentsFolder()
        {
            const int CSIDL_COMMON_DOCUMENTS = 46;
            StringBuilder path = new StringBuilder(260);
            SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, path);
            return path.ToString();
        }

        /// <summary>
        /// Copies a pasted preset's scale and offset into the matching camera keyframe of the
        /// selected angle. UseDefaultZoom is cleared so the stored zoom is used from then on.
        /// </summary>
        private void _liveSetsCombo_ItemPasted(object sender, LiveSetPresetItemEventArgs e)
        {
            if (e.Item == null && MainPreview != null)
                return;

            VSEAngle angle = MainPreview.Angle(SelectedAngle);
            if (angle == null || angle.CameraKeyframes == null)
                return;

            // The keyframe is changed only when the index exists and the keyframe's exact type is
            // PositionKey. Other indexes are ignored.
            if (angle.CameraKeyframes.Count > e.Index && angle.CameraKeyframes[e.Index].GetType() == typeof(PositionKey))
            {
                PositionKey key = (PositionKey)angle.CameraKeyframes[e.Index];
                key.ZoomLevel = e.Item.Scale;
                key.ZoomX = e.Item.Offset.X;
                key.ZoomY = e.Item.Offset.Y;
                key.UseDefaultZoom = false;
            }
        }

        /// <summary>
        /// Choosing a preset resets the T-bar to 0 and either animates toward it or cuts to it.
        /// </summary>
        private void LiveSetsList_SelectionChanged(object sender, EventArgs e)
        {
            Onyx_LiveSetCombo combo = sender as Onyx_LiveSetCombo;
            if (combo == null || combo.LiveSetsList == null)
                return;

            SelectedPreset = combo.LiveSetsList.SelectedIndex;
            combo.Preset.Scale = combo.LiveSetsList.SelectedItem.Scale;
            combo.Preset.Offset = combo.LiveSetsList.SelectedItem.Offset;
            IsAnimating = false;
            TBarPosition = 0;

            // With Speed 2, barstep becomes 1/60. AnimateTo starts the move, and the timer then
            // walks TBarPosition from 0 to 1 in 60 ticks.
            if (Speed > 0)
            {
                barstep = 1.0 / (Speed * 30.0);
                MainPreview.AnimateTo(combo.LiveSetsList.SelectedItem.Offset.X, combo.LiveSetsList.SelectedItem.Offset.Y, combo.LiveSetsList.SelectedItem.Scale);
                IsAnimating = true;
            }
            else
            {
                // At Speed 0 any running move is stopped and the view jumps straight to the
                // preset.
                MainPreview.StopAnimate();
                MainPreview.CutToZoom((float)combo.Preset.Scale, (float)combo.Preset.Offset.X, (float)combo.Preset.Offset.Y);
            }
        }

        /// <summary>
        /// Queued on the window dispatcher, so the preset update runs on the UI thread after the
        /// current handler returns. It stops animation and stores the new view in the current
        /// preset.
        /// </summary>
        private void MainPreview_PreviewZoomChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate()
            {
                IsAnimating = false;
                SetZoomPreset(this, EventArgs.Empty);
            }));
        }

        public override void BeginInit()
        {
            // TimeSpan(30000) is 30000 ticks of 100 ns, a nominal 3 ms interval.
            updateTimer.Interval = new TimeSpan(30000);
            updateTimer.Tick += new EventHandler(updateTimer_Tick);
            updateTimer.Start();
            base.BeginInit();
        }

        /// <summary>
        /// The progress thread is told to exit before the base handler runs. The timer is stopped
        /// only if the close was not cancelled, so a cancelled close keeps animation working.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            EndProgressThread();
            base.OnClosing(e);
            if (!e.Cancel && updateTimer != null)
            {
                updateTimer.Stop();
                updateTimer = null;
            }
        }

        /// <summary>
        /// Decides standalone against hosted mode, the config XML, the limits, the product branding
        /// and the content folders. It must run before HolosetEditor is created.
        /// </summary>
        private void ParseCmdArgs()
        {
            string[] args = Environment.GetCommandLineArgs();
            XElement config = null;
            bool hasConfig = false;

            if (args.Length > 1)
            {
                // All arguments after the program name are joined with spaces, so an unquoted path
                // split by the shell is put back together. Example: "C:\My" and "Sets\a.lsproj"
                // become "C:\My Sets\a.lsproj".
                string argument = string.Join(" ", args, 1, args.Length - 1);

                // An existing file whose extension contains "lsproj" becomes the preloaded project
                // and forces standalone mode.
                if (File.Exists(argument) && System.IO.Path.GetExtension(argument).ToLower().Contains("lsproj"))
                {
                    preloadproject = argument;
                    hasConfig = false;
                    standalone = true;
                }
                else
                {
                    try
                    {
                        // Any other argument is loaded as XML from its first space-separated
                        // token. A load failure leaves hasConfig false, so the embedded script is
                        // used instead.
                        config = XElement.Load(argument.Split(' ')[0]);
                        hasConfig = true;
                        standalone = false;
                    }
                    catch
                    {
                        config = null;
                    }
                }
            }

            if (!hasConfig)
            {
                // Without a config, the run is standalone unless the product configuration folder
                // exists.
                standalone = true;
                if (Directory.Exists(FrameWork.Versions.Base.CLR.ProductPaths.GetConfigurationPath(FrameWork.Versions.Base.CLR.ProductCategory.Product, true)))
                    standalone = false;

                string script = string.Empty;
                string assemblyDir = System.IO.Path.GetDirectoryName(Assembly.GetAssembly(GetType()).Location);
                // The embedded main_script_debug.xml becomes the config, with %TCHD% replaced by
                // this assembly's folder.
                using (Stream stream = Assembly.GetAssembly(GetType()).GetManifestResourceStream("VSE.Resources.main_script_debug.xml"))
                using (StreamReader reader = new StreamReader(stream))
                {
                    script = reader.ReadToEnd();
                }
                script = script.Replace("%TCHD%", assemblyDir);
                config = XElement.Parse(script);
            }

            if (config != null)
            {
                if (!standalone)
                {
                    // Hosted limits: 2 sources, 2 keyframes, no holosets. They are raised back to
                    // 4 and 9, or holosets are allowed, only when the matching version element has
                    // enabled exactly equal to "true".
                    maxVideoSources = 2;
                    maxKeyFrames = 2;
                    supportsHolosets = false;

                    IEnumerable<XElement> versions = config.Descendants("version");
                    if (versions.Count() > 0)
                    {
                        XElement liveset3d = versions.Descendants("liveset_3d").FirstOrDefault();
                        if (liveset3d != null && liveset3d.HasAttributes && liveset3d.Attribute("enabled").Value == "true")
                        {
                            maxVideoSources = 4;
                            maxKeyFrames = 9;
                        }
                        XElement holoset = versions.Descendants("holoset").FirstOrDefault();
                        if (holoset != null && holoset.HasAttributes && holoset.Attribute("enabled").Value == "true")
                        {
                            supportsHolosets = true;
                        }
                    }

                    // The root may be a single product element or a "products" wrapper, in which
                    // case its first product child is used. The name is read from
                    // product/version/product@name.
                    XElement product = config;
                    if (string.Compare(config.Name.LocalName, "products") == 0)
                        product = config.Element("product");

                    if (product != null && product.Element("version") != null && product.Element("version").Element("product") != null && product.Element("version").Element("product").Attribute("name") != null)
                    {
                        m_ProdName = product.Element("version").Element("product").Attribute("name").Value;
                        if (!string.IsNullOrEmpty(m_ProdName))
                        {
                            // Two specific product names, compared in lowercase, move the content
                            // folders under the common application data folder and swap the logos
                            // and the About header. Any other name keeps the defaults.
                            if (m_ProdName.ToLower() == "vectar" || m_ProdName.ToLower() == "verdi")
                            {
                                m_contentDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Selroto\\ASC Samples");
                                m_templatesDir = System.IO.Path.Combine(m_contentDir, "Templates\\").ToLower();
                                m_flaresDir = System.IO.Path.Combine(m_contentDir, "Lens Flares\\").ToLower();
                                m_psdDir = System.IO.Path.Combine(m_contentDir, "Example PSDs\\").ToLower();
                                ZennoNia_Logo.Visibility = Visibility.Collapsed;
                                AboutMenu.Header = LocalizedString.GetStringResource("AboutSelrotoVirtualSetEditor");
                                VizLogo.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                ZennoNia_Logo.Visibility = Visibility.Visible;
                                AboutMenu.Header = LocalizedString.GetStringResource("AboutZennoNiaVirtualSetEditor");
                                VizLogo.Visibility = Visibility.Collapsed;
                            }
                        }
                    }
                }

                // A standalone run always allows holosets, whatever the config said.
                if (standalone)
                    supportsHolosets = true;

                // The config is handed to ConfigParser. The Effect shortcut then points at the
                // application's Content\Lens Flares folder, used by the hosted flare browser.
                new ConfigParser("VSE2", "", null).Parse(config, null);

                string flaresDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Content\\Lens Flares");
                DirectoryProperties.SetProperties(DirectoryProperties.ShortcutType.Effect, flaresDir, "");
            }
        }

        /// <summary>
        /// Move-to-front. Example: [a,b,c] plus b gives [b,a,c]. Adding a new file to a full list
        /// of 6 makes 7, and the last entry is dropped. A preview refresh is requested first.
        /// </summary>
        public void AddMRUimage(string newfile)
        {
            MainPreview.RequestRefresh();
            if (MRUimages.Contains(newfile))
                MRUimages.Remove(newfile);
            MRUimages.Insert(0, newfile);
            while (MRUimages.Count > MAXMRUimages)
                MRUimages.Remove(MRUimages.Last());
        }

        public void AddMRUflare(string newfile)
        {
            MainPreview.RequestRefresh();
            if (MRUflares.Contains(newfile))
                MRUflares.Remove(newfile);
            MRUflares.Insert(0, newfile);
            while (MRUflares.Count > MAXMRUflares)
                MRUflares.Remove(MRUflares.Last());
        }

        /// <summary>
        /// Returns the live list itself, so callers see later changes.
        /// </summary>
        public List<string> GetRecentProjects()
        {
            return MRUprojects;
        }

        /// <summary>
        /// An existing entry is always removed, but a path under a \templates\ folder is not
        /// re-added. Saving into a templates folder therefore drops the project from the recent
        /// list.
        /// </summary>
        public void AddMRUproject(string project)
        {
            if (MRUprojects.Contains(project))
                MRUprojects.Remove(project);
            if (!System.IO.Path.GetDirectoryName(project).ToLower().Contains("\\templates\\"))
                MRUprojects.Insert(0, project);
            while (MRUprojects.Count > MAXMRUprojects)
                MRUprojects.Remove(MRUprojects.Last());
        }


        #region Progress Dialog
        /// <summary>
        /// Address for every progress transaction. Only XML "refresh" elements are sent to it, and
        /// its attributes say what to change.
        /// </summary>
        const string XML_OUT_ADDR = "vseprogress:command";

        /// <summary>
        /// Set by OpenProgress and cleared by CloseProgressThread. AngleSelected reads it so it
        /// does not open a second progress over a running one, and it closes only the progress it
        /// opened.
        /// </summary>
        bool progressIsShowing = false;

        /// <summary>
        /// Creates the progress window on its own STA thread with its own dispatcher, so the window
        /// can show while the UI thread is busy loading or saving. It is started once, from
        /// window_Rendered.
        /// </summary>
        void MakeProgressThread()
        {
            progressThread = new Thread(new ThreadStart(delegate()
            {
                ProgressDialog progress = new ProgressDialog();
                progress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                progress.ShowActivated = false;
                progress.Closed += delegate(object sender2, EventArgs e2)
                {
                    progress.Dispatcher.InvokeShutdown();
                };
                // The owner is the first process with this app domain's name that has a main
                // window. That can be this instance or another one with the same name.
                Process[] vsedesigns = Process.GetProcessesByName(AppDomain.CurrentDomain.FriendlyName);

                Process vsedesign = null;

                foreach (Process proc in vsedesigns)
                {
                    if (proc != null && proc.MainWindowHandle != IntPtr.Zero)
                    {
                        vsedesign = proc;
                        break;
                    }
                }
                if (vsedesign != null)
                    new WindowInteropHelper(progress).Owner = vsedesign.MainWindowHandle;

                // Show followed by Hide creates the window handle without leaving the window on
                // screen. PresentationSource.FromVisual needs that handle before WS_CHILD can be
                // added to the style.
                progress.Show();
                progress.Hide();

                HwndSource source = PresentationSource.FromVisual(progress) as HwndSource;
                long style = GetWindowLong(source.Handle, GWL_STYLE);
                style = style | WS_CHILD;
                SetWindowLong(source.Handle, GWL_STYLE, (int)style);

                // Pumps this thread's messages until the Closed handler calls InvokeShutdown.
                System.Windows.Threading.Dispatcher.Run();
            }));
            // WPF windows need an STA thread.
            progressThread.SetApartmentState(ApartmentState.STA);
            progressThread.Priority = ThreadPriority.AboveNormal;
            progressThread.Start();
        }


        /// <summary>
        /// Asks the progress side to exit. It is called from OnClosing.
        /// </summary>
        void EndProgressThread()
        {
            XElement el = new XElement("refresh", new XAttribute("exit", true));
            FrameWork.Communication3.CLR.Xml transaction = new FrameWork.Communication3.CLR.Xml(el.ToString());
            transaction.Send(XML_OUT_ADDR);
        }
        /// <summary>
        /// Must run on the UI thread because it sets the wait cursor and disables hit-testing and
        /// focus on this window. It sends title, message, flags, value 0 and show=true in one
        /// transaction.
        /// </summary>
        void OpenProgress(string title, string message, bool hasprogress, bool hascancel)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            this.IsHitTestVisible = false;
            this.Focusable = false;
            XElement el = new XElement("refresh", new XAttribute("title", title), new XAttribute("message", message), new XAttribute("hasprogress", hasprogress), new XAttribute("hascancel", hascancel), new XAttribute("value", 0), new XAttribute("show", true));
            FrameWork.Communication3.CLR.Xml transaction = new FrameWork.Communication3.CLR.Xml(el.ToString());
            transaction.Send(XML_OUT_ADDR);
            progressIsShowing = true;

        }
        /// <summary>
        /// Sends only a message attribute and touches no WPF object, which is why BeginLoad and
        /// ProgressUpdated call it directly.
        /// </summary>
        void SetProgressMessage(string message)
        {
            XElement el = new XElement("refresh", new XAttribute("message", message));
            FrameWork.Communication3.CLR.Xml transaction = new FrameWork.Communication3.CLR.Xml(el.ToString());
            transaction.Send(XML_OUT_ADDR);
        }
        /// <summary>
        /// Sends only the value attribute. ProgressUpdated passes the preview's progress figure
        /// straight through.
        /// </summary>
        void SetProgressValue(double val)
        {
            XElement el = new XElement("refresh", new XAttribute("value", val));
            FrameWork.Communication3.CLR.Xml transaction = new FrameWork.Communication3.CLR.Xml(el.ToString());
            transaction.Send(XML_OUT_ADDR);
        }
        /// <summary>
        /// Hides the progress window and undoes OpenProgress: the cursor override is cleared, and
        /// the window is made hit-testable and focusable again and takes focus.
        /// </summary>
        void CloseProgressThread()
        {
            XElement el = new XElement("refresh", new XAttribute("show", false));
            FrameWork.Communication3.CLR.Xml transaction = new FrameWork.Communication3.CLR.Xml(el.ToString());
            transaction.Send(XML_OUT_ADDR);

            progressIsShowing = false;
            Mouse.OverrideCursor = null;
            this.IsHitTestVisible = true;
            this.Focusable = true;
            this.Focus();
        }
        #endregion



        //Handles progress bar, and file management
        #region ProjectFile Management
        delegate void BeginLoadDelegate();
        /// <summary>
        /// Lets BeginInvoke pass the loaded flag to EndLoad.
        /// </summary>
        delegate void EndLoadDelegate(bool arg);

        /// <summary>
        /// Opens a project (.lsproj) under the progress window: BeginLoad reads it through the
        /// preview on a worker thread, names the project after it and adds it to the recent
        /// projects, then EndLoad closes the progress. A Photoshop file (.psd) is first converted
        /// into a project of its name beside it.
        /// </summary>
        public void FileLoad(string filename)
        {
            // A null or empty path does nothing.
            if (string.IsNullOrEmpty(filename))
                return;
            // A .psd file is converted synchronously on the UI thread into its own folder under an
            // Importing progress. The project then loaded is the same path with .lsproj.
            if (System.IO.Path.GetExtension(filename).ToLower() == ".psd")
            {
                OpenProgress("Importing", System.IO.Path.GetFileName(filename), false, false);
                bool converted = MainPreview.ConvertPSD(filename, System.IO.Path.GetDirectoryName(filename));
                CloseProgressThread();
                // On failed conversion, an error dialog shows the PSD path and nothing is loaded.
                if (!converted)
                {
                    OKDialog failed = new OKDialog();
                    failed.Owner = this;
                    failed.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                    failed.Dialog_Message.Text = filename;
                    failed.ShowDialog();
                    return;
                }
                filename = System.IO.Path.ChangeExtension(filename, ".lsproj");
            }
            // filetoload must be set before the worker starts, since BeginLoad reads it.
            filetoload = filename;
            OpenProgress("Loading Project", System.IO.Path.GetFileNameWithoutExtension(filename), true, false);
            // A background thread, so the window stays responsive during LoadProject and does not
            // block shutdown.
            new Thread(new ThreadStart(BeginLoad)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs on the worker thread. It hides the animation controls, loads the project, rebuilds
        /// the UI synchronously on the dispatcher, and then queues EndLoad.
        /// </summary>
        void BeginLoad()
        {
            // The animation controls and angles bin are hidden before loading, so no stale angle
            // can be picked during the load.
            Framework.UI.NetUtilities.BeginInvokeIfNecessary((Action)delegate()
            {
                Animation_Controls_grid.Visibility = System.Windows.Visibility.Hidden;
                Grid.SetRowSpan(LiveSet_Grid, 2);
                Angles_Bin.Visibility = Visibility.Collapsed;

            });
            // Blocks this worker until loading ends. Progress arrives meanwhile through
            // LoadProgressUpdated.
            if (MainPreview.LoadProject(filetoload))
            {
                string projdir = System.IO.Path.GetDirectoryName(filetoload);

                LiveSet_Name.Dispatcher.CheckAccess();
                // Invoke is synchronous, so the worker waits until the UI is rebuilt. EndLoad is
                // therefore always queued after the rebuild.
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    Animation_Controls_grid.Visibility = System.Windows.Visibility.Visible;
                    // With a single angle, the angles bin is hidden and the live-set grid takes
                    // both rows.
                    if (MainPreview.NumAngles() == 1)
                    {
                        Grid.SetRowSpan(LiveSet_Grid, 2);
                        Angles_Bin.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        Grid.SetRowSpan(LiveSet_Grid, 1);
                        Angles_Bin.Visibility = Visibility.Visible;
                    }
                    SetProjectName(filetoload);
                    // updatesenabled is false while controls bind, so their change events do not
                    // trigger a refresh for every control created.
                    updatesenabled = false;

                    // Event handlers are unhooked from the old layer controls before they are
                    // cleared.
                    this.RemoveUILayers(LayerStack);
                    LayerStack.Children.Clear();
                    RemoveAnglesBinThumbs();

                    // add selection thumbnails
                    for (int i = 0; i < MainPreview.NumAngles(); i++)
                    {
                        // The thumb label falls back to the display name, which falls back to
                        // "Untitled".
                        string displayname = MainPreview.Angle(i).DisplayName;
                        string thumblabel = MainPreview.Angle(i).Alias;
                        if (displayname == string.Empty)
                            displayname = "Untitled";
                        if (thumblabel == string.Empty)
                            thumblabel = displayname;

                        string thumbname = projdir + @"\" + thumblabel + ".png";
                        string pngname = projdir + @"\" + displayname + ".png";

                        MainPreview.UpdateAngleThumb(i, false);

                        SetProgressValue(0);
                        SetProgressMessage("Preparing Angle: " + thumblabel + " ...");
                        // The thumb's Tag carries the angle index. AngleSelected and AngleRenamed
                        // read it back.
                        AngleThumb thumb = new AngleThumb();
                        thumb.Title = thumblabel;
                        thumb.Margin = new Thickness(5, 0, 0, 5);
                        thumb.Thumbnail.Source = MainPreview.AngleThumbs[i];
                        thumb.Tag = i;
                        thumb.Selected = false;
                        thumb.MouseLeftButtonDown += AngleSelected;
                        thumb.Renamed += new EventHandler(AngleRenamed);
                        AnglesBin_stack.Children.Add(thumb);
                    }
                    SetProgressValue(0);
                    SetProgressMessage("Preparing User Interface ...");
                    // The layer tree is built once from the project's root group at indent 0.
                    // Visibility is first set for angle 0, then recomputed by AngleSelected.
                    SetUILayers(MainPreview.ProjectLayers(), LayerStack, 0);
                    SetFlaresUI(MainPreview.CurrentAngle());
                    SetUIVisibility(LayerStack, 0);
                    updatesenabled = true;

                    if (AnglesBin_stack.Children.Count > 0)
                    {
                        // The last angle flagged DefaultAngle wins, otherwise 0. Example: angles 1
                        // and 3 flagged gives 3.
                        int basedefaultangle = 0;
                        for (int a = 0; a < MainPreview.NumAngles(); a++)
                        {
                            if (MainPreview.Angle(a).DefaultAngle == true)
                                basedefaultangle = a;
                        }
                        // Calls AngleSelected directly. The loading progress is already showing,
                        // so it does not open another.
                        RoutedEventArgs e = new RoutedEventArgs();
                        AngleSelected(AnglesBin_stack.Children[basedefaultangle], e);
                    }

                    SetProgressMessage("Load Complete ...");
                    MainPreview.UpdateZoomThumb();
                    MainPreview.SetOverlays(ActionafeOverlay, TitleSafeOverlay, CenterCrossOverlay);
                    MainPreview.RequestRefresh();
                }));

            }

            // EndLoad is queued with true whether or not LoadProject succeeded.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EndLoadDelegate(EndLoad), true);
        }



        /// <summary>
        /// Runs on the UI thread, where Invoke executes at once. It clears the dirty flag, resets
        /// the T-bar and zoom, and closes the progress.
        /// </summary>
        void EndLoad(bool loaded)
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
            {
                ProjectChanged = false;
                TBarPosition = 0;
                MainPreview.RefreshZoom();
                CloseProgressThread();
                // After every load, a notice says export is disabled unless the product is
                // registered or in developer mode.
                if (!FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsDeveloperMode() && !FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered())
                {
                    Components.UI.WindowedControls.OKDialog okdialog = new Components.UI.WindowedControls.OKDialog();
                    okdialog.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
                    okdialog.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
                    okdialog.Owner = this;
                    okdialog.ShowDialog();
                }
                this.Focus();
                Mouse.OverrideCursor = null;
            }));

        }



        /// <summary>
        /// Copies a thumb's new title into the alias of the angle whose index is in its Tag, and
        /// marks the project changed.
        /// </summary>
        void AngleRenamed(object sender, EventArgs e)
        {
            AngleThumb thethumb = sender as AngleThumb;
            if (thethumb == null)
                return;

            if (thethumb.Tag != null)
            {
                int idx = (int)thethumb.Tag;
                string thenewname = thethumb.Title;
                MainPreview.Angle(idx).Alias = thenewname;
                ProjectChanged = true;
            }
        }


        /// <summary>
        /// Does nothing without angles. Otherwise the preset combo shows the angle's thumbnail and
        /// that thumbnail is refreshed.
        /// </summary>
        void SetZoomIcon(int angle)
        {
            if (MainPreview == null || MainPreview.NumAngles() < 1)
                return;

            string displayname = MainPreview.Angle(angle).DisplayName;

            string thumbname = System.IO.Path.GetDirectoryName(ProjectName) + "\\" + System.IO.Path.GetFileNameWithoutExtension(ProjectName) + "\\" + displayname + ".png";
            _liveSetsCombo.ThumbnailSource = MainPreview.AngleThumbs[angle];

            MainPreview.UpdateAngleThumb(angle, false);
        }


        private void AboutBox_Closed(Object sender, RoutedEventArgs e)
        {
            About_Popup.IsOpen = false;
        }

        /// <summary>
        /// An existing About dialog that is still active is shown again. Otherwise a new one is
        /// created.
        /// </summary>
        public void OnAboutBoxOpen(Object sender, RoutedEventArgs e)
        {
            if (m_AboutPopup == null || !m_AboutPopup.IsActive)
            {
                m_AboutPopup = new About_Dialog(m_ProdName);
                m_AboutPopup.Width = 800;
                m_AboutPopup.Height = 1000;
            }


            m_AboutPopup.Show();
        }



        private About_Dialog m_AboutPopup;

        /// <summary>
        /// Returns false to cancel the caller's action. It first waits for any export, pumping the
        /// dispatcher, and then offers to save unsaved changes.
        /// </summary>
        bool CheckForSave()
        {
            if (exportinprogress)
            {
                OpenProgress("Waiting for background processes", "Please Wait...", false, false);
                // Each pass runs pending dispatcher work at Background priority and sleeps 250 ms,
                // so the export callbacks that clear exportinprogress can run.
                while (exportinprogress)
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { }));
                    Thread.Sleep(250);
                }
                CloseProgressThread();
            }
            if (ProjectChanged)
            {
                SaveCheckDialog sc = new SaveCheckDialog();
                sc.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // Closing the dialog without confirming returns false. Choosing save returns the
                // save result, which is false if the name prompt is cancelled or the save fails.
                // Otherwise changes are discarded and true is returned.
                if (sc.ShowDialog() != true)
                {
                    return false;
                }

                if (sc.DoSave)
                {
                    return FileSaveProject(false);
                }
            }
            return true;
        }
        /// <summary>
        /// Open is offered only after CheckForSave allows it.
        /// </summary>
        private void OnFileOpen(object sender, RoutedEventArgs e)
        {
            if (!CheckForSave())
                return;
            if (standalone)
            {
                // Standalone runs use the native open dialog, and the callback loads the first
                // file picked.
                string filter = "VSE Projects|*.lsproj";

                Action<List<string>> theCallback = delegate(List<string> files)
                {
                    if (files.Count > 0)
                        this.FileLoad(files.First());
                };
                Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", null, filter, false, theCallback, null, this);
            }
            else
            {
                // Hosted runs use the media file browser with .lsproj and .psd. FileLoad converts
                // a PSD first.
                List<string> allowedexts = new List<string>();
                allowedexts.Add(".lsproj");
                allowedexts.Add(".psd");

                Components.UI.FileBrowsers.FileBrowser.ListOfHiddenExtensions.Add(".lsproj");

                List<string> stuff = FileBrowserHelper.XDFileBrowserController.StartFileBrowser(this, SelectionMode.Single, DirectoryProperties.ShortcutType.Media, DirectoryProperties.ShortcutType.Media, allowedexts);

                if (stuff != null && stuff.Count > 0 && stuff[0] != null)
                {
                    FileLoad(stuff[0]);
                }
            }
        }

        /// <summary>
        /// Frees the loaded live-set project and switches to the holoset editor's new project.
        /// </summary>
        public void OnFileNewClick(object sender, RoutedEventArgs e)
        {
            if (!CheckForSave())
                return;
            MainPreview.FreeProject();
            ShowHoloset(true);
            HolosetEditor.CreateNewProject();
        }

        /// <summary>
        /// Reopens the startup dialog after a save check.
        /// </summary>
        public void OnOpenClick(object sender, RoutedEventArgs e)
        {
            if (!CheckForSave())
                return;
            ShowStartupDialog(false);
        }

        #endregion




        //Handles angle-wide information
        #region Angles Management

        void AngleSelected(object sender, RoutedEventArgs e)
        {
            // Any running animation stops first.
            IsAnimating = false;
            AngleThumb thumb = sender as AngleThumb;
            // Selecting the thumb that is already selected does nothing. ProgressUpdated and
            // CompilerProcess_Exited clear all thumbs first, so their reselect is not skipped.
            if (thumb.Selected == true)
                return; //already selected

            if (thumb != null)
            {
                foreach (AngleThumb other in AnglesBin_stack.Children)
                {
                    if (other != thumb)
                        other.Selected = false;
                }

                if (thumb.Tag != null)
                {
                    // Refreshes are suppressed while presets and UI are switched. They are
                    // re-enabled near the end.
                    Mouse.OverrideCursor = Cursors.Wait;
                    updatesenabled = false;
                    int newangle = (int)thumb.Tag;

                    SelectedAngle = newangle;

                    thumb.Selected = true;

                    bool createdprogess = false;

                    // A progress window is opened only if none is showing, and only one opened
                    // here is closed here.
                    if (!progressIsShowing)
                    {
                        createdprogess = true;
                        OpenProgress("Changing angle", MainPreview.Angle(SelectedAngle).Alias, true, false);
                    }


                    // Rebuilds presets from the angle's camera keyframes. It assumes every entry
                    // enumerates as a PositionKey or null.
                    PresetItems.Clear();
                    foreach (PositionKey k in MainPreview.Angle(SelectedAngle).CameraKeyframes)
                    {
                        if (k != null)
                        {
                            LiveSetItem temp = new LiveSetItem
                            {
                                Title = (PresetItems.Count + 1).ToString()
                            };
                            // A keyframe still using its default zoom contributes its default
                            // offset and level, otherwise its own.
                            if (k.UseDefaultZoom)
                            {
                                temp.Offset = new Point(k.DefaultZoomX, k.DefaultZoomY);
                                temp.Scale = k.DefaultZoomLevel;
                            }
                            else
                            {
                                temp.Offset = new Point(k.ZoomX, k.ZoomY);
                                temp.Scale = k.ZoomLevel;
                            }
                            // At most min(maxKeyFrames, 8) presets. Example: with maxKeyFrames 2
                            // and five keyframes, 2 presets; with 9 and nine keyframes, the loop
                            // stops at 8.
                            if (PresetItems.Count < maxKeyFrames)
                            {
                                PresetItems.Add(temp);
                            }
                        }
                        if (PresetItems.Count >= 8)
                            break;
                    }
                    // Selection is reset to preset 0.
                    _liveSetsCombo.Preset.Title = LocalizedString.GetStringResource("Num1");
                    SelectedPreset = 0;
                    _liveSetsCombo.LiveSetsList.SelectedIndex = 0;

                    // Reads keyframe 0 by index, which needs the angle to have at least one
                    // keyframe.
                    PositionKey thiskey = (MainPreview.Angle(SelectedAngle).CameraKeyframes[SelectedPreset]) as PositionKey;
                    if (thiskey != null)
                    {
                        if (thiskey.UseDefaultZoom)
                        {
                            _liveSetsCombo.Preset.Offset = new Point(thiskey.DefaultZoomX, thiskey.DefaultZoomY);
                            _liveSetsCombo.Preset.Scale = thiskey.DefaultZoomLevel;
                        }
                        else
                        {
                            _liveSetsCombo.Preset.Offset = new Point(thiskey.ZoomX, thiskey.ZoomY);
                            _liveSetsCombo.Preset.Scale = thiskey.ZoomLevel;
                        }

                    }


                    // The preview switches angle first, so flares, layer visibility and the zoom
                    // icon are built from the new angle.
                    MainPreview.SelectAngle(SelectedAngle);

                    SetFlaresUI(MainPreview.CurrentAngle());
                    SetUIVisibility(LayerStack, SelectedAngle);
                    SetZoomIcon(SelectedAngle);
                    MainPreview.Dispatcher.CheckAccess();


                    updatesenabled = true;
                    MainPreview.RequestRefresh();
                    if (createdprogess)
                        CloseProgressThread();
                }
            }
        }


        #endregion

        //Handles layers for angle
        #region Layer/LayerGroup Management
        #region Strong Flare
        void SetFlaresUI(VSEAngle angle)
        {
            // Rebuilds the flare panel for the given angle. A null angle leaves it empty.
            FlareStack.Children.Clear();
            if (angle == null)
                return;
            // Only unnamed flares are numbered. Example: unnamed, "Sun", unnamed become "Flare
            // (1)", "Sun", "Flare (2)", and the names are written back into the layers.
            int unnamed = 1;
            foreach (FlareLayer flare in angle.LensFlares)
            {
                if (string.IsNullOrEmpty(flare.DisplayName))
                    flare.DisplayName = String.Format("Flare ({0})", unnamed++);
                FlareControl flarelayer = new FlareControl();
                flarelayer.FlaresLocation = m_flaresDir;
                flarelayer.SetLayer(flare, MRUflares, new RoutedEventHandler(this.HideGroupEvent), new EventHandler(this.RemoveFlareEvent), new EventHandler(this.FlareCloneEvent));
                flarelayer.TargetUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                flarelayer.SourceUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                FlareStack.Children.Add(flarelayer);

            }
        }
        #endregion




        /// <summary>
        /// Recursively mirrors a layer group into controls. parentobj is either a
        /// LayerGroupControl, whose AllChildren panel receives the children, or a StackPanel.
        /// </summary>
        void SetUILayers(LayerGroup group, object parentobj, int indent)
        {
            if (group == null || parentobj == null)
                return;

            StackPanel parentstack;
            LayerGroupControl parentgroup = null;


            // Exact type comparison, so a subclass of LayerGroupControl is treated as a
            // StackPanel.
            if (parentobj.GetType() == typeof(LayerGroupControl))
            {
                parentgroup = parentobj as LayerGroupControl;
                parentstack = parentgroup.AllChildren;
            }
            else
            {
                parentstack = parentobj as StackPanel;
            }


            // Dispatches on the exact layer type. Types other than the four handled get no
            // control.
            for (int l = 0; l < group.Layers.Count; l++)
            {
                if (group.Layers[l].GetType() == typeof(MappingLayerGroup))
                {
                    MappingLayerGroupControl mapgroup = new MappingLayerGroupControl(maxVideoSources);
                    mapgroup.standalone = standalone;
                    mapgroup.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.UpdateThumbnailEvent);
                    mapgroup.SetLayer(group.Layers[l] as MappingLayerGroup, MRUimages, new RoutedEventHandler(this.HideGroupEvent));
                    mapgroup.Indent = indent;
                    parentstack.Children.Add(mapgroup);
                    // A parent group is told it has children only when the child is user-visible.
                    if (parentgroup != null && ((Layer)group.Layers[l]).UserVisible == true)
                        parentgroup.haschildren(true);

                    mapgroup.TargetUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                    mapgroup.SourceUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                }
                else if (group.Layers[l].GetType() == typeof(ImageLayerGroup))
                {
                    ImageLayerGroupControl imagegroup = new ImageLayerGroupControl();
                    imagegroup.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.UpdateThumbnailEvent);
                    imagegroup.SetLayer(group.Layers[l]);
                    parentstack.Children.Add(imagegroup);

                    if (parentgroup != null && ((Layer)group.Layers[l]).UserVisible == true)
                        parentgroup.haschildren(true);

                    imagegroup.TargetUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                    imagegroup.SourceUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                }
                else if (group.Layers[l].GetType() == typeof(BoxLayer))
                {
                    BoxLayerControl boxgroup = new BoxLayerControl(maxVideoSources);
                    boxgroup.standalone = standalone;
                    boxgroup.PreviewMouseUp += new System.Windows.Input.MouseButtonEventHandler(this.UpdateThumbnailEvent);
                    boxgroup.SetLayer(group.Layers[l] as BoxLayer, MRUimages, new RoutedEventHandler(this.HideGroupEvent));
                    boxgroup.Indent = indent;
                    parentstack.Children.Add(boxgroup);
                    if (parentgroup != null && ((Layer)group.Layers[l]).UserVisible == true)
                        parentgroup.haschildren(true);


                    boxgroup.TargetUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                    boxgroup.SourceUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                }
                else if (group.Layers[l].GetType() == typeof(Components.LiveSet.Preview.CLR.LayerGroup))
                {
                    // A nested group gets redraw, hide and fade handlers, and its children are
                    // built one indent deeper.
                    LayerGroupControl layergroup = new LayerGroupControl();
                    layergroup.needredraw += new EventHandler(this.RedrawPreviewEvent);
                    Components.LiveSet.Preview.CLR.LayerGroup curgroup = group.Layers[l] as Components.LiveSet.Preview.CLR.LayerGroup;
                    layergroup.SetLayer(curgroup, new RoutedEventHandler(this.HideGroupEvent), new EventHandler(this.FadeInGroupEvent), new EventHandler(this.FadeOutGroupEvent));
                    layergroup.Indent = indent;
                    parentstack.Children.Add(layergroup);

                    if (parentgroup != null && ((Layer)group.Layers[l]).UserVisible == true)
                        parentgroup.haschildren(true);

                    SetUILayers(curgroup, layergroup, indent + 1);
                }
            }
        }
        /// <summary>
        /// A LayerGroupControl shows only if it is used in the given angle and is user-visible. The
        /// recursion into children runs even for collapsed groups, so their state is current when a
        /// parent reappears.
        /// </summary>
        void SetUIVisibility(StackPanel parentstack, int angle)
        {
            foreach (object t in parentstack.Children)
            {
                if (t.GetType() == typeof(LayerGroupControl))
                {
                    LayerGroupControl group = t as LayerGroupControl;
                    if (group != null)
                    {
                        if (group.IsUsed(angle) && group.MyLayer.UserVisible)
                        {
                            group.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            group.Visibility = Visibility.Collapsed;
                        }
                        SetUIVisibility(group.AllChildren, angle);
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the preview unless updates are suppressed during a rebuild.
        /// </summary>
        private void RedrawPreviewEvent(object sender, EventArgs e)
        {
            if (MainPreview != null && updatesenabled)
            {
                MainPreview.RequestRefresh();
            }
        }
        /// <summary>
        /// Handles three senders: a group's toggle button, a group switching its selected style,
        /// and a flare control. Each case marks the project changed.
        /// </summary>
        private void HideGroupEvent(object sender, RoutedEventArgs e)
        {
            ProjectChanged = true;

            //change visibility of layers
            if (sender.GetType() == typeof(System.Windows.Controls.Primitives.ToggleButton))
            { //layer set
                // The toggle button's Tag carries its LayerGroupControl, and the group is shown or
                // hidden in the preview to match its Enabled state.
                LayerGroupControl group = (sender as ToggleButton).Tag as LayerGroupControl;
                if (group != null)
                {
                    Stopwatch watch = Stopwatch.StartNew();
                    MainPreview.ToggleGroup(group.MyLayer, group.Enabled);
                    e.Handled = true;
                }
            }
            else if (sender.GetType() == typeof(LayerGroupControl))
            { //swap angle control
                // Style swap among sibling groups in this control's children. Example: moving from
                // style "Day" to "Night" disables the child named Day and enables the child named
                // Night. Others are untouched.
                LayerGroupControl cur = sender as LayerGroupControl;
                Components.LiveSet.Preview.CLR.LayerGroup curgroup = cur.MyLayer;
                StackPanel parentstack = cur.AllChildren;
                string enablegroup = cur.MyLayer.SelectedStyle;
                string disablegroup = cur.PreviousStyle;
                foreach (object t in parentstack.Children)
                {
                    if (t.GetType() == typeof(LayerGroupControl))
                    {
                        LayerGroupControl group = t as LayerGroupControl;
                        if (group != null && group.MyLayer.DisplayName == disablegroup)
                        {
                            group.Enabled = false;
                            group.MyLayer.UserVisible = false;
                            MainPreview.ToggleGroup(group.MyLayer, group.Enabled);
                        }
                        else if (group != null && group.MyLayer.DisplayName == enablegroup)
                        {
                            group.Enabled = true;
                            group.MyLayer.UserVisible = true;
                            MainPreview.ToggleGroup(group.MyLayer, group.Enabled);
                        }
                    }
                }
                // Visibility is recomputed for the selected angle after the swap.
                SetUIVisibility(parentstack, SelectedAngle);
            }
            else if (sender.GetType() == typeof(FlareControl))
            {
                // A flare is shown or hidden according to its layer's Enabled value.
                FlareControl group = sender as FlareControl;
                if (group != null && group.MyLayer != null)
                {
                    MainPreview.ToggleGroup(group.MyLayer, group.MyLayer.Enabled);
                }
            }

            // The preview and zoom thumbnail are refreshed unless updates are suppressed.
            if (MainPreview != null && updatesenabled)
            {
                MainPreview.RequestRefresh();
                MainPreview.UpdateZoomThumb();
            }
        }


        /// <summary>
        /// A mouse-up on a layer control marks the project changed and refreshes the zoom
        /// thumbnail.
        /// </summary>
        void UpdateThumbnailEvent(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ProjectChanged = true;
            MainPreview.UpdateZoomThumb();
        }

        /// <summary>
        /// Fading applies only to enabled groups. A disabled group ignores fade requests.
        /// </summary>
        private void FadeOutGroupEvent(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(LayerGroupControl))
            {
                LayerGroupControl group = sender as LayerGroupControl;
                if (group != null && group.Enabled == true)
                {
                    MainPreview.FadeGroup(group.MyLayer, false);
                }
            }

            if (MainPreview != null && updatesenabled)
            {
                MainPreview.RequestRefresh();
                MainPreview.UpdateZoomThumb();
            }
        }
        private void FadeInGroupEvent(object sender, EventArgs e)
        {
            if (sender.GetType() == typeof(LayerGroupControl))
            {
                LayerGroupControl group = sender as LayerGroupControl;
                if (group != null && group.Enabled == true)
                {
                    MainPreview.FadeGroup(group.MyLayer, true);
                }
            }

            if (MainPreview != null && updatesenabled)
            {
                MainPreview.RequestRefresh();
                MainPreview.UpdateZoomThumb();
            }
        }

        /// <summary>
        /// Removes a flare from the current angle and its control from the panel.
        /// </summary>
        private void RemoveFlareEvent(object sender, EventArgs e)
        {
            FlareControl clicked = sender as FlareControl;
            if (clicked == null)
                return;
            ProjectChanged = true;

            VSEAngle current = MainPreview.CurrentAngle();
            FlareLayer target = clicked.MyLayer;
            if ((target != null) && (current != null) && (current.LensFlares.Contains(target)))
            {
                // The layer is re-enabled before the preview removes it. Its renderer is then
                // detached and the layer disposed.
                target.Enabled = true;
                MainPreview.RemoveFlareLayer(target);
                clicked.MyLayer.SetFlareRender(null);
                target.Dispose();
                target = null;
            }
            // The control is removed even when its layer was not in the current angle.
            if ((FlareStack != null) && (FlareStack.Children.Contains(clicked)))
            {
                FlareStack.Children.Remove(clicked);
            }
        }
        /// <summary>
        /// Clones a flare into the current angle with the same position, masking, transparency,
        /// scale and offscreen fade.
        /// </summary>
        private void FlareCloneEvent(object sender, EventArgs e)
        {
            FlareControl clicked = sender as FlareControl;
            if (clicked == null)
                return;
            ProjectChanged = true;
            VSEAngle current = MainPreview.CurrentAngle();
            FlareLayer target = clicked.MyLayer;
            if ((target != null) && (current != null))
            {
                FlareLayer newlayer = new FlareLayer();
                // Index is the count before adding. Example: with 2 flares the copy gets index 2
                // and the name "<name> Copy".
                newlayer.Index = current.LensFlares.Count;
                newlayer.DisplayName = String.Format("{0} Copy", target.DisplayName);
                newlayer.Enabled = target.Enabled;
                newlayer.PositionX = target.PositionX;
                newlayer.PositionY = target.PositionY;
                newlayer.Masked = target.Masked;
                newlayer.Transparency = target.Transparency;
                newlayer.Scale = target.Scale;
                newlayer.FadeOffscreen = target.FadeOffscreen;

                current.LensFlares.Add(newlayer);

                FlareControl flarelayer = new FlareControl();
                flarelayer.FlaresLocation = m_flaresDir;
                flarelayer.SetLayer(newlayer, MRUflares, new RoutedEventHandler(this.HideGroupEvent), new EventHandler(this.RemoveFlareEvent), new EventHandler(this.FlareCloneEvent));
                flarelayer.TargetUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                flarelayer.SourceUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                FlareStack.Children.Add(flarelayer);
                // The flare style is copied after the control exists and is in the panel, and the
                // new control opens expanded.
                flarelayer.FlareStyle = clicked.FlareStyle;
                flarelayer.Expand(true);
            }
        }

        /// <summary>
        /// Any binding transfer on a layer or flare control refreshes the preview unless updates
        /// are suppressed.
        /// </summary>
        private void LayerChanged(object sender, DataTransferEventArgs e)
        {
            if (MainPreview != null && updatesenabled)
            {
                MainPreview.RequestRefresh();
            }
        }
        #endregion




        #region Save and File Management



        /// <summary>
        /// Shows a Save dialog starting in the last project folder with Untitled.lsproj. On cancel,
        /// name is set to empty and false is returned.
        /// </summary>
        bool RequestFilename(string DialogTitle, ref string name)
        {
            System.Windows.Forms.SaveFileDialog fsd = new System.Windows.Forms.SaveFileDialog();
            fsd.InitialDirectory = m_lastProjecDir;
            fsd.Title = LocalizedString.GetStringResource("SaveProject");
            fsd.DefaultExt = "lsproj";
            fsd.FileName = "Untitled.lsproj";
            fsd.Filter = "VSE Project (*.lsproj)|*.lsproj";
            if (fsd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                name = fsd.FileName;
                return true;
            }
            name = string.Empty;
            return false;
        }

        /// <summary>
        /// Refuses to save with no angles loaded. Otherwise it saves under the current name,
        /// prompting only for an Untitled project.
        /// </summary>
        private void OnFileSave(object sender, RoutedEventArgs e)
        {
            if (MainPreview.NumAngles() < 1)
            {
                OKDialog question = new OKDialog();
                question.Owner = this;
                question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                question.Dialog_Message.Text = LocalizedString.GetStringResource("NoProjectLoadedPeriod");
                question.ShowDialog();
                IsHitTestVisible = true;
                Focusable = true;
                MainPreview.RequestRefresh();
                this.Focus();
                return;
            }
            FileSaveProject(false);
        }

        /// <summary>
        /// Same check as Save, then always prompts. With a single angle, its alias becomes the
        /// current project's base name; for example "Studio.lsproj" gives "Studio".
        /// </summary>
        private void OnFileSaveAs(object sender, RoutedEventArgs e)
        {
            if (MainPreview.NumAngles() < 1)
            {
                CloseProgressThread();
                OKDialog question = new OKDialog();
                question.Owner = this;
                question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                question.Dialog_Message.Text = LocalizedString.GetStringResource("NoProjectLoadedPeriod");
                question.ShowDialog();
                IsHitTestVisible = true;
                Focusable = true;
                MainPreview.RequestRefresh();
                this.Focus();
                return;
            }
            if (MainPreview.NumAngles() == 1)
            {
                MainPreview.Angle(0).Alias = System.IO.Path.GetFileNameWithoutExtension(ProjectName);
            }
            FileSaveProject(true);
        }

        /// <summary>
        /// Content save writes to the current name without prompting and with the first flag true,
        /// where FileSaveProject passes false. It neither clears ProjectChanged nor updates the
        /// recent list.
        /// </summary>
        private void OnContentFileSave(object sender, RoutedEventArgs e)
        {
            string newprojectname = ProjectName;

            Mouse.OverrideCursor = Cursors.Wait; //started off with a spinner
            OpenProgress("Saving Project", "Please wait ...", false, false);
            if (!MainPreview.SaveProjectAs(newprojectname, true, true))
            {
                CloseProgressThread();
                Mouse.OverrideCursor = null;
                OKDialog question = new OKDialog();
                question.Owner = this;
                question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                question.Dialog_Message.Text = LocalizedString.GetStringResource("FailedToSaveProperlyPeriod");
                question.ShowDialog();

                MainPreview.RequestRefresh();
                this.Focus();

                return;
            }
            // Called on the UI thread, so this Invoke runs at once.
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                CloseProgressThread();
                MainPreview.RequestRefresh();
                Mouse.OverrideCursor = null;
            });
        }

        /// <summary>
        /// Content-department Save As: asks for the file name, then saves as OnContentFileSave.
        /// </summary>
        private void OnContentFileSaveAs(object sender, RoutedEventArgs e)
        {
            string newprojectname = ProjectName;
            if (!RequestFilename(LocalizedString.GetStringResource("SaveProject"), ref newprojectname))
                return;
            SetProjectName(newprojectname);
            OnContentFileSave(sender, e);
        }

        /// <summary>
        /// Saves the project as a .lsproj with its images beside it. A project still Untitled, or
        /// Save As, first asks for the file name; false when that is cancelled or the save fails.
        /// </summary>
        bool FileSaveProject(bool saveAs)
        {
            // ProjectName starts as "Untitled". That value, or Save As, triggers the name prompt,
            // and cancelling it returns false with nothing saved.
            string newprojectname = ProjectName;
            if (saveAs || ProjectName == "Untitled")
            {
                if (!RequestFilename(LocalizedString.GetStringResource("SaveProject"), ref newprojectname))
                    return false;
            }
            OpenProgress("Saving Project", "Please wait ...", false, false);
            // The save is synchronous on the UI thread while the progress shows.
            bool saved = MainPreview.SaveProjectAs(newprojectname, false, true);
            CloseProgressThread();
            if (!saved)
            {
                OKDialog question = new OKDialog();
                question.Owner = this;
                question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                question.Dialog_Message.Text = LocalizedString.GetStringResource("FailedToSaveProperlyPeriod");
                question.ShowDialog();
                MainPreview.RequestRefresh();
                return false;
            }
            // Only a successful save updates the last folder, the project name and recent list,
            // and the dirty flag.
            m_lastProjecDir = System.IO.Path.GetDirectoryName(newprojectname);
            SetProjectName(newprojectname);
            ProjectChanged = false;
            MainPreview.RequestRefresh();
            return true;
        }

        /// <summary>
        /// Recursive copy that overwrites existing files and skips any file that fails to copy.
        /// Example: src\a.png and src\sub\b.png go to dest\a.png and dest\sub\b.png.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))
            {
                Directory.CreateDirectory(destFolder);
            }
            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = System.IO.Path.GetFileName(file);
                string dest = System.IO.Path.Combine(destFolder, name);
                try
                {
                    File.Copy(file, dest, true);
                }
                catch { }
            }
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = System.IO.Path.GetFileName(folder);
                string dest = System.IO.Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }

        #endregion

        #region Export/Progress

        /// <summary>
        /// Also adds the name to the recent projects and shows the file name without extension as
        /// the live-set title.
        /// </summary>
        private void SetProjectName(string newname)
        {
            ProjectName = newname;
            AddMRUproject(newname);
            LiveSet_Name.Text = System.IO.Path.GetFileNameWithoutExtension(ProjectName); ;
        }
        /// <summary>
        /// Export progress from the preview. Incomplete events update the progress window, and
        /// completion events run the angle-by-angle chain on the dispatcher.
        /// </summary>
        private void ProgressUpdated(object sender, ProgressArgs e)
        {
            if (!e.Complete)
            {
                // Progress -1 means a new message, and the bar is reset to 0.
                if (e.Progress == -1)
                {
                    SetProgressMessage(e.Message);
                    SetProgressValue(0);
                }
                else
                {
                    SetProgressValue(e.Progress);
                }
            }
            else
            {
                // Completion of each angle export comes back here on the dispatcher. Exports run
                // one angle at a time. The next angle starts from this callback until
                // m_currentangle reaches the last index, then either the installer is compiled or
                // the UI is restored. Canceled and failed exports both close the progress and
                // reselect the angle saved in m_savedangle.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(delegate()
                {
                    // All thumbs are cleared so the reselect of m_savedangle below is not skipped
                    // as already selected.
                    foreach (AngleThumb thumb in AnglesBin_stack.Children)
                    {
                        thumb.Selected = false;
                    }

                    // Cancel stops the chain, frees the compilers, reselects the saved angle and
                    // closes the progress.
                    if (e.Canceled == true)
                    {
                        exportinprogress = false;
                        MainPreview.FreeCompilers();
                        RoutedEventArgs dummy = new RoutedEventArgs();
                        AngleSelected(AnglesBin_stack.Children[m_savedangle], dummy);
                        CloseProgressThread();
                    }
                    else if (e.Failed == true)
                    {
                        // On failure, the progress is closed and the compilers freed before the
                        // error dialog, and the saved angle is reselected after it.
                        CloseProgressThread();
                        exportinprogress = false;
                        MainPreview.FreeCompilers();
                        MainPreview.RequestRefresh();
                        Mouse.OverrideCursor = null;
                        OKDialog question = new OKDialog();
                        question.Owner = this;
                        question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                        question.Dialog_Message.Text = LocalizedString.GetStringResource("VirtualSetGenerationFailedPeriod");
                        question.ShowDialog();
                        RoutedEventArgs dummy = new RoutedEventArgs();
                        AngleSelected(AnglesBin_stack.Children[m_savedangle], dummy);
                    }
                    else if (exportinprogress)
                    {
                        // Example with 3 angles: completions at 0 and 1 start angles 1 and 2. The
                        // completion at 2 meets NumAngles()-1 and ends the chain.
                        if (m_currentangle >= MainPreview.NumAngles() - 1)
                        {
                            if (MakeInstaller)
                            {
                                // CompileInstaller copies the exported angles and starts the
                                // compiler. CompilerProcess_Exited finishes the UI work.
                                CompileInstaller();
                            }
                            else
                            {
                                AddMRUproject(ProjectName);

                                RoutedEventArgs dummy = new RoutedEventArgs();
                                AngleSelected(AnglesBin_stack.Children[m_savedangle], dummy);
                                CloseProgressThread();
                                exportinprogress = false;
                                MainPreview.FreeCompilers();
                                Mouse.OverrideCursor = null;
                            }
                        }
                        else
                        {
                            // The next angle's export starts from this callback, after its
                            // progress is opened and the previous compilers are freed.
                            m_currentangle++;

                            OpenProgress("Exporting LiveSet", "Creating \"" + MainPreview.Angle(m_currentangle).DisplayName + "\" angle", true, false);
                            MainPreview.FreeCompilers();
                            MainPreview.ExportLiveSet(m_currentangle, remoteExportLoc);
                        }
                    }
                    else
                    {
                        // A completion with no export chain running closes the progress and clears
                        // the dirty flag.
                        AddMRUproject(ProjectName);
                        CloseProgressThread();
                        ProjectChanged = false;
                        exportinprogress = false;
                        Mouse.OverrideCursor = null;
                        MainPreview.FreeCompilers();
                    }
                }));
            }
        }




        #endregion

        #region IO and Animation/Updates

        /// <summary>
        /// Load progress from the preview. Successful completion is handled by BeginLoad and
        /// EndLoad, so only cancel and failure are handled here.
        /// </summary>
        private void LoadProgressUpdated(object sender, ProgressArgs e)
        {
            if (!e.Complete)
            {
                if (e.Progress != -1)
                {
                    SetProgressValue(e.Progress);
                }
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new System.Action(delegate()
                {
                    // A cancelled or failed load closes the progress and marks the project
                    // changed, so leaving it prompts to save.
                    if (e.Canceled == true)
                    {
                        CloseProgressThread();
                        this.Focus();
                        Mouse.OverrideCursor = null;
                        ProjectChanged = true;
                        OKDialog question = new OKDialog();
                        question.Owner = this;
                        question.Dialog_Title.Content = LocalizedString.GetStringResource("LoadCanceled");
                        question.Dialog_Message.Text = LocalizedString.GetStringResource("LoadCanceledPeriod");
                        question.ShowDialog();

                    }
                    else if (e.Failed == true)
                    {
                        CloseProgressThread();
                        this.Focus();
                        Mouse.OverrideCursor = null;
                        ProjectChanged = true;
                        OKDialog question = new OKDialog();
                        question.Owner = this;
                        question.Dialog_Title.Content = LocalizedString.GetStringResource("LoadFailed");
                        question.Dialog_Message.Text = LocalizedString.GetStringResource("LoadFailedPeriod");
                        question.ShowDialog();
                    }
                }));
            }
        }

        /// <summary>
        /// Any selection change in this list marks the project changed.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox curbox = (ListBox)sender;

            ProjectChanged = true;

            int idx = curbox.SelectedIndex;
        }


        // Handles CameraControls
        #region Camera Controls

        private static void SpeedChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Speed 0 finishes any move at once: barstep 1, T-bar at 1, animation stopped.
            // Otherwise only the step changes, for example Speed 10 gives 1/300.
            MainWindow dialog = sender as MainWindow;
            if (dialog != null)
            {
                if (dialog.Speed == 0)
                {
                    dialog.barstep = 1.0;
                    dialog.IsAnimating = false;
                    dialog.TBarPosition = 1;
                    dialog.MainPreview.StopAnimate();
                }
                else
                {
                    dialog.barstep = 1.0 / (dialog.Speed * 30.0);

                }
            }

        }

        /// <summary>
        /// Passes every T-bar change to the preview, which draws the transition at that position.
        /// </summary>
        private static void TBarChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            MainWindow dialog = sender as MainWindow;
            if (dialog != null)
            {
                dialog.MainPreview.TBarPos(dialog.TBarPosition);
            }

        }

        /// <summary>
        /// Stores the preview's current zoom and position in the selected preset, in the combo's
        /// preset and in the selected angle's keyframe.
        /// </summary>
        private void SetZoomPreset(object sender, EventArgs e)
        {
            IsAnimating = false;

            if (MainPreview == null)
                return;


            double Zoomlevel = MainPreview.ZoomLevel;
            double posX = MainPreview.PosX;
            double posY = MainPreview.PosY;

            Point zoomtranslate = new Point(posX, posY);

            if (_liveSetsCombo.LiveSetsList != null && _liveSetsCombo.LiveSetsList.SelectedItem != null)
            {
                _liveSetsCombo.LiveSetsList.SelectedItem.Scale = Zoomlevel;
                _liveSetsCombo.LiveSetsList.SelectedItem.Offset = zoomtranslate;
            }
            if (_liveSetsCombo.Preset != null)
            {
                _liveSetsCombo.Preset.Scale = Zoomlevel;
                _liveSetsCombo.Preset.Offset = zoomtranslate;
            }

            try
            {
                // Any exception here, for example SelectedPreset beyond the keyframe count, is
                // ignored, so only the combo values change.
                if (MainPreview.Angle(SelectedAngle) != null && MainPreview.Angle(SelectedAngle).CameraKeyframes != null && MainPreview.Angle(SelectedAngle).CameraKeyframes[SelectedPreset] != null)
                {
                    (MainPreview.Angle(SelectedAngle).CameraKeyframes[SelectedPreset] as PositionKey).ZoomLevel = Zoomlevel;
                    (MainPreview.Angle(SelectedAngle).CameraKeyframes[SelectedPreset] as PositionKey).ZoomX = posX;
                    (MainPreview.Angle(SelectedAngle).CameraKeyframes[SelectedPreset] as PositionKey).ZoomY = posY;
                    (MainPreview.Angle(SelectedAngle).CameraKeyframes[SelectedPreset] as PositionKey).UseDefaultZoom = false;
                }
            }
            catch { }

            // Marks the project changed and asks for a zoom refresh.
            ProjectChanged = true;
            MainPreview.RequestZoomRefresh();
        }

        /// <summary>
        /// Example at Speed 5: 0.995 + 1/150 is clamped to 1, which ends the animation on that
        /// tick.
        /// </summary>
        void updateTimer_Tick(object sender, EventArgs e)
        {
            if (IsAnimating)
            {
                TBarPosition = Math.Min(1, TBarPosition + barstep);
                if (TBarPosition == 1)
                {
                    IsAnimating = false;
                }

            }
        }



        #endregion


        #endregion


        #region Specific Event Handlers and Functions
        /// <summary>
        /// Runs its body only on the first render. localInitialized guards it.
        /// </summary>
        private void window_Rendered(object sender, EventArgs e)
        {
            if (!localInitialized)
            {
                if (!FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered())
                    BuyButton.Visibility = Visibility.Collapsed;
                else
                    BuyButton.Visibility = Visibility.Collapsed;

                // The preview is told whether the product is registered.
                MainPreview.SetKey(FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered());

                // The progress thread exists only from the first render onward.
                MakeProgressThread();


                localInitialized = true;

            }

        }

        /// <summary>
        /// Brings the window forward, then defers the first action to Render priority so the window
        /// is drawn first.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {

            SetForegroundWindow(new WindowInteropHelper(this).Handle);
            this.Focus();
            this.Activate();
            MainPreview.RequestRefresh();
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(delegate()
            {
                // A standalone command-line project is opened directly. Otherwise the startup
                // dialog is shown.
                if (standalone == true && preloadproject != String.Empty)
                    FileLoad(preloadproject);
                else
                    ShowStartupDialog(false);

            }));


        }

        /// <summary>
        /// Shows the startup dialog seeded with recent projects and last folders, and acts on the
        /// choice.
        /// </summary>
        private void ShowStartupDialog(bool templatesonly)
        {

            startupdialog = new StartupDialog(standalone, m_templatesDir, supportsHolosets, m_ProdName);
            startupdialog.Owner = this;
            startupdialog.AddRecentProjects(MRUprojects);
            startupdialog.LastPSDdir = m_lastPSDdir;
            startupdialog.LastPanoDir = m_lastPanoDir;
            startupdialog.LastProjectDir = m_lastProjecDir;
            if (templatesonly)
                startupdialog.TemplatesOnly();

            // On accept, the dialog's last PSD, pano and project folders are copied back.
            // Cancelling leaves everything unchanged.
            if (startupdialog.ShowDialog() == true)
            {
                Mouse.OverrideCursor = null;
                m_lastPSDdir = startupdialog.LastPSDdir;
                m_lastPanoDir = startupdialog.LastPanoDir;
                m_lastProjecDir = startupdialog.LastProjectDir;

                // A panorama choice opens the holoset editor from the image.
                if (startupdialog.IsPanorama)
                {
                    ShowHoloset(true);
                    HolosetEditor.NewFromImage(startupdialog.SelectedProject);
                    return;
                }
                if (!string.IsNullOrEmpty(startupdialog.SelectedProject))
                {
                    string ext = System.IO.Path.GetExtension(startupdialog.SelectedProject);

                    if (!string.IsNullOrEmpty(ext))
                    {
                        // A holoset project opens in the holoset editor if supported. Otherwise an
                        // unsupported-project dialog is shown.
                        if (ext.ToLower().Contains("hsproj"))
                        {
                            if (supportsHolosets)
                            {
                                ShowHoloset(true);
                                AddMRUproject(startupdialog.SelectedProject);
                                HolosetEditor.Open(startupdialog.SelectedProject);
                            }
                            else
                            {
                                OKDialog dialog = new OKDialog();
                                dialog.Dialog_Title.Content = LocalizedString.GetStringResource("UnsupportedProject");
                                dialog.Dialog_Message.Text = LocalizedString.GetStringResource("ProjectNotSupportedOnThisPlatform");
                                dialog.WindowStartupLocation = WindowStartupLocation.Manual;
                                Framework.UI.Graphics.DisplayMode disp = Framework.UI.Graphics.DisplayManager.PrimaryDisplay.CurrentDisplayMode;
                                // Centered on the primary display. Example: a display 1920 wide at
                                // Left 0 and a dialog 400 wide give Left 760.
                                dialog.Left = disp.Left + (disp.Width / 2) - (dialog.Width / 2);
                                dialog.Top = disp.Top + (disp.Height / 2) - (dialog.Height / 2);
                                dialog.ShowDialog();
                            }
                        }
                        else
                        {
                            // Any other extension goes to the live-set preview through FileLoad. A
                            // path with no extension is ignored.
                            ShowHoloset(false);
                            FileLoad(startupdialog.SelectedProject);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows exactly one of the holoset editor and the preview.
        /// </summary>
        public void ShowHoloset(bool show)
        {

            if (show == true)
            {
                HolosetEditor.Visibility = Visibility.Visible;
                this.MainPreview.Visibility = Visibility.Hidden;
            }
            else
            {
                HolosetEditor.Visibility = Visibility.Hidden;
                this.MainPreview.Visibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Shutdown order: stop animation, close reader windows and browser, wait for export, offer
        /// to save, free the project, unhook, save settings, dispose handlers, close.
        /// </summary>
        public void OnCloseClick(object sender, RoutedEventArgs e)
        {
            IsAnimating = false;
            MainPreview.StopAnimate();
            if (standalone == false)
                KillAllPDFs();
            CloseBrowser();

            if (exportinprogress)
            {
                OpenProgress("Waiting for background processes", "Please Wait...", false, false);
                while (exportinprogress)
                {
                    Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate() { }));
                    Thread.Sleep(250);
                }
                CloseProgressThread();
            }
            // Choosing not to proceed in the save prompt returns with the window still open.
            if (!CheckForSave())
                return;

            MainPreview.FreeProject();

            this.SourceInitialized -= InitializeWindowSource;

            //save mru's
            for (int i = 0; i < MRUprojects.Count; i++)
            {
                // Recent lists are written under the same numbered keys, starting at 0, that the
                // constructor reads back.
                SetSavedString("RecentProject" + i.ToString(), MRUprojects[i]);
            }
            for (int i = 0; i < MRUimages.Count; i++)
            {
                SetSavedString("RecentImage" + i.ToString(), MRUimages[i]);
            }
            for (int i = 0; i < MRUflares.Count; i++)
            {
                SetSavedString("RecentFlare" + i.ToString(), MRUflares[i]);
            }

            SetSavedString("safe_area_16x9", ActionafeOverlay.ToString());
            SetSavedString("safe_area_4x3", TitleSafeOverlay.ToString());
            SetSavedString("center_cross", CenterCrossOverlay.ToString());
            SetSavedString("psddir", m_lastPSDdir);
            SetSavedString("panodir", m_lastPanoDir);
            SetSavedString("projectdir", m_lastProjecDir);
            SetSavedString("installerdir", LastInstallerDir);

            // trigger resave of settings to shared location
            UserHandler.GetUserHandler().TriggerSaveForExit();

            // The session and user handlers are disposed only after all settings are written and
            // saved.
            if (SessionHandler.GetSessionHandler() != null)
            {
                SessionHandler.GetSessionHandler().Dispose();
            }
            if (UserHandler.GetUserHandler() != null)
            {
                UserHandler.GetUserHandler().Dispose();
            }

            Close();

        }

        /// <summary>
        /// Ignored while the holoset editor is showing.
        /// </summary>
        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            if (MainPreview.Visibility == System.Windows.Visibility.Hidden) return;


            // Any key while animating stops the move and is swallowed.
            if (IsAnimating == true)
            {
                IsAnimating = false;
                MainPreview.StopAnimate();
                e.Handled = true;
            }
            else if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    // Alt is reported to the preview as held down. KeyUp reports its release.
                    MainPreview.AltKey(true);
                }
            }
            else if (About_Popup.IsOpen)
            {
                if (e.Key == Key.Escape || e.Key == Key.Enter)
                {
                    About_Popup.IsOpen = false;
                }
            }
        }
        /// <summary>
        /// Alt+F4 is handled here so it goes to whichever editor is visible instead of closing the
        /// window directly.
        /// </summary>
        private void window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;
                    if (MainPreview.Visibility == Visibility.Visible)
                        OnCloseClick(null, new RoutedEventArgs());
                    else
                        HolosetEditor.OnCloseClick(null, new RoutedEventArgs());

                }
            }
        }

        /// <summary>
        /// Also ignored while the holoset editor shows. It handles zoom, file and help shortcuts on
        /// key release.
        /// </summary>
        private void window_KeyUp(object sender, KeyEventArgs e)
        {
            if (MainPreview.Visibility == System.Windows.Visibility.Hidden) return;


            if (IsAnimating == true)
            {
                IsAnimating = false;
                MainPreview.StopAnimate();
                e.Handled = true;
            }
            else if (e.Key == Key.System)
            {
                if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
                {
                    MainPreview.AltKey(false);
                }
            }
            else if (e.Key == Key.OemPlus && Keyboard.Modifiers == ModifierKeys.Control)
            {
                IsAnimating = false;
                // Zoom steps of 0.0625, kept in [0,1]. Example: 0.97 + 0.0625 is clamped to 1.
                MainPreview.ZoomLevel = Math.Max(0.0, Math.Min(1.0, MainPreview.ZoomLevel + 0.0625));
                MainPreview.RequestRefresh();
            }
            else if (e.Key == Key.OemMinus && Keyboard.Modifiers == ModifierKeys.Control)
            {
                IsAnimating = false;
                MainPreview.ZoomLevel = Math.Max(0.0, Math.Min(1.0, MainPreview.ZoomLevel - 0.0625));
                MainPreview.RequestRefresh();
            }
            else if (e.Key == Key.N && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Ctrl+N and Ctrl+O both open the startup dialog after a save check.
                if (!CheckForSave())
                    return;
                ShowStartupDialog(false);
            }
            else if (e.Key == Key.O && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (!CheckForSave())
                    return;
                ShowStartupDialog(false);
            }
            else if (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) > 0 && (Keyboard.Modifiers & ModifierKeys.Shift) > 0)
            {
                // Ctrl+Shift+S is tested first because it checks the Control and Shift bits with a
                // mask. The plain Ctrl+S test requires Control alone.
                if (contentdev == false)
                    FileSaveProject(true);
                else
                    OnContentFileSaveAs(null, new RoutedEventArgs());
            }
            else if (e.Key == Key.S && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (contentdev == false)
                    FileSaveProject(false);
                else
                    OnContentFileSave(null, new RoutedEventArgs());
            }
            else if (e.Key == Key.F1)
                OnOpenHelp(null, null);

        }

        /// <summary>
        /// Updates the menu checks, the fields and the preview, but not the holoset editor.
        /// </summary>
        public void SetOverlays(bool actionSafe, bool titleSafe, bool centerCross)
        {
            ActionSafeMenu.IsChecked = ActionafeOverlay = actionSafe;
            TitleSafeMenu.IsChecked = TitleSafeOverlay = titleSafe;
            CenterCrossMenu.IsChecked = CenterCrossOverlay = centerCross;
            MainPreview.SetOverlays(ActionafeOverlay, TitleSafeOverlay, CenterCrossOverlay);
        }

        /// <summary>
        /// Reads all three menu checks and applies them to both the preview and the holoset editor.
        /// </summary>
        public void OnViewMenuClick(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem)
            {
                ActionafeOverlay = ActionSafeMenu.IsChecked;
                TitleSafeOverlay = TitleSafeMenu.IsChecked;
                CenterCrossOverlay = CenterCrossMenu.IsChecked;
                MainPreview.SetOverlays(ActionafeOverlay, TitleSafeOverlay, CenterCrossOverlay);
                HolosetEditor.SetOverlays(ActionafeOverlay, TitleSafeOverlay, CenterCrossOverlay);
            }
        }

        /// <summary>
        /// Filled with eight placeholders by the constructor and rebuilt by AngleSelected from
        /// keyframes.
        /// </summary>
        public ObservableCollection<LiveSetItem> PresetItems { get; private set; }

        /// <summary>
        /// Rebuilt each time it opens. An empty list gives one disabled item.
        /// </summary>
        private void OnRecentSubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null) return;

            menu.Items.Clear();

            if (MRUprojects.Count < 1)
            {
                MenuItem noItemsMenu = new MenuItem();
                noItemsMenu.Header = LocalizedString.GetStringResource("NoRecentItems");
                noItemsMenu.IsEnabled = false;

                menu.Items.Add(noItemsMenu);

                return;
            }
            foreach (string file in MRUprojects)
            {
                // Header from the grandparent folder, parent folder and file name. Example:
                // C:\A\B\C\proj.lsproj shows "B\C\proj". The full path is kept in Tag.
                string prodname = System.IO.Path.GetDirectoryName(file);
                string holosetname = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(file));
                string lsetname = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(prodname));
                string projectname = System.IO.Path.GetFileNameWithoutExtension(file);

                MenuItem item = new MenuItem();
                item.Header = lsetname + "\\" + holosetname + "\\" + projectname;
                item.Tag = file;
                item.Click += new RoutedEventHandler(RecentMenuClick);

                menu.Items.Add(item);

            }
        }

        /// <summary>
        /// Loads the path in Tag after a save check. An empty Tag does nothing.
        /// </summary>
        private void RecentMenuClick(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null) return;
            if (item.Tag != null && (item.Tag as string) != string.Empty)
            {
                if (CheckForSave())
                {
                    this.FileLoad(item.Tag as string);
                }
            }
        }

        /// <summary>
        /// The help PDF is looked up under the product configuration's AddOns folder, or under the
        /// application folder when standalone. A missing file does nothing.
        /// </summary>
        public void OnOpenHelp(Object sender, RoutedEventArgs e)
        {
            string suffix = "Documentation\\Virtual Set Editor Advanced Edition.pdf";


            string openpath = System.IO.Path.Combine(FrameWork.Versions.Base.CLR.ProductPaths.GetConfigurationPath(FrameWork.Versions.Base.CLR.ProductCategory.Product, true) + "\\AddOns\\", suffix);
            if (standalone)
            {
                openpath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, suffix);
            }


            if (File.Exists(openpath))
            {

                OpenPDFWindow(openpath);
            }
        }
        /// <summary>
        /// Standalone runs open the PDF through the shell and ignore errors. Hosted runs then raise
        /// the reader window to topmost.
        /// </summary>
        void OpenPDFWindow(string pathToOpen)
        {
            if (!File.Exists(pathToOpen))
            {
                return;
            }
            if (standalone)
            {
                try
                {
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = pathToOpen,
                        UseShellExecute = true
                    });
                }
                catch
                {

                }
            }
            else
            {
                Process process = Process.Start(new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Normal,
                    FileName = pathToOpen,
                    UseShellExecute = true
                });

                // Waits for the reader to go idle plus 600 ms, finds its window by a title built
                // from the file name and a fixed suffix, and makes it topmost.
                process.WaitForInputIdle();

                System.Threading.Thread.Sleep(600);
                String mExcelSheetName = System.IO.Path.GetFileName(pathToOpen) + " - Adobe Reader";

                IntPtr handle = FindWindow(IntPtr.Zero, mExcelSheetName);

                Process[] pdfs = System.Diagnostics.Process.GetProcessesByName("AcroRd32");

                SetFocus(handle);
                SetWindowPos(handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
            }
        }

        /// <summary>
        /// Kills every process with the fixed PDF reader name, including any not started here.
        /// </summary>
        void KillAllPDFs()
        {
            foreach (Process pdf in Process.GetProcessesByName("AcroRd32"))
            {
                pdf.Kill();
            }
        }

        
        /// <summary>
        /// Reuses an active browser window or creates one, then points it at the update page.
        /// </summary>
        public void OnUpdateClicked(object sender, RoutedEventArgs e)
        {
            if (m_BrowserPopup == null || !m_BrowserPopup.IsActive)
            {
                m_BrowserPopup = new Components.UI.WindowedControls.Browser_Dialog();
                m_BrowserPopup.Topmost = false;
                ((Components.UI.WindowedControls.Browser_Dialog)m_BrowserPopup as Components.UI.WindowedControls.Browser_Dialog).Width = 800;
                ((Components.UI.WindowedControls.Browser_Dialog)m_BrowserPopup as Components.UI.WindowedControls.Browser_Dialog).Height = 1000;
            }
            string pn = PRODUCTID_VSE;
            string vn = REGISTRATION_VERSION_VSE;
            string ln = UPDATE_LEVEL_VSE;
            StringBuilder newurl = new StringBuilder();

            // The update address is always built from the first update template.
            newurl.AppendFormat(UPDATE_URL_USA, pn, vn, ln);

            ((m_BrowserPopup as Components.UI.WindowedControls.Browser_Dialog) as Components.UI.WindowedControls.Browser_Dialog).SetBrowserSource(new Uri(newurl.ToString()));

            m_BrowserPopup.Show();
        }


        private const int WM_SYSCOMMAND = 0x0112;
        private const int WINDOWPOSCHANGING = 0x0046;

        /// <summary>
        /// Source of this window's HWND. WndProc and the maximize hook are attached to it.
        /// </summary>
        private HwndSource hwndSource;


        /// <summary>
        /// The shared browser window is closed only if it is active.
        /// </summary>
        private void CloseBrowser()
        {
            if (m_BrowserPopup != null)
            {
                if (m_BrowserPopup.IsActive)
                    m_BrowserPopup.Close();
            }
        }

        /// <summary>
        /// WndProc is always hooked. The maximized-size hook shows the taskbar when standalone and
        /// uses the plain variant otherwise.
        /// </summary>
        private void InitializeWindowSource(Object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
            hwndSource.AddHook(WndProc);
            if (standalone == true)
            {
                hwndSource.AddHook(Components.UI.WindowedControls.FullscreenUtils.MaximizedSizeFixWindowProc_ShowTaskbar);
            }
            else
            {
                hwndSource.AddHook(Components.UI.WindowedControls.FullscreenUtils.MaximizedSizeFixWindowProc);
            }
        }

        /// <summary>
        /// Sign-extends when bit 31 is set. Example: 0xFF880000 gives -120, while 0x00780000 gives
        /// 120.
        /// </summary>
        public static int HiWord(int number)
        {
            if ((number & 0x80000000) == 0x80000000)
                return (number >> 16);
            return ((number >> 16) & 0xffff);
        }

        // Return the low 16-bits of a 32-bit value.
        public static int LoWord(int number)
        {
            // No sign extension: 0xFFFF gives 65535.
            return (number & 0xffff);
        }

        /// <summary>
        /// Win32 message numbers that WndProc checks.
        /// </summary>
        const int WM_MOUSEWHEEL = 522;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_PAINT = 15;

        /// <summary>
        /// user32 and shell32 imports used for focus, styles, window lookup and the shared
        /// documents folder.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);


        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

        [DllImport("shell32.dll")]
        static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out] StringBuilder pszPath);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(IntPtr strClassName, string strWindowName);

        [DllImport("user32")]
        static extern int SetWindowPos(IntPtr hWnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint wFlags);

        [DllImport("user32.dll")]
        static extern IntPtr SetFocus(IntPtr hWnd);


        /// <summary>
        /// Listens to window messages without consuming them: it always returns zero and never sets
        /// handled.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam,
                                IntPtr lParam, ref bool handled)
        {
            // Wheel zoom applies only when WPF reports the pointer not over this window, and not
            // while animating.
            if (msg == WM_MOUSEWHEEL && IsMouseOver == false)
            {
                if (!IsAnimating)
                {
                    // The wheel delta is the high 16 bits of wParam, divided by 2000. Example: one
                    // notch of 120 adds 0.06 to the zoom, kept in [0,1].
                    mwu.Number = wParam.ToInt64();
                    double zdelta = Framework.UI.FixedConvert.ToDouble(mwu.High) / 2000.0;
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        MainPreview.ZoomLevel = Math.Max(0.0, Math.Min(1.0, MainPreview.ZoomLevel + zdelta));
                        MainPreview.RequestZoomRefresh();
                    });

                }
            }
            else if (msg == WM_PAINT)
            {
                // Every paint message asks the preview for a zoom refresh.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    
                    MainPreview.RequestZoomRefresh();
                });
            }
            else if (msg == WM_SYSCOMMAND)
            {
                // Restoring from minimized refreshes the preview zoom.
                if (wParam == SC_RESTORE)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                    {
                        MainPreview.RequestZoomRefresh();
                    });
                }
            }

            return IntPtr.Zero;
        }

        //Removes thumbnails from angle's bin
        private void RemoveAnglesBinThumbs()
        {
            // Thumbnail sources are cleared before the thumbs are removed from the bin.
            foreach (AngleThumb thumb in AnglesBin_stack.Children)
            {
                if (thumb != null)
                {
                    thumb.Thumbnail.Source = null;
                    thumb.MouseUp -= AngleSelected;

                }
            }
            AnglesBin_stack.Children.Clear();
        }

        /// <summary>
        /// Mirrors SetUILayers and unhooks the handlers it attached, recursing into nested groups.
        /// It must run before LayerStack is cleared.
        /// </summary>
        private void RemoveUILayers(object parentobj)
        {
            if (parentobj != null)
            {
                StackPanel parentstack;
                if (parentobj.GetType() == typeof(LayerGroupControl))
                {
                    LayerGroupControl parentgroup = parentobj as LayerGroupControl;
                    parentstack = parentgroup.AllChildren;
                }
                else
                {
                    parentstack = parentobj as StackPanel;
                }

                for (int l = 0; l < parentstack.Children.Count; l++)
                {
                    if (parentstack.Children[l].GetType() == typeof(MappingLayerGroupControl))
                    {
                        MappingLayerGroupControl mapgroup = parentstack.Children[l] as MappingLayerGroupControl;
                        mapgroup.PreviewMouseUp -= this.UpdateThumbnailEvent;
                        mapgroup.TargetUpdated -= this.LayerChanged;
                        mapgroup.SourceUpdated -= this.LayerChanged;

                    }
                    else if (parentstack.Children[l].GetType() == typeof(BoxLayerControl))
                    {
                        BoxLayerControl boxgroup = parentstack.Children[l] as BoxLayerControl;
                        boxgroup.PreviewMouseUp -= this.UpdateThumbnailEvent;
                        boxgroup.TargetUpdated -= this.LayerChanged;
                        boxgroup.SourceUpdated -= this.LayerChanged;
                    }
                    else if (parentstack.Children[l].GetType() == typeof(ImageLayerGroupControl))
                    {
                        ImageLayerGroupControl imagegroup = parentstack.Children[l] as ImageLayerGroupControl;
                        imagegroup.PreviewMouseUp -= this.UpdateThumbnailEvent;
                        imagegroup.TargetUpdated -= this.LayerChanged;
                        imagegroup.SourceUpdated -= this.LayerChanged;
                    }
                    else if (parentstack.Children[l].GetType() == typeof(LayerGroupControl))
                    {
                        LayerGroupControl layergroup = parentstack.Children[l] as LayerGroupControl;
                        layergroup.needredraw -= this.RedrawPreviewEvent;
                        layergroup.parentnotify -= this.HideGroupEvent;
                        layergroup.FadeIn -= this.FadeInGroupEvent;
                        layergroup.FadeOut -= this.FadeOutGroupEvent;
                        RemoveUILayers(layergroup);
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilt each time it opens. Hosted runs get "this machine" first, followed by one entry
        /// per NDI host found.
        /// </summary>
        private void OnExportToLiveSubmenuOpened(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null) return;

            menu.Items.Clear();

            if (standalone == false)
            {
                MenuItem thisitem = new MenuItem();
                thisitem.Header = LocalizedString.GetStringResource("ThisMachine");
                // The local entry carries a marker string in Tag. Remote entries carry null, which
                // OnFileRender reads as a remote host.
                thisitem.Tag = "###localmachine###";
                thisitem.Click += new RoutedEventHandler(OnFileRender);
                menu.Items.Add(thisitem);
            }

            // The finder is created once and reused, and it reports only sources on other
            // machines.
            if (_NdiFind == IntPtr.Zero)
                InitRemoteIdentifySources();

            uint count = 0;
            int p = 0;
            IntPtr p_sources = IntPtr.Zero;

            if (_NdiFind != IntPtr.Zero)
            {
                // The sources come back as an array of structs, so each one is read at offset i
                // times the struct size.
                p = Marshal.SizeOf(typeof(ZennoNia.NDIlib.source_t));
                p_sources = ZennoNia.NDIlib.find_get_current_sources(_NdiFind, ref count);
            }
            if (count > 0)
            {

                if (standalone == false)
                    menu.Items.Add(new Separator());
                List<string> addedmenus = new List<string>();
                for (uint i = 0; i < count; i++)
                {
                    // source names look like "HOST (channel)"; one entry per host is enough
                    string sorcename = Utf8.Utf8ToString(((ZennoNia.NDIlib.source_t)Marshal.PtrToStructure(IntPtr.Add(p_sources, (int)(i * p)), typeof(ZennoNia.NDIlib.source_t))).p_ndi_name, null);

                    // A name without " (" or starting with it is skipped. Example: "HOST (Cam 1)"
                    // and "HOST (Cam 2)" give one "HOST" item.
                    int endofname = sorcename.IndexOf(" (");
                    if (endofname > 0)
                    {
                        string anend = sorcename.Substring(0, endofname);
                        if (!addedmenus.Contains(anend))
                        {
                            addedmenus.Add(anend);
                            MenuItem item = new MenuItem();
                            item.Header = anend;
                            item.Tag = null;
                            item.Click += new RoutedEventHandler(OnFileRender);
                            menu.Items.Add(item);
                        }
                    }
                }
                return;
            }
            else
            {
                // Standalone with no sources shows a disabled notice. A hosted run keeps just the
                // local item.
                if (standalone)
                {
                    {
                        MenuItem noItemsMenu = new MenuItem();
                        noItemsMenu.Header = LocalizedString.GetStringResource("NoRemoteSystemsFound");
                        noItemsMenu.IsEnabled = false;
                        menu.Items.Add(noItemsMenu);
                    }
                }

            }

        }

        /// <summary>
        /// Export is refused in unregistered, non-developer mode. A pending change may be saved first,
        /// and dismissing that prompt cancels the export.
        /// </summary>
        private void OnFileRender(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            if (item == null) return;

            if (!FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsDeveloperMode() && !FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered())
            {
                OKDialog okdialog = new OKDialog();
                okdialog.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
                okdialog.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
                okdialog.Owner = this;
                okdialog.ShowDialog();
                return;
            }

            if (ProjectChanged)
            {
                SaveCheckDialog sc = new SaveCheckDialog();
                sc.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                bool? result = sc.ShowDialog();

                if (result != true)
                    return;

                if (sc.DoSave)
                {
                    FileSaveProject(false);
                }
            }
            // The menu item decides the export target. Null Tag means the remote host's LiveSets
            // share.
            remoteExportLoc = string.Empty;
            if (item.Tag == null)
            {
                Mouse.OverrideCursor = Cursors.Wait; //started off with a spinner
                OKDialog okdialog = new OKDialog();
                okdialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                okdialog.Dialog_Title.Content = LocalizedString.GetStringResource("ContactingRemoteMachine");
                okdialog.Dialog_Message.Text = LocalizedString.GetStringResource("PleaseWaitEllipsis");
                okdialog.Button_1.Visibility = Visibility.Collapsed;
                okdialog.ShowActivated = true;
                okdialog.Owner = this;
                okdialog.Show();

                string projdir = System.IO.Path.GetDirectoryName(ProjectName);
                // Only the project's folder name is kept. Example: C:\P\Set\x.lsproj gives "Set".
                projdir = System.IO.Path.GetFileName(projdir);

                // Example: host STUDIO1 gives \\STUDIO1\LiveSets, and then
                // \\STUDIO1\LiveSets\User\Set\ is created if missing. A missing share or a create
                // error aborts with a communication error.
                remoteExportLoc = @"\\" + item.Header + @"\LiveSets";
                bool errored = false;
                try
                {
                    if (Directory.Exists(remoteExportLoc))
                    {
                        remoteExportLoc = remoteExportLoc + @"\User\" + projdir + @"\";
                        if (!Directory.Exists(remoteExportLoc))
                        {
                            try
                            {
                                Directory.CreateDirectory(remoteExportLoc);
                            }
                            catch
                            {
                                errored = true;
                            }
                        }
                    }
                    else
                    {
                        errored = true;
                    }
                }
                catch
                {
                    errored = true;
                }
                if (errored)
                {
                    okdialog.Close();
                    Mouse.OverrideCursor = null;
                    remoteExportLoc = string.Empty;
                    OKDialog dialog = new OKDialog();
                    dialog.Owner = this;
                    dialog.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                    dialog.Dialog_Message.Text = LocalizedString.GetStringResource("CommunicationFailurePeriod");
                    dialog.ShowDialog();
                    return;
                }
                else
                {
                    okdialog.Close();
                    Mouse.OverrideCursor = null;
                }
            }
            else if (this.standalone == false)
            {
                // A hosted local export goes to the first Media shortcut folder under
                // User\<project name>.
                string root = System.IO.Path.Combine(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.Media), @"User\");
                string name = System.IO.Path.GetFileNameWithoutExtension(ProjectName);
                remoteExportLoc = System.IO.Path.Combine(root, name);
                System.IO.Directory.CreateDirectory(remoteExportLoc);
            }


            // m_savedangle is remembered for the final reselect. The chain starts at angle 0, and
            // input is disabled until it ends.
            m_savedangle = SelectedAngle;
            m_currentangle = 0;
            this.IsHitTestVisible = false;
            this.Focusable = false;



            // No angles: an error is shown and input is re-enabled.
            if (MainPreview.NumAngles() < 1)
            {
                OKDialog question = new OKDialog();
                question.Owner = this;
                question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                question.Dialog_Message.Text = LocalizedString.GetStringResource("NoProjectLoadedPeriod");
                question.ShowDialog();

                this.IsHitTestVisible = true;
                this.Focusable = true;
                MainPreview.RequestRefresh();
                this.Focus();
                return;
            }
            else if (MainPreview.NumAngles() == 1)
            {
                OpenProgress("Exporting LiveSet", "Creating angle", true, false);
            }
            else
            {
                OpenProgress("Exporting LiveSet", "Creating \"" + MainPreview.Angle(0).Alias + "\" angle", true, false);
            }


            exportinprogress = true;



            // The first export starts on the dispatcher after a 200 ms delay from a background
            // thread, so the progress window can appear first.
            new Thread(() =>
            {

                Thread.Sleep(200);
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
                {
                    MainPreview.ExportLiveSet(0, remoteExportLoc);


                });
            })
            { IsBackground = true }.Start();

        }

        /// <summary>
        /// Collects installer settings, saves the project and exports every angle. MakeInstaller
        /// sends the end of the chain to CompileInstaller.
        /// </summary>
        private void OnCreateInstaller(object sender, RoutedEventArgs e)
        {

            if (!FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsDeveloperMode() && !FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered())
            {
                OKDialog okdialog = new OKDialog();
                okdialog.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
                okdialog.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
                okdialog.Owner = this;
                okdialog.ShowDialog();
                return;
            }
            if (MainPreview.NumAngles() < 1)
            {
                OKDialog question = new OKDialog();
                question.Owner = this;
                question.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
                question.Dialog_Message.Text = LocalizedString.GetStringResource("NoProjectLoadedPeriod");
                question.ShowDialog();

                this.IsHitTestVisible = true;
                this.Focusable = true;
                MainPreview.RequestRefresh();
                this.Focus();
                return;
            }
            if (!CheckForSave())
                return;
            remoteExportLoc = string.Empty;

            Installer temp = new Installer();
            temp.Owner = this;
            temp.LastInstallerDir = LastInstallerDir;
            temp.InstallerEffectName = System.IO.Path.GetFileNameWithoutExtension(ProjectName);
            temp.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            temp.ShowInTaskbar = false;
            temp.ShowDialog();

            // Cancelling the Installer dialog stops before anything is exported.
            if (temp.DialogResult != true)
                return;

            MakeInstaller = true;
            LastInstallerDir = temp.LastInstallerDir;

            tempdir = temp.tempdir;
            outputname = temp.outputname;
            outputdirectory = temp.outputdirectory;

            // The project is saved under its current name first. The save result is not checked
            // before export.
            FileSaveProject(false);

            m_savedangle = SelectedAngle;
            m_currentangle = 0;

            if (MainPreview.NumAngles() == 1)
            {
                OpenProgress("Exporting LiveSet", "Creating angle", true, false);
            }
            else
            {
                OpenProgress("Exporting LiveSet", "Creating \"" + MainPreview.Angle(0).DisplayName + "\" angle", true, false);
            }

            exportinprogress = true;

            // Called on the UI thread, so the first angle's export starts at once.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                MainPreview.ExportLiveSet(0, remoteExportLoc);
            });
        }

        /// <summary>
        /// Same registration and save checks as OnCreateInstaller, without the angle check. Returns
        /// the installer's temp folder, or null if refused or cancelled.
        /// </summary>
        public string OpenInstallDialog(string projectName)
        {
            if (!FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsDeveloperMode() && !FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject().IsRegistered())
            {
                OKDialog okdialog = new OKDialog();
                okdialog.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
                okdialog.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
                okdialog.Owner = this;
                okdialog.ShowDialog();
                return null;
            }
            if (!CheckForSave())
                return null;
            remoteExportLoc = string.Empty;

            Installer temp = new Installer();
            temp.Owner = this;
            temp.LastInstallerDir = LastInstallerDir;
            temp.InstallerEffectName = System.IO.Path.GetFileNameWithoutExtension(projectName);
            temp.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            temp.ShowInTaskbar = false;
            temp.ShowDialog();

            if (temp.DialogResult != true)
                return null;

            LastInstallerDir = temp.LastInstallerDir;

            tempdir = temp.tempdir;
            outputname = temp.outputname;
            outputdirectory = temp.outputdirectory;

            return tempdir;
        }

        /// <summary>
        /// Uses Invoke so it can be called from the compiler's exit callback, which runs on a
        /// thread-pool thread. It clears MakeInstaller and closes the progress.
        /// </summary>
        private void ShowInstallerError()
        {
            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                MakeInstaller = false;
                CloseProgressThread();
                Mouse.OverrideCursor = null;
                Mouse.OverrideCursor = null;
                OKDialog dialog = new OKDialog();
                dialog.Dialog_Title.Content = LocalizedString.GetStringResource("CreationFailed");
                dialog.Dialog_Message.Text = LocalizedString.GetStringResource("WereSorryCommaEhPeriodAnUnrecognizedErrorConditionPreventedTheInstallerFromBeingCreatedPeriod");
                dialog.Owner = this;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dialog.ShowDialog();
            });
        }

        /// <summary>
        /// Packages one exported effect into tempdir\Effect\ and compiles the install script on a
        /// background thread.
        /// </summary>
        public void CreateEffectInstaller(String srcEffect)
        {
            CompilerProcess = null;
            exportinprogress = false;

            if (string.IsNullOrEmpty(tempdir))
            {
                ShowInstallerError();
                return;
            }

            string installscript = tempdir + "\\InstallScript.iss";
            if (!File.Exists(installscript))
            {
                ShowInstallerError();
                return;
            }

            string srcdir = System.IO.Path.GetDirectoryName(srcEffect);

            string destdir = tempdir + "\\Effect\\";

            try
            {
                if (!Directory.Exists(destdir))
                {
                    Directory.CreateDirectory(destdir);
                }
            }
            catch
            {
                ShowInstallerError();
                return;
            }

            string effectname = System.IO.Path.GetFileNameWithoutExtension(srcEffect);

            string srcImg = System.IO.Path.ChangeExtension(srcEffect, ".png");

            string effectdir = System.IO.Path.Combine(srcdir, effectname);
            string effectoutdir = System.IO.Path.Combine(destdir, effectname);

            try
            {
                // Example: C:\Out\Wide.liveset copies to Effect\Wide.liveset, along with Wide.png
                // and every file of C:\Out\Wide\. The first two copies do not overwrite, so an
                // existing file ends in the error dialog.
                File.Copy(srcEffect, destdir + effectname + ".liveset");
                File.Copy(srcImg, destdir + effectname + ".png");

                if (!Directory.Exists(effectoutdir))
                {
                    Directory.CreateDirectory(effectoutdir);
                }

                string[] images = Directory.GetFiles(effectdir);
                foreach (string srcimg in images)
                {
                    string filename = System.IO.Path.GetFileName(srcimg);
                    string newfileloc = System.IO.Path.Combine(effectoutdir, filename);
                    File.Copy(srcimg, newfileloc, true);
                }
            }
            catch
            {
                ShowInstallerError();
                return;
            }




            // The compiler is looked for under the application folder in Inno Setup\ISCC.exe, then
            // in Extras\Inno Setup 5\ISCC.exe. If neither exists, the error dialog is shown.
            string basedir = "C:\\";
            DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (d != null)
                basedir = d.FullName + "\\";

            string executable = System.IO.Path.Combine(basedir, "Inno Setup\\ISCC.exe");
            if (!File.Exists(executable))
                executable = System.IO.Path.Combine(basedir, "Extras\\Inno Setup 5\\ISCC.exe");

            if (!File.Exists(executable))
            {
                ShowInstallerError();
                return;
            }


            String fullargs = " \"" + installscript + "\"";
            
            // The compiler runs without a window on a background thread, and
            // CompilerProcess_Exited reports the outcome.
            new Thread(() =>
            {
                CompilerProcess = new System.Diagnostics.Process();
                CompilerProcess.StartInfo.Arguments = fullargs;
                CompilerProcess.StartInfo.FileName = executable;
                CompilerProcess.StartInfo.UseShellExecute = false;

                CompilerProcess.StartInfo.RedirectStandardOutput = false;
                CompilerProcess.StartInfo.RedirectStandardError = false;
                CompilerProcess.StartInfo.CreateNoWindow = true;
                CompilerProcess.Exited += new EventHandler(CompilerProcess_Exited);
                CompilerProcess.EnableRaisingEvents = true;

                CompilerProcess.Start();
                CompilerProcess.WaitForExit();
            })
            { IsBackground = true }.Start();

        }

        /// <summary>
        /// Called when the last angle's export completes with MakeInstaller set. It copies each
        /// angle's files from beside the project into tempdir\Effect and starts the compiler.
        /// </summary>
        private void CompileInstaller()
        {
            CompilerProcess = null;
            exportinprogress = false;

            if (tempdir == null || tempdir == string.Empty)
            {
                ShowInstallerError();
                return;
            }

            string installscript = tempdir + "\\InstallScript.iss";
            if (!File.Exists(installscript))
            {
                ShowInstallerError();
                return;
            }

            string srcdir = System.IO.Path.GetDirectoryName(ProjectName);

            string destdir = tempdir + "\\Effect";
            try
            {
                if (!Directory.Exists(destdir))
                {
                    Directory.CreateDirectory(destdir);
                }
            }
            catch
            {
                ShowInstallerError();
                return;
            }

            string efectnameonly = System.IO.Path.GetFileNameWithoutExtension(ProjectName);
            try
            {
                for (int d = 0; d < MainPreview.NumAngles(); d++)
                {
                    VSEAngle thisangle = MainPreview.Angle(d) as VSEAngle;
                    if (thisangle != null)
                    {
                        // Files are named after each angle's alias, or after the project name when
                        // there is a single angle. Example: C:\P\Set.lsproj with angles Wide and
                        // Close copies C:\P\Wide.LiveSet, Wide.png and C:\P\Wide\* into Effect.
                        string shortname = "\\" + thisangle.Alias;
                        if (MainPreview.NumAngles() == 1)
                            shortname = "\\" + efectnameonly;
                        string angle = shortname + ".LiveSet";
                        string pngfile = shortname + ".png";
                        File.Copy(srcdir + angle, destdir + angle);
                        File.Copy(srcdir + pngfile, destdir + pngfile);

                        if (!Directory.Exists(destdir + shortname))
                        {
                            Directory.CreateDirectory(destdir + shortname);
                        }

                        string[] images = Directory.GetFiles(srcdir + shortname);
                        foreach (string srcimg in images)
                        {
                            string filename = System.IO.Path.GetFileName(srcimg);
                            string newfileloc = System.IO.Path.Combine(destdir + shortname, filename);
                            File.Copy(srcimg, newfileloc, true);
                        }
                    }
                }
            }
            catch
            {
                ShowInstallerError();
                return;
            }

            string basedir = "C:\\";
            DirectoryInfo d2 = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            if (d2 != null)
                basedir = d2.FullName + "\\";

            string executable = System.IO.Path.Combine(basedir, "Inno Setup\\ISCC.exe");
            if (!System.IO.File.Exists(executable))
                executable = System.IO.Path.Combine(basedir, "Extras\\Inno Setup 5\\ISCC.exe");

            if (!System.IO.File.Exists(executable))
            {
                ShowInstallerError();
                return;
            }


            String fullargs = " \"" + installscript + "\"";

            // Thumbs are cleared now so the later reselect in CompilerProcess_Exited is not
            // skipped.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                foreach (AngleThumb thumb in AnglesBin_stack.Children)
                {
                    thumb.Selected = false;
                }
            });
            new Thread(() =>
            {
                CompilerProcess = new System.Diagnostics.Process();
                CompilerProcess.StartInfo.Arguments = fullargs;
                CompilerProcess.StartInfo.FileName = executable;
                CompilerProcess.StartInfo.UseShellExecute = false;

                CompilerProcess.StartInfo.RedirectStandardOutput = false;
                CompilerProcess.StartInfo.RedirectStandardError = false;
                CompilerProcess.StartInfo.CreateNoWindow = true;
                CompilerProcess.Exited += new EventHandler(CompilerProcess_Exited);
                CompilerProcess.EnableRaisingEvents = true;

                CompilerProcess.Start();
                CompilerProcess.WaitForExit();
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread when the compiler exits. The UI work is marshalled to the
        /// dispatcher.
        /// </summary>
        void CompilerProcess_Exited(object sender, EventArgs e)
        {
            bool error = false;
            Process proc = sender as Process;
            if (proc != null)
            {
                try
                {
                    // A non-zero exit code means failure. If reading the code throws, the result
                    // counts as success.
                    error = (proc.ExitCode != 0);
                }
                catch
                {

                }
            }

            Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate()
            {
                if (error)
                    ShowInstallerError();
                MakeInstaller = false;

                // Success or failure, the chain is closed: recent list updated, saved angle
                // reselected, progress closed, compilers freed, cursor restored.
                AddMRUproject(ProjectName);
                if (AnglesBin_stack != null)
                {
                    if (AnglesBin_stack.Children.Count > 0)
                    {
                        foreach (AngleThumb thumb in AnglesBin_stack.Children)
                        {
                            thumb.Selected = false;
                        }
                        RoutedEventArgs dummy = new RoutedEventArgs();
                        AngleSelected(AnglesBin_stack.Children[m_savedangle], dummy);
                    }
                }
                CloseProgressThread();
                exportinprogress = false;
                MainPreview.FreeCompilers();
                Mouse.OverrideCursor = null;
            });
        }

        private Window m_BrowserPopup;

        #endregion

        /// <summary>
        /// Shares m_BrowserPopup with the update page, so opening one replaces the other's address
        /// in an active window.
        /// </summary>
        private void OnBuyClicked(object sender, RoutedEventArgs e)
        {
            if (m_BrowserPopup == null || !m_BrowserPopup.IsActive)
            {
                m_BrowserPopup = new Components.UI.WindowedControls.Browser_Dialog();
                m_BrowserPopup.Title = LocalizedString.GetStringResource("BuyVirtualSetEditorAscii8482");
                m_BrowserPopup.Topmost = false;
                ((Components.UI.WindowedControls.Browser_Dialog)m_BrowserPopup as Components.UI.WindowedControls.Browser_Dialog).Width = 800;
                ((Components.UI.WindowedControls.Browser_Dialog)m_BrowserPopup as Components.UI.WindowedControls.Browser_Dialog).Height = 900;
            }

            ((m_BrowserPopup as Components.UI.WindowedControls.Browser_Dialog) as Components.UI.WindowedControls.Browser_Dialog).SetBrowserSource(new Uri("http://shop.vendor.example/vse"));

            m_BrowserPopup.Show();
        }

        private void OnMinimizeClicked(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Mirrors the preview's animation state into the preset combo on the UI thread.
        /// </summary>
        private void OnAnimatingChanged(object sender, EventArgs e)
        {
            if (this.MainPreview == null)
                return;

            Framework.UI.NetUtilities.BeginInvokeIfNecessary((Action)delegate()
            {

                if (this.MainPreview.IsAnimating())
                {
                    _liveSetsCombo.IsAnimating = true;
                }
                else
                {
                    _liveSetsCombo.IsAnimating = false;
                }
            });
        }


        /// <summary>
        /// A null flare file does nothing. Otherwise a new flare goes at the end of the current
        /// angle's list. Example: with 2 flares it gets index 2 and the name "Flare (3)".
        /// </summary>
        private void AddFlare(FlareFile flareFile)
        {
            VSEAngle currentAngle = this.MainPreview.CurrentAngle();
            if (flareFile != null && currentAngle != null)
            {
                Components.LiveSet.Preview.CLR.FlareLayer temp = new Components.LiveSet.Preview.CLR.FlareLayer();
                temp.Index = currentAngle.LensFlares.Count;
                temp.DisplayName = String.Format("Flare ({0})", temp.Index + 1);
                temp.Enabled = true;
                currentAngle.LensFlares.Add(temp);
                FlareControl flarelayer = new FlareControl();
                flarelayer.FlaresLocation = m_flaresDir;
                flarelayer.SetLayer(temp, MRUflares, new RoutedEventHandler(this.HideGroupEvent), new EventHandler(this.RemoveFlareEvent), new EventHandler(this.FlareCloneEvent));
                flarelayer.TargetUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                flarelayer.SourceUpdated += new EventHandler<DataTransferEventArgs>(LayerChanged);
                FlareStack.Children.Add(flarelayer);
                flarelayer.FlareStyle = flareFile;
                flarelayer.Expand(true);
            }
        }

        /// <summary>
        /// Standalone runs pick a .flare file from the flares folder. Hosted runs use the Effect
        /// browser. A file that fails to load as a flare adds nothing, and only loaded files go to
        /// the recent flares.
        /// </summary>
        private void OnAddFlareClicked(object sender, RoutedEventArgs e)
        {

            if (standalone)
            {

                string filter = "VSE Lens Flare|*.flare";

                Action<List<string>> theCallback = delegate(List<string> openfiles)
                {
                    FlareFile tryflare = null;
                    if (openfiles.Count > 0)
                    {
                        try
                        {
                            tryflare = new FlareFile(openfiles.First());
                            this.AddMRUflare(openfiles.First());
                        }
                        catch
                        {
                            tryflare = null;
                        }
                    }
                    Mouse.OverrideCursor = null;
                    this.AddFlare(tryflare);
                };
                Win32OpenFileDialogUtil.ShowOpenFileDialog("Select Lens Flare", m_flaresDir, filter, false, theCallback, null, null);
            }
            else
            {
                FlareFile tryflare = null;
                // Only the first selected file is tried. Both paths of the loop body break after
                // it.
                foreach (string file in FileBrowserHelper.XDFileBrowserController.StartFileBrowser(this, SelectionMode.Single, DirectoryProperties.ShortcutType.Effect, DirectoryProperties.ShortcutType.Effect))
                {
                    try
                    {
                        tryflare = new FlareFile(file);
                        this.AddMRUflare(file);
                        break;
                    }
                    catch
                    {
                        tryflare = null;
                    }
                    break;
                }
                Mouse.OverrideCursor = null;
                this.AddFlare(tryflare);
            }
        }

        /// <summary>
        /// Creates the NDI finder once, with no group filter and local sources excluded.
        /// </summary>
        private void InitRemoteIdentifySources()
        {
            if (_NdiFind == IntPtr.Zero)
            {
                ZennoNia.NDIlib.find_create_t findSettings = new ZennoNia.NDIlib.find_create_t
                {
                    p_groups = IntPtr.Zero,
                    show_local_sources = false
                };
                _NdiFind = ZennoNia.NDIlib.find_create_v2(ref findSettings);
            }
        }

        /// <summary>
        /// Laid out in declaration order like the Win32 WINDOWPOS record.
        /// </summary>
        internal struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int flags;
        }

        /// <summary>
        /// Overlays a 64-bit value with two 16-bit views at byte offsets 0 and 2. On little-endian
        /// x86 and x64, Low is bits 0–15 and High is bits 16–31, the wheel delta of WM_MOUSEWHEEL.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct WParamUnion
        {
            [FieldOffset(0)]
            public long Number;
            [FieldOffset(0)]
            public short Low;
            [FieldOffset(2)]
            public short High;
        }
    }
}
