/*
 * Declares the entry points of one unmanaged DLL for two routing directions, and both groups
 * follow the same pattern. A create call returns an opaque IntPtr handle, which is then passed to
 * the channel-count and set-mapping calls and finally to destroy. Every call uses the cdecl
 * convention, so the caller cleans the stack, as plain C exports expect.
 */
using ZennoNia;
using static ZennoNia.NDIlib;
using System;
using System.Runtime.InteropServices;

namespace NdiToDante
{
    public class DanteInterop
    {
        /// <summary>
        /// DllImport resolves this file when an entry point is first called, not when the class
        /// loads, so a missing DLL shows up as DllNotFoundException at that first call.
        /// </summary>
        private const string DanteSendDllName = "Utilities.Network.Dante.x64.dll"; 

        #region Dante To NDI Wrapper

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr dante_to_ndi_create();

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void dante_to_ndi_destroy(IntPtr danteToNdiObj);

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dante_to_ndi_no_channels(IntPtr danteToNdiObj);

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void dante_to_ndi_set_mapping(IntPtr danteToNdiObj, int ndiOutputNum, int channelMappingSize, int[] channelMapping);
        #endregion

        #region NDI To Dante Wrapper
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr ndi_to_dante_create();

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ndi_to_dante_destroy(IntPtr ndiToDanteObj);

        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ndi_to_dante_no_channels(IntPtr ndiToDanteObj);

        /// <summary>
        /// The source name is marshalled as a UTF-16 wide string. The int array reaches native code
        /// as a pointer to its elements, which is why an explicit element count travels alongside
        /// it.
        /// </summary>
        [DllImport(DanteSendDllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void ndi_to_dante_set_mapping(IntPtr ndiToDanteObj, int ndiOutputNum, [MarshalAs(UnmanagedType.LPWStr)] string ndiSource, int channelMappingSize, int[] channelMapping);
        #endregion
    }
}
