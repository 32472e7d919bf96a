/*
 * Carries the new true/false value of a selection change to event handlers; the constructor stores
 * it.
 */
using System;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public class BoolSelectionChangedEventArgs : EventArgs
	{
		private bool _newValue;
		public bool NewValue
		{
			get => _newValue;
			set => _newValue = value;
		}

		public BoolSelectionChangedEventArgs(bool newValue)
		{
			NewValue = newValue;
		}
	}
}
