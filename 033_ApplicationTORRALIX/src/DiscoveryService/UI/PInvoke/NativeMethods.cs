/*
 * Imports StrCmpLogicalW from shlwapi.dll for natural-order comparison of Unicode strings, where
 * runs of digits compare as numbers.
 */
using System.Runtime.InteropServices;

namespace Application.TORRALIX.DiscoveryService.UI.PInvoke
{
    class NativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        public static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
