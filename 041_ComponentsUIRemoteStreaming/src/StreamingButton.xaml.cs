/*
 * Implements a WPF streaming button that starts and stops up to three encoder channels (main, aux
 * and aux2) through the static StreamingConfiguration. It also gates the first use on the
 * streaming plugin files being present and opens a shared configuration window. A 50 ms
 * DispatcherTimer turns mixer VU readings for the selected channels into VULevel. Shortcut
 * handlers let macros change encoder settings, select connection presets and save the
 * configuration. The streaming state flows in two directions: from button clicks into
 * StartStreaming or StopStreaming, and back through the StreamingStatesChanged event, which
 * resyncs IsStreaming, IsChecked and the "streaming_toggle" shortcut state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.Macros;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.StreamUpdate;
using Components.UI.Styles;
using Components.UI.VideoControls;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video.HardwareCodecs.Switcher;
using FrameWork.Win32Utilities;
using System.ComponentModel;
using System.Threading;
using System.IO;
using System.Reflection;
namespace Components.UI.RemoteStreaming
{
	/// <summary>
	/// Interaction logic for StreamingButton.xaml
	/// </summary>
	public partial class StreamingButton : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Button caption, defaulting to "STREAM" when nothing binds or sets it.
		/// </summary>
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
			"Text", typeof(string), typeof(StreamingButton), new PropertyMetadata("STREAM"));

		/// <summary>
		/// Registered under the name "IsSimulation"; when true, start and stop use
		/// EncoderType.eSimulation instead of eSwitcher.
		/// </summary>
		public static readonly DependencyProperty SimProperty = DependencyProperty.Register(
			"IsSimulation", typeof(bool), typeof(StreamingButton), new PropertyMetadata(false));

		public event PropertyChangedEventHandler PropertyChanged;
		const string HlcPluginUrl = "http://plugins.example/HLC7-1StreamPlugin";
		bool _CanClick = true;
		/// <summary>
		/// Raised by OpenSourceSetupWindow and also forwarded from the config window's own
		/// RequestStreamSourceSetup event.
		/// </summary>
		public event EventHandler RequestStreamSourceSetup;
		public string Text
		{
			get => (string)GetValue(StreamingButton.TextProperty);
			set => SetValue(StreamingButton.TextProperty, value);
		}

		public bool IsSimulation
		{
			get => (bool)GetValue(StreamingButton.SimProperty);
			set =>SetValue(StreamingButton.SimProperty, value);
		}

		bool _IsChecked;

		/// <summary>
		/// Plain field-backed property; it raises PropertyChanged only when the value actually
		/// changes and does no thread marshalling, unlike the properties below.
		/// </summary>
		public bool IsChecked
		{
			get => _IsChecked;
		    set
			{
				if (value == _IsChecked)
				{
					return;
				}

				_IsChecked = value;
				NotifyPropertyChanged("IsChecked");
			}
		}

		bool _IsStreaming;
		/// <summary>
		/// Besides notifying, the setter keeps Streaming_Toggle_State in step: bit 0 mirrors
		/// streaming, and bit 1 is cleared unless the state is exactly 3.
		/// </summary>
		public bool IsStreaming
		{
			get => _IsStreaming;
			set
			{
				if (value == _IsStreaming)
				{
					return;
				}
				// Dispatcher.Invoke runs synchronously, so the reads of IsStreaming that follow
				// already see the new value.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
				{
					_IsStreaming = value;
					NotifyPropertyChanged("IsStreaming");
				}));
				// Example: from state 2 with value true, bit 1 is cleared (0) and bit 0 is set,
				// giving 1. From state 3 with value false, bit 1 is kept and bit 0 is cleared,
				// giving 2.
				if (Streaming_Toggle_State != 3)
				{
					Streaming_Toggle_State &= ~(1 << 1);
				}
				Streaming_Toggle_State |= (IsStreaming? (1 << 0) : 0);
				if (!IsStreaming)
				{
					Streaming_Toggle_State = Streaming_Toggle_State &  ~(1 << 0);
				}
				// A state of 3 is published as 1 first and then as 3 on the next line, so shortcut
				// listeners see both values in that order.
				if (Streaming_Toggle_State == 3)
				{
					Shortcuts.Shortcuts.GetShortcuts().SetState("streaming_toggle", 1);
				}
				Shortcuts.Shortcuts.GetShortcuts().SetState("streaming_toggle", Streaming_Toggle_State);
			}
		}

		/// <summary>
		/// The equality check runs on the caller's thread. The field write and notification then go
		/// through NetUtilities.InvokeIfNecessary, and CanConfigure and ConfigInitialized follow
		/// the same pattern.
		/// </summary>
		public bool CanClick
		{
			get => _CanClick;
			set
			{
				if (value == _CanClick)
				{
					return;
				}
				NetUtilities.InvokeIfNecessary(new Action(() =>
				{
					_CanClick = value;
					NotifyPropertyChanged("CanClick");
				}));
			}
		}

		bool _CanConfigure = true;
		public bool CanConfigure
		{
			get => _CanConfigure;
			set
			{
				if (value == _CanConfigure)
				{
					return;
				}

				NetUtilities.InvokeIfNecessary(new Action(() =>
				{
					_CanConfigure = value;
					NotifyPropertyChanged("CanConfigure");
				}));
			}
		}

		bool _ConfigInitialized = false;
		public bool ConfigInitialized
		{
			get => _ConfigInitialized;
			set
			{
				if (value == _ConfigInitialized)
				{
					return;
				}

				NetUtilities.InvokeIfNecessary(new Action(() =>
				{
					_ConfigInitialized = value;
					NotifyPropertyChanged("ConfigInitialized");
				}));
			}
		}

		/// <summary>
		/// Backing field for VULevel, the peak ratio across the selected outputs that Vutimer_Tick
		/// computes every 50 ms; it is 0 when no output is selected.
		/// </summary>
		double _vulevel = 0.0;

		/// <summary>
		/// mono levels
		/// </summary>
		public double VULevel
		{
			get => _vulevel;
			set
			{
				if (value == _vulevel)
				{
					return;
				}

				_vulevel = value;
				NotifyPropertyChanged("VULevel");
			}
		}

		/// <summary>
		/// Paths are relative to the entry assembly's directory; if any one is missing,
		/// IsStreamingInstalled shows the plugin download dialog.
		/// </summary>
		static readonly ICollection<string> StreamingPluginFiles = new string[]
		{
			@"Utilities\ffmpeg.exe",
			"libcrypto-3.dll",
			"libraries.librtmp-2.4.dll",
			"libssl-3.dll"
		};

		/// <summary>
		/// Static, so every StreamingButton instance shares one lazily created Record through
		/// GetSwitcherRecord.
		/// </summary>
		private static object _switcherRecordLock = new object();
		private static Record _switcherRecord;
		private ConfigWindow configWindow;
		private Components.UI.Services.Interfaces.Entities.IConfiguresAudioOutputs _audioMixer;
		/// <summary>
		/// Starts at 30000/1001 (about 29.97 frames per second) with zero counts;
		/// OnStreamingConfigurationTimecodeChanged later overwrites the rate and count.
		/// </summary>
		private StreamingTimecode _timecode = new StreamingTimecode() { };
		/// <summary>
		/// Index 0 is "master" and index n is "auxn". An output's AudioOutputIndex is used directly
		/// as the index into this list to find its VU entry.
		/// </summary>
		private List<string> audioOutNames = new List<string>();
		private DispatcherTimer _vutimer;
		/// <summary>
		/// At most one re-enable timer is live; StopStreamingButton_Click stops any running one
		/// before it creates a new one.
		/// </summary>
		private DispatcherTimer m_buttonTimer = null;

		/// <summary>
		/// Bit field shared with the "streaming_toggle" shortcut state: bit 0 means streaming, and
		/// bit 1 is cleared by the IsStreaming setter and by StartStreamButtonClicked.
		/// </summary>
		public int Streaming_Toggle_State { get; set; }

		//get the 'real' one, but only once we've been installed on the UI
		public IConfiguresAudioOutputs AudioMixer
		{
			// Set from outside; until it is non-null, Vutimer_Tick does nothing and VULevel keeps
			// its last value.
			get => _audioMixer;
			set => _audioMixer = value;
		}

		public StreamingTimecode Timecode
		{
			get => _timecode;
		}

		// Determine if the Streaming plugin components have been installed
		bool _checkPluginExe = FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.eIO4K;

		/// <summary>
		/// Failures while wiring the meter timer or the configuration events are only logged, so
		/// the control still constructs; shortcut registration after that is not guarded.
		/// </summary>
		public StreamingButton()
		{
			InitializeComponent();
			Timecode.FramerateD = 1001;
			Timecode.FramerateN = 30000;
			Timecode.FrameCount = 0;
			Timecode.FrameCountOffset = 0;

			try
			{
				// Builds "master", then "aux1" through "auxN", for N equal to NumberOfAuxAudios.
				audioOutNames.Add("master");
				for (var n = 0; n < VideoControls.Interfaces.Constants.NumberOfAuxAudios; n++)
				{
					audioOutNames.Add($"aux{n + 1}");
				}
				// The interval is 50 ms, so the meter updates about 20 times a second.
				_vutimer = new DispatcherTimer();
				_vutimer.Interval = TimeSpan.FromMilliseconds(50);
				_vutimer.Tick += Vutimer_Tick;
				_vutimer.Start();
			}
			catch
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Exception connecting streaming audio meter.", "Streaming");
			}

			try
			{
				// These static events keep a reference to this control; nothing shown here
				// unsubscribes them.
				StreamingConfiguration.StreamingStatesChanged += OnStreamingConfigurationStreamingStatesChanged;
				StreamingConfiguration.TimecodeChanged += OnStreamingConfigurationTimecodeChanged;
				StreamingConfiguration.ConfigInitialized += OnStreamingConfigurationInitizlized;
			}
			catch
			{
				FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Exception connecting streaming config events.", "Streaming");
			}
			// Resets both the local bit field and the published shortcut state to 0, so they start
			// out in agreement.
			Streaming_Toggle_State = 0;
			Shortcuts.Shortcuts.GetShortcuts().SetState("streaming_toggle", 0);
			Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("toggle_streaming_preset", OnStreamPresetToggle);
			Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("encoder_setting", OnencoderSettingChange);
			Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("save_stream_settings", OnSaveConfig);
		}

		/// <summary>
		/// Applies one encoder setting from a macro. It needs an int "encoder_index" plus "name"
		/// and "value" entries; unknown names fall through and change nothing.
		/// </summary>
		private void OnencoderSettingChange(object sender, ShortcutEventArgs e)
		{
			if (e.GetValue("encoder_index") is int encoderIndex)
			{
				string name = e.GetValue("name") as string;
				object value = e.GetValue("value");
				if (StreamingConfiguration.StreamControllerCollection[encoderIndex] is StreamController controller)
				{
					switch (name)
					{
						case "SelectedAudioChannelFormat":
							// These numeric cases use TryParse, so text that doesn't parse leaves
							// the profile unchanged.
							if (int.TryParse(value.ToString(), out var aChannels))
							{
								controller.SelectedProfile.AudioChannels = aChannels;
							}
							break;
						case "SelectedAudioBitrate":
							if (int.TryParse(value.ToString(), out var aBitrate))
							{
								controller.SelectedProfile.AudioBitrate = aBitrate;
							}
							break;
						case "SelectedAudioSampleRate":
							if (int.TryParse(value.ToString(), out var aSampleRate))
							{
								controller.SelectedProfile.SampleRate = aSampleRate;
							}
							break;
						case "SelectedKeyframeRate":
							if (int.TryParse(value.ToString(), out var keyFrameRate))
							{
								controller.SelectedProfile.KeyInterval = keyFrameRate;
							}
							break;
						case "VideoBitrate":
							if (int.TryParse(value.ToString(), out var videoBitrate))
							{
								controller.SelectedProfile.VideoBitrate = videoBitrate;
							}
							break;
						case "SelectedProfile":
							// Enum.Parse throws if the text doesn't name a member, and the
							// exception is not caught in this method.
							controller.SelectedProfile.Profile = Enum.Parse<H264Profile>(value.ToString());
							break;
						case "SelectedMode":
							controller.SelectedProfile.CodecMode = Enum.Parse<EncoderMode>(value.ToString());
							break;
						case "Framerate":
							// Expects "numerator:denominator". For example, "30000:1001" gives
							// VideoFramerate(30000, 1001); int.Parse throws on malformed parts.
							string[] valuesFramerate = value.ToString().Split(":");
							int frameRateNum = int.Parse(valuesFramerate[0]);
							int frameRateDenom = int.Parse(valuesFramerate[1]);
							controller.SelectedProfile.Framerate = new VideoControls.VideoFramerate(frameRateNum, frameRateDenom);
							break;
						case "XRes":
							// Both XRes and YRes expect the full "width:height" pair. For example,
							// "1920:1080" sets FrameWidth 1920 and FrameHeight 1080.
							string[] valuesXRes = value.ToString().Split(":");
							int xres = int.Parse(valuesXRes[0]);
							int yres1 = int.Parse(valuesXRes[1]);
							controller.SelectedProfile.Framesize = new Framesize { FrameWidth = xres, FrameHeight = yres1 };
							break;
						case "YRes":
							string[] valuesYRes = value.ToString().Split(":");
							int xres2 = int.Parse(valuesYRes[0]);
							int yres2 = int.Parse(valuesYRes[1]);
							controller.SelectedProfile.Framesize = new Framesize { FrameWidth = xres2, FrameHeight = yres2 };
							break;
						}
				}
			}
		}


		/// <summary>
		/// Persists the whole streaming configuration in response to the "save_stream_settings"
		/// shortcut.
		/// </summary>
		private void OnSaveConfig(object sender, ShortcutEventArgs e)
		{
			StreamingConfiguration.Save();
		}


		/// <summary>
		/// Selects or deselects a connection preset for one encoder: index 0 is main, 1 is aux and
		/// 2 is aux2. It requires a non-empty string "name", an int "encoder" and a bool
		/// "selected"; "ID" is optional.
		/// </summary>
		private void OnStreamPresetToggle(object sender, ShortcutEventArgs e)
		{
			// Not needed if the name is set to empty or none
			if (!e.HasValue("name") ||
				!(e.GetValue("name") is string) || string.IsNullOrEmpty(e.GetValue("name") as string) ||
				!e.HasValue("encoder") ||
				!(e.GetValue("encoder") is int) ||
				!e.HasValue("selected") ||
				!(e.GetValue("selected") is bool))
			{
				return;
			}
			// These values were already type-checked above, so the HasValue tests below are only
			// defensive.
			string? presetName = e.GetValue("name") as string;
			string? presetIdString = e.GetValue("ID") as string;
			int? encoderIndex = e.GetValue("encoder") as int?;
			bool? presetSelected = e.GetValue("selected") as bool?;
			if (!encoderIndex.HasValue)
			{
				return;
			}
			if (!presetSelected.HasValue)
			{
				return;
			}
			try
			{
				bool presetFound = false;
				// Matching by identifier comes first, comparing the identifier's ToString with the
				// supplied ID text.
				if (!string.IsNullOrEmpty(presetIdString))
				{
					foreach (StreamConnectionPreset preset in StreamingConfiguration.ConnectionPresetCollection)
					{
						if (preset.Identifier.ToString() == presetIdString)
						{
							presetFound = true;
							// An encoder index outside 0 to 2 still counts as found, so nothing is
							// changed and the name fallback is skipped.
							switch (encoderIndex)
							{
								case 0:
									preset.IsSelectedForMain = presetSelected.Value;
									break;
								case 1:
									preset.IsSelectedForAux = presetSelected.Value;
									break;
								case 2:
									preset.IsSelectedForAux2 = presetSelected.Value;
									break;
							}
							// Only the first preset with a matching ID is updated.
							break;
						}
					}
				}
				// Runs when no ID was given or no preset matched it; the first preset with an
				// equal Name is updated.
				if (!presetFound)
				{
					// if the preset wasn't found, try searching by name; note that this fallback matching by name probably won't do anything anymore, but is left in place just in case there's something old implementing it
					foreach (var preset in StreamingConfiguration.ConnectionPresetCollection)
					{
						if (preset.Name == presetName)
						{
							switch (encoderIndex)
							{
								case 0:
									preset.IsSelectedForMain = presetSelected.Value;
									break;
								case 1:
									preset.IsSelectedForAux = presetSelected.Value;
									break;
								case 2:
									preset.IsSelectedForAux2 = presetSelected.Value;
									break;
							}
							break;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Ignored unless streaming. The incoming rate and frame count replace the local ones when
		/// the incoming time plus offset is later than the local one, or when the incoming
		/// FrameCount is 0.
		/// </summary>
		private void OnStreamingConfigurationTimecodeChanged(StreamingTimecode timecode)
		{
			if (IsStreaming)
			{
				if (timecode.CurrentTime + timecode.OffsetTime >
					Timecode.CurrentTime + Timecode.OffsetTime ||
					timecode.FrameCount == 0)
				{
					Timecode.FramerateD = timecode.FramerateD;
					Timecode.FramerateN = timecode.FramerateN;
					Timecode.FrameCount = timecode.FrameCount;
				}
			}
		}

		/// <summary>
		/// Marks the config as ready. If a user earlier tried to start or configure before it was
		/// ready, a "StreamingIsReady" notification is posted.
		/// </summary>
		private void OnStreamingConfigurationInitizlized()
		{
			ConfigInitialized = true;

			if (notify_when_initialized)
			{
				// Notify user, which is needed as StreamingUI continues to function as if it is ready
				string message = LocalizedString.GetStringResource("StreamingIsReady");
				NotificationSystem.Instance.AddMessage(message, PriorityLevel.RecordingCount, false, false);
			}
		}

		/// <summary>
		/// Set by OnStreamGearClicked and StartStreaming when they are refused because the config
		/// isn't initialized yet.
		/// </summary>
		bool notify_when_initialized;

		//	When the config window is modified, we should actually tell the currently running panel to load
		//	the latest. The config window will still work fine even if we don't but it will _look_ broken.
		public void OnStreamGearClicked(object sender, RoutedEventArgs args)
		{
			// When plugin files are missing, IsStreamingInstalled has already shown the download
			// dialog, and OnHLCDownloadComplete calls back into this method afterwards.
			if (!IsStreamingInstalled()) return;

			// The user is told presets aren't ready, and the ready notification is armed for when
			// initialization finishes.
			if (!ConfigInitialized)
			{
				string message = LocalizedString.GetStringResource("StreamingPresetsAreNotReady");
				NotificationSystem.Instance.AddMessage(message, PriorityLevel.CommandFeedback, false, false);
				notify_when_initialized = true;
				return;
			}

			// The window is created once and then reused: its Close button only hides it, and a
			// hidden window is shown again in the else branch.
			if (configWindow == null)
			{
				var owner = Application.Current.MainWindow;
				configWindow = new ConfigWindow();

				configWindow.MainStreamController = StreamingConfiguration.GetControllerFromIndex(0);
				configWindow.AuxStreamController = StreamingConfiguration.GetControllerFromIndex(1);
				configWindow.Aux2StreamController = StreamingConfiguration.GetControllerFromIndex(2);

				// The Close button hides the window rather than closing it, so the existing
				// instance is reused on the next gear click.
				configWindow.Close_btn.Click += OnCloseButtonClicked;

				configWindow.RequestStreamSourceSetup += (s, e) =>
				{
					RequestStreamSourceSetup?.Invoke(s, e);
				};

				// The owner window's handle is set after this call, using the switcher handle
				// chosen below.
				DisplayUtilities.OpenWindowOnPrimaryMonitor(configWindow, owner);

				// Prefers the switcher handle exposed by a main window that implements
				// IHasSwitcherHwnd; otherwise it uses the main window's own HWND. A zero handle
				// leaves the owner unset.
				var switcherHandle = IntPtr.Zero;

				//get handle from mainWindow if we can
				if (Application.Current.MainWindow is IHasSwitcherHwnd windowWithSwitcherHandle)
				{
					switcherHandle = windowWithSwitcherHandle.GetSwitcherHandle();
				}

				//check mainwindow if we didn't get what we need
				else
				{
					var wih = new WindowInteropHelper(Application.Current.MainWindow);
					switcherHandle = wih.Handle;
				}

				//use it if we got it
				if (switcherHandle != IntPtr.Zero)
				{
					// Making it a Win32 owned window keeps the config window above its owner.
					var windowInteropHelper = new WindowInteropHelper(configWindow);
					windowInteropHelper.Owner = switcherHandle;
				}
			}
			else
			{
				// Only a hidden window is made visible again; a visible one is left as it is.
				if (configWindow.Visibility == Visibility.Hidden)
				{
					configWindow.Visibility = Visibility.Visible;
				}
			}
		}

		/// <summary>
		/// Hides the window, which keeps configWindow non-null so the gear click reuses it.
		/// </summary>
		private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
		{
			configWindow.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Detaches and drops the window reference, so the next gear click builds a fresh window.
		/// </summary>
		public void OnConfigClosed(object sender, EventArgs args)
		{
			configWindow.Closed -= OnConfigClosed;
			configWindow = null;
		}

		//GSA5016 the streaming start button is the middle button; stop button is alongside to the right so its a bit less oddly positioned and not the confirm close button position
		public void StartStreamButtonClicked(object sender, RoutedEventArgs args)
		{
			// A shift-click first runs the stop path, and the start logic below still follows in
			// the same call.
			if (Keyboard.Modifiers == ModifierKeys.Shift) // hotfix: GSA5016 - shift-click to stop
			{
				StopStreamingButton_Click(sender, args);
			}
			// Clears bit 1 of the toggle state before any start attempt.
			Streaming_Toggle_State &= ~(1 << 1);
			if (!IsStreaming)
			{
				CanClick = false;
				// CanClick stays false while StartStreaming runs and is restored afterwards; a
				// failed start also unchecks the button.
				IsStreaming = StartStreaming();
				if (!IsStreaming)
				{
					IsChecked = false;
				}

				// Macros are told the toggle fired with 1 whether or not the start succeeded.
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("streaming_toggle", 1);
				CanClick = true;
			}
		}

        /// <summary>
        /// handle requests from client
        /// </summary>
        /// <param name="tabToSelect"></param>
        /// <param name="caller"></param>
        public void OpenSourceSetupWindow(string tabToSelect = "", object caller = null)
        {
            // When no caller is given, the button itself is the sender; an empty tab name is
            // passed through as it is.
            RequestStreamSourceSetup?.Invoke(caller ?? this, new StreamSourceSetupEventArgs(tabToSelect));
        }

        /// <summary>
        /// Returns true once the plugin files are known to be present, and caches that result by
        /// clearing _checkPluginExe.
        /// </summary>
        private bool IsStreamingInstalled()
		{
            // _checkPluginExe starts true only for one product type, so on other products this
            // method returns true immediately.
            if (!_checkPluginExe)
            {
                return true;
            }

            // When the "dev_only" setting equals "true", the file check is skipped and the result
            // is treated as installed.
            if (FrameWork.Versions.CLR.Access.Setting("dev_only") != "true")
			{
				string baseDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				foreach (string file in StreamingPluginFiles)
				{
					if (!File.Exists(Path.Combine(baseDir, file)))
					{
						// Each of the plugin files is checked; the first one missing stops the
						// loop and returns false.
						IsStreaming = false;
						// Removing the handler before adding it keeps at most one subscription
						// even if this path runs many times.
						Updater.Instance.HLCDownloadComplete -= OnHLCDownloadComplete;
						Updater.Instance.HLCDownloadComplete += OnHLCDownloadComplete;
						Updater.Instance.ShowDownloadPluginDialog();
						return false;
					}
				}
			}
            // Once all files are present, later calls return true without touching the disk.
            _checkPluginExe = false;
			return true;
		}

		/// <summary>
		/// This is a one-shot handler: it unsubscribes itself and then retries the gear click,
		/// which checks the files again.
		/// </summary>
		public void OnHLCDownloadComplete(object sender, EventArgs args)
		{
			Updater.Instance.HLCDownloadComplete -= OnHLCDownloadComplete;
			OnStreamGearClicked(this, new RoutedEventArgs());
		}

		/// <summary>
		/// For each of main, aux and aux2 that some preset selects, it takes the louder of the two
		/// VU values for that output's mix and converts it with DBToRatio. Outside one product type
		/// it also scales by the output's level; VULevel is the largest of the three. Any exception
		/// is swallowed so the timer keeps ticking.
		/// </summary>
		private void Vutimer_Tick(object sender, EventArgs e)
		{
			try
			{
				if (AudioMixer != null)
				{
					int channel = 0;
					bool main = false;
					bool aux = false;
					bool aux2 = false;
					// Without presets, the method returns before any work and VULevel is left
					// unchanged.
					if (StreamingConfiguration.ConnectionPresetCollection == null)
					{
						return;
					}

					// The loop stops early once all three targets are known to be selected.
					foreach (var preset in StreamingConfiguration.ConnectionPresetCollection)
					{
						if (preset.IsSelectedForMain)
						{
							main = true;
						}

						if (preset.IsSelectedForAux)
						{
							aux = true;
						}

						if (preset.IsSelectedForAux2)
						{
							aux2 = true;
						}

						if (main && aux && aux2)
						{
							break;
						}
					}

					double mainMax = 0;
					double auxMax = 0;
					double aux2Max = 0;
					Record switcherRecord = null;
					// The shared record is fetched only when some output is selected; otherwise it
					// stays null and the meter reads 0.
					if (main || aux || aux2)
					{
						switcherRecord = GetSwitcherRecord();
					}

					// VULevel drops to 0 when nothing is selected for streaming.
					if (switcherRecord == null)
					{
						VULevel = 0;
						return;
					}

					// The main stream reads switcher output 0, aux reads output 1 and aux2 reads
					// output 2, each only if that output exists.
					if (main)
					{
						var output = switcherRecord.Outputs.Count > 0 ? switcherRecord.Outputs[0] : null;
						if (output != null)
						{
							channel = output.AudioOutputIndex;
						}

						// A mix name missing from VuLookup leaves that stream's maximum at 0.
						if (AudioMixer.VuLookup.ContainsKey(audioOutNames[channel]))
						{
							mainMax = AudioUtilities.DBToRatio(Math.Max(
								AudioMixer.VuLookup[audioOutNames[channel]].Item1,
								AudioMixer.VuLookup[audioOutNames[channel]].Item2));
							// On the product type that _checkPluginExe targets, the raw mix level
							// is used without the output's LevelDB gain.
							if (output != null && Access.ProductType() != FrameWork.Versions.Base.CLR.ProductType.eIO4K)
							{
								mainMax *= (float)AudioUtilities.DBToRatio(output.AudioSettings.LevelDB);
							}
						}
					}

					if (aux)
					{
						var output = switcherRecord.Outputs.Count > 1 ? switcherRecord.Outputs[1] : null;
						if (output != null)
						{
							channel = output.AudioOutputIndex;
						}

						if (AudioMixer.VuLookup.ContainsKey(audioOutNames[channel]))
						{
							auxMax = AudioUtilities.DBToRatio(Math.Max(
								AudioMixer.VuLookup[audioOutNames[channel]].Item1,
								AudioMixer.VuLookup[audioOutNames[channel]].Item2));
							if (output != null && Access.ProductType() != FrameWork.Versions.Base.CLR.ProductType.eIO4K)
							{
								auxMax *= (float)AudioUtilities.DBToRatio(output.AudioSettings.LevelDB);
							}
						}
					}

					if (aux2)
					{
						var output = switcherRecord.Outputs.Count > 2 ? switcherRecord.Outputs[2] : null;
						if (output != null)
						{
							channel = output.AudioOutputIndex;
						}

						if (AudioMixer.VuLookup.ContainsKey(audioOutNames[channel]))
						{
							aux2Max = AudioUtilities.DBToRatio(Math.Max(
								AudioMixer.VuLookup[audioOutNames[channel]].Item1,
								AudioMixer.VuLookup[audioOutNames[channel]].Item2));
							if (output != null && Access.ProductType() != FrameWork.Versions.Base.CLR.ProductType.eIO4K)
							{
								aux2Max *= (float)AudioUtilities.DBToRatio(output.AudioSettings.LevelDB);
							}
						}
					}
					// Example: ratios of 0.2, 0.5 and 0 give a VULevel of 0.5.
					VULevel = Math.Max(mainMax, Math.Max(auxMax, aux2Max));
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Starts the appropriate channels streaming. This will not succeed if none of the appropriate streams are configured properly
		/// </summary>
		/// <returns>Whether at least one stream was started</returns>
		public bool StartStreaming()
		{
			// Every early failure leaves IsChecked false and returns false, so the button doesn't
			// stay pressed.
			if (!IsStreamingInstalled())
			{
				IsChecked = false;
				return false;
			}

			if (!ConfigInitialized)
			{
				string message = LocalizedString.GetStringResource("StreamingPresetsAreNotReady");
				NotificationSystem.Instance.AddMessage(message, PriorityLevel.CommandFeedback, false, false);
				notify_when_initialized = true;
				IsChecked = false;
				return false;
			}

			// At least MAX_STREAMING_CHANNELS controllers must exist, because indexes 0 to 2 are
			// used directly below.
			if (StreamingConfiguration.StreamControllerCollection.Count() < StreamingConfiguration.MAX_STREAMING_CHANNELS)
			{
				// incorrect configuration
				IsChecked = false;
				return false;
			}

			bool mainFound = false;
			bool auxFound = false;
			bool aux2Found = false;

			// Clears the per-controller selection first, so only presets chosen now are marked
			// IsSelected.
			for (int controllerIndex = 0; controllerIndex < StreamingConfiguration.MAX_STREAMING_CHANNELS; ++controllerIndex)
			{
				foreach (StreamConnectionPreset preset in StreamingConfiguration.StreamControllerCollection[controllerIndex].ConnectionPresetCollection)
				{
					preset.IsSelected = false;
				}
			}

			// The global presets carry the main, aux and aux2 flags. Each flagged preset is
			// matched by Identifier into that controller's own preset list.
			foreach (StreamConnectionPreset preset in StreamingConfiguration.ConnectionPresetCollection)
			{
				if (preset.IsSelectedForMain)
				{
					// A preset streamed on main and also on aux or aux2 needs either "%i" in its
					// StreamID or a "first;second" pair.
					if (preset.IsSelectedForAux || preset.IsSelectedForAux2)
					{
						string anyStream = preset.StreamID;
						// Contains(';') guarantees at least two parts. For example, "abc;" splits
						// into "abc" and "", so index 1 is empty and the start is refused.
						if (anyStream.Contains(';'))
						{
							string[] anyStreamParts = anyStream.Split(';');
							// make sure IDs in main and aux are not empty
							for (int i = 0; i < 2; ++i)
							{
								if (string.IsNullOrEmpty(anyStreamParts[i]))
								{
									string message = LocalizedString.GetStringResource("ThePreset_isSetForMBRPeriodTheFormatShouldBeQuoteStream1SemicolonStream2QuotePeriod");
									message = string.Format(message, preset.Name);
									NotificationSystem.Instance.AddMessage(message, PriorityLevel.CommandFeedback, false, false);
									IsChecked = false;
									return false;
								}
							}
						}
						// For example, a plain "abc" with neither "%i" nor ';' is refused with a
						// notification naming the preset.
						if (!anyStream.Contains("%i") && !anyStream.Contains(';'))
						{
							string message = LocalizedString.GetStringResource("ThePreset_isSetForMBRPeriodTheStreaimIDMustContainPercentIOrAPairOfIDsSeparatedWithACommaPeriod");
							message = string.Format(message, preset.Name);
							NotificationSystem.Instance.AddMessage(message, PriorityLevel.CommandFeedback, false, false);
							IsChecked = false;
							return false;
						}
					}
				}
				// A match found in the controller's list sets IsSelected and records that this
				// channel has something to stream.
				if (preset.IsSelectedForMain && StreamingConfiguration.StreamControllerCollection.Count() >= 1)
				{
					var mainPreset = StreamingConfiguration.StreamControllerCollection[0].ConnectionPresetCollection.Where(p => p.Identifier == preset.Identifier).FirstOrDefault();
					if (mainPreset != null)
					{
						mainPreset.IsSelected = true;
						mainFound = true;
					}
				}
				if (preset.IsSelectedForAux && StreamingConfiguration.StreamControllerCollection.Count() >= 2)
				{
					var auxPreset = StreamingConfiguration.StreamControllerCollection[1].ConnectionPresetCollection.Where(p => p.Identifier == preset.Identifier).FirstOrDefault();
					if (auxPreset != null)
					{
						auxPreset.IsSelected = true;
						auxFound = true;
					}
				}
				if (preset.IsSelectedForAux2 && StreamingConfiguration.StreamControllerCollection.Count() >= 3)
				{
					var auxPreset = StreamingConfiguration.StreamControllerCollection[2].ConnectionPresetCollection.Where(p => p.Identifier == preset.Identifier).FirstOrDefault();
					if (auxPreset != null)
					{
						auxPreset.IsSelected = true;
						aux2Found = true;
					}
				}
			}

			// The non-short-circuit | makes no difference here, since all three are plain bools.
			if (mainFound|auxFound|aux2Found)
			{
				// make sure button is updated before stream status has been updated.
				Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => IsStreaming = true));
			}

			// In simulation, each channel toggles on in turn and IsStreaming is reset from that
			// channel's result, so the last channel started decides the value at this point.
			if (IsSimulation)
			{
				if (mainFound)
				{
					StreamingConfiguration.StreamControllerCollection[0].IsStreaming = StreamingConfiguration.ToggleStreaming(StreamingConfiguration.StreamControllerCollection[0], true, EncoderType.eSimulation);
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => IsStreaming = StreamingConfiguration.StreamControllerCollection[0].IsStreaming));
				}
				if (auxFound)
				{
					StreamingConfiguration.StreamControllerCollection[1].IsStreaming = StreamingConfiguration.ToggleStreaming(StreamingConfiguration.StreamControllerCollection[1], true, EncoderType.eSimulation);
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => IsStreaming = StreamingConfiguration.StreamControllerCollection[1].IsStreaming));
				}
				if (aux2Found)
				{
					StreamingConfiguration.StreamControllerCollection[2].IsStreaming = StreamingConfiguration.ToggleStreaming(StreamingConfiguration.StreamControllerCollection[2], true, EncoderType.eSimulation);
					Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => IsStreaming = StreamingConfiguration.StreamControllerCollection[2].IsStreaming));
				}
			}
			else
			{

				// main channel is 0, aux channel is 1
				if (mainFound)
				{
					// Channel 0 is main, 1 is aux and 2 is aux2; each started controller's
					// IsStreaming takes the result of ToggleStreaming.
					StreamingConfiguration.StreamControllerCollection[0].IsStreaming = StreamingConfiguration.ToggleStreaming(StreamingConfiguration.StreamControllerCollection[0], true, EncoderType.eSwitcher);
				}
				if (auxFound)
				{
					StreamingConfiguration.StreamControllerCollection[1].IsStreaming = StreamingConfiguration.ToggleStreaming(StreamingConfiguration.StreamControllerCollection[1], true, EncoderType.eSwitcher);
				}
				if (aux2Found)
				{
					StreamingConfiguration.StreamControllerCollection[2].IsStreaming = StreamingConfiguration.ToggleStreaming(StreamingConfiguration.StreamControllerCollection[2], true, EncoderType.eSwitcher);
				}
			}

			// This final check runs synchronously on the dispatcher. If any controller streams,
			// the frame counters reset to 0; otherwise the button is cleared.
			Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
			{
				bool isStreamingStarted = false;
				foreach (StreamController controller in StreamingConfiguration.StreamControllerCollection)
				{
					isStreamingStarted |= controller.IsStreaming;
				}
				if (isStreamingStarted)
				{
					Timecode.FrameCount = 0;
					Timecode.FrameCountOffset = 0;
				}
				else
				{
					IsStreaming = false;
					IsChecked = false;
				}

				if (!mainFound && !auxFound && !aux2Found)
				{
					IsStreaming = false;
					IsChecked = false;
					string message = LocalizedString.GetStringResource("NothingToStreamPleaseCheckYourSelectedStreamSettings");
					NotificationSystem.Instance.AddMessage(message, PriorityLevel.CommandFeedback, false, false);
				}
			}));
			// The returned value is the property after the dispatcher work above, so a failed
			// start returns false.
			return IsStreaming;
		}

		/// <summary>
		/// Stops every controller, not only the ones that were started. IsChecked is cleared at the
		/// end, and IsStreaming changes only when StreamingStatesChanged reports back.
		/// </summary>
		public void StopStreaming()
		{
			// Same controller-count guard as StartStreaming; with too few controllers, nothing is
			// stopped and IsChecked is left alone.
			if (StreamingConfiguration.StreamControllerCollection.Count() < StreamingConfiguration.MAX_STREAMING_CHANNELS)
			{
				// incorrect configuration
				return;
			}

			if (IsSimulation)
			{
				foreach (StreamController controller in StreamingConfiguration.StreamControllerCollection)
				{
					StreamingConfiguration.ToggleStreaming(controller, false, EncoderType.eSimulation);
				}
			}
			else
			{
				// Real encoders are stopped on a background STA thread so the UI thread doesn't
				// wait for them; simulation stops synchronously above.
				Thread stopStreaming = new Thread(new ThreadStart(delegate
				{
					foreach (StreamController controller in StreamingConfiguration.StreamControllerCollection)
					{
						StreamingConfiguration.ToggleStreaming(controller, false, EncoderType.eSwitcher);
					}
				}));
				stopStreaming.IsBackground = true;
				stopStreaming.Name = "StreamingButton:Stop stream";
				stopStreaming.SetApartmentState(ApartmentState.STA);
				stopStreaming.Start();
			}
			// This runs right after the stop thread starts, not after the encoders have finished
			// stopping.
			IsChecked = false;
		}

		//check whether any configured channels are streaming
		private void OnStreamingConfigurationStreamingStatesChanged(object sender, EventArgs e)
		{
			// Any controller streaming means streaming; the nullable is always non-null here, so
			// the cast below is safe to read.
			bool? anyStreaming = StreamingConfiguration.StreamControllerCollection.Where(controller => controller.IsStreaming).Count() >= 1;
			if (anyStreaming != IsStreaming)
			{
				IsStreaming = (bool)anyStreaming;
				IsChecked = IsStreaming;
				// Publishes plain 0 or 1, overwriting the bit-field value that the IsStreaming
				// setter just published.
				Shortcuts.Shortcuts.GetShortcuts().SetState("streaming_toggle",(IsStreaming? 1 : 0));
				if (!IsStreaming)
				{
					CanClick = true;
				}
			}
		}

		/// <summary>
		/// Raises PropertyChanged on the calling thread; the marshalled properties call it inside
		/// their invoked action.
		/// </summary>
		protected void NotifyPropertyChanged(string property)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
		}

		/// <summary>
		/// Creates the shared Record under the lock on first use; later calls return the same
		/// instance.
		/// </summary>
		private static Record GetSwitcherRecord()
		{
			lock (_switcherRecordLock)
			{
				if (_switcherRecord == null)
				{
					_switcherRecord = new Record();
				}
			}

			return _switcherRecord;
		}

		/// <summary>
		/// Stop streaming all channels that are currently streaming and stop the stop button timer if it's running
		/// </summary>
		private void StopStreamingButton_Click(object sender, RoutedEventArgs e)
		{
			// Stopping while not streaming does nothing. Otherwise the button stays checked and
			// unclickable while the stop runs.
			if (IsStreaming)
			{
				// Kept checked until the re-enable timer sees streaming has ended.
				IsChecked = true;
				CanClick = false;
				StopStreaming();
				Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("streaming_toggle", 0);
				// Stops any earlier pending re-enable, so a quick second stop restarts the
				// 2-second wait.
				if (m_buttonTimer != null && m_buttonTimer.IsEnabled)
				{
					m_buttonTimer.Stop();
				}

				//how long to disable for
				m_buttonTimer = new DispatcherTimer(DispatcherPriority.Background);
				// For example, a stop at time t re-enables clicking at about t plus 2 seconds.
				m_buttonTimer.Interval = TimeSpan.FromSeconds(2);
				// re enable start button
				m_buttonTimer.Tick += (sndr, ee) =>
				{
					// Unchecks only if a state-change event has cleared IsStreaming by then; the
					// timer stops itself after one tick.
					CanClick = true;
					if (!IsStreaming)
					{
						IsChecked = false;
					}

					((DispatcherTimer) sndr).Stop();
				};
				m_buttonTimer.Start();
			}
		}

		/// <summary>
		/// handle shift-click to stop the stream
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void PreviewStopStreamingButtonClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Handles shift-clicks in the preview phase and marks the event handled, so the normal
			// click on the button does not also run.
			if (Keyboard.Modifiers == ModifierKeys.Shift)
			{
				this.StopStreamingButton_Click(sender,e);
				if (e!=null) e.Handled = true;
			}
		}
	}
}
