/*
 * Carries the newly selected PluginChannel to event handlers; the value is set once by the
 * constructor.
 */
using System;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public class ChannelSelectionChangedEventArgs : EventArgs
	{
		private PluginChannel _newValue;
		public PluginChannel NewValue
		{
			get => _newValue;
			set => _newValue = value;
		}

		public ChannelSelectionChangedEventArgs(PluginChannel newValue)
		{
			NewValue = newValue;
		}
	}
}
