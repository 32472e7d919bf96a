using Framework;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace Components.UI.Publishing.Controls
{
    public partial class FTPPanel : UserControl, IComponentConnector
    {
        private bool _IgnoreNotifications;
#if DECOMPILED_XAML_CONNECT
        // The decompiled generated code (these fields, InitializeComponent and Connect below) stays out
        // of the build: this part's ftppanel.xaml generates the same.
        internal Rectangle dialog_outerwindow;
        internal Grid PresetName_grid;
        internal TextBox Presetname_tb;
        internal Grid Username_grd;
        internal TextBox Username_tb2;
        internal Grid Password_grd;
        internal AccountConfigurationPasswordBox Password_tb1;
        internal Grid RemoteMedia_grd;
        internal TextBox RemoteMedia_tb;
        internal Components.UI.Styles.OnyxButton Authorization_btn;
        private bool _contentLoaded;
#endif

        public Account Account { get; set; }

        private object SyncContext = new object();

        public FTPPanel()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.InitializeComponent();
        }

        private void Authenticate()
        {
            Site site = Framework.Publishing.SiteManager.Sites.Where<Site>(aSite => aSite.Identifier == this.Account.SiteID).FirstOrDefault<Site>();
            if (this.Account != null)
            {
                this.Account.HasError = false;
                this.Account.ErrorMessage = string.Empty;
            }
            this.Cursor = Cursors.Wait;
            this.Authorization_btn.IsEnabled = false;
            site?.TryAuthenticate(this.Account);
        }

        private void ResetAuthentication()
        {
            if (this.Account == null)
                return;
            this.SetIgnoreNotifications(true);
            this.Account.IsAuthorized = false;
            this.Account.IsAuthenticated = false;
            this.Account.HasError = false;
            this.Account.ErrorMessage = string.Empty;
            this.SetIgnoreNotifications(false);
        }

        private void SetIgnoreNotifications(bool value)
        {
            lock (this.SyncContext)
                this._IgnoreNotifications = value;
        }

        private bool GetIgnoreNotifications()
        {
            bool ignoreNotifications = false;
            lock (this.SyncContext)
                ignoreNotifications = this._IgnoreNotifications;
            return ignoreNotifications;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(this.OnLoaded);
            if (this.DataContext != null && this.DataContext is Account)
            {
                this.Account = this.DataContext as Account;
                this.Account.PropertyChanged += new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
                this.Authorization_btn.IsEnabled = !this.Account.IsAuthenticated && !string.IsNullOrEmpty(this.Account.UserName) && !string.IsNullOrEmpty(this.Account.Auth);
            }
            this.Authorization_btn.Click += new RoutedEventHandler(this.OnAuthenticateButtonClicked);
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
        }

        private void OnAuthenticateButtonClicked(object sender, RoutedEventArgs e) => this.Authenticate();

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Account != null)
            {
                this.Account.PropertyChanged -= new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
                this.Account.RemoveHandlers = true;
                this.Account.RemoveNotificationHandlers();
                this.Account = null;
            }
            if (e.NewValue == null || !(e.NewValue is Account))
                return;
            this.Account = e.NewValue as Account;
            this.Account.PropertyChanged += new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
            this.Authorization_btn.IsEnabled = !this.Account.IsAuthenticated && !string.IsNullOrEmpty(this.Account.UserName) && !string.IsNullOrEmpty(this.Account.Auth);
        }

        private void OnAccountPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.GetIgnoreNotifications() || e.PropertyName == "IsAuthorizing" && this.Account.IsAuthorizing)
                return;
            this.Cursor = Cursors.Arrow;
            if (e.PropertyName == "UserName" || e.PropertyName == "Auth" || e.PropertyName == "RemoteMediaLocation")
                this.ResetAuthentication();
            this.Account.IsAuthenticated = this.Account.IsAuthorized && !string.IsNullOrEmpty(this.Account.PresetName) && !string.IsNullOrEmpty(this.Account.RemoteMediaLocation) && this.Account.SelectedEncoding != null;
            this.Authorization_btn.IsEnabled = !this.Account.IsAuthorized && !string.IsNullOrEmpty(this.Account.UserName) && !string.IsNullOrEmpty(this.Account.Auth) && !string.IsNullOrEmpty(this.Account.RemoteMediaLocation);
            if (!this.Account.IsAuthenticated)
                return;
            this.SetIgnoreNotifications(true);
            this.Account.HasError = true;
            this.Account.ErrorMessage = "Authentication Succeeded";
            this.SetIgnoreNotifications(false);
        }

#if DECOMPILED_XAML_CONNECT
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            Application.LoadComponent((object)this, new Uri("/Components.UI.Publishing;component/controls/ftppanel.xaml", UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
        internal Delegate _CreateDelegate(Type delegateType, string handler) => Delegate.CreateDelegate(delegateType, (object)this, handler);

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    this.dialog_outerwindow = (Rectangle)target;
                    break;
                case 2:
                    this.PresetName_grid = (Grid)target;
                    break;
                case 3:
                    this.Presetname_tb = (TextBox)target;
                    break;
                case 4:
                    this.Username_grd = (Grid)target;
                    break;
                case 5:
                    this.Username_tb2 = (TextBox)target;
                    break;
                case 6:
                    this.Password_grd = (Grid)target;
                    break;
                case 7:
                    this.Password_tb1 = (AccountConfigurationPasswordBox)target;
                    break;
                case 8:
                    this.RemoteMedia_grd = (Grid)target;
                    break;
                case 9:
                    this.RemoteMedia_tb = (TextBox)target;
                    break;
                case 10:
                    this.Authorization_btn = (Components.UI.Styles.OnyxButton)target;
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
#endif
    }
}
