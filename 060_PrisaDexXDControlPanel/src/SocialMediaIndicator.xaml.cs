/*
 * A user control that exposes three boolean flags and an Image icon as dependency properties for
 * its markup to bind to. It forwards its inner button's click to a public Click delegate, passing
 * itself as the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Interaction logic for SocialMediaIndicator.xaml
    /// </summary>
    public partial class SocialMediaIndicator : UserControl
    {
        #region members / properties / event delegates

        // access ok because this is a static member
        public static readonly DependencyProperty IsConfiguredProperty =
            DependencyProperty.Register("IsConfigured", typeof(Boolean), typeof(SocialMediaIndicator), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsAuthorizedProperty =
            DependencyProperty.Register("IsAuthorized", typeof(Boolean), typeof(SocialMediaIndicator), new UIPropertyMetadata(false));

        /// <summary>
        /// Unlike the configured and authorized flags, which start false, this flag starts true.
        /// </summary>
        public static readonly DependencyProperty IndicatorsEnabledProperty =
            DependencyProperty.Register("IndicatorsEnabled", typeof(Boolean), typeof(SocialMediaIndicator), new UIPropertyMetadata(true));

        /// <summary>
        /// The icon is an Image element, not an image source. A WPF element can have only one
        /// visual parent, so one Image instance cannot be shown by two indicators at once.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(System.Windows.Controls.Image), typeof(SocialMediaIndicator), new UIPropertyMetadata(null));

        /// <summary>
        /// Click is a public delegate field, not an event, so assigning it with = replaces every
        /// handler already attached. Use += to add one.
        /// </summary>
        public RoutedEventHandler Click;

        public Boolean IsConfigured
        {
            get { return (Boolean)GetValue(IsConfiguredProperty); }
            set { SetValue(IsConfiguredProperty, value); }
        }

        public Boolean IsAuthorized
        {
            get { return (Boolean)GetValue(IsAuthorizedProperty); }
            set { SetValue(IsAuthorizedProperty, value); }
        }

        public Boolean IndicatorsEnabled
        {
            get { return (Boolean)GetValue(IndicatorsEnabledProperty); }
            set { SetValue(IndicatorsEnabledProperty, value); }
        }

        public System.Windows.Controls.Image Icon
        {
            get { return (System.Windows.Controls.Image)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        #endregion

        public SocialMediaIndicator()
        {
            this.InitializeComponent();
        }

        private void ButtonClicked(System.Object sender, RoutedEventArgs e)
        {
            // The click is re-raised with this control as sender instead of the inner button, and
            // nothing happens when no handler is attached.
            this.Click?.Invoke(this, e);
        }
    }
}
