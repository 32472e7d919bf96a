// Stand-in for Components.UI.Controls' PopupHelper: the product's shared popup handling is not here.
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
    }
}
