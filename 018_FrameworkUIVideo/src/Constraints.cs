namespace Framework.UI.Video
{
	/// <summary>
	/// What the object tracker follows of the tracked object (object_tracking_type
	/// constraints_type): its rotation, size and aspect, and the size and aspect it starts from.
	/// </summary>
	public class Constraints : ViewModel
	{
		#region members
		private bool _TrackRotation;
		private bool _TrackSize;
		private bool _TrackAspect;
		private float _Size;
		private float _AspectRatio;
		#endregion //members

		public Constraints(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		#region multiplexer properties

		[VmBinding]
		public bool TrackRotation
		{
			get { return _TrackRotation; }
			set
			{
				if (value == _TrackRotation) return;
				_TrackRotation = value;
				NotifyPropertyChanged(nameof(TrackRotation));
			}
		}

		[VmBinding]
		public bool TrackSize
		{
			get { return _TrackSize; }
			set
			{
				if (value == _TrackSize) return;
				_TrackSize = value;
				NotifyPropertyChanged(nameof(TrackSize));
			}
		}

		[VmBinding]
		public bool TrackAspect
		{
			get { return _TrackAspect; }
			set
			{
				if (value == _TrackAspect) return;
				_TrackAspect = value;
				NotifyPropertyChanged(nameof(TrackAspect));
			}
		}

		[VmBinding]
		public float Size
		{
			get { return _Size; }
			set
			{
				if (value == _Size) return;
				_Size = value;
				NotifyPropertyChanged(nameof(Size));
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
