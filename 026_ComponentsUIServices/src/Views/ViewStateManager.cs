/*
 * Follows the ShortcutsManager pattern for view state. Attached properties give any UIElement a
 * parent IViewStateRequester and a name, read and written through static accessors that tolerate a
 * null element. A helper picks out the IViewStateRequester items among a panel's children.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Views
{
	public class ViewStateManager : UIElement
	{
		/// <summary>
		/// Registered with ViewStateManager as owner type, so it is a separate property from the
		/// Parent registered by ShortcutsManager. GetParent returns null for a null element or for
		/// a value of another type.
		/// </summary>
		private static DependencyProperty ParentProperty = DependencyProperty.RegisterAttached("Parent", typeof(IViewStateRequester), typeof(ViewStateManager), new PropertyMetadata(null));

		#region Setter / Getter for Parents

		public static void SetParent(UIElement element, IViewStateRequester value)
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

		public static IViewStateRequester GetParent(UIElement element)
		{
			if (element == null)
			{
				return null;
			}
			else
			{
				var value = element.GetValue(ParentProperty);
				if (value is IViewStateRequester)
				{
					return (IViewStateRequester)value;
				}
				else
				{
					return null;
				}
			}
		}

		#endregion Setter / Getter

		private static DependencyProperty NameProperty = DependencyProperty.RegisterAttached("Name", typeof(string), typeof(ViewStateManager));

		#region Setter / Getter for Names

		public static string GetName(UIElement element)
		{
			if (element == null)
			{
				return null;
			}
			else
			{
				var value = element.GetValue(NameProperty);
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

		public static void SetName(UIElement element, string value)
		{
			if (element == null)
			{
				return;
			}
			else
			{
				element.SetValue(NameProperty, value);
			}
		}

		#endregion Setter / Getter

		/// <summary>
		/// Returns the panel's direct children that implement IViewStateRequester, in their order,
		/// or an empty array for a null panel.
		/// </summary>
		public static IViewStateRequester[] GetShortcutProviderChildren(Panel panel)
		{
			if (panel == null)
			{
				return new IViewStateRequester[0];
			}
			else
			{
				return panel.Children.Cast<UIElement>().Where(x => x is IViewStateRequester).Cast<IViewStateRequester>().ToArray();
			}
		}
	}
}
