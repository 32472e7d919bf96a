namespace Framework.UI.Video.Switcher.DisplaySettings
{
	/// <summary>
	/// The look of one scope window (display_settings_ui scopes_window_type): its trace colour and
	/// brightness, or the source's own colours.
	/// </summary>
	public class ScopesWindow : ViewModel
	{
		#region members
		private Color _Color;
		private float _Brightness;
		private bool _ShowSourceVideoColors;
		#endregion //members

		public ScopesWindow( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding]
		public Color Color
		{
			get { return _Color; }
			set
			{
				if (value == _Color) return;
				_Color = value;
				NotifyPropertyChanged(nameof(Color));
			}
		}

		[VmBinding]
		public float Brightness
		{
			get { return _Brightness; }
			set
			{
				if (value == _Brightness) return;
				_Brightness = value;
				NotifyPropertyChanged(nameof(Brightness));
			}
		}

		[VmBinding]
		public bool ShowSourceVideoColors
		{
			get { return _ShowSourceVideoColors; }
			set
			{
				if (value == _ShowSourceVideoColors) return;
				_ShowSourceVideoColors = value;
				NotifyPropertyChanged(nameof(ShowSourceVideoColors));
			}
		}

		#endregion //multiplexer properties
	}
}
