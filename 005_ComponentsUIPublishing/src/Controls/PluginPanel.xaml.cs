/*
 * A WPF control that shows and drives authentication for the Account found in its DataContext. The
 * Account's PropertyChanged event is routed to OnAccountPropertyChanged, which enables or disables
 * Auth_btn and derives IsAuthenticated and the message fields. Authenticate starts the attempt
 * through the Site whose Identifier matches Account.SiteID. The Account field and the
 * ignore-notifications flag are shared state. The handler sets the flag around its own writes to
 * the Account so those writes do not re-enter it. Loaded is hooked only at run time, and OnLoaded
 * attaches the click and DataContextChanged handlers on the first load.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;

using Framework.Publishing;
using Framework.Publishing.Descriptors;

namespace Components.UI.Publishing.Controls
{
    /// <summary>
    /// Interaction logic for PluginPanel.xaml
    /// </summary>
    public partial class PluginPanel : UserControl
    {
        /// <summary>
        /// While true, OnAccountPropertyChanged returns right after resetting the cursor. It is set
        /// and cleared around each block in which this control writes to the Account.
        /// </summary>
        bool _IgnoreNotifications = false;

        /// <summary>
        /// The Account currently taken from DataContext, or null; OnDataContextChanged unsubscribes
        /// it before switching to a new one.
        /// </summary>
        public Account Account { get; set; }
        
        /// <summary>
        /// Lock object used only to read and write _IgnoreNotifications.
        /// </summary>
        private object SyncContext = new object();

        /// <summary>
        /// Set from the matching site's metadata. It selects which branch of
        /// OnAccountPropertyChanged runs and whether the button is gated by PresetName_tb or by
        /// UserName and Auth.
        /// </summary>
        public static readonly DependencyProperty UseWebAuthenticationProperty = DependencyProperty.Register("UseWebAuthentication", typeof( bool ), typeof( PluginPanel ), new PropertyMetadata(false) );
        /// <summary>
        /// Within this class it is only set to true, in OnLoaded.
        /// </summary>
        public static readonly DependencyProperty ShowYouTubeLegalProperty = DependencyProperty.Register("ShowYouTubeLegal", typeof(bool), typeof(PluginPanel), new PropertyMetadata( false ));
        
        public bool UseWebAuthentication
        {
            get { return (bool)GetValue( UseWebAuthenticationProperty ); }
            set { SetValue( UseWebAuthenticationProperty, value ); }
        }

        public bool ShowYouTubeLegal
        {
            get { return (bool)GetValue(ShowYouTubeLegalProperty); }
            set { SetValue(ShowYouTubeLegalProperty, value); }
        }
        
        public PluginPanel()
        {
            // Skipping this in the designer means previews never look up sites or touch an
            // Account.
            if ( !DesignerProperties.GetIsInDesignMode(this) )
            {
                Loaded += OnLoaded;
            }
            
            InitializeComponent();
        }
        
        /// <summary>
        /// Shows a wait cursor, keeps the authenticate button visible but disabled, hides the
        /// unauthenticate button and clears the previous error before calling TryAuthenticate. If
        /// no site matches, the UI still enters this busy state but no attempt is made. The next
        /// Account notification resets the cursor in OnAccountPropertyChanged.
        /// </summary>
        private void Authenticate()
        {
            Site site = SiteManager.Sites.Where( aSite => aSite.Identifier == Account.SiteID ).FirstOrDefault();

            Cursor = Cursors.Wait;
            Auth_btn.IsEnabled = false;
            Auth_btn.Visibility = Visibility.Visible;
            UnAuth_btn.Visibility = Visibility.Collapsed;
            
            Account.HasError = false;
            Account.ErrorMessage = string.Empty;
            
            if ( site != null )
                site.TryAuthenticate( Account );
        }
        
        /// <summary>
        /// Clears both flags with notifications suppressed so the handler does not react to its own
        /// writes; each flag is written only when it is currently true.
        /// </summary>
        private void ResetAuthentication()
        {
            if( Account != null)
            {
                SetIgnoreNotifications(true);
                
                if ( Account.IsAuthorized )
                    Account.IsAuthorized = false;
                
                if ( Account.IsAuthenticated)
                    Account.IsAuthenticated = false;
                
                SetIgnoreNotifications(false);
            }
        }

        private void SetIgnoreNotifications( bool value )
        {
            lock ( SyncContext )
            {
                _IgnoreNotifications = value;
            }
        }
        
        private bool GetIgnoreNotifications()
        {
            bool result = false;
            
            lock ( SyncContext )
            {
                result = _IgnoreNotifications;
            }
            
            return result;
        }
        
        #region Event Handling
        
        /// <summary>
        /// Unhooks itself first so that a later reload does not subscribe the Account again or
        /// attach the click and DataContextChanged handlers twice.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= OnLoaded;
            
            //  When the PluginPanel is loaded, if the data context of the
            //  PluginPanel is an Account, then subscribe to the Account's
            //  PropertyChanged event
            if (  DataContext != null && DataContext is Account )
            {
                Account = DataContext as Account;
                Account.PropertyChanged += OnAccountPropertyChanged;
                
                // The button starts enabled only when no authorization is running, the account is
                // not yet authenticated, and both UserName and Auth are filled in.
                Auth_btn.IsEnabled = !Account.IsAuthorizing && !Account.IsAuthenticated && !string.IsNullOrEmpty( Account.UserName ) && !string.IsNullOrEmpty( Account.Auth );
                
                var Site = SiteManager.Sites.Where( aSite => aSite.Identifier == Account.SiteID ).FirstOrDefault();

                if (Site != null)
                {
                    UseWebAuthentication = Site.Metadata.UseWebAuthentication;
                    
                    // For web authentication this overrides the enable state computed just above:
                    // the button is enabled only with a preset name and no completed
                    // authentication.
                    if ( UseWebAuthentication )
                        Auth_btn.IsEnabled = !string.IsNullOrEmpty( PresetName_tb.Text ) && !Account.IsAuthenticated;

                    // Only the site with this identifier turns on ShowYouTubeLegal.
                    if (Site.Identifier == new Guid("11A70960-2F19-48AD-88DE-4ECF8E502769"))
                    {
                        ShowYouTubeLegal = true;
                    }
                }
            }

            // These are attached only after the first load, so a DataContext set before then is
            // read directly from DataContext above.
            Auth_btn.Click += OnAuthenticateButtonClicked;
            DataContextChanged += OnDataContextChanged;
        }
        
        private void OnAuthenticateButtonClicked( object sender, RoutedEventArgs e)
        {
            Authenticate();
        }

        /// <summary>
        /// UseShellExecute makes the shell open the fixed address with its registered handler; the
        /// next two handlers follow the same pattern.
        /// </summary>
        private void OnYouTubeTOSClick(object sender, RoutedEventArgs e)
        {
            var psi = new ProcessStartInfo();
            psi.FileName = "https://www.youtube.com/t/terms";
            psi.UseShellExecute = true;

            Process.Start(psi);
        }

        private void OnGooglePrivacyClick(object sender, RoutedEventArgs e)
        {
            var psi = new ProcessStartInfo();
            psi.FileName = "https://policies.google.com/privacy";
            psi.UseShellExecute = true;

            Process.Start(psi);
        }

        private void OnYouTubeRevokePermission(object sender, RoutedEventArgs e)
        {
            var psi = new ProcessStartInfo();
            psi.FileName = "https://security.google.com/settings/security/permissions";
            psi.UseShellExecute = true;

            Process.Start(psi);
        }

        /// <summary>
        /// Detaches from the previous Account, both this control's handler and the Account's own
        /// notification handlers, before binding to the new value. A value that is not an Account
        /// leaves Account null.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ( Account != null )
            {
                Account.PropertyChanged -= OnAccountPropertyChanged;
                Account.RemoveHandlers = true;
                Account.RemoveNotificationHandlers();

                Account = null;
            }
            
            if ( e.NewValue != null && e.NewValue is Account)
            {
                Account = e.NewValue as Account;
                Account.PropertyChanged += OnAccountPropertyChanged;
                
                // This initial state checks IsAuthenticated, UserName and Auth; the property
                // handler recomputes the state on the next Account notification.
                Auth_btn.IsEnabled = !Account.IsAuthenticated && !string.IsNullOrEmpty( Account.UserName ) && !string.IsNullOrEmpty( Account.Auth );
                
                var Site = SiteManager.Sites.Where( aSite => aSite.Identifier == Account.SiteID ).FirstOrDefault();
                
                if (Site != null)
                    UseWebAuthentication = Site.Metadata.UseWebAuthentication;
            }
        }
        
        /// <summary>
        /// Recomputes the button state and the authentication outcome after each Account property
        /// change. The cursor is reset first, ending Authenticate's wait cursor, even when
        /// notifications are being ignored.
        /// </summary>
        private void OnAccountPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Cursor = Cursors.Arrow;

            if (GetIgnoreNotifications())
            {
                return;
            }
            
            if ( !UseWebAuthentication )
            {
                // True unless a clips preset is required, a clips media type is selected and no
                // dependency is chosen. For example, with RequiresClipsPreset and
                // ClipsMediaTypeSelected both true and SelectedClipsDependency equal to
                // Guid.Empty, all three terms are false. In that case the button stays disabled
                // and IsAuthenticated becomes false.
                bool NeedsClipsSelected = ( !Account.RequiresClipsPreset || !Account.ClipsMediaTypeSelected || ( Account.RequiresClipsPreset && Account.SelectedClipsDependency != Guid.Empty ) );
                
                Auth_btn.IsEnabled = !Account.IsAuthorizing && 
                                     !Account.IsAuthenticated && 
                                     !string.IsNullOrEmpty( Account.UserName ) && 
                                     !string.IsNullOrEmpty( Account.Auth ) &&
                                     NeedsClipsSelected;
                
                // While authorization is running, only the button is updated; the outcome is
                // recomputed once IsAuthorizing turns false.
                if ( e.PropertyName == "IsAuthorizing" )
                {
                    if ( Account.IsAuthorizing )
                        return;
                }
                
                // Changing credentials clears the authorized and authenticated flags, so a new
                // authentication is required.
                if ( e.PropertyName == "UserName" || e.PropertyName == "Auth" )
                {
                    ResetAuthentication();
                }

                //  Check for an authorized status whenever we get a property
                //  update from the account
                Account.IsAuthenticated = Account.IsAuthorized && !string.IsNullOrEmpty( Account.PresetName ) && NeedsClipsSelected;

                // Success is reported through the error fields, with HasError set to true and a
                // success message. These writes are made with notifications suppressed.
                if (Account.IsAuthorized && !string.IsNullOrEmpty(Account.PresetName))
                {
                    SetIgnoreNotifications(true);
                    Account.HasError = true;
                    Account.ErrorMessage = "Authentication Succeeded";
                    SetIgnoreNotifications(false);
                }

                // Appends a period to a non-empty message that lacks one. For example,
                // "Authentication Succeeded" set just above becomes "Authentication Succeeded."
                // here. A message that already ends in "." is left unchanged.
                if ( !string.IsNullOrEmpty( Account.ErrorMessage ) && !Account.ErrorMessage.EndsWith( "." ) )
                {
                    SetIgnoreNotifications(true);
                    Account.ErrorMessage = Account.ErrorMessage + ".";
                    SetIgnoreNotifications(false);
                }
            }
            else
            {
                // Same rule as in the other branch. In web mode the button depends on
                // PresetName_tb's text instead of UserName and Auth.
                bool NeedsClipsSelected = ( !Account.RequiresClipsPreset || !Account.ClipsMediaTypeSelected || ( Account.RequiresClipsPreset && Account.SelectedClipsDependency != Guid.Empty ) );
                
                Auth_btn.IsEnabled = !Account.IsAuthorizing && 
                                     !Account.IsAuthenticated && 
                                     !string.IsNullOrEmpty( PresetName_tb.Text ) &&
                                     NeedsClipsSelected;
                
                // In web mode the outcome is recomputed only on an IsAuthorizing change, and only
                // once it has become false. Other changes just update the button.
                if( e.PropertyName == "IsAuthorizing" )
                {
                    if ( Account.IsAuthorizing )
                        return;
                    
                    Cursor = Cursors.Arrow;

                    //  Check for an authorized status whenever we get a
                    //  property update from the account
                    Account.IsAuthenticated = Account.IsAuthorized && !string.IsNullOrEmpty( Account.PresetName ) && NeedsClipsSelected;

                    if (Account.IsAuthorized && !string.IsNullOrEmpty(Account.PresetName))
                    {
                        SetIgnoreNotifications(true);
                        Account.HasError = true;
                        Account.ErrorMessage = "Authentication Succeeded";
                        SetIgnoreNotifications(false);
                    }

                    if (!string.IsNullOrEmpty(Account.ErrorMessage) && !Account.ErrorMessage.EndsWith("."))
                    {
                        SetIgnoreNotifications(true);
                        Account.ErrorMessage = Account.ErrorMessage + ".";
                        SetIgnoreNotifications(false);
                    }
                }
            }

            // Resets the cursor on every path that did not return early.
            Cursor = Cursors.Arrow;
        }
        #endregion
    }
}
