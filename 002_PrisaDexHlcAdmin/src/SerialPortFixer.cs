using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace PrisaDex.HlcAdmin
{
    /// <summary>
    /// Clears the Windows driver's abort-on-error flag of a COM port before SerialPort opens it;
    /// with the flag set, a line error makes every later read and write fail. Other systems have
    /// no such flag, so there it does nothing.
    /// </summary>
    public static class SerialPortFixer
    {
        private const uint GENERIC_READ_WRITE = 0xC0000000;
        private const uint OPEN_EXISTING = 3;
        private const int DCB_FLAGS_OFFSET = 8;
        private const int ABORT_ON_ERROR_BIT = 14;

        public static void Execute(string portName)
        {
            if (!OperatingSystem.IsWindows())
                return;

            using (SafeFileHandle handle = CreateFile(@"\\.\" + portName, GENERIC_READ_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    throw new IOException(new Win32Exception(Marshal.GetLastWin32Error()).Message);

                // DCB: DCBlength, BaudRate, then the 32 bit-field flags; 28 bytes in all.
                IntPtr dcb = Marshal.AllocHGlobal(28);
                try
                {
                    Marshal.WriteInt32(dcb, 28);
                    if (!GetCommState(handle, dcb))
                        throw new IOException(new Win32Exception(Marshal.GetLastWin32Error()).Message);

                    int flags = Marshal.ReadInt32(dcb, DCB_FLAGS_OFFSET);
                    Marshal.WriteInt32(dcb, DCB_FLAGS_OFFSET, flags & ~(1 << ABORT_ON_ERROR_BIT));

                    if (!SetCommState(handle, dcb))
                        throw new IOException(new Win32Exception(Marshal.GetLastWin32Error()).Message);
                }
                finally
                {
                    Marshal.FreeHGlobal(dcb);
                }
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetCommState(SafeFileHandle file, IntPtr dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(SafeFileHandle file, IntPtr dcb);
    }
}
