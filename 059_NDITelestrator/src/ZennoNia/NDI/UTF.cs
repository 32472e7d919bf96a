using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace ZennoNia.NDI
{
    // UTF is a utility class for mapping .Net string types to and from UTF.
    // Google: "In what ways are utf-8 and utf-16 different?" for a good explanation of UTF8+16 representations
    [SuppressUnmanagedCodeSecurity()]
    public static class UTF
    {
        // Convert an String (.Net unicode native format) to UTF-8 (*needs to be freed with FreeHGlobal!!!*)
        public static IntPtr StringToUtf8(string managedString)
        {
            // the byte read or write in the buffer is a UTF-8 character
            var buffer = new byte[System.Text.Encoding.UTF8.GetByteCount(managedString) + 1];
            // The array starts zeroed and is one byte longer than the encoded text, so the last
            // byte stays 0 and the native copy is null-terminated. A null string throws here.
            System.Text.Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, buffer, 0);

            // allocate native space the same size as the byte buffer
            var result = Marshal.AllocHGlobal(buffer.Length);

            // get the UTF byte representation
            Marshal.Copy(buffer, 0, result, buffer.Length);

            return result;
        }
        public static IntPtr StringToUtf8(string managedString, out int utf8Length)
        {
            // the byte read or write in the buffer is a UTF-8 character
            int sLen = System.Text.Encoding.UTF8.GetByteCount(managedString);
            // The reported length excludes the terminator, e.g. "é" gives 2 while 3 bytes are
            // allocated.
            utf8Length = sLen;
            var buffer = new byte[sLen + 1];
            System.Text.Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, buffer, 0);

            // allocate native space the same size as the byte buffer
            var result = Marshal.AllocHGlobal(buffer.Length);

            // get the UTF byte representation
            Marshal.Copy(buffer, 0, result, buffer.Length);

            return result;
        }

        // convert a UTF-8 buffer to string - includes length option to save scanning it by hand heh heh
        public static String Utf8ToString(IntPtr nativeUtf8, uint? length = null)
        {
            // A null pointer gives an empty string, never null.
            if (nativeUtf8 == IntPtr.Zero)
            {
                return string.Empty;
            }

            // Without a length the text ends at the first zero byte. A passed length must not
            // count the terminator, or the result ends in '\0'.
            if (length == null)
            {
                var br = 0;

                // SLOW!!! GOOD ONLY FOR ASSERTED NULL-TERMINATED STRINGS
                while (Marshal.ReadByte(nativeUtf8, br) != 0)
                {
                    ++br;
                }

                length = (uint)br;
            }

            var buffer = new byte[(int)length];
            Marshal.Copy(nativeUtf8, buffer, 0, buffer.Length);

            return System.Text.Encoding.UTF8.GetString(buffer);
        }
    }
}
