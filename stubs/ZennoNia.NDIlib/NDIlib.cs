// Stand-in for the NDI runtime's .NET wrapper (NDIlib): the native NDI library and the network it searches are not here.
using System;
using System.Runtime.InteropServices;

namespace ZennoNia
{
    public static class NDIlib
    {
        /// <summary>
        /// How a source finder is made: whether sources of this machine are listed, and the groups
        /// searched (a native UTF-8 string, or none for the default groups).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct find_create_t
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool show_local_sources;
            public IntPtr p_groups;
            public IntPtr p_extra_ips;
        }

        /// <summary>
        /// One source found on the network: its name, "HOST (source)", and its address, both native
        /// UTF-8 strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct source_t
        {
            public IntPtr p_ndi_name;
            public IntPtr p_url_address;
        }

        /// <summary>
        /// Makes a source finder; the stand-in has no NDI runtime, so it makes none (IntPtr.Zero).
        /// </summary>
        public static IntPtr find_create_v2(ref find_create_t p_create_settings)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// The sources that a finder has seen so far; the stand-in has seen none.
        /// </summary>
        public static IntPtr find_get_current_sources(IntPtr p_instance, ref uint p_no_sources)
        {
            p_no_sources = 0;
            return IntPtr.Zero;
        }
    }
}
