/*
 * Shows the About window, filling its text from application-wide properties when it loads. A
 * constructor flag picks which of two credit panels is shown. Buttons close the window, copy the
 * credits to the clipboard, or swap between the credit view and a More view. Typing M-O-R-E
 * reveals extra menu items.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrisaDex.XDControlPanel;

public partial class About_Dialog : Window
{
    /// <summary>
    /// Holds the last letter matched in the M-O-R-E sequence, or Key.None after a key that breaks
    /// it.
    /// </summary>
    private Key m_LastMoreKeyPressed;
    private bool	_isProductZennoNia;

    // Initialization

    public About_Dialog(bool isProductZennoNia = true)
    {
        // Stored before InitializeComponent and read in OnLoaded: true shows Credit_Scroll3 and
        // collapses Credit_Scroll4, false does the reverse.
        this._isProductZennoNia = isProductZennoNia;
        InitializeComponent();

    }

    /// <summary>
    /// Both flags are registered with a default of false, so they read false until set or bound.
    /// </summary>
    public static readonly DependencyProperty SupportsVizAIProperty = DependencyProperty.Register(
        "SupportsVizAI", typeof(bool), typeof(About_Dialog), new PropertyMetadata(default(bool)));

    public bool SupportsVizAI
    {
        get { return (bool)GetValue(SupportsVizAIProperty); }
        set { SetValue(SupportsVizAIProperty, value); }
    }

    public static readonly DependencyProperty SupportsHevcProperty = DependencyProperty.Register(
        "SupportsHevc", typeof(bool), typeof(About_Dialog), new PropertyMetadata(default(bool)));

    public bool SupportsHevc
    {
        get { return (bool)GetValue(SupportsHevcProperty); }
        set { SetValue(SupportsHevcProperty, value); }
    }


    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The title below unboxes is_subscription, so that property must be present and hold a
        // bool, or loading throws.
        Credit_Scroll1.Text = (string)Application.Current.Properties["about01"];
        Credit_Scroll2.Text = (string)Application.Current.Properties["about02"];
        this.Credit_Scroll3.Visibility = this._isProductZennoNia ? Visibility.Visible : Visibility.Collapsed;
        this.Credit_Scroll4.Visibility = this._isProductZennoNia ? Visibility.Collapsed : Visibility.Visible;

        // Display proper window title

        var bIsSubscription = (bool)Application.Current.Properties["is_subscription"];
        // For example, product_name "X" with is_subscription true gives "About X (Subscription)".
        Window_Label.Text = "About "
                            + (string)Application.Current.Properties["product_name"]
                            + (bIsSubscription ? " (Subscription)" : string.Empty);
    }

    // More/Less Widgets

    private void QuitButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void ClipboardButtonClick(object sender, RoutedEventArgs e)
    {
        // Builds about01, a newline, about02, a blank line, then the shown version text, using
        // '\n' only.
        StringBuilder about = new StringBuilder();
        about.Append((string)Application.Current.Properties["about01"]);
        about.Append('\n');
        about.Append((string)Application.Current.Properties["about02"]);
        about.Append('\n');
        about.Append('\n');
        about.Append(Credit_Scroll_Version.Text);

        Clipboard.SetText(about.ToString());
    }

    private void OnMoreClicked(object sender, RoutedEventArgs e)
    {
        // Hidden, unlike Collapsed, keeps the credit stack's layout space while the More panel
        // shows; OnLessClicked reverses all three settings.
        More_Scroll.Visibility = Visibility.Visible;
        TheCreditScrollStack.Visibility = Visibility.Hidden;
        MoreMenuItem.Visibility = Visibility.Collapsed;
    }

    private void OnLessClicked(object sender, RoutedEventArgs e)
    {
        More_Scroll.Visibility = Visibility.Hidden;
        TheCreditScrollStack.Visibility = Visibility.Visible;
        MoreMenuItem.Visibility = Visibility.Visible;
    }

    // Hidden keyword

    private void AboutDialog_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // M is checked first, so M restarts the sequence from any point: M, O, M, O, R, E still
        // completes.
        if (e.Key == Key.M)
        {
            m_LastMoreKeyPressed = Key.M;
            return;
        }

        if (m_LastMoreKeyPressed == Key.M && e.Key == Key.O)
        {
            m_LastMoreKeyPressed = Key.O;
            return;
        }

        if (m_LastMoreKeyPressed == Key.O && e.Key == Key.R)
        {
            m_LastMoreKeyPressed = Key.R;
            return;
        }

        // The final E also restores MoreMenuItem, even after OnMoreClicked collapsed it.
        if (m_LastMoreKeyPressed == Key.R && e.Key == Key.E)
        {
            m_LastMoreKeyPressed = Key.E;
            EggMenu.Visibility = Visibility.Visible;
            MoreMenuItem.Visibility = Visibility.Visible;
            return;
        }

        // Any other key, such as the second O in M, O, O, clears progress.
        m_LastMoreKeyPressed = Key.None;
    }
}
