using ApplicationDllLauncherLibrary;
using FrameWork.Communication3.CLR;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Launcher;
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
    /// each module's command input once the module serves it. Before it starts the modules, it
    /// publishes that session as the state "Launcher.configuration", from which the modules read it.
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

            PublishSession(config);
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
        /// Publishes the session of the configuration's &lt;message&gt;&lt;config&gt; as the state
        /// "Launcher.configuration": its session name and tag, the output format
        /// (&lt;output_format&gt;&lt;settings&gt;, read as 018's VideoFormats reads a format), the audio
        /// format, its &lt;directories&gt; as one pair a tag (with %AppDir% the launcher's folder)
        /// and the configuration's &lt;constants&gt;. A configuration without a session publishes
        /// nothing.
        /// </summary>
        private static void PublishSession(XElement config)
        {
            XElement session = config.Elements("message").Elements("config").FirstOrDefault();
            if (session == null)
            {
                return;
            }

            using StateData<configuration.Builder> published = new StateData<configuration.Builder>("Launcher.configuration", configuration.CreateBuilder());
            configuration.Builder state = published.GetData().Clear();
            if (session.Attribute("session_name") != null)
            {
                state.SetSessionName((string)session.Attribute("session_name"));
            }
            if (session.Attribute("session_tag") != null)
            {
                state.SetSessionTag((string)session.Attribute("session_tag"));
            }

            XElement video = session.Elements("output_format").Elements("settings").FirstOrDefault();
            if (video != null)
            {
                int aspectX = 16, aspectY = 9;
                string[] aspect = ((string)video.Attribute("aspect_ratio") ?? string.Empty).Split(':');
                if (aspect.Length == 2)
                {
                    int.TryParse(aspect[0], out aspectX);
                    int.TryParse(aspect[1], out aspectY);
                }
                string colorSpace = (string)video.Attribute("color_space") ?? string.Empty;
                state.SetVideoSettings(configuration.Types.video_settings_type.CreateBuilder()
                    .SetXres((int?)video.Attribute("xres") ?? 0)
                    .SetYres((int?)video.Attribute("yres") ?? 0)
                    .SetFielded((bool?)video.Attribute("interlaced") ?? false)
                    .SetAspectRatio((float)aspectX / aspectY)
                    .SetFrameRate(configuration.Types.video_settings_type.Types.frame_rate_type.CreateBuilder()
                        .SetN((int?)video.Attribute("frame_rate_numerator") ?? 0)
                        .SetD((int?)video.Attribute("frame_rate_denominator") ?? 0))
                    .SetColorSpace(colorSpace.Contains("601") ? configuration.Types.video_settings_type.Types.e_color_space.e_cs_601
                        : colorSpace.Contains("709") ? configuration.Types.video_settings_type.Types.e_color_space.e_cs_709
                        : colorSpace.Contains("HLG") ? configuration.Types.video_settings_type.Types.e_color_space.e_cs_hlg
                        : configuration.Types.video_settings_type.Types.e_color_space.e_cs_unknown)
                    .SetColorCoding((string)video.Attribute("encoding_system") == "pal"
                        ? configuration.Types.video_settings_type.Types.e_color_coding.e_c_pal
                        : configuration.Types.video_settings_type.Types.e_color_coding.e_c_ntsc));
            }

            XElement audio = session.Elements("audio_format").Elements("settings").FirstOrDefault();
            if (audio != null)
            {
                state.SetAudioSettings(configuration.Types.audio_settings_type.CreateBuilder()
                    .SetSampleRate((int?)audio.Attribute("sample_rate") ?? 0)
                    .SetNoChannels((int?)audio.Attribute("no_channels") ?? 0));
            }

            foreach (IGrouping<string, XElement> tag in session.Elements("directories").Elements("dir").GroupBy(dir => (string)dir.Attribute("tag") ?? string.Empty))
            {
                state.AddDirectoryPair(configuration.Types.directory_pair_type.CreateBuilder().SetTag(tag.Key)
                    .AddRangePaths(tag.Select(dir => ((string)dir.Attribute("path") ?? string.Empty).Replace("%AppDir%", AppDomain.CurrentDomain.BaseDirectory))));
            }

            foreach (XElement define in config.Elements("constants").Elements("define"))
            {
                state.AddDefinedConstant(configuration.Types.defined_constant_type.CreateBuilder()
                    .SetName((string)define.Attribute("key") ?? string.Empty)
                    .SetValue((string)define.Attribute("value") ?? string.Empty));
            }

            published.Changed();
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
