/*
 * Lets a DataGrid take a custom template for its select-all corner button through an attached
 * property. Setting the property outside design mode subscribes a handler to the grid's
 * LayoutUpdated event. After each layout pass, the handler searches the visual tree for the button
 * whose command is DataGrid.SelectAllCommand, applies the stored template, and unsubscribes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.Macros
{
    public static class DataGridAPs
    {
        public static readonly DependencyProperty SelectAllButtonTemplateProperty =
    DependencyProperty.RegisterAttached(
    "SelectAllButtonTemplate", typeof(ControlTemplate), typeof(DataGridAPs),
    new UIPropertyMetadata(null, new PropertyChangedCallback(OnSelectAllButtonTemplateChanged)));

        public static ControlTemplate GetSelectAllButtonTemplate(DataGrid obj)
        {
            return (ControlTemplate)obj.GetValue(SelectAllButtonTemplateProperty);
        }

        public static void SetSelectAllButtonTemplate(DataGrid obj, ControlTemplate value)
        {
            obj.SetValue(SelectAllButtonTemplateProperty, value);
        }

        private static void OnSelectAllButtonTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataGrid dataGrid = d as DataGrid;
            if (dataGrid == null)
                return;

            if (DesignerProperties.GetIsInDesignMode(dataGrid))
                return;

            // The variable is declared as null first so the anonymous delegate can refer to itself
            // when it unsubscribes.
            EventHandler handler = null;
            handler = delegate
            {
                DependencyObject parent = dataGrid;
                // The search follows only child index 0 at each level. It stops at a leaf or at
                // the select-all button.
                while (parent != null &&
                 (VisualTreeHelper.GetChildrenCount(parent) > 0) &&
                 !(parent is Button && ((Button)parent).Command == DataGrid.SelectAllCommand))
                {
                    parent = VisualTreeHelper.GetChild(parent, 0);
                }

                Button btn = parent as Button;
                // If the search ends on something other than the button, the handler stays
                // subscribed and tries again on the next layout pass.
                if (btn != null)
                {
                    ControlTemplate template = GetSelectAllButtonTemplate(dataGrid);
                    btn.Template = template;
                    dataGrid.LayoutUpdated -= handler;
                }
            };

            dataGrid.LayoutUpdated += handler;
        }
    }
}
