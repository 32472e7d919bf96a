// Replacement for Framework.UI's NTFS alternate data stream lister (FileStreamSearcher), written from its callers.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Framework.UI
{
    public static partial class AlternateStreams
    {
        /// <summary>
        /// Lists the named data streams of a file through kernel32's FindFirstStreamW (Windows, NTFS
        /// only).
        /// </summary>
        public static class FileStreamSearcher
        {
            private const int MaxPath = 260;
            private const int FindStreamInfoStandard = 0;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            private struct Win32FindStreamData
            {
                public long StreamSize;

                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath + 36)]
                public string StreamName;
            }

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            private static extern IntPtr FindFirstStreamW(string fileName, int infoLevel, out Win32FindStreamData findStreamData, uint flags);

            [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool FindNextStreamW(IntPtr findStream, out Win32FindStreamData findStreamData);

            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            private static extern bool FindClose(IntPtr findFile);

            /// <summary>
            /// The names of the file's alternate data streams (":name" without the ":$DATA" type); the
            /// unnamed main stream is not listed. A file without streams, or that cannot be read,
            /// gives an empty list.
            /// </summary>
            public static List<string> GetStreams(string path)
            {
                var streams = new List<string>();
                IntPtr handle = FindFirstStreamW(path, FindStreamInfoStandard, out Win32FindStreamData data, 0);
                if (handle == new IntPtr(-1))
                {
                    return streams;
                }
                try
                {
                    do
                    {
                        string name = data.StreamName ?? string.Empty;
                        // Names come as ":name:$DATA"; the main stream is "::$DATA".
                        string[] parts = name.Split(':');
                        if (parts.Length >= 2 && parts[1].Length > 0)
                        {
                            streams.Add(parts[1]);
                        }
                    }
                    while (FindNextStreamW(handle, out data));
                }
                finally
                {
                    FindClose(handle);
                }
                return streams;
            }
        }
    }
}
