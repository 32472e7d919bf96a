// Framework.UI's low-level keyboard hook, the product's own class, written from its callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Framework.UI
{
    /// <summary>
    /// Raises the keys pressed and released anywhere while the program runs, through Windows'
    /// low-level keyboard hook (user32), on the thread that made the hook (which must pump messages,
    /// as a WPF window's thread does). A key a handler marks Handled goes no further. Ctrl+V+T held
    /// together sets ForceAppExit. Dispose removes the hook.
    /// </summary>
    public class KeyboardHook : IDisposable
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public uint vkCode;
            public uint scanCode;
            public uint flags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        // The delegate is kept in a field so the collector leaves it while Windows calls it.
        private readonly LowLevelKeyboardProc m_Proc;
        private readonly HashSet<Key> m_Down = new HashSet<Key>();
        private IntPtr m_Hook;

        public event EventHandler<KeyboardHookEventArgs> KeyDown;

        public event EventHandler<KeyboardHookEventArgs> KeyUp;

        public KeyboardHook()
        {
            m_Proc = HookProc;
            using (Process process = Process.GetCurrentProcess())
            using (ProcessModule module = process.MainModule)
            {
                m_Hook = SetWindowsHookEx(WH_KEYBOARD_LL, m_Proc, GetModuleHandle(module.ModuleName), 0);
            }
        }

        private IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                int message = wParam.ToInt32();
                bool down = message == WM_KEYDOWN || message == WM_SYSKEYDOWN;
                bool up = message == WM_KEYUP || message == WM_SYSKEYUP;
                if (down || up)
                {
                    var info = Marshal.PtrToStructure<KBDLLHOOKSTRUCT>(lParam);
                    Key key = KeyInterop.KeyFromVirtualKey((int)info.vkCode);
                    bool isRepeat = down && m_Down.Contains(key);
                    if (down)
                        m_Down.Add(key);
                    else
                        m_Down.Remove(key);

                    // As WPF reports them: a key that comes with Alt (a system key message) is
                    // Key.System, the key itself in SystemKey.
                    bool system = message == WM_SYSKEYDOWN || message == WM_SYSKEYUP;
                    var args = new KeyboardHookEventArgs
                    {
                        Key = system ? Key.System : key,
                        SystemKey = system ? key : Key.None,
                        IsRepeat = isRepeat,
                        ForceAppExit = (m_Down.Contains(Key.LeftCtrl) || m_Down.Contains(Key.RightCtrl))
                            && m_Down.Contains(Key.V) && m_Down.Contains(Key.T),
                    };
                    (down ? KeyDown : KeyUp)?.Invoke(this, args);
                    if (args.Handled)
                        return new IntPtr(1);
                }
            }
            return CallNextHookEx(m_Hook, nCode, wParam, lParam);
        }

        public void Dispose()
        {
            if (m_Hook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(m_Hook);
                m_Hook = IntPtr.Zero;
            }
        }
    }
}
