/*
 * Code-behind for a dismissable message control that exposes a title, message text and an Errors
 * level as dependency properties for its own XAML to bind. When the message text contains a web
 * address, moving the mouse over it shows a hand cursor, and a click opens the first such address
 * through the shell. A button click hides the control.
 */
using Framework.UI.Admin;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Framework.UI.Admin.TELDEVEL
{
    /// <summary>
    /// Interaktionslogik für ErrorMessageCustomControl.xaml
    /// </summary>
    public partial class ErrorMessageCustomControl : UserControl
    {
        
        public static readonly DependencyProperty ErrorTitleTextProperty =
           DependencyProperty.Register(
               "ErrorTitleText",
               typeof(string),
               typeof(ErrorMessageCustomControl),
               new PropertyMetadata(string.Empty)
           );

        public static readonly DependencyProperty ErrorMessageTextProperty =
            DependencyProperty.Register(
                "ErrorMessageText",
                typeof(string),
                typeof(ErrorMessageCustomControl),
                new PropertyMetadata(string.Empty)
            );

        public static readonly DependencyProperty ErrorLevelProperty =
            DependencyProperty.Register(
                "ErrorLevel",
                typeof(Errors),
                typeof(ErrorMessageCustomControl),
                new PropertyMetadata(Errors.info)
            );
        
        public string ErrorTitleText
        {
            get
            {
                return (string)GetValue(ErrorTitleTextProperty);
            }
            set
            {
                SetValue(ErrorTitleTextProperty, value);
            }
        }

        public string ErrorMessageText
        {
            get { return (string)GetValue(ErrorMessageTextProperty); }
            set { SetValue(ErrorMessageTextProperty, value); }
        }

        public Errors ErrorLevel
        {
            get { return (Errors)GetValue(ErrorLevelProperty); }
            set { SetValue(ErrorLevelProperty, value); }

        }

        private string m_UrlRegex = @"https?:\/\/(www\.)?[-a-zA-Z0-9@:%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}\b([-a-zA-Z0-9()@:%_\+.~#?&//=]*)";

        public ErrorMessageCustomControl()
        {

            // Setting DataContext to the control before InitializeComponent makes its XAML
            // bindings resolve against its own properties. It also overrides any DataContext the
            // parent would pass down.
            this.DataContext = this;

            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hidden keeps the control's layout space and does not remove it, so setting
            // Visibility back shows it again.
            this.Visibility = Visibility.Hidden;
        }

        private void ErrorMessageText_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var tb = sender as TextBlock;
            if (tb == null || string.IsNullOrEmpty(tb.Text))
            {
                return;
            }

            Regex regex = new Regex(m_UrlRegex);
            Match match = regex.Match(tb.Text);

            if (match.Success)
            {
                try
                {
                    // UseShellExecute passes the address to the system's default handler. Any
                    // failure to launch is caught and dropped without a message.
                    Process.Start(new ProcessStartInfo { FileName = match.Value, UseShellExecute = true });
                }
                catch (Exception)
                {
                }
            }
        }

        private void ErrorMessageText_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var tb = sender as TextBlock;
            if (tb == null || string.IsNullOrEmpty(tb.Text))
            {
                return;
            }
            Regex regex = new Regex(m_UrlRegex);
            Match match = regex.Match(tb.Text);
            if (match.Success)
            {
                // Uses the same regex as the click handler, so the hand cursor appears exactly
                // when a click would try to open an address.
                tb.Cursor = System.Windows.Input.Cursors.Hand;
            }
            else
            {
                tb.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }
    }
}
