/*
 * A button that plays a help video. On click it looks up the video address for `HelpVideoID` in
 * `GlobalHelpModel`. It then opens a `HelpPlayerWindow` as a modal dialog owned by the window that
 * contains the button. `HelpVideoTimeCodes` is passed along with the address.
 */
using Components.UI.VideoControls.GlobalHelp;
using Framework.UI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class HelpZoneButton : Button
    {
        /// <summary>
        /// Each dependency property default is shared by all instances; the default, one slide at
        /// the start of the video, is never written to here.
        /// </summary>
        public static readonly DependencyProperty HelpVideoTimeCodesProperty = DependencyProperty.Register("HelpVideoTimeCodes", typeof(TimeSpan[]), typeof(HelpZoneButton), new PropertyMetadata(new TimeSpan[] { TimeSpan.Zero }));

        /// <summary>
        /// The key used to look up the video address on click. With the empty default, the click
        /// succeeds only if `TryGetUri` accepts an empty key.
        /// </summary>
        public static readonly DependencyProperty HelpVideoIDProperty = DependencyProperty.Register("HelpVideoID", typeof(string), typeof(HelpZoneButton), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HelpButtonTextProperty = DependencyProperty.Register("HelpButtonText", typeof(string), typeof(HelpZoneButton), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HelpButtonDescriptionProperty = DependencyProperty.Register("HelpButtonDescription", typeof(string), typeof(HelpZoneButton), new PropertyMetadata(string.Empty));

        public TimeSpan[] HelpVideoTimeCodes
        {
            get
            {
                return (TimeSpan[])GetValue(HelpVideoTimeCodesProperty);
            }
            set
            {
                SetValue(HelpVideoTimeCodesProperty, value);
            }
        }

        public string HelpVideoID
        {
            get
            {
                return (string)GetValue(HelpVideoIDProperty);
            }
            set
            {
                SetValue(HelpVideoIDProperty, value);
            }
        }

        public string HelpButtonText
        {
            get
            {
                return (string)GetValue(HelpButtonTextProperty);
            }
            set
            {
                SetValue(HelpButtonTextProperty, value);
            }
        }

        public string HelpButtonDescription
        {
            get
            {
                return (string)GetValue(HelpButtonDescriptionProperty);
            }
            set
            {
                SetValue(HelpButtonDescriptionProperty, value);
            }
        }

        public HelpZoneButton()
        {
            // The handler is attached in the constructor, so every instance responds to its own
            // clicks without any markup wiring.
            base.Click += HelpButton_Click;
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            Uri source;
            // If the key cannot be resolved, the click throws instead of opening a player. The
            // message includes the key.
            if (!GlobalHelpModel.Instance.TryGetUri(HelpVideoID, out source))
            {
                throw new Exception("Unable to load video with key " + HelpVideoID);
            }
            // `ShowDialog` blocks until the player closes. Setting `Owner` keeps the player above
            // the containing window.
            new HelpPlayerWindow(source, HelpVideoTimeCodes)
            {
                WindowState = WindowState.Normal,
                Owner = Window.GetWindow(this)
            }.ShowDialog();
        }
    }
}
