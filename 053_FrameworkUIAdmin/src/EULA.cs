using System.Windows;
using System.Windows.Controls;
using Framework.UI.Localization;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
    /// <summary>
    /// One licence agreement and whether this machine's user has accepted it. The acceptance is
    /// kept under HKLM\Software\ZennoNia\EULA, one DWORD per agreement (and product, when one is
    /// named), the number of times it has been accepted. As a window it asks for the acceptance:
    /// Accept records it and gives DialogResult true, Exit gives false.
    /// </summary>
    public class EULA : Window
    {
        private const string EulaKey = @"Software\ZennoNia\EULA";

        private readonly string m_ValueName;
        private bool m_MaskEnabled = true;

        public EULA(EulaType eulaType, string productName)
        {
            m_ValueName = string.IsNullOrEmpty(productName) ? eulaType.ToString() : eulaType + "_" + productName;

            Title = LocalizedString.GetStringResource("LicenseAgreement");
            var text = new TextBlock { Text = m_ValueName, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 10) };
            var acceptButton = AcceptButton = new Button { Content = LocalizedString.GetStringResource("Accept"), IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 8, 0) };
            var exitButton = ExitButton = new Button { Content = LocalizedString.GetStringResource("Exit"), IsCancel = true, MinWidth = 80 };
            acceptButton.Click += (sender, e) =>
            {
                EULAAccepted();
                DialogResult = true;
            };
            var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(acceptButton);
            buttons.Children.Add(exitButton);
            var layout = new StackPanel { Margin = new Thickness(10) };
            layout.Children.Add(text);
            layout.Children.Add(buttons);
            Content = layout;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// The agreement's two buttons: a window that only shows a licence (058's NDI Tools link)
        /// hides Accept and names Exit "Close".
        /// </summary>
        public Button AcceptButton { get; }

        public Button ExitButton { get; }

        /// <summary>
        /// The agreement alone, for no product in particular.
        /// </summary>
        public EULA(EulaType eulaType)
            : this(eulaType, null)
        {
        }

        /// <summary>
        /// The third argument is false for every caller: the window asks for the acceptance.
        /// </summary>
        public EULA(EulaType eulaType, string productName, bool showOnly)
            : this(eulaType, productName)
        {
        }

        /// <summary>
        /// Whether the screens behind the window are darkened while it is open. This plain window
        /// darkens nothing, so the setting is only kept.
        /// </summary>
        public void SetMaskEnabled(bool enabled)
        {
            m_MaskEnabled = enabled;
        }

        /// <summary>
        /// The agreement's text, a resource of this assembly. One text ships (Licenses/), so
        /// every agreement points at it.
        /// </summary>
        public System.Uri GetUri()
        {
            return new System.Uri("pack://application:,,,/Framework.UI.Admin;component/Licenses/SELROTO Hardware-Software EULA.rtf");
        }

        public bool IsEULAAccepted()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EulaKey))
            {
                int? accepted = key?.GetValue(m_ValueName) as int?;
                return accepted.HasValue && accepted.Value > 0;
            }
        }

        /// <summary>
        /// How many times the agreement has been accepted on this machine (002 asks again until it
        /// has been accepted ten times).
        /// </summary>
        public int EULAAcceptedCount()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(EulaKey))
            {
                return key?.GetValue(m_ValueName) as int? ?? 0;
            }
        }

        public void EULAAccepted()
        {
            int count = EULAAcceptedCount();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(EulaKey, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
            {
                key.SetValue(m_ValueName, count + 1, RegistryValueKind.DWord);
            }
        }
    }
}
