using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using PrisaDex.SessionCleanup.Properties;
using Xunit;

namespace Program.Tests.PrisaDexSessionCleanup
{
    // The settings window fills the embedded task template and hands it to schtasks /create /xml.
    public sealed class CleanupTaskTemplateTests
    {
        [Fact]
        public void FilledTemplateIsTaskWithScheduleLimitAndCommand()
        {
            string xml = Resources.cleanup_task
                .Replace("%ENABLED%", "false")
                .Replace("%DAYS%", "<Monday /><Friday />")
                .Replace("%CMD%", System.Security.SecurityElement.Escape("\"C:\\Program\\Application.SessionCleanup.exe\""))
                .Replace("%ARGS%", System.Security.SecurityElement.Escape("--session-age=10 --export-clips=named --timeout=120 --dest=\"E:\\Export\""))
                .Replace("%STARTTIME%", TimeSpan.FromHours(23).ToString("c"))
                .Replace("%TIMELIMIT%", "120M");

            XElement task = XElement.Parse(xml);
            XNamespace ns = "http://schemas.microsoft.com/windows/2004/02/mit/task";

            Assert.Equal("2000-01-01T23:00:00", (string)task.Descendants(ns + "StartBoundary").Single());
            Assert.Equal(new[] { "Monday", "Friday" }, task.Descendants(ns + "DaysOfWeek").Single().Elements().Select(day => day.Name.LocalName));
            Assert.Equal(TimeSpan.FromHours(2), XmlConvert.ToTimeSpan((string)task.Element(ns + "Settings").Element(ns + "ExecutionTimeLimit")));
            Assert.Equal("false", (string)task.Element(ns + "Settings").Element(ns + "Enabled"));
            Assert.Equal("\"C:\\Program\\Application.SessionCleanup.exe\"", (string)task.Descendants(ns + "Command").Single());
            Assert.Equal("--session-age=10 --export-clips=named --timeout=120 --dest=\"E:\\Export\"", (string)task.Descendants(ns + "Arguments").Single());
        }
    }
}
