/*
 * Teleconferencing view models whose properties are mapped by VmBinding onto fields of the
 * teleconferencing_application protobuf builder and its nested application_authentication builder.
 * TeleconferencingApplication is the root, built from an fc4 name, and holds the name, participant
 * limit, control, participant list and an authentication child. TeleconferencingAuthentication is
 * a child built from its owner root and its parent. Each setter stores the value and calls
 * NotifyPropertyChanged only when the value differs, so setting the same value again raises no
 * change notification.
 */
using FrameWork.Data.Teleconferencing;
using System;
using System.Collections.ObjectModel;

namespace Framework.UI.Video.Teleconferencing
{
	/// <summary>
	/// The primary teleconferencing application.
	/// </summary>
	public class TeleconferencingApplication : RootViewModel<teleconferencing_application.Builder>
	{
		private string m_name;
		private UInt32 m_maxParticipantCount;
		private TeleconferencingControl m_control;
		private TeleconferencingAuthentication m_authentication;
		/// <summary>
		/// The collection reference itself is the bound value; adding or removing participants
		/// changes its contents without passing through the Participants setter.
		/// </summary>
		private ObservableCollection<TeleconferencingParticipant> m_participants;

		public TeleconferencingApplication(string fc4name) : base(fc4name) { }

		[VmBinding("Name", typeof(teleconferencing_application.Builder))]
		public string Name
		{
			get { return m_name; }
			set
			{
				// String == compares contents, so setting an equal string, or null while already
				// null, returns before notifying.
				if (value == m_name) return;

				m_name = value;
				NotifyPropertyChanged("Name");
			}
		}

		[VmBinding("MaxParticipantCount", typeof(teleconferencing_application.Builder))]
		public UInt32 MaxParticipantCount
		{
			get { return m_maxParticipantCount; }
			set
			{
				if (value == m_maxParticipantCount) return;

				m_maxParticipantCount = value;
				NotifyPropertyChanged("MaxParticipantCount");
			}
		}

		[VmBinding("Control", typeof(teleconferencing_application.Builder))]
		public TeleconferencingControl Control
		{
			get { return m_control; }
			set
			{
				if (value == m_control) return;

				m_control = value;
				NotifyPropertyChanged("Control");
			}
		}

		/// <summary>
		/// The data-side name ParticipantsList differs from the property name, and the change
		/// notification below uses the property name Participants.
		/// </summary>
		[VmBinding("ParticipantsList", typeof(teleconferencing_application.Builder))]
		public ObservableCollection<TeleconferencingParticipant> Participants
		{
			get { return m_participants; }
			set
			{
				// ObservableCollection is compared by reference here, so assigning a different
				// collection holding the same items still notifies.
				if (value == m_participants) return;

				m_participants = value;
				NotifyPropertyChanged("Participants");
			}
		}

		[VmBinding("Authentication", typeof(teleconferencing_application.Builder))]
		public TeleconferencingAuthentication Authentication
		{
			get { return m_authentication; }
			set
			{
				if (value == m_authentication) return;

				m_authentication = value;
				NotifyPropertyChanged("Authentication");
			}
		}
	}

	///<summary> 
	///The authentication parameters, request action/state, and error response for the teleconferencing application.
	///</summary> 
	public class TeleconferencingAuthentication : ViewModel<teleconferencing_application.Types.application_authentication.Builder>
	{

		private string m_error;
		private string m_parameters;
		private teleconferencing_application.Types.application_authentication.Types.state_enum m_state;
		private teleconferencing_application.Types.application_authentication.Types.action_enum m_action;



		/// <summary>
		/// Built with the root that owns it and its parent view model, unlike the root, which takes
		/// only an fc4 name.
		/// </summary>
		public TeleconferencingAuthentication(RootViewModel owner, ViewModel parent) : base(owner, parent) { }

		[VmBinding("Parameters", typeof(teleconferencing_application.Types.application_authentication.Builder))]
		public string Parameters
		{
			get { return m_parameters; }
			set
			{
				if (value == m_parameters) return;

				m_parameters = value;
				NotifyPropertyChanged("Parameters");
			}
		}

		[VmBinding("State", typeof(teleconferencing_application.Types.application_authentication.Builder))]
		public teleconferencing_application.Types.application_authentication.Types.state_enum State
		{
			get { return m_state; }
			set
			{
				// State and Action start at the enum's zero value, so setting that value before
				// any other set raises no notification.
				if (value == m_state) return;

				m_state = value;
				NotifyPropertyChanged("State");
			}
		}

		[VmBinding("Action", typeof(teleconferencing_application.Types.application_authentication.Builder))]
		public teleconferencing_application.Types.application_authentication.Types.action_enum Action
		{
			get { return m_action; }
			set
			{
				if (value == m_action) return;

				m_action = value;
				NotifyPropertyChanged("Action");
			}
		}

		[VmBinding("Error", typeof(teleconferencing_application.Types.application_authentication.Builder))]
		public string Error
		{
			get { return m_error; }
			set
			{
				if (value == m_error) return;

				m_error = value;
				NotifyPropertyChanged("Error");
			}
		}
	}
}
