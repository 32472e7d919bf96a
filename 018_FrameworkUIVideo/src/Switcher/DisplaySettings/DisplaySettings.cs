/*
 * Exposes the switcher display settings as one root view model fed from two state sources, the
 * main display_settings data and its UI data, named by the caller or by the default constants.
 * VmBinding attributes map each property to a builder field, and Scopes maps into both. The LUT is
 * published twice: DisplayLut holds the bound entry and Lut hands out a cached ILut wrapper around
 * it. Developer mode changes are also raised as an event for listeners outside the binding system.
 */
using System;
using System.Collections.Generic;

using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;

using Framework.UI.Video.Lut;


namespace Framework.UI.Video.Switcher.DisplaySettings
{
	public class DisplaySettings : RootViewModel, ILutSource
	{
		#region members
		private const string DEFAULT_FC4NAME = "Switcher.display_settings";
		private const string DEFAULT_FC4UINAME = "Switcher.display_settings.UI";
		private DisplayLut _DisplayLut;
		private LutWrapper _LutWrapper;
		private Int64 _HwndToUse;
		private List<VideoSource> _Windows;
		private ScopesVisual _Scopes;
		private List<Procamp> _WindowProcamps;
		private SwitcherWindows _SwitcherWindows;
		private bool _DevelopperMode;
		#endregion //members

		public event EventHandler<DevModeEventArgs> DeveloperModeChanged;
		/// <summary>
		/// Builds the state data from the given names; the parameterless constructor below uses the
		/// default names instead and registers in the same way.
		/// </summary>
		public DisplaySettings(string fcName, string uiFcName) : base(new IVmStateData[] {
			new VmStateData<FrameWork.Data.Switcher.display_settings.Builder>(fcName),
			new VmStateData<FrameWork.Data.Switcher.display_settings_ui.Builder>(uiFcName) })
		{
			// The null-conditional call skips registration when no ILutSourceService is resolved,
			// and construction still succeeds.
			ServiceResolver.ResolveService<ILutSourceService>()?.RegisterDisplayLutSource(this);
		}
		public DisplaySettings() : base(new IVmStateData[] {
			new VmStateData<FrameWork.Data.Switcher.display_settings.Builder>(DEFAULT_FC4NAME),
			new VmStateData<FrameWork.Data.Switcher.display_settings_ui.Builder>(DEFAULT_FC4UINAME) })
		{
			ServiceResolver.ResolveService<ILutSourceService>()?.RegisterDisplayLutSource(this);
		}

		#region multiplexer properties

		[VmBinding("Lut", typeof(FrameWork.Data.Switcher.display_settings.Builder))]
		public DisplayLut DisplayLut
		{
			get { return _DisplayLut; }
			set
			{
				if (value == _DisplayLut) return;
				_DisplayLut = value;
				_LutWrapper = null;
				// Lut has no setter of its own, so it is notified here; without this, bindings to
				// Lut would keep showing the wrapper of the replaced entry.
				NotifyPropertyChanged(nameof(Lut));
				NotifyPropertyChanged(nameof(DisplayLut));
			}
		}

		public ILut Lut
		{
			get 
			{
                // The wrapper is created once and then reused. It is rebuilt on the next access
                // after DisplayLut is replaced, so it always wraps the current DisplayLut.
                if (_LutWrapper != null)
                    return _LutWrapper;

                _LutWrapper = new LutWrapper(DisplayLut);
                return _LutWrapper;
			}
		}
		 
		[VmBinding("HwndToUse", typeof(FrameWork.Data.Switcher.display_settings.Builder))]
		[Fc4Default(Fc4Default.DefaultType.UseCustomDefault, 0L)]
		public Int64 HwndToUse
		{
			get { return _HwndToUse; }
			set
			{
				if (value == _HwndToUse) return;
				_HwndToUse = value;
				NotifyPropertyChanged(nameof(HwndToUse));
			}
		}
		 
		[VmBinding("WindowsList", typeof(FrameWork.Data.Switcher.display_settings.Builder))]
		public List<VideoSource> Windows
		{
			get { return _Windows; }
			set
			{
				// Lists are compared by reference: assigning the same instance again raises
				// nothing, and items changed in place raise no notification from here.
				if (value == _Windows) return;
				_Windows = value;
				NotifyPropertyChanged(nameof(Windows));
			}
		}

		/// <summary>
		/// Bound into both the main and the UI state data, so either source can supply Scopes
		/// values.
		/// </summary>
		[VmBinding("Scopes", typeof(FrameWork.Data.Switcher.display_settings.Builder))]
		[VmBinding("Scopes", typeof(FrameWork.Data.Switcher.display_settings_ui.Builder))]
		public ScopesVisual Scopes
		{
			get { return _Scopes; }
			set
			{
				if (value == _Scopes) return;
				_Scopes = value;
				NotifyPropertyChanged(nameof(Scopes));
			}
		}
		 
		[VmBinding("WindowProcampsList", typeof(FrameWork.Data.Switcher.display_settings.Builder))]
		public List<Procamp> WindowProcamps
		{
			get { return _WindowProcamps; }
			set
			{
				if (value == _WindowProcamps) return;
				_WindowProcamps = value;
				NotifyPropertyChanged(nameof(WindowProcamps));
			}
		}
		 
		[VmBinding]
		public SwitcherWindows SwitcherWindows
		{
			get { return _SwitcherWindows; }
			set
			{
				if (value == _SwitcherWindows) return;
				_SwitcherWindows = value;
				NotifyPropertyChanged(nameof(SwitcherWindows));
			}
		}
		 
		[VmBinding("DevelopperMode", typeof(FrameWork.Data.Switcher.display_settings.Builder))]
		public bool DevelopperMode
		{
			get { return _DevelopperMode; }
			set
			{
				if (value == _DevelopperMode) return;
				_DevelopperMode = value;
				NotifyPropertyChanged(nameof(DevelopperMode));
				// Raised after the property notification and only on a real change, carrying the
				// new value.
				DeveloperModeChanged?.Invoke(this, new DevModeEventArgs(_DevelopperMode));
			}
		}
		#endregion //multiplexer properties
	}

	/// <summary>
	/// Event data for DeveloperModeChanged; IsInDevMode holds the mode the setter has just switched
	/// to.
	/// </summary>
	public class DevModeEventArgs : EventArgs
	{
		public bool IsInDevMode { get; set; }

		public DevModeEventArgs(bool isInDevMode)
		{
			IsInDevMode = isInDevMode;
		}
	}
}
