/*
 * Carries a changed format setting as a name and a string value, both read-only.
 */
using System;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public class FormatChangedEventArgs : EventArgs
	{
		public FormatChangedEventArgs(string name, string value)
		{
			Name = name;
			Value = value;
		}

		public string Name { get; private set; }
		public string Value { get; private set; }
	}
}
