using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Watches the mouse everywhere on the desktop while hooked (a low-level mouse hook), so a PTZ
    /// drag that started on a preview ends when the left button is let go, wherever the mouse is.
    /// </summary>
    public class MouseController
    {
        private const int WH_MOUSE_LL = 14;
        private const int WM_LBUTTONUP = 0x0202;

        private delegate IntPtr LowLevelMouseProc(int nCode, IntPtr wParam, IntPtr lParam);

        // The delegate is kept in a field: the hook calls it until it is removed.
        private readonly LowLevelMouseProc m_Proc;
        private IntPtr m_Hook = IntPtr.Zero;

        public event Action<MSLLHOOKSTRUCT> LeftButtonUp;

        public MouseController()
        {
            m_Proc = HookCallback;
        }

        public void Hook()
        {
            if (m_Hook != IntPtr.Zero)
                return;
            using (Process process = Process.GetCurrentProcess())
            using (ProcessModule module = process.MainModule)
            {
                m_Hook = SetWindowsHookEx(WH_MOUSE_LL, m_Proc, GetModuleHandle(module.ModuleName), 0);
            }
        }

        public void Unhook()
        {
            if (m_Hook == IntPtr.Zero)
                return;
            UnhookWindowsHookEx(m_Hook);
            m_Hook = IntPtr.Zero;
        }

        private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && (int)wParam == WM_LBUTTONUP)
            {
                MSLLHOOKSTRUCT info = Marshal.PtrToStructure<MSLLHOOKSTRUCT>(lParam);
                LeftButtonUp?.Invoke(info);
            }
            return CallNextHookEx(m_Hook, nCode, wParam, lParam);
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelMouseProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);
    }
}
