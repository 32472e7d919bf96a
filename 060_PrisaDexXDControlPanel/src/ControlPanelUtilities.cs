/*
 * Resolves a file name by checking a fixed list of locations in order and returning the first path
 * that exists, or an empty string if none does.
 */
using System;
using System.Linq;
using System.IO;


namespace PrisaDex.XDControlPanel
{
    public class ControlPanelUtilities
    {
        public static string FindFilePath(string filename)
        {
            // Parent of the application base directory, with a trailing backslash; it stays C:\
            // when the base directory has no parent.
            string tcPath = @"C:\";
            var d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent;
            if (d != null) tcPath = d.FullName + @"\";

            // The first try is relative to the current working directory, not to the application
            // folder.
            var filePath = @"Bin64\"+filename;

            if (File.Exists(filePath))
            {
                return filePath;
            }


            //check for local
            filePath = AppDomain.CurrentDomain.BaseDirectory + @"Bin64\" + filename;

            if (File.Exists(filePath))
            {
                return filePath;
            }

            //check the IxteZo drive:
            filePath = tcPath + @"Bin64\" + filename;

            if (File.Exists(filePath))
            {
                return filePath;
            }

            //actual absolute path
            filePath = filename;
            // Uses the name exactly as given, which also covers absolute paths.
            if (File.Exists(filePath))
            {
                return filePath;
            }

            //check from known paths
            filePath = @"C:\Program Files\ZennoNia\IxteZo\Bin64\" + filename;

            // The last two tries are fixed install folders under Program Files.
            if (File.Exists(filePath))
            {
                return filePath;
            }

            //check for vmc
            filePath = @"C:\Program Files\ZennoNia\VMC1\Bin64\" + filename;

            if (File.Exists(filePath))
            {
                return filePath;
            }

            //give up
            return "";
        }
    }
}
