/*
 * Wraps the config panel's external input source controller for binding: a feature flag
 * controlling visibility, a choice between two monitor modes, and an enable switch. Reads go
 * straight to the controller each time, with defaults when it is absent. Setters write to the
 * controller, raise a change, and save the new value through the panel, one field at a time with
 * the other passed as null.
 */
using Switcher = Components.UI.Switcher;
using e_mode = FrameWork.Data.Network.inputs_ui.Types.source_type.Types.e_mode;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using FrameWork.Versions.CLR;
namespace Components.UI.IsoMonitors
{
	public sealed class InputMonitorModeViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;

		public IReadOnlyList<ControlMode> Modes { get; private init; }

		/// <summary>
		/// Fixed at construction from the discovery monitoring setting, so a later setting change
		/// needs a new view model.
		/// </summary>
		public Visibility InputMonitoringEnabled
		{
			get
			{
				if (!m_featureEnabled)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public ControlMode SelectedControlMode
		{
			get
			{
				// A missing controller or an unlisted mode both map to the first entry, "Monitor
				// Only".
				return GetControlModeForMode(m_parent.ExternalInputSourceController?.CurrentNdiMonitorMode);
			}
			set
			{
				// ControlMode does not override equality, so this compares instances; values taken
				// from Modes match themselves.
				if (SelectedControlMode == value)
					return;
				// Without a controller the change is dropped and nothing is raised or saved.
				if (m_parent.ExternalInputSourceController != null)
				{
					m_parent.ExternalInputSourceController.CurrentNdiMonitorMode = value.Mode;
					NotifyPropertyChanged(nameof(SelectedControlMode));

					// ISN-261: Persist monitor mode changes immediately
					var theConfigPanel = this.m_parent;
					theConfigPanel.SaveInputMonitorModeState(null, value.Mode.ToString());
				}
			}
		}

		public bool IsControlEnabled
		{
			get
			{
				// Reports true when there is no controller.
				return m_parent.ExternalInputSourceController?.NdiMonitorEnabled ?? DEFAULT_CONTROL_ENABLED;
			}
			set
			{
				if (value == IsControlEnabled)
					return;
				if (m_parent.ExternalInputSourceController != null)
				{
					m_parent.ExternalInputSourceController.NdiMonitorEnabled = value;
					NotifyPropertyChanged(nameof(IsControlEnabled));

					// ISN-261: Persist monitor enable changes immediately
					var theConfigPanel = this.m_parent;
					theConfigPanel.SaveInputMonitorModeState(value.ToString(), null);
				}
			}
		}

		/// <summary>
		/// Pairs a monitor mode with the text shown in the mode picker, whose ToString returns.
		/// </summary>
		public sealed class ControlMode
		{
			public readonly e_mode Mode;
			public readonly string DisplayName;

			public ControlMode(e_mode mode, string displayName)
			{
				DisplayName = displayName;
				Mode = mode;
			}

			public override string? ToString()
			{
				return DisplayName;
			}
		}

		public InputMonitorModeViewModel(ConfigPanel parent)
		{
			m_configPanel = parent;
			m_parent = m_configPanel;
			m_featureEnabled = Access.Setting("/features/discovery_monitoring").Equals("true");

			Modes =
			[
				new(e_mode.preview, "Monitor Only"),
				new(e_mode.control, "Monitor and Control"),
			];
		}

		private ControlMode GetControlModeForMode(e_mode? mode)
		{
			// SingleOrDefault would throw if two entries shared a mode; the list built in the
			// constructor has one per mode.
			return mode is not null ? (Modes.SingleOrDefault(x => x.Mode == mode) ?? Modes[0]) : Modes[0];
		}

		private void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private const bool DEFAULT_CONTROL_ENABLED = true;

		ConfigPanel m_configPanel;

		private readonly ConfigPanel m_parent;
		private readonly bool m_featureEnabled;
	}
}
