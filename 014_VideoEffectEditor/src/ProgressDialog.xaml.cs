/*
 * Progress window whose percent, message and progress-bar visibility are dependency properties
 * that a caller sets while work runs. The Cancel button only raises a flag, which the caller must
 * poll.
 */
using System.Windows;
using System.Windows.Input;
namespace Video_Effect_Editor
{
    public partial class ProgressDialog : Window
    {
        /// <summary>
        /// Set only by CancelClick and never cleared here, so one click stays visible until the
        /// caller acts on it.
        /// </summary>
        public bool cancel;

        /// <summary>
        /// Starts at 0.0, and no range check is made, so any double is stored.
        /// </summary>
        public static readonly DependencyProperty PercentProperty = DependencyProperty.RegisterAttached("Percent", typeof(double), typeof(ProgressDialog), new UIPropertyMetadata(0.0));
        public double Percent
        {
            get { return (double)GetValue(PercentProperty); }
            set { SetValue(PercentProperty, value); }
        }

        public static readonly DependencyProperty MessageProperty = DependencyProperty.RegisterAttached("Message", typeof(string), typeof(ProgressDialog), new UIPropertyMetadata("Working..."));
        public string Message
        {
            get { return (string)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        public static readonly DependencyProperty ProgressVisibilityProperty = DependencyProperty.RegisterAttached("ProgressVisibility", typeof(Visibility), typeof(ProgressDialog), new UIPropertyMetadata(Visibility.Visible));
        public Visibility ProgressVisibility
        {
            get { return (Visibility)GetValue(ProgressVisibilityProperty); }
            set { SetValue(ProgressVisibilityProperty, value); }
        }
        public ProgressDialog()
        {
            InitializeComponent();

            // Get the Cursor into WaitCursor state
            Mouse.OverrideCursor = Cursors.Wait;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            cancel = true;
        }
    }
}
