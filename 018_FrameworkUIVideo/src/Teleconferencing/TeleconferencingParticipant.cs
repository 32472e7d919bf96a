/*
 * Mirrors one call_participant entry of the teleconferencing application as a view model. Several
 * properties are bound to builder fields whose names differ from the property names: UserName,
 * UserId and Status. The agent id arrives as text and is parsed into the nullable AgentId, which
 * has no binding of its own and changes only through AgentIdStr.
 */
using System;

using static FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant;
using static FrameWork.Data.Teleconferencing.teleconferencing_application.Types.call_participant.Types;


namespace Framework.UI.Video.Teleconferencing
{
	public class TeleconferencingParticipant : ViewModel<Builder>
	{
		#region MEMBERS
		private String m_subGroup;
		private String m_agentIdStr;
		private uint m_participantId;
		private uint m_participantIndex;
		private String m_participanName;
		private state_enum m_participantState;

		#endregion

		#region CTORS

		public TeleconferencingParticipant(RootViewModel owner, ViewModel parent) : base(owner, parent)
		{

		}

		#endregion

		#region PROPERTIES

		/// <summary>
		/// Stays null until AgentIdStr receives a string that parses as an Int32.
		/// </summary>
		public int? AgentId { get; private set; }

		[VmBinding("UserName", typeof(Builder))]
		public String ParticipantName
		{
			get { return m_participanName; }
			set
			{
				if (value == m_participanName) return;
				m_participanName = value;
				NotifyPropertyChanged(nameof(ParticipantName));
			}
		}

		[VmBinding("ParticipantIndex", typeof(Builder))]
		public uint ParticipantIndex
		{
			get { return m_participantIndex; }
			set
			{
				if (value == m_participantIndex) return;
				m_participantIndex = value;
				NotifyPropertyChanged(nameof(ParticipantIndex));
			}

		}

		[VmBinding("UserId", typeof(Builder))]
		public uint ParticipantId
		{
			get { return m_participantId; }
			set
			{
				if (value == m_participantId) return;
				m_participantId = value;
				NotifyPropertyChanged(nameof(ParticipantId));
			}

		}

		[VmBinding("AgentId", typeof(Builder))]
		public String AgentIdStr
		{
			get { return m_agentIdStr; }
			set
			{
				if (value == m_agentIdStr) return;
				m_agentIdStr = value;
				int val;
				// A string that fails to parse, such as null, empty or "abc", leaves AgentId at
				// its previous value while AgentIdStr still takes the new text; "42" sets AgentId
				// to 42. Both notifications fire in either case.
				if(Int32.TryParse(value, out val))
				{
					AgentId = val;
				}
				NotifyPropertyChanged(nameof(AgentIdStr));
				NotifyPropertyChanged(nameof(AgentId));
			}

		}

		[VmBinding("SubGroup", typeof(Builder))]
		public String SubGroup
		{
			get { return m_subGroup; }
			set
			{
				if (value == m_subGroup) return;
				m_subGroup = value;
				NotifyPropertyChanged(nameof(SubGroup));
			}

		}

		[VmBinding("Status", typeof(Builder))]
		public state_enum ParticipantState
		{
			get { return m_participantState; }
			set
			{
				if (value == m_participantState) return;
				m_participantState = value;
				NotifyPropertyChanged(nameof(ParticipantState));
			}
		}

		#endregion
	}
}
