/*
 * A WPF dialog window that records which of its buttons closed it, so the caller can read
 * SelectedChoice once the window has closed. Any button routed to Button_Click stores a Choice,
 * clears the cursor clip and closes the window. HardwareSetup and SessionSetup are string
 * dependency properties that markup can bind to. Pressing the left mouse button on the element
 * wired to WindowMove_DragHandler drags the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Media.Animation;

using FrameWork.Win32Utilities;

using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Styles;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Interaction logic for SDIConnectorWarning.xaml
    /// </summary>
    public partial class SDIConnectorWarning : Window
    {
        /// <summary>
        /// None is the zero value, so SelectedChoice reads None until Button_Click has stored
        /// another choice.
        /// </summary>
        public enum Choice
        {
            None,
            Cancel,
            Open,
            ReconfigureAndReboot
        }

        private Choice m_exitChoice;

        public Choice SelectedChoice => m_exitChoice;

        #region members - dependency properties
        // access can be private as the user control should only be referring
        // to the public members
        static readonly DependencyProperty HardwareSetupProperty
            = DependencyProperty.Register("HardwareSetup", typeof(string), typeof(SDIConnectorWarning), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Like HardwareSetupProperty, this defaults to an empty string, so reading SessionSetup
        /// gives "" and not null until a value is set.
        /// </summary>
        static readonly DependencyProperty SessionSetupProperty
            = DependencyProperty.Register("SessionSetup", typeof(string), typeof(SDIConnectorWarning), new PropertyMetadata(string.Empty));

        public String HardwareSetup
        {
            get => (String)GetValue(HardwareSetupProperty);
            set => SetValue(HardwareSetupProperty, value);
        }

        public String SessionSetup
        {
            get => (String)GetValue(SessionSetupProperty);
            set => SetValue(SessionSetupProperty, value);
        }
        #endregion

        public SDIConnectorWarning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DragMove throws InvalidOperationException when the left button is not down, so the state
        /// check guards against that.
        /// </summary>
        private void WindowMove_DragHandler(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Only OpenButton and RebootButton are matched, so any other button wired to this
            // handler counts as Cancel.
            if (sender == OpenButton)
                m_exitChoice = Choice.Open;
            else if (sender == RebootButton)
                m_exitChoice = Choice.ReconfigureAndReboot;
            else
                m_exitChoice = Choice.Cancel;

            // Setting the clip to Rectangle.Empty releases any confinement of the mouse cursor
            // before the dialog goes away.
            System.Windows.Forms.Cursor.Clip = System.Drawing.Rectangle.Empty;
            this.Close();
        }
    }
}
