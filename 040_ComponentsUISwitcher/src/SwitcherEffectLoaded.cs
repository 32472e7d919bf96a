/*
 * Event data naming an effect path and its Switcher.eSwitcherCache value.
 */
using System;

namespace Components.UI.Switcher
{
	public class SwitcherEffectLoaded : EventArgs
	{
		public string strEFXPath;
		public Switcher.eSwitcherCache eSC;
	}
}
