/*
 * Carries the newly selected SelectableItem to event handlers; the constructor stores the value
 * given to it.
 */
using System;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public class SelectableItemChangedEventArgs : EventArgs
	{
		private Items.SelectableItem _newValue;
		public Items.SelectableItem NewValue
		{
			get => _newValue;
			set => _newValue = value;
		}

		public SelectableItemChangedEventArgs(Items.SelectableItem newValue)
		{
			NewValue = newValue;
		}
	}
}
