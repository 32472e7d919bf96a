
/*
 * Holds a red, green and blue colour triple as floats, each bound by VmBinding with a custom
 * default of 1.0. When a channel really changes, its setter notifies bindings and then, if the
 * parent view model implements IProcessGearColorChanges, asks it to update its controls'
 * visibility; a parent of any other type gets no call.
 */
namespace Framework.UI.Video.Switcher.DisplaySettings
{
	public class GearColor : ViewModel
	{
		#region members
		private float _Red = 1.0f;
		private float _Green = 1.0f;
		private float _Blue = 1.0f;
		#endregion //members
	
		public GearColor( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1.0f)]
		public float Red
		{
			get { return _Red; }
			set
			{
				if (value == _Red) return;
				_Red = value;
				NotifyPropertyChanged(nameof(Red));
				// Runs after the notification, so the parent sees the new channel value when it
				// recomputes visibility.
				if (_parent is IProcessGearColorChanges)
					((IProcessGearColorChanges)_parent).UpdateControlsVisibility();
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1.0f)]
		public float Green
		{
			get { return _Green; }
			set
			{
				if (value == _Green) return;
				_Green = value;
				NotifyPropertyChanged(nameof(Green));
				if (_parent is IProcessGearColorChanges)
					((IProcessGearColorChanges)_parent).UpdateControlsVisibility();
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 1.0f)]
		public float Blue
		{
			get { return _Blue; }
			set
			{
				if (value == _Blue) return;
				_Blue = value;
				NotifyPropertyChanged(nameof(Blue));
				if (_parent is IProcessGearColorChanges)
					((IProcessGearColorChanges)_parent).UpdateControlsVisibility();
		}
	}

		#endregion //multiplexer properties
	}
}
