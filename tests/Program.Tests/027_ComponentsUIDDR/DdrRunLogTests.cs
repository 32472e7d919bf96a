using System;
using System.IO;
using System.Linq;
using Components.UI.DDR;
using Xunit;

namespace Program.Tests.ComponentsUIDDR
{
    /// <summary>
    /// With the run log on, each DDR writes what it plays to the day's log under the session's
    /// "Logs\DDR Run Log" folder (DdrRunLog, made by AllDDRsModel).
    /// </summary>
    public class DdrRunLogTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "p027_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void LinesGoToTheDaysLogInOrder()
        {
            var log = new DdrRunLog(_dir + Path.DirectorySeparatorChar);

            log.WriteLineToLog("DDR 1 played intro.mov");
            log.WriteLineToLog("DDR 2 played goal.mp4");

            // "<year>\<month (name)>\<year>-<month>-<day>.log": the product names the folders with
            // Windows separators, so the file is found by its name.
            string day = DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            string file = Directory.EnumerateFiles(_dir, "*.log", SearchOption.AllDirectories).Single(f => f.EndsWith(day));
            Assert.Equal(new[] { "DDR 1 played intro.mov", "DDR 2 played goal.mp4" }, File.ReadAllLines(file));
        }
    }
}
