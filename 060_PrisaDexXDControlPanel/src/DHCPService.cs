/*
 * Keeps the DHCP helper's on/off state in memory and in a single registry string value. The
 * constructor reads that value once. Each later change made through DHCPEnabled writes the value
 * back and then raises PropertyChanged, so a WPF binding sees the new state after the registry has
 * been updated. All registry errors are swallowed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Framework.UI.Admin;
using PrisaDex;

namespace PrisaDex.XDControlPanel
{
    /// <summary>
    /// Holds whether the DHCP helper is enabled and mirrors every change into the DHCPService value
    /// under HKLM SOFTWARE\ZennoNia as "Enabled" or "Disabled".
    /// </summary>
    public class DHCPService : INotifyPropertyChanged
    {
        public const string MINI_DHCP_LITE_FILENAME = "Application.DHCPLite.x64.exe";
        private bool m_DHCPEnabled = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool DHCPEnabled
        {
            get { return m_DHCPEnabled; }
            set
            {
                // Assigning the current value does nothing, so no registry write happens and no
                // change event is raised.
                if (m_DHCPEnabled == value)
                    return;

                m_DHCPEnabled = value;
                // A registry failure inside RegistryKeySetting is swallowed, so the in-memory flag
                // and the PropertyChanged event still change even if the write did not happen.
                RegistryKeySetting(m_DHCPEnabled ? "Enabled" : "Disabled");
                OnPropertyChanged("DHCPEnabled");
            }
        }
        private string m_versionPath = "SOFTWARE\\ZennoNia\\";
        private string m_DHCPServiceKeyName = "DHCPService";

        public DHCPService()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(m_versionPath))
                {
                    // Only an explicit "Disabled" (in any letter case) turns the flag off. A
                    // missing key or value reads as null and gives true. If an exception is thrown
                    // before this assignment, the flag keeps its initial false.
                    m_DHCPEnabled = !string.Equals(key?.GetValue(m_DHCPServiceKeyName) as string, "Disabled", System.StringComparison.OrdinalIgnoreCase);
                }
            }
            catch {}
        }

        private void RegistryKeySetting(string newValue = null)
        {
            string INIFileSetting = "Enabled";

            // Called with no argument, null or an empty string, the method falls back to writing
            // "Enabled".
            if (!string.IsNullOrEmpty(newValue))
            {
                INIFileSetting = newValue;
            }

            try 
            {
                using (RegistryKey registryCheck1 = Registry.LocalMachine.OpenSubKey(m_versionPath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    // The value is rewritten when the key is missing, when an explicit value was
                    // passed, or when the stored value is not a string. The DHCPEnabled setter
                    // always passes a value, so every call from it writes.
                    if (registryCheck1 == null 
                        || !string.IsNullOrEmpty(newValue)
                        || registryCheck1?.GetValue(m_DHCPServiceKeyName) is not string)
                    {
                        // CreateSubKey opens the key, creating it if needed, and applies the
                        // security object returned by the helper.
                        using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(m_versionPath, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
                        {
                            regKey.SetValue(m_DHCPServiceKeyName, INIFileSetting);
                        }
                    }
                }
            }
            catch {}
        }

        private void OnPropertyChanged(string prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }
}
