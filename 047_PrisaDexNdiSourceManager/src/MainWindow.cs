/*
 * Main window that loads saved camera entries from the current user's registry into a
 * NdiSourceManager, shows them through data binding and writes them back on OK or close. _initData
 * runs before InitializeComponent, so the camera list and DataContext are already set when the
 * window content is built. Cameras are added through the brand combo box and a modal dialog,
 * edited by double-click or an edit button, and removed by a button or the Space key. Saving
 * deletes the subkeys recorded at load time and then rewrites every camera as Camera0, Camera1 and
 * so on, in list order.
 */
using Microsoft.Win32;
using PrisaDex.ndiSourceManager;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Media;
using System.Diagnostics;
using Framework.UI;
using Framework.UI.Localization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrisaDex.NdiSourceManager
{
    public partial class MainWindow : System.Windows.Window
    {
        #region Variables

        /// <summary>
        /// Shared data source: _initData fills its CameraList and sets it as the window's
        /// DataContext.
        /// </summary>
        public NdiSourceManager ndiSourceManager = new NdiSourceManager();

        private bool _loaded = false;

        public EventHandler MainWindowLoadedHandler;

        public App theApp
        {
            get { return System.Windows.Application.Current as App; }
        }
        
        private String regPath = @"SOFTWARE\NDI\URLs";
        private RegistryKey cameraKey;
        /// <summary>
        /// Names of the subkeys read at startup whose type matched a brand; only these subkeys are
        /// deleted on save.
        /// </summary>
        private List<String> cameraKeyNames = new List<String>();

        #endregion

        #region Constructor/Loaded
        public MainWindow()
        {
            _initData();
            InitializeComponent();

            // When a host handle exists, the window is hidden from the taskbar and owned by the
            // host by setting Window's private _ownerHandle field through reflection, because the
            // Owner property only accepts a Window.
            if ( theApp.HostHwnd != IntPtr.Zero )
            {
                this.ShowInTaskbar = false;
                typeof( Window ).InvokeMember( "_ownerHandle",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField,
                    null, this, new object[] { theApp.HostHwnd } );
            }
	
            // TitleTextBlock exists only after InitializeComponent, so its localized text is set
            // here.
            TitleTextBlock.Text = LocalizedString.GetStringResource("IPSourceManager");
			TitleTextBlock.Margin = new Thickness(5, 0, 0, 0);

            Loaded += MainWindow_Loaded;
        }
        
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Loaded can fire more than once, and this flag makes the title and
            // MainWindowLoadedHandler run only on the first time.
            if (_loaded) return;
            _loaded = true;

			Title = LocalizedString.GetStringResource("IPSourceManager");

			if (null != MainWindowLoadedHandler)
                MainWindowLoadedHandler(this, e);
        }
        private void _initData()
        {
            // The key is opened writable so that SaveCameraDataToRegistry can delete and create
            // subkeys under it; if the key is missing, the else branch creates it.
            cameraKey = Registry.CurrentUser.OpenSubKey(regPath, true);
            if (cameraKey != null)
            {
                string[] subkeyNames = cameraKey.GetSubKeyNames();

                // Read all available camera registry entries
                for (int i = 0; i < subkeyNames.Length; i++)
                {
                    RegistryKey cameraRegKey = Registry.CurrentUser.OpenSubKey(regPath + @"\" + subkeyNames[i], false);
                    if (cameraRegKey != null)
                    {
                        Dictionary<string, string> cameraConfig =
                            new Dictionary<string, string>();

                        // Read all known camera properties 
                        cameraConfig["cameraType"] = (string)cameraRegKey.GetValue("CameraType", "");
                        cameraConfig["name"] = (string)cameraRegKey.GetValue("Name", "");
                        cameraConfig["memo"] = (string)cameraRegKey.GetValue("Memo", "");
                        cameraConfig["ip"] = (string)cameraRegKey.GetValue("IP", "");
                        // Port, StreamIndex and the mode flags are cast to int, so they must be
                        // stored as DWord values, which is how the models' SaveToRegistry methods
                        // write Port, StreamIndex and UdpMode.
                        cameraConfig["port"] = ((int)cameraRegKey.GetValue("Port", 554)).ToString();
                        cameraConfig["username"] = (string)cameraRegKey.GetValue("Username", "");
                        cameraConfig["password"] = (string)cameraRegKey.GetValue("Password", "");
                        cameraConfig["cameraPath"] = (string)cameraRegKey.GetValue("CameraPath", "");
                        cameraConfig["streamIndex"] = ((int)cameraRegKey.GetValue("StreamIndex", -1)).ToString();
                        cameraConfig["previewMode"] = (int)cameraRegKey.GetValue("PreviewMode", 1) == 1 ? "True" : "False";
                        // A missing UdpMode value reads as 1, so an entry without it loads in UDP
                        // mode.
                        cameraConfig["udpMode"] = (int)cameraRegKey.GetValue("UdpMode", 1) == 1 ? "True" : "False";
                        cameraConfig["listenMode"] = (int)cameraRegKey.GetValue("ListenMode", 1) == 1 ? "True" : "False";

                        // Find camera brand
                        CameraBrand cameraBrand = null;
                        foreach (CameraBrand brand in ndiSourceManager.CameraBrands)
                        {
                            // Null entries in CameraBrands are skipped and the first brand whose
                            // CameraType matches the stored CameraType is used. Entries with no
                            // match are neither loaded nor recorded for deletion.
                            if (brand != null && brand.CameraType == cameraConfig["cameraType"])
                            {
                                cameraBrand = brand;
                                break;
                            }
                        }
                        if (cameraBrand != null)
                        {
                            // Instantiate camera
                            this.ndiSourceManager.CameraList.Add(cameraBrand.CreateCameraModel(cameraConfig));
                            // Store sub key index for deletion
                            this.cameraKeyNames.Add(subkeyNames[i]);
                        }

                    }
                }
            }
            else
            {
                cameraKey = Registry.CurrentUser.CreateSubKey(regPath);
            }
            // This is set whether or not the key already existed, so the window always binds to
            // ndiSourceManager.
            this.DataContext = ndiSourceManager;
        }
        
#endregion

#region UI EventHandlers

        private void Header_grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void ComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            ComboBox combobox = sender as ComboBox;
            // Setting SelectedIndex to -1 further down raises SelectionChanged again, and this
            // guard ignores that second call.
            if ( combobox == null || combobox.SelectedIndex == -1 )
            {
	            return;
	        }
			CameraBrand brand = ndiSourceManager.CameraBrands.ElementAt( combobox.SelectedIndex );

            // Clearing the selection lets the user pick the same brand again next time.
            combobox.SelectedIndex = -1;

			Int32 cameraNr = 1;
            IpCameraModel model;
	        // The new camera is numbered after all existing cameras that share the brand's
	        // Manufacturer: with two such cameras in the list, cameraNr ends at 3 and the default
	        // name is the Manufacturer followed by " 3".
	        for (Int32 i = 0; i < ndiSourceManager.CameraList.Count; i++)
	        {
		        if (ndiSourceManager.CameraList[i].Manufacturer == brand.Manufacturer)
			        cameraNr++;
	        }

	        IpCameraModel ipCameraModel = brand.CreateCameraModel();
            ipCameraModel.CameraName = brand.Manufacturer + " " + cameraNr;

	        model = (IpCameraModel)DialogModel.OpenDialog(ipCameraModel, Application.Current.MainWindow );
		    model.Close();

            // The camera is added only when DialogResult is true; false or null discards it.
            if ( model.DialogResult.GetValueOrDefault() )
                ndiSourceManager.CameraList.Add( model  );
        }
        private static int GetBuildNumber()
        {
			Int32 result = 0;
			// Reads the assembly's AssemblyBuildNumber attribute; if there is none, the result
			// stays 0.
			object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyBuildNumber), false);
		    if (attributes.Length != 0)
		    {
				AssemblyBuildNumber versionAtt = ( AssemblyBuildNumber )attributes.First();
				if (versionAtt != null)
			    {
				    result = versionAtt.Value;
			    }
		    }

		    return result;
        }

        public void OpenEditDialog( IpCameraModel model )
        {
            IpCameraModel result = ( IpCameraModel )DialogModel.OpenDialog( model, Application.Current.MainWindow );
            result.Close();
            if( !result.DialogResult.GetValueOrDefault() )
            {
                // Removing and inserting at the same index keeps the camera's place in the list,
                // which also keeps its CameraN subkey number on the next save.
                var indexOf = ndiSourceManager.CameraList.IndexOf( model );
                ndiSourceManager.CameraList.RemoveAt( indexOf );
                ndiSourceManager.CameraList.Insert( indexOf, result );
            }
        }
        

        public void ListView_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            // The model is the DataContext of the element that was actually clicked, such as a
            // text block inside a list item.
            IpCameraModel model = ((FrameworkElement) e.OriginalSource).DataContext as IpCameraModel;

	    	// Only works when double clicking item area.  Clicking empty area results in model == null
            if( model != null )
            {
                OpenEditDialog( model );
            }
        }

        public void OnEditItemClicked( object sender, RoutedEventArgs args )
        {
            Button senderButton = sender as Button;
            if( senderButton == null ) return;

            IpCameraModel model = senderButton.DataContext as IpCameraModel;
            OpenEditDialog( model );
        }

        private void OnPreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
        {
            Button senderButton = sender as Button;
            if( senderButton == null ) return;

            IpCameraModel model = senderButton.DataContext as IpCameraModel;
            // Removes the camera bound to the button; Remove does nothing if the model is null or
            // not in the list.
            ndiSourceManager.CameraList.Remove( model );
        }

        #region Registry
        private void SaveCameraDataToRegistry()
        {
            // Remove well-known camera keys from registry to avoid dangling subkeys
            while (this.cameraKeyNames.Count > 0)
            {
                String cameraKeyName = this.cameraKeyNames[0];
                this.cameraKey.DeleteSubKey(cameraKeyName);
                this.cameraKeyNames.RemoveAt(0);
            }

            // Write all camera configs to registry
            for (int i = 0; i < this.ndiSourceManager.CameraList.Count; i++)
            {
                IpCameraModel cameraModel = this.ndiSourceManager.CameraList[i];
                // Subkeys are renumbered from Camera0 in list order, so a camera's subkey name can
                // change between saves; SaveToRegistry closes each subkey after writing it.
                string camKey = "Camera" + i.ToString();
                RegistryKey camRegKey = this.cameraKey.CreateSubKey(camKey);
                cameraModel.SaveToRegistry(camRegKey);
            }
        }
        #endregion

        public void OnMinimizeClicked( object sender, RoutedEventArgs args)
        {
            this.WindowState = WindowState.Minimized;
        }

        public void OnCloseClicked( object sender, RoutedEventArgs args )
        {
            SaveCameraDataToRegistry();
            // Exit application
            Application.Current.Shutdown(1);
        }

        public void OnOkayClicked( object sender, RoutedEventArgs args )
        {
            SaveCameraDataToRegistry();
            // Saves before closing; unlike the close button, this does not shut down the
            // application.
            this.Close();
        }

        public void OnCancelClicked( object sender, RoutedEventArgs args )
        {
            // Closes without saving, so the registry keeps whatever was last written.
            this.Close();
        }

        #endregion

        #region class methods
        
        /// <summary>
        /// Climbs the visual tree one parent at a time until it finds a T; returns null for a null
        /// child or when it reaches the root.
        /// </summary>
        public T GetAncestorOfType<T>( FrameworkElement child ) where T : FrameworkElement{
		    if( child == null ) return null;
            
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent != null && !(parent is T)) {
                return GetAncestorOfType<T>((FrameworkElement) parent);
            }
            
            return (T) parent;
        }

        private void OnKeyDownHandler( object sender, KeyEventArgs e )
        {
            if( e.Key == Key.Space )
            {
                IInputElement element = FocusManager.GetFocusedElement( this );
                // Only a focused ListViewItem leads to a list; any other focused element gives
                // null, and the key press is ignored.
                ListView listView = GetAncestorOfType<ListView>( element as ListViewItem );
                if( listView == null ) return;

                ndiSourceManager.CameraList.RemoveAt( listView.SelectedIndex );
            }
        }

        #endregion

        public virtual void OnLogoMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        public virtual void OnLogoMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        public void OnUrlClicked(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo { FileName = "http://www.vendor.example", UseShellExecute = true });
        }
    }
}
