/*
 * Models the switcher's input priority data. InputPriority is a root view model over the
 * input_priority builder, named by the caller, whose Inputs collection maps to InputsList and
 * holds one Input per entry. Each Input carries an input-side and a switcher-side quality, each
 * with a timestamp, plus a display reference count and a low-bandwidth flag, all bound by
 * VmBinding with custom defaults.
 */
using System.Collections.ObjectModel;


using static FrameWork.Data.Switcher.input_priority.Types.input_type;

namespace Framework.UI.Video.Switcher.InputPriority
{
	public class Input: ViewModel
	{
		#region members
		private Types.e_quality _InputQuality;
		private long _InputQualityTS;
		private long _SwitcherQualityTS;
		private Types.e_quality _SwitcherQuality;
		private int _DisplayRefCount;
		private bool _ForceLowBandWidth;
		#endregion //members

		public Input( RootViewModel owner, ViewModel parent ) : base( owner, parent ){ }

		#region multiplexer properties

		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, Types.e_quality.quality_stream)]
		public Types.e_quality InputQuality
		{
			get { return _InputQuality; }
			set
			{
				if (value == _InputQuality) return;
				_InputQuality = value;
				NotifyPropertyChanged(nameof(InputQuality));
			}
		}
		 
		/// <summary>
		/// Bound under a field name that differs from the property name; both timestamps default to
		/// 0.
		/// </summary>
		[VmBinding("InputQualityTimestamp")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0L)]
		public long InputQualityTS
		{
			get { return _InputQualityTS; }
			set
			{
				if (value == _InputQualityTS) return;
				_InputQualityTS = value;
				NotifyPropertyChanged(nameof(InputQualityTS));
			}
		}
		 
		[VmBinding("SwitcherQualityTimestamp")]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0L)]
		public long SwitcherQualityTS
		{
			get { return _SwitcherQualityTS; }
			set
			{
				if (value == _SwitcherQualityTS) return;
				_SwitcherQualityTS = value;
				NotifyPropertyChanged(nameof(SwitcherQualityTS));
			}
		}
		 
		/// <summary>
		/// The switcher-side default is quality_high, while the input-side default above is
		/// quality_stream.
		/// </summary>
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, Types.e_quality.quality_high)]
		public Types.e_quality SwitcherQuality
		{
			get { return _SwitcherQuality; }
			set
			{
				if (value == _SwitcherQuality) return;
				_SwitcherQuality = value;
				NotifyPropertyChanged(nameof(SwitcherQuality));
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0)]
		public int DisplayRefCount
		{
			get { return _DisplayRefCount; }
			set
			{
				if (_DisplayRefCount == value) return;
				_DisplayRefCount = value;
				NotifyPropertyChanged(nameof(DisplayRefCount));
			}
		}
		 
		[VmBinding]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, false)]
		public bool ForceLowBandwidth
		{
			get { return _ForceLowBandWidth; }
			set
			{
				if (_ForceLowBandWidth == value) return;
				_ForceLowBandWidth = value;
				NotifyPropertyChanged( nameof(ForceLowBandwidth) );
		}
	}

		#endregion //multiplexer properties
	}

	public class InputPriority : RootViewModel<FrameWork.Data.Switcher.input_priority.Builder>
	{
		#region members
		private ObservableCollection<Input> _Inputs;
		#endregion //members
	
		public InputPriority( string fc4name ) : base( fc4name ){ }

		#region multiplexer properties

		[VmBinding("InputsList")]
		public ObservableCollection<Input> Inputs
		{
			get { return _Inputs; }
			set
			{
				// Compared by reference: the same collection assigned again raises nothing, and
				// item changes inside it are reported by the collection's own change events.
				if (value == _Inputs) return;
				_Inputs = value;
				NotifyPropertyChanged(nameof(Inputs));
		}
	}

		#endregion //multiplexer properties
	}
}
