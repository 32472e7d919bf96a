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
    public partial class FilecopyPanel : UserControl
    {

        public Account Account { get; set; }

        public FilecopyPanel()
        {
            if (!DesignerProperties.GetIsInDesignMode((DependencyObject)this))
                this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= new RoutedEventHandler(this.OnLoaded);
            if (this.DataContext != null && this.DataContext is Account)
            {
                bool result = false;
                this.Account = this.DataContext as Account;
                if (!string.IsNullOrEmpty(this.Account.RemoteMediaLocation))
                    result = Directory.Exists(this.Account.RemoteMediaLocation) && !this.Account.RemoteMediaLocation.EndsWith(":");
                if (!this.Account.IsDefault)
                    this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & result && this.Account.SelectedEncoding != null;
                else
                    this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & result;
                this.Account.PropertyChanged += new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
            }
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
                this.Account = (Account)null;
            }
            if (e.NewValue == null || !(e.NewValue is Account))
                return;
            this.Account = e.NewValue as Account;
            bool result = false;
            if (!string.IsNullOrEmpty(this.Account.RemoteMediaLocation))
                result = Directory.Exists(this.Account.RemoteMediaLocation) && !this.Account.RemoteMediaLocation.EndsWith(":");
            if (!this.Account.IsDefault)
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & result && this.Account.SelectedEncoding != null;
            else
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & result;
            this.Account.PropertyChanged += new PropertyChangedEventHandler(this.OnAccountPropertyChanged);
        }

        private void OnAccountPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            bool result = false;
            if (e.PropertyName == "SelectedEncodingGroup" && this.Account.SelectedEncodingGroup != null)
                this.SetPublishFieldVisibility();
            if (!string.IsNullOrEmpty(this.Account.RemoteMediaLocation))
                result = Directory.Exists(this.Account.RemoteMediaLocation) && !this.Account.RemoteMediaLocation.EndsWith(":");
            if (!this.Account.IsDefault)
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & result && this.Account.SelectedEncoding != null;
            else
                this.Account.IsAuthenticated = !string.IsNullOrEmpty(this.Account.PresetName) & result;
        }

        public void SetPublishFieldVisibility()
        {
            if (this.Account.SelectedEncodingGroup == null)
                return;
            this.Account.CanSetMediaType = this.Account.SelectedEncodingGroup.SupportsStills && this.Account.SelectedEncodingGroup.SupportsClips;
            if (this.Account.MediaType != MediaType.Both)
                return;
            this.Account.MediaType = this.Account.CanSetMediaType ? MediaType.Both : (this.Account.SelectedEncodingGroup.SupportsClips ? MediaType.Clips : MediaType.Stills);
        }
    }
}
