using ApplicationDllLauncherLibrary;
using FrameWork.Communication3.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ApplicationLauncherLibrary
{
    /// <summary>
    /// Starts the product from its launcher configuration (qkt44h.xml): every &lt;module
    /// filename=...&gt; runs on its own thread through the DLL launcher, with its &lt;parameters&gt;,
    /// and what the configuration's &lt;message&gt; holds (the session's &lt;config&gt;) is handed to
    /// each module's command input once the module serves it.
    /// While the modules run, the launcher serves the command input "Application.Launcher": an
    /// &lt;exit/&gt; there is handed on to the command input of each module (&lt;input
    /// type="command" name=...&gt; in its parameters), which ends the modules.
    /// </summary>
    public class ApplicationLauncherClass : CommunicationsServerInterface
    {
        private const string CommandInput = "Application.Launcher";

        private string[] m_moduleInputs = new string[0];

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
            List<(Thread module, string input)> waiting = new List<(Thread, string)>();

            m_moduleInputs = config.Descendants("module").SelectMany(ModuleInputs).ToArray();
            Server server = new Server(CommandInput, this);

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
                waiting.AddRange(ModuleInputs(module).Select(input => (thread, input)));
            }

            XElement[] messages = config.Elements("message").Elements().ToArray();
            while (messages.Length > 0 && waiting.Count > 0)
            {
                waiting.RemoveAll(w => !w.module.IsAlive || Deliver(messages, w.input));
                Thread.Sleep(20);
            }

            modules.ForEach(thread => thread.Join());
            server.Dispose();
        }

        /// <summary>
        /// The command inputs that a module's parameters name (&lt;input type="command" name=...&gt;).
        /// </summary>
        private static IEnumerable<string> ModuleInputs(XElement module)
        {
            return module.Elements("parameters").Elements("input")
                .Where(input => (string)input.Attribute("type") == "command")
                .Select(input => (string)input.Attribute("name"));
        }

        /// <summary>
        /// Sends the messages to the input in order; false, with nothing sent, while no server
        /// takes the first.
        /// </summary>
        private static bool Deliver(XElement[] messages, string input)
        {
            foreach (XElement message in messages)
            {
                using (Xml xml = new Xml(message.ToString(SaveOptions.DisableFormatting)))
                {
                    if (!xml.Send(input) && message == messages[0])
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// An &lt;exit/&gt; is sent on to every module's command input; other messages are not
        /// served.
        /// </summary>
        public override void ProcessXml(Xml p_msg)
        {
            if (XElement.Parse(p_msg.GetDataString()).Name != "exit")
            {
                return;
            }
            foreach (string input in m_moduleInputs)
            {
                using (Xml exit = new Xml("<exit/>"))
                {
                    exit.Send(input);
                }
            }
        }
    }
}
