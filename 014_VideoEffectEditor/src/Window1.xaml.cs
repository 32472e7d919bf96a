/*
 * Main editor window of a WPF tool that builds a transition or frame-buffer animation effect. The
 * effect is made from an overlay sequence, an optional matte or warp sequence, and optional
 * forward and reverse audio tracks; the window previews it through a PreviewDevice and saves it as
 * an XML .aseproj project. Startup reads the command line or an embedded config to set standalone
 * mode and the visible features, and Loaded creates the preview and restores saved settings.
 * Sequence loads run on a worker task and report back through the dispatcher; during a project
 * open, EndLoadSequence starts the overlay load after the matte has loaded. AttachUI is the shared
 * refresh that recomputes duration, slider range, layer order and the GPU memory estimate. Export
 * and installer creation check the project, save it, write a temporary XML description and pass it
 * to CompileTask, whose completion can then run an installer script compiler.
 */
using FrameWork.Versions.Base.CLR;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.WindowedControls;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Utilities.VideoEffect.Compiler.CLR;

namespace Video_Effect_Editor
{
	/// <summary>
	/// Interaction logic for Window1.xaml
	/// </summary>
	public partial class Window1 : Window
	{
		/// <summary>
		/// Settings section name used by GetSavedString and SetSavedString, so the MRU lists, last
		/// folders, transition type, frame rate and fielding all live under this one group.
		/// </summary>
		private const string MODULESETTINGS = "ASC3_Settings";

		/// <summary>
		/// Denominator of GPUpercentage in AttachUI: the estimated buffer bytes divided by this
		/// give the gauge fraction, so 1.0 means the estimate equals this budget.
		/// </summary>
		private const int MAXGPUMEM = 268435456;		// (256 MB * 1024 * 1024)) = 268435456;
		private const int RECGPUMEM = 209715200;        // (200 MB * 1024 * 1024)) = 209715200;

		/// <summary>
		/// Caps used by the AddMRU methods; once a list grows past its cap, entries are removed
		/// from the end (the oldest) until it fits.
		/// </summary>
		private const int MAXMRUmatteimages = 6;
		private const int MAXMRUovlimages = 6;
		private const int MAXMRUprojects = 6;
		private const int MAXMRUaudio = 6;

		#region Static Directory Members

		/// <summary>
		/// Static initializers run in textual order, so m_contentDir must stay above the two
		/// sample-folder fields derived from it; all three are lower-cased. ParseCmdArgs can
		/// replace all three for certain product names.
		/// </summary>
		private static string m_contentDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Content\\").ToLower();
		private static string m_defaultProjectDir = Path.Combine(m_contentDir, "Samples\\").ToLower();
		private static string m_defaultFileDir = Path.Combine(m_contentDir, "Samples\\").ToLower();
		/// <summary>
		/// Folders the open dialogs start in. The constructor restores them from settings, falling
		/// back to the sample folder when a stored one is empty or gone, and OnClosing writes them
		/// back.
		/// </summary>
		private string m_lastProjecDir = string.Empty;
		private string m_LastFileDir = string.Empty;

		#endregion Static Directory Members

		#region Public MRU (Most Recently Used File) Members

		/// <summary>
		/// Recent-file lists, newest first, that feed the Recent submenus; filled from settings in
		/// the constructor and stored by index in OnClosing.
		/// </summary>
		public ObservableCollection<string> MRUovlimages = new ObservableCollection<string>();
		public ObservableCollection<string> MRUmatteimages = new ObservableCollection<string>();
		public ObservableCollection<string> MRUprojects = new ObservableCollection<string>();
		public ObservableCollection<string> MRUaudio = new ObservableCollection<string>();

		#endregion Public MRU (Most Recently Used File) Members

		#region Dependency Properties

		/// <summary>
		/// Estimated share of MAXGPUMEM the effect needs, recomputed by AttachUI; it places the
		/// memory gauge and is checked before exporting or building an installer.
		/// </summary>
		public static readonly DependencyProperty GPUpercentageProperty = DependencyProperty.Register("GPUpercentage", typeof(double),
			typeof(Window1), new PropertyMetadata((double)0));
		public double GPUpercentage
		{
			get { return (double)GetValue(GPUpercentageProperty); }
			set { SetValue(GPUpercentageProperty, value); }
		}

		/// <summary>
		/// The numeric order matters: TransitionTypeCombo.SelectedIndex is set from
		/// (int)TransitionType, and project files store this value as an int, which LoadProject
		/// remaps from older numberings.
		/// </summary>
		public enum eTransType { Wipe, WarpA, WarpB, WarpAB, Anim };
		/// <summary>
		/// Setting this property does not refresh the preview by itself; BlackFade_Completed sets
		/// it and then calls AttachUI, which passes it to the preview through SetType.
		/// </summary>
		public static readonly DependencyProperty TransitionTypeProperty = DependencyProperty.Register("TransitionType", typeof(eTransType),
			typeof(Window1), new PropertyMetadata(eTransType.Wipe));

		public eTransType TransitionType
		{
			get { return (eTransType)GetValue(TransitionTypeProperty); }
			set { SetValue(TransitionTypeProperty, value); }
		}

		/// <summary>
		/// Holds the full path of the current project file, or the localized Untitled text for a
		/// new one; SaveProject and MakeInstaller_Click compare against that text to decide whether
		/// a save location must be asked for.
		/// </summary>
		public static readonly DependencyProperty EffectNameProperty = DependencyProperty.Register("EffectName", typeof(string),
			typeof(Window1), new PropertyMetadata(LocalizedString.GetStringResource("Untitled")));
		public string EffectName
		{
			get { return (string)GetValue(EffectNameProperty); }
			set { SetValue(EffectNameProperty, value); }
		}

		/// <summary>
		/// Chooses the resolution cap for the memory estimate in AttachUI: 2 caps at 1920x1080, 1
		/// at 1280x720, and other values at 720x576 or 720x480 depending on frame rate. It is also
		/// passed to WriteXML when compiling.
		/// </summary>
		public static readonly DependencyProperty QualityProperty = DependencyProperty.Register("Quality", typeof(int),
			typeof(Window1), new PropertyMetadata(1));

		public int Quality
		{
			get { return (int)GetValue(QualityProperty); }
			set { SetValue(QualityProperty, value); }
		}

		/// <summary>
		/// Frames per second as a double, used to turn frame counts into seconds for Duration and
		/// CutFrameTC; the exact rational rate is sent to the preview separately as numerator and
		/// denominator.
		/// </summary>
		public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double),
			typeof(Window1), new PropertyMetadata(29.97));
		public double FrameRate
		{
			get { return (double)GetValue(FrameRateProperty); }
			set { SetValue(FrameRateProperty, value); }
		}

		/// <summary>
		/// Effect length in seconds, computed by AttachUI as frame count over FrameRate and checked
		/// against a 15 second limit for effects that are not animations.
		/// </summary>
		public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(double),
			typeof(Window1), new PropertyMetadata(1.0));
		public double Duration
		{
			get { return (double)GetValue(DurationProperty); }
			set { SetValue(DurationProperty, value); }
		}

		/// <summary>
		/// Interlace flag; its callback sends it to the preview, redraws the current frame unless a
		/// project is loading, and stores it in settings.
		/// </summary>
		public static readonly DependencyProperty FieldedProperty = DependencyProperty.Register("Fielded", typeof(bool),
			typeof(Window1), new PropertyMetadata(false, new PropertyChangedCallback(FieldingChangedCallback)));
		public bool Fielded
		{
			get { return (bool)GetValue(FieldedProperty); }
			set { SetValue(FieldedProperty, value); }
		}

		/// <summary>
		/// Preview playback mode; its callback also selects the matching combo item, so the combo
		/// and the property follow each other in both directions.
		/// </summary>
		public static readonly DependencyProperty PlayModeProperty = DependencyProperty.Register("PlayMode", typeof(PreviewDevice.e_playback_type),
			typeof(Window1), new UIPropertyMetadata(PreviewDevice.e_playback_type.loop, new PropertyChangedCallback(OnPlayModeChanged)));
		public PreviewDevice.e_playback_type PlayMode
		{
			get { return (PreviewDevice.e_playback_type)GetValue(PlayModeProperty); }
			set { SetValue(PlayModeProperty, value); }
		}

		/// <summary>
		/// Current scrub frame; each change redraws that frame in the preview unless a project is
		/// still loading.
		/// </summary>
		public static readonly DependencyProperty SliderPositionProperty = DependencyProperty.Register("SliderPosition", typeof(int),
			typeof(Window1), new PropertyMetadata(0, new PropertyChangedCallback(SliderChangedCallback)));
		public int SliderPosition
		{
			get { return (int)GetValue(SliderPositionProperty); }
			set { SetValue(SliderPositionProperty, value); }
		}

		/// <summary>
		/// Path of the overlay sequence; LoadSequence sets it, LoadProject can resolve it against
		/// the project folder, and SaveProject writes it back.
		/// </summary>
		public static readonly DependencyProperty OverlayFileProperty = DependencyProperty.Register("OverlayFile", typeof(string),
			typeof(Window1), new PropertyMetadata(""));
		public string OverlayFile
		{
			get { return (string)GetValue(OverlayFileProperty); }
			set { SetValue(OverlayFileProperty, value); }
		}

		/// <summary>
		/// Path of the matte or warp sequence, handled the same way as OverlayFile.
		/// </summary>
		public static readonly DependencyProperty MatteFileProperty = DependencyProperty.Register("MatteFile", typeof(string),
			typeof(Window1), new PropertyMetadata(""));
		public string MatteFile
		{
			get { return (string)GetValue(MatteFileProperty); }
			set { SetValue(MatteFileProperty, value); }
		}

		/// <summary>
		/// Frame where the wipe cuts from A to B. It and CutFrameTC update each other through their
		/// callbacks; the initial -1 means no cut yet, and Loaded sets it to 1.
		/// </summary>
		public static readonly DependencyProperty CutFrameProperty = DependencyProperty.Register("CutFrame", typeof(int),
			typeof(Window1), new PropertyMetadata(-1, new PropertyChangedCallback(CutFrameChangedCallback)));
		public int CutFrame
		{
			get { return (int)GetValue(CutFrameProperty); }
			set { SetValue(CutFrameProperty, value); }
		}

		/// <summary>
		/// Cut point in seconds, kept equal to CutFrame divided by FrameRate; setting it rounds
		/// back to the nearest frame in CutFrameTCChangedCallback.
		/// </summary>
		public static readonly DependencyProperty CutFrameTCProperty = DependencyProperty.Register("CutFrameTC", typeof(double),
			typeof(Window1), new PropertyMetadata(-1.0, new PropertyChangedCallback(CutFrameTCChangedCallback)));
		public double CutFrameTC
		{
			get { return (double)GetValue(CutFrameTCProperty); }
			set { SetValue(CutFrameTCProperty, value); }
		}

		/// <summary>
		/// Forward audio track path, empty for none; MakeInstaller_Click and OnExport refuse to
		/// continue when it is set but the file no longer exists.
		/// </summary>
		public static readonly DependencyProperty AudioFileProperty = DependencyProperty.Register("AudioFile", typeof(string),
			typeof(Window1), new PropertyMetadata(""));
		public string AudioFile
		{
			get { return (string)GetValue(AudioFileProperty); }
			set { SetValue(AudioFileProperty, value); }
		}

		/// <summary>
		/// Reverse audio track path, handled like AudioFile but sent to the preview with
		/// SetRevAudioTrack.
		/// </summary>
		public static readonly DependencyProperty RevAudioFileProperty = DependencyProperty.Register("RevAudioFile", typeof(string),
			typeof(Window1), new PropertyMetadata(""));
		public string RevAudioFile
		{
			get { return (string)GetValue(RevAudioFileProperty); }
			set { SetValue(RevAudioFileProperty, value); }
		}
		#endregion Dependency Properties

		#region Private Members
		/// <summary>
		/// Created in MainWindow_Loaded, so the property callbacks, AttachUI and
		/// FrameRate_Combo_SelectionChanged test it for null first.
		/// </summary>
		private PreviewDevice m_preview;

		/// <summary>
		/// True when no external product config was given or a project file was passed on the
		/// command line; it controls the minimize button, the window hook, help paths, PDF handling
		/// and the export targets offered.
		/// </summary>
		private bool standalone;
		/// <summary>
		/// Set by CheckHlc from an uninstall registry entry; it adds the local export target in
		/// standalone mode and chooses the common data folders in OnExport.
		/// </summary>
		private bool _isHlc = false;
		/// <summary>
		/// Set in ParseCmdArgs; TypeCombo_SelectionChanged shows the audio grid again for
		/// non-animation types only when this is true.
		/// </summary>
		private bool useAudioControls = false;

		/// <summary>
		/// Whether the matte or warp sequence and the overlay take part in the effect; AttachUI
		/// reads both for frame counts, layers, info boxes and the memory estimate, and they are
		/// mirrored into m_preview.
		/// </summary>
		public bool UseMatte = false;
		public bool UseOverlay = false;

		/// <summary>
		/// Progress window shared by sequence loading and effect compiling; the code that finishes
		/// closes it, sets it to null and re-enables the window.
		/// </summary>
		private ProgressDialog progressdialog;
		/// <summary>
		/// Thumbnail shown in ThumbnailRect and saved as the project PNG; SetDefaultIcon,
		/// UpdateIcon and the project loaders draw into it at ThumbSizeX by ThumbSizeY.
		/// </summary>
		public RenderTargetBitmap IconImageRTB = new RenderTargetBitmap(ThumbSizeX, ThumbSizeY, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);

		/// <summary>
		/// Transition type picked in the combo but not yet applied; TypeCombo_SelectionChanged sets
		/// it and starts the fade to black, and BlackFade_Completed copies it into TransitionType.
		/// </summary>
		private eTransType? newpreview = null;

		private About_Dialog m_AboutPopup = null;
		/// <summary>
		/// Insert-after values for SetWindowPos; OpenPDFWindow uses HWND_TOPMOST to raise the
		/// documentation window.
		/// </summary>
		public const int HWND_TOP = 0;
		public const int HWND_BOTTOM = 1;
		public const int HWND_TOPMOST = -1;
		public const int HWND_NOTOPMOST = -2;

		/// <summary>
		/// SetWindowPos flags; passing NOMOVE and NOSIZE makes the call change only the z-order.
		/// </summary>
		private const uint SWP_NOSIZE = 0x1;
		private const uint SWP_NOMOVE = 0x2;
		private const uint SWP_NOACTIVATE = 0x0010;

		/// <summary>
		/// Win32 imports for the common documents folder and for finding, focusing and raising the
		/// documentation window.
		/// </summary>
		[DllImport("shell32.dll", EntryPoint = "SHGetFolderPath")]
		private static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, uint dwFlags, [Out]StringBuilder pszPath);
		[DllImport("user32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Auto)]
		private static extern IntPtr FindWindow(IntPtr strClassName, string strWindowName);
		[DllImport("user32", EntryPoint = "SetWindowPos")]
		private static extern int SetWindowPos(IntPtr hWnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint wFlags);

		[DllImport("user32.dll", EntryPoint = "SetFocus")]
		private static extern IntPtr SetFocus(IntPtr hWnd);

		/// <summary>
		/// Purchase browser window, reused by OnBuyClicked while it is still active.
		/// </summary>
		private Window m_BrowserPopup = null;

		/// <summary>
		/// Preview canvas size in pixels, chosen from the available width in MainWindow_Loaded and
		/// reused when a new project resets the preview pictures.
		/// </summary>
		private int m_previewsizeX = 1280;
		private int m_previewsizeY = 720;
		/// <summary>
		/// Project path from the command line, opened at the end of MainWindow_Loaded in standalone
		/// mode.
		/// </summary>
		private string preloadproject = string.Empty;
		/// <summary>
		/// Documentation PDF name; ParseCmdArgs switches it for certain product names.
		/// </summary>
		private string m_documentation_file = "Animation Store Creator Advanced Edition.pdf";
		private bool _isZennoNiaProduct = true;

		/// <summary>
		/// Set while LoadProject loads the matte and overlay one after the other; while it is set,
		/// slider and fielding changes skip preview redraws, and EndLoadSequence clears it.
		/// </summary>
		private bool ProjectLoading = false;
		/// <summary>
		/// OverlayLoaded records that the overlay load for the current project has been started, so
		/// EndLoadSequence does not start it twice. The Failed flags are written by the worker
		/// tasks and read in EndLoadSequence to choose the error branch.
		/// </summary>
		private bool OverlayLoaded = false;
		private bool OverlayFailed = false;
		private bool MatteFailed = false;
		private int IconFrame = 0;
		/// <summary>
		/// Dirty flag: edits set it, a successful save or project open clears it, and CheckForSave
		/// asks the user only when it is true.
		/// </summary>
		private bool ProjectChanged = false;
		/// <summary>
		/// Path handed from LoadSequence to the background load methods. It is shared state, so it
		/// must be set before the task starts, and it is read again on the UI thread when a load
		/// succeeds.
		/// </summary>
		private string sequencetoload = string.Empty;
		/// <summary>
		/// Default A and B preview pictures loaded from resources; AttachUI shows them, or the warp
		/// sequence in place of one of them, depending on the transition type.
		/// </summary>
		private System.Windows.Media.Imaging.BitmapImage bma = null;
		private System.Windows.Media.Imaging.BitmapImage bmb = null;
		/// <summary>
		/// Full-size overlay-only capture made by UpdateIcon for animation effects; SaveProject
		/// writes it as the PNG instead of the small thumbnail when it exists.
		/// </summary>
		private WriteableBitmap LargeIconBitmap = null;

		/// <summary>
		/// Set when an installer build starts, so CompileComplete knows to run the installer
		/// compiler after the effect compile.
		/// </summary>
		private bool MakeInstaller = false;
		private Process CompilerProcess = null;
		/// <summary>
		/// Preview layer order: A and B swap between BEHIND and FRONT, the overlay always sits
		/// above them, and the black fade image is on top of all.
		/// </summary>
		private const int BEHIND = 10;
		private const int FRONT = 30;
		private const int FRONTOVERLAY = 40;
		private const int BLACKOVERLAY = 50;

		/// <summary>
		/// Thumbnail size; static so the IconImageRTB field initializer can read it.
		/// </summary>
		private static int ThumbSizeX = 1280;
		private static int ThumbSizeY = 720;
		/// <summary>
		/// Installer settings copied from the Installer dialog; tempdir also holds the
		/// InstallScript.iss that CompileInstaller runs.
		/// </summary>
		private string tempdir = string.Empty;
		private string outputname = string.Empty;
		private string outputdirectory = string.Empty;
		/// <summary>
		/// Temporary XML written for CompileTask and deleted in CompileComplete.
		/// </summary>
		private string xmlname = string.Empty;
		/// <summary>
		/// Label of the local export target; ParseCmdArgs changes it when the product name contains
		/// a certain token.
		/// </summary>
		private string thisMachineString = "This Machine";
		/// <summary>
		/// UNC destination built in OnExport for a remote target; empty means the effect goes to a
		/// local folder.
		/// </summary>
		private string remoteExportLoc = string.Empty;
		/// <summary>
		/// Source finder handle, created by InitRemoteIdentifySources and reused each time the
		/// export submenu opens.
		/// </summary>
		private IntPtr _NdiFind = IntPtr.Zero;

		private CompileTask compiler;

		/// <summary>
		/// Project format version written by SaveProject; a file saved as 3.5 makes LoadProject use
		/// the newest transition numbering.
		/// </summary>
		public static int svMAJOR = 3;
		public static int svMINOR = 5;

		/// <summary>
		/// Order must match the items of FrameRate_Combo, because SelectedIndex is cast to this
		/// enum and its name is stored in settings; index 9 is the 29.97 default.
		/// </summary>
		private enum eFrameRates
		{
			eRate_1_fps,
			eRate_5_fps,
			eRate_10_fps,
			eRate_125_fps,
			eRate_1498_fps,
			eRate_15_fps,
			eRate_2398_fps,
			eRate_24_fps,
			eRate_25_fps,
			eRate_2997_fps,
			eRate_50_fps,
			eRate_5994_fps
		}

		#endregion Private Members

		public bool IsZennoNiaProduct
		{
			get { return _isZennoNiaProduct; }
		}

		/// <summary>
		/// Asks the shell for the all-users documents folder (CSIDL 46) into a buffer of 260
		/// characters, the classic MAX_PATH, and returns the buffer as text.
		/// </summary>
		public string GetCommonDocumentsFolder()
		{
			int CSIDL_COMMON_DOCUMENTS = 46;
			StringBuilder path = new StringBuilder(260);
			SHGetFolderPath(IntPtr.Zero, CSIDL_COMMON_DOCUMENTS, IntPtr.Zero, 0, path);
			return path.ToString();
		}

		/// <summary>
		/// Order matters: the library identifier and install check come first, InitializeComponent
		/// must run before ParseCmdArgs because that method uses named controls, and UserHandler
		/// must be initialized before any saved setting is read.
		/// </summary>
		public Window1()
		{
			FrameWork.Communication3.CLR.Utilities.SetLibraryIdentifier("ASC_ADV_");

			CheckHlc();

			InitializeComponent();

			// set default to 'Loop'
			PlayModeCombo.SelectedItem = Loop_Item;

			ParseCmdArgs();

			// The window handle exists only once SourceInitialized fires, so the message hook is
			// attached there.
			SourceInitialized += new EventHandler(InitializeWindowSource);

			// Settings are kept under the local application data folder.
			UserHandler.GetUserHandler().InitUserHandler(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\TCXD\\");
			//show the minimize on a stand alone app
			Minimize_Button.Visibility = (standalone) ? Visibility.Visible : Visibility.Collapsed;
			// A stored folder that is empty or no longer exists falls back to the sample folder.
			m_lastProjecDir = GetSavedString("LastProjectDir");

			if (string.IsNullOrEmpty(m_lastProjecDir) || !Directory.Exists(m_lastProjecDir))
				m_lastProjecDir = m_defaultProjectDir;

			m_LastFileDir = GetSavedString("LastFileDir");
			if (string.IsNullOrEmpty(m_LastFileDir) || !Directory.Exists(m_LastFileDir))
				m_LastFileDir = m_defaultFileDir;

			//Setup MRU files.
			int cnt = 0;
			bool done = false;
			while (!done)
			{
				string mru = GetSavedString("RecentProject" + cnt);
				if (string.IsNullOrEmpty(mru))
					done = true;
				else
				{
					if (File.Exists(mru))
					{
						mru = Path.GetDirectoryName(mru) + "\\" + Path.GetFileName(mru);
						if (!MRUprojects.Contains(mru))
							MRUprojects.Add(mru);
					}
				}
				cnt++;
			}

			// The same scan fills the overlay, matte and audio lists from their own key prefixes.
			cnt = 0;
			done = false;
			while (!done)
			{
				string mru = GetSavedString("RecentOverlay" + cnt);
				if (string.IsNullOrEmpty(mru))
					done = true;
				else
				{
					if (File.Exists(mru))
					{
						mru = Path.GetDirectoryName(mru) + "\\" + Path.GetFileName(mru);
						if (!MRUovlimages.Contains(mru))
							MRUovlimages.Add(mru);
					}
				}
				cnt++;
			}

			cnt = 0;
			done = false;
			while (!done)
			{
				string mru = GetSavedString("RecentMatte" + cnt);
				if (string.IsNullOrEmpty(mru))
					done = true;
				else
				{
					if (File.Exists(mru))
					{
						mru = Path.GetDirectoryName(mru) + "\\" + Path.GetFileName(mru);
						if (!MRUmatteimages.Contains(mru))
							MRUmatteimages.Add(mru);
					}
				}
				cnt++;
			}

			cnt = 0;
			done = false;
			while (!done)
			{
				string mru = GetSavedString("RecentAudio" + cnt);
				if (string.IsNullOrEmpty(mru))
					done = true;
				else
				{
					if (File.Exists(mru))
					{
						mru = Path.GetDirectoryName(mru) + "\\" + Path.GetFileName(mru);
						if (!MRUaudio.Contains(mru))
							MRUaudio.Add(mru);
					}
				}
				cnt++;
			}
		}

		/// <summary>
		/// Standalone mode uses the _ShowTaskbar variant of the maximize hook, hosted mode the
		/// plain one.
		/// </summary>
		private void InitializeWindowSource(object sender, EventArgs e)
		{
			IntPtr handle = new WindowInteropHelper(this).Handle;
			if (standalone)
			{
				HwndSource.FromHwnd(handle).AddHook(FullscreenUtils.MaximizedSizeFixWindowProc_ShowTaskbar);
			}
			else
			{
				HwndSource.FromHwnd(handle).AddHook(FullscreenUtils.MaximizedSizeFixWindowProc);
			}
		}

		/// <summary>
		/// Looks for one uninstall entry in the 32-bit registry view and sets _isHlc when its
		/// display name contains a given word; a missing key, a missing value or any registry error
		/// leaves it false.
		/// </summary>
		private void CheckHlc()
		{
			_isHlc = false;
			try
			{
				string uninstPath = @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{ADDD53CD-04B3-4C0E-8A2F-B3064567A163}_is1";

				using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(uninstPath, false))
				{
					if (key != null)
					{
						// the install type is identified by its display name
						string dispName = key.GetValue("DisplayName") as string;
						if (!string.IsNullOrEmpty(dispName) && dispName.Contains("Lorvolin"))
						{
							_isHlc = true;
						}
					}
				}
			}
			catch
			{
				// Ignore errors; fallback default remains
			}
		}

		/// <summary>
		/// Wrappers that put every value this window persists into the MODULESETTINGS section.
		/// </summary>
		private void SetSavedString(string setting, string value)
		{
			UserHandler.GetUserHandler().SetAttribute(setting, value, MODULESETTINGS, true);
		}

		private string GetSavedString(string setting)
		{
			return UserHandler.GetUserHandler().GetAttribute(setting, MODULESETTINGS);
		}

		/// <summary>
		/// Both events only mark the project as changed, so CheckForSave will ask before the work
		/// is discarded.
		/// </summary>
		private void OnButtonUp(object sender, MouseButtonEventArgs e)
		{
			ProjectChanged = true;
		}

		private void OnTimeSetByUser(object sender, EventArgs e)
		{
			ProjectChanged = true;
		}
		/// <summary>
		/// Moves the file to the front: an existing copy is removed first, so the list holds no
		/// duplicates, and then the tail is trimmed to MAXMRUaudio. Adding a seventh distinct file
		/// drops the oldest one.
		/// </summary>
		public void AddMRUaudio(string newfile)
		{
			if (MRUaudio.Contains(newfile))
				MRUaudio.Remove(newfile);
			MRUaudio.Insert(0, newfile);
			while (MRUaudio.Count > MAXMRUaudio)
				MRUaudio.Remove(MRUaudio.Last());
		}

		/// <summary>
		/// Same move-to-front and trim as AddMRUaudio, capped at MAXMRUovlimages.
		/// </summary>
		public void AddMRUovlimage(string newfile)
		{
			if (MRUovlimages.Contains(newfile))
				MRUovlimages.Remove(newfile);
			MRUovlimages.Insert(0, newfile);
			while (MRUovlimages.Count > MAXMRUovlimages)
				MRUovlimages.Remove(MRUovlimages.Last());
		}

		/// <summary>
		/// Same move-to-front and trim, capped at MAXMRUmatteimages.
		/// </summary>
		public void AddMRUmatteimage(string newfile)
		{
			if (MRUmatteimages.Contains(newfile))
				MRUmatteimages.Remove(newfile);
			MRUmatteimages.Insert(0, newfile);
			while (MRUmatteimages.Count > MAXMRUmatteimages)
				MRUmatteimages.Remove(MRUmatteimages.Last());

		}

		/// <summary>
		/// Same move-to-front and trim, capped at MAXMRUprojects.
		/// </summary>
		public void AddMRUproject(string project)
		{
			if (MRUprojects.Contains(project))
				MRUprojects.Remove(project);
			MRUprojects.Insert(0, project);
			while (MRUprojects.Count > MAXMRUprojects)
				MRUprojects.Remove(MRUprojects.Last());
		}

		/// <summary>
		/// Applies the type chosen in TypeCombo_SelectionChanged while the black image covers the
		/// preview, then starts the fade back.
		/// </summary>
		private void BlackFade_Completed(object sender, EventArgs e)
		{
			if (newpreview != null)
			{
				switch (newpreview)
				{
					case eTransType.Wipe:
						TransitionType = eTransType.Wipe;
						break;
					case eTransType.WarpA:
						TransitionType = eTransType.WarpA;
						break;
					case eTransType.WarpB:
						TransitionType = eTransType.WarpB;
						break;
					case eTransType.WarpAB:
						TransitionType = eTransType.WarpAB;
						break;
					case eTransType.Anim:
						TransitionType = eTransType.Anim;
						// Animation mode uses a slider range that starts at 1, so position 0 is
						// moved to 1.
						if (SliderPosition == 0)
							SliderPosition = 1;
						break;
					default:
						BlackImage.Opacity = 0.0;
						return;
				}

				// Stored so the next start restores it; MainWindow_Loaded parses this enum name
				// back.
				SetSavedString("TransitionType", TransitionType.ToString());
				// The layers are rebuilt before the black image fades out, so the new layout is
				// already in place when it becomes visible.
				AttachUI();

				Storyboard black_fade_story;
				black_fade_story = (Storyboard)FindResource("Black_FadeOFF");
				if (black_fade_story != null) black_fade_story.Begin();
			}
			else
			{
				// With no pending type there is nothing to apply, so the black layer is just
				// cleared.
				BlackImage.Opacity = 0.0;
			}
		}

		/// <summary>
		/// Decides standalone mode and loads the product config. A first argument that is an
		/// existing file whose extension contains aseproj becomes the project to preload; otherwise
		/// it is tried as XML. If no config is found, an embedded debug config is used with %TCHD%
		/// replaced by the assembly folder. The config then chooses branding, sample folders and
		/// the transition types offered, and is passed to ConfigParser.
		/// </summary>
		private void ParseCmdArgs()
		{
			string[] cmdargs = Environment.GetCommandLineArgs();
			XElement product_section = null;
			// With at least one user argument, the first one is either a project to open or a
			// config file; a load error leaves product_section null.
			if (cmdargs.Count() > 1)
			{
				string ext = cmdargs[1];

				if (File.Exists(ext) && Path.GetExtension(ext).ToLower().Contains("aseproj"))
				{
					preloadproject = ext;
					standalone = true;
				}
				else
				{
					try
					{
						product_section = XElement.Load(ext);
						standalone = false;
					}
					catch
					{
						product_section = null;
					}
				}
			}

			// GetCommandLineArgs puts the executable path at index 0, so this branch tests only
			// that path for an xml extension.
			if (cmdargs.Count() == 1)
			{
				string ext = cmdargs[0];
				if (File.Exists(ext) && Path.GetExtension(ext).ToLower().Contains("xml"))
				{
					try
					{
						product_section = XElement.Load(ext);
					}
					catch
					{
						product_section = null;
					}
				}
			}
			else if (cmdargs.Count() == 2)
			{
				string ext = cmdargs[1];
				if (File.Exists(ext) && Path.GetExtension(ext).ToLower().Contains("xml"))
				{
					try
					{
						product_section = XElement.Load(ext);
						standalone = false;
					}
					catch
					{
						product_section = null;
					}
				}
			}

			// A project passed on the command line also arrives here, because its extension is not
			// xml, so it runs with the embedded config.
			if (product_section == null)
			{
				// We do this here because the Application.Current.Properties[] 
				// memory isn't filled until its too late.
				standalone = true;
				Minimize_Button.Visibility = Visibility.Visible;

				string[] resources = Assembly.GetAssembly(GetType()).GetManifestResourceNames();

				string config = String.Empty;

				string filedir = System.IO.Path.GetDirectoryName((Assembly.GetAssembly(GetType()).Location));
				string contentDir = String.Empty;

				// GetManifestResourceStream returns null for an unknown name and StreamReader
				// throws on a null stream, so this name must stay in step with the embedded file.
				string manifestfile = "Video_Effect_Editor.Resources.main_script_debug.xml";
				using (Stream manifeststream = Assembly.GetAssembly(GetType()).GetManifestResourceStream(manifestfile))
				{
					using (StreamReader sr = new StreamReader(manifeststream))
					{
						config = sr.ReadToEnd();
					}
				}

				// The %TCHD% token in the embedded config is replaced by the folder holding the
				// assembly, so paths in it point next to the executable.
				config = config.Replace("%TCHD%", filedir);

				product_section = XElement.Parse(config);
			}

			// Defaults before the config is read: warp types and the animation item are hidden and
			// the audio controls are shown; the version section below can enable the hidden ones
			// again.
			Transition_Type_grid.Visibility = System.Windows.Visibility.Collapsed;
			Anim_CBItem.Visibility = System.Windows.Visibility.Collapsed;
			Audio_Grid.Visibility = System.Windows.Visibility.Visible;
			useAudioControls = true;

			if (product_section != null)
			{
				//get the module section of the layout xml file.
				XElement xe_module = product_section;

				// The config can be a products root that wraps a product element, or the product
				// element itself.
				if (String.Compare(product_section.Name.LocalName.ToString(), "products") == 0)
				{
					xe_module = product_section.Element("product");
				}

				// Each step of version/product/@name is tested for null, so a partial config keeps
				// the default branding.
				if (xe_module != null && xe_module.Element("version") != null)
				{
					if (xe_module.Element("version").Element("product") != null)
					{
						if (xe_module.Element("version").Element("product").Attribute("name") != null)
						{
							string productname = xe_module.Element("version").Element("product").Attribute("name").Value;
							if (!string.IsNullOrEmpty(productname))
							{
								// The product name in the config selects the content folder, the
								// documentation file, the visible logo, and the IsZennoNiaProduct
								// flag used for the help path and the About box.
								if (productname.ToLower() == "vectar" || productname.ToLower() == "verdi" || productname.ToLower() == "vpcr_sw")
								{
									// The sample folders are derived again from the new
									// m_contentDir.
									m_contentDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Selroto\\ASC Samples");
									m_defaultProjectDir = Path.Combine(m_contentDir, "Samples\\").ToLower();
									m_defaultFileDir = Path.Combine(m_contentDir, "Samples\\").ToLower();
									m_documentation_file = "Animation Store Creator.pdf";
									ZennoNiaLogo.Visibility = System.Windows.Visibility.Collapsed;
									VizLogo.Visibility = System.Windows.Visibility.Visible;
									_isZennoNiaProduct = false;
								}
								else
								{
									ZennoNiaLogo.Visibility = System.Windows.Visibility.Visible;
									VizLogo.Visibility = System.Windows.Visibility.Collapsed;
									_isZennoNiaProduct = true;
								}
							}
						}
					}
				}

				// Feature switches: warp_effects or animation_buffers under any version section
				// enable their UI only when the first match has an enabled attribute equal to
				// true.
				IEnumerable<XElement> version_sections = product_section.Descendants("version");
				if (version_sections.Count() > 0)
				{
					if (version_sections.Descendants("warp_effects").Count() > 0 &&
						version_sections.Descendants("warp_effects").First().HasAttributes &&
						version_sections.Descendants("warp_effects").First().Attribute("enabled").Value == "true")
					{
						Transition_Type_grid.Visibility = System.Windows.Visibility.Visible;
					}

					if (version_sections.Descendants("animation_buffers").Count() > 0 &&
						version_sections.Descendants("animation_buffers").First().HasAttributes &&
						version_sections.Descendants("animation_buffers").First().Attribute("enabled").Value == "true")
					{
						Anim_CBItem.Visibility = System.Windows.Visibility.Visible;
					}

					if (version_sections.Descendants("product").Count() > 0 &&
						version_sections.Descendants("product").First().HasAttributes)
					{
						// Only the name of the first product element is tested, as a lower-case
						// substring match.
						string name = version_sections.Descendants("product").First().Attribute("name").Value;
						if (!string.IsNullOrEmpty(name) && name.ToLower().Contains("3pxd"))
						{
							thisMachineString = "This 3Play";
						}
					}
				}

				//create a new parser for the config. 
				ConfigParser m_parser = new ConfigParser("VSE2", "", null);
				// The parser is created and used only for this call and is not kept.
				m_parser.Parse(product_section, null);
			}
		}

		/// <summary>
		/// Maps the selected item to PlayMode by its lower-cased x:Name; an item with any other
		/// name leaves PlayMode unchanged.
		/// </summary>
		private void PlayModeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (PlayModeCombo.SelectedItem != null)
			{
				ComboBoxItem cbitem = PlayModeCombo.SelectedItem as ComboBoxItem;
				if (cbitem == null) return;

				string name = cbitem.Name.ToLower();
				if (name == "single_item")
				{
					PlayMode = PreviewDevice.e_playback_type.single;
				}
				else if (name == "loop_item")
				{
					PlayMode = PreviewDevice.e_playback_type.loop;
				}
				else if (name == "pingpong_item")
				{
					PlayMode = PreviewDevice.e_playback_type.pingpong;
				}
			}
		}

		/// <summary>
		/// Only records the choice in newpreview and adjusts labels and panels; TransitionType
		/// itself changes after the black fade.
		/// </summary>
		private void TypeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			ComboBox cbitem = sender as ComboBox;
			if (cbitem == null) return;

			ComboBoxItem selitem = cbitem.SelectedItem as ComboBoxItem;
			if (selitem == null) return;

			if (selitem.Name == "Wipe_CBItem")
			{
				BSLabel.Text = LocalizedString.GetStringResource("WipeSequence");
				newpreview = eTransType.Wipe;
			}
			else if (selitem.Name == "Warp_A_CBItem")
			{
				BSLabel.Text = LocalizedString.GetStringResource("WarpSequence");
				newpreview = eTransType.WarpA;
			}
			else if (selitem.Name == "Warp_B_CBItem")
			{
				BSLabel.Text = LocalizedString.GetStringResource("WarpSequence");
				newpreview = eTransType.WarpB;
			}
			else if (selitem.Name == "Warp_AB_CBItem")
			{
				BSLabel.Text = LocalizedString.GetStringResource("WarpSequence");
				newpreview = eTransType.WarpAB;
			}
			else if (selitem.Name == "Anim_CBItem")
			{
				BSLabel.Text = LocalizedString.GetStringResource("AnimationSequence");
				newpreview = eTransType.Anim;
			}
			else
			{
				BSLabel.Text = LocalizedString.GetStringResource("WipeSequence");
				newpreview = eTransType.Wipe;
			}

			// Animation hides the transition and audio panels and shows the ping-pong option.
			// Other types restore them, and audio comes back only when useAudioControls is set.
			if (newpreview == eTransType.Anim)
			{
				//change the label for 'overlay' to 'animation'
				OverlayAnimLabel.Text = LocalizedString.GetStringResource("Animation");
				Transition_grid1.Visibility = Visibility.Collapsed;
				Audio_Grid.Visibility = Visibility.Collapsed;
				PingPongGrid.Visibility = Visibility.Visible;
			}
			else
			{
				//change the label for 'overlay' to back
				OverlayAnimLabel.Text = LocalizedString.GetStringResource("OverlayAnimation");
				Transition_grid1.Visibility = Visibility.Visible;
				PingPongGrid.Visibility = Visibility.Collapsed;
				if (useAudioControls)
					Audio_Grid.Visibility = Visibility.Visible;
			}

			// With no matte chosen, the menu reads None for a wipe, where a matte is optional, and
			// asks for a file for the other types, which Save_Click requires to have one.
			if (string.IsNullOrEmpty(MatteFile))
			{
				if (newpreview == eTransType.Wipe)
					MatteFileMenu.Header = LocalizedString.GetStringResource("None");
				else
					MatteFileMenu.Header = LocalizedString.GetStringResource("ChooseFileSequence");
			}

			// Covers the preview with black before the switch; BlackFade_Completed finishes the
			// change.
			Storyboard black_fade_story;
			black_fade_story = (Storyboard)FindResource("Black_FadeON");
			if (black_fade_story != null)
			{
				black_fade_story.Begin();
			}
		}

		/// <summary>
		/// Dependency property callbacks are static, so the window arrives as sender.
		/// </summary>
		private static void SliderChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			Window1 w1 = sender as Window1;
			if (w1 != null)
			{
				// While a project is loading, intermediate slider values are not drawn.
				if (w1.m_preview != null && !w1.ProjectLoading)
				{
					w1.m_preview.Update(w1.SliderPosition);
				}
			}
		}

		/// <summary>
		/// Sends the mode to the preview and selects the matching combo item. Selecting the item
		/// that is already selected raises no new selection change, so this callback and
		/// PlayModeCombo_SelectionChanged do not loop.
		/// </summary>
		private static void OnPlayModeChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			Window1 w1 = sender as Window1;
			if (w1 != null)
			{
				if (w1.m_preview != null)
				{
					w1.m_preview.play_mode(w1.PlayMode);
					switch (w1.PlayMode)
					{
						case PreviewDevice.e_playback_type.single:
							w1.PlayModeCombo.SelectedItem = w1.Single_item;
							break;
						case PreviewDevice.e_playback_type.pingpong:
							w1.PlayModeCombo.SelectedItem = w1.PingPong_Item;
							break;
						case PreviewDevice.e_playback_type.loop:
							w1.PlayModeCombo.SelectedItem = w1.Loop_Item;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Settings are written only once the preview exists.
		/// </summary>
		private static void FieldingChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			Window1 w1 = sender as Window1;
			if (w1 != null)
			{
				if (w1.m_preview != null)
				{
					w1.m_preview.fielded(w1.Fielded);
					if (!w1.ProjectLoading)
						w1.m_preview.Update(w1.SliderPosition);

					w1.SetSavedString("Fielded", w1.Fielded.ToString());
				}
			}
		}

		/// <summary>
		/// Shared refresh after a change of files, type, rate or quality. It derives the frame
		/// count and Duration, sets the slider range, sends the type to the preview, arranges the
		/// A, B, matte and overlay layers, enables or greys the cut-frame controls, fills the file
		/// info boxes and recomputes the memory gauge. It returns at once if the preview does not
		/// exist yet.
		/// </summary>
		private void AttachUI()
		{
			if (m_preview == null) return;

			// overlay frames
			int overlayframes = 1;
			int matteframes = 1;
			if (UseOverlay)
				overlayframes = 1 + m_preview.OverlayFrames();
			if (UseMatte)
				matteframes = 1 + m_preview.MatteFrames();

			int frames = Math.Max(overlayframes, matteframes);
			Duration = frames / FrameRate;

			// Animation scrubs from 1 to frames - 1 (1 to 90 in the example), transitions from 0
			// to frames (0 to 91).
			if (TransitionType == eTransType.Anim)
			{
				ScrubSlider.Minimum = 1;
				ScrubSlider.Maximum = frames - 1;
			}
			else
			{
				ScrubSlider.Minimum = 0;
				ScrubSlider.Maximum = frames;
			}

			m_preview.SetType((int)TransitionType);

			switch (TransitionType)
			{
				// Wipe: A sits over B, and a loaded matte becomes A's opacity mask, so the matte
				// decides where B shows through.
				case eTransType.Wipe:
					{
						PreviewAImage.Source = bma;
						PreviewBImage.Source = bmb;
						PreviewBImage.OpacityMask = null;//we may not need this. but here for safety.
						MatteNoneItem.IsEnabled = true;
						if (m_preview.MatteSource != null)
						{
							ImageBrush mymask = new ImageBrush(m_preview.MatteSource);
							PreviewAImage.OpacityMask = mymask;
						}
						else
						{
							PreviewAImage.OpacityMask = null;
						}
						Panel.SetZIndex(PreviewAImage, FRONT);
						Panel.SetZIndex(PreviewBImage, BEHIND);

						PreviewAImage.Visibility = System.Windows.Visibility.Visible;
						PreviewBImage.Visibility = System.Windows.Visibility.Visible;
						BlackBKG.Visibility = System.Windows.Visibility.Collapsed;
					}
					break;
				// WarpA: the warp sequence takes A's place in front, or the plain A picture when
				// none is loaded. Masks are cleared and the None matte item is disabled, because
				// warps need a sequence.
				case eTransType.WarpA:
					{
						//remove the matte and use prev image if no warp defined.
						PreviewBImage.Source = bmb;
						PreviewAImage.OpacityMask = null;
						PreviewBImage.OpacityMask = null;
						MatteNoneItem.IsEnabled = false;
						if (m_preview.MatteSource != null)
							PreviewAImage.Source = m_preview.MatteSource;
						else
							PreviewAImage.Source = bma;

						Panel.SetZIndex(PreviewAImage, FRONT);
						Panel.SetZIndex(PreviewBImage, BEHIND);

						PreviewAImage.Visibility = System.Windows.Visibility.Visible;
						PreviewBImage.Visibility = System.Windows.Visibility.Visible;
						BlackBKG.Visibility = System.Windows.Visibility.Collapsed;
					}
					break;
				// WarpB: the same, with B in front and the warp sequence replacing B.
				case eTransType.WarpB:
					{
						PreviewAImage.Source = bma;
						PreviewAImage.OpacityMask = null;
						PreviewBImage.OpacityMask = null;
						MatteNoneItem.IsEnabled = false;
						if (m_preview.MatteSource != null)
							PreviewBImage.Source = m_preview.MatteSource;
						else
							PreviewBImage.Source = bmb;

						Panel.SetZIndex(PreviewAImage, BEHIND);
						Panel.SetZIndex(PreviewBImage, FRONT);

						PreviewAImage.Visibility = System.Windows.Visibility.Visible;
						PreviewBImage.Visibility = System.Windows.Visibility.Visible;
						BlackBKG.Visibility = System.Windows.Visibility.Collapsed;
					}
					break;
				// WarpAB: only B, or the warp sequence in its place, is shown, over a black
				// background.
				case eTransType.WarpAB:
					{
						PreviewAImage.Source = bma;
						PreviewAImage.OpacityMask = null;
						PreviewBImage.OpacityMask = null;
						MatteNoneItem.IsEnabled = false;

						if (m_preview.MatteSource != null)
							PreviewBImage.Source = m_preview.MatteSource;
						else
							PreviewBImage.Source = bmb;

						Panel.SetZIndex(PreviewAImage, BEHIND);
						Panel.SetZIndex(PreviewBImage, FRONT);

						PreviewAImage.Visibility = System.Windows.Visibility.Collapsed;
						PreviewBImage.Visibility = System.Windows.Visibility.Visible;
						BlackBKG.Visibility = System.Windows.Visibility.Visible;
					}
					break;
				// Animation: no A or B pictures; only the overlay set below is seen.
				case eTransType.Anim:
					{
						PreviewAImage.Source = null;
						PreviewBImage.Source = null;
						PreviewBImage.OpacityMask = null;

						Panel.SetZIndex(PreviewAImage, FRONT);
						Panel.SetZIndex(PreviewBImage, BEHIND);

						PreviewAImage.Visibility = System.Windows.Visibility.Visible;
						PreviewBImage.Visibility = System.Windows.Visibility.Visible;
						BlackBKG.Visibility = System.Windows.Visibility.Collapsed;
					}
					break;
			}

			// The overlay is shown only when it is in use and the preview has a source for it.
			if (UseOverlay && m_preview.OverlaySource != null)
			{
				OverlayImage.Source = m_preview.OverlaySource;
			}
			else
			{
				OverlayImage.Source = null;
			}

			// The cut frame applies only to a plain wipe without a matte. In all other cases the
			// cut controls are greyed and the preview is told that a matte drives the transition.
			if (UseMatte || TransitionType != eTransType.Wipe)
			{
				//Use matte wants to disable the cutframe controls.
				CutFrameTimeDisplay.IsEnabled = false;
				SetCutpointButton.IsEnabled = false;
				CutFrameTimeDisplay.Opacity = .4;
				ScrubSlider.UseCutFrame = false;
				m_preview.UseMatte = true;
			}
			else
			{
				CutFrameTimeDisplay.IsEnabled = true;
				SetCutpointButton.IsEnabled = true;
				CutFrameTimeDisplay.Opacity = 1;
				ScrubSlider.UseCutFrame = true;
				ScrubSlider.CutPoint = CutFrame;
				m_preview.UseMatte = false;
			}

			//set up ovl file info
			if (!UseOverlay || m_preview.OverlayXres() < 1 || m_preview.OverlayYres() < 1 || m_preview.OverlayFrames() < 1)
			{
				//hide inof boxes
				OvlResInfo.Visibility = Visibility.Hidden;
				OvlFramesInfo.Visibility = Visibility.Hidden;
			}
			else
			{
				OvlResInfo.Text = m_preview.OverlayXres() + LocalizedString.GetStringResource("VEE_FileInfoByResolution") + m_preview.OverlayYres();
				OvlFramesInfo.Text = m_preview.OverlayFrames().ToString();
				//show frame resolution and frame number info.
				OvlResInfo.Visibility = Visibility.Visible;
				OvlFramesInfo.Visibility = Visibility.Visible;
			}
			//set up wipe file info
			if (!UseMatte || m_preview.MatteXres() < 1 || m_preview.MatteYres() < 1 || m_preview.MatteFrames() < 1)
			{
				//hide info boxes
				MatteResInfo.Visibility = Visibility.Hidden;
				MatteFramesInfo.Visibility = Visibility.Hidden;
			}
			else
			{
				MatteResInfo.Text = m_preview.MatteXres() + LocalizedString.GetStringResource("VEE_FileInfoByResolution") + m_preview.MatteYres();
				MatteFramesInfo.Text = m_preview.MatteFrames().ToString();
				//show frame resolution and frame number info.
				MatteResInfo.Visibility = Visibility.Visible;
				MatteFramesInfo.Visibility = Visibility.Visible;
			}

			//
			// Estimate GPU Memory Usage.
			//
			int out_xres = 0;
			int out_yres = 0;

			if (UseMatte)
			{
				if (UseOverlay)
				{
					out_xres = Math.Max(m_preview.OverlayXres(), m_preview.MatteXres());
					out_yres = Math.Max(m_preview.OverlayYres(), m_preview.MatteYres());
				}
				else
				{
					out_xres = m_preview.MatteXres();
					out_yres = m_preview.MatteYres();
				}
			}
			else if (UseOverlay)
			{
				out_xres = m_preview.OverlayXres();
				out_yres = m_preview.OverlayYres();
			}

			//max input size with PQ is HD 1920x1080
			if (Quality == 2)
			{
				out_xres = Math.Min(1920, out_xres);
				out_yres = Math.Min(1080, out_yres);
			}//max input size with HQ is 1280x720
			else if (Quality == 1)
			{
				out_xres = Math.Min(1280, out_xres);
				out_yres = Math.Min(720, out_yres);
			}
			else
			{
				// Quality 0 at 24, 25 or 50 fps caps at 720x576; Quality 0 at other rates, and any
				// Quality value other than 0, 1 or 2, caps at 720x480.
				if (Quality == 0 && (FrameRate == 24 || FrameRate == 25 || FrameRate == 50))
				{   //max input size with LQ is Pal 720x576 if 24/25/50 fps (PAL)
					out_xres = Math.Min(720, out_xres);
					out_yres = Math.Min(576, out_yres);
				}
				else
				{   //max input size with LQ is NTSC 720x480 otherwise (NTSC)
					out_xres = Math.Min(720, out_xres);
					out_yres = Math.Min(480, out_yres);
				}
			}

			//overlay frames * output resolution * factor = estimated mem required
			double buffermem = 0;
			// Wipes and animations use a factor of 1.03125, warps 1.25. Example: Quality 1 with a
			// 1920x1080, 90-frame overlay is capped to 1280x720; 1.03125 x 91 x 1280 x 720 =
			// 86,486,400, and dividing by MAXGPUMEM gives about 0.322, shown as 32%.
			if (TransitionType == eTransType.Wipe || TransitionType == eTransType.Anim)
				buffermem = (1.03125 * ((double)overlayframes * out_xres * out_yres));
			else
				buffermem = (1.25 * ((double)overlayframes * out_xres * out_yres));

			GPUpercentage = (buffermem / MAXGPUMEM);

			// The gauge marker is offset by the fraction times the gauge width; a fraction above 1
			// places it past the end.
			FuelGauge.Margin = new Thickness(GPUpercentage * gauge_content_grid.ActualWidth, FuelGauge.Margin.Top, FuelGauge.Margin.Right, FuelGauge.Margin.Bottom);
			int gauge_perc = (int)(GPUpercentage * 100);
			FuelGuageText.Text = LocalizedString.GetStringResource("MemoryUsage01") + " " + gauge_perc + "%";

			// 0.78125 equals RECGPUMEM / MAXGPUMEM (200 MB of 256 MB), so the red mark shows that
			// level on the same scale.
			double red_margin = .78125;
			FuelGuageRed.Margin = new Thickness(red_margin * gauge_content_grid.ActualWidth, FuelGuageRed.Margin.Top, FuelGuageRed.Margin.Right, FuelGuageRed.Margin.Bottom);
			
			// Redraw the current frame unless a project load is still in progress.
			if (!ProjectLoading)
				m_preview.Update(SliderPosition);
		}

		/// <summary>
		/// Creates the preview once layout is measured, because the size tier depends on
		/// PreviewBox.ActualWidth: 1280 or more gives 1280x720, above 800 gives 1024x576, otherwise
		/// 800x450, all 16:9.
		/// </summary>
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			if (PreviewBox.ActualWidth >= 1280)
			{
				m_previewsizeX = 1280;
				m_previewsizeY = 720;
			}
			else if (PreviewBox.ActualWidth > 800)
			{
				m_previewsizeX = 1024;
				m_previewsizeY = 576;
			}
			else
			{
				m_previewsizeX = 800;
				m_previewsizeY = 450;
			}


			// The progress handler is attached before any sequence can be loaded.
			m_preview = new PreviewDevice(m_previewsizeX, m_previewsizeY);
			m_preview.LoadSequenceProgressCallback += new PreviewDevice.LoadSequenceProgressEventHandler(ProgressUpdated);
			m_preview.fielded(Fielded);
			m_preview.play_mode(PreviewDevice.e_playback_type.loop);

			PreviewCanvas.Width = m_previewsizeX;
			PreviewCanvas.Height = m_previewsizeY;


			// Default A and B pictures are decoded at preview size and also handed to the preview
			// for warp display.
			bma = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/FullScreenA.png"));
			bma.DecodePixelWidth = m_previewsizeX;
			bma.DecodePixelHeight = m_previewsizeY;
			PreviewAImage.Source = bma;
			PreviewAImage.Width = m_previewsizeX;
			PreviewAImage.Height = m_previewsizeY;

			bmb = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/B_Graphic.png"));
			bmb.DecodePixelWidth = m_previewsizeX;
			bmb.DecodePixelHeight = m_previewsizeY;
			PreviewBImage.Source = bmb;
			PreviewBImage.Width = m_previewsizeX;
			PreviewBImage.Height = m_previewsizeY;

			OverlayImage.Width = m_previewsizeX;
			OverlayImage.Height = m_previewsizeY;

			// The overlay sits above the A and B layers, and the black fade image above
			// everything.
			Panel.SetZIndex(OverlayImage, FRONTOVERLAY);
			Panel.SetZIndex(BlackImage, BLACKOVERLAY);
			ThumbnailRect.Fill = new ImageBrush(IconImageRTB);

			// Setting CutFrame now that m_preview exists lets its callback update CutFrameTC and
			// the preview.
			CutFrame = 1;

			ScrubSlider.Value = 0;
			m_preview.SetWarpPreviewImageA(bma);
			m_preview.SetWarpPreviewImageB(bmb);

			// Restores the last transition type, falling back to Wipe for an unknown name. When
			// selecting the combo index changes the selection, TypeCombo_SelectionChanged starts
			// the fade that applies it.
			string tt = GetSavedString("TransitionType");
			if (!string.IsNullOrEmpty(tt))
			{
				try
				{
					TransitionType = (eTransType)Enum.Parse(typeof(eTransType), tt);
				}
				catch
				{
					TransitionType = eTransType.Wipe;
				}
			}
			TransitionTypeCombo.SelectedIndex = (int)TransitionType;


			// Restores the frame rate, keeping the 29.97 default for an unknown name. Selecting
			// the index drives FrameRate_Combo_SelectionChanged, which sets FrameRate and the
			// preview's rational rate.
			eFrameRates framerate = eFrameRates.eRate_2997_fps;
			tt = GetSavedString("FrameRate");
			if (!string.IsNullOrEmpty(tt))
			{
				try
				{
					framerate = (eFrameRates)Enum.Parse(typeof(eFrameRates), tt);
				}
				catch
				{

				}
			}
			FrameRate_Combo.SelectedIndex = (int)framerate;

			// A stored value that is not a bool resets fielding to false.
			tt = GetSavedString("Fielded");
			if (!string.IsNullOrEmpty(tt))
			{
				try
				{
					Fielded = bool.Parse(tt);
				}
				catch
				{
					Fielded = false;
				}
			}

			// Draw the default thumbnail and refresh the layout, then open the command-line
			// project if there is one.
			SetDefaultIcon(TransitionType);
			AttachUI();
			if (standalone && !String.IsNullOrEmpty(preloadproject))
				LoadProject(preloadproject);
		}

		/// <summary>
		/// Draws the default thumbnail for the given type into IconImageRTB: a special picture for
		/// animations and the A-over-B picture for the rest. A load or render error leaves the
		/// current thumbnail as it is.
		/// </summary>
		private void SetDefaultIcon(eTransType type)
		{
			try
			{
				System.Windows.Media.Imaging.BitmapImage iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/A over B.png"));
				if (type == eTransType.Anim)
					iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/Default AnimBuff.png"));
				iconbg.DecodePixelWidth = IconImageRTB.PixelWidth;
				iconbg.DecodePixelHeight = IconImageRTB.PixelHeight;

				System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
				DrawingVisual drawVisual = new DrawingVisual();
				using (DrawingContext drawingContext = drawVisual.RenderOpen())
				{
					drawingContext.DrawImage(iconbg, renderRect2);
				}
				IconImageRTB.Render(drawVisual);
			}
			catch
			{
				//blissfully ignored..
			}
		}
		/// <summary>
		/// When CheckForSave refuses, the close is cancelled. The MRU lists and last folders are
		/// written in either case, each list under indexed keys from 0, and then TriggerSaveForExit
		/// is called.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs e)
		{
			if (!CheckForSave())
			{
				e.Cancel = true;
			}
			for (int i = 0; i < MRUprojects.Count; i++)
				SetSavedString("RecentProject" + i, MRUprojects[i]);
			for (int i = 0; i < MRUovlimages.Count; i++)
				SetSavedString("RecentOverlay" + i, MRUovlimages[i]);
			for (int i = 0; i < MRUmatteimages.Count; i++)
				SetSavedString("RecentMatte" + i, MRUmatteimages[i]);
			for (int i = 0; i < MRUaudio.Count; i++)
				SetSavedString("RecentAudio" + i, MRUaudio[i]);

			SetSavedString("LastProjectDir", m_lastProjecDir);
			SetSavedString("LastFileDir", m_LastFileDir);

			UserHandler.GetUserHandler().TriggerSaveForExit();

		}

		/// <summary>
		/// In hosted mode, the documentation viewer processes are ended before closing.
		/// </summary>
		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			if (!standalone)
				KillAllPDFs();
			Close();
		}

		/// <summary>
		/// A new About dialog is made when none exists or the previous one is not active; then it
		/// is shown.
		/// </summary>
		private void AboutBox_Open(object sender, RoutedEventArgs e)
		{
			if (m_AboutPopup == null || !m_AboutPopup.IsActive)
			{
				m_AboutPopup = new About_Dialog(_isZennoNiaProduct);
				m_AboutPopup.Width = 800;
				m_AboutPopup.Height = 1000;
			}

			m_AboutPopup.Show();
		}

		/// <summary>
		/// Standalone builds look for the PDF in a Documentation folder beside the application
		/// folder, hosted builds in the product's AddOns\Documentation path. OpenPDFWindow does
		/// nothing when the file is missing.
		/// </summary>
		private void OnOpenHelp(object sender, RoutedEventArgs e)
		{
			if (standalone)
			{
				//position is virtualsetedit dir and launch this.
				string coreCompPath = AppDomain.CurrentDomain.BaseDirectory;
				string pathToOpen = Path.Combine(coreCompPath, "..\\") + "Virtual Set Editor\\Documentation\\" + m_documentation_file;

				OpenPDFWindow(pathToOpen);
			}
			else
			{
				string INSTALLPATH = Path.Combine(FrameWork.Versions.Base.CLR.ProductPaths.GetApplicationPath(ProductCategory.eProductSpecificUtility, _isZennoNiaProduct ? true : false), "AddOns\\Documentation\\");
				string pathToOpen = INSTALLPATH + m_documentation_file;
				OpenPDFWindow(pathToOpen);
			}
		}

		/// <summary>
		/// Standalone opens the PDF through the shell and ignores failures. Hosted mode starts it,
		/// waits until the viewer is idle plus 600 ms so its window exists, then finds that window
		/// by title, focuses it and makes it topmost.
		/// </summary>
		private void OpenPDFWindow(string pathToOpen)
		{
			if (!File.Exists(pathToOpen))
			{
				return;
			}

			if (standalone)
			{
				//if standalon just open the pdf via its file extention association
				try
				{
					Process.Start(new ProcessStartInfo(pathToOpen) { UseShellExecute = true });
				}
				catch
				{
					//blissfully ignored..
				}
			}
			else
			{
				ProcessStartInfo shellInfo = new ProcessStartInfo(pathToOpen);
				shellInfo.WindowStyle = ProcessWindowStyle.Normal;
				shellInfo.FileName = pathToOpen;
				shellInfo.UseShellExecute = true;

				//start acrobat
				Process proc = Process.Start(shellInfo);
				proc.WaitForInputIdle();
				Thread.Sleep(600);

				//Focus on acrobat
				string appname = Path.GetFileName(pathToOpen) + " - Adobe Reader";
				IntPtr hWnd = FindWindow(IntPtr.Zero, appname);
				Process[] arp = Process.GetProcessesByName("AcroRd32");

				SetFocus(hWnd);
				SetWindowPos(hWnd, HWND_TOPMOST,  0, 0, 0, 0, (SWP_NOMOVE | SWP_NOSIZE));
			}
		}

		/// <summary>
		/// Ends every process with a fixed viewer process name, including ones this window did not
		/// start.
		/// </summary>
		private void KillAllPDFs()
		{
			Process[] processes = Process.GetProcessesByName("AcroRd32");
			foreach (Process p in processes)
			{
				p.Kill();
			}
		}

		/// <summary>
		/// Puts the cut at the current slider frame. With no frames loaded, the cut resets to 0;
		/// otherwise a frame below 1 puts the slider's cut marker at 0. The slider then jumps to
		/// the marker and AttachUI refreshes the controls.
		/// </summary>
		private void OnCutFrameSetClick(object sender, RoutedEventArgs e)
		{
			ProjectChanged = true;
			if (m_preview.numframes() < 1)
			{
				CutFrame = 0;
				ScrubSlider.CutPoint = 0;
				ScrubSlider.Value = 0;
			}
			else
			{
				CutFrame = SliderPosition;
				if (CutFrame < 1)
					ScrubSlider.CutPoint = 0;
				else
					ScrubSlider.CutPoint = CutFrame;

				ScrubSlider.Value = ScrubSlider.CutPoint;
			}

			AttachUI();

		}

		/// <summary>
		/// Reuses the browser window while it is active, otherwise makes a new one, then points it
		/// at the purchase page and shows it.
		/// </summary>
		private void OnBuyClicked(object sender, RoutedEventArgs e)
		{
			if (m_BrowserPopup == null || m_BrowserPopup.IsActive == false)
			{
				m_BrowserPopup = new Browser_Dialog();
				m_BrowserPopup.Title = LocalizedString.GetStringResource("BuyVirtualSetEditorAscii8482");
				m_BrowserPopup.Topmost = false;
				m_BrowserPopup.Width = 800;
				m_BrowserPopup.Height = 900;
			}

			((Browser_Dialog)m_BrowserPopup).SetBrowserSource(new Uri("http://shop.example/vse"));
			m_BrowserPopup.Show();
		}

		void CloseBrowser()
		{
			if (m_BrowserPopup != null)
				if (m_BrowserPopup.IsActive == true)
					m_BrowserPopup.Close();
		}

		/// <summary>
		/// CutFrame and CutFrameTC update each other. Example at 29.97 fps: CutFrame 45 sets
		/// CutFrameTC to 45 / 29.97 = 1.5015; that callback computes (int)(1.5015 x 29.97 + 0.5) =
		/// 45, which equals the current value, so no further change is raised and the pair settles.
		/// </summary>
		private static void CutFrameChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			Window1 w1 = sender as Window1;
			if (w1 != null)
			{
				if (w1.m_preview != null)
				{
					w1.CutFrameTC = w1.CutFrame / w1.FrameRate;
					w1.m_preview.SetCutFrame(w1.CutFrame);
				}
			}
		}
		/// <summary>
		/// Adding 0.5 before truncation rounds a non-negative time to the nearest frame; the slider
		/// marker and position follow the new frame.
		/// </summary>
		private static void CutFrameTCChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
		{
			Window1 w1 = sender as Window1;
			if (w1 != null)
			{
				if (w1.m_preview != null)
				{
					w1.CutFrame = (int)(w1.CutFrameTC * w1.FrameRate + .5);
					w1.ScrubSlider.CutPoint = w1.CutFrame;
					w1.ScrubSlider.Value = w1.ScrubSlider.CutPoint;
					w1.m_preview.SetCutFrame(w1.CutFrame);
				}
			}
		}

		/// <summary>
		/// Only the None item is handled here: it turns the matte off and resets the menu text to
		/// None or a prompt to choose, depending on the type. Chosen files go through
		/// MatteBrowseClick and the recent list.
		/// </summary>
		private void MatteFileClick(object sender, RoutedEventArgs e)
		{
			ProjectChanged = true;
			Mouse.OverrideCursor = Cursors.Wait;
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Name == "MatteNoneItem")
			{
				UseMatte = false;
				m_preview.UseMatte = false;
				if (TransitionType == eTransType.Wipe)
					MatteFileMenu.Header = LocalizedString.GetStringResource("None");
				else
					MatteFileMenu.Header = LocalizedString.GetStringResource("ChooseFileSequence");

				AttachUI();
			}
			Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// The file dialog reports through a callback, and only the first file is used. TestFile
		/// runs first, so unusable or overlong sequences are rejected before anything changes;
		/// LoadSequence then starts the background load, and the folder is remembered for the next
		/// dialog.
		/// </summary>
		private void MatteBrowseClick(object sender, RoutedEventArgs e)
		{
			string path = String.Empty;
			Action<List<string>> sendFiles = delegate (List<string> files)
			{
				if (files != null
					&& files.Count > 0
					&& files[0] != null)
				{
					if (!TestFile(files[0], false))
						return;

					Mouse.OverrideCursor = Cursors.Wait;
					UseMatte = true;
					m_preview.UseMatte = true;
					LoadSequence(files[0], true);
					ProjectChanged = true;
					AddMRUmatteimage(files[0]);
					m_LastFileDir = Path.GetDirectoryName(files[0]);

					MatteFileMenu.Header = Path.GetFileName(files[0]);
				}
			};
			Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", m_LastFileDir, path, false, sendFiles, null, this);
		}

		/// <summary>
		/// Loads a matte from the recent list; the Tag holds the full path set in
		/// MatteRecentMenu_SubmenuOpened.
		/// </summary>
		private void MatteRecentMenu_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Tag != null && menuitem.Tag as string != string.Empty)
			{
				if (!TestFile(menuitem.Tag as string, false))
					return;
				UseMatte = true;
				m_preview.UseMatte = true;
				AddMRUmatteimage(menuitem.Tag as string);
				MatteFileMenu.Header = Path.GetFileName(menuitem.Tag as string);
				LoadSequence(menuitem.Tag as string, true);
				ProjectChanged = true;
			}
		}

		/// <summary>
		/// Opens a recent project once CheckForSave allows it and moves it to the top of the list.
		/// The .png beside it becomes the thumbnail, with the A-over-B picture used when that file
		/// is missing or unreadable.
		/// </summary>
		private void ProjectRecentMenu_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Tag != null && (menuitem.Tag as string) != string.Empty)
			{
				if (!CheckForSave())
					return;

				string mru = menuitem.Tag as string;
				if (string.IsNullOrEmpty(mru)) return;

				// The opened project starts as unmodified.
				ProjectChanged = false;
				LoadProject(mru);
				AddMRUproject(mru);

				//load the png
				string imgfilename = Path.ChangeExtension(mru, ".png");
				bool iconloaded = false;
				if (File.Exists(imgfilename))
				{
					try
					{
						System.Windows.Media.Imaging.BitmapImage iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgfilename));
						iconbg.DecodePixelWidth = IconImageRTB.PixelWidth;
						iconbg.DecodePixelHeight = IconImageRTB.PixelHeight;

						System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
						DrawingVisual drawVisual = new DrawingVisual();
						using (DrawingContext drawingContext = drawVisual.RenderOpen())
						{
							drawingContext.DrawImage(iconbg, renderRect2);
						}
						IconImageRTB.Render(drawVisual);
						iconloaded = true;
					}
					catch
					{

					}
				}

				if (!iconloaded)
				{
					System.Windows.Media.Imaging.BitmapImage iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/A over B.png"));
					iconbg.DecodePixelWidth = IconImageRTB.PixelWidth;
					iconbg.DecodePixelHeight = IconImageRTB.PixelHeight;

					System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
					DrawingVisual drawVisual = new DrawingVisual();
					using (DrawingContext drawingContext = drawVisual.RenderOpen())
					{
						drawingContext.DrawImage(iconbg, renderRect2);
					}
					IconImageRTB.Render(drawVisual);
				}
			}
			AttachUI();
		}

		/// <summary>
		/// Rebuilt every time it opens, so it shows the current list. Each header shows two parent
		/// folders and the name without extension: C:\A\B\C\clip.aseproj shows B\C\clip.
		/// GetFileNameWithoutExtension is also applied to the folder names, so a folder named v1.2
		/// appears as v1.
		/// </summary>
		private void RecentProjectSubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem rmi = sender as MenuItem;
			if (rmi == null) return;

			rmi.Items.Clear();

			// An empty list gets a single disabled placeholder item.
			if (MRUprojects.Count < 1)
			{
				MenuItem mi = new MenuItem();
				mi.Header = LocalizedString.GetStringResource("NoRecentItems");
				mi.IsEnabled = false;
				rmi.Items.Add(mi);
				return;
			}

			foreach (string mru in MRUprojects)
			{
				string grandfolder = Path.GetDirectoryName(mru);
				string folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(mru));
				string pfolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(grandfolder));
				string filename = Path.GetFileNameWithoutExtension(mru);
				MenuItem mi = new MenuItem();
				mi.Header = pfolder + "\\" + folder + "\\" + filename;
				mi.Tag = mru;
				mi.Click += ProjectRecentMenu_Click;
				rmi.Items.Add(mi);
			}
		}

		/// <summary>
		/// Same builder as the project submenu, with the combo menu item style and the matte click
		/// handler.
		/// </summary>
		private void MatteRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem rmi = sender as MenuItem;
			if (rmi == null) return;

			rmi.Items.Clear();

			if (MRUmatteimages.Count < 1)
			{
				MenuItem mi = new MenuItem();
				mi.Header = LocalizedString.GetStringResource("NoRecentItems");
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				mi.IsEnabled = false;
				rmi.Items.Add(mi);
				return;
			}

			foreach (string mru in MRUmatteimages)
			{
				string grandfolder = Path.GetDirectoryName(mru);
				string folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(mru));
				string pfolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(grandfolder));
				string filename = Path.GetFileNameWithoutExtension(mru);
				MenuItem mi = new MenuItem();
				mi.Header = pfolder + "\\" + folder + "\\" + filename;
				mi.Tag = mru;
				mi.Click += MatteRecentMenu_Click;
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				rmi.Items.Add(mi);
			}
		}

		/// <summary>
		/// Only the None item turns the overlay off; each click here marks the project changed and
		/// resets the cursor.
		/// </summary>
		private void OverlayFileClick(object sender, RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Name == "OverlayNoneItem")
			{
				UseOverlay = false;
				OverlayFileMenu.Header = LocalizedString.GetStringResource("None");
				m_preview.UseOverlay = false;
			}
			ProjectChanged = true;
			Mouse.OverrideCursor = null;
		}

		/// <summary>
		/// Like MatteBrowseClick but loads the overlay; this dialog is opened with no owner window.
		/// </summary>
		private void OverlayBrowseClick(object sender, RoutedEventArgs e)
		{
			string path = String.Empty;
			Action<List<string>> sendFiles = delegate (List<string> files)
			{
				if (files != null
					&& files.Count > 0
					&& files[0] != null)
				{

					if (!TestFile(files[0], false))
						return;

					LoadSequence(files[0], false);
					AddMRUovlimage(files[0]);
					m_LastFileDir = Path.GetDirectoryName(files[0]);

					OverlayFileMenu.Header = Path.GetFileName(files[0]);
					UseOverlay = true;
					m_preview.UseOverlay = true;
					ProjectChanged = true;
				}
			};
			Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", m_LastFileDir, path, false, sendFiles, null, null);
		}

		/// <summary>
		/// Loads an overlay from the recent list once TestFile accepts it.
		/// </summary>
		private void OverlayRecentMenu_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Tag != null
				&& (menuitem.Tag as string) != string.Empty)
			{
				if (!TestFile(menuitem.Tag as string, false))
					return;

				AddMRUovlimage(menuitem.Tag as string);
				OverlayFileMenu.Header = Path.GetFileName(menuitem.Tag as string);
				ProjectChanged = true;
				LoadSequence(menuitem.Tag as string, false);
			}
		}

		/// <summary>
		/// Same builder as the matte submenu, bound to the overlay list and handler.
		/// </summary>
		private void OverlayRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem rmi = sender as MenuItem;
			if (rmi == null) return;

			rmi.Items.Clear();

			if (MRUovlimages.Count < 1)
			{
				MenuItem mi = new MenuItem();
				mi.Header = LocalizedString.GetStringResource("NoRecentItems");
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				mi.IsEnabled = false;
				rmi.Items.Add(mi);
				return;
			}

			foreach (string mru in MRUovlimages)
			{
				string grandfolder = Path.GetDirectoryName(mru);
				string folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(mru));
				string pfolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(grandfolder));
				string filename = Path.GetFileNameWithoutExtension(mru);
				MenuItem mi = new MenuItem();
				mi.Header = pfolder + "\\" + folder + "\\" + filename;
				mi.Tag = mru;
				mi.Click += OverlayRecentMenu_Click;
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				rmi.Items.Add(mi);
			}
		}

		/// <summary>
		/// The None item clears the forward track in both the property and the preview; AttachUI
		/// runs in all cases.
		/// </summary>
		private void AudioFileClick(object sender, RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Name == "AudioNoneItem")
			{
				AudioFile = string.Empty;
				AudioFileMenu.Header = LocalizedString.GetStringResource("None");
				m_preview.SetAudioTrack(string.Empty);
			}
			ProjectChanged = true;
			AttachUI();
		}

		/// <summary>
		/// TestFile in audio mode accepts a duration above 0 and at most 15 seconds; the track is
		/// then set on the preview directly, without the background load used for sequences.
		/// </summary>
		private void AudioBrowseClick(object sender, RoutedEventArgs e)
		{
			string path = String.Empty;
			Action<List<string>> sendFiles = delegate (List<string> files)
			{
				if (files != null
					&& files.Count > 0
					&& files[0] != null)
				{
					if (!TestFile(files[0], true))
						return;

					Mouse.OverrideCursor = Cursors.Wait;
					m_preview.SetAudioTrack(files[0]);
					AddMRUaudio(files[0]);
					m_LastFileDir = Path.GetDirectoryName(files[0]);

					AudioFile = files[0];
					AudioFileMenu.Header = Path.GetFileName(AudioFile);
					ProjectChanged = true;
					AttachUI();

					Mouse.OverrideCursor = null;
				}
			};

			string title = "Open";
			Win32OpenFileDialogUtil.ShowOpenFileDialog(title, m_LastFileDir, path, false, sendFiles, null, this);

		}

		/// <summary>
		/// Reverse-track version of AudioFileClick; Path.GetFileName of an empty string is empty,
		/// so RevAudioFile is cleared.
		/// </summary>
		private void RevAudioFileClick(object sender, RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Name == "AudioRevNoneItem")
			{
				RevAudioFile = Path.GetFileName(string.Empty);
				AudioFileMenu_OFF.Header = LocalizedString.GetStringResource("None");
				m_preview.SetRevAudioTrack(string.Empty);
			}
			ProjectChanged = true;
			AttachUI();
		}

		/// <summary>
		/// Reverse-track version of AudioBrowseClick; both tracks share the MRUaudio list.
		/// </summary>
		private void RevAudioBrowseClick(object sender, RoutedEventArgs e)
		{
			string path = String.Empty;
			Action<List<string>> sendFiles = delegate (List<string> files)
			{
				if (files != null
					&& files.Count > 0
					&& files[0] != null)
				{
					if (!TestFile(files[0], true))
						return;

					Mouse.OverrideCursor = Cursors.Wait;
					m_preview.SetRevAudioTrack(files[0]);
					AddMRUaudio(files[0]);
					m_LastFileDir = Path.GetDirectoryName(files[0]);

					RevAudioFile = files[0];
					AudioFileMenu_OFF.Header = Path.GetFileName(RevAudioFile);
					ProjectChanged = true;
					AttachUI();

					Mouse.OverrideCursor = null;
				}
			};

			string title = "Open";
			Win32OpenFileDialogUtil.ShowOpenFileDialog(title, m_LastFileDir, path, false, sendFiles, null, null);
		}

		/// <summary>
		/// A recent file that fails TestFile is left as it is, but AttachUI still runs.
		/// </summary>
		private void AudioRecentMenu_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Tag != null && menuitem.Tag as string != string.Empty)
			{
				if (TestFile(menuitem.Tag as string, true))
				{
					AddMRUaudio(menuitem.Tag as string);
					AudioFileMenu.Header = Path.GetFileName(menuitem.Tag as string);
					AudioFile = menuitem.Tag as string;
					m_preview.SetAudioTrack(AudioFile);
					ProjectChanged = true;
				}
			}
			AttachUI();
		}

		private void RevAudioRecentMenu_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;

			if (menuitem.Tag != null && menuitem.Tag as string != string.Empty)
			{
				if (TestFile(menuitem.Tag as string, true))
				{
					AddMRUaudio(menuitem.Tag as string);
					RevAudioFile = menuitem.Tag as string;
					AudioFileMenu_OFF.Header = Path.GetFileName(RevAudioFile);
					m_preview.SetRevAudioTrack(RevAudioFile);
					ProjectChanged = true;
				}
			}
			AttachUI();
		}

		/// <summary>
		/// Both audio submenus list the same MRUaudio entries and differ only in which track a
		/// click sets.
		/// </summary>
		private void AudioRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem rmi = sender as MenuItem;
			if (rmi == null) return;

			rmi.Items.Clear();

			if (MRUaudio.Count < 1)
			{
				MenuItem mi = new MenuItem();
				mi.Header = LocalizedString.GetStringResource("NoRecentItems");
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				mi.IsEnabled = false;
				rmi.Items.Add(mi);
				return;
			}

			foreach (string mru in MRUaudio)
			{
				string grandfolder = Path.GetDirectoryName(mru);
				string folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(mru));
				string pfolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(grandfolder));
				string filename = Path.GetFileNameWithoutExtension(mru);
				MenuItem mi = new MenuItem();
				mi.Header = pfolder + "\\" + folder + "\\" + filename;
				mi.Tag = mru;
				mi.Click += AudioRecentMenu_Click;
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				rmi.Items.Add(mi);
			}
		}

		private void RevAudioRecentMenu_SubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem rmi = sender as MenuItem;
			if (rmi == null) return;

			rmi.Items.Clear();

			if (MRUaudio.Count < 1)
			{
				MenuItem mi = new MenuItem();
				mi.Header = LocalizedString.GetStringResource("NoRecentItems");
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				mi.IsEnabled = false;
				rmi.Items.Add(mi);
				return;
			}

			foreach (string mru in MRUaudio)
			{
				string grandfolder = Path.GetDirectoryName(mru);
				string folder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(mru));
				string pfolder = Path.GetFileNameWithoutExtension(Path.GetDirectoryName(grandfolder));
				string filename = Path.GetFileNameWithoutExtension(mru);
				MenuItem mi = new MenuItem();
				mi.Header = pfolder + "\\" + folder + "\\" + filename;
				mi.Tag = mru;
				mi.Click += RevAudioRecentMenu_Click;
				mi.Style = (Style)FindResource("ComboBoxMenuItemStyle");
				rmi.Items.Add(mi);
			}
		}

		/// <summary>
		/// Shows a centred error and returns false for unusable input. In audio mode the file must
		/// report a duration above 0 and at most 15 seconds. Otherwise it needs 1 to 500 frames,
		/// and above 300 frames the user must confirm. Example: 400 frames opens the warning and
		/// returns false unless Load is chosen; 501 frames is refused outright.
		/// </summary>
		private bool TestFile(string filename, bool for_audio_use)
		{
			if (for_audio_use)
			{
				// look up audio info with SeqReader

				double dur = SeqReader.audio_duration(filename);
				if (dur == 0)
				{
					OKDialog error = new OKDialog();
					error.Dialog_Title.Content = LocalizedString.GetStringResource("UnsupportedFile");
					error.Dialog_Message.Text = LocalizedString.GetStringResource("FileMustContainAudioPeriod");
					error.WindowStartupLocation = WindowStartupLocation.Manual;
					DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
					// Centres the dialog on the primary display; the same calculation is used for
					// every dialog in this window.
					error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
					error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
					error.ShowDialog();
					return false;
				}
				else if (dur > 15)
				{
					OKDialog error = new OKDialog();
					error.Dialog_Title.Content = LocalizedString.GetStringResource("DurationTooLong");
					error.Dialog_Message.Text = LocalizedString.GetStringResource("AudioFileMustBeLessThan15SecondsLongPeriod");
					error.WindowStartupLocation = WindowStartupLocation.Manual;
					DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
					error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
					error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
					error.ShowDialog();
					return false;
				}
				else
				{
					return true;
				}
			}


			int numframes = SeqReader.duration_frames(filename);

			//check for < 0 frames.
			if (numframes <= 0)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("UnsupportedFile");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("MustBeAVideoFileOrImageSequencePeriod");
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
				error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return false;
			}

			//check to see if the file is too long.
			if (numframes > 500)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("DurationTooLong");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("VideoFileOrSequenceMustBeLessThan500FramesLongPeriod");
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
				error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
				error.ShowDialog();

				return false;
			}
			//warn when the file is long
			else
				if (numframes > 300)
			{
				CancelDialog warning = new CancelDialog();
				warning.Owner = this;
				warning.Dialog_Title.Content = LocalizedString.GetStringResource("Warning");
				warning.Dialog_Title.FontSize = 14;
				warning.Dialog_Title.Foreground = Brushes.Orange;
				warning.Dialog_Message.TextWrapping = TextWrapping.Wrap;
				warning.Dialog_Message.Text = LocalizedString.GetStringResource("Effects300Frames");
				warning.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
				warning.OKButton.Content = LocalizedString.GetStringResource("Load");

				if (warning.ShowDialog() != true)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Clamps the typed cut frame to 0..numframes: with 90 frames, 600 becomes 90 and -5
		/// becomes 0. The slider marker uses 0 for anything below 1.
		/// </summary>
		private void CutFrameTextSlider_FinishedEditing(object sender, EventArgs e)
		{
			TextSlider cftextslider = sender as TextSlider;
			if (cftextslider == null) return;
			CutFrame = Math.Min(m_preview.numframes(), Math.Max(0, (int)cftextslider.Value));
			m_preview.SetCutFrame(CutFrame);
			if (CutFrame < 1)
				ScrubSlider.CutPoint = 0;
			else
				ScrubSlider.CutPoint = CutFrame;
			AttachUI();
		}

		/// <summary>
		/// Maps the combo index to FrameRate and to an exact rational rate for the preview, for
		/// example 29.97 as 30000/1001 and 23.98 as 24000/1001. An index outside the list, such as
		/// -1, falls back to 29.97 at index 9. The chosen enum name is saved so Loaded can restore
		/// it.
		/// </summary>
		private void FrameRate_Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Selections made before the preview exists are ignored; Loaded selects the saved rate
			// again after creating it.
			if (m_preview == null) return;

			eFrameRates srfps = (eFrameRates)FrameRate_Combo.SelectedIndex;
			switch (srfps)
			{
				case eFrameRates.eRate_1_fps:
					FrameRate = 1;
					if (m_preview != null)
					{
						m_preview.numerator(1000);
						m_preview.denominator(1000);
					}
					break;
				case eFrameRates.eRate_5_fps:
					FrameRate = 5;
					if (m_preview != null)
					{
						m_preview.numerator(5000 * 10);
						m_preview.denominator(1000);
					}
					break;
				case eFrameRates.eRate_10_fps:
					FrameRate = 10;
					if (m_preview != null)
					{
						m_preview.numerator(10000);
						m_preview.denominator(1000);
					}
					break;
				case eFrameRates.eRate_125_fps:
					FrameRate = 12.5;
					if (m_preview != null)
					{
						m_preview.numerator((int)(12.5 * 1000));
						m_preview.denominator(1000);
					}
					break;
				case eFrameRates.eRate_1498_fps:
					FrameRate = 14.98;
					if (m_preview != null)
					{
						m_preview.numerator((int)(14.98 * 1000));
						m_preview.denominator(1000);
					}
					break;
				case eFrameRates.eRate_15_fps:
					FrameRate = 15;
					if (m_preview != null)
					{
						m_preview.numerator(15000);
						m_preview.denominator(1000);
					}
					break;
				case eFrameRates.eRate_2398_fps:
					FrameRate = 23.98;
					if (m_preview != null)
					{
						m_preview.numerator(24000);
						m_preview.denominator(1001);
					}
					break;
				case eFrameRates.eRate_24_fps:
					FrameRate = 24;
					if (m_preview != null)
					{
						m_preview.numerator(24 * 1000);
						m_preview.denominator(1000);
					}
					break;
				// 30000/1200 equals 25.
				case eFrameRates.eRate_25_fps:
					FrameRate = 25;
					if (m_preview != null)
					{
						m_preview.numerator(30000);
						m_preview.denominator(1200);
					}
					break;
				case eFrameRates.eRate_2997_fps:
					FrameRate = 29.97;
					if (m_preview != null)
					{
						m_preview.numerator(30000);
						m_preview.denominator(1001);
					}
					break;
				// 30000/600 equals 50.
				case eFrameRates.eRate_50_fps:
					FrameRate = 50;
					if (m_preview != null)
					{
						m_preview.numerator(30000);
						m_preview.denominator(600);
					}
					break;
				case eFrameRates.eRate_5994_fps:
					FrameRate = 59.97;
					if (m_preview != null)
					{
						m_preview.numerator(60000);
						m_preview.denominator(1001);
					}
					break;
				// Setting SelectedIndex here raises this handler again with index 9, which takes
				// the 29.97 case.
				default:
					FrameRate = 29.97;
					FrameRate_Combo.SelectedIndex = 9;
					if (m_preview != null)
					{
						m_preview.numerator(30000);
						m_preview.denominator(1001);
					}
					break;
			}

			// The index is read again so that the default branch saves the corrected rate.
			var framerate = (eFrameRates)FrameRate_Combo.SelectedIndex;
			SetSavedString("FrameRate", framerate.ToString());
			AttachUI();
		}

		/// <summary>
		/// Starts a background load of a matte or overlay and blocks input until it ends.
		/// sequencetoload is set first because the worker reads it. The property, menu header and
		/// recent list update at once. The progress dialog is made after the task starts, so
		/// ProgressUpdated and EndLoadSequence test it for null, and the window stays disabled
		/// until EndLoadSequence enables it.
		/// </summary>
		private void LoadSequence(string filename, bool matte)
		{
			sequencetoload = filename;

			if (matte)
			{
				BeginLoadSequenceDelegate fetcher = new BeginLoadSequenceDelegate(BeginLoadMatteSequence);
				Task.Run(() => { fetcher.Invoke(); });

				MatteFile = sequencetoload;
				MatteFileMenu.Header = Path.GetFileName(sequencetoload);
				AddMRUmatteimage(sequencetoload);
			}
			else
			{
				BeginLoadSequenceDelegate fetcher = new BeginLoadSequenceDelegate(BeginLoadOverlaySequence);
				Task.Run(() => { fetcher.Invoke(); });
				OverlayFile = sequencetoload;
				OverlayFileMenu.Header = Path.GetFileName(sequencetoload);
				AddMRUovlimage(sequencetoload);
			}

			// Disabling the window keeps other actions from starting while the preview is loading.
			IsHitTestVisible = false;
			Focusable = false;
			Mouse.OverrideCursor = Cursors.Wait;

			progressdialog = new ProgressDialog();
			progressdialog.WindowStartupLocation = WindowStartupLocation.Manual;
			DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
			progressdialog.Left = mode.Left + mode.Width / 2 - progressdialog.Width / 2;
			progressdialog.Top = mode.Top + mode.Height / 2 - progressdialog.Height / 2;
			progressdialog.Owner = this;
			progressdialog.Title = LocalizedString.GetStringResource("LoadingSequence");
			progressdialog.Message = Path.GetFileNameWithoutExtension(filename);
			progressdialog.ProgressVisibility = Visibility.Visible;
			progressdialog.Topmost = true; // hack hack, ensure on top
			progressdialog.Show();
		}



		private delegate void BeginLoadSequenceDelegate();
		/// <summary>
		/// Runs on a worker task: SetOverlayTrack does the slow load there, and on success the
		/// state and UI changes are marshalled to the UI thread with a blocking Invoke. For video
		/// overlays the fielding, play mode and frame rate are taken from the file. EndLoadSequence
		/// is then queued in every case, and the failure flag tells it which path to take.
		/// </summary>
		private void BeginLoadOverlaySequence()
		{
			Stopwatch clock = Stopwatch.StartNew(); // start a clock to time the load.
			OverlayFailed = false;

			if (m_preview.SetOverlayTrack(sequencetoload))
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						AddMRUovlimage(sequencetoload);
						UseOverlay = true;
						OverlayLoaded = true;
						OverlayFailed = false;
						m_preview.UseOverlay = true;
						if (m_preview.OverlayIsVideo())
						{
							Fielded = m_preview.fielded();
							PlayMode = m_preview.play_mode();
							if (m_preview.denominator() != 0)
							{
								// Picks the combo entry nearest the file's rate: 30000/1001 =
								// 29.97 gives index 9, 25/1 gives index 8. The table order must
								// match eFrameRates; a zero denominator leaves the combo alone.
								double[] FPSRATES = { 1.0, 5.0, 10.0, 12.5, 14.98, 15.0, 23.98, 24.0, 25.0, 29.97, 50.0, 59.94 };
								int idx = 9;
								double err = float.MaxValue;
								double rate = ((double)m_preview.numerator()) / (double)m_preview.denominator();
								for (int i = 0; i < FPSRATES.Count(); ++i)
								{
									if (Math.Abs(FPSRATES[i] - rate) < err)
									{
										err = Math.Abs(FPSRATES[i] - rate);
										idx = i;
									}
								}
								FrameRate_Combo.SelectedIndex = idx;
							}
						}
					}
				)
			   );
			}
			else
			{
				OverlayFailed = true;
			}
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EndLoadSequenceDelegate(EndLoadSequence), true);
			return;
		}

		/// <summary>
		/// Matte version of BeginLoadOverlaySequence; a matte carries no timing settings.
		/// </summary>
		private void BeginLoadMatteSequence()
		{
			Stopwatch clock = Stopwatch.StartNew(); // start a clock to time the load.
			MatteFailed = false;

			if (m_preview.SetMatteTrack(sequencetoload))
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						AddMRUmatteimage(sequencetoload);
						UseMatte = true;
						m_preview.UseMatte = true;
					}
				)
			   );
			}
			else
			{
				MatteFailed = true;
			}
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EndLoadSequenceDelegate(EndLoadSequence), true);
			return;
		}
		private delegate void EndLoadSequenceDelegate(bool arg);
		private delegate void BeginLoadProjectDelegate();
		private delegate void EndLoadProjectDelegate(bool arg);
		/// <summary>
		/// Runs on the UI thread, queued by the loaders, so the Invoke calls inside run directly. A
		/// failed overlay or matte clears that track, ends any project load, refreshes and shows an
		/// error. On success it refreshes, closes the progress dialog and, while a project is
		/// loading, starts the overlay after the matte.
		/// </summary>
		private void EndLoadSequence(bool loaded)
		{
			// if all done with this load, turn off the spinner cursor.

			if (OverlayFailed)
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						if (progressdialog != null)
						{
							progressdialog.Close();
							Mouse.OverrideCursor = null;
							progressdialog = null;
							IsHitTestVisible = true;
							Focusable = true;
						}

						m_preview.SetOverlayTrack(string.Empty);
						m_preview.UseOverlay = false;
						UseOverlay = false;
						OverlayFileMenu.Header = LocalizedString.GetStringResource("ChooseFileSequence");

						ProjectLoading = false;

						AttachUI();

						Focus();
						Mouse.OverrideCursor = null;
						OKDialog error = new OKDialog();
						error.Dialog_Title.Content = LocalizedString.GetStringResource("MissingOverlayAnimationSequence");
						error.Dialog_Message.Text = LocalizedString.GetStringResource("CouldNotReadOverlayAnimationSequencePeriod");
						error.Owner = this;
						error.WindowStartupLocation = WindowStartupLocation.Manual;
						DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
						error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
						error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
						error.ShowDialog();
					}
			   ) //closeing parameter for anon delegate
			  ); //closing parameter for invoke() call
				return;
			}
			else if (MatteFailed)
			{
				Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
					delegate ()
					{
						if (progressdialog != null)
						{
							progressdialog.Close();
							Mouse.OverrideCursor = null;
							progressdialog = null;
							IsHitTestVisible = true;
							Focusable = true;
						}

						// The preview track is emptied and both use flags cleared, so AttachUI
						// lays out the view without the matte.
						m_preview.SetMatteTrack(string.Empty);
						m_preview.UseMatte = false;
						UseMatte = false;
						if (TransitionType == eTransType.Wipe)
							MatteFileMenu.Header = LocalizedString.GetStringResource("None");
						else
							MatteFileMenu.Header = LocalizedString.GetStringResource("ChooseFileSequence");

						ProjectLoading = false;

						AttachUI();

						Focus();
						Mouse.OverrideCursor = null;
						OKDialog error = new OKDialog();
						error.Dialog_Title.Content = LocalizedString.GetStringResource("MissingTransitionAnimationSequence");
						error.Dialog_Message.Text = LocalizedString.GetStringResource("CouldNotReadTransitionAnimationSequencePeriod");
						error.Owner = this;
						error.WindowStartupLocation = WindowStartupLocation.Manual;
						DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
						error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
						error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
						error.ShowDialog();
					}
			   ) //closeing parameter for anon delegate
			  ); //closing parameter for invoke() call
				return;
			}

			//else it loaded fine..
			//update the UI on the GUI thread - just in case.
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					AttachUI();
					if (progressdialog != null)
					{
						progressdialog.Close();
						Mouse.OverrideCursor = null;
						progressdialog = null;
						IsHitTestVisible = true;
						Focusable = true;
					}

					// see if we're loading a project
					//if so we need to get the overlay sequence
					Focus();

					// Trace for a project with matte and overlay: LoadProject sets ProjectLoading,
					// clears OverlayLoaded and loads the matte. When the matte ends, this branch
					// marks the overlay as started and loads it, and the test below then clears
					// ProjectLoading at once. A project with only an overlay arrives here with
					// OverlayLoaded already true.
					if (ProjectLoading && UseOverlay && !OverlayLoaded)
					{
						OverlayLoaded = true;
						LoadSequence(OverlayFile, false);
					}

					if (!UseOverlay)
						ProjectLoading = false;
					else if (OverlayLoaded)
						ProjectLoading = false;

					Mouse.OverrideCursor = null;
				}
			)
		   );
		}

		/// <summary>
		/// Handles progress events from the preview's loads and from the compiler; updates are
		/// queued to the dispatcher and the dialog is checked again there. A Progress of -1 means a
		/// message only and hides the bar; completion events are ignored here.
		/// </summary>
		private void ProgressUpdated(object sender, ProgressArgs e)
		{
			if (!e.Complete)
			{
				if (progressdialog != null)
				{
					Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(
						delegate ()
						{
							if (progressdialog != null)
							{
								if (e.Progress == -1)
								{
									progressdialog.Message = e.Message;
									progressdialog.ProgressVisibility = Visibility.Hidden;
								}
								else
								{
									progressdialog.ProgressVisibility = Visibility.Visible;
									progressdialog.Percent = e.Progress;
								}
							}
						}
					   ) //closing parameter for anon delegate
				   ); //closing parameter for invoke call
				}

				return;
			}
		}

		private bool RequestFilename(string DialogTitle, ref string name)
		{
			TextEntryDialog lookdialog = new TextEntryDialog();
			lookdialog.Dialog_Title.Content = DialogTitle;
			lookdialog.WindowStartupLocation = WindowStartupLocation.Manual;
			DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
			lookdialog.Left = mode.Left + mode.Width / 2 - lookdialog.Width / 2;
			lookdialog.Top = mode.Top + mode.Height / 2 - lookdialog.Height / 2;
			lookdialog.OKButton.Content = LocalizedString.GetStringResource("Ok");
			lookdialog.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
			lookdialog.TextBoxLabel.Content = LocalizedString.GetStringResource("Filename");
			lookdialog.TextEntryField = Path.GetFileNameWithoutExtension(Path.GetFileName(EffectName));

			if (lookdialog.ShowDialog() == true)
			{
				name = lookdialog.TextEntryField;
				return true;
			}
			else
			{
				name = string.Empty;
				return false;
			}
		}

		/// <summary>
		/// Reads an .aseproj with XmlSerializer; a read or parse error returns false before
		/// anything in the window changes. It restores audio, cut frame, timing and files, resolves
		/// relative sequence paths against the project folder, remaps the stored transition number
		/// by version, selects the type, draws the thumbnail and starts the sequence loads, which
		/// finish after this returns true.
		/// </summary>
		private bool LoadProject(string filename)
		{
			if (filename == string.Empty)
				return false;

			AnimationStroreProject ase = null;
			try
			{
				XmlSerializer s = new XmlSerializer(typeof(AnimationStroreProject));
				FileStream f = File.OpenRead(filename);
				ase = s.Deserialize(f) as AnimationStroreProject;
				f.Close();
			}
			catch
			{
				return false;
			}
			EffectName = filename;
			ProjectNameText.Text = Path.GetFileNameWithoutExtension(filename);//set project name
			AudioFile = ase.AudioFile;
			RevAudioFile = ase.RevAudioFile;
			//sef menus
			if (string.IsNullOrEmpty(AudioFile))
				AudioFileMenu.Header = LocalizedString.GetStringResource("None");
			else
				AudioFileMenu.Header = Path.GetFileName(AudioFile);

			if (string.IsNullOrEmpty(RevAudioFile))
				AudioFileMenu_OFF.Header = LocalizedString.GetStringResource("None");
			else
				AudioFileMenu_OFF.Header = Path.GetFileName(RevAudioFile);

			m_preview.SetAudioTrack(AudioFile);
			m_preview.SetRevAudioTrack(RevAudioFile);

			// Stepping through 0 and 100 ensures at least one assignment changes the value, so
			// CutFrameChangedCallback runs even when the stored frame equals the current one.
			// Example: stored and current both 100 gives 0, then 100 (callback with 100), then 100
			// with no change.
			CutFrame = 0;
			CutFrame = 100;
			CutFrame = ase.CutFrame; 
			m_preview.SetCutFrame(CutFrame);
			FrameRate = ase.FrameRate;
			Fielded = ase.Interlaced;
			PlayMode = ase.PlayMode;
			MatteFile = ase.MatteSequence;
			OverlayFile = ase.OverlaySequence;
			string directory = Path.GetDirectoryName(filename);

			// Relative sequence paths are read relative to the project file: seq\a.png becomes
			// <project folder>\seq\a.png.
			if (!string.IsNullOrEmpty(MatteFile))
				if (!Path.IsPathRooted(MatteFile))
					MatteFile = Path.Combine(directory, MatteFile);
			if (!string.IsNullOrEmpty(OverlayFile))
				if (!Path.IsPathRooted(OverlayFile))
					OverlayFile = Path.Combine(directory, OverlayFile);

			Quality = ase.Quality;
			UseMatte = ase.UseMatte;
			UseOverlay = ase.UseOverlay;
			IconFrame = ase.IconFrame;
			// Only the matte flag goes to the preview here; the overlay flag is set when its load
			// succeeds.
			m_preview.UseMatte = UseMatte;

			if (!UseMatte)
			{
				if (TransitionType == eTransType.Wipe)
					MatteFileMenu.Header = LocalizedString.GetStringResource("None");
				else
					MatteFileMenu.Header = LocalizedString.GetStringResource("ChooseFileSequence");
			}

			// We need to handle old projects which saved the frame rate differently than we do here.
			if (FrameRate == 1.0)
			{
				FrameRate_Combo.SelectedIndex = 0;
				m_preview.numerator(1000);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 5.0)
			{
				FrameRate_Combo.SelectedIndex = 1;
				m_preview.numerator(5000);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 10.0)
			{
				FrameRate_Combo.SelectedIndex = 2;
				m_preview.numerator(10000);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 12.5)
			{
				FrameRate_Combo.SelectedIndex = 3;
				m_preview.numerator(12500);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 14.98)
			{
				FrameRate_Combo.SelectedIndex = 4;
				m_preview.numerator(14980);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 15.0)
			{
				FrameRate_Combo.SelectedIndex = 5;
				m_preview.numerator(15000);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 23.97 || FrameRate == 23.98)
			{
				FrameRate_Combo.SelectedIndex = 6;
				m_preview.numerator(24000);
				m_preview.denominator(1001);
			}
			else if (FrameRate == 24.0)
			{
				FrameRate_Combo.SelectedIndex = 7;
				m_preview.numerator(24000);
				m_preview.denominator(1000);
			}
			else if (FrameRate == 25.0)
			{
				FrameRate_Combo.SelectedIndex = 8;
				m_preview.numerator(30000);
				m_preview.denominator(1200);
			}
			else if (FrameRate == 29.97)
			{
				FrameRate_Combo.SelectedIndex = 9;
				m_preview.numerator(30000);
				m_preview.denominator(1001);
			}
			else if (FrameRate == 50.00)
			{
				FrameRate_Combo.SelectedIndex = 10;
				m_preview.numerator(30000);
				m_preview.denominator(600);
			}
			else if (FrameRate == 59.97)
			{
				FrameRate_Combo.SelectedIndex = 11;
				m_preview.numerator(60000);
				m_preview.denominator(1001);
			}
			else
			{
				// Values are matched with exact double equality, so any rate not written as one of
				// these literals falls back to 29.97.
				FrameRate_Combo.SelectedIndex = 9;
				m_preview.numerator(30000);
				m_preview.denominator(1001);
			}

			// Stored numbers are mapped onto eTransType (Wipe 0, WarpA 1, WarpB 2, WarpAB 3, Anim
			// 4). Before version 2 everything becomes Wipe; version 2 knows 0 to 2; 3 and above
			// with a minor below 5 used 3 for animation, which becomes 4; from minor 5 the numbers
			// already match. Unknown numbers become Wipe. The minor test applies to any major of 3
			// or more, so 4.0 takes the older table.
			if (ase.MajorVersion < 2)
			{
				// previous only supported wipe and no animation, so we need to force new projects to work.
				ase.TransitionType = 0;
			}
			else if (ase.MajorVersion == 2)
			{
				switch (ase.TransitionType)
				{
					case 0:
						ase.TransitionType = (int)eTransType.Wipe;
						break;
					case 1:
						ase.TransitionType = (int)eTransType.WarpA;
						break;
					case 2:
						ase.TransitionType = (int)eTransType.WarpB;
						break;
					default:
						ase.TransitionType = (int)eTransType.Wipe;
						break;
				}
			}
			else if (ase.MajorVersion >= 3)
			{
				if (ase.MinorVersion < 5)//old version
				{
					switch (ase.TransitionType)
					{
						case 0:
							ase.TransitionType = (int)eTransType.Wipe;
							break;
						case 1:
							ase.TransitionType = (int)eTransType.WarpA;
							break;
						case 2:
							ase.TransitionType = (int)eTransType.WarpB;
							break;
						case 3:
							ase.TransitionType = (int)eTransType.Anim;
							break;
						default:
							ase.TransitionType = (int)eTransType.Wipe;
							break;
					}
				}
				else //newer version ordering
				{
					switch (ase.TransitionType)
					{
						case 0:
							ase.TransitionType = (int)eTransType.Wipe;
							break;
						case 1:
							ase.TransitionType = (int)eTransType.WarpA;
							break;
						case 2:
							ase.TransitionType = (int)eTransType.WarpB;
							break;
						case 3:
							ase.TransitionType = (int)eTransType.WarpAB;
							break;
						case 4: 
							ase.TransitionType = (int)eTransType.Anim;
							break;
						default:
							ase.TransitionType = (int)eTransType.Wipe;
							break;
					}                   
				}
			}

			// Going through -1 makes the later selection a real change, so
			// TypeCombo_SelectionChanged stores the type in newpreview for BlackFade_Completed to
			// apply.
			TransitionTypeCombo.SelectedIndex = -1;    //force the change event.
			TransitionTypeCombo.SelectedIndex = ase.TransitionType;
			// SetDefaultIcon uses TransitionType as it stands now; a project PNG, if present, is
			// drawn over it below.
			SetDefaultIcon(TransitionType);

			// load the png
			string imgfilename = Path.ChangeExtension(EffectName, ".png");
			if (File.Exists(imgfilename))
			{
				try
				{
					System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
					System.Windows.Media.DrawingVisual drawVisual = new DrawingVisual();
					using (DrawingContext drawingContext = drawVisual.RenderOpen())
					{
						drawingContext.DrawImage(new System.Windows.Media.Imaging.BitmapImage(new Uri(imgfilename)), renderRect2);
					}
					IconImageRTB.Render(drawVisual);
				}
				catch
				{
					//blissfully ignored..
				}
			}

			// With a matte present the overlay is loaded second, so ProjectLoading tells
			// EndLoadSequence to start it.
			if (UseOverlay)
			{
				ProjectLoading = true;
				OverlayLoaded = false;
			}

			// now we load up transition sequence which will grab overlay after that is done.
			if (UseMatte)
			{
				LoadSequence(MatteFile, true);
			}
			else
			{
				// there is no transition to load, just the overlay
				OverlayLoaded = true;
				// OverlayLoaded is set first so that EndLoadSequence does not start this load a
				// second time.
				LoadSequence(OverlayFile, false);
			}

			return true;
		}

		/// <summary>
		/// Writes the thumbnail PNG and the .aseproj for the current state. An untitled project or
		/// saveas asks for a path, and saveas onto an existing file asks to replace it. Returns
		/// false on cancel or when the project cannot be written; PNG errors are ignored. On
		/// success the project enters the recent list and the dirty flag is cleared.
		/// </summary>
		private bool SaveProject(bool saveas)
		{
			string effectFolder = Path.GetDirectoryName(EffectName) + "\\";

			// The single | evaluates both sides; the result matches ||.
			if (EffectName == LocalizedString.GetStringResource("Untitled") | saveas)
			{
				// save as, change the name 
				System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
				sfd.Title = LocalizedString.GetStringResource("SaveProject");
				sfd.DefaultExt = "aseproj";
				sfd.FileName = "Untitled.aseproj";
				sfd.Filter = "Animation Store Creator Project (*.aseproj)|*.aseproj";
				if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					EffectName = sfd.FileName;
					effectFolder = Path.GetDirectoryName(EffectName);
				}
				else
					return false;
			}

			// Only saveas asks before overwriting; a plain save rewrites EffectName without
			// asking.
			if (saveas && File.Exists(EffectName))
			{
				CancelDialog warning = new CancelDialog();
				warning.Owner = this;
				warning.Dialog_Title.Content = LocalizedString.GetStringResource("Warning");
				warning.Dialog_Title.FontSize = 14;
				warning.Dialog_Title.Foreground = Brushes.Orange;
				warning.Dialog_Message.TextWrapping = TextWrapping.Wrap;
				warning.Dialog_Message.Text = LocalizedString.GetStringResource("AnEffectExistsWithThisNamePeriod");
				warning.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
				warning.OKButton.Content = LocalizedString.GetStringResource("Replace");

				if (warning.ShowDialog() != true)
				{
					return false;
				}
			}

			// build path in Effect stores
			if (!Directory.Exists(effectFolder))
				Directory.CreateDirectory(effectFolder);

			// main applicationhas already written our icon to this IconImageRTB.. just grab it.
			string imgfilename = Path.ChangeExtension(EffectName, ".png");

			// Save it out as a PNG file
			if ((TransitionType == eTransType.Anim) && (LargeIconBitmap != null))
			{
				try
				{
					if (File.Exists(imgfilename))
						File.Delete(imgfilename);

					PngBitmapEncoder encoder = new PngBitmapEncoder();
					encoder.Frames.Add(BitmapFrame.Create(LargeIconBitmap));
					using (Stream stream = File.Create(imgfilename))
					{
						encoder.Save(stream);
					}

				}
				catch
				{
					//blissfully ignored..
				}
			}
			else
			{
				try
				{
					if (File.Exists(imgfilename))
						File.Delete(imgfilename);
					PngBitmapEncoder encoder = new PngBitmapEncoder();
					encoder.Frames.Add(BitmapFrame.Create(IconImageRTB));
					using (Stream stream = File.Create(imgfilename))
					{
						encoder.Save(stream);
					}

				}
				catch
				{
					//blissfully ignored..
				}
			}

			// save project
			AnimationStroreProject ase = new AnimationStroreProject();
			ase.AudioFile = AudioFile;
			ase.RevAudioFile = RevAudioFile;
			ase.CutFrame = CutFrame;
			ase.FrameRate = FrameRate;
			ase.Interlaced = Fielded;
			ase.PlayMode = PlayMode;
			ase.MatteSequence = MatteFile;
			ase.OverlaySequence = OverlayFile;
			ase.TransitionType = (int)TransitionType;
			ase.Quality = Quality;
			ase.UseMatte = UseMatte;
			ase.UseOverlay = UseOverlay;
			ase.IconFrame = IconFrame;
			// Storing the current version makes LoadProject read this file with the newest
			// transition numbering.
			ase.MajorVersion = svMAJOR;
			ase.MinorVersion = svMINOR;
			XmlSerializer sw = new XmlSerializer(typeof(AnimationStroreProject));
			string filename = Path.GetFileNameWithoutExtension(EffectName);
			ProjectNameText.Text = filename;
			try
			{
				// The name is rebuilt from the folder and the file name of EffectName, so the file
				// on disk always ends in .aseproj.
				TextWriter writer = new StreamWriter(effectFolder + "\\" + filename + ".aseproj");
				sw.Serialize(writer, ase);
				writer.Close();
			}
			catch
			{
				return false;
			}
			//add to the saved files
			AddMRUproject(EffectName);

			ProjectChanged = false;
			return true;
		}

		/// <summary>
		/// Returns true when the current project may be discarded: nothing changed, the user chose
		/// not to save, or the save succeeded. Closing the dialog without a choice returns false.
		/// </summary>
		private bool CheckForSave()
		{
			if (ProjectChanged)
			{
				// ask to preserver the changes
				SaveCheckDialog dlg = new SaveCheckDialog();
				if (dlg.ShowDialog() != true) { return false; }

				if (dlg.DoSave)
				{
					return SaveProject(false);
				}
			}
			return true;
		}

		private void OnSetIconClick(object sender, RoutedEventArgs e)
		{
			ProjectChanged = true;
			UpdateIcon();
		}

		/// <summary>
		/// Captures the thumbnail. Animation effects render only the overlay into LargeIconBitmap
		/// at canvas size; other types render the visible preview canvas. The capture is scaled
		/// into ThumbSizeX by ThumbSizeY and replaces the old thumbnail after Clear.
		/// </summary>
		private void UpdateIcon()
		{
			System.Windows.Media.ImageSource source2write = null;
			if (TransitionType == eTransType.Anim)
			{
				// we need to do a special capture of the overlay graphics over black.
				LargeIconBitmap = new WriteableBitmap((int)PreviewCanvas.Width, (int)PreviewCanvas.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);
				m_preview.RenderOverlayOnly(LargeIconBitmap);
				source2write = LargeIconBitmap;
			}
			else
			{
				RenderTargetBitmap pThumb = new RenderTargetBitmap((int)PreviewCanvas.Width, (int)PreviewCanvas.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
				pThumb.Render(PreviewCanvas);
				source2write = pThumb;
			}

			System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
			DrawingVisual drawVisual = new DrawingVisual();
			using (DrawingContext drawingContext = drawVisual.RenderOpen())
			{
				drawingContext.DrawImage(source2write, renderRect2);
			}

			renderRect2 = new Rect(0, 0, source2write.Width, source2write.Height);
			IconImageRTB.Clear();
			IconImageRTB.Render(drawVisual);
		}

		/// <summary>
		/// Resets to an empty Untitled project once CheckForSave allows it. All tracks are cleared
		/// in the preview and menus, the default A and B pictures and thumbnail come back, and the
		/// cut frame returns to 1. Fielding and play mode keep their values and are sent to the
		/// preview again.
		/// </summary>
		private void OnNewCLick(object sender, RoutedEventArgs e)
		{
			if (!CheckForSave())
			{
				return;
			}

			m_preview.SetMatteTrack(string.Empty);
			m_preview.UseMatte = false;
			UseMatte = false;
			if (TransitionType == eTransType.Wipe)
				MatteFileMenu.Header = LocalizedString.GetStringResource("None");
			else
				MatteFileMenu.Header = LocalizedString.GetStringResource("ChooseFileSequence");

			m_preview.SetOverlayTrack(string.Empty);
			m_preview.UseOverlay = false;
			UseOverlay = false;
			OverlayFileMenu.Header = LocalizedString.GetStringResource("None");

			m_preview.SetAudioTrack(string.Empty);
			m_preview.SetRevAudioTrack(string.Empty);
			AudioFileMenu.Header = LocalizedString.GetStringResource("None");
			AudioFileMenu_OFF.Header = LocalizedString.GetStringResource("None");

			EffectName = LocalizedString.GetStringResource("Untitled");
			ProjectNameText.Text = LocalizedString.GetStringResource("Untitled");
			m_preview.fielded(Fielded);
			m_preview.play_mode(PlayMode);

			PreviewCanvas.Width = m_previewsizeX;
			PreviewCanvas.Height = m_previewsizeY;


			bma = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/FullScreenA.png"));
			bma.DecodePixelWidth = m_previewsizeX;
			bma.DecodePixelHeight = m_previewsizeY;
			PreviewAImage.Source = bma;
			PreviewAImage.Width = m_previewsizeX;
			PreviewAImage.Height = m_previewsizeY;

			bmb = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/B_Graphic.png"));
			bmb.DecodePixelWidth = m_previewsizeX;
			bmb.DecodePixelHeight = m_previewsizeY;
			PreviewBImage.Source = bmb;
			PreviewBImage.Width = m_previewsizeX;
			PreviewBImage.Height = m_previewsizeY;

			OverlayImage.Width = m_previewsizeX;
			OverlayImage.Height = m_previewsizeY;
			ThumbnailRect.Fill = new ImageBrush(IconImageRTB);

			CutFrame = 1;

			ScrubSlider.Value = 0;

			System.Windows.Media.Imaging.BitmapImage iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/A over B.png"));
			iconbg.DecodePixelWidth = IconImageRTB.PixelWidth;
			iconbg.DecodePixelHeight = IconImageRTB.PixelHeight;

			System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
			DrawingVisual drawVisual = new DrawingVisual();
			using (DrawingContext drawingContext = drawVisual.RenderOpen())
			{
				drawingContext.DrawImage(iconbg, renderRect2);
			}
			IconImageRTB.Render(drawVisual);
			m_preview.SetWarpPreviewImageA(bma);
			m_preview.SetWarpPreviewImageB(bmb);

			AttachUI();


		}
		/// <summary>
		/// Opens the project chosen in the file dialog once CheckForSave allows it; the thumbnail
		/// is then loaded from the matching .png, with the A-over-B picture as fallback.
		/// </summary>
		private void OnOpenCLick(object sender, RoutedEventArgs e)
		{
			if (!CheckForSave())
			{
				return;
			}

			string path = "Project Files|*.aseproj";
			Action<List<string>> sendFiles = delegate (List<string> files)
			{
				if (files != null
					&& files.Count > 0
					&& files[0] != null)
				{
					LoadProject(files[0]);
					ProjectChanged = false;
					m_lastProjecDir = Path.GetDirectoryName(files[0]);

					//load the png
					string imgfilename = Path.ChangeExtension(files[0], ".png");
					bool iconloaded = false;
					if (File.Exists(imgfilename))
					{
						try
						{
							System.Windows.Media.Imaging.BitmapImage iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgfilename));
							iconbg.DecodePixelWidth = IconImageRTB.PixelWidth;
							iconbg.DecodePixelHeight = IconImageRTB.PixelHeight;

							System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
							DrawingVisual drawVisual = new DrawingVisual();
							using (DrawingContext drawingContext = drawVisual.RenderOpen())
							{
								drawingContext.DrawImage(iconbg, renderRect2);
							}
							IconImageRTB.Render(drawVisual);
							iconloaded = true;
						}
						catch
						{

						}
					}

					// load The default black and white image... things just werent working!!
					if (!iconloaded)
					{
						System.Windows.Media.Imaging.BitmapImage iconbg = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Application.Animation Store Creator;component/Images/A over B.png"));
						iconbg.DecodePixelWidth = IconImageRTB.PixelWidth;
						iconbg.DecodePixelHeight = IconImageRTB.PixelHeight;

						System.Windows.Rect renderRect2 = new Rect(0, 0, ThumbSizeX, ThumbSizeY);
						DrawingVisual drawVisual = new DrawingVisual();
						using (DrawingContext drawingContext = drawVisual.RenderOpen())
						{
							drawingContext.DrawImage(iconbg, renderRect2);
						}
						IconImageRTB.Render(drawVisual);
					}
				}
			};
			Win32OpenFileDialogUtil.ShowOpenFileDialog("Open", m_lastProjecDir, path, false, sendFiles, null, this);

		}
		private void OnMinimizeClicked(object sender, RoutedEventArgs e)
		{
			this.WindowState = System.Windows.WindowState.Minimized;
		}

		/// <summary>
		/// Checks before saving: warp types need a loaded warp sequence, and with a matte in use
		/// both sequences must be the same length. Example: a 90-frame matte with a 91-frame
		/// overlay is refused.
		/// </summary>
		private void Save_Click(object sender, RoutedEventArgs e)
		{
			// make sure if transitions are enabled that sequence is set...
			if (TransitionType != eTransType.Wipe &&
				TransitionType != eTransType.Anim &&
				m_preview.MatteFrames() == 0)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("MissingWarpSequence");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("YouMustSelectAWarpSequencePeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
				error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			//make sure the overlay and matte are the same length if they are
			if (UseMatte &&
				m_preview.MatteFrames() > 0 &&
				m_preview.OverlayFrames() > 0 &&
				m_preview.MatteFrames() != m_preview.OverlayFrames())
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("ImageSequenceLengthsDoNotMatch");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("BothSequencesMustHaveTheSameNumberOfFramesPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
				error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			//good..
			SaveProject(false);
		}

		/// <summary>
		/// Save-as checks only that the lengths match, not the warp sequence.
		/// </summary>
		private void SaveAs_Click(object sender, RoutedEventArgs e)
		{
			if (UseMatte && m_preview.MatteFrames() > 0 && m_preview.OverlayFrames() > 0 && m_preview.MatteFrames() != m_preview.OverlayFrames())
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("ImageSequenceLengthsDoNotMatch");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("BothSequencesMustHaveTheSameNumberOfFramesPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				DisplayMode errmode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
				error.Left = errmode.Left + errmode.Width / 2 - error.Width / 2;
				error.Top = errmode.Top + errmode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			//good..
			SaveProject(true);
		}

		/// <summary>
		/// Builds an installer: registration gate; then refresh and checks (length match, warp
		/// sequence, 15 s limit for non-animations, audio files present, memory estimate); then
		/// save the project, ask for installer settings and start the compile. Because
		/// MakeInstaller is set, CompileComplete then runs the installer compiler.
		/// </summary>
		private void MakeInstaller_Click(object sender, RoutedEventArgs e)
		{


			// Allowed when the application property isVisible is true, in developer mode, or when
			// registered.
			if (!((bool)System.Windows.Application.Current.Properties["isVisible"] || Registration.GetRegistrationObject().IsDeveloperMode() || Registration.GetRegistrationObject().IsRegistered()))
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("AscNotRegistered");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaEffectCreationIsDisabledPeriod");
				error.Owner = this;
				error.ShowDialog();
				return;
			}

			// Refresh first so Duration and GPUpercentage match the current state before they are
			// checked.
			AttachUI();
			DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;

			if (UseMatte && m_preview.MatteFrames() > 0 && m_preview.OverlayFrames() > 0 && m_preview.MatteFrames() != m_preview.OverlayFrames())
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("ImageSequenceLengthsDoNotMatch");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("BothSequencesMustHaveTheSameNumberOfFramesPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			// make sure if transitions are enabled that sequence is set...
			if (TransitionType != eTransType.Wipe &&
				TransitionType != eTransType.Anim &&
				m_preview.MatteFrames() == 0)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("MissingWarpSequence");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("YouMustSelectAWarpSequencePeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			if (TransitionType != eTransType.Anim && Duration > 15)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("DurationLimitExceeded");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("WarpsAndWipesMustNotExceed15SecondsInLengthPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			//check that the files exist that we have
			if (!string.IsNullOrEmpty(AudioFile) && !File.Exists(AudioFile))
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("AudioFileMissing");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("TheSelectedForwardAudioFileCanNotBeFoundPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			if (!string.IsNullOrEmpty(RevAudioFile) && !File.Exists(RevAudioFile))
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("AudioFileMissing");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("TheSelectedReverseAudioFileCanNotBeFoundPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			// make sure Effect is not over buffer limits
			if (GPUpercentage > 100.0)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("MemoryLimitExceeded");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("PleaseLowerQualitySettingOrReduceLengthPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			//Prompt the user to save if need be
			if (string.IsNullOrEmpty(EffectName) || EffectName == LocalizedString.GetStringResource("Untitled"))
			{
				// Untitled projects get this notice, and SaveProject below then asks for a
				// location.
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("ProjectMustBeSaved");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("ProjectMustBeSavedBeforeCreatingAnInstallerPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
			}

			// save effect
			if (!SaveProject(false))
				return;

			//setup installer info
			Installer installdialog = new Installer();
			// Animation effects go to the frame buffer folder and get .animbuf; the rest go to the
			// animation stores folder with .effect.
			if (TransitionType == eTransType.Anim)
				installdialog.EffectLocation = "Effects\\Frame Buffer Animations";
			else
				installdialog.EffectLocation = "Effects\\Animation Stores";
			installdialog.Owner = this;
			installdialog.WindowStartupLocation = WindowStartupLocation.Manual;
			installdialog.Left = mode.Left + mode.Width / 2 - installdialog.Width / 2;
			installdialog.Top = mode.Top + mode.Height / 2 - installdialog.Height / 2;
			installdialog.ShowInTaskbar = false;
			installdialog.ShowDialog();

			if (installdialog.DialogResult != true)
				return;

			//start effect creation
			MakeInstaller = true;
			tempdir = installdialog.tempdir;
			outputname = installdialog.outputname;
			outputdirectory = installdialog.outputdirectory;
			IsHitTestVisible = false;
			Focusable = false;
			Mouse.OverrideCursor = Cursors.Wait;

			progressdialog = new ProgressDialog();
			progressdialog.WindowStartupLocation = WindowStartupLocation.Manual;
			progressdialog.Left = mode.Left + mode.Width / 2 - progressdialog.Width / 2;
			progressdialog.Top = mode.Top + mode.Height / 2 - progressdialog.Height / 2;
			progressdialog.Owner = this;
			progressdialog.Title = LocalizedString.GetStringResource("CreatingEffect");
			progressdialog.Message = Path.GetFileNameWithoutExtension(EffectName);
			progressdialog.ProgressVisibility = Visibility.Visible;
			progressdialog.Topmost = true; // hack hack, ensure on top
			progressdialog.Show();


			string mainfile = installdialog.InstallerEffectName;

			if (TransitionType == eTransType.Anim)
				mainfile = Path.ChangeExtension(mainfile, ".animbuf");
			else
				mainfile = Path.ChangeExtension(mainfile, ".effect");

			// The compiled effect goes into an Effect folder under the installer's temp directory,
			// with the project thumbnail copied beside it.
			string filename = tempdir + "\\Effect\\" + mainfile;

			//copy the icon into position, to the instaler file
			string imgfilename = Path.ChangeExtension(EffectName, ".png");

			string dest = Path.ChangeExtension(filename, ".png");
			if (File.Exists(imgfilename))
			{
				if (!Directory.Exists(Path.GetDirectoryName(filename)))
				{
					try
					{
						Directory.CreateDirectory(Path.GetDirectoryName(filename));
					}
					catch
					{
						return;
					}
				}

				try
				{
					File.Copy(imgfilename, dest, true);
				}
				catch
				{
					return;
				}
			}

			// The preview writes the effect description to a temp file, AudioConverter is run on
			// that file, and CompileTask compiles it to filename, reporting through
			// ProgressUpdated and CompileComplete.
			xmlname = System.IO.Path.GetTempFileName();
			m_preview.WriteXML(xmlname, Quality);
			AudioConverter ac = new AudioConverter();
			if (!ac.Convert(xmlname))
				return;

			compiler = new CompileTask();
			compiler.OnCompileProgress += new PreviewDevice.LoadSequenceProgressEventHandler(ProgressUpdated);
			compiler.OnCompileComplete += CompileComplete;
			compiler.CompileEffect(xmlname, filename);
		}

		private delegate void BeginCompileEffectDelegate(string xmlfile, string filename);

		private delegate void EndCompileEffectDelegate(bool arg);
		/// <summary>
		/// Marshals to the UI thread, ends the installer build, enables the window again and
		/// reports a general failure.
		/// </summary>
		private void ShowInstallerError()
		{
			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					MakeInstaller = false;
					AttachUI();
					if (progressdialog != null)
					{
						progressdialog.Close();
						Mouse.OverrideCursor = null;
						progressdialog = null;
						IsHitTestVisible = true;
						Focusable = true;
					}

					Focus();

					Mouse.OverrideCursor = null;
					OKDialog error = new OKDialog();
					error.Dialog_Title.Content = LocalizedString.GetStringResource("CreationFailed");
					error.Dialog_Message.Text = LocalizedString.GetStringResource("WereSorryCommaEhPeriodAnUnrecognizedErrorConditionPreventedTheInstallerFromBeingCreatedPeriod");
					error.Owner = this;
					error.WindowStartupLocation = WindowStartupLocation.Manual;
					DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
					error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
					error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
					error.ShowDialog();
				}
			   ) //closeing parameter for anon delegate
			  ); //closing parameter for invoke() call

		}
		/// <summary>
		/// Runs the installer script compiler on tempdir\InstallScript.iss. The compiler is looked
		/// for in a subfolder of the application folder, then at a path relative to it, and any
		/// missing piece reports an error. A background thread starts the process and waits for it,
		/// and CompilerProcess_Exited finishes the UI work.
		/// </summary>
		private void CompileInstaller()
		{
			CompilerProcess = null;

			if (string.IsNullOrEmpty(tempdir))
			{
				ShowInstallerError();
				return;
			}

			CompilerProcess = null;
			string infoname = tempdir + "\\InstallScript.iss";
			if (!File.Exists(infoname))
			{
				ShowInstallerError();
				return;
			}

			// find the path to compiler and run the sucker
			string strWorkPath = "C:\\";
			DirectoryInfo dirApp = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
			if (dirApp != null)
			{
				strWorkPath = dirApp.FullName + "\\";
			}
			string executable = strWorkPath + "Inno Setup\\ISCC.exe";
			if (!File.Exists(executable))
			{
				executable = strWorkPath + "..\\..\\Source (Shared)\\Installer\\Inno Setup 5\\ISCC.exe";
			}

			if (!File.Exists(executable))
			{
				ShowInstallerError();
				return;
			}

			// The script path is quoted so a path with spaces reaches the compiler as one
			// argument.
			string fullargs = " \"" + infoname + "\"";

			ThreadStart worker = new ThreadStart(() =>
			{
				try
				{
					CompilerProcess = new Process();
					CompilerProcess.StartInfo.Arguments = fullargs;
					CompilerProcess.StartInfo.FileName = executable;
					CompilerProcess.StartInfo.UseShellExecute = false;
					CompilerProcess.StartInfo.RedirectStandardOutput = false;
					CompilerProcess.StartInfo.RedirectStandardError = false;
					CompilerProcess.StartInfo.CreateNoWindow = true;
					// EnableRaisingEvents must be true for Exited to fire.
					CompilerProcess.Exited += CompilerProcess_Exited;
					CompilerProcess.EnableRaisingEvents = true;
					CompilerProcess.Start();
					CompilerProcess.WaitForExit();
				}
				catch (Exception e)
				{
					ExceptionLogger.LogException(e);
				}
			});

			Thread _scanningThread = new Thread(worker);
			// A background thread does not keep the process alive when the application exits.
			_scanningThread.IsBackground = true;
			_scanningThread.Start();
		}

		/// <summary>
		/// Raised off the UI thread. A non-zero exit code counts as failure, and an exit code that
		/// cannot be read counts as success. The UI is restored on the dispatcher either way.
		/// </summary>
		private void CompilerProcess_Exited(object sender, EventArgs e)
		{
			bool error = false;
			Process myprocess = sender as Process;
			if (myprocess != null)
			{
				try
				{
					error = (myprocess.ExitCode != 0);
				}
				catch
				{

				}
			}

			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					if (error)
						ShowInstallerError();

					MakeInstaller = false;
					AttachUI();
					if (progressdialog != null)
					{
						progressdialog.Close();
						Mouse.OverrideCursor = null;
						progressdialog = null;
						IsHitTestVisible = true;
						Focusable = true;
					}

					Focus();
					Mouse.OverrideCursor = null;
				}
			   ) //closeing parameter for anon delegate
			  ); //closing parameter for invoke() call
		}
		/// <summary>
		/// Runs when CompileTask finishes, for both export and installer builds. The temp XML is
		/// deleted; then either the installer step follows, or the window is enabled again and an
		/// error is shown if the compile failed.
		/// </summary>
		private void CompileComplete(object sender, EventArgs e)
		{
			bool error = (compiler.Status == CompileStatus.Error);

			Dispatcher.Invoke(DispatcherPriority.Normal, new Action(
				delegate ()
				{
					if (File.Exists(xmlname))
					{
						try
						{
							File.Delete(xmlname);
						}
						catch
						{

						}
					}

					if (!error && MakeInstaller)
					{
						CompileInstaller();
					}
					else
					{
						AttachUI();
						if (progressdialog != null)
						{
							progressdialog.Close();
							Mouse.OverrideCursor = null;
							progressdialog = null;
							IsHitTestVisible = true;
							Focusable = true;
						}

						Focus();
						Mouse.OverrideCursor = null;

						if (error)
						{
							OKDialog fmderror = new OKDialog();
							fmderror.Dialog_Title.Content = LocalizedString.GetStringResource("CreationFailed");
							fmderror.Dialog_Message.Text = LocalizedString.GetStringResource("TheEffectWasNotCreatedPeriod");
							fmderror.Owner = this;
							fmderror.WindowStartupLocation = WindowStartupLocation.Manual;
							DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;
							fmderror.Left = mode.Left + mode.Width / 2 - fmderror.Width / 2;
							fmderror.Top = mode.Top + mode.Height / 2 - fmderror.Height / 2;
							fmderror.ShowDialog();

						}
					}
				}
			   ) //closeing parameter for anon delegate
			  ); //closing parameter for invoke() call
		}

		/// <summary>
		/// Rebuilt each time it opens. It offers the local machine, tagged with a marker string,
		/// when hosted or when _isHlc is set, then one item per remote system found. Remote items
		/// keep a null Tag so OnExport treats them as remote.
		/// </summary>
		private void OnExportToLiveSubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem rmi = sender as MenuItem;
			if (rmi == null) return;
			rmi.Items.Clear();

			if (!standalone || _isHlc)
			{
				MenuItem mi = new MenuItem();
				mi.Header = thisMachineString;
				mi.Tag = "###localmachine###";
				mi.Click += OnExport;
				rmi.Items.Add(mi);
			}

			if (_NdiFind == IntPtr.Zero)
			{
				InitRemoteIdentifySources();
			}

			uint n = 0;
			int sourceSz = 0;
			IntPtr p_sources = IntPtr.Zero;
			if (_NdiFind != IntPtr.Zero)
			{
				// The finder returns a native array of source_t; each entry is read by offsetting
				// the pointer by i times the struct size.
				sourceSz = Marshal.SizeOf(typeof(ZennoNia.NDIlib.source_t));
				p_sources = ZennoNia.NDIlib.find_get_current_sources(_NdiFind, ref n);
			}

			if (n > 0)
			{
				// The separator divides the local item, which hosted mode always adds, from the
				// remote ones.
				if (!standalone)
				{
					/* seperator */
					Separator sep = new Separator();
					rmi.Items.Add(sep);
				}

				List<string> systemList = new List<string>();

				// populate from NDI
				for (int i = 0; i < n; ++i)
				{
					ZennoNia.NDIlib.source_t source = (ZennoNia.NDIlib.source_t)Marshal.PtrToStructure(IntPtr.Add(p_sources, i * sourceSz), typeof(ZennoNia.NDIlib.source_t));
					string ndiName = Framework.UI.Utf8.Utf8ToString(source.p_ndi_name, null);
					// Source names take the form SYSTEM (source); the text before " (" is the
					// system name, and each system is listed once. Example: HOST1 (Out 1) and
					// HOST1 (Out 2) give one item, HOST1. Names with no " (", or starting with it,
					// are skipped.
					int lbracket = ndiName.IndexOf(" (");
					if (lbracket > 0)
					{
						string sysName = ndiName.Substring(0, lbracket);
						if (!systemList.Contains(sysName))
						{
							systemList.Add(sysName);
							MenuItem mi = new MenuItem();
							mi.Header = sysName;
							mi.Tag = null;
							mi.Click += OnExport;
							rmi.Items.Add(mi);
						}
					}
				}
			}
			else
			{
				// Only standalone mode shows the placeholder; in hosted mode the local item is
				// still there.
				if (standalone)
				{
					MenuItem mi = new MenuItem();
					mi.Header = LocalizedString.GetStringResource("NoRemoteSystemsFound");
					mi.IsEnabled = false;
					rmi.Items.Add(mi);
				}
			}
			return;
		}

		/// <summary>
		/// Exports the effect straight to a machine. After the registration gate and the checks
		/// (overlay present, lengths match, audio files exist) the project is saved. A remote
		/// target writes to that system's shared effect folder, in a User subfolder created if
		/// needed, with the thumbnail copied; a local target writes under the local effect folders.
		/// Duration and memory are checked after AttachUI, then CompileTask compiles straight to
		/// the target file.
		/// </summary>
		private void OnExport(object sender, RoutedEventArgs e)
		{
			if (!((bool)System.Windows.Application.Current.Properties["isVisible"] || Registration.GetRegistrationObject().IsDeveloperMode() || Registration.GetRegistrationObject().IsRegistered()))
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("AscNotRegistered");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaEffectCreationIsDisabledPeriod");
				error.Owner = this;
				error.ShowDialog();
				return;
			}

			MenuItem menuitem = sender as MenuItem;
			if (menuitem == null) return;
			// get an exchange directory
			DisplayMode mode = DisplayManager.PrimaryDisplay.CurrentDisplayMode;

			remoteExportLoc = string.Empty;

			if (m_preview.OverlayFrames() == 0)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("MissingOverlaySequence");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("YouMustSelectAnOverlaySequencePeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;

			}

			//make sure the overlay and matte are the same length if they are
			if (UseMatte &&
				m_preview.MatteFrames() > 0 &&
				m_preview.OverlayFrames() > 0 &&
				m_preview.MatteFrames() != m_preview.OverlayFrames())
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("ImageSequenceLengthsDoNotMatch");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("BothSequencesMustHaveTheSameNumberOfFramesPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			if (!string.IsNullOrEmpty(AudioFile) && !File.Exists(AudioFile))
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("AudioFileMissing");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("TheSelectedForwardAudioFileCanNotBeFoundPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			if (!string.IsNullOrEmpty(RevAudioFile) && !File.Exists(RevAudioFile))
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("AudioFileMissing");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("TheSelectedReverseAudioFileCanNotBeFoundPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			//Prompt the user to save if need be
			if (!SaveProject(false))
				return;

			if (menuitem.Tag == null) //this is a remote connection
			{

				Mouse.OverrideCursor = Cursors.Wait;
				ProgressDialog progress = new ProgressDialog();//show progress window
				progress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				progress.Title = LocalizedString.GetStringResource("ContactingRemoteMachine");
				progress.Message = LocalizedString.GetStringResource("PleaseWaitEllipsis");
				progress.CancelButton.Visibility = Visibility.Collapsed;
				progress.ProgressVisibility = Visibility.Collapsed;
				progress.Percent = 0;
				progress.ShowActivated = true;
				progress.Owner = this;
				progress.Show();

				string mainFileName = Path.GetFileNameWithoutExtension(EffectName);

				// Find Remote Export Paths
				if (TransitionType == eTransType.Anim)
				{
					// UNC path built from the system name, for example \\HOST1\Animation Stores
					// for a transition.
					remoteExportLoc = "\\\\" + menuitem.Header?.ToString() + "\\" + "Frame Buffer Animations";
				}
				else
				{
					remoteExportLoc = "\\\\" + menuitem.Header?.ToString() + "\\" + "Animation Stores";
				}

				// Don't export unless we get our directory
				bool commsError = false;

				//ready to write the effect
				if (Directory.Exists(remoteExportLoc))
				{
					// kick out into the User folder... best place for this.
					remoteExportLoc += "\\User\\";
					// The User folder is created on the share when missing; a failure stops the
					// export.
					if (!Directory.Exists(remoteExportLoc))
					{
						try
						{
							Directory.CreateDirectory(remoteExportLoc);
						}
						catch
						{
							commsError = true;
						}
					}

					if (!commsError)
					{
						// The full target then reads like \\HOST1\Animation
						// Stores\User\myfx.effect, and the PNG is copied beside it.
						if (TransitionType == eTransType.Anim)
						{
							remoteExportLoc += mainFileName + ".animbuf";
						}
						else
						{
							remoteExportLoc += mainFileName + ".effect";
						}

						string source = Path.ChangeExtension(EffectName, ".png");
						if (File.Exists(source))
						{
							try
							{
								File.Copy(source, Path.ChangeExtension(remoteExportLoc, ".png"), true);
							}
							catch
							{
								commsError = true;
							}
						}
					}
				}
				else
				{
					commsError = true;
				}

				// Any share problem closes the progress window, clears the remote path and reports
				// a communication failure before anything is compiled.
				if (commsError)
				{
					progress.Close();
					Mouse.OverrideCursor = null;
					remoteExportLoc = string.Empty;

					OKDialog error = new OKDialog();
					error.Owner = this;
					error.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
					error.Dialog_Message.Text = LocalizedString.GetStringResource("CommunicationFailurePeriod");
					error.ShowDialog();
					return;
				}

				// we're exporting to vetar machine
				progress.Close();
				Mouse.OverrideCursor = null;
			}

			// Refresh so Duration and GPUpercentage are current; the project has already been
			// saved at this point.
			AttachUI();
			if (TransitionType != eTransType.Anim && Duration > 15)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("DurationLimitExceeded");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("WarpsAndWipesMustNotExceed15SecondsInLengthPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}

			// make sure Effect is not over buffer limits
			if (GPUpercentage > 100.0)
			{
				OKDialog error = new OKDialog();
				error.Dialog_Title.Content = LocalizedString.GetStringResource("MemoryLimitExceeded");
				error.Dialog_Message.Text = LocalizedString.GetStringResource("PleaseLowerQualitySettingOrReduceLengthPeriod");
				error.Owner = this;
				error.WindowStartupLocation = WindowStartupLocation.Manual;
				error.Left = mode.Left + mode.Width / 2 - error.Width / 2;
				error.Top = mode.Top + mode.Height / 2 - error.Height / 2;
				error.ShowDialog();
				return;
			}


			// start progressbar

			IsHitTestVisible = false;
			Focusable = false;
			Mouse.OverrideCursor = Cursors.Wait;

			progressdialog = new ProgressDialog();
			progressdialog.WindowStartupLocation = WindowStartupLocation.Manual;
			progressdialog.Left = mode.Left + mode.Width / 2 - progressdialog.Width / 2;
			progressdialog.Top = mode.Top + mode.Height / 2 - progressdialog.Height / 2;
			progressdialog.Owner = this;
			progressdialog.Title = LocalizedString.GetStringResource("CreatingEffect");
			progressdialog.Message = Path.GetFileNameWithoutExtension(EffectName);
			progressdialog.ProgressVisibility = Visibility.Visible;
			progressdialog.Topmost = true; // hack hack, ensure on top
			progressdialog.Show();

			// send it to the remote system

			string filename = String.Empty;

			// A non-empty remoteExportLoc already holds the full remote file name.
			if (!String.IsNullOrEmpty(remoteExportLoc))
			{
				// we're using a remote file location (vetar).. the path was already built
				filename = remoteExportLoc;
			}
			else
			{
				//otherwise build a 'local' path comptaible with the r3d/vsc system
				string commonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lorvolin\\Effects\\");
				string mainFileName = Path.GetFileNameWithoutExtension(EffectName);
				// With _isHlc the effect goes under a fixed folder in common application data,
				// otherwise under the first configured template folder; in both cases into a User
				// subfolder, ignoring creation errors.
				if (TransitionType == eTransType.Anim)
				{
					string buildDir;
					if(_isHlc)
					{
						buildDir = Path.Combine(commonPath, "Frame Buffer Animations\\");
					}
					else
					{
						buildDir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.TemplateAnimationBuffer);
					}

					buildDir = Path.Combine(buildDir, "User\\");

					try
					{
						Directory.CreateDirectory(buildDir);
					}
					catch
					{

					}

					mainFileName = Path.ChangeExtension(mainFileName, ".animbuf");
					filename = Path.Combine(buildDir, mainFileName);
				}
				else
				{
					string buildDir;
					if (_isHlc)
					{
						buildDir = Path.Combine(commonPath, "Animation Stores\\");
					}
					else
					{
						buildDir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.TemplateAnimationStore);
					}

					buildDir = Path.Combine(buildDir, "User\\");

					try
					{
						Directory.CreateDirectory(buildDir);
					}
					catch
					{

					}

					mainFileName = Path.ChangeExtension(mainFileName, ".effect");
					filename = Path.Combine(buildDir, mainFileName);
				}

				//copy the icon into position, to the full path name
				string imgfilename = Path.ChangeExtension(EffectName, ".png");
				// Copying the thumbnail beside the local effect file is optional, and its errors
				// are ignored.
				if (File.Exists(imgfilename))
				{

					try
					{
						File.Copy(imgfilename, Path.ChangeExtension(filename, ".png"), true);
					}
					catch
					{

					}
				}

			}

			// Same compile path as MakeInstaller_Click; CompileComplete continues to the installer
			// step only when MakeInstaller is set.
			xmlname = System.IO.Path.GetTempFileName();
			m_preview.WriteXML(xmlname, Quality);
			AudioConverter ac = new AudioConverter();
			if (!ac.Convert(xmlname))
				return;

			compiler = new CompileTask();
			compiler.OnCompileProgress += new PreviewDevice.LoadSequenceProgressEventHandler(ProgressUpdated);
			compiler.OnCompileComplete += CompileComplete;
			compiler.CompileEffect(xmlname, filename);
		}

		/// <summary>
		/// Creates the source finder once. Local sources are excluded so only other machines
		/// appear, and no group filter is passed.
		/// </summary>
		private void InitRemoteIdentifySources()
		{
			// if we haven't setup yet
			if (_NdiFind == IntPtr.Zero)
			{
				ZennoNia.NDIlib.find_create_t find_desc = new ZennoNia.NDIlib.find_create_t();
				find_desc.show_local_sources = false;
				find_desc.p_groups = IntPtr.Zero;
				_NdiFind = ZennoNia.NDIlib.find_create_v2(ref find_desc);
			}
		}
	}
}
