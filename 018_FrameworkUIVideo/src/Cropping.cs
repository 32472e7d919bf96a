namespace Framework.UI.Video
{
	/// <summary>
	/// The crop of an input (input_settings cropping_type): how much of each edge is cut and how
	/// softly. IsUiEnabled is the crop's on/off switch of the UI state (input_settings_ui).
	/// </summary>
	public class Cropping : ViewModel
	{
		#region members
		private float _Left;
		private float _Right;
		private float _Top;
		private float _Bottom;
		private float _SmoothHorizontal;
		private float _SmoothVertical;
		private bool _IsUiEnabled;
		#endregion //members

		public Cropping(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		#region multiplexer properties

		[VmBinding("Left", typeof(FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Left
		{
			get { return _Left; }
			set
			{
				if (value == _Left) return;
				_Left = value;
				NotifyPropertyChanged(nameof(Left));
			}
		}

		[VmBinding("Right", typeof(FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Right
		{
			get { return _Right; }
			set
			{
				if (value == _Right) return;
				_Right = value;
				NotifyPropertyChanged(nameof(Right));
			}
		}

		[VmBinding("Top", typeof(FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Top
		{
			get { return _Top; }
			set
			{
				if (value == _Top) return;
				_Top = value;
				NotifyPropertyChanged(nameof(Top));
			}
		}

		[VmBinding("Bottom", typeof(FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float Bottom
		{
			get { return _Bottom; }
			set
			{
				if (value == _Bottom) return;
				_Bottom = value;
				NotifyPropertyChanged(nameof(Bottom));
			}
		}

		[VmBinding("SmoothHorizontal", typeof(FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float SmoothHorizontal
		{
			get { return _SmoothHorizontal; }
			set
			{
				if (value == _SmoothHorizontal) return;
				_SmoothHorizontal = value;
				NotifyPropertyChanged(nameof(SmoothHorizontal));
			}
		}

		[VmBinding("SmoothVertical", typeof(FrameWork.Data.Switcher.input_settings.Types.cropping_type.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0f)]
		public float SmoothVertical
		{
			get { return _SmoothVertical; }
			set
			{
				if (value == _SmoothVertical) return;
				_SmoothVertical = value;
				NotifyPropertyChanged(nameof(SmoothVertical));
			}
		}

		[VmBinding("Enabled", typeof(FrameWork.Data.Switcher.input_settings_ui.Types.cropping_type.Builder))]
		[ShortcutsSuffix("_enabled"), ShortcutsStateSuffix("_enabled")]
		public bool IsUiEnabled
		{
			get { return _IsUiEnabled; }
			set
			{
				if (value == _IsUiEnabled) return;
				_IsUiEnabled = value;
				NotifyPropertyChanged(nameof(IsUiEnabled));
			}
		}

		#endregion //multiplexer properties
	}
}
