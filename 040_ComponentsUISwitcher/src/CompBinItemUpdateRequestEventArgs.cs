using System;

namespace Components.UI.Switcher
{	
	/// <summary>
	/// args to send to event that CDI has been updated and needs update in comp bin(us)
	/// </summary>
	public class CompBinItemUpdateRequestEventArgs : EventArgs {
		/// <summary>
		/// Set once in the constructor; the reference is never changed here.
		/// </summary>
		public readonly CompDataItem cdi;
		public CompBinItemUpdateRequestEventArgs(CompDataItem CDI ) {
			cdi = CDI;
		}
	}
}
