namespace Framework.UI.Video.Switcher.DisplaySettings
{
	/// <summary>
	/// The scopes of the switcher display: which source they measure (display_settings) and how
	/// the waveform and vectorscope windows look (display_settings_ui).
	/// </summary>
	public class ScopesVisual : ViewModel
	{
		#region members
		private FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum _ScopesType;
		private int _ScopesRowNumber;
		private ScopesWindow _Waveform;
		private ScopesWindow _Vectorscope;
		private int _OutputNum;
		#endregion //members

		public ScopesVisual( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding("ScopesType", typeof(FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Builder))]
		public FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Types.scopes_source_enum ScopesType
		{
			get { return _ScopesType; }
			set
			{
				if (value == _ScopesType) return;
				_ScopesType = value;
				NotifyPropertyChanged(nameof(ScopesType));
			}
		}

		[VmBinding("ScopesRowNumber", typeof(FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Builder))]
		public int ScopesRowNumber
		{
			get { return _ScopesRowNumber; }
			set
			{
				if (value == _ScopesRowNumber) return;
				_ScopesRowNumber = value;
				NotifyPropertyChanged(nameof(ScopesRowNumber));
			}
		}

		[VmBinding("Waveform", typeof(FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.Builder))]
		public ScopesWindow Waveform
		{
			get { return _Waveform; }
			set
			{
				if (value == _Waveform) return;
				_Waveform = value;
				NotifyPropertyChanged(nameof(Waveform));
			}
		}

		[VmBinding("Vectorscope", typeof(FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.Builder))]
		public ScopesWindow Vectorscope
		{
			get { return _Vectorscope; }
			set
			{
				if (value == _Vectorscope) return;
				_Vectorscope = value;
				NotifyPropertyChanged(nameof(Vectorscope));
			}
		}

		[VmBinding("OutputNum", typeof(FrameWork.Data.Switcher.display_settings_ui.Types.scopes_visual_type.Builder))]
		public int OutputNum
		{
			get { return _OutputNum; }
			set
			{
				if (value == _OutputNum) return;
				_OutputNum = value;
				NotifyPropertyChanged(nameof(OutputNum));
			}
		}

		#endregion //multiplexer properties
	}
}
