/*
 * Window for choosing a mode string and an IP address, both stored as values under a machine-wide
 * registry key. Components are initialized first, because SetSelectionOnCombo touches the combo
 * box. The constructor then reads both values, creating the key with defaults if it is missing,
 * and selects the matching combo entry. Choosing an entry stores its tag as the mode, writes both
 * values back, and shows the IP address grid only for the third mode. Changing IpAddress also
 * writes both values, while setting ManusMode alone only raises a notification.
 */
using System;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using Framework.UI.Admin;
using Framework.UI.Localization;

using ScreenSwitcher = Framework.UI.Admin.ScreenSwitcher;

using FrameWork.Versions.Base.CLR;

namespace PrisaDex.AdministratorMode
{
    public partial class ManusAdminNCSModeWindow: Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region Constructors

        public ManusAdminNCSModeWindow()
        {
            InitializeComponent();

            // A stored value that is not a string reads as null, so the empty checks below fall
            // back to the same defaults ReadFromRegistry uses.
            Tuple<string, string> rv = ReadFromRegistry();
            ManusMode = !string.IsNullOrEmpty(rv.Item1) ? rv.Item1 : "iNews";
            // This runs the IpAddress setter, which writes both registry values. ManusMode is
            // already set at this point, so the write stores the mode and address just read.
            IpAddress = !string.IsNullOrEmpty(rv.Item2) ? rv.Item2 :  "127.0.0.1";

            // A mode string other than the three known ones leaves the combo box selection
            // unchanged.
            SetSelectionOnCombo();
        }

        #endregion

        private string _VersionPath = @"SOFTWARE\ZennoNia\Version\";
        private string _IpAddress;
        private string _ManusValueName = "manus_value";
        private string _ManusIpValueName = "manus_mse_ip";
        private string _ManusMode;

        public string IpAddress
        {
            get
            {
                return _IpAddress;
            }

            set
            {
                // Equal values return early, so the registry is written only on a real change.
                if (_IpAddress == value)
                    return;

                _IpAddress = value;
                NotifyPropertyChanged("IpAddress");

                WriteToRegistry();
            }
        }

        public string ManusMode
        {
            get
            {
                return _ManusMode;
            }

            set
            {
                // Unlike IpAddress, this setter never writes to the registry; the combo box
                // handler does the writing.
                if (_ManusMode == value)
                    return;
                
                _ManusMode = value;
                NotifyPropertyChanged("ManusMode");
            }
        }

        #region UI

        private void CloseWindowButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SelectNCSProtocolComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null)
                return;


            ComboBoxItem item = comboBox.SelectedItem as ComboBoxItem;

            if (item == null)
            {
                return;
            }

            // The handler assigns the field rather than the property, so no ManusMode change
            // notification is raised for this update.
            _ManusMode = item.Tag.ToString();
            WriteToRegistry();


            // Hidden, unlike Collapsed, keeps the grid's layout space when it is not shown.
            IPAddressStackGrid.Visibility = item.Tag.ToString() == "Showmaker" ? Visibility.Visible : Visibility.Hidden;
        }

        private void SetSelectionOnCombo()
        {
            // Indexes 0, 1 and 2 assume the combo box lists the three modes in this order.
            switch ( ManusMode )
            {
                case "iNews":
                    {
                        SelectNCSProtocolComboBox.SelectedIndex = 0;
                        break;
                    }
                case "Mos":
                    {
                        SelectNCSProtocolComboBox.SelectedIndex = 1;
                        break;
                    }
                case "Showmaker":
                    {
                        SelectNCSProtocolComboBox.SelectedIndex = 2;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void WriteToRegistry()
        {
            try
            {
                // If the key is missing or cannot be opened for writing, the exception raised
                // inside the try is swallowed and nothing is stored.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_VersionPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    key.SetValue(_ManusValueName, _ManusMode);
                    key.SetValue(_ManusIpValueName, _IpAddress);
                }
            }
            catch
            {
            }
        }
        private Tuple<string, string> ReadFromRegistry()
        {
            string sltx = "iNews";
            string rtip = "127.0.0.1";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(_VersionPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // When the key is missing, it is created holding the defaults, and those
                    // defaults are returned.
                    if (key == null)
                    {
                        using (RegistryKey keySet = Registry.LocalMachine.CreateSubKey(_VersionPath, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
                        {
                            keySet.SetValue(_ManusValueName, sltx);
                            keySet.SetValue(_ManusIpValueName, rtip);
                        }
                    }
                    else
                    {
                        // The second GetValue argument applies when a value is absent. A stored
                        // non-string value becomes null through as.
                        sltx = key?.GetValue(_ManusValueName, sltx) as string;
                        rtip = key?.GetValue(_ManusIpValueName, rtip) as string;
                    }
                }
            }
            catch
            {
                // On any failure, the values gathered so far are returned; these are the defaults
                // unless the reads already succeeded.
                return new Tuple<string, string>(sltx, rtip);
            }
            return new Tuple<string, string>(sltx, rtip);

        }

        #endregion
    }
}
