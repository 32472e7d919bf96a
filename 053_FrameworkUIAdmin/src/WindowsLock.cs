using System.Diagnostics;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
    /// <summary>
    /// The appliance's hold on the Windows desktop, and starting programs outside the product.
    /// </summary>
    public static class WindowsLock
    {
        private const string LockKey = @"Software\ZennoNia\Version";

        /// <summary>
        /// Whether the appliance keeps the Windows desktop locked away: its embedded lock is on and
        /// it is not in admin mode (the state that SetWindowsEmbeddedLock and SetAdminMode keep in
        /// HKLM, value names of this build's own). Nothing set means unlocked.
        /// </summary>
        public static bool ShouldWindowsBeLocked()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LockKey))
            {
                return (key?.GetValue("windows_embedded_lock") as int? ?? 0) > 0 && (key?.GetValue("admin_mode") as int? ?? 0) == 0;
            }
        }

        /// <summary>
        /// Turns the appliance's embedded lock of the Windows desktop on or off.
        /// </summary>
        public static void SetWindowsEmbeddedLock(bool locked)
        {
            SetLockValue("windows_embedded_lock", locked);
        }

        /// <summary>
        /// Records whether the appliance is in admin mode, where the desktop is not locked.
        /// </summary>
        public static void SetAdminMode(bool adminMode)
        {
            SetLockValue("admin_mode", adminMode);
        }

        private static void SetLockValue(string name, bool on)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(LockKey, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
            {
                key.SetValue(name, on ? 1 : 0, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Locks the Windows desktop away while the product runs (true) and gives it back (false).
        /// The lock-down belongs to the appliance's native tools, which are not here, so nothing is
        /// locked.
        /// </summary>
        public static void LockOutWindows(bool lockOut)
        {
        }

        /// <summary>
        /// Keeps the Escape key from other programs while the product runs (true) and lets it go
        /// (false), through a keyboard hook of the appliance's native tools, which are not here,
        /// so no key is held back.
        /// </summary>
        public static void LockOutEscOnly(bool lockOut)
        {
        }

        /// <summary>
        /// The program of the user's default web browser, from the http handler that Windows
        /// records for the user; fallback when there is none.
        /// </summary>
        public static string GetDefaultBrowserPath(string fallback)
        {
            using (RegistryKey choice = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                string progId = choice?.GetValue("ProgId") as string;
                if (string.IsNullOrEmpty(progId))
                {
                    return fallback;
                }
                using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command"))
                {
                    string line = command?.GetValue(null) as string;
                    if (string.IsNullOrEmpty(line))
                    {
                        return fallback;
                    }
                    // The command is "<program>" <arguments>, the program quoted when it has spaces.
                    line = line.Trim();
                    if (line.StartsWith("\""))
                    {
                        int end = line.IndexOf('"', 1);
                        return end > 1 ? line.Substring(1, end - 1) : fallback;
                    }
                    int space = line.IndexOf(' ');
                    return space > 0 ? line.Substring(0, space) : line;
                }
            }
        }

        /// <summary>
        /// Starts a program with its arguments, on its own, so that it outlives the product.
        /// </summary>
        public static void StartBreakawayProcess(string path, string arguments)
        {
            Process.Start(new ProcessStartInfo(path, arguments ?? string.Empty) { UseShellExecute = true });
        }

        /// <summary>
        /// Hands the machine over to the product's administrator mode: starts its program
        /// (Application.AdministratorMode.exe beside this program) when it is there.
        /// </summary>
        public static void LaunchZennoniaIxtezoExe()
        {
            string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Application.AdministratorMode.exe");
            if (System.IO.File.Exists(path))
            {
                StartBreakawayProcess(path, null);
            }
        }
    }
}
