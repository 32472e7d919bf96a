/*
 * Provides the streaming configuration window, which lets the user pick connection presets and
 * edit the encoding profiles of up to three stream controllers (main, aux and aux2). Encoder
 * counts read from settings decide whether the aux panels are offered. Configuration buttons copy
 * a controller's selected profile into a video format dialog and, on confirmation, write the
 * edited values back and push them to StreamingConfiguration. A process-wide input hook lets Enter
 * hide the connection configuration window or this window. Handlers attached to process-wide
 * events in the constructor and OnInitialized are detached again in OnClosed.
 */
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.Styles;
using Components.UI.VideoControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Framework.UI;
using Framework.UI.Graphics;
using static FrameWork.Versions.CLR.Access;


namespace Components.UI.RemoteStreaming
{
	/// <summary>
	/// Interaction logic for ConfigWindow.xaml
	/// </summary>
	public partial class ConfigWindow : Window, INotifyPropertyChanged
	{
		/// <summary>
		/// Backing field for the main controller; the property setter raises PropertyChanged only
		/// when the reference actually changes, and DisplayConfiguration receives this field
		/// directly.
		/// </summary>
		private StreamController _MainStreamController;
		public StreamController MainStreamController
		{
			get { return _MainStreamController; }
			set
			{
				if (_MainStreamController != value)
				{
					_MainStreamController = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MainStreamController)));
				}
			}
		}
		
		private StreamController _AuxStreamController;
		public StreamController AuxStreamController
		{
			get { return _AuxStreamController; }
			set
			{
				if (_AuxStreamController != value)
				{
					_AuxStreamController = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(AuxStreamController)));
				}
			}
		}

		private StreamController _Aux2StreamController;
		public StreamController Aux2StreamController
		{
			get { return _Aux2StreamController; }
			set
			{
				if (_Aux2StreamController != value)
				{
					_Aux2StreamController = value;
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Aux2StreamController)));
				}
			}
		}

		/// <summary>
		/// True when settings describe at least two encoders. Unparseable settings leave the counts
		/// at 0, and the configurable count is clamped to MAX_STREAMING_CHANNELS. Example:
		/// num_configurable_encoders = 1 with the extra encoder flag "true" gives 1 + 1 = 2 &gt; 1,
		/// so aux is supported.
		/// </summary>
		public bool SupportsAux
		{
			get
			{
				bool addedConfigurableEncoder = string.Equals(Setting("/streaming/add_an_extra_configurable_encoder"), "true", StringComparison.OrdinalIgnoreCase);
				int numNonConfigurableEncoders = 0;
				int numConfigurableEncoders = 0;
				int.TryParse(Setting("/streaming/num_non_configurable_encoders"), out numNonConfigurableEncoders);
				int.TryParse(Setting("/streaming/num_configurable_encoders"), out numConfigurableEncoders);
				numConfigurableEncoders = Math.Min(numConfigurableEncoders, StreamingConfiguration.MAX_STREAMING_CHANNELS);

				return numNonConfigurableEncoders > 1 || numConfigurableEncoders + (addedConfigurableEncoder ? 1 : 0) > 1;
			}
		}

		/// <summary>
		/// Same calculation as SupportsAux with a threshold of three encoders. Example: 2
		/// configurable plus the extra flag gives 3 &gt; 2, so true, while 2 without the flag gives
		/// false.
		/// </summary>
		public bool SupportsAux2
		{
			get
			{
				bool addedConfigurableEncoder = string.Equals(Setting("/streaming/add_an_extra_configurable_encoder"), "true", StringComparison.OrdinalIgnoreCase);
				int numNonConfigurableEncoders = 0;
				int numConfigurableEncoders = 0;
				int.TryParse(Setting("/streaming/num_non_configurable_encoders"), out numNonConfigurableEncoders);
				int.TryParse(Setting("/streaming/num_configurable_encoders"), out numConfigurableEncoders);
				numConfigurableEncoders = Math.Min(numConfigurableEncoders, StreamingConfiguration.MAX_STREAMING_CHANNELS);

				return numNonConfigurableEncoders > 2 || numConfigurableEncoders + (addedConfigurableEncoder ? 1 : 0) > 2;
			}
		}

		/// <summary>
		/// Panel width grows from 450 to 500 only when the third channel is shown; it is recomputed
		/// on each read rather than stored.
		/// </summary>
		public int PanelWidth
		{
			get { return SupportsAux2 ? 500 : 450; }
		}

		public static readonly DependencyProperty StreamViewSourceProperty =
			DependencyProperty.Register(nameof(StreamViewSource), typeof(CollectionViewSource), typeof(ConfigWindow), new PropertyMetadata(null));

		public CollectionViewSource StreamViewSource
		{
			get { return (CollectionViewSource)GetValue(StreamViewSourceProperty); }
			set { SetValue(StreamViewSourceProperty, value); }
		}

		public ObservableCollection<ViewModels.Plugin> PluginCollection => StreamingConfiguration.PluginCollection;

		public event EventHandler RequestStreamSourceSetup;
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Timestamp of the last handled Enter press, in the same units as KeyEventArgs.Timestamp,
		/// used by OnProcessInput to ignore Enter presses that arrive within 50 of the previous
		/// one.
		/// </summary>
		private long lastCloseTime = 0;

		public ConfigWindow()
		{
			// Registered before InitializeComponent and removed when the window closes.
			InputManager.Current.PostProcessInput += new ProcessInputEventHandler(OnProcessInput);
			InitializeComponent();

			// Only the exact, case-sensitive value "false" hides the source setup button; a
			// missing setting or any other value keeps it visible.
			if (string.Equals(Setting("/output_panel/enabled"), "false"))
			{
				TheSourceSetupButton.Visibility = Visibility.Collapsed;
			}

			// Detached in OnClosed, so a closed window no longer opens configuration windows.
			StreamingConfiguration.ConnectionRequiresConfiguration += OnConnectionConfigurationRequested;
			StreamViewSource = new CollectionViewSource();
			StreamViewSource.Source = StreamingConfiguration.ConnectionPresetCollection;
			// Only StreamConnectionPreset items whose MDSOnly flag is false pass the filter; any
			// other item type in the collection is hidden as well.
			StreamViewSource.Filter += (s, e) => { e.Accepted = (e.Item is ViewModels.StreamConnectionPreset && !(e.Item as ViewModels.StreamConnectionPreset).MDSOnly); };
			UpdateEncoderWarnings();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);
			if (!DesignerProperties.GetIsInDesignMode(this))
			{
				//set the parent window handle since we are launching window from nonWPF scope
				WindowInteropHelper interop_panel = new WindowInteropHelper(Application.Current.MainWindow);
				// Writes Window's private owner handle through reflection so the application's
				// main window becomes this window's native owner.
				typeof(Window).InvokeMember("_ownerHandle",
					BindingFlags.Instance | BindingFlags.SetField | BindingFlags.NonPublic,
					null, this, new object[] { interop_panel.Handle });

				//attach a listener for when this is opened via the studio
				IsVisibleChanged += OnVisibilityChanged;
			}
		}

		protected override void OnClosed(EventArgs e)
		{
			// Both handlers are held by process-wide event sources, so removing them here keeps
			// them from firing for this closed window.
			StreamingConfiguration.ConnectionRequiresConfiguration -= OnConnectionConfigurationRequested;
			InputManager.Current.PostProcessInput -= OnProcessInput;
			base.OnClosed(e);
		}

		private void ConnectionComboOnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The combo works as a command list: choosing a plugin creates a new preset, and
			// resetting SelectedIndex to -1 clears the choice so the same plugin can be picked
			// again.
			if (e.AddedItems.Count > 0 && e.AddedItems[0] is ViewModels.Plugin)
			{
				// Has to be done outside of the viewmodels because of threading issues related to the StreamConnectionPreset constructor
				(e.AddedItems[0] as ViewModels.Plugin).CreateNewPreset();
				ConnectionCombo.SelectedIndex = -1;
			}
		}

		private Controls.ConnectionConfigurationWindow configurationWindow;

		private void OnConnectionConfigurationRequested(ViewModels.StreamConnectionPreset preset)
		{
			// Only one connection configuration window exists at a time; while it is visible,
			// further requests are ignored, even for a different preset.
			if (configurationWindow == null || !configurationWindow.IsVisible)
			{
				configurationWindow = new Controls.ConnectionConfigurationWindow() { DataContext = preset };
				configurationWindow.Owner = this;
				DisplayUtilities.OpenWindowOnPrimaryMonitor(configurationWindow, this);
			}
		}

		private void OnMainConfigurationButtonClicked(object sender, RoutedEventArgs e)
		{
			DisplayConfiguration(ref _MainStreamController);
		}

		private void OnAuxConfigurationButtonClicked(object sender, RoutedEventArgs e)
		{
			DisplayConfiguration(ref _AuxStreamController);
		}

		private void OnAux2ConfigurationButtonClicked(object sender, RoutedEventArgs e)
		{
			DisplayConfiguration(ref _Aux2StreamController);
		}

		private void OnSourceSetupClicked(object sender, RoutedEventArgs e)
		{
			RequestStreamSourceSetup?.Invoke(this, EventArgs.Empty);
		}

		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OpenWebBrowserClicked(object sender, RoutedEventArgs e)
		{
			// Open URL in browser
			var psi = new ProcessStartInfo
			{
				FileName = "https://www.vendor.example/",
				UseShellExecute = true
			};
			Process.Start(psi);
		}

		/// <summary>
		/// Does nothing unless a controller with a selected profile exists. The dialog's controller
		/// is built from the controller's index and codec settings.
		/// </summary>
		private void DisplayConfiguration(ref StreamController currentController)
		{
			if(currentController == null || currentController.SelectedProfile == null)
			{
				return;
			}

			var videoFormatController = VideoFormatController.CreateController(currentController.Index, currentController.CodecSettings);
			var audioBitrates = videoFormatController.CurrentFormat.AudioBitrateCollection;
			var audioChannelFormats = videoFormatController.CurrentFormat.AudioChannelFormatCollection;
			var audioSampleRates = videoFormatController.CurrentFormat.AudioSampleRateCollection;
			var framerates = videoFormatController.CurrentFormat.SessionFramerates;
			var keyframeRates = videoFormatController.CurrentFormat.KeyframeRateCollection;
			var encodingModes = videoFormatController.CurrentFormat.EncodingModeCollection;
			var defaultFramerate = VideoFramerateCollection.NTSC;
			var defaultAudioBitrate = AudioBitrates._160;
			var defaultKeyframes = KeyframeRateCollection._2S;
			var defaultAudioChannels = AudioChannelFormatCollection.Stereo;
			var defaultSampleRate = AudioSampleRateCollection._441k;
			var defaultEncodingMode = EncodingModeCollection._VBR;

			var selectedProfile = currentController.SelectedProfile;
			// For non-Custom profiles the profile values are copied into the format with change
			// notifications suppressed. Each list selection is matched by value and falls back to
			// a default when no entry matches, e.g. an audio bitrate absent from the list becomes
			// the 160 entry.
			if (selectedProfile.BroadcastFormat != ViewModels.BroadcastFormat.Custom)
			{
				videoFormatController.CurrentFormat.IgnoreNotificationChanges = true;
				videoFormatController.CurrentFormat.IsInterlaced = !selectedProfile.IsProgressive;
				// Any profile carrying the PAL or XDCAM50_PAL flag maps to SD576I25; every other
				// format maps to SD480I2997.
				videoFormatController.CurrentFormat.BroadcastFormat = (selectedProfile.BroadcastFormat & (ViewModels.BroadcastFormat.PAL | ViewModels.BroadcastFormat.XDCAM50_PAL)) != 0 ? BroadcastFormatType.SD576I25 : BroadcastFormatType.SD480I2997;
				videoFormatController.CurrentFormat.SelectedAudioBitrate = audioBitrates.Where(item => item.Value == selectedProfile.AudioBitrate).FirstOrDefault() ?? defaultAudioBitrate;
				videoFormatController.CurrentFormat.SelectedAudioChannelFormat = audioChannelFormats.Where(item => item.NumberOfChannels == selectedProfile.AudioChannels).FirstOrDefault() ?? defaultAudioChannels;
				videoFormatController.CurrentFormat.SelectedAudioSampleRate = audioSampleRates.Where(item => item.SampleRate == selectedProfile.SampleRate).FirstOrDefault() ?? defaultSampleRate;
				videoFormatController.CurrentFormat.Framerate = framerates.Where(item => item.Numerator == selectedProfile.Framerate.Numerator && item.Denominator == selectedProfile.Framerate.Denominator).FirstOrDefault() ?? defaultFramerate;
				videoFormatController.CurrentFormat.SelectedKeyframeRate = keyframeRates.Where(item => item.Keyframes == selectedProfile.KeyInterval).FirstOrDefault() ?? defaultKeyframes;
				videoFormatController.CurrentFormat.SelectedMode = encodingModes.Where(item => item.Mode == selectedProfile.CodecMode).FirstOrDefault() ?? defaultEncodingMode;
				videoFormatController.CurrentFormat.XRes = selectedProfile.Framesize.FrameWidth;
				videoFormatController.CurrentFormat.YRes = selectedProfile.Framesize.FrameHeight;
				videoFormatController.CurrentFormat.VideoBitrate = selectedProfile.VideoBitrate;
				videoFormatController.CurrentFormat.SelectedProfile = selectedProfile.Profile;
				// Notifications are re-enabled only after all fields are set, so dependent logic
				// sees a complete format rather than each intermediate assignment.
				videoFormatController.CurrentFormat.IgnoreNotificationChanges = false;
			}

			videoFormatController.CompareAndUpdate();
			videoFormatController.IgnoreNotifications = false;

			var videoFormatDialog = DialogModel.OpenDialog(new Controls.VideoFormatDialog() { Controller = videoFormatController }, this) as Controls.VideoFormatDialog;

			if (videoFormatDialog != null)
			{
				// A null DialogResult counts as cancel, leaving the profile unchanged.
				if(videoFormatDialog.DialogResult.GetValueOrDefault())
				{
					currentController.SelectedProfile.AudioBitrate = videoFormatDialog.Controller.CurrentFormat.SelectedAudioBitrate.Value;
					currentController.SelectedProfile.AudioChannels = videoFormatDialog.Controller.CurrentFormat.SelectedAudioChannelFormat.NumberOfChannels;
					currentController.SelectedProfile.SampleRate = videoFormatDialog.Controller.CurrentFormat.SelectedAudioSampleRate.SampleRate;
					currentController.SelectedProfile.KeyInterval = videoFormatDialog.Controller.CurrentFormat.SelectedKeyframeRate.Keyframes;
					currentController.SelectedProfile.CodecMode = videoFormatDialog.Controller.CurrentFormat.SelectedMode.Mode;
					// Written back as plain PAL or NTSC only, so a profile that was XDCAM50_PAL
					// before editing becomes PAL after confirmation.
					currentController.SelectedProfile.BroadcastFormat = videoFormatDialog.Controller.CurrentFormat.IsPAL ? ViewModels.BroadcastFormat.PAL : ViewModels.BroadcastFormat.NTSC;
					currentController.SelectedProfile.Framerate = new VideoFramerate(videoFormatDialog.Controller.CurrentFormat.Framerate.Numerator, videoFormatDialog.Controller.CurrentFormat.Framerate.Denominator);
					currentController.SelectedProfile.Framesize = new ViewModels.Framesize { FrameWidth = videoFormatDialog.Controller.CurrentFormat.XRes, FrameHeight = videoFormatDialog.Controller.CurrentFormat.YRes };
					currentController.SelectedProfile.IsProgressive = !videoFormatDialog.Controller.CurrentFormat.IsInterlaced;
					currentController.SelectedProfile.VideoBitrate = videoFormatDialog.Controller.CurrentFormat.VideoBitrate;
					currentController.SelectedProfile.Profile = videoFormatDialog.Controller.CurrentFormat.SelectedProfile;
					currentController.SelectedProfile.LutViewModel = videoFormatDialog.Controller.CurrentFormat.LutViewModel;

					// Warnings are refreshed before the changes are applied to the streaming
					// configuration.
					UpdateEncoderWarnings();
					StreamingConfiguration.ApplyStreamingProfileChanges(currentController.SelectedProfile);
				}
			}
		}

		/// <summary>
		/// Asks every connection preset to recompute its codec setting warnings; called at
		/// construction, after a confirmed profile edit and whenever the window becomes visible.
		/// </summary>
		private void UpdateEncoderWarnings()
		{
			foreach (var connection in StreamingConfiguration.ConnectionPresetCollection)
			{
				connection.UpdateCodecSettingWarnings();
			}
		}

		private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Hiding this window also closes an open connection configuration window; showing it
			// again refreshes the warnings, since profiles may have changed while it was hidden.
			if (Visibility == Visibility.Collapsed)
			{
				if (configurationWindow != null && configurationWindow.IsVisible)
				{
					configurationWindow.Close();
					return;
				}
			}
			else if(Visibility == Visibility.Visible)
			{
				UpdateEncoderWarnings();
			}
		}

		/// <summary>
		/// Runs after WPF processes every input event in the application, not just this window's.
		/// It reacts only to unhandled key events, and any exception raised here is discarded.
		/// </summary>
		private void OnProcessInput(object sender, ProcessInputEventArgs args)
		{
			try
			{
				if (args != null && args.StagingItem != null && args.StagingItem.Input != null && !args.StagingItem.Input.Handled && args.StagingItem.Input is KeyEventArgs)
				{

					KeyEventArgs keyEventArgs = args.StagingItem.Input as KeyEventArgs;

					if (keyEventArgs != null)
					{

						// Capture the Enter key when this window is open
						if (keyEventArgs.Key == Key.Enter && this.IsVisible)
						{
							// While StreamingConfiguration reports a sub-window as open, Enter is
							// left alone and lastCloseTime is not updated.
							if(StreamingConfiguration.IsSubWindowOpen)
							{
								return; // Dont want close on enter if its a subwindow eg configurationWindow
							}
							// Debouncing
							if ((keyEventArgs.Timestamp - lastCloseTime) > 50)
							{
								 if ((configurationWindow != null && configurationWindow.IsVisible))
								 {
									// The configuration window is only collapsed, not closed, so
									// the check above can still hold a reference to it.
									configurationWindow.Visibility = Visibility.Collapsed;

									var originalElement = Keyboard.FocusedElement;

									if (originalElement != null)
									{
										// The previously focused element is made non-focusable
										// while focus moves to this window, then made focusable
										// again.
										originalElement.Focusable = false;

										Keyboard.Focus(this);

										originalElement.Focusable = true;
									}
									else
									{
										Keyboard.Focus(this);
									}
								 }
								 else
								 {
									 // Enter with no configuration window visible collapses this
									 // window instead of closing it, so OnClosed does not run and
									 // the input hook stays attached.
									 this.Visibility = Visibility.Collapsed;
								 }
							} 
							lastCloseTime = keyEventArgs.Timestamp;
						}
					}
				}
			}
			catch
			{

			}
		}
	}
}
