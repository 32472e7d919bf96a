// Framework.UI's display settings (modes, primary display, scaling), the product's own class, written from its callers: user32 (Windows only).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    /// <summary>
    /// A display's mode (size, position, refresh rate) through EnumDisplaySettings and
    /// ChangeDisplaySettingsEx, and its scaling through the display configuration calls, as
    /// Windows' display settings change it. A display is named by its device name (\\.\DISPLAY1...).
    /// </summary>
    internal static class DisplaySettings
    {
        private const int ENUM_CURRENT_SETTINGS = -1;
        private const int DM_POSITION = 0x20;
        private const int DM_PELSWIDTH = 0x80000;
        private const int DM_PELSHEIGHT = 0x100000;
        private const int DM_DISPLAYFREQUENCY = 0x400000;
        private const uint CDS_UPDATEREGISTRY = 0x1;
        private const uint CDS_SET_PRIMARY = 0x10;
        private const uint CDS_NORESET = 0x10000000;
        private const uint QDC_ONLY_ACTIVE_PATHS = 0x2;
        private const int DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME = 1;
        private const int DISPLAYCONFIG_DEVICE_INFO_GET_DPI_SCALE = -3;
        private const int DISPLAYCONFIG_DEVICE_INFO_SET_DPI_SCALE = -4;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string DeviceKey;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct LUID
        {
            public uint LowPart;
            public int HighPart;
        }

        /// <summary>A display path; only its source (adapter and source number) is read.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 72)]
        private struct DISPLAYCONFIG_PATH_INFO
        {
            public LUID sourceAdapterId;
            public uint sourceId;
        }

        [StructLayout(LayoutKind.Sequential, Size = 64)]
        private struct DISPLAYCONFIG_MODE_INFO
        {
            public int infoType;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_DEVICE_INFO_HEADER
        {
            public int type;
            public int size;
            public LUID adapterId;
            public uint id;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DISPLAYCONFIG_SOURCE_DEVICE_NAME
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string viewGdiDeviceName;
        }

        /// <summary>The source's scaling, in steps from its recommended one.</summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_GET_DPI_SCALE
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            public int minScaleRel;
            public int curScaleRel;
            public int maxScaleRel;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct DISPLAYCONFIG_SET_DPI_SCALE
        {
            public DISPLAYCONFIG_DEVICE_INFO_HEADER header;
            public int scaleRel;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool EnumDisplayDevices(string device, uint devNum, ref DISPLAY_DEVICE displayDevice, uint flags);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ChangeDisplaySettingsEx(string deviceName, ref DEVMODE devMode, IntPtr hwnd, uint flags, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ChangeDisplaySettingsEx(string deviceName, IntPtr devMode, IntPtr hwnd, uint flags, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        [DllImport("user32.dll")]
        private static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, [Out] DISPLAYCONFIG_PATH_INFO[] pathArray,
            ref uint numModeInfoArrayElements, [Out] DISPLAYCONFIG_MODE_INFO[] modeInfoArray, IntPtr currentTopologyId);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_SOURCE_DEVICE_NAME requestPacket);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigGetDeviceInfo(ref DISPLAYCONFIG_GET_DPI_SCALE requestPacket);

        [DllImport("user32.dll")]
        private static extern int DisplayConfigSetDeviceInfo(ref DISPLAYCONFIG_SET_DPI_SCALE setPacket);

        /// <summary>The display's current mode, or null for a display Windows does not know.</summary>
        private static DEVMODE? CurrentMode(string device)
        {
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
            if (string.IsNullOrEmpty(device) || !EnumDisplaySettings(device, ENUM_CURRENT_SETTINGS, ref mode))
                return null;
            return mode;
        }

        /// <summary>The display's refresh rate in Hz (0 when unknown).</summary>
        public static int Frequency(string device)
        {
            return CurrentMode(device)?.dmDisplayFrequency ?? 0;
        }

        /// <summary>The sizes and refresh rates that Windows offers for the display, in its order.</summary>
        public static List<(int Width, int Height, int Frequency)> Modes(string device)
        {
            var modes = new List<(int Width, int Height, int Frequency)>();
            var mode = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
            for (int i = 0; !string.IsNullOrEmpty(device) && EnumDisplaySettings(device, i, ref mode); i++)
                modes.Add((mode.dmPelsWidth, mode.dmPelsHeight, mode.dmDisplayFrequency));
            return modes;
        }

        /// <summary>The name of the graphics adapter that shows the display (empty when Windows does not list it).</summary>
        public static string AdapterName(string device)
        {
            var adapter = new DISPLAY_DEVICE { cb = Marshal.SizeOf<DISPLAY_DEVICE>() };
            for (uint i = 0; !string.IsNullOrEmpty(device) && EnumDisplayDevices(null, i, ref adapter, 0); i++)
            {
                if (adapter.DeviceName == device)
                    return adapter.DeviceString ?? string.Empty;
            }
            return string.Empty;
        }

        /// <summary>The display's source number on its adapter, or -1 when it is not shown.</summary>
        public static int SourceIndex(string device)
        {
            DISPLAYCONFIG_DEVICE_INFO_HEADER? source = Source(device);
            return source == null ? -1 : (int)source.Value.id;
        }

        /// <summary>Sets the display's size and refresh rate and keeps them; true when Windows took them.</summary>
        public static bool SetMode(string device, int width, int height, int frequency)
        {
            DEVMODE? current = CurrentMode(device);
            if (current == null)
                return false;
            DEVMODE mode = current.Value;
            mode.dmPelsWidth = width;
            mode.dmPelsHeight = height;
            mode.dmDisplayFrequency = frequency;
            mode.dmFields = DM_PELSWIDTH | DM_PELSHEIGHT | DM_DISPLAYFREQUENCY;
            return ChangeDisplaySettingsEx(device, ref mode, IntPtr.Zero, CDS_UPDATEREGISTRY, IntPtr.Zero) == 0;
        }

        /// <summary>
        /// Makes the display the primary one: every display moves by the same offset, so that it
        /// sits at (0,0) and the others keep their places around it; the change is applied at once.
        /// </summary>
        public static bool SetPrimary(string device, IEnumerable<string> displays)
        {
            DEVMODE? primary = CurrentMode(device);
            if (primary == null)
                return false;
            bool set = true;
            foreach (string name in displays)
            {
                DEVMODE? current = CurrentMode(name);
                if (current == null)
                    continue;
                DEVMODE mode = current.Value;
                mode.dmPositionX -= primary.Value.dmPositionX;
                mode.dmPositionY -= primary.Value.dmPositionY;
                mode.dmFields = DM_POSITION;
                uint flags = CDS_UPDATEREGISTRY | CDS_NORESET | (name == device ? CDS_SET_PRIMARY : 0);
                set &= ChangeDisplaySettingsEx(name, ref mode, IntPtr.Zero, flags, IntPtr.Zero) == 0;
            }
            return ChangeDisplaySettingsEx(null, IntPtr.Zero, IntPtr.Zero, 0, IntPtr.Zero) == 0 && set;
        }

        /// <summary>The display's scaling in percent, or null when Windows does not tell it.</summary>
        public static uint? Scale(string device)
        {
            DISPLAYCONFIG_GET_DPI_SCALE? scale = GetScale(device);
            if (scale == null)
                return null;
            int index = Math.Clamp(scale.Value.curScaleRel, scale.Value.minScaleRel, scale.Value.maxScaleRel) - scale.Value.minScaleRel;
            return index < UnifiedDisplayManager.DPI.Steps.Length ? UnifiedDisplayManager.DPI.Steps[index].Value : null;
        }

        /// <summary>Sets the display's scaling (a step Windows offers for it); true when Windows took it.</summary>
        public static bool SetScale(string device, uint percent)
        {
            DISPLAYCONFIG_GET_DPI_SCALE? scale = GetScale(device);
            int index = Array.FindIndex(UnifiedDisplayManager.DPI.Steps, step => step.Value == percent);
            if (scale == null || index < 0)
                return false;
            // The steps are counted from the recommended one, which is as many steps above 100% as
            // the lowest step is below it.
            int relative = index + scale.Value.minScaleRel;
            if (relative > scale.Value.maxScaleRel)
                return false;
            var set = new DISPLAYCONFIG_SET_DPI_SCALE { header = scale.Value.header, scaleRel = relative };
            set.header.type = DISPLAYCONFIG_DEVICE_INFO_SET_DPI_SCALE;
            set.header.size = Marshal.SizeOf<DISPLAYCONFIG_SET_DPI_SCALE>();
            return DisplayConfigSetDeviceInfo(ref set) == 0;
        }

        private static DISPLAYCONFIG_GET_DPI_SCALE? GetScale(string device)
        {
            DISPLAYCONFIG_DEVICE_INFO_HEADER? source = Source(device);
            if (source == null)
                return null;
            var scale = new DISPLAYCONFIG_GET_DPI_SCALE { header = source.Value };
            scale.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_DPI_SCALE;
            scale.header.size = Marshal.SizeOf<DISPLAYCONFIG_GET_DPI_SCALE>();
            return DisplayConfigGetDeviceInfo(ref scale) == 0 ? scale : null;
        }

        /// <summary>The active display source (adapter and number) that shows the display.</summary>
        private static DISPLAYCONFIG_DEVICE_INFO_HEADER? Source(string device)
        {
            if (string.IsNullOrEmpty(device) || GetDisplayConfigBufferSizes(QDC_ONLY_ACTIVE_PATHS, out uint pathCount, out uint modeCount) != 0)
                return null;
            var paths = new DISPLAYCONFIG_PATH_INFO[pathCount];
            var modes = new DISPLAYCONFIG_MODE_INFO[modeCount];
            if (QueryDisplayConfig(QDC_ONLY_ACTIVE_PATHS, ref pathCount, paths, ref modeCount, modes, IntPtr.Zero) != 0)
                return null;
            for (int i = 0; i < pathCount; i++)
            {
                var name = new DISPLAYCONFIG_SOURCE_DEVICE_NAME();
                name.header.type = DISPLAYCONFIG_DEVICE_INFO_GET_SOURCE_NAME;
                name.header.size = Marshal.SizeOf<DISPLAYCONFIG_SOURCE_DEVICE_NAME>();
                name.header.adapterId = paths[i].sourceAdapterId;
                name.header.id = paths[i].sourceId;
                if (DisplayConfigGetDeviceInfo(ref name) == 0 && name.viewGdiDeviceName == device)
                    return name.header;
            }
            return null;
        }
    }
}
