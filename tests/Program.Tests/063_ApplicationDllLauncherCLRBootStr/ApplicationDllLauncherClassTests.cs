using ApplicationDllLauncherLibrary;
using System;
using System.IO;
using Xunit;

namespace Program.Tests.ApplicationDllLauncherCLRBootStr
{
    public class ApplicationDllLauncherClassTests
    {
        [Fact]
        public void Launch_AssemblyWithoutZennoniaLaunch_ThrowsMissingMethod()
        {
            string path = typeof(ApplicationDllLauncherClass).Assembly.Location;

            var error = Assert.Throws<MissingMethodException>(() =>
                new ApplicationDllLauncherClass().Launch($"\"{path}\" <parameters />"));

            Assert.Contains("zennonia_launch", error.Message);
        }

        [Fact]
        public void Launch_MissingModuleFile_ThrowsFileNotFound()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "Module.Missing.dll");

            Assert.Throws<FileNotFoundException>(() =>
                new ApplicationDllLauncherClass().Launch(path + " <parameters />"));
        }
    }
}
