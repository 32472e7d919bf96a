// Stand-in for Components.UI.Controls' UiElementExtension behaviours: the product's shared WPF controls are not here; the attached value is kept and does nothing.
using System.Windows;

namespace Components.UI.Behaviors
{
    public static class UiElementExtension
    {
        public static readonly DependencyProperty AllowFocusWhenDisabledProperty =
            DependencyProperty.RegisterAttached("AllowFocusWhenDisabled", typeof(bool), typeof(UiElementExtension), new PropertyMetadata(false));

        public static bool GetAllowFocusWhenDisabled(DependencyObject element) => (bool)element.GetValue(AllowFocusWhenDisabledProperty);

        public static void SetAllowFocusWhenDisabled(DependencyObject element, bool value) => element.SetValue(AllowFocusWhenDisabledProperty, value);
    }
}
