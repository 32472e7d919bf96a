/*
 * Holds a switcher's per-input settings as a root view model fed by two state sources:
 * input_settings_ui under uiFcName and input_settings under fcName. Each property is attached
 * through VmBinding to one or both builders. Every setter raises a change notification only when
 * the stored value differs from the new one.
 */
using System.Collections.Generic;
using Components.UI.Shortcuts;

namespace Framework.UI.Video
{
	public class CombInputSettings : RootViewModel
	{
		private List<PhysicalInput> _PhysicalInputs;
		private List<SimulatedInput> _SimulatedInputs;
		private bool _AreHotSpotsEnabled;
		private SyncSettings _SyncSetting;

		/// <summary>
		/// The base receives the UI builder first, then the non-UI one, each keyed by the name the
		/// caller passed.
		/// </summary>
		public CombInputSettings(string fcName, string uiFcName)
			: base(new IVmStateData[]
			{
				new VmStateData<FrameWork.Data.Switcher.input_settings_ui.Builder>(uiFcName),
				new VmStateData<FrameWork.Data.Switcher.input_settings.Builder>(fcName)
			})
		{ }

		/// <summary>
		/// Bound to PhysicalList in both builders, so either state source can supply the list.
		/// </summary>
		[VmBinding("PhysicalList", typeof(FrameWork.Data.Switcher.input_settings_ui.Builder))]
		[VmBinding("PhysicalList", typeof(FrameWork.Data.Switcher.input_settings.Builder))]
		public List<PhysicalInput> PhysicalInputs
		{
			get { return _PhysicalInputs; }
			
			set
			{
				// List<T> does not overload ==, so this is a reference check: reassigning the same
				// list instance, or editing it in place, raises no notification.
				if (value == _PhysicalInputs)
				{
					return;
				}

				_PhysicalInputs = value;
				NotifyPropertyChanged("PhysicalInputs");
			}
		}

		[VmBinding("SimulatedList", typeof(FrameWork.Data.Switcher.input_settings_ui.Builder))]
		[VmBinding("SimulatedList", typeof(FrameWork.Data.Switcher.input_settings.Builder))]
		public List<SimulatedInput> SimulatedInputs
		{
			get { return _SimulatedInputs; }
			
			set
			{
				if (value == _SimulatedInputs)
				{
					return;
				}

				_SimulatedInputs = value;
				NotifyPropertyChanged("SimulatedInputs");
			}
		}

		/// <summary>
		/// Bound only to the UI builder, while SyncSetting below is bound only to the non-UI one.
		/// </summary>
		[VmBinding("HotspotsEnabled", typeof(FrameWork.Data.Switcher.input_settings_ui.Builder))] 
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, true)]
		[ShortcutsSuffix("_are_hotspots_enabled")]
		public bool AreHotSpotsEnabled
		{
			get { return _AreHotSpotsEnabled; }
			set
			{
				if (value == _AreHotSpotsEnabled)
				{
					return;
				}

				_AreHotSpotsEnabled = value;
				NotifyPropertyChanged("AreHotSpotsEnabled");
			}
		}

		[VmBinding("SyncSettings", typeof(FrameWork.Data.Switcher.input_settings.Builder))]
		public SyncSettings SyncSetting
		{
			get { return _SyncSetting; }
			set
			{
				if (value == _SyncSetting)
				{
					return;
				}

				_SyncSetting = value;
				NotifyPropertyChanged("SyncSetting");
			}
		}
	}
}
