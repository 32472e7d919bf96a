/*
 * Window that switches a DHCP service on or off and keeps the choice as a text value under a
 * machine-wide registry key. The constructor reads that value, or first creates it, through
 * RegistryKeySetting before the component is initialized. Afterwards, each real change to
 * DHCPEnabled kills the running helper processes when disabling, raises a change notification for
 * bindings, and writes "Enabled" or "Disabled" back through the same method.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;

using System.Windows;
using System.ComponentModel;


using Microsoft.Win32;

using Framework.UI.Admin;
using ScreenSwitcher = Framework.UI.Admin.ScreenSwitcher;
using System.Windows.Controls;
using FrameWork.Versions.Base.CLR;

namespace PrisaDex.AdministratorMode
{
    public partial class DHCPServiceWindow: Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private const string MINI_DHCP_LITE_FILENAME = "Application.DHCPLite.x64.exe";

        private string m_versionPath = @"SOFTWARE\ZennoNia\";
        private string m_DHCPServiceKeyName = "DHCPService";
        private bool m_DHCPEnabled;

        #region Constructors

        public DHCPServiceWindow()
        {
            // The backing field starts as false, so only a true result passes the setter's
            // equality check; that path notifies and rewrites "Enabled". A false result returns
            // early, without killing processes or writing.
            DHCPEnabled = RegistryKeySetting();
            InitializeComponent();
        }
        #endregion

        public bool DHCPEnabled
        {
            get
            {
                return m_DHCPEnabled;
            }
            set
            {
                if (m_DHCPEnabled == value)
                    return;

                m_DHCPEnabled = value;
                if (!m_DHCPEnabled)
                {
                    // The lookup name is the file name without ".exe", because GetProcessesByName
                    // matches process names without the extension.
                    foreach (Process myProc in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(MINI_DHCP_LITE_FILENAME)))
                    {
                        myProc.Kill();                      
                    }
                }
            
                NotifyPropertyChanged("DHCPEnabled");
                RegistryKeySetting(m_DHCPEnabled ? "Enabled" : "Disabled");
            }
        }

        private bool RegistryKeySetting(string newValue = null)
        {
            string value = "Enabled";
            string returnValue = null;

            if (!string.IsNullOrEmpty(newValue))
            {
                value = newValue;
            }

            try
            {
                using( RegistryKey key = Registry.LocalMachine.OpenSubKey(m_versionPath, RegistryKeyPermissionCheck.ReadWriteSubTree) )
                {
                    // The value is written when the key is missing, when a new value was passed
                    // in, or when the stored value is absent or not a string; otherwise the stored
                    // text stays in returnValue. With no argument, the write stores the default
                    // "Enabled".
                    if (key == null || !string.IsNullOrEmpty(newValue) || (returnValue = (key?.GetValue(m_DHCPServiceKeyName) as string)) == null)
                    {
                        using (RegistryKey keySet = Registry.LocalMachine.CreateSubKey(m_versionPath, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
                        {
                            keySet.SetValue(m_DHCPServiceKeyName, value);
                            returnValue = value;
                        }
                    }
                }
            }
            catch
            {
                // Any registry failure, such as missing rights, reports the service as enabled.
                return true;
            }

            // Only the text "Disabled", in any casing, yields false. "Enabled", null or any other
            // text yields true.
            return !(returnValue?.Equals("Disabled", StringComparison.OrdinalIgnoreCase) == true);
        }

        #region UI

        private void CloseWindowButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
