/*
 * Declares the P/Invoke entry points of the native library named by DanteSendDllName, using the
 * Cdecl calling convention. Each direction has a create function that returns an IntPtr handle, a
 * destroy function for it, a channel-count query and a mapping setter, and every call except
 * create takes that handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Components.UI.Ext
{
    public class DanteInterop
    {
        const string DanteSendDllName = "Utilities.Network.Dante.x64.dll";
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr dante_to_ndi_create();
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void dante_to_ndi_destroy(IntPtr danteToNdiObj);
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dante_to_ndi_no_channels(IntPtr danteToNdiObj);
        /// <summary>
        /// channelMappingSize gives the native side the length of the channelMapping array, since a
        /// bare int[] is passed without its length.
        /// </summary>
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void dante_to_ndi_set_mapping(IntPtr danteToNdiObj, int ndiOutputNum,
            int channelMappingSize, int[] channelMapping);

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ndi_to_dante_create();
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ndi_to_dante_destroy(IntPtr ndiToDanteObj);
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ndi_to_dante_no_channels(IntPtr ndiToDanteObj);
        /// <summary>
        /// The source name is marshalled as an ANSI, null-terminated string.
        /// </summary>
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ndi_to_dante_set_mapping(IntPtr ndiToDanteObj,
            int ndiOutputNum, [MarshalAs(UnmanagedType.LPStr)] string ndiSource,
            int channelMappingSize, int[] channelMapping);
    }
}
