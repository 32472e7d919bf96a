using System;
using System.Runtime.InteropServices;

namespace Components.UI.RemoteCapture
{
    /// <summary>
    /// The Windows network shares: whether a path is a UNC (network) path, and the folders a
    /// computer shares (netapi32's NetShareEnum).
    /// </summary>
    public static class WNetConnectionMethods
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHARE_INFO_2
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_netname;
            public uint shi2_type;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_remark;
            public uint shi2_permissions;
            public uint shi2_max_uses;
            public uint shi2_current_uses;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_path;
            [MarshalAs(UnmanagedType.LPWStr)] public string shi2_passwd;

            public SHARE_INFO_2(string netname, string path)
            {
                shi2_netname = netname;
                shi2_type = 0;
                shi2_remark = string.Empty;
                shi2_permissions = 0;
                shi2_max_uses = 0;
                shi2_current_uses = 0;
                shi2_path = path;
                shi2_passwd = string.Empty;
            }
        }

        private const int NERR_Success = 0;
        private const int MAX_PREFERRED_LENGTH = -1;

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
        private static extern int NetShareEnum(string serverName, int level, out IntPtr bufPtr, int prefMaxLen,
            out int entriesRead, out int totalEntries, ref int resumeHandle);

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buffer);

        /// <summary>
        /// True for a network path (\\server\share\...), false for a local one or none.
        /// </summary>
        public static bool IsUNCPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            Uri uri;
            return path.StartsWith(@"\\", StringComparison.Ordinal)
                || (Uri.TryCreate(path, UriKind.Absolute, out uri) && uri.IsUnc);
        }

        /// <summary>
        /// The folders the computer shares. When they cannot be read, a single entry whose net name
        /// is "ERROR=" and the error code is given, which callers skip.
        /// </summary>
        public static SHARE_INFO_2[] EnumerateNetworkShares(string server)
        {
            IntPtr buffer = IntPtr.Zero;
            int resumeHandle = 0;
            try
            {
                int entriesRead;
                int totalEntries;
                int result = NetShareEnum(server, 2, out buffer, MAX_PREFERRED_LENGTH, out entriesRead, out totalEntries, ref resumeHandle);
                if (result != NERR_Success)
                {
                    return new[] { new SHARE_INFO_2("ERROR=" + result, string.Empty) };
                }

                SHARE_INFO_2[] shares = new SHARE_INFO_2[entriesRead];
                int size = Marshal.SizeOf(typeof(SHARE_INFO_2));
                for (int i = 0; i < entriesRead; i++)
                {
                    shares[i] = Marshal.PtrToStructure<SHARE_INFO_2>(IntPtr.Add(buffer, i * size));
                }
                return shares;
            }
            catch (Exception e)
            {
                return new[] { new SHARE_INFO_2("ERROR=" + e.Message, string.Empty) };
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    NetApiBufferFree(buffer);
                }
            }
        }
    }
}
