/*
 * Edits a project made of a background image turned into a cube map, four video layers placed in a
 * 3D preview, and eight camera presets of offset and scale. It renders the preview through
 * HolosetPreview, saves and opens the project as XML with a PNG thumbnail, keeps recent-file lists
 * in the user XML store, and compiles a .liveset for this machine, a remote machine or an
 * installer. UI handlers copy settings into fields and raise _settingsUpdated. A background thread
 * polls that flag and pushes cube map changes to HolosetPreview under a lock on _holosetPreview.
 * Position changes set m_newMove, and a 30 ms timer turns that into a render. OnControlLoaded must
 * run first, because it creates HolosetPreview, the layer models and the named output states that
 * everything else uses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Threading;
using System.Threading;

using Components.UI.Controls;
using Components.UI.FileBrowsers;
using Components.UI.Holoset.Models;
using Components.UI.Holoset.Helpers;
using Components.UI.LiveSetControls;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;
using Components.UI.Styles;
using Components.UI.Config;

using Framework.UI;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using ZennoNia;

namespace Components.UI.Holoset
{
	/// <summary>
	/// Interaction logic for HolosetEditorControl.xaml
	/// </summary>
	public partial class HolosetEditorControl : UserControl
	{
		/// <summary>
		/// Each preview position value is a dependency property so it can be animated; the shared
		/// DP_PositionChanged callback flags a re-render and stamps the time of the change for the
		/// IsAnimating watchdog.
		/// </summary>
		public static DependencyProperty PreviewOffsetXProperty = DependencyProperty.Register("PreviewOffsetX", typeof(double), typeof(HolosetEditorControl), new PropertyMetadata(DP_PositionChanged));
		public static DependencyProperty PreviewOffsetYProperty = DependencyProperty.Register("PreviewOffsetY", typeof(double), typeof(HolosetEditorControl), new PropertyMetadata(DP_PositionChanged));
		public static DependencyProperty PreviewScaleProperty = DependencyProperty.Register("PreviewScale", typeof(double), typeof(HolosetEditorControl), new PropertyMetadata(DP_PositionChanged));

		/// <summary>
		/// Cube map resolutions applied in this order by CubeMapThread, so the background sharpens
		/// step by step from 512 to 2048; the loop stops early when newer settings arrive.
		/// </summary>
		static int[] CubeMapResolutions = new int[] { 512, 1024, 2048 };


		const int ThumbnailWidth = 196; // must be a multiple of 4
		/// <summary>
		/// The "thumbnail" output state is registered with this size in OnControlLoaded, and Save
		/// renders the PNG thumbnail at it.
		/// </summary>
		const int ThumbnailHeight = 110;
		const int HighresPreviewWidth = 960; // must be a multiple of 4
		const int HighresPreviewHeight = 537;

		/// <summary>
		/// Number of camera presets: CreateNewProject creates exactly this many, and Open pads or
		/// truncates the saved list to it.
		/// </summary>
		const int PRESETS_COUNT = 8;

		public const string VSE_PRODUCT = "VSE";
		public const string REGISTRATION_URL = "http://register.vendor.example/register.aspx?ProductID={0}&VersionId={1}&ToasterId={2}";
		public const string UPDATE_URL_USA = "http://support.vendor.example/updates/updates.aspx?p={0}&v={1}&s=1&l={2}";
		public const string UPDATE_URL_MULTISTANDARD = "http://support.vendor.example/updates/updates.aspx?p={0}&v={1}&s=2&l={2}";
		public const string PRODUCTID_VSE = "47";
		public const string REGISTRATION_VERSION_VSE = "67";
		public const string UPDATE_VERSION_VSE = "1";
		public const string UPDATE_LEVEL_VSE = "2";
		const string XML_OUT_ADDR = "vseprogress:command";

		/// <summary>
		/// Host application; the menu handlers forward to it when it is set, and a Save As also
		/// adds the chosen file to its MRU list.
		/// </summary>
		public IVSE_app ParentApp { get; set; }
		/// <summary>
		/// Screen cursor position taken when a drag starts, passed to the pan/zoom helper as the
		/// drag origin.
		/// </summary>
		System.Drawing.Point m_cursorPosition;
		/// <summary>
		/// Mouse button that started the current drag, or null when no drag is active; while set,
		/// presses of other buttons are ignored.
		/// </summary>
		MouseButton? m_mouseDown;
		/// <summary>
		/// Bgra32 bitmap sized in OnControlLoaded to fit the preview area; the timer and mouse
		/// handlers render into it.
		/// </summary>
		WriteableBitmap m_previewBitmapSource;

		private string _lastProjecDir = null;			// when saving, Save As will use this directory

		/// <summary>
		/// Backing field for FileName; assign through the property so ProjectName and its text
		/// block stay in step.
		/// </summary>
		string _fileName;
		private string ProjectName { get; set; }
		/// <summary>
		/// Background image path last applied by UpdateSettings; used to detect a no-op selection
		/// and to restore the browser when a chosen file is missing.
		/// </summary>
		string _backgroundImageFileName;
		/// <summary>
		/// Mask image path last applied by UpdateSettings, with the same roles as the background
		/// path.
		/// </summary>
		string _backgroundAlphaImageFileName;
		/// <summary>
		/// Horizontal field of view in degrees, read from the slider in UpdateSettings and passed
		/// to the cube map by the background thread.
		/// </summary>
		double _x_fov;
		/// <summary>
		/// Vertical field of view in degrees, taken from the slider or derived by CalculateVFov
		/// when the auto checkbox is ticked.
		/// </summary>
		double _y_fov;
		/// <summary>
		/// Camera mode read from cameraModeCombobox; 0 selects the tangent-based vertical FOV
		/// formula and is passed as true to SetCubeMapImage, any other value uses the linear
		/// formula.
		/// </summary>
		int _cameraMode;

		/// <summary>
		/// Items bound to CameraPresetCombo; CreateNewProject clears them while the selection
		/// handler is locked.
		/// </summary>
		ObservableCollection<SettingsModel> _settingsPresets;
		bool _lockSettingsPresetChange;

		/// <summary>
		/// 30 ms timer that turns the m_newMove flag into a render of the preview bitmap.
		/// </summary>
		DispatcherTimer m_previewTimer;
		/// <summary>
		/// Time of the last render; PreviewTimerHandler waits 500 ms after it before a fallback
		/// full-size render.
		/// </summary>
		DateTime m_lastRender;
		/// <summary>
		/// Set by any position, layer or cube map change to ask the preview timer for a render;
		/// read and cleared on the UI thread.
		/// </summary>
		bool m_newMove;

		/// <summary>
		/// Set when a layer changes, so the next opening of the preset popup refreshes the preset
		/// thumbnails once.
		/// </summary>
		bool _layersBeenUpdated;
		/// <summary>
		/// Time of the last preview position change; the IsAnimating watchdog stops animation once
		/// it is more than 100 ms old.
		/// </summary>
		DateTime _lastPreviewUpdate;
		DispatcherTimer _animateTimer;
		Window m_BrowserPopup;
		/// <summary>
		/// Blocks a second Compile while one is running; the worker task clears it when the export
		/// ends.
		/// </summary>
		bool exportinprogress;
		/// <summary>
		/// Unsaved-edits flag; it drives the save prompts in OnClosing, OnFileRender and
		/// OnCreateInstaller, and Save and Open clear it.
		/// </summary>
		bool projectChanged;
		/// <summary>
		/// Raised while LoadRecentFiles fills the browsers, so the recent-file events they raise
		/// are not written back to the user store.
		/// </summary>
		bool _lockRecentFilesChanges;
		/// <summary>
		/// While true, UpdateSettings returns at once, so controls can be set from code without
		/// each change reaching the cube map thread.
		/// </summary>
		bool _loading;
		/// <summary>
		/// Pixel size of the default grid image, restored as the cube map size whenever no
		/// background image is set.
		/// </summary>
		System.Drawing.Size _gridResolution;
		/// <summary>
		/// Pixel size of the current cube map source; CalculateVFov derives the vertical FOV from
		/// its aspect.
		/// </summary>
		System.Drawing.Size _cubeMapResolution;
		bool m_initialized;
		/// <summary>
		/// Native cube map state for the default grid, loaded once in OnControlLoaded;
		/// CubeMapThread swaps it in but never releases it.
		/// </summary>
		nint _gridState;
		/// <summary>
		/// Background file the thread last applied; it starts as "-" so the first pass, where the
		/// background is null, differs and takes the grid branch.
		/// </summary>
		string _cubeMapImageFile = "-";
		/// <summary>
		/// Mask file the background thread last applied, compared with
		/// _backgroundAlphaImageFileName to decide on a reload.
		/// </summary>
		string _cubeMapAlphaImageFile;
		/// <summary>
		/// Handoff flag from UpdateSettings to CubeMapThread; the thread also checks it between
		/// resolution steps so new settings cut the current pass short.
		/// </summary>
		bool _settingsUpdated;
		/// <summary>
		/// Mask inversion chosen in the UI; _cubeMaskInverted holds the value the thread last
		/// applied.
		/// </summary>
		bool _maskInverted;
		bool _cubeMaskInverted;

		/// <summary>
		/// _loading is raised around InitializeComponent so that control events raised while the
		/// XAML loads cannot reach UpdateSettings; the shared brush dictionary is then merged from
		/// the folder named by paletteName.
		/// </summary>
		public HolosetEditorControl(string product = "", string paletteName = "")
		{
			_loading = true;
			InitializeComponent();
			_loading = false;
			UserHandler.GetUserHandler().InitUserHandler();
			this._settingsPresets = new ObservableCollection<SettingsModel>();
			// load style resources
			Application.Current.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri($"/Components.UI.Styles;Component/{paletteName}/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
		}

		// allow this to be externally created and added
		private HolosetPreview _holosetPreview;
		/// <summary>
		/// OnControlLoaded assigns a new instance here, replacing any instance set before the
		/// control loaded.
		/// </summary>
		public HolosetPreview HolosetPreview
		{
			get { return _holosetPreview; }
			set { _holosetPreview = value; }
		}

		/// <summary>
		/// Reading combines the two animated properties; writing starts zero-length HoldEnd
		/// animations, because a held animation would override a plain SetValue on these
		/// properties.
		/// </summary>
		public Point PreviewOffset
		{
			get { return new Point((double)GetValue(PreviewOffsetXProperty), (double)GetValue(PreviewOffsetYProperty)); }
			set
			{
				BeginAnimation(PreviewOffsetXProperty, CreateAnimation(value.X, 0));
				BeginAnimation(PreviewOffsetYProperty, CreateAnimation(value.Y, 0));
			}
		}

		/// <summary>
		/// Written through a zero-length animation for the same reason as PreviewOffset; the change
		/// callback then flags a render.
		/// </summary>
		public double PreviewScale
		{
			get { return (double)GetValue(PreviewScaleProperty); }
			set
			{
				BeginAnimation(PreviewScaleProperty, CreateAnimation(value, 0));
			}
		}

		/// <summary>
		/// Turning animation on also starts a 10 ms watchdog timer, created once and reused, that
		/// switches animation off when the position has not changed for over 100 ms.
		/// </summary>
		public bool IsAnimating
		{
			get { return holosetCombo.IsAnimating; }
			set
			{
				holosetCombo.IsAnimating = value;
				if (value)
				{
					if (_animateTimer == null)
					{
						_animateTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Normal, delegate(object d, EventArgs e)
						{
							// For example, if the last position change was 120 ms ago, 120 > 100,
							// so the setter runs with false, which stops this timer and the
							// combo's animation.
							if ((DateTime.Now - _lastPreviewUpdate).TotalMilliseconds > 100)
							{
								this.IsAnimating = false;
							}
						}, Dispatcher);
					}
					_animateTimer.Start();
				}
				if (value == false && _animateTimer != null)
				{
					_animateTimer.Stop();
				}
			}
		}		

		/// <summary>
		/// Selects the Windows Forms save dialog over the text-entry dialog, shows the minimize
		/// button, and changes which export targets the export menu lists.
		/// </summary>
		public bool IsStandalone { get; set; }

		string FileName
		{
			get { return _fileName; }
			set
			{
				_fileName = value;
				// For example, "D:\Sets\Studio.hsproj" gives "Studio", while null or empty gives
				// "Untitled"; exports and the installer check use this name.
				ProjectName = string.IsNullOrEmpty(_fileName) ? "Untitled" : Path.GetFileNameWithoutExtension(_fileName);
				ProjectName_textblock.Text = ProjectName;
			}
		}

		/// <summary>
		/// Loaded can be raised more than once, for instance after the control is re-parented, so
		/// setup runs only on the first call.
		/// </summary>
		private void OnControlLoaded(object sender, RoutedEventArgs e)
		{
			if (m_initialized)
				return;

			m_initialized = true;

			if (!Registration.GetRegistrationObject().IsRegistered())
			{
				CheckUpdatesMenu.Visibility = Visibility.Collapsed;
			}
			else
			{
				CheckUpdatesMenu.Visibility = Visibility.Visible;
			}

			// Each of the four layer controls gets a model with its index and the shared change
			// handler; setting SourceIndex after the handler is attached lets the model report
			// that change.
			VideoLayerControl[] videoLayerControls = new VideoLayerControl[] { layer1, layer2, layer3, layer4 };
			for (int i = 0; i < videoLayerControls.Length; i++)
			{
				var model = new VideoLayerModel(i);
				model.Changed += LayerModelChanged;
				videoLayerControls[i].DataContext = model;
				model.SourceIndex = i;
			}

			this.HolosetPreview = new HolosetPreview();
			// The default grid is read as 4 bytes per pixel and passed to the native preview
			// through a pinned buffer; the handle is freed right after the call returns.
			BitmapImage gridImage = new BitmapImage(new Uri("pack://application:,,,/Components.UI.Holoset;component/DefaultImages/Grid.png"));
			this._cubeMapResolution = this._gridResolution = new System.Drawing.Size(gridImage.PixelWidth, gridImage.PixelHeight);
			int gridStride = gridImage.PixelWidth * 4;
			byte[] gridBytes  = new byte[gridStride * gridImage.PixelHeight];
			gridImage.CopyPixels(gridBytes, gridStride, 0);
			GCHandle pinnedGridBytes = GCHandle.Alloc(gridBytes, GCHandleType.Pinned);
			this._gridState = this.HolosetPreview.LoadCubeMapImage(pinnedGridBytes.AddrOfPinnedObject(), gridImage.PixelWidth, gridImage.PixelHeight);
			pinnedGridBytes.Free();

			CameraPresetCombo.ItemsSource = this._settingsPresets;

			// Adds menu entries at the top of each browser for the default grid background and for
			// having no mask.
			backgroundImageBrowser.InsertMenuItem(0, "Grid");
			Mask_combo.InsertMenuItem(0, "Empty");

			// Needs HolosetPreview and the layer DataContexts, so it must come after both are set
			// up.
			CreateNewProject();

			// The combo is detached while the output states are registered and attached again once
			// they exist.
			holosetCombo.HolosetPreview = null;
			// Fits a 16:9 box in the larger of the two render sizes; for example, 1200x600 first
			// gives 1200x675, which is too tall, so it becomes 1066x600.
			double aspect = 16.0 / 9.0;
			int whatsize = (int)Math.Max(this.Viewbox_grid.RenderSize.Width, this.holosetPreviewImage.RenderSize.Width);
			int whatsize2 = (int)Math.Max(this.Viewbox_grid.RenderSize.Height, this.holosetPreviewImage.RenderSize.Height);

			int width = whatsize;
			int height = (int)(whatsize / aspect);
			if (height > whatsize2)
			{
				width = (int)(whatsize2 * aspect);
				height = whatsize2;
			}
			holosetPreviewImage.Width = width;
			holosetPreviewImage.Height = height;

			// Output states are looked up by name later: "thumbnail" by Save and "preview" by
			// UpdateHolosetPreview.
			HolosetPreview.AddOutputState("thumbnail", ThumbnailWidth, ThumbnailHeight);
			HolosetPreview.AddOutputState("preview", width, height);
			holosetCombo.HolosetPreview = HolosetPreview;
			holosetCombo.IsHoloset = true;
			holosetPreviewImage.Source = (m_previewBitmapSource = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null));
			UpdateHolosetPreview(0, new Point(0, 0));
			((VideoLayerModel)layer1.DataContext).Enabled = true;

			m_previewTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(30), DispatcherPriority.Normal, PreviewTimerHandler, Dispatcher);
			m_previewTimer.Start();

			this._lastProjecDir = Components.UI.Config.UserHandler.GetUserHandler().GetAttribute("last_project_directory", "holoset_app");
			this.LoadRecentFiles();

			if (IsStandalone)
				Minimize_Button.Visibility = Visibility.Visible;

			// The cube map worker is a background thread, so it does not keep the process alive
			// when the window closes.
			System.Threading.Thread thread = new System.Threading.Thread(CubeMapThread);
			thread.IsBackground = true;
			thread.Priority = ThreadPriority.AboveNormal;
			thread.Name = "progressive cube map setter";
			thread.Start();
		}

		/// <summary>
		/// Replays the move to the selected preset so the new speed takes effect at once.
		/// </summary>
		private void AnimateZoomSpeedSlider_TimeChanged(object sender, TimeDisplayChangedEventArgs e)
		{
			MoveToSelectedPreset();
		}

		/// <summary>
		/// A pending move renders without the full-size flag; if nothing moved, the image shows
		/// some other source and over 500 ms have passed, it renders full size and switches back to
		/// the preview bitmap.
		/// </summary>
		void PreviewTimerHandler(object sender, EventArgs e)
		{
			if (m_newMove)
			{
				m_newMove = false;
				UpdateHolosetPreview(PreviewScale, PreviewOffset, this.m_previewBitmapSource, true);
				m_lastRender = DateTime.Now;
			}
			else if ((DateTime.Now - m_lastRender).TotalMilliseconds > 500 &&
				holosetPreviewImage.Source != m_previewBitmapSource)
			{
				UpdateHolosetPreview(PreviewScale, PreviewOffset, this.m_previewBitmapSource, false);
				holosetPreviewImage.Source = m_previewBitmapSource;
				m_lastRender = DateTime.Now;
			}
		}

		/// <summary>
		/// Sets scale and offset in one step and flags a render.
		/// </summary>
		void SetNewMove(double scale, Point offset)
		{
			this.PreviewScale = scale;
			this.PreviewOffset = offset;
			this.m_newMove = true;
		}

		/// <summary>
		/// Only left or right starts a drag; the mouse is captured and the cursor hidden so
		/// DragDelta can measure movement against the stored screen position.
		/// </summary>
		private void HolosetPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (m_mouseDown != null) return; // we are already scrolling, so ignore all other mouse events

			if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
			{
				m_mouseDown = e.ChangedButton;
				m_cursorPosition = System.Windows.Forms.Cursor.Position;
				holosetPreviewImage.CaptureMouse();
				System.Windows.Forms.Cursor.Hide();
				m_lastRender = System.DateTime.Now;
			}
		}

		/// <summary>
		/// Only the button that started the drag ends it; a final full-size render is made and the
		/// resulting view is stored into the selected preset.
		/// </summary>
		private void HolosetPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (m_mouseDown != e.ChangedButton) return; // if this is another button, ignore it
			if (e.ChangedButton == MouseButton.Left || e.ChangedButton == MouseButton.Right)
			{
				m_mouseDown = null;
				UpdateHolosetPreview(PreviewScale, PreviewOffset, this.m_previewBitmapSource, false);

				if (holosetCombo.LiveSetsList.SelectedItem != null)
				{
					// store the current preset position
					holosetCombo.LiveSetsList.SelectedItem.SetOffsetScale(this.PreviewOffset, this.PreviewScale);
				}
				if (holosetPreviewImage.Source != m_previewBitmapSource)
				{
					holosetPreviewImage.Source = m_previewBitmapSource;
				}
				holosetPreviewImage.ReleaseMouseCapture();
				System.Windows.Forms.Cursor.Show();

				m_newMove = false;
			}
		}

		/// <summary>
		/// Copies of offset and scale are passed by reference to the shared pan/zoom helper; its
		/// callback applies the new values, flags a render and marks the project changed.
		/// </summary>
		private void HolosetPreviewDragDelta(object sender, MouseEventArgs e)
		{
			Point CurrentOffset = this.PreviewOffset;
			double scale = this.PreviewScale;
			HolosetPanAndZoomControl.DragDelta(
				m_mouseDown, 
				m_cursorPosition,
				this.HolosetPreview,
				ref CurrentOffset,
				ref scale,
				null,
				null,
				() =>
				{
					this.PreviewOffset = CurrentOffset;
					this.PreviewScale = scale;
					m_newMove = true;
					projectChanged = true;
				});
		}

		private void holosetPreviewImage_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			// The step grows with zoom: delta/(30000/(1+3s)); at scale 0 a 120 wheel step adds
			// 0.004, at scale 1 it adds 0.016; scale is clamped at 0 only from below.
			this.PreviewScale = Math.Max(0, this.PreviewScale + (e.Delta / (30000 / (1.0 + (this.PreviewScale * 3)))));
			this.m_newMove = true;
			this.projectChanged = true;
		}

		/// <summary>
		/// Shorthand that renders into whatever bitmap the preview image currently shows.
		/// </summary>
		void UpdateHolosetPreview(double scale, Point offset)
		{
			UpdateHolosetPreview(scale, offset, false);
		}
		void UpdateHolosetPreview(double scale, Point offset, bool lowres)
		{
			UpdateHolosetPreview(scale, offset, this.holosetPreviewImage.Source as WriteableBitmap, lowres);
		}
		/// <summary>
		/// lowres is turned into forceFullsize, its negation, and then cleared, so the "preview"
		/// state is always used; a caller passing true gets a render without forceFullsize.
		/// </summary>
		void UpdateHolosetPreview(double scale, Point offset, WriteableBitmap wb, bool lowres)
		{
			bool forceFullsize = !lowres;
			lowres = false;

			// update the preview class
			if (HolosetPreview == null || wb == null) return;

			HolosetOutputState state = null;
			if (_holosetPreview != null)
			{
				state = _holosetPreview.GetOutputState(lowres ? "preview_low" : "preview");
				if (state == null)
					return;
			}
			// Locked on the same object as CubeMapThread, so a render never overlaps a cube map
			// update.
			lock (_holosetPreview)
			{
				_holosetPreview.Update(scale, offset, state, wb, forceFullsize);
			}

			// Mirrors the current view into the combo's preset with zero duration.
			this.holosetCombo.Preset.ApplyAnimation(this.PreviewOffset, this.PreviewScale, 0);
			m_lastRender = DateTime.Now;
		}

		/// <summary>
		/// Maps each ChangeType name from a layer model to native preview calls; after any change
		/// it flags a render, marks the presets for refresh and marks the project changed.
		/// </summary>
		void LayerModelChanged(object sender, VideoLayerModel.ChangeEventArgs e)
		{
			if (HolosetPreview == null)
				return;

			VideoLayerModel model = (VideoLayerModel)sender;

			if (e.ChangeType == "Enabled")
			{
				// The first time a layer is enabled it is placed where the camera looks, with
				// radians turned into degrees; for example, an offset X of 0.5 gives RotationY of
				// about 28.65.
				if (model.Enabled && model.IsFirstSetup)
				{
					model.RotationX = PreviewOffset.Y * 180 / Math.PI;
					model.RotationY = PreviewOffset.X * 180 / Math.PI;
					// Scale is a percentage, so 10 becomes 0.1; X and Y rotations are negated for
					// the native call.
					HolosetPreview.SetVideoLayerPosition(model.LayerIndex, (float)model.Scale / 100.0, (double)-(float)model.RotationX, (double)-(float)model.RotationY, (double)(float)model.RotationZ);
					model.IsFirstSetup = false;
				}
				HolosetPreview.SetVideoLayerEnabled(model.LayerIndex, model.Enabled);
			}
			if (e.ChangeType == "IsMasked")
			{
				HolosetPreview.SetVideoLayerIsMasked(model.LayerIndex, model.IsMasked);
			}
			if (e.ChangeType == "IsKeyed")
			{
				// Keying chooses between the plain and alpha variants of the layer image, so the
				// image is reloaded just as for a source change.
				SetVideoLayerImage(model.LayerIndex, model.SourceIndex, model.IsKeyed);
			}
			if (e.ChangeType == "Source")
			{
				SetVideoLayerImage(model.LayerIndex, model.SourceIndex, model.IsKeyed);
			}
			if (e.ChangeType == "Position")
			{
				HolosetPreview.SetVideoLayerPosition(model.LayerIndex, (float)model.Scale / 100.0, (double)-(float)model.RotationX, (double)-(float)model.RotationY, (double)(float)model.RotationZ);
				model.IsFirstSetup = false;
			}

			m_newMove = true;
			_layersBeenUpdated = true;
			projectChanged = true;
		}

		/// <summary>
		/// A path that no longer exists is refused, and the browser is set back to the last applied
		/// file; clearing the background also clears and disables the mask, since a mask needs an
		/// image.
		/// </summary>
		private void Background_Image_Mask_FileChanged(object sender, EventArgs e)
		{
			string value = ((FileBrowseComboControl)sender).SelectedFile;
			if (string.IsNullOrEmpty(value) == false && File.Exists(value) == false)
			{
				OKDialog okDialog = new OKDialog();
				okDialog.Owner = Application.Current.MainWindow;
				okDialog.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
				okDialog.Dialog_Message.Text = LocalizedString.GetStringResource("FileDoesNotExistEmark");
				okDialog.ShowDialog();
				if (sender == backgroundImageBrowser)
				{
					((FileBrowseComboControl)sender).SelectedFile = _backgroundImageFileName;
				}
				else
				{
					((FileBrowseComboControl)sender).SelectedFile = _backgroundAlphaImageFileName;
				}
				return;
			}

			if (sender == backgroundImageBrowser && string.IsNullOrEmpty(backgroundImageBrowser.SelectedFile))
			{
				this.Mask_combo.SelectedFile = null;
				this.MaskPanel.IsEnabled = false;
			}
			else
			{
				this.MaskPanel.IsEnabled = true;
			}

			// Re-selecting the file already applied does nothing, so no cube map reload is
			// started.
			if ((sender == backgroundImageBrowser && _backgroundImageFileName == value) || (sender == Mask_combo && _backgroundAlphaImageFileName == value))
			{
				// not practically changed, ignore
				return;
			}

			try
			{
				// Controls stay disabled and the wait cursor shows until the background thread
				// finishes or gives up and restores them.
				this.Background_Controls_grid.IsEnabled = false;
				this.loadingIndicator.Visibility = Visibility.Visible;
				if (Application.Current != null && Application.Current.MainWindow != null)
					Application.Current.MainWindow.Cursor = Cursors.Wait;

				UpdateSettings();
				projectChanged = true;
			}
			catch
			{
			}
		}

		private void MaskInvertCheckbox_Clicked(object sender, RoutedEventArgs e)
		{
			try
			{
				// Inversion only matters when both an image and a mask are set, the same case in
				// which the cube map thread reloads on an inversion change.
				if (string.IsNullOrEmpty(_backgroundImageFileName) == false && string.IsNullOrEmpty(_backgroundAlphaImageFileName) == false)
				{
					UpdateSettings();
				}
				projectChanged = true;
			}
			catch
			{
			}
		}

		private void ApplySettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				UpdateSettings();
				projectChanged = true;
			}
			catch
			{
			}
		}

		private void camera_fov_slidre_FinishedEditing(object sender, TextSliderFinishedEditingEventArgs e)
		{
			try
			{
				// Finishing an edit without a change in value does nothing, so no cube map reload
				// is started.
				if (sender == camer_x_fov_slidre && camer_x_fov_slidre.Value == _x_fov)
				{
					// not practically changed
					return;
				}
				if (sender == camer_y_fov_slidre && camer_y_fov_slidre.Value == _y_fov)
				{
					// not practically changed
					return;
				}

				UpdateSettings();
				projectChanged = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// With auto on, the vertical FOV follows the cube map aspect; without it, the slider value
		/// is used as it stands.
		/// </summary>
		void CalculateVFov()
		{
			if (y_fov_auto_checkbox.IsChecked == true)
			{
				// calc
				if (_cameraMode == 0)
				{
					// Mode 0 treats the horizontal FOV as split over pixels by tangent; for
					// 2048x1024 at 360, half a pixel is about 0.001534 rad, giving
					// 2*atan(0.001534*1024) of about 115 degrees.
					double sqralph = Math.Tan(_x_fov * (float)Math.PI / 180.0 / _cubeMapResolution.Width * 0.5);
					double result = Math.Atan(sqralph * 2.0 * _cubeMapResolution.Height * 0.5) * 2.0;
					_y_fov = result * 180.0 / (float)Math.PI;
				}
				else
				{
					// Other modes scale linearly: 360/2048*1024 = 180 degrees for a 2:1 image.
					double result = _x_fov * (float)Math.PI / 180.0 / _cubeMapResolution.Width * _cubeMapResolution.Height;
					_y_fov = result * 180.0 / (float)Math.PI;
				}
			}
			else
			{
				_y_fov = camer_y_fov_slidre.Value;
			}
		}

		/// <summary>
		/// Starts a fresh project with the given background, then applies the settings so the
		/// thread loads it.
		/// </summary>
		public void NewFromImage(string filename)
		{
				CreateNewProject();
				backgroundImageBrowser.SetItem(filename, true);
				UpdateSettings();
		}

		void UpdateSettings()
		{
			UpdateSettings(false);
		}
		/// <summary>
		/// Copies the UI state into the fields that CubeMapThread reads, writes the derived
		/// vertical FOV back to its slider, and then raises the handoff flag; callers that set
		/// _loading must call it again afterwards.
		/// </summary>
		void UpdateSettings(bool force_update)
		{
			if (_loading)
				return;

			this._backgroundImageFileName = backgroundImageBrowser.SelectedFile;
			this._backgroundAlphaImageFileName = Mask_combo.SelectedFile;
			this._cameraMode = Convert.ToInt32(cameraModeCombobox.SelectedValue);
			this._x_fov = camer_x_fov_slidre.Value;
			this.CalculateVFov();
			camer_y_fov_slidre.Value = this._y_fov;
			this._maskInverted = MaskInvertCheckbox.IsChecked == true;

			_settingsUpdated = true;
		}

		/// <summary>
		/// Polls every 50 ms for new settings. It clears the flag before reading the fields, so a
		/// change made during a pass starts another pass.
		/// </summary>
		void CubeMapThread()
		{
			nint _cubeMapState = IntPtr.Zero;
			while (true)
			{
				if (!_settingsUpdated)
				{
					Thread.Sleep(50);
				}
				else
				{
					_settingsUpdated = false;
					// UI elements are only touched through NetUtilities.InvokeIfNecessary, since
					// this method runs on the worker thread.
					NetUtilities.InvokeIfNecessary(delegate()
						{
							if (Application.Current != null && Application.Current.MainWindow != null)
								Application.Current.MainWindow.Cursor = Cursors.Wait;
						}
					);
					// && binds tighter than ||, so a reload happens when the image or mask name
					// changed, or when both are set and only the inversion changed.
					if (_cubeMapImageFile != _backgroundImageFileName
						|| _cubeMapAlphaImageFile != _backgroundAlphaImageFileName
						|| !string.IsNullOrEmpty(_backgroundImageFileName)
						&& !string.IsNullOrEmpty(_backgroundAlphaImageFileName)
						&& _cubeMaskInverted != _maskInverted)
					{
						nint old_cubeMapState = _cubeMapState;
						if (string.IsNullOrEmpty(_backgroundImageFileName))
						{
							// No background selects the shared grid state and its size, and the
							// camera is fixed to the full 360x180 linear view with its controls
							// disabled.
							_cubeMapState = this._gridState;
							this._cubeMapResolution = this._gridResolution;
							NetUtilities.InvokeIfNecessary(delegate()
								{
									// _loading is raised around these assignments so the slider
									// and combo changes do not queue another UpdateSettings pass.
									var old_loading = _loading;
									_loading = true;
									camer_x_fov_slidre.Value = _x_fov = 360;
									camer_y_fov_slidre.Value = _y_fov = 180;
									y_fov_auto_checkbox.IsChecked = true;
									cameraModeCombobox.SelectedValue = "1";
									_cameraMode = 1;
									_loading = old_loading;
									camer_x_fov_slidre.IsEnabled = cameraModeCombobox.IsEnabled = y_fov_auto_checkbox.IsEnabled = false;
								}
							);
						}
						else
						{
							// A missing file or a failed load keeps the previous image and re-enables the controls.
							// The cached file names are not updated, so the same request is
							// retried on a later settings change.
							if (!File.Exists(_backgroundImageFileName))
							{
								RestoreBackgroundControls();
								continue;
							}
							nint cubeMapState = this.HolosetPreview.LoadCubeMapImage(_backgroundImageFileName, File.Exists(_backgroundAlphaImageFileName) ? _backgroundAlphaImageFileName : null, _maskInverted);
							// A zero handle means the native load failed.
							if (object.Equals(cubeMapState, IntPtr.Zero))
							{
								RestoreBackgroundControls();
								continue;
							}
							_cubeMapState = cubeMapState;
							// The new source size feeds CalculateVFov so the auto vertical FOV
							// matches the loaded image.
							this._cubeMapResolution = this.HolosetPreview.CubeMapSize(_cubeMapState);
							NetUtilities.InvokeIfNecessary(delegate()
									{
										var old_loading = _loading;
										_loading = true;
										CalculateVFov();
										camer_y_fov_slidre.Value = _y_fov;
										_loading = old_loading;
										camer_x_fov_slidre.IsEnabled = cameraModeCombobox.IsEnabled = y_fov_auto_checkbox.IsEnabled = true;
									}
							);
						}
						// The replaced state is released, except when it is zero or the shared
						// grid state.
						if (old_cubeMapState != IntPtr.Zero && old_cubeMapState != this._gridState)
						{
							this.HolosetPreview.ReleaseCubeMapState(old_cubeMapState);
						}
					}
					// Recorded even when nothing was reloaded, so the next comparison uses the
					// values just handled.
					_cubeMapImageFile = _backgroundImageFileName;
					_cubeMapAlphaImageFile = _backgroundAlphaImageFileName;
					_cubeMaskInverted = _maskInverted;
					if (_cubeMapState != IntPtr.Zero)
					{
						// make the changes sequencially, we need to break out at any new commands
						if (!_settingsUpdated)
						{
							// Even without a reload, for example after a pure FOV change, the
							// current state is applied again at each resolution with the new
							// camera values.
							for (int i = 0; i < CubeMapResolutions.Length; i++)
							{
								if (!_settingsUpdated)
								{
									lock (_holosetPreview)
									{
										this._holosetPreview.SetCubeMapImage(_cubeMapState, false, this._x_fov, this._cameraMode == 0, this._y_fov, CubeMapResolutions[i]);
									}
									this.m_newMove = true;
								}
							}
							if (!_settingsUpdated)
							{
								NetUtilities.InvokeIfNecessary(delegate()
										{
											// Detaching and re-attaching the preview makes the
											// combo pick up the new background.
											holosetCombo.HolosetPreview = null;
											holosetCombo.HolosetPreview = HolosetPreview;

											Background_Controls_grid.IsEnabled = true;
											loadingIndicator.Visibility = Visibility.Collapsed;
											if (Application.Current != null && Application.Current.MainWindow != null)
												Application.Current.MainWindow.Cursor = null;

										}
								);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The same UI reset as at the end of a successful pass, used when a load is abandoned.
		/// </summary>
		private void RestoreBackgroundControls()
		{
			NetUtilities.InvokeIfNecessary(delegate()
				{
					Background_Controls_grid.IsEnabled = true;
					loadingIndicator.Visibility = Visibility.Collapsed;
					if (Application.Current != null && Application.Current.MainWindow != null)
						Application.Current.MainWindow.Cursor = null;
				}
			);
		}

		/// <summary>
		/// A camera preset forces mode 1 and its FOVs; if auto is ticked, UpdateSettings overwrites
		/// the vertical value with the derived one.
		/// </summary>
		void CameraPresetCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (_lockSettingsPresetChange)
				return;
			if (CameraPresetCombo.SelectedItem == null)
				return;

			SettingsModel model = (SettingsModel)(CameraPresetCombo.SelectedItem);
			this.cameraModeCombobox.SelectedValue = "1";
			this.camer_x_fov_slidre.Value = model.XFov;
			this.camer_y_fov_slidre.Value = model.YFov;
			this.UpdateSettings();
		}

		private void HolosetComboSelectionChanged(object sender, EventArgs e)
		{
			MoveToSelectedPreset();
		}

		/// <summary>
		/// Animates to the selected preset over the speed slider's duration, for example 1.5 s
		/// gives 1500 ms, and starts the watchdog that ends animation once the moves stop.
		/// </summary>
		void MoveToSelectedPreset()
		{
			LiveSetItem preset = holosetCombo.LiveSetsList.SelectedItem;
			if (preset == null)
			{
				return;
			}
			double milliseconds = this.AnimateZoomSpeedSlider.Seconds * 1000.0;
			this.BeginAnimation(PreviewOffsetXProperty, CreateAnimation(preset.Offset.X, milliseconds));
			this.BeginAnimation(PreviewOffsetYProperty, CreateAnimation(preset.Offset.Y, milliseconds));
			this.BeginAnimation(PreviewScaleProperty, CreateAnimation(preset.Scale, milliseconds));
			this._lastPreviewUpdate = DateTime.Now; // use for preview timer
			if (!IsAnimating)
			{
				IsAnimating = true;
			}
		}

		/// <summary>
		/// A NaN or infinite target becomes 1. A short ease-in and a long ease-out shape the move,
		/// HoldEnd keeps the final value, and freezing lets the animation be shared. A zero
		/// duration jumps at once.
		/// </summary>
		DoubleAnimation CreateAnimation(double toValue, double milisecs)
		{
			if (double.IsNaN(toValue) || double.IsInfinity(toValue))
				toValue = 1; // use default scale

			var animation = new DoubleAnimation(toValue, new Duration(TimeSpan.FromMilliseconds(milisecs)));
			animation.AccelerationRatio = 0.1;
			animation.DecelerationRatio = 0.9;
			animation.FillBehavior = FillBehavior.HoldEnd;
			animation.Freeze();
			return animation;
		}

		/// <summary>
		/// Pushes all presets to the native preview in index order, captures the current view for
		/// the export thumbnail, and blocks input behind a modeless wait dialog while the compile
		/// runs on a worker task.
		/// </summary>
		void Compile(string filename)
		{
			if (exportinprogress)
				return;
			exportinprogress = true;

			for (int i = 0; i < holosetCombo.PresetItems.Count; i++)
			{
				LiveSetItem preset = holosetCombo.PresetItems[i];
				this.HolosetPreview.SetPreset(i, preset.Offset.X, preset.Offset.Y, preset.Scale);
			}

			double thpan = PreviewOffset.X;
			double thtilt = PreviewOffset.Y;
			double thzoom = PreviewScale;

			IsHitTestVisible = false;
			Focusable = false;

			OKDialog ok = new OKDialog();
			ok.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			ok.Dialog_Title.Content = LocalizedString.GetStringResource("Exporting");
			ok.Button_1.Visibility = Visibility.Collapsed;
			ok.Dialog_Message.Text = LocalizedString.GetStringResource("PleaseWaitEllipsis");
			ok.ShowActivated = true;
			ok.Owner = Application.Current.MainWindow;
			ok.Show();
			if (Application.Current != null && Application.Current.MainWindow != null)
				Application.Current.MainWindow.Cursor = Cursors.Wait;

			Task.Run(() =>
			{
				try
				{
					HolosetPreview.Compile(filename, thpan, thtilt, thzoom);
				}
				catch (Exception)
				{
					// no installer is built from an export that did not complete
					makeInstaller = false;
				}
				// Cleared before the UI is restored, so a new export can start as soon as the
				// compile call returns.
				exportinprogress = false;
				NetUtilities.InvokeIfNecessary(() =>
				{
					ok.Close();

					this.IsHitTestVisible = true;
					this.Focusable = true;

					Application.Current.MainWindow.Cursor = null;
				});

				// An installer is built only when OnCreateInstaller set the flag and the compile
				// did not throw; the flag is cleared so a later plain export does not build one.
				if (makeInstaller)
				{
					makeInstaller = false;
					ParentApp.CreateEffectInstaller(System.IO.Path.ChangeExtension(filename, "liveset"));
				}

			});
		}

		private void SaveAs_Click(object sender, RoutedEventArgs e)
		{
			Save(null);
		}

		private void Save_Click(object sender, RoutedEventArgs e)
		{
			Save(FileName);
		}

		/// <summary>
		/// Export needs a VSE registration of product type VSE; otherwise it explains why and
		/// returns false.
		/// </summary>
		bool CheckRegistered()
		{
			Registration VSE_registration_object = Registration.InitRegistrationObject(ProductCategory.VSE);
			if (VSE_registration_object.IsRegistered() == false || VSE_registration_object.ProductType() != ProductType.VSE)
			{
				OKDialog win = new OKDialog();
				win.Dialog_Title.Content = LocalizedString.GetStringResource("VseNotRegistered");
				win.Dialog_Message.Text = LocalizedString.GetStringResource("UntilRegisteredCommaExportWillBeDisabledPeriod");
				win.Owner = Application.Current.MainWindow;
				win.ShowDialog();
				return false;
			}
			return true;
		}

		/// <summary>
		/// An empty name asks for one and calls itself with the answer; cancelling saves nothing.
		/// Background paths are written as they are, and Open resolves relative ones against the
		/// project folder.
		/// </summary>
		void Save(string filename)
		{
			if (string.IsNullOrEmpty(filename))
			{
				if (RequestFilename("Save Project", ref filename))
				{
					this.Save(filename);
					ParentApp.AddMRUproject(filename);
				}
				return;
			}

			// save the project file
			VideoLayerControl[] videoLayerControls = new VideoLayerControl[] { layer1, layer2, layer3, layer4 };

			// Layout read back by Open: a background element with fov and mode, one input per
			// layer, and one preset per combo item.
			XElement xml = new XElement("holoset_project",
				new XElement("background",
					new XAttribute("image", _backgroundImageFileName ?? ""),
					new XAttribute("mask", _backgroundAlphaImageFileName ?? ""),
					new XAttribute("mask_inverted", _maskInverted),
					new XAttribute("x_fov", _x_fov),
					new XAttribute("y_fov", _y_fov),
					new XAttribute("y_fov_auto", this.y_fov_auto_checkbox.IsChecked),
					new XAttribute("mode", _cameraMode)),
				new XElement("inputs",
					(from x in (from y in videoLayerControls select (VideoLayerModel)(y.DataContext))select new XElement("input",
						new XAttribute("enabled",x.Enabled),
						new XAttribute("source_index",x.SourceIndex),
						new XAttribute("masked",x.IsMasked),
						new XAttribute("keyed",x.IsKeyed),
						new XAttribute("rotation_x",x.RotationX),
						new XAttribute("rotation_y",x.RotationY),
						new XAttribute("rotation_z",x.RotationZ),
						new XAttribute("scale",x.Scale))
					)
				),
				new XElement("presets",
					(from x in this.holosetCombo.PresetItems select new XElement("preset",
					new XAttribute("offset_x",x.Offset.X),
					new XAttribute("offset_y",x.Offset.Y),
					new XAttribute("scale",x.Scale)))
				)
			);

			// if the path is absolute, create its directory
			if (Path.IsPathRooted(filename))
			{
				string directory = Path.GetDirectoryName(filename);
				if (Directory.Exists(directory) == false)
				{
					Directory.CreateDirectory(directory);
				}
			}
			File.WriteAllText(filename, xml.ToString());

			// save the preview thumbnail
			using (FileStream thumbnailFile = new FileStream(Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename) + ".png"), FileMode.Create))
			{
				PngBitmapEncoder encoder = new PngBitmapEncoder();
				var thumbnailState = HolosetPreview.GetOutputState("thumbnail");
				var bitmap = new WriteableBitmap(thumbnailState.Width, thumbnailState.Height, 96, 96, PixelFormats.Bgra32, null);
				// Locked like every other native render, so it cannot overlap a cube map update.
				lock (_holosetPreview)
				{
					HolosetPreview.Update(holosetCombo.LiveSetsList.SelectedItem.Scale,
						holosetCombo.LiveSetsList.SelectedItem.Offset, thumbnailState, bitmap, false);
				}
				encoder.Frames.Add(BitmapFrame.Create(bitmap));
				encoder.Save(thumbnailFile);
			}
			// Recording the file in the recent list comes before FileName changes, and the unsaved
			// flag is cleared last.
			this.FileWasUsed(filename);
			FileName = filename;
			projectChanged = false;
		}

		void New_Click(object sender, RoutedEventArgs e)
		{
			CreateNewProject();
		}

		/// <summary>
		/// Resets the project with _loading raised, so the UpdateSettings call in the middle does
		/// nothing; the final call after _loading is cleared sends the default background to the
		/// thread.
		/// </summary>
		public void CreateNewProject()
		{
			this._loading = true;
			this._lockSettingsPresetChange = true;
			try
            {
				// The lock keeps CameraPresetCombo_SelectionChanged from running while the preset
				// list empties.
				this._settingsPresets.Clear();
			}
			finally
			{
				this._lockSettingsPresetChange = false;
			}
			
			camer_x_fov_slidre.Value = 360;
			y_fov_auto_checkbox.IsChecked = true;
			cameraModeCombobox.SelectedValue = "1";
			backgroundImageBrowser.SelectedFile = null;

			FileName = null;
			_backgroundImageFileName = null;
			_backgroundAlphaImageFileName = null;

			UpdateSettings();

			// Only the first layer starts enabled; the others keep IsFirstSetup so they are placed
			// at the current view when first enabled.
			VideoLayerModel[] models = (from x in (new VideoLayerControl[] { layer1, layer2, layer3, layer4 }) select (VideoLayerModel)x.DataContext).ToArray();
			for (int i = 0; i < models.Length; i++)
			{
				VideoLayerModel model = models[i];
				model.Enabled = (i == 0);
				model.IsMasked = false;
				model.IsKeyed = true;
				model.RotationX = 0;
				model.RotationY = 0;
				model.RotationZ = 0;
				model.Scale = 10;
				model.SourceIndex = i;
				model.IsFirstSetup = i != 0;

				HolosetPreview.SetVideoLayerPosition(i, 0.1, 0, 0, 0);
				HolosetPreview.SetVideoLayerIsMasked(i, model.IsMasked);
				// Every layer ends up with the alpha image variant: layer 0 because it is keyed,
				// the rest because their source index is above 0; for example, layer 2 loads
				// "C_Graphic_a.png".
				SetVideoLayerImage(i, i, (i == 0));
			}

			ObservableCollection<LiveSetItem> presets = new ObservableCollection<LiveSetItem>();
			// Default presets zoom in steps of 0.1, from 0 for "1" up to 0.7 for "8", all at
			// offset zero.
			for (int i = 0; i < PRESETS_COUNT; i++)
			{
				LiveSetItem preset = new LiveSetItem();
				preset.Scale = (double)i / 10.0;
				preset.Title = (i + 1).ToString();
				presets.Add(preset);

				HolosetPreview.SetPreset(i, preset.Offset.X, preset.Offset.Y, preset.Scale);
			}
			holosetCombo.PresetItems = presets;
			holosetCombo.LiveSetsList.SelectedIndex = 0;

			PreviewOffset = new Point(0, 0);
			PreviewScale = 0;
			m_newMove = false;
			UpdateHolosetPreview(PreviewScale, PreviewOffset);

			holosetCombo.Preset.Title = LocalizedString.GetStringResource("Num1");

			projectChanged = false;
			this._loading = false;
			UpdateSettings();
		}

		void Open_Click(object sender, RoutedEventArgs e)
		{
			if (ParentApp != null)
				ParentApp.OnOpenClick(sender, e);
		}

		/// <summary>
		/// Loads a project with _loading raised; any error shows one generic corruption message.
		/// applyChanges is cleared only when there is no background element or the user cancels,
		/// which keeps the final UpdateSettings from running.
		/// </summary>
		public void Open(string filename)
		{
			bool applyChanges = true;
			this._loading = true;
			try
			{
				string errorMessage = null;
				try
				{
					XElement xml = XElement.Load(filename);
					if (xml.Name != "holoset_project")
					{
						errorMessage = "Invalid Holoset project file";
						// A wrong root shows the error but leaves applyChanges set; this return,
						// like the cancel and missing-background returns, also skips clearing the
						// unsaved flag and the recent-file update.
						return;
					}

					XElement background = xml.Element("background");
					if (background == null)
					{
						applyChanges = false;
						errorMessage = "project doesn't contain any background settings";
						return;
					}
					FileName = filename;

					string projectDirectory = Path.GetDirectoryName(filename);

					// try to load background image file
					string imageFilename = (string)background.Attribute("image");
					if (string.IsNullOrEmpty(imageFilename) == false)
					{
						// relative
						if (Path.IsPathRooted(imageFilename) == false)
						{
							// Relative image paths are resolved against the project file's folder.
							imageFilename = Path.Combine(projectDirectory, imageFilename);
						}
						if (File.Exists(imageFilename) == false)
						{
							CancelDialog cancelDialog = new CancelDialog();
							cancelDialog.Owner = Application.Current.MainWindow;
							cancelDialog.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
							cancelDialog.Dialog_Message.Text = LocalizedString.GetStringResource("BackgroundImageDoesNotExistEmarkDoYouWantToOpenTheProjectWithTheDefaultBackgroundImageQmark");
							cancelDialog.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
							cancelDialog.OKButton.Content = LocalizedString.GetStringResource("FileBrowser_Ok_Button");
							// Confirming falls back to the default grid background; cancelling
							// stops the load and shows no error.
							if (cancelDialog.ShowDialog() == true)
							{
								imageFilename = null;
							}
							else
							{
								applyChanges = false;
								return; // cancel
							}
						}
					}
					backgroundImageBrowser.SetItem(imageFilename);
					MaskInvertCheckbox.IsChecked = background.Attribute("mask_inverted") != null ? (bool)background.Attribute("mask_inverted") : false;
					Mask_combo.SelectedFile = null;

					// try to load the mask image
					if (background.Attribute("mask") != null)
					{
						string maskFileName = (string)background.Attribute("mask");
						if (!string.IsNullOrEmpty(maskFileName))
						{
							if (Path.IsPathRooted(maskFileName) == false)
							{
								maskFileName = Path.Combine(projectDirectory, maskFileName);
							}
							// A missing mask file is skipped without a message, leaving no mask.
							if (File.Exists(maskFileName))
							{
								Mask_combo.SetItem(maskFileName);
							}
						}
					}

					// Saved values are clamped; x_fov stays within 0..360 and defaults to 360, and
					// y_fov is read only when auto is off, clamped to 0..180 with a default of 80.
					this.camer_x_fov_slidre.Value = background.Attribute("x_fov") != null ? Math.Max(0, Math.Min(360, (double)background.Attribute("x_fov"))) : 360;
					this.y_fov_auto_checkbox.IsChecked = background.Attribute("y_fov_auto") != null ? (bool)background.Attribute("y_fov_auto") : true;
					if (y_fov_auto_checkbox.IsChecked != true)
						camer_y_fov_slidre.Value = background.Attribute("y_fov") != null ? Math.Max(0, Math.Min(180, (double)background.Attribute("y_fov"))) : 80;
					// Mode is clamped to 0..1, so a saved 3 becomes 1; without the attribute it is
					// 0.
					this.cameraModeCombobox.SelectedValue = ((background.Attribute("mode") != null ? Math.Max(0, Math.Min(1, (int)background.Attribute("mode"))) : 0).ToString());
					UpdateSettings();

					VideoLayerModel[] models = (from x in (new VideoLayerControl[] { layer1, layer2, layer3, layer4 }) select (VideoLayerModel)x.DataContext).ToArray();
					List<VideoLayerModel> savedModels = new List<VideoLayerModel>();
					XElement inputs = xml.Element("inputs");
					if (inputs != null)
					{
						savedModels.AddRange(
							inputs.Elements("input").Take(models.Length).Select((x, index) => new VideoLayerModel(index)
								{
									Enabled = x.Attribute("enabled") != null ? (bool)x.Attribute("enabled") : false,
									IsMasked = x.Attribute("masked") != null ? (bool)x.Attribute("masked") : false,
									IsKeyed = true,
									RotationX = x.Attribute("rotation_x") != null ? (double)x.Attribute("rotation_x") : 0,
									RotationY = x.Attribute("rotation_y") != null ? (double)x.Attribute("rotation_y") : 0,
									RotationZ = x.Attribute("rotation_z") != null ? (double)x.Attribute("rotation_z") : 0,
									Scale = x.Attribute("scale") != null ? (double)x.Attribute("scale") : 0.5,
									SourceIndex = x.Attribute("source_index") != null ? (int)x.Attribute("source_index") : 5
								})
						);
					}

					for (int i = 0; i < models.Length; i++)
					{
						VideoLayerModel model = models[i];
						// Layers without a saved input are disabled and reset to source 0.
						if (i >= savedModels.Count)
						{
							model.Enabled = false;
							model.IsMasked = false;
							model.IsKeyed = true;
							model.RotationX = 0;
							model.RotationY = 0;
							model.RotationZ = 0;
							model.Scale = 0;
							model.SourceIndex = 0;
						}
						else
						{
							VideoLayerModel savedModel = savedModels[i];
							model.Enabled = savedModel.Enabled;
							model.IsMasked = savedModel.IsMasked;
							model.IsKeyed = true;
							model.RotationX = savedModel.RotationX;
							model.RotationY = savedModel.RotationY;
							model.RotationZ = savedModel.RotationZ;
							model.Scale = savedModel.Scale;
							model.SourceIndex = savedModel.SourceIndex;
						}
					}

					List<XElement> savedPresets = new List<XElement>();
					XElement presets = xml.Element("presets");
					if (presets != null)
					{
						savedPresets.AddRange(presets.Elements("preset"));
					}
					ObservableCollection<LiveSetItem> liveSetItems = new ObservableCollection<LiveSetItem>();
					// Exactly eight presets are rebuilt; one with a missing or unparsable
					// attribute, or beyond the saved count, becomes a default LiveSetItem with no
					// title set here.
					for (int i = 0; i < PRESETS_COUNT; i++)
					{
						if (i < savedPresets.Count)
						{
							try
							{
								liveSetItems.Add(new LiveSetItem()
								{
									Offset = new Point((double)savedPresets[i].Attribute("offset_x"), (double)savedPresets[i].Attribute("offset_y")),
									Scale = (double)savedPresets[i].Attribute("scale"),
									Title = (i + 1).ToString()
								});
							}
							catch
							{
								liveSetItems.Add(new LiveSetItem());
							}
						}
						else
						{
							liveSetItems.Add(new LiveSetItem());
						}
					}
					holosetCombo.PresetItems = liveSetItems;
					holosetCombo.LiveSetsList.SelectedIndex = 0;
					// The view jumps to the first preset, which is also the selected one.
					this.PreviewOffset = liveSetItems[0].Offset;
					this.PreviewScale = liveSetItems[0].Scale;

					holosetCombo.Preset.Title = LocalizedString.GetStringResource("Num1");
				}
				catch (Exception ex)
				{
					errorMessage = ex.Message;
				}
				finally
				{
					if (!string.IsNullOrEmpty(errorMessage))
					{
						OKDialog okDialog = new OKDialog();
						okDialog.Owner = Application.Current.MainWindow;
						okDialog.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
						okDialog.Dialog_Message.Text = LocalizedString.GetStringResource("HolosetsProjectFileIsCorruptedPeriod");
						okDialog.ShowDialog();
					}
				}
				projectChanged = false;

				this.FileWasUsed(filename);
			}
			finally
			{
				// Runs on every exit path; UpdateSettings here is what actually hands the loaded
				// background to the cube map thread.
				this._loading = false;
				if (applyChanges)
				{
					this.UpdateSettings();
				}
			}
		}

		/// <summary>
		/// Runs for every animation tick of the position properties, so an animation keeps
		/// requesting renders and keeps the watchdog alive.
		/// </summary>
		static void DP_PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			HolosetEditorControl t = (HolosetEditorControl)d;
			t.m_newMove = true;
			t._lastPreviewUpdate = DateTime.Now;
		}

		/// <summary>
		/// The image name is the letter for the source index, with "_a" when the index is above 0
		/// or keying is on; for example, 0 without keying gives "A_Graphic.png" and 1 gives
		/// "B_Graphic_a.png".
		/// </summary>
		void SetVideoLayerImage(int index, int sourceIndex, bool isKeyed)
		{
			if (HolosetPreview == null)
				return;

			string source = "pack://application:,,,/Components.UI.Holoset;component/DefaultImages/";
			BitmapImage image = new BitmapImage(new Uri(source + (char)('A' + sourceIndex) + ((sourceIndex > 0 || isKeyed) ? "_Graphic_a.png" : "_Graphic.png")));
			int stride = image.PixelWidth * 4;
			byte[] data = new byte[stride * image.PixelHeight];
			image.CopyPixels(data, stride, 0);
			// Pixels are passed through a pinned buffer that is freed right after the native call
			// returns.
			GCHandle pinnedData = GCHandle.Alloc(data, GCHandleType.Pinned);
			HolosetPreview.SetVideoLayerImage(index, pinnedData.AddrOfPinnedObject(), image.PixelWidth, image.PixelHeight);
			pinnedData.Free();
		}

		private void OnOpenHelp(object sender, RoutedEventArgs e)
		{
			if (ParentApp != null)
				ParentApp.OnOpenHelp(sender, e);
		}

		private void AboutBox_Open(object sender, RoutedEventArgs e)
		{
			if (ParentApp != null)
				ParentApp.OnAboutBoxOpen(sender, e);
		}

		private void OnUpdateClicked(object sender, RoutedEventArgs e)
		{
			if (ParentApp != null)
				ParentApp.OnUpdateClicked(sender, e);
		}

		/// <summary>
		/// Preset thumbnails are refreshed only when a layer changed since the popup was last
		/// opened.
		/// </summary>
		private void HolosetCombo_PopupOpened(object sender, EventArgs e)
		{
			if (_layersBeenUpdated)
			{
				holosetCombo.RefreshPresets();
			}
			_layersBeenUpdated = false;
		}

		private void DoubleClick_Button_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			this.Background_Parent_Expander_Toggle.IsChecked = (this.Background_Parent_Expander_Toggle.IsChecked == true) ? false : true;
		}

		private void CloseBrowser()
		{
			if (m_BrowserPopup != null && m_BrowserPopup.IsActive)
				m_BrowserPopup.Close();
		}

		/// <summary>
		/// OnClosing returns true when the user backed out, and the close is then not forwarded.
		/// </summary>
		public void OnCloseClick(object sender, RoutedEventArgs e)
		{
			if (OnClosing())
			{
				return;
			}

			if (ParentApp != null)
				ParentApp.OnCloseClick(sender, e);
		}

		/// <summary>
		/// Returns true to cancel. With unsaved edits, anything but a confirmed dialog cancels, and
		/// choosing to save goes through Save_Click, which asks for a name if there is none;
		/// without edits an exit confirmation is shown instead.
		/// </summary>
		bool OnClosing()
		{
			bool cancel = false;
			if (projectChanged)
			{
				var saveCheckDialog = new SaveCheckDialog();
				saveCheckDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				bool? result = saveCheckDialog.ShowDialog();
				if (result != true)
				{
					cancel = true;
					return true;
				}

				if (saveCheckDialog.DoSave == true)
				{
					Save_Click(this, null);
				}
			}
			else
			{
				var exitDialog = new ExitDialog();
				exitDialog.Focusable = true;

				exitDialog.Dialog_Title.Content = LocalizedString.GetStringResource("VirtualSetEditor");
				exitDialog.Dialog_Message.TextWrapping = TextWrapping.NoWrap;
				exitDialog.Dialog_Message.Text = LocalizedString.GetStringResource("AreYouSureThatYouWantToExit");
				exitDialog.Button_1.Content = LocalizedString.GetStringResource("Cancel");
				exitDialog.Button_2.Content = LocalizedString.GetStringResource("Exit");

				exitDialog.Button_1.IsCancel = true;
				exitDialog.Button_2.IsDefault = true;

				// Exit closes the dialog with a true result through its owning window; Cancel is
				// bound to Escape.
				exitDialog.Button_2.Click += delegate(object zender, RoutedEventArgs ee)
				{
					((FrameworkElement)zender).FindSpecificParentOrTemplatedParentAndDoAction<Window>(window =>
					{
						window.DialogResult = true;
					});
				};

				exitDialog.Width = 400;
				exitDialog.Height = 200;

				exitDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				exitDialog.Button_1.Focus();
				var res = exitDialog.ShowDialog();
				if (res != true)
				{
					cancel = true;
				}
			}

			return cancel;
		}

		/// <summary>
		/// The user store is saved before the session and user handlers are disposed.
		/// </summary>
		private void OnUnloaded(object sender, EventArgs e)
		{
			UserHandler.GetUserHandler().SaveUser();
			CloseBrowser();

			if (SessionHandler.GetSessionHandler() != null)
			{
				SessionHandler.GetSessionHandler().Dispose();
			}

			if (UserHandler.GetUserHandler() != null)
			{
				UserHandler.GetUserHandler().Dispose();
			}
		}

		/// <summary>
		/// Restores mode 1 with auto vertical FOV and a 360 degree horizontal FOV under _loading;
		/// settings are applied only if the slider values or the mode actually changed.
		/// </summary>
		void BackgroundSettingsReset_Click(object sender, RoutedEventArgs e)
		{
			bool changed = false;
			try
			{
				this._loading = true;
				// default settings
				bool prevFullScreen = object.Equals(this.cameraModeCombobox.SelectedValue, "1");
				cameraModeCombobox.SelectedValue = "1";
				y_fov_auto_checkbox.IsChecked = true;
				this.CalculateVFov();
				if (camer_x_fov_slidre.Value != 360 || camer_y_fov_slidre.Value != _y_fov || !prevFullScreen)
				{
					changed = true;
					camer_x_fov_slidre.Value = 360;
					camer_y_fov_slidre.Value = _y_fov;
					cameraModeCombobox.SelectedValue = "1";
				}
			}
			finally
			{
				this._loading = false;
				if (changed)
				{
					this.UpdateSettings(true);
					this.projectChanged = true;
				}
			}
		}

		/// <summary>
		/// Returns the app's section of the user store, creating and registering an empty one on
		/// first use.
		/// </summary>
		XElement UserData
		{
			get
			{
				XElement el;

				el = UserHandler.GetUserHandler().GetXmlElement("holoset_app");
				if (el == null)
				{
					el = new XElement("holoset_app");
					UserHandler.GetUserHandler().SetXmlElement(el, false);
				}
				return el;
			}
		}

		/// <summary>
		/// Returns null for a null root; with create set, a missing child is added empty.
		/// </summary>
		XElement GetElement(XElement root, string name, bool create)
		{
			if (root == null)
				return null;

			XElement gah = root.Element(name);
			if (gah == null && create)
			{
				gah = new XElement(name);
				root.Add(gah);
			}
			return gah;
		}

		/// <summary>
		/// Fills each browser from its user-store list; entries without a path are skipped, and a
		/// missing last_use becomes the default DateTime.
		/// </summary>
		private void LoadRecentFiles()
		{
			this._lockRecentFilesChanges = true;

			XElement backgroundImageSection = GetElement(UserData, "background", false);
			if (backgroundImageSection != null)
			{
				Dictionary<string, FileBrowseComboControl> map = new Dictionary<string, FileBrowseComboControl>()
				{
					{ "source_images", backgroundImageBrowser },
					{ "mask_images", Mask_combo }
				};

				foreach (string key in map.Keys)
				{
					XElement imagesSection = GetElement(backgroundImageSection, key, false);
					FileBrowseComboControl combo = map[key];

					if (imagesSection != null)
					{
						var file_items = (from XElement file
										  in imagesSection.Elements("image")
										  where file.Attribute("path") != null
										  select file);

						foreach (XElement image in file_items)
						{
							combo.AddItem(image.Attribute("path").Value, (image.Attribute("last_use") == null ? new DateTime() : (DateTime)image.Attribute("last_use")));
						}
					}
				}
			}
			this._lockRecentFilesChanges = false;
		}

		/// <summary>
		/// Rebuilt on each opening from the host's list; the header is grandparent\parent\name, so
		/// "C:\Projects\Studio\Set1\Main.hsproj" shows as "Studio\Set1\Main".
		/// </summary>
		private void OnRecentSubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem menu = sender as MenuItem;
			if (menu == null)
				return;
			if (ParentApp == null)
				return;

			menu.Items.Clear();
			List<string> recent = ParentApp.GetRecentProjects();
			if (recent.Count < 1)
			{
				MenuItem submenu = new MenuItem();
				submenu.Header = LocalizedString.GetStringResource("NoRecentItems");
				submenu.IsEnabled = false;
				menu.Items.Add(submenu);
			}
			else
			{
				foreach (string item in recent)
				{
					string dir = System.IO.Path.GetDirectoryName(item);
					string dir2 = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(item));
					string dir3 = System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetDirectoryName(dir));
					string file = System.IO.Path.GetFileNameWithoutExtension(item);

					MenuItem submenu = new MenuItem();
					submenu.Header = dir3 + "\\" + dir2 + "\\" + file;
					submenu.Tag = item;
					submenu.Click += new RoutedEventHandler(RecentFile_Clicked);
					menu.Items.Add(submenu);
				}
			}
		}

		/// <summary>
		/// Matches paths case-insensitively and either adds an entry or refreshes its last_use.
		/// </summary>
		void SaveRecentFile(string elementName, string path)
		{
			if (_lockRecentFilesChanges) return;
			XElement backgroundImageSection = GetElement(UserData, "background", true);
			if (backgroundImageSection != null)
			{
				XElement imagesSection = GetElement(backgroundImageSection, elementName, true);

				XElement file = (from fx
								 in imagesSection.Elements("image")
								 where fx.Attribute("path") != null && string.Compare(fx.Attribute("path").Value, path, true) == 0
								 select fx).FirstOrDefault();
				if (file == null)
				{
					imagesSection.Add(
						new XElement("image",
							new XAttribute("path", path),
							new XAttribute("last_use", DateTime.Now)
						)
					);
				}
				else
				{
					if (file.Attribute("last_use") == null)
						file.Add(new XAttribute("last_use", DateTime.Now));
					else
						file.Attribute("last_use").SetValue(DateTime.Now);
				}
			}
		}

		/// <summary>
		/// Removes the matching entry, compared case-insensitively; an unknown path changes
		/// nothing.
		/// </summary>
		void RemoveRecentFile(string elementName, string path)
		{
			if (_lockRecentFilesChanges) return;
			XElement backgroundImageSection = GetElement(UserData, "background", true);
			if (backgroundImageSection != null)
			{
				XElement imagesSection = GetElement(backgroundImageSection, elementName, true);

				XElement file = (from fx
								 in imagesSection.Elements("image")
								 where fx.Attribute("path") != null && string.Compare(fx.Attribute("path").Value, path, true) == 0
								 select fx).FirstOrDefault();
				if (file != null)
				{
					file.Remove();
				}
			}
		}

		/// <summary>
		/// Any sender other than the background browser is treated as the mask browser.
		/// </summary>
		private void Background_Mask_Image_RecentFileChanged(object sender, FileBrowseComboControl.RecentFileEventArgs e)
		{
			this.SaveRecentFile(object.Equals(sender, backgroundImageBrowser) ? "source_images" : "mask_images", e.File.Path);
		}

		private void Background_Mask_Image_RecentFileRemoved(object sender, FileBrowseComboControl.RecentFileEventArgs e)
		{
			this.RemoveRecentFile(object.Equals(sender, backgroundImageBrowser) ? "source_images" : "mask_images", e.File.Path);
		}

		/// <summary>
		/// Keeps at most ten recent projects ordered by last_use with missing stamps as oldest; a
		/// new path beyond that drops the oldest entry and its menu items, plus any untagged ones,
		/// then it is added and stamped now.
		/// </summary>
		void FileWasUsed(string path)
		{
			XElement appSection = GetElement(UserData, "app", true);
			XElement recentFilesSection = GetElement(appSection, "recent_files", true);
			var filsles = (from XElement el
							 in recentFilesSection.Elements("file")
						   where el.Attribute("path") != null
						   orderby (el.Attribute("last_use") == null ? new DateTime() : (DateTime)el.Attribute("last_use"))
						   select el);
			XElement fileXml = (from XElement el
					 in filsles
								where string.Compare(el.Attribute("path").Value, path, true) == 0
								select el).FirstOrDefault();
			if (fileXml == null)
			{
				if (filsles.Count() >= 10)
				{
					var fx = filsles.First();
					fx.Remove();
					string rpath = fx.Attribute("path").Value;
					foreach (MenuItem menu in (from MenuItem x in this.recentFilesMenuItem.Items where x.Tag == null || string.Compare(x.Tag as string, rpath, true) == 0 select x).ToArray())
					{
						this.recentFilesMenuItem.Items.Remove(menu);
					}
				}
				fileXml = new XElement("file",
						new XAttribute("path", path));
				recentFilesSection.Add(fileXml);
				MenuItem submenu = new MenuItem();
				submenu.Header = System.IO.Path.GetFileNameWithoutExtension(path);
				submenu.Tag = path;
				submenu.Click += RecentProjectClick;
				this.recentFilesMenuItem.Items.Add(submenu);
			}
			if (fileXml.Attribute("last_use") != null)
				fileXml.Attribute("last_use").SetValue(DateTime.Now);
			else
				fileXml.Add(new XAttribute("last_use", DateTime.Now));
		}

		private void RecentProjectClick(object sender, RoutedEventArgs e)
		{
			MenuItem menu = sender as MenuItem;
			if (menu == null)
				return;
			if (menu.Tag != null && (menu.Tag as string) != string.Empty)
			{
				Open(menu.Tag as string);
			}
		}

		private void RecentFile_Clicked(object sender, EventArgs e)
		{
			if (sender is MenuItem)
			{
				Open((sender as MenuItem).Tag as string);
			}
		}

		/// <summary>
		/// Rebuilt on each opening: "This machine" appears when not standalone, then one entry per
		/// remote machine found; entries with a null Tag mean remote export in OnFileRender.
		/// </summary>
		void OnExportToLiveSubmenuOpened(object sender, RoutedEventArgs e)
		{
			MenuItem menu = sender as MenuItem;
			if (menu == null)
				return;

			menu.Items.Clear();
			if (!IsStandalone)
			{
				MenuItem submenu = new MenuItem();
				submenu.Header = LocalizedString.GetStringResource("ThisMachine");
				submenu.Tag = "###localmachine###";
				submenu.Click += new RoutedEventHandler(OnFileRender);
				menu.Items.Add(submenu);
			}

			if (ParentApp != null)
			{
				// The source finder is created on first use and kept for later openings.
				if (_NdiFind == IntPtr.Zero)
				{
					InitRemoteIdentifySources();
				}

				uint numberOfSources = 0;
				int size_of_source_t = 0;
				IntPtr sources_ptr = IntPtr.Zero;
				if (_NdiFind != IntPtr.Zero)
				{
					size_of_source_t = Marshal.SizeOf(typeof(ZennoNia.NDIlib.source_t));
					sources_ptr = ZennoNia.NDIlib.find_get_current_sources(_NdiFind, ref numberOfSources);
				}

				if (numberOfSources > 0)
				{
					if (!IsStandalone)
						menu.Items.Add(new Separator());
					List<string> machineNames = new List<string>();
					for (int i = 0; i < (int)numberOfSources; i++)
					{
						// Source names look like "MACHINE (source)"; only the part before " (" is
						// used, so names without it or starting with it are skipped.
						string machines_find_string = Utf8.Utf8ToString(((ZennoNia.NDIlib.source_t)Marshal.PtrToStructure(IntPtr.Add(sources_ptr, i * size_of_source_t), typeof(ZennoNia.NDIlib.source_t))).p_ndi_name, null);
						int first_paren_index = machines_find_string.IndexOf(" (");
						if (first_paren_index > 0)
						{
							string machineName = machines_find_string.Substring(0, first_paren_index);
							// the NDI can return duplicates
							if (!machineNames.Contains(machineName))
							{
								machineNames.Add(machineName);

								MenuItem submenu = new MenuItem();
								submenu.Header = machineName;
								submenu.Tag = null;
								submenu.Click += new RoutedEventHandler(OnFileRender);
								menu.Items.Add(submenu);
							}
						}
					}
				}
				else if (IsStandalone)
				{
					MenuItem submenu = new MenuItem();
					submenu.Header = LocalizedString.GetStringResource("NoRemoteSystemsFound");
					submenu.IsEnabled = false;
					menu.Items.Add(submenu);
				}
			}
			else
			{
				MenuItem submenu = new MenuItem();
				submenu.Header = LocalizedString.GetStringResource("NoMirroringClientsFound");
				submenu.IsEnabled = false;
				menu.Items.Add(submenu);
			}
		}

		/// <summary>
		/// Export folder chosen by OnFileRender or OnCreateInstaller; Compile writes
		/// ProjectName.liveset into it.
		/// </summary>
		string remoteExportLoc = string.Empty;

		/// <summary>
		/// Lets the host sync the overlay check marks; ViewMenuClick sends the user's choices back
		/// to it.
		/// </summary>
		public void SetOverlays(bool actionSafe, bool titleSafe, bool centerCross)
		{
			this.ActionSafeMenu.IsChecked = actionSafe;
			this.TitleSafeMenu.IsChecked = titleSafe;
			this.CenterCrossMenu.IsChecked = centerCross;
		}

		void ViewMenuClick(object sender, RoutedEventArgs e)
		{
			if (ParentApp != null)
			{
				ParentApp.SetOverlays(this.ActionSafeMenu.IsChecked, this.TitleSafeMenu.IsChecked, this.CenterCrossMenu.IsChecked);
			}
		}
		/// <summary>
		/// Export needs registration and a saved project; an unsaved or untitled project prompts
		/// first, and the export stops if there is still no file name.
		/// </summary>
		private void OnFileRender(object sender, RoutedEventArgs e)
		{
			if (!CheckRegistered())
				return;

			MenuItem item = sender as MenuItem;
			if (item == null)
				return;

			if (projectChanged || string.IsNullOrEmpty(FileName))
			{
				var saveCheckDialog = new SaveCheckDialog();
				saveCheckDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				bool? result = saveCheckDialog.ShowDialog();
				if (result != true)
				{
					return;
				}

				if (saveCheckDialog.DoSave == true)
				{
					this.Save(FileName);
				}
			}
			if (string.IsNullOrEmpty(FileName))
			{
				return;
			}
			remoteExportLoc = string.Empty;
			if (item.Tag == null)
			{
				Mouse.OverrideCursor = Cursors.Wait;

				// this dialog will be waiting
				OKDialog okDialog = new OKDialog();
				okDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
				okDialog.Dialog_Title.Content = LocalizedString.GetStringResource("ContactingRemoteMachine");
				okDialog.Dialog_Message.Text = LocalizedString.GetStringResource("PleaseWaitEllipsis");
				okDialog.Button_1.Visibility = System.Windows.Visibility.Collapsed;
				okDialog.ShowActivated = true;
				okDialog.Owner = Application.Current.MainWindow;
				okDialog.Show();

				// A remote target is the machine's LiveSets share; for example, machine
				// "STUDIO-PC" and project "Main" give \\STUDIO-PC\LiveSets\Main, and a folder that
				// cannot be created aborts with an error.
				remoteExportLoc = (@"\\" + item.Header) + "\\LiveSets\\" + this.ProjectName;
				if (Directory.Exists(remoteExportLoc) == false)
				{
					try
					{
						Directory.CreateDirectory(remoteExportLoc);
					}
					catch
					{
						okDialog.Close();

						Mouse.OverrideCursor = null;
						remoteExportLoc = string.Empty;
						//disable exporting if we dont have write permissions in the folder
						OKDialog errorDialog = new OKDialog();
						errorDialog.Owner = Application.Current.MainWindow;
						errorDialog.Dialog_Title.Content = LocalizedString.GetStringResource("Error");
						errorDialog.Dialog_Message.Text = LocalizedString.GetStringResource("CommunicationFailurePeriod");
						errorDialog.ShowDialog();
						return;
					}
				}
				okDialog.Close();
				Mouse.OverrideCursor = null;
			}
			else
			{
				// A local export goes to User\ProjectName under the first holoset projects
				// directory.
				remoteExportLoc = System.IO.Path.Combine(Components.UI.Config.DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.holoset_projects), "User");
				remoteExportLoc = System.IO.Path.Combine(remoteExportLoc, this.ProjectName);
				if (Directory.Exists(remoteExportLoc) == false)
				{
					Directory.CreateDirectory(remoteExportLoc);
				}
			}

			Compile(System.IO.Path.Combine(remoteExportLoc, ProjectName + ".liveset"));
		}

		/// <summary>
		/// Set by OnCreateInstaller, then read and cleared by the Compile worker after a successful
		/// export.
		/// </summary>
		bool makeInstaller = false;
		private void OnCreateInstaller(object sender, RoutedEventArgs e)
		{
			if (!CheckRegistered())
				return;

			// An installer also needs a real project name, so "Untitled" in any case triggers the
			// save prompt.
			if (projectChanged || string.IsNullOrEmpty(FileName) || string.IsNullOrEmpty(this.ProjectName) || this.ProjectName.ToLower() == "untitled")
			{
				var saveCheckDialog = new SaveCheckDialog();
				saveCheckDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				bool? result = saveCheckDialog.ShowDialog();
				if (result != true)
				{
					return;
				}

				if (saveCheckDialog.DoSave == true)
				{
					this.Save(FileName);
				}
			}
			if (string.IsNullOrEmpty(FileName))
			{
				return;
			}
			// The host returns the chosen install folder; an empty result means the user
			// cancelled.
			remoteExportLoc = ParentApp.OpenInstallDialog(FileName);
			if (string.IsNullOrEmpty(remoteExportLoc))
			{
				return;
			}
			this.makeInstaller = true;
			Compile(System.IO.Path.Combine(remoteExportLoc, ProjectName + ".liveset"));
		}

		/// <summary>
		/// The 16:9 safe area fits the viewbox, and the 4:3 one fits within that height; inner
		/// shapes take 90% and outer ones 98%, so 1920x1200 gives 16:9 1920x1080 and 4:3 1440x1080.
		/// </summary>
		void ViewboxSizeChanged(object sender, SizeChangedEventArgs e)
		{
			double aspect169 = 16.0 / 9.0;
			double childWidth169 = e.NewSize.Width;
			double childHeight169 = childWidth169 / aspect169;
			if (childHeight169 > e.NewSize.Height)
			{
				childHeight169 = e.NewSize.Height;
				childWidth169 = childHeight169 * aspect169;
			}
			double aspect43 = 4.0 / 3.0;
			double childWidth43 = e.NewSize.Width;
			double childHeight43 = childWidth43 / aspect43;
			if (childHeight43 > childHeight169)
			{
				childHeight43 = childHeight169;
				childWidth43 = childHeight43 * aspect43;
			}

			this.SafeArea169InnerShape.Width = childWidth169 * 0.9;
			this.SafeArea169InnerShape.Height = childHeight169 * 0.9;
			this.SafeArea169OuterShape.Width = childWidth169 * 0.98;
			this.SafeArea169OuterShape.Height = childHeight169 * 0.98;
			this.SafeArea43InnerShape.Width = childWidth43 * 0.9;
			this.SafeArea43InnerShape.Height = childHeight43 * 0.9;
			this.SafeArea43OuterShape.Width = childWidth43 * 0.98;
			this.SafeArea43OuterShape.Height = childHeight43 * 0.98;
		}

		/// <summary>
		/// Standalone uses a save dialog filtered to .hsproj and remembers its folder in the user
		/// store; otherwise a name typed into the text dialog is placed in the User folder of the
		/// projects directory.
		/// </summary>
		private bool RequestFilename(string DialogTitle, ref string name)
		{
			if (IsStandalone)
			{
				System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
				saveFileDialog.InitialDirectory = this._lastProjecDir;
				saveFileDialog.Title = LocalizedString.GetStringResource("SaveProject");
				saveFileDialog.DefaultExt = "hsproj";
				saveFileDialog.FileName = "Untitled.hsproj";
				saveFileDialog.Filter = "Holoset Project|*.hsproj";
				if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					name = saveFileDialog.FileName;
					this._lastProjecDir = string.IsNullOrEmpty(name) ? "" : Path.GetDirectoryName(name);
					Components.UI.Config.UserHandler.GetUserHandler().SetAttribute("last_project_directory", this._lastProjecDir, "holoset_app");

					return true;
				}
				else
				{
					name = string.Empty;
					return false;
				}
			}
			else
			{
				TextEntryDialog okDialog = new TextEntryDialog();

				okDialog.Owner = ParentApp as Window;
				okDialog.Dialog_Title.Content = DialogTitle;
				okDialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
				okDialog.OKButton.Content = LocalizedString.GetStringResource("OK");
				okDialog.CancelButton.Content = LocalizedString.GetStringResource("Cancel");
				okDialog.TextBoxLabel.Content = LocalizedString.GetStringResource("Filename");
				string initial_directory = Components.UI.Config.DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.holoset_projects);
				initial_directory = initial_directory.ToLower();
				// Joined by plain string concatenation, so any separator before "User" must come
				// from the returned directory.
				initial_directory += "User\\";
				// The text box starts with "My " when ProjectName contains the projects path,
				// otherwise with ProjectName.
				okDialog.TextEntryField = (ProjectName.ToLower().Contains(initial_directory)) ? "My " : (ProjectName ?? "");
				if (okDialog.ShowDialog() == true)
				{
					name = Path.Combine(initial_directory, okDialog.TextEntryField + ".hsproj");
					return true;
				}
				else
				{
					name = string.Empty;
					return false;
				}
			}
		}

		private void MinimizeButton_Clicked(object sender, EventArgs e)
		{
			if (Application.Current != null && Application.Current.MainWindow != null)
				Application.Current.MainWindow.WindowState = WindowState.Minimized;
		}

		
		/// <summary>
		/// Handle of the remote source finder, zero until InitRemoteIdentifySources creates it.
		/// </summary>
		IntPtr _NdiFind = IntPtr.Zero;
		/// <summary>
		/// Creates the finder once with no groups and without local sources, so only other machines
		/// are listed.
		/// </summary>
		void InitRemoteIdentifySources()
		{
			if (_NdiFind == IntPtr.Zero)
			{
				// no groups, remote sources only
				ZennoNia.NDIlib.find_create_t find_create_settings = new ZennoNia.NDIlib.find_create_t
				{
					p_groups = IntPtr.Zero,
					show_local_sources = false
				};
				_NdiFind = ZennoNia.NDIlib.find_create_v2(ref find_create_settings);
			}
		}

		#region Win32

		/// <summary>
		/// Win32 interop declarations from user32 for finding, ordering and focusing windows, with
		/// SetWindowPos flag values.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		static extern IntPtr FindWindow(IntPtr strClassName, string strWindowName);
		[DllImport("user32")]
		private static extern int SetWindowPos(IntPtr hWnd, int hwndInsertAfter, int x, int y, int cx, int cy, uint wFlags);
		public const int HWND_TOP = 0;
		public const int HWND_BOTTOM = 1;
		public const int HWND_TOPMOST = -1;
		public const int HWND_NOTOPMOST = -2;
		private const uint SWP_NOSIZE = 0x0001;
		private const uint SWP_NOMOVE = 0x0002;
		private const uint SWP_NOACTIVATE = 0x0010;

		[DllImport("user32.dll")]
		static extern IntPtr SetFocus(IntPtr hWnd);
		#endregion
	}
}
