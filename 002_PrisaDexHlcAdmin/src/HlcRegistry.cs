/*
 * Opens the admin registry key under HKEY_LOCAL_MACHINE. It first tries to create the key with
 * read-write access and a custom security descriptor, falls back to a read-only open if that
 * throws, and returns null if the key is missing or both attempts fail.
 */
using FrameWork.Win32Utilities;
using Framework.UI.Admin;
using Microsoft.Win32;

namespace PrisaDex.HlcAdmin
{
    public class HlcRegistry
    {
        public const string HLCADMIN_REGISTRY_PATH = "Software\\Lorvolin\\HlcAdmin\\";

        public static RegistryKey GetRegistryKey(string registryPath = HLCADMIN_REGISTRY_PATH)
        {
            RegistryKey hlcRegistryKey = null;
            try
            {
                hlcRegistryKey = Registry.LocalMachine.CreateSubKey(registryPath,
                    RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
            }
            catch
            {
                try
                {
                    hlcRegistryKey = Registry.LocalMachine.OpenSubKey(registryPath);
                }

                catch
                {
                    hlcRegistryKey = null;
                }
            }

            return hlcRegistryKey;
        }
    }
}
