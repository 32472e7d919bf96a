namespace Framework.UI.Video.Switcher.DisplaySettings
{
	/// <summary>
	/// One preview window of the switcher display (display_settings video_source_type): which
	/// video and audio it shows, where, and how the window is drawn.
	/// </summary>
	public class VideoSource : ViewModel
	{
		#region members
		private bool _Enabled;
		private FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum _VideoType;
		private int _VideoRowNum;
		private FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum _AudioType;
		private int _AudioRowNum;
		private Region _Rect;
		private WindowSettings _WindowSettings;
		private int _WindowProcampNumber;
		#endregion //members

		public VideoSource( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, true)]
		public bool Enabled
		{
			get { return _Enabled; }
			set
			{
				if (value == _Enabled) return;
				_Enabled = value;
				NotifyPropertyChanged(nameof(Enabled));
			}
		}

		[VmBinding]
		public FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.video_source_enum VideoType
		{
			get { return _VideoType; }
			set
			{
				if (value == _VideoType) return;
				_VideoType = value;
				NotifyPropertyChanged(nameof(VideoType));
			}
		}

		[VmBinding("VideoRowNumber")]
		public int VideoRowNum
		{
			get { return _VideoRowNum; }
			set
			{
				if (value == _VideoRowNum) return;
				_VideoRowNum = value;
				NotifyPropertyChanged(nameof(VideoRowNum));
			}
		}

		[VmBinding]
		public FrameWork.Data.Switcher.display_settings.Types.video_source_type.Types.audio_source_enum AudioType
		{
			get { return _AudioType; }
			set
			{
				if (value == _AudioType) return;
				_AudioType = value;
				NotifyPropertyChanged(nameof(AudioType));
			}
		}

		[VmBinding("AudioRowNumber")]
		public int AudioRowNum
		{
			get { return _AudioRowNum; }
			set
			{
				if (value == _AudioRowNum) return;
				_AudioRowNum = value;
				NotifyPropertyChanged(nameof(AudioRowNum));
				AudioRowNumChanged?.Invoke(this, System.EventArgs.Empty);
			}
		}

		[VmBinding]
		public Region Rect
		{
			get { return _Rect; }
			set
			{
				if (value == _Rect) return;
				_Rect = value;
				NotifyPropertyChanged(nameof(Rect));
			}
		}

		[VmBinding]
		public WindowSettings WindowSettings
		{
			get { return _WindowSettings; }
			set
			{
				if (value == _WindowSettings) return;
				_WindowSettings = value;
				NotifyPropertyChanged(nameof(WindowSettings));
			}
		}

		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, -1)]
		public int WindowProcampNumber
		{
			get { return _WindowProcampNumber; }
			set
			{
				if (value == _WindowProcampNumber) return;
				_WindowProcampNumber = value;
				NotifyPropertyChanged(nameof(WindowProcampNumber));
			}
		}

		#endregion //multiplexer properties

		/// <summary>
		/// Raised when the window's audio row changes (its audio slider follows another mixer row).
		/// </summary>
		public event System.EventHandler AudioRowNumChanged;

		/// <summary>
		/// What kind of source the window shows (a camera shading view, or any other); the
		/// window's own state, not bound to the engine.
		/// </summary>
		public VideoSourceDesc.SourceType Type { get; set; }

		/// <summary>
		/// A plain click on the window: the panel that configures its source, when one is open,
		/// becomes the one selected.
		/// </summary>
		public void HandleImplicitControls()
		{
			WindowSettings?.InputConfigPanel?.SelectOnlyMeImplicit();
		}
	}
}
