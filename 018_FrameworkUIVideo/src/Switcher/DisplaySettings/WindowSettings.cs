namespace Framework.UI.Video.Switcher.DisplaySettings
{
	/// <summary>
	/// How one preview window is drawn (video_source_type window_settings_type): overlays, safe
	/// areas, the configuration gear and camera icons and the audio slider.
	/// </summary>
	public class WindowSettings : ViewModel
	{
		#region members
		private bool _Checkerboard;
		private bool _ShowIllegal;
		private bool _ShowAlpha;
		private bool _SafeArea43;
		private bool _SafeAreaSquare;
		private bool _SafeArea916;
		private bool _TitleSafe;
		private bool _CentreCross;
		private bool _Tracking;
		private bool _HotSpots;
		private bool _FlipLeftRight;
		private bool _BlueOnly;
		private bool _Markers;
		private bool _Delegate;
		private float _ConfigGearAlpha;
		private GearColor _ConfigGearColor;
		private GearColor _ConfigCameraColor;
		private float _ConfigCameraAlpha;
		private bool _Program;
		private bool _Preview;
		private bool _InterleavedPreviewMode;
		private float _AudioSliderPosition;
		private float _AudioSliderAlpha;
		#endregion //members

		public WindowSettings( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding]
		public bool Checkerboard
		{
			get { return _Checkerboard; }
			set
			{
				if (value == _Checkerboard) return;
				_Checkerboard = value;
				NotifyPropertyChanged(nameof(Checkerboard));
			}
		}

		[VmBinding]
		public bool ShowIllegal
		{
			get { return _ShowIllegal; }
			set
			{
				if (value == _ShowIllegal) return;
				_ShowIllegal = value;
				NotifyPropertyChanged(nameof(ShowIllegal));
			}
		}

		[VmBinding]
		public bool ShowAlpha
		{
			get { return _ShowAlpha; }
			set
			{
				if (value == _ShowAlpha) return;
				_ShowAlpha = value;
				NotifyPropertyChanged(nameof(ShowAlpha));
			}
		}

		[VmBinding]
		public bool SafeArea43
		{
			get { return _SafeArea43; }
			set
			{
				if (value == _SafeArea43) return;
				_SafeArea43 = value;
				NotifyPropertyChanged(nameof(SafeArea43));
			}
		}

		[VmBinding]
		public bool SafeAreaSquare
		{
			get { return _SafeAreaSquare; }
			set
			{
				if (value == _SafeAreaSquare) return;
				_SafeAreaSquare = value;
				NotifyPropertyChanged(nameof(SafeAreaSquare));
			}
		}

		[VmBinding]
		public bool SafeArea916
		{
			get { return _SafeArea916; }
			set
			{
				if (value == _SafeArea916) return;
				_SafeArea916 = value;
				NotifyPropertyChanged(nameof(SafeArea916));
			}
		}

		[VmBinding]
		public bool TitleSafe
		{
			get { return _TitleSafe; }
			set
			{
				if (value == _TitleSafe) return;
				_TitleSafe = value;
				NotifyPropertyChanged(nameof(TitleSafe));
			}
		}

		[VmBinding]
		public bool CentreCross
		{
			get { return _CentreCross; }
			set
			{
				if (value == _CentreCross) return;
				_CentreCross = value;
				NotifyPropertyChanged(nameof(CentreCross));
			}
		}

		[VmBinding]
		public bool Tracking
		{
			get { return _Tracking; }
			set
			{
				if (value == _Tracking) return;
				_Tracking = value;
				NotifyPropertyChanged(nameof(Tracking));
			}
		}

		[VmBinding]
		public bool HotSpots
		{
			get { return _HotSpots; }
			set
			{
				if (value == _HotSpots) return;
				_HotSpots = value;
				NotifyPropertyChanged(nameof(HotSpots));
			}
		}

		[VmBinding]
		public bool FlipLeftRight
		{
			get { return _FlipLeftRight; }
			set
			{
				if (value == _FlipLeftRight) return;
				_FlipLeftRight = value;
				NotifyPropertyChanged(nameof(FlipLeftRight));
			}
		}

		[VmBinding]
		public bool BlueOnly
		{
			get { return _BlueOnly; }
			set
			{
				if (value == _BlueOnly) return;
				_BlueOnly = value;
				NotifyPropertyChanged(nameof(BlueOnly));
			}
		}

		[VmBinding]
		public bool Markers
		{
			get { return _Markers; }
			set
			{
				if (value == _Markers) return;
				_Markers = value;
				NotifyPropertyChanged(nameof(Markers));
			}
		}

		[VmBinding]
		public bool Delegate
		{
			get { return _Delegate; }
			set
			{
				if (value == _Delegate) return;
				_Delegate = value;
				NotifyPropertyChanged(nameof(Delegate));
			}
		}

		[VmBinding]
		public float ConfigGearAlpha
		{
			get { return _ConfigGearAlpha; }
			set
			{
				if (value == _ConfigGearAlpha) return;
				_ConfigGearAlpha = value;
				NotifyPropertyChanged(nameof(ConfigGearAlpha));
			}
		}

		[VmBinding]
		public GearColor ConfigGearColor
		{
			get { return _ConfigGearColor; }
			set
			{
				if (value == _ConfigGearColor) return;
				_ConfigGearColor = value;
				NotifyPropertyChanged(nameof(ConfigGearColor));
			}
		}

		[VmBinding]
		public GearColor ConfigCameraColor
		{
			get { return _ConfigCameraColor; }
			set
			{
				if (value == _ConfigCameraColor) return;
				_ConfigCameraColor = value;
				NotifyPropertyChanged(nameof(ConfigCameraColor));
			}
		}

		[VmBinding]
		public float ConfigCameraAlpha
		{
			get { return _ConfigCameraAlpha; }
			set
			{
				if (value == _ConfigCameraAlpha) return;
				_ConfigCameraAlpha = value;
				NotifyPropertyChanged(nameof(ConfigCameraAlpha));
			}
		}

		[VmBinding]
		public bool Program
		{
			get { return _Program; }
			set
			{
				if (value == _Program) return;
				_Program = value;
				NotifyPropertyChanged(nameof(Program));
			}
		}

		[VmBinding]
		public bool Preview
		{
			get { return _Preview; }
			set
			{
				if (value == _Preview) return;
				_Preview = value;
				NotifyPropertyChanged(nameof(Preview));
			}
		}

		[VmBinding]
		public bool InterleavedPreviewMode
		{
			get { return _InterleavedPreviewMode; }
			set
			{
				if (value == _InterleavedPreviewMode) return;
				_InterleavedPreviewMode = value;
				NotifyPropertyChanged(nameof(InterleavedPreviewMode));
			}
		}

		[VmBinding]
		public float AudioSliderPosition
		{
			get { return _AudioSliderPosition; }
			set
			{
				if (value == _AudioSliderPosition) return;
				_AudioSliderPosition = value;
				NotifyPropertyChanged(nameof(AudioSliderPosition));
			}
		}

		[VmBinding]
		public float AudioSliderAlpha
		{
			get { return _AudioSliderAlpha; }
			set
			{
				if (value == _AudioSliderAlpha) return;
				_AudioSliderAlpha = value;
				NotifyPropertyChanged(nameof(AudioSliderAlpha));
			}
		}

		#endregion //multiplexer properties

		#region names the preview controls use

		/// <summary>
		/// Which audio slider the preview shows over the video.
		/// </summary>
		public enum AudioSliderType
		{
			None,
			AudioMixer,
			Analog,
			// A slider of a mixer output or bus (022 sets the level of the preview's logical
			// output).
			DestinationOrBus,
			// 022's names: the preview's own mixer input, and a mixer output.
			VideoInput = AudioMixer,
			INPUT = AudioMixer,
			OUTPUT = DestinationOrBus
		}

		private AudioSliderType _SupportsAudioSlider;

		public AudioSliderType SupportsAudioSlider
		{
			get { return _SupportsAudioSlider; }
			set
			{
				if (value == _SupportsAudioSlider) return;
				_SupportsAudioSlider = value;
				NotifyPropertyChanged(nameof(SupportsAudioSlider));
			}
		}

		private bool _IsDraggingAudioSlider;
		private bool _IsMousingDown;
		private float _AudioSliderDbVisual;

		/// <summary>
		/// The audio slider drawn over the preview is being dragged (the switcher window's mouse
		/// handling tells it).
		/// </summary>
		public bool IsDraggingAudioSlider
		{
			get { return _IsDraggingAudioSlider; }
			set
			{
				if (value == _IsDraggingAudioSlider) return;
				_IsDraggingAudioSlider = value;
				NotifyPropertyChanged(nameof(IsDraggingAudioSlider));
			}
		}

		/// <summary>A mouse button went down on the window and is still down.</summary>
		public bool IsMousingDown
		{
			get { return _IsMousingDown; }
			set
			{
				if (value == _IsMousingDown) return;
				_IsMousingDown = value;
				NotifyPropertyChanged(nameof(IsMousingDown));
			}
		}

		/// <summary>
		/// Where the iso window shown in this preview lies (empty while none is shown).
		/// </summary>
		public System.Windows.Rect IsoWindowRect { get; set; } = System.Windows.Rect.Empty;

		/// <summary>
		/// The panel that configures the source this window shows, when one is open for it.
		/// </summary>
		public Components.UI.Services.Interfaces.Entities.IInputConfigPanel InputConfigPanel { get; set; }

		/// <summary>
		/// Raised when the slider is moved to another level (AudioSliderDbVisual is set).
		/// </summary>
		public event System.EventHandler AudioSliderDbChanged;

		/// <summary>
		/// The level (dB) the audio slider shows; setting it (moving the slider) raises
		/// AudioSliderDbChanged, so the mixer takes the level.
		/// </summary>
		public float AudioSliderDbVisual
		{
			get { return _AudioSliderDbVisual; }
			set
			{
				if (value == _AudioSliderDbVisual) return;
				_AudioSliderDbVisual = value;
				NotifyPropertyChanged(nameof(AudioSliderDbVisual));
				AudioSliderDbChanged?.Invoke(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Shows the mixer's level (dB) on the slider without handing it back to the mixer.
		/// </summary>
		public void UpdateAudioSliderDbVisual(float levelDb)
		{
			if (levelDb == _AudioSliderDbVisual) return;
			_AudioSliderDbVisual = levelDb;
			NotifyPropertyChanged(nameof(AudioSliderDbVisual));
		}

		/// <summary>How the colour picker's cursor is drawn (010 hides it while a colour is picked).</summary>
		public enum BlueCursorModeType
		{
			Visible,
			Hidden,
		}

		private BlueCursorModeType _BlueCursorMode;
		private bool _AreTallyOverlaysEnabled;
		private bool _IsMouseOver;

		/// <summary>The colour picker's cursor (set by 010's monitor tile; the window's own state).</summary>
		public BlueCursorModeType BlueCursorMode
		{
			get { return _BlueCursorMode; }
			set
			{
				if (value == _BlueCursorMode) return;
				_BlueCursorMode = value;
				NotifyPropertyChanged(nameof(BlueCursorMode));
			}
		}

		/// <summary>The tally borders are drawn (010's monitor option).</summary>
		public bool AreTallyOverlaysEnabled
		{
			get { return _AreTallyOverlaysEnabled; }
			set
			{
				if (value == _AreTallyOverlaysEnabled) return;
				_AreTallyOverlaysEnabled = value;
				NotifyPropertyChanged(nameof(AreTallyOverlaysEnabled));
			}
		}

		/// <summary>The mouse is over the window (010's monitor tile tells it).</summary>
		public bool IsMouseOver
		{
			get { return _IsMouseOver; }
			set
			{
				if (value == _IsMouseOver) return;
				_IsMouseOver = value;
				NotifyPropertyChanged(nameof(IsMouseOver));
			}
		}

		/// <summary>
		/// The program tally of the source (Program).
		/// </summary>
		public bool IsSourceOnProgram
		{
			get { return Program; }
			set { Program = value; }
		}

		/// <summary>
		/// The preview tally of the source (Preview).
		/// </summary>
		public bool IsSourceOnPreview
		{
			get { return Preview; }
			set { Preview = value; }
		}

		private bool _HasRolloverGear = true;
		private bool _HasRolloverCamera = true;

		/// <summary>
		/// Whether the configuration gear shows when the mouse rolls over the window (a preview
		/// inside a keyer or crosspoint control has none).
		/// </summary>
		public bool HasRolloverGear
		{
			get { return _HasRolloverGear; }
			set
			{
				if (value == _HasRolloverGear) return;
				_HasRolloverGear = value;
				NotifyPropertyChanged(nameof(HasRolloverGear));
			}
		}

		/// <summary>
		/// Whether the camera (grab) icon shows when the mouse rolls over the window.
		/// </summary>
		public bool HasRolloverCamera
		{
			get { return _HasRolloverCamera; }
			set
			{
				if (value == _HasRolloverCamera) return;
				_HasRolloverCamera = value;
				NotifyPropertyChanged(nameof(HasRolloverCamera));
			}
		}

		/// <summary>
		/// The colour of the configuration gear (ConfigGearColor).
		/// </summary>
		public GearColor GearColor
		{
			get { return ConfigGearColor; }
		}

		#endregion
	}
}
