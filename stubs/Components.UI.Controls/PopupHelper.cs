// Stand-in for Components.UI.Controls' PopupHelper: the product's shared popup handling is not here.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Components.UI.Controls
{
    /// <summary>
    /// Marks popups that the product's popup handling follows; the stand-in only keeps the mark.
    /// </summary>
    public static class PopupHelper
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(bool), typeof(PopupHelper), new PropertyMetadata(false));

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
        /// closes (with whether the mouse closed it). The stand-in follows no popup, so none runs.
        /// </summary>
        public static readonly Dictionary<int, Action<Popup>> ListOfActions2PerformWhenIsOpened = new Dictionary<int, Action<Popup>>();
        public static readonly Dictionary<int, Action<Popup, bool>> ListOfActions2PerformWhenIsClosed = new Dictionary<int, Action<Popup, bool>>();
    }
}
