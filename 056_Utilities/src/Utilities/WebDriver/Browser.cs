/*
 * Calls the WinINet option API to make the process's internet settings stop persisting cookies.
 * The option value is passed through a pointer to a local integer.
 */
using System.Runtime.InteropServices;

namespace Utilities.WebDriver
{
    public static class Browser
    {
        const int INTERNET_SUPPRESS_COOKIE_PERSIST = 3;
        const int INTERNET_OPTION_SUPPRESS_BEHAVIOR = 81;

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool InternetSetOption(int hInternet, int dwOption, nint lpBuffer, int dwBufferLength);

        public static unsafe bool ClearCookies()
        {
            int option = INTERNET_SUPPRESS_COOKIE_PERSIST;
            int* optionAddr = &option;

            // Handle 0 applies the option process-wide rather than to one session. The buffer
            // points at a stack local, which is only valid during this call.
            return InternetSetOption(0, INTERNET_OPTION_SUPPRESS_BEHAVIOR, new(optionAddr), sizeof(int));
        }
    }
}
