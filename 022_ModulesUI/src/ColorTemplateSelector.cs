/*
 * Picks the data template for a colour picker item by looking up one of two named resources: one
 * when the item's ContentPresenter sits directly inside a ComboBox, the other in every other case.
 */
using Framework.UI.Localization;
using System.Windows;
using System.Windows.Controls;

namespace Modules.UI
{
    public class ColorTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The container is cast without a check, so any container that is not a
            // ContentPresenter throws InvalidCastException, and FindResource throws if the named
            // template cannot be found up the resource tree.
            var itemType = (ContentPresenter)container;
            if (itemType.TemplatedParent is ComboBox)
            {
                return (DataTemplate)itemType.FindResource("ColorPickerComboBoxItemTemplate");
            }

            return (DataTemplate)itemType.FindResource("ColorPickerComboBoxPanelItemTemplate");
        }
    }
}
