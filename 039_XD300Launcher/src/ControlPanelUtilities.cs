/*
 * Locates a named file by trying candidate paths in a fixed order: Bin64 under the working
 * directory, the application base directory and that directory's parent, then the bare name and
 * two fixed install folders. It returns the first path that exists.
 */
using System.IO;

namespace XD300_Launcher
{
    public class ControlPanelUtilities
    {
        public static string FindFilePath(string filename)
        {
            // Fallback when the base directory has no parent, so the install-path probe then looks
            // under C:\Bin64.
            string installPath = "C:\\";
            DirectoryInfo parent = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (parent != null)
            {
                // Separator appended so the subfolder and file name can be joined by plain
                // concatenation.
                installPath = parent.FullName + "\\";
            }

            string testPath;

            {
                // Test the relative path
                testPath = "Bin64\\" + filename;
                // A relative path resolves against the current working directory, which can differ
                // from the base directory.
                if (File.Exists(testPath))
                {
                    return testPath;
                }
            }

            {
                // Test the normal path
                testPath = System.AppDomain.CurrentDomain.BaseDirectory + "Bin64\\" + filename;
                if (File.Exists(testPath))
                {
                    return testPath;
                }
            }

            {
                // Test the install path
                testPath = installPath + "Bin64\\" + filename;
                if (File.Exists(testPath))
                {
                    return testPath;
                }
            }

            {
                // Test the plain file name.
                testPath = filename;
                if (File.Exists(testPath))
                {
                    return testPath;
                }
            }

            // Emergency testing: the install location screwed up
            testPath = "C:\\Program Files\\ZennoNia\\IxteZo\\Bin64\\" + filename;
            // Last resort: two fixed absolute locations, tried in this order.
            if (File.Exists(testPath))
            {
                return testPath;
            }

            testPath = "C:\\Program Files\\ZennoNia\\VMC1\\Bin64\\" + filename;
            if (File.Exists(testPath))
            {
                return testPath;
            }

            // An empty string, not null, means no candidate exists, so callers must test for
            // empty.
            return "";
        }
    }
}
