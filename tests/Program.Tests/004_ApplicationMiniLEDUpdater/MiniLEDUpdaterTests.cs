using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests.MiniLEDUpdater
{
    public class MiniLEDUpdaterTests
    {
        // The updater reads its firmware file from the working directory, so it runs as its own process.
        private static (int ExitCode, string Output) RunUpdater(string workingDirectory)
        {
            var start = new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Application.MiniLEDUpdater.dll")}\"")
            {
                WorkingDirectory = workingDirectory,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            using Process updater = Process.Start(start);
            string output = updater.StandardOutput.ReadToEnd();
            updater.WaitForExit();
            return (updater.ExitCode, output);
        }

        [Fact]
        public void FirmwareFileWithoutADisplayReportsNoDisplay()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "fw_V012.ino.hex"), ":00000001FF\n");

                var (exitCode, output) = RunUpdater(folder);

                Assert.Equal(0, exitCode);
                Assert.Contains("no display found.", output);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void NoVersionedFirmwareFileEndsSilently()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "firmware.ino.hex"), ":00000001FF\n");

                var (exitCode, output) = RunUpdater(folder);

                Assert.Equal(0, exitCode);
                Assert.Equal(string.Empty, output);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
