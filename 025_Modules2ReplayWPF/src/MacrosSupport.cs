/*
 * Owns a hidden macros editor window, shows it on request and closes it when the session saves for
 * exit. SetOwnerHandle attaches the editor to a native owner window in two ways: it sets WPF's
 * private owner-handle field through reflection, and it writes the native owner slot with
 * SetWindowLong or SetWindowLongPtr.
 */
using Components.UI.Config;
using Components.UI.Macros;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Modules2.Replay.WPF
{
    public class MacrosSupport
    {

        MacrosExplorer m_Editor;
        /// <summary>
        /// Win32 index of the owner window slot used with SetWindowLongPtr.
        /// </summary>
        private static readonly int GWLP_HWNDPARENT = -8;


        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);
        private static IntPtr SetWindowLongPtr(IntPtr hWnd, int nIndex, IntPtr dwNewLong)
        {
            // A 64-bit process calls SetWindowLongPtr; a 32-bit process uses SetWindowLong, which
            // truncates the handle to 32 bits.
            if (IntPtr.Size == 8)
            {
                return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
            }
            else
            {
                return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
            }
        }

        public MacrosSupport()
        {
			m_Editor = new MacrosExplorer();
			m_Editor.Visibility = Visibility.Hidden;
            SessionHandler.GetSessionHandler().SaveForExit += OnSaveForExit;
		}

        public void ShowEditor()
        {
			if (null != m_Editor)
            {
                m_Editor.Show();
            }
		}

        public void SetOwnerHandle(long hwind)
        {
            IntPtr hwnd = (nint)hwind;
            // A zero handle is ignored and leaves OwnerHadleIsSet unchanged.
            if (hwnd != IntPtr.Zero)
            {
                typeof(Window).InvokeMember(
                    "_ownerHandle",
                    BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField,
                    null,
                    m_Editor,
                    new object[] { hwnd });
                SetWindowLongPtr(new WindowInteropHelper(m_Editor).Handle,
                    GWLP_HWNDPARENT, hwnd);
                OwnerHadleIsSet = true;
            }
        }

        private void OnSaveForExit(object sender, EventArgs e)
        {
            if (null != m_Editor)
                m_Editor.Close();

        }

        /// <summary>
        /// Set to true by the first SetOwnerHandle call with a non-zero handle; nothing here resets
        /// it.
        /// </summary>
        public bool OwnerHadleIsSet { get; private set; } = false;
    }
}
