using ApplicationLauncherLibrary;
using Components.UI.Config.Config2;
using FrameWork.Communication3.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Program.Tests.Modules2ListMedia
{
    // The module as the product runs it: 062's launcher runs the launcher configuration, whose
    // entry names Modules2.ListMedia.dll; 063's DLL launcher loads it and calls its zennonia_launch
    // with the <parameters> of the entry; the configuration's <message> and other messages reach it
    // through its command server, the
    // catalogue goes to "HttpServer:command", and an <exit/> sent to "Application.Launcher" ends it.
    public sealed class ListMediaModuleTests : IDisposable
    {
        private readonly string m_root = Directory.CreateTempSubdirectory("p038-").FullName;
        private readonly List<LaunchedModule> m_modules = new List<LaunchedModule>();

        public void Dispose()
        {
            foreach (LaunchedModule module in m_modules)
            {
                module.Stop();
            }
            Directory.Delete(m_root, true);
        }

        private LaunchedModule Launch(XElement message = null)
        {
            var module = new LaunchedModule(m_root, message);
            m_modules.Add(module);
            return module;
        }

        /// <summary>A folder of the temporary root as the configuration names it, relative to its drive.</summary>
        private string ConfigPath(string folder)
        {
            string full = Path.Combine(m_root, folder);
            return "%AppDir%\\" + full.Substring(Path.GetPathRoot(full).Length);
        }

        private string MakeFile(string relative)
        {
            string file = Path.Combine(m_root, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "media");
            return file;
        }

        private static XElement Config(params (string tag, string path)[] dirs)
        {
            return new XElement("config", new XAttribute("session_name", "Game"),
                new XElement("directories", dirs.Select(d => new XElement("dir", new XAttribute("tag", d.tag), new XAttribute("path", d.path)))));
        }

        [Fact]
        public void LauncherStartsTheModuleWhichRunsUntilTheLauncherIsToldToExit()
        {
            LaunchedModule module = Launch();

            module.Send("<config />");
            Assert.True(module.IsRunning);

            Assert.True(module.Stop());
            Assert.Null(module.Error);
        }

        [Fact]
        public void ConfigMessageSendsTheMediaOfEachDirectoryByType()
        {
            string clip = MakeFile(Path.Combine("clips", "goal.mp4"));
            string nested = MakeFile(Path.Combine("clips", "day2", "save.avi"));
            MakeFile(Path.Combine("clips", "notes.txt"));
            string still = MakeFile(Path.Combine("stills", "logo.png"));
            string audio = MakeFile(Path.Combine("audio", "anthem.wav"));
            var http = new Mailbox("HttpServer:command");

            // The launcher hands its configuration's <message> to the module. No drive holds this
            // sessions folder: the media catalogue is sent all the same.
            Launch(new XElement("message", Config(("clips", ConfigPath("clips")), ("stills", ConfigPath("stills")), ("audio", ConfigPath("audio")),
                ("sessions", ConfigPath("3PLAY\\none")))));

            Assert.True(SpinWait.SpinUntil(() => http.Received.Count > 0, TimeSpan.FromSeconds(20)));
            XElement catalogue = Assert.Single(http.Received);
            Assert.Equal("directories", catalogue.Name.LocalName);
            Assert.Equal(
                new[] { ("audio", audio), ("still", still), ("video", clip), ("video", nested) }.OrderBy(e => e),
                catalogue.Elements().Select(e => (e.Name.LocalName, (string)e.Attribute("path"))).OrderBy(e => e));
            Assert.All(catalogue.Elements(), e => Assert.Equal("x", (string)e.Attribute("id")));
        }

        [Fact]
        public void EachConfigMessageSendsTheMediaOnce()
        {
            string clip = MakeFile(Path.Combine("clips", "goal.mp4"));
            var http = new Mailbox("HttpServer:command");
            LaunchedModule module = Launch();

            module.Send(Config(("clips", ConfigPath("clips"))).ToString());
            module.Send(Config(("clips", ConfigPath("clips"))).ToString());

            Assert.Equal(2, http.Received.Count);
            Assert.All(http.Received, catalogue => Assert.Equal(clip, (string)Assert.Single(catalogue.Elements("video")).Attribute("path")));
        }

        [Fact]
        public void ConfigMessageSendsTheClipListsOfEachSession()
        {
            string sessions = Path.Combine(m_root, "3PLAY\\sessions");
            string drive = Path.Combine(m_root, "drivea");
            Directory.CreateDirectory(sessions);
            Directory.CreateDirectory(drive);
            Show show = Show.New(sessions, "Game", new List<ShowDrive> { new ShowDrive { m_drive_name = drive, m_camA = 1, m_camB = 2 } }, "", false);
            string source = MakeFile(Path.Combine("media", "goal.mp4"));
            new XElement("clip_list", new XAttribute("name", "Goals"),
                new XElement("clip", new XAttribute("id", "1"), new XAttribute("in", 10), new XAttribute("out", 12), new XAttribute("start", 0),
                    new XAttribute("frame_rate", 25), new XAttribute("path", source), new XElement("setting", new XAttribute("alias", "Wide"))),
                new XElement("clip", new XAttribute("id", "2"), new XAttribute("in", 10), new XAttribute("out", 12), new XAttribute("start", 0),
                    new XAttribute("frame_rate", 25), new XAttribute("track", 3),
                    new XElement("setting", new XAttribute("alias", "Left")), new XElement("setting", new XAttribute("alias", "Right"))))
                .Save(Path.Combine(sessions, "Game", "ClipList0.xml"));
            var http = new Mailbox("HttpServer:command");
            LaunchedModule module = Launch();

            module.Send(Config(("sessions", ConfigPath("3PLAY\\sessions"))).ToString());

            XElement session = Assert.Single(Assert.Single(http.Received).Elements("dir"));
            Assert.Equal("Game", (string)session.Attribute("name"));
            Assert.Equal(show.GUID, (string)session.Attribute("id"));
            XElement list = Assert.Single(session.Elements("dir"));
            Assert.Equal("ClipList0", (string)list.Attribute("id"));
            Assert.Equal("Goals", (string)list.Attribute("name"));

            XElement single = Assert.Single(list.Elements("clip"));
            Assert.Equal(source, (string)single.Attribute("path"));
            Assert.Equal(100000000L, (long)single.Attribute("in"));
            Assert.Equal(120000000L, (long)single.Attribute("out"));
            Assert.Equal("Wide", (string)single.Attribute("comment"));

            XElement multi = Assert.Single(list.Elements("multi_clip"));
            Assert.Equal(3, (int)multi.Attribute("track"));
            string recordings = show.GetSessionPathOnDrive(0);
            Assert.Equal(
                new[] { ("2-1", Path.Combine(recordings, "Zennonia_ReplayX_Stream1_Track3.mov"), "Left"), ("2-2", Path.Combine(recordings, "Zennonia_ReplayX_Stream2_Track3.mov"), "Right") },
                multi.Elements("clip").Select(c => ((string)c.Attribute("id"), (string)c.Attribute("path"), (string)c.Attribute("comment"))));
        }

        /// <summary>The launcher started on its own thread with Modules2.ListMedia, under a command server name of its own, and the configuration's message if one is given.</summary>
        private sealed class LaunchedModule
        {
            private readonly string m_name = "ListMedia." + Guid.NewGuid().ToString("N");
            private readonly Thread m_thread;

            public LaunchedModule(string folder, XElement message)
            {
                string module = Path.GetFileName(typeof(Modules2.ListMedia.Main).Assembly.Location);
                string configPath = Path.Combine(folder, "qkt44h.xml");
                File.WriteAllText(configPath, $"<product>{message}<module filename=\"{module}\"><parameters><input type=\"command\" name=\"{m_name}\" /></parameters></module></product>");
                m_thread = new Thread(() =>
                {
                    try
                    {
                        new ApplicationLauncherClass().Launch($"\"{configPath}\"");
                    }
                    catch (Exception e)
                    {
                        Error = e;
                    }
                }) { IsBackground = true };
                m_thread.Start();
            }

            public Exception Error { get; private set; }

            public bool IsRunning => m_thread.IsAlive;

            /// <summary>Hands the message to the module's server once it is there.</summary>
            public void Send(string message)
            {
                Send(message, m_name);
            }

            private void Send(string message, string destination)
            {
                DateTime deadline = DateTime.UtcNow.AddSeconds(20);
                while (!new Xml(message).Send(destination))
                {
                    Assert.True(m_thread.IsAlive && DateTime.UtcNow < deadline, "the module's server did not start: " + Error);
                    Thread.Sleep(20);
                }
            }

            /// <summary>Sends exit to the launcher once the module runs; true when the launch returned.</summary>
            public bool Stop()
            {
                if (m_thread.IsAlive)
                {
                    // An empty config reaches the module only once its server is there.
                    Send("<config />");
                    Send("<exit />", "Application.Launcher");
                }
                return m_thread.Join(TimeSpan.FromSeconds(20));
            }
        }
    }
}
