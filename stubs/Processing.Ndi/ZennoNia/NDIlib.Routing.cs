// Stand-in for the NDI SDK's routing calls of NDIlib (used by 040's NDI router crosspoints): the native NDI runtime is not here.
using System;
using System.Runtime.InteropServices;

namespace ZennoNia
{
    /// <summary>
    /// No router is created (routing_create gives IntPtr.Zero), so no source is ever routed.
    /// </summary>
    public static partial class NDIlib
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct routing_create_t
        {
            public IntPtr p_ndi_name;
            public IntPtr p_groups;
        }

        public static IntPtr routing_create(ref routing_create_t p_create_settings)
        {
            return IntPtr.Zero;
        }

        public static void routing_destroy(IntPtr p_instance)
        {
        }

        public static bool routing_change(IntPtr p_instance, ref source_t p_source)
        {
            return false;
        }

        public static bool routing_clear(IntPtr p_instance)
        {
            return false;
        }
    }
}
