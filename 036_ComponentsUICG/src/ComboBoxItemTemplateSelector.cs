using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.CG {
	/// <summary>
	/// Enables different data templates to be applied within Expression Dynamic controls, differentiating the
	/// display of the items when they are shown in the drop down component, and when they are the currently
	/// selected item in the component. Use the ComboBoxItemTemplateSelector gives you the ability that you
	/// want a different display when you are currently selected object and already in the drop down list.
	/// This is a common design pattern.
	/// </summary>
	public class ComboBoxItemTemplateSelector : DataTemplateSelector {
		/// <summary>
		/// DataTemplate used for SelectedItem display.
		/// </summary>
		public DataTemplate SelectedTemplate { get; set; }
		
		/// <summary>
		/// DataTemplate used for DropDownItems.
		/// </summary>
		public DataTemplate DropDownTemplate { get; set; }

		/// <summary>
		/// Overrides the base SelectTemplate method, and provides the ability to specify
		/// different templates.
		/// </summary>
		/// <param name="item"></param>
		/// <param name="container"></param>
		/// <returns>DataTemplate used for the content when it is selected.</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container) {
			// Crawl the visual tree looking for the ComboBoxItem, and set
			// the appropriate DataTemplate accordingly.
			while (container != null) {
				// Starts from the parent, so the container itself is never tested; every ancestor
				// up to the visual root is checked until GetParent returns null.
				container = VisualTreeHelper.GetParent(container);

				if (container is not ComboBoxItem)
					continue;

				// Any ComboBoxItem ancestor means the item is being drawn inside the drop-down
				// list.
				return DropDownTemplate;
			}

			// No ComboBoxItem up to the root means the item is drawn as the closed box's selected
			// item.
			return SelectedTemplate;
		}
	}
}
