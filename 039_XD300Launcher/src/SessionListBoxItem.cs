/*
 * A list item that carries four per-session values as dependency properties so that templates and
 * bindings can read them. The static constructor registers all four once, before any instance is
 * created. The three string properties default to an empty string and CleanupProtectionState
 * defaults to true.
 */
using System.Windows;
using System.Windows.Controls;

namespace XD300_Launcher
{
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true)]
    public class SessionListBoxItem : ListBoxItem
    {
        /// <summary>
        /// Registering a property name twice on the same owner type throws, so registration belongs
        /// in the static constructor, which runs exactly once per type.
        /// </summary>
        static SessionListBoxItem()
        {
            PropertyMetadata pmSessionName = new PropertyMetadata("");
            SessionNameProperty = DependencyProperty.Register("SessionName", typeof(string), typeof(SessionListBoxItem), pmSessionName);

            PropertyMetadata pmFormatName = new PropertyMetadata("");
            FormatStringProperty = DependencyProperty.Register("FormatString", typeof(string), typeof(SessionListBoxItem), pmFormatName);

            // Items start with cleanup protection on unless a caller or binding sets it to false.
            PropertyMetadata pmCleanUpState = new PropertyMetadata(true);
            CleanupProtectionStateProperty = DependencyProperty.Register("CleanupProtectionState", typeof(bool), typeof(SessionListBoxItem), pmCleanUpState);

            PropertyMetadata pmColorSpaceName = new PropertyMetadata("");
            ColorSpaceStringProperty = DependencyProperty.Register("ColorSpaceString", typeof(string), typeof(SessionListBoxItem), pmColorSpaceName);

        }

        /// <summary>
        /// Assigned only in the static constructor; the CLR wrappers below depend on it having run
        /// first.
        /// </summary>
        public static DependencyProperty SessionNameProperty;

        public string SessionName
        {
            // The cast matches the string type each property is registered with.
            get { return (string)this.GetValue(SessionNameProperty); }
            set { SetValue(SessionNameProperty, value); }
        }

        public static DependencyProperty FormatStringProperty;

        public string FormatString
        {
            get { return (string)this.GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        public static DependencyProperty ColorSpaceStringProperty;

        public string ColorSpaceString
        {
            get { return (string)this.GetValue(ColorSpaceStringProperty); }
            set { SetValue(ColorSpaceStringProperty, value); }
        }

        public static DependencyProperty CleanupProtectionStateProperty;

        public bool CleanupProtectionState
        {
            get { return (bool)this.GetValue(CleanupProtectionStateProperty); }
            set { SetValue(CleanupProtectionStateProperty, value); }
        }
    }
}
