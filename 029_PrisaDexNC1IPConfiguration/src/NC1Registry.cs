/*
 * Returns a key under HKEY_LOCAL_MACHINE: it is created or opened read-write with the security
 * from GetZennoNiaRegistrySecurity, and if that throws it is opened read-only, giving null when
 * the key is absent or that also throws.
 */
using Microsoft.Win32;
using Framework.UI.Admin;

#nullable enable

namespace PrisaDex.NC1IPConfiguration
{
   public class NC1Registry
   {
      public const string NC1IPADMIN_REGISTRY_PATH = @"Software\NC1\Configuration\";

      public static RegistryKey? GetRegistryKey(string registryPath = NC1IPADMIN_REGISTRY_PATH)
      {
         RegistryKey? key = null;
         try
         {
            key = Registry.LocalMachine.CreateSubKey(registryPath, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity());
         }
         catch
         {
            try
            {
               key = Registry.LocalMachine.OpenSubKey(registryPath);
            }
            catch
            {
               key = null;
            }
         }
         return key;
      }
   }
}
