/*
 * Finds a named element by searching a WPF visual tree depth first.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace NdiToDante
{
    public class WpfUtilities
    {
        public static FrameworkElement GetControlByName(DependencyObject parent, string name)
        {
            // Each child's whole subtree is searched before the next sibling; children that are
            // not FrameworkElements are skipped together with their subtrees.
            int childrenCt = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCt; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;

                if (child != null)
                {
                    if (child.Name == name)
                    {
                        return child;
                    }
                    else
                    {
                        FrameworkElement subChild = GetControlByName(child, name);
                        if (subChild != null)
                        {
                            return subChild;
                        }
                    }
                }
            }
            // Returns null when no descendant carries the name; the parent itself is never
            // checked.
            return null;
        }
    }
}
