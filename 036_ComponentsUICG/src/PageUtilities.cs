/*
 * Static helpers for CG page files. Most pass straight through to PageEditor for link XML, icons
 * and export, while GetXMLData and RenderThumbnail add XML handling that turns failures into null.
 * ConvertLiveGfx runs an external converter named inside a .livegfx XML file. Before running it,
 * it checks the companion effect file and the required attributes. It also requires that the
 * converter resolves to an existing file under the executing assembly's folder. These three
 * methods catch every exception and report failure through false or null.
 */
using Processing.Text.CLR;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using System.Reflection;
using System.Diagnostics;

namespace Components.UI.CG
{
    public class PageUtilities
    {
        public static bool MakeLnkXml(string SrcCgPath, string destLnkXmlPath)
        {
            return PageEditor.MakeLnkXml(SrcCgPath, destLnkXmlPath);
        }

        /// <summary>
        /// Returns null when PageEditor yields no data or when the data is not well-formed XML.
        /// </summary>
        public static XElement GetXMLData(string SrcCgPath)
        {
            string data = PageEditor.GetXMLDataSection(SrcCgPath);
            if (string.IsNullOrEmpty(data))
                return null;

            XElement el = null;
            try
            {
                el = XElement.Parse(data);
            }
            catch
            {
                return null;
            }

            return el;
        }

        /// <summary>
        /// Starts the converter named in the file located at the path "SrcPath" if that file has a "livegfx" extension.
        /// </summary>
        /// <param name="SrcPath">Path to a LiveGfx file to be converted.</param>
        /// <returns>Returns TRUE on success, FALSE otherwise.</returns>
        public static bool ConvertLiveGfx(string SrcPath)
        {
            if (string.IsNullOrEmpty(SrcPath))
                return false;

            string ext = System.IO.Path.GetExtension(SrcPath);
            if (string.IsNullOrEmpty(ext) || ext.ToLower() != ".livegfx")
                return false;

            // For example, C:\pages\intro.livegfx needs C:\pages\intro\Animation\Animation.effect,
            // inside a folder named after the file and placed beside it.
            string effectFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(SrcPath), System.IO.Path.GetFileNameWithoutExtension(SrcPath));
            effectFile = System.IO.Path.Combine(effectFile, "Animation\\Animation.effect");
            if (!System.IO.File.Exists(effectFile))
                return false;

            XElement el = null;
            try
            {
                el = XElement.Load(SrcPath);
            }
            catch
            {
                return false;
            }

            // The file must have a convert root with non-empty converter_x64 and time attributes;
            // option is optional and defaults to empty.
            if (el == null || el.Name != "convert")
                return false;
            if (el.Attribute("converter_x64") == null || el.Attribute("time") == null)
                return false;

            string converter = string.Empty;
            var attr = el.Attribute("converter_x64");
            if (attr != null)
            {
                converter = attr.Value;
            }
            if (string.IsNullOrEmpty(converter))
                return false;

            string time = string.Empty;
            attr = el.Attribute("time"); // get attribute
            if (attr != null)  // the attribute is there?
            {
                time = attr.Value;
            }
            if (string.IsNullOrEmpty(time))
                return false;

            string option = string.Empty;
            attr = el.Attribute("option");
            if (attr != null)
                if (attr.Value != null)
                    option = attr.Value;

            // The converter path is taken relative to the executing assembly's folder. GetFullPath
            // collapses .. segments and throws on malformed paths, which gives false.
            string appDir = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            string appFile;
            try
            {
                appFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(appDir, converter));
            }
            catch
            {
                return false;
            }
            // Comparing against the folder with a trailing separator keeps C:\app from matching
            // C:\app2\x.exe. Likewise, converter ..\x.exe resolves to C:\x.exe and is rejected.
            string appDirPrefix = appDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                ? appDir
                : appDir + System.IO.Path.DirectorySeparatorChar;
            if (!appFile.StartsWith(appDirPrefix, StringComparison.OrdinalIgnoreCase))
                return false;
            if (!System.IO.File.Exists(appFile))
                return false;

            // For example, effect E, source S, time 5 and no option give arguments " "E" "S" /time
            // 5 " with a trailing space. Option text is inserted without quotes.
            string param = string.Format(" \"{0}\" \"{1}\" /time {2} {3}", effectFile, SrcPath, time, option);
            try
            {
                System.Diagnostics.Process proc = new System.Diagnostics.Process
                {
                    StartInfo = {
                        Arguments = param,
                        FileName = appFile,
                        UseShellExecute = false,
                        RedirectStandardOutput = false,
                        RedirectStandardError = false,
                        CreateNoWindow = true
                    },
                    EnableRaisingEvents = false
                };

                // Blocks the caller until the converter exits. Only exit code 0 counts as success,
                // and a failure to start returns false.
                proc.Start();
                proc.WaitForExit();

                if (proc.ExitCode != 0)
                    return false;
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static void UpdateNtkThumbnail(string pathToFile)
        {
            PageEditor.UpdateIcon(pathToFile);
        }

        public static bool Export(string pathToFile, string destFilename, string thumbsDir)
        {
            return PageEditor.Export(pathToFile, destFilename, thumbsDir);
        }

        /// <summary>
        /// The file is loaded as XML and passed to PageEditor as a string; any load or render
        /// exception yields null.
        /// </summary>
        public static BitmapSource RenderThumbnail(string pathToFile, int xres, int yres)
        {
            try
            {
                var el = XElement.Load(pathToFile);
                return PageEditor.RenderLnkXml(el.ToString(), xres, yres);
            }
            catch { }
            return null;
        }
    }
}
