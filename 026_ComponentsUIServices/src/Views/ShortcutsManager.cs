/*
 * Defines attached properties that let any UIElement carry a shortcut parent provider, a shortcut
 * prefix and a flag for listing child providers automatically. Static accessors read and write
 * them and tolerate a null element. A helper collects the shortcut providers among a panel's
 * children. UserControl in this namespace stores its IShortcutProvider parent and prefix through
 * these accessors.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Views
{
	public class ShortcutsManager : UIElement
	{
		/// <summary>
		/// Defaults to null. GetParent also returns null for a null element or for a stored value
		/// that is not an IShortcutProvider.
		/// </summary>
		private static DependencyProperty ParentProperty = DependencyProperty.RegisterAttached("Parent", typeof(IShortcutProvider), typeof(ShortcutsManager), new PropertyMetadata(null));

		#region Setter / Getter for Parents

		/// <summary>
		/// Does nothing when element is null; the other setters here behave the same way.
		/// </summary>
		public static void SetParent(UIElement element, IShortcutProvider value)
		{
			if (element == null)
			{
				return;
			}
			else
			{
				element.SetValue(ParentProperty, value);
			}
		}

		public static IShortcutProvider GetParent(UIElement element)
		{
			if (element == null)
			{
				return null;
			}
			else
			{
				var value = element.GetValue(ParentProperty);
				if (value is IShortcutProvider)
				{
					return (IShortcutProvider)value;
				}
				else
				{
					return null;
				}
			}
		}

		#endregion Setter / Getter

		private static DependencyProperty PrefixProperty = DependencyProperty.RegisterAttached("Prefix", typeof(string), typeof(ShortcutsManager));

		#region Setter / Getter for Prefixes

		public static void SetPrefix(UIElement element, string value)
		{
			if (element == null)
			{
				return;
			}
			else
			{
				element.SetValue(PrefixProperty, value);
			}
		}

		public static string GetPrefix(UIElement element)
		{
			if (element == null)
			{
				return null;
			}
			else
			{
				var value = element.GetValue(PrefixProperty);
				if (value is string)
				{
					return (string)value;
				}
				else
				{
					return null;
				}
			}
		}

		#endregion Setter / Getter

		/// <summary>
		/// Defaults to true, but GetListChildrenAutomatically returns false for a null element.
		/// </summary>
		private static DependencyProperty ListChildrenAutomaticallyProperty = DependencyProperty.RegisterAttached("ListChildrenAutomatically", typeof(bool), typeof(ShortcutsManager), new PropertyMetadata(true));

		#region Setter / Getter for ListChildrenAutomatically

		public static void SetListChildrenAutomatically(UIElement element, bool value)
		{
			if (element == null)
			{
				return;
			}
			else
			{
				element.SetValue(ListChildrenAutomaticallyProperty, value);
			}
		}

		public static bool GetListChildrenAutomatically(UIElement element)
		{
			if (element == null)
			{
				return false;
			}
			else
			{
				var value = element.GetValue(ListChildrenAutomaticallyProperty);
				return value is bool && (bool)value;
			}
		}

		#endregion Setter / Getter

		/// <summary>
		/// Looks only at the panel's direct Children, keeping their order, and returns an empty
		/// array for a null panel. Providers nested deeper are not included.
		/// </summary>
		public static IShortcutProvider[] GetShortcutProviderChildren(Panel panel)
		{
			if (panel == null)
			{
				return new IShortcutProvider[0];
			}
			else
			{
				return panel.Children.Cast<UIElement>().Where(x => x is IShortcutProvider).Cast<IShortcutProvider>().ToArray();
			}
		}
	}
}
