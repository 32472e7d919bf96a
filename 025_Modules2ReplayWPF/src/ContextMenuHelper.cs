/*
 * Turns off AllowsTransparency on the Popup that hosts a ContextMenu whenever the Attach attached
 * property changes on that menu. To reach that Popup, the menu is briefly opened while collapsed
 * so its visual tree exists. The code then walks up to the topmost element, reads its logical
 * parent, and closes and re-shows the menu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Framework.UI;

namespace Modules2.Replay.WPF
{
	public static class ContextMenuHelper
	{
		public static bool GetAttach(DependencyObject obj)
		{
			return (bool)obj.GetValue(AttachProperty);
		}

		public static void SetAttach(DependencyObject obj, bool value)
		{
			obj.SetValue(AttachProperty, value);
		}

		public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached("Attach", typeof(bool), typeof(ContextMenuHelper), new UIPropertyMetadata(false, new PropertyChangedCallback(OnAttachChanged)));

		/// <summary>
		/// Runs on every change of Attach, true or false; for a target that is not a ContextMenu it
		/// passes null, and nothing happens.
		/// </summary>
		public static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			RemoveAllowsTransparencyFromContextMenu(d as ContextMenu);
		}

		public static void RemoveAllowsTransparencyFromContextMenu(ContextMenu menu)
		{
			Visual visual = menu;
			FrameworkElement frameworkElement = null;
			if (menu != null)
			{
				menu.Visibility = Visibility.Collapsed;
				menu.IsOpen = true;
			}
			// Leaves frameworkElement on the topmost FrameworkElement ancestor, whose logical
			// Parent is checked for the hosting Popup.
			while (visual != null)
			{
				frameworkElement = (visual as FrameworkElement);
				visual = (VisualTreeHelper.GetParent(visual) as Visual);
			}
			Popup popup = null;
			if (frameworkElement != null)
			{
				popup = (frameworkElement.Parent as Popup);
			}
			if (popup != null && popup.AllowsTransparency)
			{
				popup.AllowsTransparency = false;
			}
			if (menu != null)
			{
				menu.IsOpen = false;
				// Visibility is restored only after the menu is closed, through InvokeIfNecessary.
				NetUtilities.InvokeIfNecessary(delegate
				{
					menu.Visibility = Visibility.Visible;
				});
			}
		}
	}
}
