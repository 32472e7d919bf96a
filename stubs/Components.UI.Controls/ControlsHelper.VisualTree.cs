// Replacement for Components.UI.Controls' element tree helpers (ControlsHelper), written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Components.UI.Controls
{
    public static partial class ControlsHelper
    {
        /// <summary>
        /// Runs the action on the nearest ancestor of type T, going up through logical parents and
        /// templated parents (then visual parents); nothing runs when there is none.
        /// </summary>
        public static void FindSpecificParentOrTemplatedParentAndDoAction<T>(this FrameworkElement element, Action<T> action) where T : class
        {
            T parent = FindAncestor<T>(element, true, null);
            if (parent != null)
            {
                action(parent);
            }
        }

        /// <summary>
        /// As FindSpecificParentOrTemplatedParentAndDoAction, going up the visual tree first.
        /// </summary>
        public static void FindSpecificParentOrTemplatedParentUsingVisualTreeAndDoAction<T>(this FrameworkElement element, Action<T> action) where T : class
        {
            T parent = FindAncestor<T>(element, false, null);
            if (parent != null)
            {
                action(parent);
            }
        }

        public static void FindSpecificParentAndDoAction<T>(this DependencyObject element, Action<T> action) where T : class
        {
            T parent = FindAncestor<T>(element, false, null);
            if (parent != null)
            {
                action(parent);
            }
        }

        /// <summary>
        /// Runs the action on the nearest ancestor of type T whose name is <paramref name="name"/>.
        /// </summary>
        public static void FindSpecificParentByNameAndDoAction<T>(this DependencyObject element, string name, Action<T> action) where T : class
        {
            T parent = FindAncestor<T>(element, false, name);
            if (parent != null)
            {
                action(parent);
            }
        }

        /// <summary>
        /// The top of the element's tree: the last ancestor reached through visual parents (then
        /// logical parents), which is the window or the popup's root; the element itself when it
        /// has no parent.
        /// </summary>
        public static DependencyObject FindVisualRoot(DependencyObject element)
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual || current is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(current) : null;
                if (parent == null)
                {
                    parent = LogicalTreeHelper.GetParent(current);
                }
                if (parent == null)
                {
                    return current;
                }
                current = parent;
            }
            return null;
        }

        /// <summary>
        /// The first element of type T named <paramref name="name"/> below the parent in the
        /// visual tree, or null.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string name) where T : class
        {
            if (parent == null)
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found && child is FrameworkElement element && element.Name == name)
                {
                    return found;
                }
                T below = FindChild<T>(child, name);
                if (below != null)
                {
                    return below;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the action on every element of type T below the parent in the visual tree, in
        /// tree order.
        /// </summary>
        public static void FindAllCntrlsOfTypeTAndDoAction<T>(this DependencyObject parent, Action<T> action) where T : class
        {
            if (parent == null)
            {
                return;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found)
                {
                    action(found);
                }
                FindAllCntrlsOfTypeTAndDoAction(child, action);
            }
        }

        /// <summary>
        /// The first element of type T below the element in the visual tree (the element itself
        /// when it is one), or null.
        /// </summary>
        public static T GetDescendantByType<T>(Visual element) where T : class
        {
            if (element == null)
            {
                return null;
            }
            if (element is T self)
            {
                return self;
            }
            if (element is FrameworkElement frameworkElement)
            {
                frameworkElement.ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                T found = GetDescendantByType<T>(VisualTreeHelper.GetChild(element, i) as Visual);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The first descendant of type T in the visual tree, searched level by level, or null.
        /// </summary>
        public static T GetFirstDescendantBreadthFirst<T>(this DependencyObject element) where T : class
        {
            Queue<DependencyObject> pending = new Queue<DependencyObject>();
            pending.Enqueue(element);
            while (pending.Count > 0)
            {
                DependencyObject current = pending.Dequeue();
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(current, i);
                    if (child is T found)
                    {
                        return found;
                    }
                    pending.Enqueue(child);
                }
            }
            return null;
        }

        /// <summary>
        /// Whether some of the element lies inside the container's bounds while both are shown.
        /// </summary>
        public static bool IsUserControlPartiallyVisible(FrameworkElement element, FrameworkElement container)
        {
            if (element == null || container == null || !element.IsVisible || !container.IsVisible || !container.IsAncestorOf(element))
            {
                return false;
            }
            Rect bounds = element.TransformToAncestor(container).TransformBounds(new Rect(0.0, 0.0, element.ActualWidth, element.ActualHeight));
            return new Rect(0.0, 0.0, container.ActualWidth, container.ActualHeight).IntersectsWith(bounds);
        }

        public static Window GetParentWindow(this FrameworkElement element)
        {
            return element == null ? null : Window.GetWindow(element);
        }

        private static T FindAncestor<T>(DependencyObject element, bool logicalFirst, string name) where T : class
        {
            DependencyObject current = element == null ? null : Parent(element, logicalFirst);
            while (current != null)
            {
                if (current is T found && (name == null || (current is FrameworkElement fe && fe.Name == name)))
                {
                    return found;
                }
                current = Parent(current, logicalFirst);
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject element, bool logicalFirst)
        {
            DependencyObject logical = (element as FrameworkElement)?.Parent ?? (element as FrameworkContentElement)?.Parent;
            DependencyObject templated = (element as FrameworkElement)?.TemplatedParent;
            DependencyObject visual = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return logicalFirst ? logical ?? templated ?? visual : visual ?? templated ?? logical;
        }

        /// <summary>
        /// The nearest ancestor of the type, through the visual tree and, where that ends (as in a
        /// popup), the logical tree; null when there is none.
        /// </summary>
        public static T FindSpecificParent<T>(this DependencyObject element) where T : class
        {
            return FindSpecificParent<T>(element, null);
        }

        /// <summary>
        /// The nearest ancestor of the type that the predicate accepts (any, when it is null).
        /// </summary>
        public static T FindSpecificParent<T>(this DependencyObject element, Func<T, bool> predicate) where T : class
        {
            DependencyObject current = element;
            while (current != null)
            {
                DependencyObject parent = current is Visual ? VisualTreeHelper.GetParent(current) : null;
                current = parent ?? LogicalTreeHelper.GetParent(current);
                if (current is T found && (predicate == null || predicate(found)))
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Every descendant of the type, depth first, each once: an element's visual children,
        /// then its logical children that are not among them (a tab's content, an element
        /// before its template is applied).
        /// </summary>
        public static List<T> FindAllChildren<T>(this DependencyObject parent) where T : class
        {
            var found = new List<T>();
            if (parent != null)
                CollectChildren(parent, found, new HashSet<DependencyObject> { parent });
            return found;
        }

        private static void CollectChildren<T>(DependencyObject parent, List<T> found, HashSet<DependencyObject> visited) where T : class
        {
            int count = parent is Visual ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            var children = Enumerable.Range(0, count).Select(i => VisualTreeHelper.GetChild(parent, i))
                .Concat(LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>()).ToList();
            foreach (DependencyObject child in children)
            {
                if (!visited.Add(child))
                    continue;
                if (child is T match)
                    found.Add(match);
                CollectChildren(child, found, visited);
            }
        }

        /// <summary>
        /// Every visual descendant of the type of an element; none for an object that is no
        /// element.
        /// </summary>
        public static List<T> FindAllChildren<T>(this object parent) where T : class
        {
            return FindAllChildren<T>(parent as DependencyObject);
        }

        /// <summary>
        /// The first visual descendant of the type, depth first; null when there is none.
        /// </summary>
        public static T FindDeepVisualChild<T>(DependencyObject parent) where T : class
        {
            if (parent == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindDeepVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Runs the action on the element itself when it is a T, else on its nearest ancestor of
        /// type T (as FindSpecificParentAndDoAction).
        /// </summary>
        public static void FindSpecificParentIncludingSelfAndDoAction<T>(this DependencyObject element, Action<T> action) where T : class
        {
            T found = element as T ?? FindAncestor<T>(element, false, null);
            if (found != null)
            {
                action(found);
            }
        }

        /// <summary>
        /// Runs the action on the nearest ancestor of type T named <paramref name="name"/>, going
        /// up through logical parents and templated parents (then visual parents).
        /// </summary>
        public static void FindSpecificParentOrTemplatedParentByNameAndDoAction<T>(this FrameworkElement element, string name, Action<T> action) where T : class
        {
            T parent = FindAncestor<T>(element, true, name);
            if (parent != null)
            {
                action(parent);
            }
        }

        /// <summary>
        /// A resource of the application's styles by key, or null when there is none of the type.
        /// </summary>
        public static T FindEntryOfTypeInZennoNiaStyles<T>(string key) where T : class
        {
            return Application.Current == null ? null : Application.Current.TryFindResource(key) as T;
        }
    }
}
