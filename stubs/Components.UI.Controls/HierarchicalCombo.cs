// Stand-in for Components.UI.Controls' HierarchicalCombo: the product's shared WPF controls are not here.
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A combo whose choices are menu items, grouped under category items.
    /// </summary>
    public class HierarchicalCombo : ComboBox
    {
        public MenuItem AddCategory(string title)
        {
            var category = new MenuItem { Header = title };
            Items.Add(category);
            return category;
        }

        public void AddSeperator()
        {
            Items.Add(new Separator());
        }

        /// <summary>
        /// Adds the item under the category, or at the top level when the category is null; the
        /// value is kept in the item's Tag.
        /// </summary>
        public MenuItem AddMenuItem(string title, MenuItem category, ColorPack colorPack, object value)
        {
            var item = new MenuItem { Header = title, Tag = value };
            if (colorPack != null)
            {
                item.Header = new ColorGroupItem { DataContext = colorPack };
            }
            if (category != null)
            {
                category.Items.Add(item);
            }
            else
            {
                Items.Add(item);
            }
            return item;
        }
    }
}
