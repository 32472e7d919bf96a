/*
 * Builds two configuration folder paths under the LocalAppData folder, each with its own
 * workspaces_custom.xaml file path. VALIDATE_DIRECTORIES creates both folders and does nothing for
 * any that already exist.
 */
using System;

namespace Application.WorkspaceDesigner
{
    public static class Directories
    {
        public static readonly string Tc = Environment.GetEnvironmentVariable("LocalAppData") + "\\ZennoNia\\IxteZo\\Configuration";
        public static readonly string TcCustom = Tc + "\\workspaces_custom.xaml";
       
        public static readonly string Vmc1 = Environment.GetEnvironmentVariable("LocalAppData") + "\\ZennoNia\\VMC1\\Configuration";
        public static readonly string Vmc1Custom = Vmc1 + "\\workspaces_custom.xaml";

        public static void VALIDATE_DIRECTORIES()
        {
            System.IO.Directory.CreateDirectory(Tc);
            System.IO.Directory.CreateDirectory(Vmc1);
        }
    }
}
