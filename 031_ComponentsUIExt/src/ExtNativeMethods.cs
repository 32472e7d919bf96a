/*
 * Wraps kernel32 calls for file handles and event objects, and builds a FileStream over a handle
 * opened directly with CreateFile, passing the managed FileAccess, FileShare and FileMode values
 * straight through as the native access, share and creation arguments.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Components.UI.Ext
{
    public class ExtNativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern SafeFileHandle CreateFile(string lpFileName, FileAccess dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, Int32 dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll")]
        public static extern IntPtr CreateEvent(IntPtr lpEventAttributes, bool bManualReset, bool bInitialState, string lpName);
        [DllImport("kernel32.dll")]
        internal static extern bool SetEvent(IntPtr hEvent);
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        public static FileStream CreateFileStream(string path, FileAccess access, FileMode mode, FileShare share)
        {
            // FileMode values CreateNew through Truncate match CreateFile's creation dispositions
            // numerically, but Append has no native counterpart, so it is sent as OpenOrCreate.
            if (mode == FileMode.Append)
            {
                mode = FileMode.OpenOrCreate;
            }

            var handle = CreateFile(path, access, share, IntPtr.Zero, mode, 0, IntPtr.Zero);
            if (handle.IsInvalid)
            {
                // Win32Exception built with no arguments reads the last Win32 error, which
                // SetLastError on the CreateFile import keeps available.
                throw new IOException("Could not open file stream.", new Win32Exception());
            }

            return new FileStream(handle, access);
        }
    }
}
