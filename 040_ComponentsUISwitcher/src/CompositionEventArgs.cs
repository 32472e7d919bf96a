using System;
using System.Windows.Media.Effects;
using System.Windows;
using Components.UI.Switcher.Interfaces;

namespace Components.UI.Switcher
{
	/// <summary>
	/// arguments with CG specific events
	/// </summary>
	public class CompositionEventArgs : EventArgs
	{
		public enum CompositionAction
		{
			None,
			Start,
			Abort,
			AutoStarted,
			AutoComplete,
			Finished
		};

		public readonly CompositionAction FXTransPreviewAction;
		/// <summary>
		/// For an fxtrans event true means the preview side, not program.
		/// </summary>
		public readonly bool IsMain; // for fxtrans this means preview not program
		public readonly int SimInpNumber;
		/// <summary>
		/// The three values are stored as given, with no checks.
		/// </summary>
		public CompositionEventArgs( CompositionAction fxtransAction, bool isMain, int siminpnum )
		{
			this.FXTransPreviewAction = fxtransAction;
			this.IsMain = isMain;
			this.SimInpNumber = siminpnum;
		}
	}
}
