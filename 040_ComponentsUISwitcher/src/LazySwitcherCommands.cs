/*
 * Gives lazy, single-instance access to SwitcherCommands through the LazySingleton base.
 */
using Components.UI.Controls.Utilities;

namespace Components.UI.Switcher
{
	public class LazySwitcherCommands : LazySingleton<SwitcherCommands>
	{

	}
}
