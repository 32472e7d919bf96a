/*
 * Declares two static routed commands that controls can bind to and handle.
 */
using System.Windows.Input;

namespace Components.UI.CG {
	public static class Commands {
		public static RoutedCommand TitleEditOpen = new();
		public static RoutedCommand TitleEditClose = new();
	}
}
