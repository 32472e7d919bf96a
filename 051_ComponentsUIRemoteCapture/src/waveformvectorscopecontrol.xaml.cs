/*
 * A scope preview control that adds a Title property and chooses the element it exposes as
 * PreviewArea. It also gives a brightness popup a data context matching the scope currently shown.
 * The static constructor registers Title before any instance exists. The instance constructor
 * resolves the preview area after InitializeComponent, then wires the sub-control events.
 */
namespace Components.UI.RemoteCapture
{
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows;

    /// <summary>
    /// Interaction logic for WaveformVectorscopeControl.xaml
    /// </summary>
    public partial class WaveformVectorscopeControl : PreviewWindow
    {
        /// <summary>
        /// Identifies the 'Title' dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty;

        /// <summary>
        /// Never null after construction: it holds the PreviewGrid element when found, otherwise
        /// the control itself.
        /// </summary>
        FrameworkElement m_PreviewArea;

        public WaveformVectorscopeControl()
        {
            this.InitializeComponent();

            // FindName can only resolve names after InitializeComponent has loaded the XAML, which
            // is why this lookup follows it.
            this.m_PreviewArea = this.FindName("PreviewGrid") as FrameworkElement;
            if (this.m_PreviewArea == null)
                this.m_PreviewArea = this;

            SetSubControlEvents();
        }

        static WaveformVectorscopeControl()
        {
            var defaultValue = new UIPropertyMetadata(string.Empty);
            WaveformVectorscopeControl.TitleProperty =
                DependencyProperty.Register("Title", typeof(string), typeof(PreviewWindow), defaultValue);
        }

        public string Title
        {
            get { return (string)GetValue(WaveformVectorscopeControl.TitleProperty); }
            set { SetValue(WaveformVectorscopeControl.TitleProperty, value); }
        }

        public override FrameworkElement PreviewArea
        {
            get { return this.m_PreviewArea; }
        }

        /// <summary>
        /// Runs when the popup opens and does nothing unless the sender is a Popup and a scope is
        /// current. Only Waveform and Vectorscope set a data context; any other value leaves the
        /// popup's existing context unchanged.
        /// </summary>
        private void OnBrightnessPopupOpened(object sender, System.EventArgs e)
        {

            var popup = sender as Popup;
            if (popup == null || this.CurrentScopesWindow == null)
                return;

            if (this.CurrentScopesWindow == Scopes.Waveform)
            {
                popup.DataContext = Scopes.Waveform;
            }
            else if (this.CurrentScopesWindow == Scopes.Vectorscope)
            {
                popup.DataContext = Scopes.Vectorscope;
            }
        }
    }
}
