using FrameWork.Data.Switcher;

namespace Framework.UI.Video
{
	/// <summary>
	/// How an input's picture is turned and shaped (physical_input_type image_transform_type).
	/// </summary>
	public class ImageTransform : ViewModel
	{
		#region members
		private input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type _Rotation;
		private bool _AspectRatioOverride;
		private float _AspectRatio;
		#endregion //members

		public ImageTransform(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		#region multiplexer properties

		[VmBinding]
		public input_settings.Types.physical_input_type.Types.image_transform_type.Types.rotation_type Rotation
		{
			get { return _Rotation; }
			set
			{
				if (value == _Rotation) return;
				_Rotation = value;
				NotifyPropertyChanged(nameof(Rotation));
			}
		}

		[VmBinding]
		public bool AspectRatioOverride
		{
			get { return _AspectRatioOverride; }
			set
			{
				if (value == _AspectRatioOverride) return;
				_AspectRatioOverride = value;
				NotifyPropertyChanged(nameof(AspectRatioOverride));
			}
		}

		[VmBinding]
		public float AspectRatio
		{
			get { return _AspectRatio; }
			set
			{
				if (value == _AspectRatio) return;
				_AspectRatio = value;
				NotifyPropertyChanged(nameof(AspectRatio));
			}
		}

		#endregion //multiplexer properties
	}
}
