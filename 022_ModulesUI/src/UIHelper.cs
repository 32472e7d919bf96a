/*
 * Helpers for WPF logical trees, toggle-button groups and display-mode lists. The tree helpers
 * walk children recursively or parents upward and pass matches to a callback. SetTglBtnInGroup
 * checks the default button, then calls UnTglRemainingInList, which checks matches and unchecks
 * every other listed button. DisplayHelper fetches displays by index, merges their modes by
 * resolution, and fills a combo with labelled modes, preselecting the current one.
 */
using Components.UI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Framework.UI.Graphics;


namespace Modules.UI
{
    public static class UIHelper
    {
        public static void FindAllCntrlsOfTypeTAndDoAction<T>(object obj, Action<T> action) where T : DependencyObject
        {
            // Children that are not DependencyObjects, such as text, end the recursion here.
            if (!(obj is DependencyObject)) return;

            // Depth-first: each match is handled before its own descendants, and the starting
            // object itself is never passed to the action.
            foreach (object o in LogicalTreeHelper.GetChildren(obj as DependencyObject))
            {
                if (o is T)
                {
                    action(o as T);
                }
                FindAllCntrlsOfTypeTAndDoAction<T>(o, action);
            }
        }

        public static void FindSpecificParentAndDoAction<T>(FrameworkElement obj, Action<T> action) where T : DependencyObject
        {
            DependencyObject parent = obj.Parent;
            if (parent == null)
                return;

            // Walks up the logical tree and stops at the nearest ancestor of type T. If the root
            // is reached without one, nothing happens.
            do
            {
                parent = LogicalTreeHelper.GetParent(parent);
            } while (parent != null && !(parent is T));

            if (parent is T)
                action(parent as T);
        }

        public static Window GetTopParent(FrameworkElement obj)
        {
            DependencyObject parent = obj.Parent;

            // Matches only a parent whose direct base class is Window, that is, a class derived
            // straight from Window.
            while (parent.GetType().BaseType != typeof(Window))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }

            return parent as Window;
        }

        public static void UnTglRemainingInList<T>(this List<string> lst, T frameEle, string strDefaultTglBtn, bool bUseTglBtnName) where T : FrameworkElement
        {
            lst.ForEach((tbName) =>
            {
                ToggleButton tglBtn = frameEle.FindName(tbName) as ToggleButton;
                if (tglBtn != null)
                {
                    // Compares the list entry when bUseTglBtnName is true, otherwise the button's
                    // Tag string. The matching button is checked and every other listed button is
                    // unchecked; names that do not resolve to a ToggleButton are skipped.
                    if ((bUseTglBtnName && string.CompareOrdinal(tbName, strDefaultTglBtn) != 0) ||
                        (!bUseTglBtnName && string.CompareOrdinal(tglBtn.Tag as string, strDefaultTglBtn) != 0))
                    {
                        tglBtn.IsChecked = false;
                    }
                    else tglBtn.IsChecked = true;
                }
            });
        }

        public static void SetTglBtnInGroup<T>(this List<string> lst, T frameEle, string strDefaultTglBtn, bool bUseTglBtnName) where T : FrameworkElement
        {
            lst.ForEach((tbName) =>
            {
                ToggleButton tglBtn = frameEle.FindName(tbName) as ToggleButton;
                if (tglBtn != null)
                {
                    // This pass compares the button's Name rather than the list entry and only
                    // checks matches; the call below then unchecks the rest.
                    if ((bUseTglBtnName && string.CompareOrdinal(tglBtn.Name, strDefaultTglBtn) == 0) ||
                        (!bUseTglBtnName && string.CompareOrdinal(tglBtn.Tag as string, strDefaultTglBtn) == 0))
                    {
                        tglBtn.IsChecked = true;
                    }
                }
            });

            lst.UnTglRemainingInList<T>(frameEle, strDefaultTglBtn, bUseTglBtnName);
        }
    }

    public class DisplayHelper
    {
        /// <summary>
        /// Maps a mode's ratio to its display label, so 8:5 is shown as 16:10; other ratios get no
        /// label.
        /// </summary>
        private static Dictionary<string, string> DefinedAspectRatios = new Dictionary<string, string>()
        {
            { "4:3", "4:3" },
            { "8:5", "16:10" },
            { "16:9", "16:9" }
        };

        public static Display GetDisplay(int displayIndex)
        {
            // Returns null for an index outside the attached displays, so callers must handle a
            // missing display.
            if ((displayIndex < 0) || (displayIndex >= DisplayManager.AttachedDisplayCount))
            {
                return null;
            }

            return DisplayManager.AttachedDisplays[displayIndex];
        }

        public static Display GetActiveDisplay(int displayIndex)
        {
            if ((displayIndex < 0) || (displayIndex >= DisplayManager.ActiveDisplayCount))
            {
                return null;
            }

            return DisplayManager.ActiveDisplays[displayIndex];
        }

        public static DisplayMode[] GetDisplayModes(int displayIndex)
        {
            return GetDisplayModes(GetDisplay(displayIndex));
        }

        public static DisplayMode[] GetDisplayModes(Display display)
        {
            if ((display == null) || (display.SupportedDisplayModes == null))
            {
                return new DisplayMode[0];
            }

            // Keeps the first mode of each width-height pair, so 1920x1080 listed at several rates
            // or ratios appears once.
            return display.SupportedDisplayModes
                .GroupBy(x => $"{x.Width}x{x.Height}")
                .Where(x => x.Count() > 0)
                .Select(x => x.FirstOrDefault())
                .ToArray();
        }

        public static string GetDisplayName(DisplayMode displayMode)
        {
            if (displayMode == null)
            {
                return string.Empty;
            }

            // For example, 1920x1200 at ratio 8:5 yields "1920x1200, 16:10", and 1280x1024 at 5:4
            // yields just "1280x1024".
            string aspectRatio = $"{displayMode.AspectRatioX}:{displayMode.AspectRatioY}";
            return $"{displayMode.Width}x{displayMode.Height}{(DefinedAspectRatios.ContainsKey(aspectRatio) ? $", {DefinedAspectRatios[aspectRatio]}" : string.Empty)}";
        }

        public static void FillHierarchicalComboWithDisplayMode(HierarchicalCombo combo, int displayIndex)
        {
            FillHierarchicalComboWithDisplayMode(combo, GetDisplay(displayIndex));
        }

        public static void FillHierarchicalComboWithDisplayMode(HierarchicalCombo combo, Display display)
        {
            if (combo == null)
            {
                return;
            }

            // Cleared first so that a repeated fill does not accumulate items.
            combo.Clear();
            try
            {
                if (display == null)
                {
                    return;
                }

                DisplayMode[] displayModes = GetDisplayModes(display);
                foreach (DisplayMode displayModesItem in displayModes)
                {
                    var menuItem = combo.AddMenuItem(GetDisplayName(displayModesItem), displayModesItem);
                    // A mode is preselected when its width, height and aspect ratio match the
                    // current mode. Because modes were merged by resolution, the kept mode's ratio
                    // must match for any item to be selected.
                    if (displayModesItem.Width == display.CurrentDisplayMode.Width &&
                        displayModesItem.Height == display.CurrentDisplayMode.Height &&
                        displayModesItem.AspectRatio == display.CurrentDisplayMode.AspectRatio)
                    {
                        menuItem.IsChecked = true;
                        combo.SelectedItem = menuItem;
                    }
                }

                combo.IsEnabled = (combo.Items.Length > 0);
            }
            finally
            {
                // Runs on every exit, including the early return for a null display, so an empty
                // combo always shows a selected "No monitor" entry.
                if (combo.Items.Length < 1)
                {
                    var noMonitor = combo.AddMenuItem("No monitor");
                    combo.SelectedItem = noMonitor;
                }
            }
        }
    }
}
