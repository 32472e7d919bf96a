using Components.UI.Record.Models;
using Xunit;

namespace Program.Tests.ComponentsUIRecord
{
    /// <summary>
    /// NDIStandaloneRecorder starts the NDI recorder program with the source, file and URL each in
    /// quotes on its command line, escaped so each stays one argument. (The recorder itself stands
    /// on 018's engine view models, which are WPF objects, so its command line and its reading of
    /// the program's output lines are followed through the code.)
    /// </summary>
    public class NDIStandaloneRecorderTests
    {
        [Fact]
        public void QuotesAndTheBackslashesBeforeThemAreEscaped()
        {
            // A quote is escaped, and backslashes before it are doubled.
            Assert.Equal("Studio \\\"A\\\"", NDIStandaloneRecorder.EscapeArgument("Studio \"A\""));
            Assert.Equal("x\\\\\\\"y", NDIStandaloneRecorder.EscapeArgument("x\\\"y"));
            // Backslashes at the end are doubled so they do not escape the closing quote; others
            // stay.
            Assert.Equal("D:\\Media\\Clips\\\\", NDIStandaloneRecorder.EscapeArgument("D:\\Media\\Clips\\"));
        }
    }
}
