/*
 * Wraps a pair of tally-driven macro triggers for one tally source chosen at construction: one
 * trigger fires when the input's tally goes on and the other when it goes off. Event selections
 * arrive as GUID strings, with "[none]" meaning no event, and are pushed into the two
 * InputTallyEventTrigger objects. Every property change is re-raised through
 * InputTallyMacroChanged and tagged with the tally source, so listeners can tell which input's
 * macro settings changed.
 */
using System;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Framework.UI.Video.Events;

namespace Framework.UI.Video
{
	public class InputTallyMacros : DynamicBindableObject
	{
		/// <summary>
		/// Carries the tally source, the changed property name and that property's value as read
		/// back after the change.
		/// </summary>
		public class InputAutomationTallyEventArgs : EventArgs
		{
			public readonly InputTallyMacrosTriggers PropertyInputTally;
			public readonly string PropertyName;
			public readonly object ProperyValue;

			public InputAutomationTallyEventArgs(InputTallyMacrosTriggers inputtally, string ptyName, object ptyValue)
			{
				PropertyInputTally = inputtally;
				PropertyName = ptyName;
				ProperyValue = ptyValue;
			}
		}

		public enum InputTallyMacrosTrigger
		{
			TriggerOnEvent,
			TriggerOffEvent,
			// The names 022's switcher events server uses.
			InputTallyOn = TriggerOnEvent,
			InputTallyOff = TriggerOffEvent
		}

		/// <summary>
		/// Aliased members share a numeric value with the primary names, so either naming maps onto
		/// the same row when converted by value.
		/// </summary>
		public enum InputTallyMacrosTriggers
		{
			PGM_Row,
			Program_Tally,
			PREV_Row,
			Preview_Tally,
			ME_Row_A,
			// The name 052's tally macro panel uses for the same row.
			ME_Row = ME_Row_A,
			ME_Any_Row,
			DSK,
			KEY,
			// The names 022's switcher events server uses for the same tallies.
			InputTallyMvOnOff = PGM_Row,
			InputInPreMv = Program_Tally,
			InputTallyMv2OnOff = PREV_Row,
			InputTallyPvw = Preview_Tally,
			InputTallyPstOnOff = ME_Row_A,
			InputTallyKeyOnOff = ME_Any_Row,
			InputTallyDskOnPrev = DSK,
			InputTallyKeyOnPrev = KEY
		}

		private InputTallyEventTrigger m_OnEventTrigger;
		private InputTallyEventTrigger m_OffEventTrigger;
		private InputTallyMacrosTriggers m_InputTallyTrigger;

		public event EventHandler<InputAutomationTallyEventArgs> InputTallyMacroChanged;


		public bool IsEnabled
		{
			get { return GetPropertyValue<bool>("IsEnabled"); }

			set
			{
				// The enable state is pushed to both triggers before it is stored, so the triggers
				// already hold it when listeners are notified.
				m_OffEventTrigger.IsEnabled = m_OnEventTrigger.IsEnabled = value;
				SetPropertyValue("IsEnabled", value);
			}
		}

		public bool IsEnabledGlobally
		{
			get { return GetPropertyValue<bool>("IsEnabledGlobally"); }

			set
			{
				SetPropertyValue("IsEnabledGlobally", value);
			}
		}

		public string SelectedOnEvent
		{
			get { return GetPropertyValue<string>("SelectedOnEvent"); }

			set
			{
				var noneValue = "[none]";

				// Null, empty or any casing of "[none]" clears the trigger to Guid.Empty and
				// stores the canonical "[none]", so "[NONE]" is stored as "[none]". Any other text
				// must parse as a GUID, otherwise the Guid constructor throws FormatException
				// before anything is stored.
				if (!string.IsNullOrEmpty(value) && String.Compare(value, noneValue, true) != 0)
				{
					m_OnEventTrigger.ID = new Guid(value);
					noneValue = value;
				}
				else
				{
					m_OnEventTrigger.ID = Guid.Empty;
				}

				SetPropertyValue("SelectedOnEvent", noneValue);
			}
		}

		public string SelectedOffEvent
		{
			get { return GetPropertyValue<string>("SelectedOffEvent"); }

			set
			{
				var noneValue = "[none]";

				if (!string.IsNullOrEmpty(value) && String.Compare(value, noneValue, true) != 0)
				{
					m_OffEventTrigger.ID = new Guid(value);
					noneValue = value;
				}
				else
				{
					m_OffEventTrigger.ID = Guid.Empty;
				}

				SetPropertyValue("SelectedOffEvent", noneValue);
			}
		}

		public bool IgnoreSendToMacro { get; set; }

		public InputTallyMacros(InputTallyMacrosTriggers inputtallyTrigger)
		{
			m_InputTallyTrigger = inputtallyTrigger;
			m_OffEventTrigger = new InputTallyEventTrigger { Name = "OffEvent", IsGloballyEnabled = true };
			m_OnEventTrigger = new InputTallyEventTrigger { Name = "OnEvent", IsGloballyEnabled = true };
		}

		public void RestoreDefaults()
		{
			// IsEnabledGlobally is left unchanged.
			IsEnabled = false;
			SelectedOnEvent = "[none]";
			SelectedOffEvent = "[none]";
		}

		public bool TriggerOnEvent()
		{
			// Requires IsEnabledGlobally; IsEnabled is not checked here and reaches the trigger
			// only through the IsEnabled setter. Short-circuiting means Execute is not called
			// while the global flag is off.
			return m_OnEventTrigger != null && IsEnabledGlobally && m_OnEventTrigger.Execute();
		}

		public bool TriggerOffEvent()
		{
			return m_OffEventTrigger != null && IsEnabledGlobally && m_OffEventTrigger.Execute();
		}

		protected override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);

			if (InputTallyMacroChanged != null)
			{
				// The value is read by name after the base notification, so handlers receive the
				// stored value, for example "[none]" rather than the raw text that was assigned.
				InputTallyMacroChanged(this, new InputAutomationTallyEventArgs(m_InputTallyTrigger, propertyName, GetPropertyValue(propertyName)));
			}
		}
	}
}
