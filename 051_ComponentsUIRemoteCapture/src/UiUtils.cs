using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// Helpers of the remote-capture windows: element tree searches, popups tied to their toggle
    /// buttons, preview sizing to the switcher's aspect ratio, and folders shared on the network.
    /// </summary>
    public static class UiUtils
    {
        /// <summary>
        /// The nearest visual ancestor of type T, or null.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject current) where T : DependencyObject
        {
            DependencyObject parent = current == null ? null : GetParent(current);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first visual descendant of type T (breadth first), or null.
        /// </summary>
        public static T GetVisualChild<T>(this DependencyObject current) where T : DependencyObject
        {
            if (current == null)
            {
                return null;
            }

            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(current);
            while (queue.Count > 0)
            {
                DependencyObject element = queue.Dequeue();
                int count = (element is Visual || element is System.Windows.Media.Media3D.Visual3D) ? VisualTreeHelper.GetChildrenCount(element) : 0;
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(element, i);
                    if (child is T)
                    {
                        return (T)child;
                    }
                    queue.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// The element of type T under the point (in the reference's coordinates): the element hit
        /// or its nearest ancestor of that type, or null.
        /// </summary>
        public static T GetVisualParentFromPoint<T>(this UIElement reference, Point point) where T : DependencyObject
        {
            DependencyObject hit = reference.InputHitTest(point) as DependencyObject;
            return hit as T ?? hit.GetVisualParent<T>();
        }

        /// <summary>
        /// Ties the popup's IsOpen to the button's IsChecked, both ways, and places the popup at the
        /// button when it has no place; while the popup is open the button takes no clicks, so the
        /// click that closes the popup does not open it again.
        /// </summary>
        public static void BindPopupToToggleButton(this ToggleButton button, Popup popup)
        {
            if (button == null || popup == null)
            {
                return;
            }

            if (popup.PlacementTarget == null)
            {
                popup.PlacementTarget = button;
            }

            popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = button, Mode = BindingMode.TwoWay });
            button.SetBinding(UIElement.IsHitTestVisibleProperty, new Binding("IsOpen") { Source = popup, Mode = BindingMode.OneWay, Converter = new NegationConverter() });
        }

        /// <summary>
        /// Undoes BindPopupToToggleButton for the pair.
        /// </summary>
        public static void UnbindPopupToToggleButton(this ToggleButton button, Popup popup)
        {
            if (button == null || popup == null)
            {
                return;
            }

            BindingOperations.ClearBinding(button, UIElement.IsHitTestVisibleProperty);
            BindingOperations.ClearBinding(popup, Popup.IsOpenProperty);
            popup.PlacementTarget = null;
        }

        /// <summary>
        /// Closes the popup that holds the element, if any.
        /// </summary>
        public static void CloseParentPopup<T>(this T element) where T : DependencyObject
        {
            DependencyObject parent = element;
            while (parent != null && !(parent is Popup))
            {
                parent = LogicalTreeHelper.GetParent(parent) ?? (parent is Visual ? VisualTreeHelper.GetParent(parent) : null);
            }

            if (parent is Popup popup)
            {
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// The largest size within the given one with the switcher's aspect ratio (16:9 when the
        /// session gives none), or square; 1000x1000 at 16:9 gives 1000x562.5.
        /// </summary>
        public static Size ConstraintSize(Size size, bool constraintToSquare)
        {
            double aspectRatio = Components.UI.Config.SwitcherProperties.PropertiesSet ? Components.UI.Config.SwitcherProperties.AspectRatioDouble : 0.0;
            if (aspectRatio <= 0.0)
            {
                aspectRatio = 16.0 / 9.0;
            }
            if (constraintToSquare)
            {
                aspectRatio = 1.0;
            }

            Size result = size;
            if (result.Height > result.Width / aspectRatio)
            {
                result.Height = result.Width / aspectRatio;
            }
            else if (result.Width > result.Height * aspectRatio)
            {
                result.Width = result.Height * aspectRatio;
            }
            return result;
        }

        /// <summary>
        /// Shares the folder on the network under the name, with full access for everyone (Windows'
        /// "net share"); a folder that does not exist is made first.
        /// </summary>
        public static void SharePath(string path, string shareName)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(shareName) || path.Contains('"') || shareName.Contains('"'))
            {
                return;
            }

            string folder = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            Directory.CreateDirectory(folder);
            RunNetShare(string.Format("share \"{0}\"=\"{1}\" /Grant:Everyone,Full /unlimited", shareName, folder));
        }

        /// <summary>
        /// Stops sharing the folder shared under the name.
        /// </summary>
        public static void UnshareSharePath(string shareName)
        {
            if (string.IsNullOrEmpty(shareName) || shareName.Contains('"'))
            {
                return;
            }

            RunNetShare(string.Format("share \"{0}\" /delete /y", shareName));
        }

        private static void RunNetShare(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("net.exe", arguments) { UseShellExecute = false, CreateNoWindow = true }))
            {
                process.WaitForExit(5000);
            }
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            return (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                ? VisualTreeHelper.GetParent(element)
                : LogicalTreeHelper.GetParent(element);
        }

        private class NegationConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return !(value is bool && (bool)value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return !(value is bool && (bool)value);
            }
        }
    }
}
