/*
 * Modal prompt that turns the text in its box into a Uri. A successful parse stores Link and
 * closes with true, a failed parse closes with false, and any other close makes ShowDialog return
 * false. TitleText supplies the heading, and a button can fill the box from clipboard text.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace WebCallerHost
{
    /// <summary>
    /// Interaction logic for LinkDialog.xaml
    /// </summary>
    public partial class LinkDialog : Window
    {
        /// <summary>
        /// Registered as a dependency property so the XAML can bind the heading; when unset it is
        /// empty.
        /// </summary>
        public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register("TitleText", typeof(string), typeof(LinkDialog), new PropertyMetadata(string.Empty));

        public Uri Link { get; private set; }

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public LinkDialog()
        {
            InitializeComponent();
        }

        private void WindowTitlebar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void WindowClose_Clicked(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Link = new Uri(linkTxtBx.Text);
                DialogResult = true;
            }
            catch
            {
                DialogResult = false;
            }
        }
        private void PasteToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Reads from the clipboard into the box; when the clipboard has no text, or the text
            // is empty, the box is left unchanged.
            string pastedText = Clipboard.GetData(DataFormats.Text) as String;
            if(!String.IsNullOrEmpty(pastedText))
            {
                linkTxtBx.Text = pastedText;
            }
        }
    }
}
