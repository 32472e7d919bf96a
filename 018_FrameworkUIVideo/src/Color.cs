namespace Framework.UI.Video
{
	/// <summary>
	/// A colour of the switcher state (color_type): red, green and blue as fractions from 0 to 1.
	/// Subclasses set their own defaults in Init.
	/// </summary>
	public class Color : ViewModel
	{
		#region members
		private float _Red;
		private float _Green;
		private float _Blue;
		#endregion //members

		public Color(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		#region multiplexer properties

		[VmBinding]
		public float Red
		{
			get { return _Red; }
			set
			{
				if (value == _Red) return;
				_Red = value;
				NotifyPropertyChanged(nameof(Red));
				NotifyPropertyChanged(nameof(NetColor));
			}
		}

		[VmBinding]
		public float Green
		{
			get { return _Green; }
			set
			{
				if (value == _Green) return;
				_Green = value;
				NotifyPropertyChanged(nameof(Green));
				NotifyPropertyChanged(nameof(NetColor));
			}
		}

		[VmBinding]
		public float Blue
		{
			get { return _Blue; }
			set
			{
				if (value == _Blue) return;
				_Blue = value;
				NotifyPropertyChanged(nameof(Blue));
				NotifyPropertyChanged(nameof(NetColor));
			}
		}

		#endregion //multiplexer properties

		/// <summary>
		/// The same colour as an opaque WPF colour, each channel scaled to 0..255; setting it sets
		/// the three channels.
		/// </summary>
		public System.Windows.Media.Color NetColor
		{
			get { return System.Windows.Media.Color.FromRgb(ToByte(Red), ToByte(Green), ToByte(Blue)); }
			set
			{
				Red = value.R / 255f;
				Green = value.G / 255f;
				Blue = value.B / 255f;
			}
		}

		private static byte ToByte(float channel)
		{
			return (byte)System.Math.Round(System.Math.Min(1f, System.Math.Max(0f, channel)) * 255f);
		}
	}
}
