/*
 * View model for genlock settings: an enable flag, an offset, two pairs of horizontal/vertical
 * frame delays, and two status flags. Every setter ignores an unchanged value and otherwise raises
 * NotifyPropertyChanged. The two status setters then also raise GenlockStatusChanged or
 * GenlockTimoutChanged. Both custom events refuse a delegate already in their invocation list, so
 * subscribing the same handler twice still gives one call per change.
 */
using System;
using System.Linq;

using Framework.UI;

namespace Framework.UI.Video.External
{
	public class GenlockInput : ViewModel
	{
		public GenlockInput(RootViewModel owner, ViewModel parent) : base(owner, parent)
		{
		}
		public override void Init()
		{
			base.Init();
		}

		/// <summary>
		/// Backing delegate for GenlockStatusChanged; it is null until the first handler is added.
		/// </summary>
		private EventHandler _GenlockStatusChanged;
		public event EventHandler GenlockStatusChanged
		{
			// Delegates compare equal when they have the same method and target, so re-subscribing
			// an existing handler is ignored rather than doubling its calls.
			add
			{
				// Check if the delegate already in the list.  Add only if not
				if (_GenlockStatusChanged == null || !_GenlockStatusChanged.GetInvocationList().Contains(value))
				{
					_GenlockStatusChanged += value;
				}
			}
			remove
			{
				// Removing a handler that was never added leaves the list unchanged.
				_GenlockStatusChanged -= value;
			}
		}
		private EventHandler _GenlockTImeoutChanged;
		/// <summary>
		/// Raised by the GenlockWaitTimeout setter, with the same duplicate check on add as
		/// GenlockStatusChanged.
		/// </summary>
		public event EventHandler GenlockTimoutChanged
		{
			add
			{
				// Check if the delegate already in the list.  Add only if not
				if (_GenlockTImeoutChanged == null || !_GenlockTImeoutChanged.GetInvocationList().Contains(value))
				{
					_GenlockTImeoutChanged += value;
				}
			}
			remove
			{
				_GenlockTImeoutChanged -= value;
			}
		}

		private bool _GenlockEnabled = false;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool GenlockEnabled
		{
			get { return _GenlockEnabled; }
			set
			{
				if (_GenlockEnabled == value) { return; }
				_GenlockEnabled = value;
				NotifyPropertyChanged("GenlockEnabled");
			}
		}

		/// <summary>
		/// Unsigned, so the offset can never be negative; its custom default is 0.
		/// </summary>
		private ulong _GenlockOffset = 0;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0UL)]
		public ulong GenlockOffset
		{
			get { return _GenlockOffset; }
			set
			{
				if (_GenlockOffset == value) { return; }
				_GenlockOffset = value;
				NotifyPropertyChanged("GenlockOffset");
			}
		}

		/// <summary>
		/// The comparison of doubles is exact, so any change in value, however small, raises a
		/// notification.
		/// </summary>
		private double _HorizontalFrameDelay = 0;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0)]
		public double HorizontalFrameDelay
		{
			get { return _HorizontalFrameDelay; }
			set
			{
				if (_HorizontalFrameDelay == value) { return; }
				_HorizontalFrameDelay = value;
				NotifyPropertyChanged("HorizontalFrameDelay");
			}
		}

		private double _VerticalFrameDelay = 0;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0)]
		public double VerticalFrameDelay
		{
			get { return _VerticalFrameDelay; }
			set
			{
				if (_VerticalFrameDelay == value) { return; }
				_VerticalFrameDelay = value;
				NotifyPropertyChanged("VerticalFrameDelay");
			}
		}

		/// <summary>
		/// The second horizontal/vertical delay pair is stored and notified independently of the
		/// first, with the same 0.0 default.
		/// </summary>
		private double _HorizontalFrameDelay2 = 0;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0)]
		public double HorizontalFrameDelay2
		{
			get { return _HorizontalFrameDelay2; }
			set
			{
				if (_HorizontalFrameDelay2 == value) { return; }
				_HorizontalFrameDelay2 = value;
				NotifyPropertyChanged("HorizontalFrameDelay2");
			}
		}

		private double _VerticalFrameDelay2 = 0;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0.0)]
		public double VerticalFrameDelay2
		{
			get { return _VerticalFrameDelay2; }
			set
			{
				if (_VerticalFrameDelay2 == value) { return; }
				_VerticalFrameDelay2 = value;
				NotifyPropertyChanged("VerticalFrameDelay2");
			}
		}

		private bool _GenlockStatusLocked = false;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool GenlockStatusLocked
		{
			get { return _GenlockStatusLocked; }
			set
			{
				if (_GenlockStatusLocked == value) { return; }
				_GenlockStatusLocked = value;
				NotifyPropertyChanged("GenlockStatusLocked");
				// Raised only on a real change and after NotifyPropertyChanged, so handlers
				// already read the new value.
				if (_GenlockStatusChanged != null)
				{
					_GenlockStatusChanged(this, EventArgs.Empty);
				}
			}
		}

		private bool _GenlockWaitTimeout = false;
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool GenlockWaitTimeout
		{
			get { return _GenlockWaitTimeout; }
			set
			{
				if (_GenlockWaitTimeout == value) { return; }
				_GenlockWaitTimeout = value;
				NotifyPropertyChanged("GenlockWaitTimeout");
				// Follows the same order as GenlockStatusLocked: store, notify the property, then
				// raise the event.
				if (_GenlockTImeoutChanged != null)
				{
					_GenlockTImeoutChanged(this, EventArgs.Empty);
				}
			}
		}







	}
}
