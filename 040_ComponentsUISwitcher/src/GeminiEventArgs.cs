using System;

namespace Components.UI.Switcher
{
	/// <summary>
	/// Gemini specific message.  It allows us to send a status message to UI to indicate
	/// if the Gemini is connected.
	/// </summary>
	public class GeminiEventArgs : EventArgs
	{
		/// <summary>
		/// Only two states: not connected (None) or Connected.
		/// </summary>
		public enum Geminis
		{
			None,
			Connected,
			// The names 022's and 027's Gemini handlers use for Connected.
			Gemini = Connected,
			Gemini_1 = Connected,
			GEMINI_1 = Connected
		} 
		public readonly Geminis GeminiConnected;
		public GeminiEventArgs(Geminis g)
		{
			GeminiConnected = g;
		}
	}
}
