// Replacement for Framework.UI's UTF-8 helper (Utf8), written from its callers.
using System;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    public static class Utf8
    {
        /// <summary>
        /// The text of a native UTF-8 string: up to its terminating zero, or of the given length in
        /// bytes; null for a null pointer.
        /// </summary>
        public static string Utf8ToString(IntPtr nativeUtf8, uint? length = null)
        {
            if (nativeUtf8 == IntPtr.Zero)
            {
                return null;
            }
            return length.HasValue ? Marshal.PtrToStringUTF8(nativeUtf8, (int)length.Value) : Marshal.PtrToStringUTF8(nativeUtf8);
        }

        /// <summary>
        /// A native zero-terminated UTF-8 copy of the text, allocated with AllocHGlobal (the
        /// caller frees it with Marshal.FreeHGlobal); IntPtr.Zero for null.
        /// </summary>
        public static IntPtr StringToUtf8(string text)
        {
            if (text == null)
            {
                return IntPtr.Zero;
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
            IntPtr native = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, native, bytes.Length);
            Marshal.WriteByte(native, bytes.Length, 0);
            return native;
        }
    }
}
