// Replacement for Components.UI.Controls' PopupHelper (the popups it follows), written from its callers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// Follows the popups marked with Attach: while one is open IsPopupOpened is true, and each
    /// window's actions (by its key) run when a followed popup opens and when it closes.
    /// </summary>
    public static class PopupHelper
    {
        private static int ms_openCount;

        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(bool), typeof(PopupHelper), new PropertyMetadata(false, OnAttachChanged));

        public static void SetAttach(Popup popup, bool value)
        {
            popup.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(Popup popup)
        {
            return (bool)popup.GetValue(AttachProperty);
        }

        /// <summary>
        /// What each window (by its key) asks to be done when a followed popup opens, and when it
        /// closes (with whether the mouse closed it: not known here, so false).
        /// </summary>
        public static readonly Dictionary<int, Action<Popup>> ListOfActions2PerformWhenIsOpened = new Dictionary<int, Action<Popup>>();
        public static readonly Dictionary<int, Action<Popup, bool>> ListOfActions2PerformWhenIsClosed = new Dictionary<int, Action<Popup, bool>>();

        /// <summary>
        /// True while a followed popup is open.
        /// </summary>
        public static bool IsPopupOpened
        {
            get { return ms_openCount > 0; }
        }

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Popup popup = d as Popup;
            if (popup == null)
            {
                return;
            }

            popup.Opened -= OnPopupOpened;
            popup.Closed -= OnPopupClosed;
            if ((bool)e.NewValue)
            {
                popup.Opened += OnPopupOpened;
                popup.Closed += OnPopupClosed;
            }
        }

        private static void OnPopupOpened(object sender, EventArgs e)
        {
            ms_openCount++;
            foreach (Action<Popup> action in new List<Action<Popup>>(ListOfActions2PerformWhenIsOpened.Values))
            {
                action((Popup)sender);
            }
        }

        private static void OnPopupClosed(object sender, EventArgs e)
        {
            ms_openCount = Math.Max(0, ms_openCount - 1);
            foreach (Action<Popup, bool> action in new List<Action<Popup, bool>>(ListOfActions2PerformWhenIsClosed.Values))
            {
                action((Popup)sender, false);
            }
        }
    }
}
