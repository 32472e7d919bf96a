using System;

namespace Framework.UI.Video
{
	/// <summary>
	/// One hot spot of an input (physical_input_type hot_spot_type): a circle at X, Y of the given
	/// size that can be switched on. The input hands down whether hot spots are on for it and
	/// globally.
	/// </summary>
	public class HotSpot : ViewModel
	{
		#region members
		private bool _IsEnabled;
		private float _X;
		private float _Y;
		private float _Size;
		private bool _AreHotspotsEnabledByInput;
		private bool _AreHotspotsEnabledGlobally;
		#endregion //members

		/// <summary>Raised when IsEnabled changes.</summary>
		public event EventHandler EnabledChanged;

		// The macros run when the spot is seen (on) and when it is lost (off), as 022's switcher
		// events server reports it.
		private readonly Events.HotspotsEventTrigger m_OnEventTrigger = new Events.HotspotsEventTrigger();
		private readonly Events.HotspotsEventTrigger m_OffEventTrigger = new Events.HotspotsEventTrigger();

		public HotSpot(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		/// <summary>Runs the on event's macro; false when none ran.</summary>
		public bool TriggerOnEvent()
		{
			return m_OnEventTrigger.Execute();
		}

		/// <summary>Runs the off event's macro; false when none ran.</summary>
		public bool TriggerOffEvent()
		{
			return m_OffEventTrigger.Execute();
		}

		#region multiplexer properties

		[VmBinding("Enabled", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.Builder))]
		public bool IsEnabled
		{
			get { return _IsEnabled; }
			set
			{
				if (value == _IsEnabled) return;
				_IsEnabled = value;
				NotifyPropertyChanged(nameof(IsEnabled));
				EnabledChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The name 052's hotspot panel uses for IsEnabled.
		/// </summary>
		public bool IsUiEnabled
		{
			get { return IsEnabled; }
			set { IsEnabled = value; }
		}

		[VmBinding("X", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.Builder))]
		public float X
		{
			get { return _X; }
			set
			{
				if (value == _X) return;
				_X = value;
				NotifyPropertyChanged(nameof(X));
			}
		}

		[VmBinding("Y", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.Builder))]
		public float Y
		{
			get { return _Y; }
			set
			{
				if (value == _Y) return;
				_Y = value;
				NotifyPropertyChanged(nameof(Y));
			}
		}

		[VmBinding("Size", typeof(FrameWork.Data.Switcher.input_settings.Types.physical_input_type.Types.hot_spot_type.Builder))]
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

		#endregion //multiplexer properties

		public bool AreHotspotsEnabledByInput
		{
			get { return _AreHotspotsEnabledByInput; }
			set
			{
				if (value == _AreHotspotsEnabledByInput) return;
				_AreHotspotsEnabledByInput = value;
				NotifyPropertyChanged(nameof(AreHotspotsEnabledByInput));
			}
		}

		public bool AreHotspotsEnabledGlobally
		{
			get { return _AreHotspotsEnabledGlobally; }
			set
			{
				if (value == _AreHotspotsEnabledGlobally) return;
				_AreHotspotsEnabledGlobally = value;
				NotifyPropertyChanged(nameof(AreHotspotsEnabledGlobally));
			}
		}
	}
}
