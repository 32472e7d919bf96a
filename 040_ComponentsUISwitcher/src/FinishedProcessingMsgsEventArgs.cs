/*
 * Read-only event data that carries the ProcessSourceChanges.xml_direction for which message
 * processing finished.
 */
using System;

namespace Components.UI.Switcher
{
	public class FinishedProcessingMsgsEventArgs : EventArgs
	{
		public readonly ProcessSourceChanges.xml_direction Direction;
		public FinishedProcessingMsgsEventArgs(ProcessSourceChanges.xml_direction direction)
		{
			Direction = direction;
		}
	}
}
