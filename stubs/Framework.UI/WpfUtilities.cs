// Replacement for Framework.UI's type check (WpfUtilities.AreTypesConvertable), written from its callers.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Framework.UI
{
    public static class WpfUtilities
    {
        /// <summary>
        /// Makes a language's culture known to the interface (022's switcher window adds "ug");
        /// .NET knows the named cultures itself, so there is nothing to register here.
        /// </summary>
        public static void AddCulture(string cultureName)
        {
        }

        /// <summary>
        /// The parent (or owner) of a native window; IntPtr.Zero for a top-level window.
        /// </summary>
        public static IntPtr GetParent(IntPtr hwnd)
        {
            return NativeGetParent(hwnd);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetParent")]
        private static extern IntPtr NativeGetParent(IntPtr hwnd);

        /// <summary>Every logical descendant of parent that is a T, depth first (010's monitor menu).</summary>
        public static System.Collections.Generic.IEnumerable<T> FindLogicalChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject element)
                {
                    if (element is T match)
                        yield return match;
                    foreach (T descendant in FindLogicalChildren<T>(element))
                        yield return descendant;
                }
            }
        }

        /// <summary>
        /// True when a value of type <paramref name="from"/> can stand for type
        /// <paramref name="to"/>: the same or a derived type, or two number types (an int sent to a
        /// double shortcut, a long to an int one).
        /// </summary>
        public static bool AreTypesConvertable(Type to, Type from)
        {
            if (to == null || from == null)
            {
                return false;
            }
            return to.IsAssignableFrom(from) || (IsNumber(to) && IsNumber(from));
        }

        /// <summary>
        /// Gives the element the keyboard focus.
        /// </summary>
        public static void FocusElement(this UIElement element)
        {
            element.Focus();
            Keyboard.Focus(element);
        }

        /// <summary>
        /// The first descendant of the given type in the visual tree, depth first, or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The nearest ancestor of the given type in the visual tree, or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// Runs the action once, on the element's thread, after a frame has been rendered with the
        /// element loaded, shown on screen and measured (ActualWidth and screen positions valid).
        /// When that has not happened within the timeout, the action runs then if runOnTimeout is
        /// set, and never otherwise.
        /// </summary>
        public static void OnRenderComplete(this FrameworkElement element, Action action, TimeSpan timeout, bool runOnTimeout)
        {
            bool done = false;
            var timer = new System.Windows.Threading.DispatcherTimer(System.Windows.Threading.DispatcherPriority.Normal, element.Dispatcher) { Interval = timeout };
            EventHandler rendering = null;
            Action finish = () =>
            {
                if (done)
                {
                    return;
                }
                done = true;
                timer.Stop();
                CompositionTarget.Rendering -= rendering;
                action();
            };
            rendering = (sender, e) =>
            {
                if (element.IsLoaded && element.IsVisible && element.ActualWidth > 0 && PresentationSource.FromVisual(element) != null)
                {
                    CompositionTarget.Rendering -= rendering;
                    // ContextIdle comes after the frame that is being rendered now.
                    element.Dispatcher.BeginInvoke(finish, System.Windows.Threading.DispatcherPriority.ContextIdle);
                }
            };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                CompositionTarget.Rendering -= rendering;
                if (runOnTimeout)
                {
                    finish();
                }
                else
                {
                    done = true;
                }
            };
            CompositionTarget.Rendering += rendering;
            timer.Start();
        }

        private static bool IsNumber(Type type)
        {
            return (type.IsPrimitive && type != typeof(bool) && type != typeof(char) && type != typeof(IntPtr) && type != typeof(UIntPtr)) || type == typeof(decimal);
        }

        /// <summary>
        /// Every visual descendant of the type, depth first.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    yield return match;
                foreach (T descendant in FindVisualChildren<T>(child))
                    yield return descendant;
            }
        }
    }
}
