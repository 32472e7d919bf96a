/*
 * Shows a registration dialog where the user enters a serial number and registration code, checks
 * them against a shared Registration object, and sets DialogResult to true when the values, a demo
 * mode or a test mode let the product run. The Loaded handler calls Init, which picks localized
 * labels by product category and fills the boxes from the Registration object, preferring a serial
 * passed in through SetSerialNumberText. Text and focus handlers push edits back into the
 * Registration object. ContinueButton_Click writes both fields again, then walks an ordered chain
 * of checks and re-runs Init after each rejection so the form matches the stored state.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Text;
using System.Windows.Controls;

using FrameWork.Versions.Base.CLR;

using Components.UI.WindowedControls;


namespace Framework.UI.Admin

{

    /// <summary>
    /// Interaction logic for RegistrationWindow.xaml
    /// </summary>
    public partial class RegistrationWindow : System.Windows.Window, IDisposable
    {

        #region Members

        /// <summary>
        /// Every property and handler reads and writes this one object, so its serial and code hold
        /// whatever the boxes last pushed into it; the getters below call it on each access and
        /// cache nothing.
        /// </summary>
        private Registration
            m_Registration = Registration.GetRegistrationObject();

       private bool _Disposed = false;
        /// <summary>
        /// Format string used by RegWebsiteButton_Click: {0} takes the ProductID from the product
        /// config and {1} takes the hardware ID.
        /// </summary>
        public const string REGISTRATION_URL = "http://register.vendor.example/register.aspx?ProductID={0}&ToasterId={1}";

        /// <summary>
        /// When false, Window_Closing forces DialogResult to true, so closing the window reports
        /// success to the caller; only the bool constructor changes it.
        /// </summary>
        private bool m_shutDownWhenFailed = true;
        /// <summary>
        /// Serial supplied through SetSerialNumberText; when it is non-empty, Init shows it instead
        /// of the serial stored in the Registration object.
        /// </summary>
        private string m_EnteredSerialToUse = "";

        public FrameWork.Versions.Base.CLR.ProductType Product
        {
            get
            {
                return m_Registration.ProductType();
            }
        }
        public FrameWork.Versions.Base.CLR.ProductCategory ProductCategory
        {
            get
            {
                return m_Registration.ProductCategory();
            }
        }
        public FrameWork.Versions.Base.CLR.ProductSku Skew
        {
            get
            {
                return m_Registration.ProductSku();
            }
        }

        /// <summary>
        /// Read on every access rather than cached, so checks made after SetSerialNumber or
        /// SetRegistrationCode get the Registration object's current answer.
        /// </summary>
        public Boolean IsRegistered
        {
            get
            {
                return m_Registration.IsRegistered();
            }
        }

        public Boolean IsDeveloperMode
        {
            get
            {
                return m_Registration.IsDeveloperMode();
            }
        }


        #endregion

        #region Constructor's


        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationWindow"/> class.
        /// </summary>
        public RegistrationWindow()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Covers the screen with a Red Mask that prevents users from clicking on other elements
        /// to get around registration.
        /// </summary>
        public void SetMaskEnabled(Boolean MaskEnable)
        {
            if (MaskEnable)
            {
                ScreenMask_rect.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                // Collapsed rather than Hidden, so the mask takes no layout space while it is off.
                ScreenMask_rect.Visibility = System.Windows.Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Sets the serial number text.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        public void SetSerialNumberText(string serialNumber)
        {
            SerialNumberBox.Text = serialNumber;
            // Stored as well as shown because Init runs on Loaded and would otherwise overwrite
            // the box with the stored serial, so a serial set before the window loads survives.
            m_EnteredSerialToUse = serialNumber;

        }



        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationWindow"/> class.
        /// </summary>
        /// <param name="shutDownWhenFailed">if set to <c>true</c> [shut down when failed].</param>
        public RegistrationWindow(bool shutDownWhenFailed)
        {
            this.InitializeComponent();
            m_shutDownWhenFailed = shutDownWhenFailed;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the whole form from the Registration object; it runs on load and again after
        /// every rejected Continue, so the boxes, the Continue button and the red border match the
        /// current serial and code.
        /// </summary>
        private void Init()
        {
            // The first two label blocks map View3Play, TalkShow and ViewSportsEdition to their
            // own resource keys and send any other category to a generic key.
            if (ProductCategory == ProductCategory.View3Play)
                this.Window_Label.Text = Framework.UI.Localization.LocalizedString.GetStringResource("Register3Play");
            else if (ProductCategory == ProductCategory.TalkShow)
                this.Window_Label.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegisterTalkShow");
            else if (ProductCategory == ProductCategory.ViewSportsEdition)
                this.Window_Label.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegisterVSE");
            else
                this.Window_Label.Text = Framework.UI.Localization.LocalizedString.GetStringResource("Register");

            if (ProductCategory == ProductCategory.View3Play)
                this.Step_Text0_Copy.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_textBlock5_3Play");
            else if (ProductCategory == ProductCategory.TalkShow)
                this.Step_Text0_Copy.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_textBlock5_TalkShow");
            else if (ProductCategory == ProductCategory.ViewSportsEdition)
                this.Step_Text0_Copy.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_textBlock5_VSE");
            else
                this.Step_Text0_Copy.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_textBlock5_Generic");

            if (ProductCategory == ProductCategory.View3Play)
                this.visitString.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_TextBlock_1_Run_4_3Play");
            else if (ProductCategory == ProductCategory.TalkShow)
                this.visitString.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_TextBlock_1_Run_4_TalkShow");
            else if (ProductCategory == ProductCategory.ViewSportsEdition)
            {
                // For this category only the online-registration label also depends on the
                // platform: View and T1 use the VSE text and every other platform falls back to
                // the IxteZo text.
                if (m_Registration.ComputerPlatform() == ComputerPlatform.View ||
                    m_Registration.ComputerPlatform() == ComputerPlatform.T1)
                {
                    this.visitString.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_TextBlock_1_Run_4_VSE");
                }
                else
                {
                    this.visitString.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_TextBlock_1_Run_4_IxteZo");
                }
            }
            else
                this.visitString.Text = Framework.UI.Localization.LocalizedString.GetStringResource("RegistrationWindow_TextBlock_1_Run_4_IxteZo");

            // An explicitly supplied serial wins over the stored one; an empty string counts as
            // none supplied.
            if (string.IsNullOrEmpty(m_EnteredSerialToUse))
            {
                this.SerialNumberBox.Text = m_Registration.SerialNumber();
            }
            else
            {
                this.SerialNumberBox.Text = m_EnteredSerialToUse;
            }

            this.RegCodeBox.Text = m_Registration.RegistrationCode();
            this.HardwareIdBox.Text = m_Registration.HardwareId();
            // The hardware ID is display-only, and no handler here writes it back.
            this.HardwareIdBox.IsReadOnly = true;

            // There are three states. Registered locks the code box and focuses Continue. A
            // nullproduct focuses the serial box and disables Continue only when the serial is
            // empty and the product is not a permanent demo. Any other product enables Continue
            // and focuses the code box.
            if (IsRegistered)
            {
                this.RegCodeBox.IsReadOnly = true;
                this.ContinueButton.IsEnabled = true;
                this.RedBorder.Visibility = System.Windows.Visibility.Hidden;
                this.ContinueButton.Focus();
            }
            else if (m_Registration.ProductType() == ProductType.nullproduct)
            {
                this.SerialNumberBox.Focus();
                // A permanent demo may continue with an empty serial, so the red border still
                // flags the empty box while Continue stays enabled.
                if (m_Registration.PermanentDemo())
                {
                    if (string.IsNullOrEmpty(this.SerialNumberBox.Text))
                        this.RedBorder.Visibility = System.Windows.Visibility.Visible;
                    else
                        this.RedBorder.Visibility = System.Windows.Visibility.Hidden;
                    this.ContinueButton.IsEnabled = true;
                }
                else if (string.IsNullOrEmpty(this.SerialNumberBox.Text))
                {
                    this.ContinueButton.IsEnabled = false;
                    this.RedBorder.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.ContinueButton.IsEnabled = true;
                    this.RedBorder.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else
            {
                this.ContinueButton.IsEnabled = true;
                this.RedBorder.Visibility = System.Windows.Visibility.Hidden;
                this.RegCodeBox.Focus();
            }
        }

        private void RegistrationWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Filling the form on Loaded means any serial set through SetSerialNumberText after
            // construction is already stored when Init reads it.
            Init();
        }

        private void WindowMove_DragHandler(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down and throws otherwise, hence the
            // check.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void KeyboardOptions_Click(object sender, RoutedEventArgs e)
        {
            // Passes input.dll to the control command through SystemUtilities.RunCommandLine.
            SystemUtilities.RunCommandLine("control", "input.dll");

        }

        /// <summary>
        /// Stores both boxes, then decides in a fixed order. Each rejection shows a message and
        /// calls Init to reset the form. Success sets DialogResult to true, which closes a window
        /// shown with ShowDialog.
        /// </summary>
        private void ContinueButton_Click(object sender, RoutedEventArgs e)
        {
            // The serial is lower-cased before it is stored, which matches the case-insensitive
            // comparison in SerialLostFocus.
            m_Registration.SetSerialNumber(SerialNumberBox.Text.ToLower());
            m_Registration.SetRegistrationCode(RegCodeBox.Text);
            // Looked up after SetSerialNumber so it uses the product type of the new serial; a
            // null config is rejected only in the category branch below.
            ProductConfig config = ProductConfigRetriever.GetProductConfig(m_Registration.ProductType());
            // An expired time-limited system is rejected before any product or hardware check
            // runs.
            if (m_Registration.IsTimeLimitedSystem())
            {
                if (m_Registration.TimeLimitedSystemHasExpired())
                {
                    MessageBox.Show("The Registration Code for this Serial Number has expired.  Please contact the provider of your Serial Number and Registration Code.");
                    Init();
                    return;
                }
            }
            // These six categories take a stricter path that checks hardware and platform first.
            // That path always returns, so the checks after it apply only to other categories.
            if (m_Registration.ProductCategory() == ProductCategory.Classic ||
                m_Registration.ProductCategory() == ProductCategory.View ||
                m_Registration.ProductCategory() == ProductCategory.View3Play ||
                m_Registration.ProductCategory() == ProductCategory.TalkShow ||
                m_Registration.ProductCategory() == ProductCategory.Wildcat ||
                m_Registration.ProductCategory() == ProductCategory.T2)
            {

                // The order matters: hardware type, then platform, then serial validity, then test
                // mode, then the code. For example, on valid hardware a Wildcat platform with
                // category Classic gets the configuration message even if its serial and code are
                // valid.
                if (m_Registration.ZennoNiaHardwareType() == ZennoNiaHardwareType.INVALID)
                {
                    MessageBox.Show("Your hardware does not seem to be functioning properly. Please contact ZennoNia technical support.");
                    Init();
                    return;
                }
                else if (m_Registration.ComputerPlatform() == ComputerPlatform.Wildcat &&
                         m_Registration.ProductCategory() != ProductCategory.TalkShow)
                {
                    MessageBox.Show("Your computer configuration is not configured correctly. Please refer to the quickstart guide and check that your monitor is connected to the correct ports on the system.");
                    Init();
                    return;
                }
                else if (m_Registration.ProductType() == ProductType.nullproduct)
                {
                    MessageBox.Show("Serial Number Invalid.");
                    Init();
                    return;
                }
                else if ((m_Registration.ProductType() == ProductType.invalidproduct) || (config == null))
                {
                    MessageBox.Show("Serial Number Invalid for this software.  Please check serial number, and download correct software from http://reg.vendor.example.");
                    Init();
                    return;
                }
                else if (m_Registration.IsAvTestMode())
                {
                    // AV test mode is accepted here, before any registration-code check.
                    MessageBox.Show("AV Test Mode.");
                    this.DialogResult = true;
                    return;
                }
                else if (!m_Registration.IsRegistered() && !string.IsNullOrEmpty(RegCodeBox.Text))
                {
                    // A typed code that did not leave the product registered is reported as
                    // invalid; an empty code falls through to the branch below.
                    MessageBox.Show("Registration Code Invalid.");
                    Init();
                    return;
                }
                else if (!m_Registration.IsRegistered())
                {

                    if (m_Registration.ProductCategory() == ProductCategory.TalkShow) // since a registration code is required we want to ensure that the user has entered a registration  code
                                                                                      // and reject the set if they don't. It's cumbersome and maybe unecessary for others.
                    {
                        MessageBox.Show("Registration Code Required.");
                        Init();
                    }
                    else
                    {
                        // Categories other than TalkShow may continue unregistered with an empty
                        // code, after a notice that output will carry a watermark.
                        MessageBox.Show("A watermark will be displayed on output.  Once your product has been registered this will be permanently removed.");
                        this.DialogResult = true;
                    }
                }
                else
                {
                    this.DialogResult = true;
                }
                return;
            }
            // Outside those categories, a permanent demo with both boxes empty and no registration
            // is accepted first, before the serial checks below could reject it.
            if (m_Registration.PermanentDemo() && !m_Registration.IsRegistered() && string.IsNullOrEmpty(RegCodeBox.Text) 
                && string.IsNullOrEmpty(SerialNumberBox.Text))
            {
                this.DialogResult = true;
            }
            else
                if (m_Registration.ProductType() == ProductType.nullproduct)
            {
                MessageBox.Show("Serial Number Invalid.");
                Init();
                return;
            }
            else if (m_Registration.ProductType() == ProductType.invalidproduct)
            {
                MessageBox.Show("Serial Number Invalid for this software.  Please check serial number, and download correct software from http://reg.vendor.example.");
                Init();
                return;
            }
            else if (!m_Registration.IsRegistered() && !string.IsNullOrEmpty(RegCodeBox.Text))
            {
                MessageBox.Show("Registration Code Invalid.");
                Init();
                return;
            }
            else if (!m_Registration.IsRegistered() && m_Registration.PermanentDemo())
            {
                // This is reached only with an empty code and a non-empty serial, because the
                // earlier branches caught the other cases, so a permanent demo is accepted
                // unregistered here.
                this.DialogResult = true;
            }
            else
            {
                // This is reached by a registered product, or by an unregistered non-demo with an
                // empty code, which is rejected.
                if (!m_Registration.IsRegistered())
                {
                    MessageBox.Show("Serial Number or Registration Code Invalid.");
                    Init();
                }
                else
                {
                    this.DialogResult = true;
                }
            }
        }

        private void QuitButton_Click(object sender, RoutedEventArgs e)
        {
            // Close runs Window_Closing, which turns quitting into success when
            // m_shutDownWhenFailed is false.
            this.Close();
        }

        private void RegCodeBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit re-enables Continue and hides the red border, leaving validation to the
            // Continue handler.
            this.ContinueButton.IsEnabled = true;
            this.RedBorder.Visibility = System.Windows.Visibility.Hidden;
        }

        private void RegWebsiteButton_Click(object sender, RoutedEventArgs e)
        {
            // The typed serial is stored first so that Product reflects it before the config
            // lookup and URL build.
            m_Registration.SetSerialNumber(SerialNumberBox.Text.ToLower());
            if (Product == ProductType.nullproduct)
            {
                MessageBox.Show("Serial Number Invalid.");
                return;
            }

            StringBuilder url = new StringBuilder();
            string productID = ProductConfigRetriever.GetProductConfig(Product).ProductID;

            url.AppendFormat(REGISTRATION_URL, productID, m_Registration.HardwareId());

            // Shown modeless with this window as owner, so it stays above the registration window
            // while the user can still return to it.
            Browser_Dialog browser = new Browser_Dialog();
            browser.Owner = this;
            browser.SetBrowserSource(new Uri(url.ToString()));
            browser.Show();
        }

        private void SerialTextChanged(object sender, TextChangedEventArgs e)
        {
            this.ContinueButton.IsEnabled = true;
            this.RedBorder.Visibility = System.Windows.Visibility.Hidden;
        }

        private void SerialLostFocus(object sender, RoutedEventArgs e)
        {
            // A changed serial, ignoring case, unlocks the code box that Init locks for a
            // registered product, so a code for the new serial can be typed.
            if (!SerialNumberBox.Text.Equals(m_Registration.SerialNumber(), StringComparison.OrdinalIgnoreCase))
            {
                RegCodeBox.IsReadOnly = false;
            }
            m_Registration.SetSerialNumber(SerialNumberBox.Text.ToLower());
        }

        private void RegLostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the Registration object's code in step with the box as soon as focus leaves
            // it.
            m_Registration.SetRegistrationCode(RegCodeBox.Text);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When failure must not shut down, any close, including the Quit button, is reported
            // to the caller as success.
            if (!m_shutDownWhenFailed)
            {
                this.DialogResult = true;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                _Disposed = true;
            }
        }

        #endregion
    }
}
