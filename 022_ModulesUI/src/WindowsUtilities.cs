/*
 * Removes entries from the current user's file-dialog size history whose data, read as UTF-16
 * text, begins with "Application.", ignoring case.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Framework.UI;
using Microsoft.Win32;

namespace Modules.UI
{
    public class WindowsUtilities
    {
        public static void CleanFileDialogPositioning()
        {
            // Opened writable so that values can be deleted; a missing key leaves nothing to do.
            var keyCIDMRU = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\ComDlg32\CIDSizeMRU", true);

            if (keyCIDMRU != null)
            {
                CleanKey(keyCIDMRU);
            }
        }

        static void CleanKey(RegistryKey rkey)
        {
            foreach (string regValueKey in rkey.GetValueNames())
            {
                try
                {
                    // Non-binary values come back as null and make GetString throw. That failure,
                    // like any other, just skips the value.
                    byte[] rawIdBytes = rkey.GetValue(regValueKey, "") as byte[];
                    string value = Encoding.Unicode.GetString(rawIdBytes);

                    if (value.StartsWith("Application.", StringComparison.OrdinalIgnoreCase))
                    {
                        rkey.DeleteValue(regValueKey);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
