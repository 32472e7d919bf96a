/*
 * Lets the user enter SMTP settings for the Account found in the DataContext, test them, and store
 * them on that Account as its RemoteMediaLocation string. The boxes get defaults at
 * initialization, then are filled from the Account's saved location when the control loads or the
 * DataContext changes. Authenticate builds an SMTPData from the boxes, awaits
 * NetworkSocketManager.TestSMTP_Async, and writes the result and the export location back to the
 * Account. Writes the panel makes to the Account are wrapped in a shared ignore flag, so
 * OnAccountPropertyChanged does not treat them as outside edits and reset the authentication
 * state.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Publishing.Data;
using Components.UI.Styles;
using Framework.UI;
using Framework.UI.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Framework.Publishing;
using Framework.Publishing.Descriptors;

namespace Components.UI.Publishing.Controls
{
    /// <summary>
    /// Interaction logic for SMTPPanel.xaml
    /// </summary>
    public partial class SMTPPanel : UserControl
    {
        /// <summary>
        /// While true, OnAccountPropertyChanged returns at once; it is set around each write the
        /// panel makes to Account so those writes are not taken as outside edits.
        /// </summary>
        bool _IgnoreNotifications = false;

        #region Source
        Account? _Account = null;
        /// <summary>
        /// Account the panel is subscribed to, taken from the DataContext in OnLoaded and
        /// OnDataContextChanged; it stays null when the DataContext is not an Account.
        /// </summary>
        public Account? Account
        {
            get 
            { 
                return _Account; 
            }
            set 
            { 
                _Account = value; 
            }
        }

        #endregion Source


        #region Constructor
        /// <summary>
        /// Lock object guarding _IgnoreNotifications in SetIgnoreNotifications and
        /// GetIgnoreNotifications.
        /// </summary>
        private object SyncContext = new object();

        /// <summary>
        /// ctor
        /// </summary>
        public SMTPPanel()
        {
            InitializeComponent();
        }


        /// <summary>
        /// OnInitialized
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            // Defaults and the Loaded hook are applied only at run time, so the designer shows the
            // XAML values and never runs OnLoaded.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Host_tb.Text       = LocalizedString.GetStringResource( "SmtpPeriodSomewherePeriodCom" );
                this.Port_tb.Text       = LocalizedString.GetStringResource( "Num25" );
                this.Sender_tb.Text     = "noreply@sender.example";
                this.Recipient_tb.Text  = "recipient@somewhere.com";

                Loaded += OnLoaded;
            }

            base.OnInitialized(e);
        }

        /// <summary>
        /// Shows the settings of a saved location in the boxes.
        /// </summary>
        private void ShowSmtpData(SMTPData smtp)
        {
            Host_tb.Text = smtp.Host;
            // Port is numeric in SMTPData and shown as text; the other methods parse it back with
            // int.TryParse.
            Port_tb.Text = smtp.Port.ToString();
            Sender_tb.Text = smtp.Sender;
            Recipient_tb.Text = smtp.Recipient;
            UseAuthentication_cb.IsChecked = smtp.UseAuthentication;
            EnableSSL_cb.IsChecked = smtp.EnableSSL;
            Username_tb.Text = smtp.Username;
            Password_tb.Text = smtp.Password;
        }

        /// <summary>
        /// OnLoaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Detaching here makes the body run once even if the control is loaded again, so the
            // handlers below are not added twice.
            Loaded -= OnLoaded;

            if (DataContext != null && DataContext is Account)
            {
                Account = DataContext as Account;
                Account.PropertyChanged += OnAccountPropertyChanged;

                if(!string.IsNullOrEmpty(Account.RemoteMediaLocation))
                {
                    ShowSmtpData(SMTPData.FromExportLocation(Account.RemoteMediaLocation));

                    // Saved settings are treated as untested, which lets the button below be
                    // enabled so they can be checked again.
                    Account.IsAuthenticated = false;
                }

                bool hasHostAndPort = (!string.IsNullOrEmpty(this.Host_tb.Text) && !string.IsNullOrEmpty(this.Port_tb.Text));
                bool hasSenderAndRecipient = (!string.IsNullOrEmpty(this.Sender_tb.Text) && !string.IsNullOrEmpty(this.Recipient_tb.Text));
                // True when authentication is off, or on with both user name and password boxes
                // non-empty; for example, checked with an empty password gives false and keeps the
                // button disabled.
                bool hasUserAuth = ((!this.UseAuthentication_cb.IsChecked.GetValueOrDefault()) || (this.UseAuthentication_cb.IsChecked.GetValueOrDefault() && (!string.IsNullOrEmpty(this.Username_tb.Text) && !string.IsNullOrEmpty(this.Password_tb.Text))));
                this.Authorization_btn.IsEnabled = ((Account.IsAuthenticated == false) && hasHostAndPort && hasSenderAndRecipient && hasUserAuth);

                var sharedLocation = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "./Zennonia/Publishing"));
            }

            // Handlers are attached only after the boxes and checkboxes were filled above, so
            // filling them at load does not trigger the checkbox handlers.
            this.Authorization_btn.Click += OnAuthenticateButtonClicked;
            this.DataContextChanged += OnDataContextChanged;

            this.UseAuthentication_cb.Checked += OnUseAuthenticationChanged;
            this.UseAuthentication_cb.Unchecked += OnUseAuthenticationChanged;
            this.EnableSSL_cb.Checked += OnEnableTLSChanged;
            this.EnableSSL_cb.Unchecked += OnEnableTLSChanged;
            this.Username_lbl.IsEnabled = this.Username_tb.IsEnabled = (this.UseAuthentication_cb.IsChecked ?? false);
            this.Password_lbl.IsEnabled = this.Password_tb.IsEnabled = (this.UseAuthentication_cb.IsChecked ?? false);            

            this.Publish_cb.SelectedIndex = 2;
        }
        #endregion Constructor

        #region Overrides
        /// <summary>
        /// Enables the user name and password controls only while authentication is checked, and,
        /// when the Account is already authenticated, stores the current box values on it as a new
        /// export location without resetting that authentication.
        /// </summary>
        private void OnUseAuthenticationChanged(object sender, RoutedEventArgs e)
        {            
            //  Disable user/pass UI when not in use...
            this.Username_lbl.IsEnabled = this.Username_tb.IsEnabled = this.UseAuthentication_cb.IsChecked.GetValueOrDefault();
            this.Password_lbl.IsEnabled = this.Password_tb.IsEnabled = this.UseAuthentication_cb.IsChecked.GetValueOrDefault();

            //  Update the account when authenticated...
            if (Account!= null && Account.IsAuthenticated)
            {
                // Port is assigned only when the box parses as an int: "25" gives 25, while an
                // empty or non-numeric box leaves Port as SMTPData sets it.
                var port = 0;
                var data = new SMTPData();
                data.Host = Host_tb.Text;
                data.Sender = Sender_tb.Text;
                data.Recipient = Recipient_tb.Text;
                data.UseAuthentication =  UseAuthentication_cb.IsChecked.GetValueOrDefault();
                data.EnableSSL = EnableSSL_cb.IsChecked.GetValueOrDefault();
                data.Username = Username_tb.Text;
                data.Password = Password_tb.Text;
                if (int.TryParse(Port_tb.Text, out port))
                {
                    data.Port = port;
                }

                //  Setting the account's RemoteMediaLocation will result in a notification (and an invocation of validation)...
                SetIgnoreNotifications(true);
                Account.RemoteMediaLocation = data.GetExportLocation();
                // Cleared straight after the one write, so later outside changes are handled
                // again.
                SetIgnoreNotifications(false);

            }
        }

        /// <summary>
        /// Same write-back as OnUseAuthenticationChanged for the SSL checkbox: it runs only when
        /// the Account is authenticated, with notifications ignored so the stored location does not
        /// reset that state.
        /// </summary>
        private void OnEnableTLSChanged(object sender, RoutedEventArgs e)
        {
            //  Update the account when authenticated...
            if (Account != null && Account.IsAuthenticated)
            {
                var port = 0;
                var data = new SMTPData();
                data.Host = Host_tb.Text;
                data.Sender = Sender_tb.Text;
                data.Recipient = Recipient_tb.Text;
                data.UseAuthentication = UseAuthentication_cb.IsChecked.GetValueOrDefault();
                data.EnableSSL = EnableSSL_cb.IsChecked.GetValueOrDefault();
                data.Username = Username_tb.Text;
                data.Password = Password_tb.Text;
                if (int.TryParse(Port_tb.Text, out port))
                {
                    data.Port = port;
                }

                //  Setting the account's RemoteMediaLocation will result in a notification (and an invocation of validation)...
                SetIgnoreNotifications(true);
                Account.RemoteMediaLocation = data.GetExportLocation();
                SetIgnoreNotifications(false);
            }
        }

        #endregion Overrides

        #region Event Handlers

        /// <summary>
        /// OnAccountPropertyChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAccountPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Skips changes the panel itself is making, such as the RemoteMediaLocation set by
            // Authenticate, which would otherwise reach ResetAuthentication and clear the
            // IsAuthenticated value just stored.
            if (GetIgnoreNotifications() == true)
            {
                return;
            }

            if (e.PropertyName == "IsAuthorizing" && Account.IsAuthorizing == true)
            {
                //  Invoked when operation is incomplete...
                return;
            }

            // Any change that gets past the checks above ends a wait cursor set by Authenticate.
            this.Cursor = Cursors.Arrow;
            // A change of credentials or location from outside the panel invalidates an earlier
            // test, so the authorized, authenticated and error state are cleared.
            if (e.PropertyName == "UserName" || e.PropertyName == "Auth" || e.PropertyName == nameof(Account.RemoteMediaLocation))
            {
                ResetAuthentication();
            }

            bool hasHostAndPort = (!string.IsNullOrEmpty(this.Host_tb.Text) && !string.IsNullOrEmpty(this.Port_tb.Text));
            bool hasSenderAndRecipient = (!string.IsNullOrEmpty(this.Sender_tb.Text) && !string.IsNullOrEmpty(this.Recipient_tb.Text));
            // Unlike OnLoaded, credentials are checked on the Account's UserName and Auth rather
            // than on the boxes.
            bool hasUserAuth = ((!this.UseAuthentication_cb.IsChecked.GetValueOrDefault()) || (this.UseAuthentication_cb.IsChecked.GetValueOrDefault() && (!string.IsNullOrEmpty(Account.UserName) && !string.IsNullOrEmpty(Account.Auth))));
            // The button stays off once authenticated and is enabled again only after a reset sets
            // IsAuthenticated back to false.
            this.Authorization_btn.IsEnabled = ((Account.IsAuthenticated == false) && hasHostAndPort && hasSenderAndRecipient && hasUserAuth);

            if (Account.IsAuthenticated == true)
            {
                // The HasError and ErrorMessage writes below are wrapped so they do not re-enter
                // this handler.
                SetIgnoreNotifications(true);

                Account.HasError = true;
                // The message gains a note that credentials were not verified when the
                // authentication checkbox is checked.
                Account.ErrorMessage = Account.IsAuthenticated == false ? "Unable to connect using smtp validation" : $"SMTP communications successful.{(this.UseAuthentication_cb.IsChecked.GetValueOrDefault() ? " *Unable to verify Authentication Credentials" : "")}"   ;

                SetIgnoreNotifications(false);
            }
        }
        /// <summary>
        /// Sets the flag read by GetIgnoreNotifications under the same lock; callers pair true and
        /// false around their writes.
        /// </summary>
        private void SetIgnoreNotifications(bool value)
        {
            lock (SyncContext)
            {
                _IgnoreNotifications = value;
            }
        }

        /// <summary>
        /// Tests the box values and records the outcome on Account; it is started from the button
        /// click as async void, so the click handler does not wait for it.
        /// </summary>
        async void Authenticate()
        {
            if (this.Account == null)
            {
                return;
            }

            // Clears any earlier error, shows a wait cursor and disables the button first, so it
            // cannot be clicked again during the test.
            this.Account.HasError = false;
            this.Account.ErrorMessage = string.Empty;
            this.Cursor = Cursors.Wait;
            this.Authorization_btn.IsEnabled = false;

            var port = 0;
            var smtp = new SMTPData();
            smtp.Host = Host_tb.Text;
            smtp.Sender = Sender_tb.Text;
            smtp.Recipient = Recipient_tb.Text;
            smtp.UseAuthentication = UseAuthentication_cb.IsChecked.GetValueOrDefault();
            smtp.EnableSSL = EnableSSL_cb.IsChecked.GetValueOrDefault();
            smtp.Username = Username_tb.Text;
            smtp.Password = Password_tb.Text;
            if (int.TryParse(Port_tb.Text, out port))
            {
                smtp.Port = port;
            }

            // Awaiting from a WPF event handler resumes on the UI thread, so the boxes and Account
            // below are still used from that thread.
            this.Account.IsAuthenticated = await NetworkSocketManager.TestSMTP_Async(smtp);

            // IsAuthenticated was set before this point, so its own notification is handled; the
            // error and location writes below are ignored so they do not reset the result.
            SetIgnoreNotifications(true);            
            if (!this.Account.IsAuthenticated)
            {
                this.Account.HasError = true;
                this.Account.ErrorMessage = "Unable to authenticate communications";
            }

            // The tested settings are stored whether or not the test passed.
            this.Account.RemoteMediaLocation = smtp.GetExportLocation();

            SetIgnoreNotifications(false);            

            // The button is not re-enabled here; that is left to OnAccountPropertyChanged or a
            // DataContext change.
            this.Cursor = Cursors.Arrow;
        }

        bool GetIgnoreNotifications()
        {
            bool results = false;
            lock (SyncContext)
            {
                results = _IgnoreNotifications;
            }

            return results;
        }
        /// <summary>
        /// Clears the authentication and error state on Account with notifications ignored, so
        /// these four writes do not call back into OnAccountPropertyChanged; it does nothing when
        /// Account is null.
        /// </summary>
        void ResetAuthentication()
        {
            if (this.Account != null)
            {
                SetIgnoreNotifications(true);

                this.Account.IsAuthorized = false;
                this.Account.IsAuthenticated = false;
                this.Account.HasError = false;
                this.Account.ErrorMessage = string.Empty;

                SetIgnoreNotifications(false);


            }
        }
        /// <summary>
        /// OnAuthenticateButtonClicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAuthenticateButtonClicked(object sender, RoutedEventArgs e)
        {
            Authenticate();
        }

        /// <summary>
        /// OnDataContextChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old Account is detached first, so it gets no further writes and its events no
            // longer reach this panel.
            if (this.Account != null)
            {
                this.Account.PropertyChanged -= OnAccountPropertyChanged;
                this.Account.RemoveHandlers = true;
                this.Account.RemoveNotificationHandlers();
                // Account stays null while the boxes are filled below, so the checkbox handlers
                // that fire then find no Account and write nothing back.
                this.Account = null;
            }

            if (e.NewValue != null && e.NewValue is Account)
            {
                var newAccount = e.NewValue as Account;
                // A saved location restores its settings; otherwise the boxes are reset to
                // defaults, including the checkboxes and credentials.
                if (!string.IsNullOrEmpty(newAccount.RemoteMediaLocation))
                {
                    ShowSmtpData(SMTPData.FromExportLocation(newAccount.RemoteMediaLocation));
                }
                else
                {
                    // An account without a saved location shows the same defaults as a new panel.
                    Host_tb.Text = LocalizedString.GetStringResource( "SmtpPeriodSomewherePeriodCom" );
                    Port_tb.Text = LocalizedString.GetStringResource( "Num25" );
                    Sender_tb.Text = "noreply@sender.example";
                    Recipient_tb.Text = "recipient@somewhere.com";
                    UseAuthentication_cb.IsChecked = false;
                    EnableSSL_cb.IsChecked = false;
                    Username_tb.Text = string.Empty;
                    Password_tb.Text = string.Empty;
                }

                this.Account = newAccount;
                this.Account.PropertyChanged += OnAccountPropertyChanged;

                // Enabled only when the new Account is not authenticated and already holds a
                // UserName and an Auth; box contents are not checked here.
                this.Authorization_btn.IsEnabled = (Account.IsAuthenticated == false)
                                                && (!string.IsNullOrEmpty(Account.UserName))
                                                && (!string.IsNullOrEmpty(Account.Auth));

            }
        }


        #endregion Event Handlers
    }
}
