using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using FrameWork.Win32Utilities;

namespace Modules.UI
{
    public class ShareUtilities
    {
        public static void SharePath(string Path, string shareName)
        {
            if((string.IsNullOrEmpty(Path) == false) &&
                (string.IsNullOrEmpty(shareName) == false))
            {
                string safeShareName = SanitizeShareName(shareName);
                Task.Run(() =>
                {
                    try
                    {
                        string FullPath = System.IO.Path.GetFullPath(Path);
                        try
                        {
                            if(Directory.Exists(FullPath) == false)
                            {
                                Directory.CreateDirectory(FullPath);
                            }
                        }
                        catch(Exception ex)
                        {
                            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"Failed to share {shareName} at {Path} due to exception: {ex.Message}", "SHARE");
                            return;
                        }
                        
                        
                        
                        Process p = new Process();
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.FileName = "net.exe";
                        p.StartInfo.Arguments = $@"share ""{safeShareName}""=""{System.IO.Path.GetDirectoryName(FullPath)}"" /Grant:Everyone,Full /unlimited";

                        p.Start();
                        p.WaitForExit(1000);
                        
                        Process iCacls = new Process();
                        iCacls.StartInfo.UseShellExecute = false;
                        iCacls.StartInfo.CreateNoWindow = true;
                        iCacls.StartInfo.FileName = "Icacls.exe";
                        iCacls.StartInfo.Arguments = $@"""{System.IO.Path.GetDirectoryName(FullPath)}"" /grant Everyone:(OI)(CI)F /inheritance:e /T /C";
                        iCacls.Start();
                        
                        
                    }
                    catch
                    {
                        FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Failed to share " + shareName);
                    }
                });
            }
        }

        public static void UnshareShareName(string shareName)
        {
            try
            {
                string safeShareName = SanitizeShareName(shareName);
                Process p = new Process();
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.FileName = "net.exe";
                p.StartInfo.Arguments =
                    $@"share ""{safeShareName}"" /d /y";

                p.Start();
            }
            catch
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Failed to unshare " + shareName);
            }
        }

        private static string SanitizeShareName(string shareName)
        {
            return shareName?.Replace("\"", string.Empty).Replace("\\", string.Empty);
        }

    }
}
