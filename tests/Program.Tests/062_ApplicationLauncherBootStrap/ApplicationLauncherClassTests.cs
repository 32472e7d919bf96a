using ApplicationLauncherLibrary;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using Xunit;

namespace Program.Tests.ApplicationLauncherBootStrap
{
    public class ApplicationLauncherClassTests : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("launcher").FullName;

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
    }

    /// <summary>A module as the launcher hosts it: it only notes the parameters it was given.</summary>
    public static class RecordingModule
    {
        public static readonly ConcurrentQueue<string> Received = new ConcurrentQueue<string>();

        public static void zennonia_launch(string param) => Received.Enqueue(param);
    }
}
