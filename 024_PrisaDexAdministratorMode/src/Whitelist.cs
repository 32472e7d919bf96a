using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FrameWork.Versions.Base.CLR;
using Microsoft.Win32;

namespace PrisaDex.AdministratorMode
{
    /// <summary>
    /// The programs installed on this machine (Windows' list of installed programs, 64- and
    /// 32-bit) that the product's whitelist does not approve. The whitelist is the text file
    /// whitelist.txt in the product's configuration folder, one
    /// approved name per line; a program is approved when its name starts with one of them. Without
    /// the file nothing can be judged, so nothing counts as unapproved.
    /// </summary>
    public class Whitelist
    {
        public const string WhitelistFileName = "whitelist.txt";

        private static readonly string[] UninstallKeys =
        {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
        };

        public Whitelist()
        {
            UnapprovedList = new List<string>();
            string file = Path.Combine(ProductPaths.GetConfigurationPaths(ProductCategory.Workstation)[0], WhitelistFileName);
            if (!File.Exists(file))
            {
                return;
            }

            string[] approved = File.ReadAllLines(file).Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();
            foreach (string program in InstalledPrograms())
            {
                if (!approved.Any(name => program.StartsWith(name, StringComparison.OrdinalIgnoreCase)) && !UnapprovedList.Contains(program))
                {
                    UnapprovedList.Add(program);
                }
            }
        }

        public bool HaveUnapproved
        {
            get { return UnapprovedList.Count > 0; }
        }

        public List<string> UnapprovedList { get; }

        private static IEnumerable<string> InstalledPrograms()
        {
            foreach (string uninstallKey in UninstallKeys)
            {
                using (RegistryKey programs = Registry.LocalMachine.OpenSubKey(uninstallKey))
                {
                    if (programs == null)
                    {
                        continue;
                    }
                    foreach (string subKeyName in programs.GetSubKeyNames())
                    {
                        using (RegistryKey program = programs.OpenSubKey(subKeyName))
                        {
                            // Updates and components list no name of their own.
                            string name = program?.GetValue("DisplayName") as string;
                            if (!string.IsNullOrWhiteSpace(name))
                            {
                                yield return name.Trim();
                            }
                        }
                    }
                }
            }
        }
    }
}
