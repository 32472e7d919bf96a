// Stand-in for the native teleprompter renderer (teleprompter_*) and the Contour shuttle host (shuttle_host_*): the product's native library and the device are not here.
using System;
using System.Runtime.InteropServices;

namespace Components.UI.LiveStory
{
    /// <summary>
    /// The calls that 021's PrompterNdiOutput and ShuttleHost make. A teleprompter instance keeps
    /// what it is told and answers it back; it renders no page, sends no NDI video and never calls
    /// its callbacks (nothing scrolls). No shuttle device is found: shuttle_host_create gives no host.
    /// </summary>
    public static class UnsafeNativeMethods
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void PositionChangedCallback(Int64 position);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate Int32 PageChangedCallback(Int32 page, IntPtr p_bgraBuffer, Int32 xres, Int32 yres, int stride);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ShuttleControlCallback(bool Status, uint Event, UInt16 Type, ushort DeviceNumber);

        private sealed class Teleprompter
        {
            public string Name;
            public bool Play, CursorVisible, CursorRight, HorizontalFlip, VerticalFlip, ClipProgressVisible, WaitProgressVisible;
            public float Speed, ShuttleSpeed, ClipProgress, WaitProgress;
            public long Position;
            public int CursorPosition, MaxOffset;
        }

        private static Teleprompter Get(IntPtr instance) => (Teleprompter)GCHandle.FromIntPtr(instance).Target;

        public static IntPtr teleprompter_create(PositionChangedCallback positionChanged, PageChangedCallback pageChanged, string ndiName, string ndiGroups)
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(new Teleprompter { Name = ndiName }));
        }

        public static void teleprompter_destroy(IntPtr instance) => GCHandle.FromIntPtr(instance).Free();

        /// <summary>No NDI sender could be made: there is no renderer.</summary>
        public static bool teleprompter_get_error(IntPtr instance) => true;

        public static bool teleprompter_get_play(IntPtr instance) => Get(instance).Play;
        public static void teleprompter_set_play(IntPtr instance, bool value) => Get(instance).Play = value;
        public static float teleprompter_get_speed(IntPtr instance) => Get(instance).Speed;
        public static void teleprompter_set_speed(IntPtr instance, float value) => Get(instance).Speed = value;
        public static float teleprompter_get_shuttle_speed(IntPtr instance) => Get(instance).ShuttleSpeed;
        public static void teleprompter_set_shuttle_speed(IntPtr instance, float value) => Get(instance).ShuttleSpeed = value;
        public static void teleprompter_set_position(IntPtr instance, Int64 value) => Get(instance).Position = value;
        public static int teleprompter_get_cursor_pos(IntPtr instance) => Get(instance).CursorPosition;
        public static void teleprompter_set_cursor_pos(IntPtr instance, int value) => Get(instance).CursorPosition = value;
        public static bool teleprompter_get_cursor_visible(IntPtr instance) => Get(instance).CursorVisible;
        public static void teleprompter_set_cursor_visible(IntPtr instance, bool value) => Get(instance).CursorVisible = value;
        public static void teleprompter_set_cursor_right(IntPtr instance, bool value) => Get(instance).CursorRight = value;
        public static bool teleprompter_get_horiz_flip(IntPtr instance) => Get(instance).HorizontalFlip;
        public static void teleprompter_set_horiz_flip(IntPtr instance, bool value) => Get(instance).HorizontalFlip = value;
        public static bool teleprompter_get_vert_flip(IntPtr instance) => Get(instance).VerticalFlip;
        public static void teleprompter_set_vert_flip(IntPtr instance, bool value) => Get(instance).VerticalFlip = value;
        public static bool teleprompter_get_clip_progress_visible(IntPtr instance) => Get(instance).ClipProgressVisible;
        public static void teleprompter_set_clip_progress_visible(IntPtr instance, bool value) => Get(instance).ClipProgressVisible = value;
        public static float teleprompter_get_clip_progress(IntPtr instance) => Get(instance).ClipProgress;
        public static void teleprompter_set_clip_progress(IntPtr instance, float value) => Get(instance).ClipProgress = value;
        public static bool teleprompter_get_wait_progress_visible(IntPtr instance) => Get(instance).WaitProgressVisible;
        public static void teleprompter_set_wait_progress_visible(IntPtr instance, bool value) => Get(instance).WaitProgressVisible = value;
        public static float teleprompter_get_wait_progress(IntPtr instance) => Get(instance).WaitProgress;
        public static void teleprompter_set_wait_progress(IntPtr instance, float value) => Get(instance).WaitProgress = value;
        public static void teleprompter_set_max_offset(IntPtr instance, int value) => Get(instance).MaxOffset = value;
        public static void teleprompter_layout_changed(IntPtr instance) { }

        /// <summary>No shuttle device here: no host is made and the callback is never called.</summary>
        public static IntPtr shuttle_host_create(ShuttleControlCallback callback) => IntPtr.Zero;

        public static void shuttle_host_destroy(IntPtr instance) { }
    }
}
