/*
 * Mirrors one teleconferencing application_control message as a view model: free-text parameters,
 * a call id, a state, a requested action and an error text. The static usings bring the
 * application_control builder and its enums into scope. Each property is bound by VmBinding to the
 * same-named field of that builder, and each setter ignores a value equal to the current one and
 * raises a change notification only on a real change.
 */
using System;

using static FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control;
using static FrameWork.Data.Teleconferencing.teleconferencing_application.Types.application_control.Types;


namespace Framework.UI.Video.Teleconferencing
{
	public class TeleconferencingControl : ViewModel<Builder>
	{
		#region MEMBERS
		private string m_error;
		private string m_callId;
		private string m_parameters;
		private state_enum m_state;
		private action_enum m_action;

		#endregion

		#region CTORS

		public TeleconferencingControl(RootViewModel owner, ViewModel parent) : base(owner, parent)
		{
			
		}

		#endregion

		#region PROPERTIES

		[VmBinding("Parameters", typeof(Builder))]
		public String Parameters
		{
			get { return m_parameters; }
			set
			{
				// Strings are compared by value, so assigning an equal string held in a different
				// instance raises nothing.
				if (value == m_parameters) return;
				m_parameters = value;
				NotifyPropertyChanged(nameof(Parameters));
			}

		}

		[VmBinding("CallId", typeof(Builder))]
		public String CallId
		{
			get { return m_callId; }
			set
			{
				if (value == m_callId) return;
				m_callId = value;
				NotifyPropertyChanged(nameof(CallId));
			}

		}

		[VmBinding("State", typeof(Builder))]
		public state_enum State
		{
			get { return m_state; }
			set
			{
				if (value == m_state) return;
				m_state = value;
				NotifyPropertyChanged(nameof(State));
			}
		}

		[VmBinding("Action", typeof(Builder))]
		public action_enum Action
		{
			get { return m_action; }
			set
			{
				if (value == m_action) return;
				m_action = value;
				NotifyPropertyChanged(nameof(Action));
			}
		}

		[VmBinding("Error", typeof(Builder))]
		public String Error
		{
			get { return m_error; }
			set
			{
				if (value == m_error) return;
				m_error = value;
				NotifyPropertyChanged(nameof(Error));
			}

		}

		#endregion
	}
}
