// Stand-in for Framework.UI's layout edit mode: the editor that moves and resizes the interface's elements is not here.
using System.Windows;

namespace Framework.UI
{
    /// <summary>
    /// The edit-mode flag of an element, inherited by its children (the layout editor would let
    /// the user move the elements while it is set). Only the flag is kept.
    /// </summary>
    public static class EditModeExtensions
    {
        public static readonly DependencyProperty EditModeEnabledProperty = DependencyProperty.RegisterAttached(
            "EditModeEnabled", typeof(bool), typeof(EditModeExtensions), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Inherits));

        public static bool GetEditModeEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(EditModeEnabledProperty);
        }

        public static void SetEditModeEnabled(DependencyObject element, bool value)
        {
            element.SetValue(EditModeEnabledProperty, value);
        }

        /// <summary>
        /// Starts the layout editor; it is not here, so there is nothing to start.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
