using ApplicationLauncherLibrary;
using Framework.UI.Admin;
using Framework.UI.Video.Launcher;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Launcher;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace Program.Tests.ApplicationLauncherBootStrap
{
    public class ApplicationLauncherClassTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("launcher").FullName;

        public ApplicationLauncherClassTests()
        {
            RecordingModule.Received.Clear();
            RecordingModule.Sessions.Clear();
        }

        public void Dispose() => Directory.Delete(_dir, true);

        [Fact]
        public void Launch_StartsEveryModuleOfTheConfigurationWithItsParameters()
        {
            // The module file names are found beside the launcher, as in the product's Bin64
            // folder: here that is the test folder, and this assembly is the module. A native
            // module that is not here fails alone.
            string module = Path.GetFileName(typeof(RecordingModule).Assembly.Location);
            string configPath = Path.Combine(_dir, "qkt44h.xml");
            File.WriteAllText(configPath,
                "<product><config session_tag=\"1080p\" />" +
                $"<module filename=\"{module}\"><parameters><input type=\"command\" name=\"replay.command\" /><settings no_inputs=\"4\" /></parameters></module>" +
                "<module filename=\"Module.Switcher.x64.dll\"><parameters latency=\"2\" /></module>" +
                $"<module filename=\"{module}\"><parameters><input type=\"command\" name=\"list.command\" /></parameters></module>" +
                "</product>");

            new ApplicationLauncherClass().Launch($"\"{configPath}\" /product=TC1");

            Assert.Equal(new[]
            {
                "<parameters><input type=\"command\" name=\"list.command\" /></parameters>",
                "<parameters><input type=\"command\" name=\"replay.command\" /><settings no_inputs=\"4\" /></parameters>",
            }, RecordingModule.Received.OrderBy(param => param, StringComparer.Ordinal));
        }

        [Fact]
        public void Launch_PublishesTheSessionOfAShippedScriptBeforeItStartsTheModules()
        {
            // The replay product's entry of 053's shipped 3Play.xml, saved as qkt44h.xml as the
            // replay launcher saves it; its modules (WPF here) give way to this assembly.
            var product = new ThreePlay3P2();
            Assembly admin = typeof(ProductConfig).Assembly;
            XElement shipped;
            using (var resources = new ResourceReader(admin.GetManifestResourceStream(admin.GetName().Name + ".g.resources")))
            {
                shipped = XElement.Load((Stream)resources.Cast<DictionaryEntry>()
                    .Single(e => (string)e.Key == product.LauncherScriptPath.ToLowerInvariant()).Value);
            }
            XElement config = new XElement("product", shipped.Elements("product").Single(p => (string)p.Attribute("name") == product.Name).Elements());
            config.Elements("module").Remove();
            config.Add(new XElement("module", new XAttribute("filename", Path.GetFileName(typeof(RecordingModule).Assembly.Location)), new XElement("parameters")));
            string configPath = Path.Combine(_dir, "qkt44h.xml");
            config.Save(configPath);

            new ApplicationLauncherClass().Launch($"\"{configPath}\"");

            // What the module found at its start, read as 025's MainModel and 022's TcModel read it.
            configuration session = Assert.Single(RecordingModule.Sessions);
            Assert.Equal("Session 1", session.SessionName);
            Assert.Equal("1080p60", session.SessionTag);
            Assert.Equal(new[] { @"C:\3PLAY\Sessions\" }, session.DirectoryPairList.Single(pair => pair.Tag == "sessions").PathsList);
            Assert.Equal((1920, 1080, false, 60000, 1001), (session.VideoSettings.Xres, session.VideoSettings.Yres, session.VideoSettings.Fielded,
                session.VideoSettings.FrameRate.N, session.VideoSettings.FrameRate.D));
            Assert.Equal(16f / 9f, session.VideoSettings.AspectRatio);
            Assert.Equal((48000, 2), (session.AudioSettings.SampleRate, session.AudioSettings.NoChannels));
            // The script's constants, as 025 reads its thumbnail drive through 018's DefinedConstant.
            Assert.Equal(string.Empty, new DefinedConstant().GetConstantValue("#DEDICATED_THUMB_VOLUME"));
        }
    }

    /// <summary>
    /// A module as the launcher hosts it: it notes the parameters it was given and the launcher's
    /// session as it reads it at its start.
    /// </summary>
    public static class RecordingModule
    {
        public static readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();
        public static readonly ConcurrentQueue<configuration> Sessions = new ConcurrentQueue<configuration>();

        public static void zennonia_launch(string param)
        {
            Received.Enqueue(param);
            Sessions.Enqueue(new StateData<configuration.Builder>("Launcher.configuration", configuration.CreateBuilder()).GetData().Build());
        }
    }
}
