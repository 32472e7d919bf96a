using Microsoft.Win32;

namespace Framework.UI.Admin
{
    /// <summary>
    /// One licence agreement and whether this machine's user has accepted it. The acceptance is
    /// kept under HKLM\Software\ZennoNia\EULA, one DWORD per agreement (and product, when one is
    /// named), 1 once accepted.
    /// </summary>
    public class EULA
    {
        private const string EulaKey = @"Software\ZennoNia\EULA";

        private readonly string m_ValueName;

        public EULA(EulaType eulaType, string productName)
        {
            m_ValueName = string.IsNullOrEmpty(productName) ? eulaType.ToString() : eulaType + "_" + productName;
        }

        public bool IsEULAAccepted()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EulaKey))
            {
                int? accepted = key?.GetValue(m_ValueName) as int?;
                return accepted.HasValue && accepted.Value > 0;
            }
        }

        public void EULAAccepted()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EulaKey, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
            {
                key.SetValue(m_ValueName, 1, RegistryValueKind.DWord);
            }
        }
    }
}
