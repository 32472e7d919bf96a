// Replacement for Components.UI.Controls' PopupCloser, written from its callers.
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Components.UI.Controls
{
    public static class PopupCloser
    {
        /// <summary>
        /// Closes every open popup that closes when clicked away from (StaysOpen false); true when
        /// one was closed (022's Escape key).
        /// </summary>
        public static bool CloseAllClickAwayPopups()
        {
            bool closed = false;
            foreach (PresentationSource source in PresentationSource.CurrentSources.OfType<PresentationSource>().ToList())
            {
                Popup popup = FindPopup(source.RootVisual);
                if (popup != null && popup.IsOpen && !popup.StaysOpen)
                {
                    popup.IsOpen = false;
                    closed = true;
                }
            }
            return closed;
        }

        /// <summary>
        /// The popup whose content is at or below the element (an open popup's window holds its
        /// content), or null.
        /// </summary>
        private static Popup FindPopup(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }
            if (element is FrameworkElement frameworkElement && frameworkElement.Parent is Popup popup)
            {
                return popup;
            }
            if (!(element is Visual))
            {
                return null;
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                Popup found = FindPopup(VisualTreeHelper.GetChild(element, i));
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
