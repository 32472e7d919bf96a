/*
 * Dialog model carrying one message text, empty by default; Clone returns a new instance with the
 * same Message.
 */
using System;
using Framework.UI;

namespace Components.UI.RemoteStreaming.Controls
{
	public sealed class MessageBox : DialogModel
	{
		public string Message
		{
			get;
			set;
		}

		public MessageBox()
		{
			Message = String.Empty;
		}

		public override object Clone()
		{
			return new MessageBox { Message = Message };
		}
	}
}
