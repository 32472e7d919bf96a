// Stand-in for the NDI SDK's P/Invoke class NDIlib: the native NDI runtime (Processing.NDI.Lib) is not here.
using System;
using System.Runtime.InteropServices;

namespace ZennoNia
{
    /// <summary>
    /// Finds no sources, creates no finder, receiver or sender (every create gives IntPtr.Zero) and
    /// sends nothing. The structures keep the SDK's field order, as the parts marshal them.
    /// </summary>
    public static partial class NDIlib
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct source_t
        {
            public IntPtr p_ndi_name;
            public IntPtr p_url_address;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct find_create_t
        {
            [MarshalAs(UnmanagedType.U1)]
            public bool show_local_sources;
            public IntPtr p_groups;
        }

        public enum recv_bandwidth_e
        {
            recv_bandwidth_metadata_only = -10,
        }

        public enum recv_color_format_e
        {
            recv_color_format_BGRX_BGRA = 0,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct recv_create_v3_t
        {
            public source_t source_to_connect_to;
            public recv_color_format_e color_format;
            public recv_bandwidth_e bandwidth;
            [MarshalAs(UnmanagedType.U1)]
            public bool allow_video_fields;
            public IntPtr p_ndi_recv_name;
        }

        public enum frame_type_e
        {
            frame_type_none = 0,
            frame_type_metadata = 3,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct metadata_frame_t
        {
            public int length;
            public long timecode;
            public IntPtr p_data;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct send_create_t
        {
            public IntPtr p_ndi_name;
            public IntPtr p_groups;
            [MarshalAs(UnmanagedType.U1)]
            public bool clock_video;
            [MarshalAs(UnmanagedType.U1)]
            public bool clock_audio;
        }

        /// <summary>Nothing to load, so nothing can fail.</summary>
        public static bool initialize()
        {
            return true;
        }

        public static void destroy()
        {
        }

        public static IntPtr find_create_v2(ref find_create_t p_create_settings)
        {
            return IntPtr.Zero;
        }

        public static void find_destroy(IntPtr p_instance)
        {
        }

        public static IntPtr find_get_current_sources(IntPtr p_instance, ref uint p_no_sources)
        {
            p_no_sources = 0;
            return IntPtr.Zero;
        }

        public static IntPtr recv_create_v3(ref recv_create_v3_t p_create_settings)
        {
            return IntPtr.Zero;
        }

        public static void recv_destroy(IntPtr p_instance)
        {
        }

        public static void recv_clear_connection_metadata(IntPtr p_instance)
        {
        }

        public static void recv_free_metadata(IntPtr p_instance, ref metadata_frame_t p_metadata)
        {
        }

        public static IntPtr send_create(ref send_create_t p_create_settings)
        {
            return IntPtr.Zero;
        }

        public static void send_destroy(IntPtr p_instance)
        {
        }

        /// <summary>No receiver sends metadata back: waits the timeout and gives no frame.</summary>
        public static frame_type_e send_capture(IntPtr p_instance, ref metadata_frame_t p_metadata, uint timeout_in_ms)
        {
            System.Threading.Thread.Sleep((int)timeout_in_ms);
            return frame_type_e.frame_type_none;
        }

        /// <summary>Sends nothing: the frame is dropped.</summary>
        public static void send_send_metadata(IntPtr p_instance, ref metadata_frame_t p_metadata)
        {
        }
    }
}
