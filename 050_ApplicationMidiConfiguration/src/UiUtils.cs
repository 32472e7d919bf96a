/*
 * Static WPF helpers walk the logical and visual trees and manage Popup and ToggleButton state.
 * The single-argument tree searches forward to wider overloads with null for the extra arguments.
 * CloseParentPopup uses the logical search to find and close the popup holding an element. The
 * popup and toggle helpers work on bindings between a ToggleButton and its Popup, and
 * GetTemplateChild looks up named parts of an applied control template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Modules2.Replay.WPF
{
    public static partial class UiUtils
    {
        ///==============================================================================
        public static T GetLogicalParent<T>(DependencyObject current) where T : System.Windows.DependencyObject
        {
            return GetLogicalParent<T>(current, null);
        }

        ///==============================================================================
        public static T GetLogicalChild<T>(DependencyObject current) where T : System.Windows.DependencyObject
        {
            return GetLogicalChild<T>(current, null);
        }

        ///==============================================================================
        public static T GetVisualParent<T>(DependencyObject current) where T : System.Windows.DependencyObject
        {
            return GetVisualParent<T>(current, null, null);
        }
        ///==============================================================================
        public static T GetVisualParent<T>(DependencyObject current, DependencyObject root) where T : System.Windows.DependencyObject
        {
            return GetVisualParent<T>(current, root, null);
        }

        ///==============================================================================
        public static T GetVisualChild<T>(DependencyObject current) where T : System.Windows.DependencyObject
        {
            return GetVisualChild<T>(current, null);
        }

        ///==============================================================================
        public static void CloseParentPopup<T>(T element) where T : System.Windows.DependencyObject
        {
            if (element == null)
            {
                return;
            }
            // A null result, meaning no Popup was found, ends the call without error.
            Popup parent = UiUtils.GetLogicalParent<Popup>(element);
            if (parent == null)
            {
                return;
            }
            parent.IsOpen = false;
        }

        ///==============================================================================
        public static void UnbindPopupToToggleButton(ToggleButton button, Popup popup)
        {
            if (button == null || popup == null)
            {
                return;
            }
            // Only a binding whose Source is exactly this popup is cleared; bindings set through
            // ElementName or RelativeSource have a null Source and are left in place.
            Binding binding = BindingOperations.GetBinding(button, UIElement.IsHitTestVisibleProperty);
            if (binding != null && binding.Source == popup)
            {
                BindingOperations.ClearBinding(button, UIElement.IsHitTestVisibleProperty);
            }
            // The same check in the other direction removes the popup's IsOpen binding only when
            // its Source is this button.
            binding = BindingOperations.GetBinding(popup, Popup.IsOpenProperty);
            if (binding != null && binding.Source == button)
            {
                BindingOperations.ClearBinding(popup, Popup.IsOpenProperty);
            }
        }

        ///==============================================================================
        public static void CancelBoundUntoggle(ToggleButton button)
        {
            if (button == null)
            {
                return;
            }
            BindingExpression expression = button.GetBindingExpression(ToggleButton.IsCheckedProperty);
            if (expression == null)
            {
                return;
            }
            // Re-reading the source pushes its current value back onto IsChecked, so a click the
            // source did not take is undone on screen.
            expression.UpdateTarget();
        }

        ///==============================================================================
        public static T GetTemplateChild<T>(Control control, string name) where T : class
        {
            // Before a template is set, the method returns null for reference types instead of
            // searching.
            if (control.Template == null)
            {
                return default;
            }

            // FindName searches the template's namescope for this control, and a missing part or
            // one of another type yields null.
            return control.Template.FindName(name, control) as T;
        }
    }
}
