using ApplicationDllLauncherLibrary;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace ApplicationLauncherLibrary
{
    /// <summary>
    /// Starts the product from its launcher configuration (qkt44h.xml): every &lt;module
    /// filename=...&gt; runs on its own thread through the DLL launcher, with its &lt;parameters&gt;.
    /// </summary>
    public class ApplicationLauncherClass
    {
        /// <summary>
        /// The command line starts with the configuration path, quoted or not. What follows it
        /// (such as /product=Name) is not read here. Module file names are found beside the
        /// launcher. Returns once every module has returned; a module that fails to start is
        /// reported on the error output and the others run on.
        /// </summary>
        public void Launch(string commandLine)
        {
            string configPath = commandLine.StartsWith("\"")
                ? commandLine.Substring(1, commandLine.IndexOf('"', 1) - 1)
                : commandLine.Split(' ')[0];

            XElement config = XElement.Load(configPath);
            List<Thread> modules = new List<Thread>();

            foreach (XElement module in config.Descendants("module"))
            {
                string fileName = (string)module.Attribute("filename");
                string moduleCommandLine = "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName) + "\" "
                    + module.Element("parameters")?.ToString(SaveOptions.DisableFormatting);

                Thread thread = new Thread(() =>
                {
                    try
                    {
                        new ApplicationDllLauncherClass().Launch(moduleCommandLine);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(fileName + ": " + e.GetBaseException().Message);
                    }
                });
                thread.Name = fileName;
                thread.Start();
                modules.Add(thread);
            }

            modules.ForEach(thread => thread.Join());
        }
    }
}
