#nullable disable
using Framework;
using Framework.Publishing;
using Framework.Publishing.Descriptors;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Components.UI.Publishing.Controls
{
    public partial class FilecopyPanel : UserControl, IComponentConnector
    {
#if DECOMPILED_XAML_CONNECT
        // The decompiled generated code (these fields, InitializeComponent and Connect below) stays out
        // of the build: this part's filecopypanel.xaml generates the same.
        internal Rectangle dialog_outerwindow;
        internal Grid FileCopyPanelMainGrid;
        internal Grid PresetName_grd;
        internal TextBox Presetname_tb;
        internal Grid PathTextBlockAndButtons;
        internal Grid PathTextBox;
        internal TextBox RemoteMedia_tb1;
        internal Components.UI.Styles.OnyxButton DirectoryPicker_btn;
        internal Components.UI.Styles.OnyxButton DriveSpeedTestButton;
        internal Grid Controls_grid;
        internal Grid Textbox;
        internal TextBox Presetname_tb1;
        internal Components.UI.Styles.OnyxButton Auth_btn;
        internal Grid Warning_grid;
        private bool _contentLoaded;
#endif

        public Account Account { get; set; }

        public FilecopyPanel()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
                this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(this.OnLoaded);
            if (this.DataContext != null && this.DataContext is Account)
            {
                bool isValidLocation = false;
                this.Account = this.DataContext as Account;
                if (!string.IsNullOrEmpty(this.Account.RemoteMediaLocation))
                    isValidLocation = Directory.Exists(this.Account.RemoteMediaLocation) && !this.Account.RemoteMediaLocation.EndsWith(":");
                if (!this.Account.IsDefault)
                    this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & isValidLocation && this.Account.SelectedEncoding != null;
                else
                    this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & isValidLocation;
                this.Account.PropertyChanged += new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
            }
            if (this.Account != null)
                this.SetPublishFieldVisibility();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
            this.DirectoryPicker_btn.Click += new RoutedEventHandler(this.OnDirectoryPickerButtonClicked);
        }

        private void OnDirectoryPickerButtonClicked(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    this.Account.RemoteMediaLocation = folderBrowserDialog.SelectedPath;
            }
        }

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
            bool isValidLocation = false;
            if (!string.IsNullOrEmpty(this.Account.RemoteMediaLocation))
                isValidLocation = Directory.Exists(this.Account.RemoteMediaLocation) && !this.Account.RemoteMediaLocation.EndsWith(":");
            if (!this.Account.IsDefault)
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & isValidLocation && this.Account.SelectedEncoding != null;
            else
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & isValidLocation;
            this.Account.PropertyChanged += new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
        }

        private void OnAccountPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool isValidLocation = false;
            if (e.PropertyName == "SelectedEncodingGroup" && this.Account.SelectedEncodingGroup != null)
                this.SetPublishFieldVisibility();
            if (!string.IsNullOrEmpty(this.Account.RemoteMediaLocation))
                isValidLocation = Directory.Exists(this.Account.RemoteMediaLocation) && !this.Account.RemoteMediaLocation.EndsWith(":");
            if (!this.Account.IsDefault)
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & isValidLocation && this.Account.SelectedEncoding != null;
            else
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & isValidLocation;
        }

        public void SetPublishFieldVisibility()
        {
            if (this.Account.SelectedEncodingGroup == null)
                return;
            this.Account.CanSetMediaType = this.Account.SelectedEncodingGroup.SupportsStills && this.Account.SelectedEncodingGroup.SupportsClips;
            if (this.Account.MediaType != MediaType.PhotosAndClips)
                return;
            this.Account.MediaType = this.Account.CanSetMediaType ? MediaType.PhotosAndClips : (this.Account.SelectedEncodingGroup.SupportsClips ? MediaType.Clips : MediaType.Photos);
        }

#if DECOMPILED_XAML_CONNECT
        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "9.0.11.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
                return;
            this._contentLoaded = true;
            Application.LoadComponent((object)this, new Uri("/Components.UI.Publishing;component/controls/filecopypanel.xaml", UriKind.Relative));
        }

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
                    this.FileCopyPanelMainGrid = (Grid)target;
                    break;
                case 3:
                    this.PresetName_grd = (Grid)target;
                    break;
                case 4:
                    this.Presetname_tb = (TextBox)target;
                    break;
                case 5:
                    this.PathTextBlockAndButtons = (Grid)target;
                    break;
                case 6:
                    this.PathTextBox = (Grid)target;
                    break;
                case 7:
                    this.RemoteMedia_tb1 = (TextBox)target;
                    break;
                case 8:
                    this.DirectoryPicker_btn = (Components.UI.Styles.OnyxButton)target;
                    break;
                case 9:
                    this.DriveSpeedTestButton = (Components.UI.Styles.OnyxButton)target;
                    break;
                case 10:
                    this.Controls_grid = (Grid)target;
                    break;
                case 11:
                    this.Textbox = (Grid)target;
                    break;
                case 12:
                    this.Presetname_tb1 = (TextBox)target;
                    break;
                case 13:
                    this.Auth_btn = (Components.UI.Styles.OnyxButton)target;
                    break;
                case 14:
                    this.Warning_grid = (Grid)target;
                    break;
                default:
                    this._contentLoaded = true;
                    break;
            }
        }
#endif
    }
}
