/*
 * Hosts a window whose Loaded handler runs the whole registration flow and then ends the
 * application. On load it brings itself to the foreground and builds a RegistrationDialogModel for
 * the category. When the product is already registered, it asks ZennoNiaSubscriptionCheck for the
 * days left, then removes the registration, zeroes the timeout, or extends it and warns about
 * renewal. If the product is still not registered after that, it opens the registration dialog.
 * Finally it prints the remaining days or a not-registered line and shuts down with an exit code
 * derived from the dialog result.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using FrameWork.Versions.Base.CLR;
using Framework.UI;
using Framework.UI.Admin;

namespace ZennoNia.Registration
{
    /// <summary>
    /// Interaction logic for ProgramWindow.xaml
    /// </summary>
    public partial class ProgramWindow : Window
    {
        #region Private Fields
        private ProductCategory _ProductCategory;
        #endregion

        #region Native Methods
        /// <summary>
        /// Native call used in OnLoaded to bring this window in front of other windows.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr WindowHandle);
        #endregion

        #region Public Properties
        public ProductCategory ProductCategory { get => _ProductCategory; set => _ProductCategory = value; }
        #endregion

        #region Constructors
        /// <summary>
        /// The category must be set before Loaded fires because OnLoaded reads it, and the handler
        /// is attached before InitializeComponent builds the XAML content.
        /// </summary>
        public ProgramWindow(ProductCategory productCat)
        {
            ProductCategory = productCat;
            Loaded += OnLoaded;
            InitializeComponent();
        }
        #endregion

        #region Private Methods
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // By the time Loaded fires the window has a native handle, so this is not zero.
            var hwnd = new WindowInteropHelper(this).Handle;
            SetForegroundWindow(hwnd);

            // One model serves the whole flow, so its RegistrationObject is queried again after
            // each step that can change registration.
            var dialog = new RegistrationDialogModel(ProductCategory, true);
            bool isRegistered = dialog.RegistrationObject.IsRegistered();

            if (isRegistered)
            {
                try
                {
                    {
                        // Both values are filled by GetDaysLeft as out parameters; the defaults
                        // only satisfy definite assignment.
                        ZennoNiaLrsError error = default;
                        string userMessage = default;
                        // An empty serial is replaced by a fixed literal before the call, so
                        // GetDaysLeft never gets an empty serial from here. The result is compared
                        // against hours divided by 24, so it is treated as days.
                        int UpdatedSubscriptionTime = ZennoNiaSubscriptionCheck.GetDaysLeft(string.IsNullOrEmpty(dialog.RegistrationObject.SerialNumber()) ? "DEADBEEF" : dialog.RegistrationObject.SerialNumber(), dialog.RegistrationObject.HardwareId(), out error, out userMessage);

                        // A serial-number error removes the local registration and a
                        // no-subscription error sets the timeout to zero; both skip the renewal
                        // checks below.
                        if (error == ZennoNiaLrsError.LRS_SERIALNUMBER)
                        {
                            //Nuke the registration;
                            dialog.RegistrationObject.NukeRegistration();
                        }
                        else if (error == ZennoNiaLrsError.LRS_NO_SUBSCRIPTION_ERROR)
                        {
                            dialog.RegistrationObject.SetRegistrationTimeout(0);
                        }
                        else
                        {
                            //Update subscription time
                            if (UpdatedSubscriptionTime > 0 && UpdatedSubscriptionTime > (dialog.RegistrationObject.TimeLimitedHoursLeft() / 24))
                            {
                                // The timeout only grows: with 720 hours left (30 days), a result
                                // of 40 is applied, while 20 or 0 leaves it unchanged.
                                dialog.RegistrationObject.SetRegistrationTimeout(UpdatedSubscriptionTime);
                            }

                            // Thresholds use integer days. At 15 days or fewer the run-out message
                            // is shown. From 16 to 45 days a warning is shown whose count
                            // subtracts 15, so 1000 hours gives 41 days and a message saying 26
                            // days left.
                            if (dialog.RegistrationObject.TimeLimitedHoursLeft() / 24 <= 15)
                            {
                                OpenMsgBox("Please Renew", "Your subscription has run out. Please renew your subscription at https://store.example/");
                            }
                            else if (dialog.RegistrationObject.TimeLimitedHoursLeft() / 24 <= 45)
                            {
                                //Warn about renewal
                                OpenMsgBox("Please Renew", "Your subscription only has " + (dialog.RegistrationObject.TimeLimitedHoursLeft() / 24 - 15) + " days left. Please renew your subscription at https://store.example/");
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            // Registration is re-read because the branches above can change it, and any exception
            // inside the try is discarded so the flow continues here.
            isRegistered = dialog.RegistrationObject.IsRegistered();

            if (!isRegistered)
            {
                //Launch dialog
                DialogModel.OpenDialog(dialog);
                // Read again after the dialog closes, since the user may have registered through
                // it.
                isRegistered = dialog.RegistrationObject.IsRegistered();
            }

            if (isRegistered)
            {
                int timeLeft = dialog.RegistrationObject.TimeLimitedHoursLeft();
                // Hours become whole days by integer division, so 47 hours prints 1.
                Console.WriteLine((string.Format("{0} days left, Serial Sent to F:Versions", timeLeft / 24)));
            }
            else
            {
                Console.WriteLine((string.Format("Not registered")));
            }

            // The exit code stays 1 unless the dialog reported an explicit false result, which
            // gives 0; a DialogResult with no value also leaves it at 1.
            int exitCode = 1;

            if (dialog.DialogResult.HasValue && !dialog.DialogResult.Value)
            {
                exitCode = 0;
            }
            //Exit
            Application.Current.Shutdown(exitCode);
        }

        /// <summary>
        /// MessageBox.Show is modal, so OnLoaded resumes only after the user dismisses the box.
        /// </summary>
        private static void OpenMsgBox(string title, string message)
        {
            MessageBox.Show(message, title);
        }
        #endregion
    }
}
