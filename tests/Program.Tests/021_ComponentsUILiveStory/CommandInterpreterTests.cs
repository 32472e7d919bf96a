using System.Linq;
using Processing.FuzzyCommands.CLR;
using Xunit;

namespace Program.Tests.ComponentsUILiveStory
{
    // The automation of a script's comment, as SimpleWordDoc.ParseText hands each piece of it
    // ("a; b then c") to the command interpreter it creates for a non-interactive load.
    public class CommandInterpreterTests
    {
        [Fact]
        public void ACommentsCommandsBecomeShortcutsAndPreloads()
        {
            var interpreter = new CommandInterpreter("LiveStory", "LiveStory", null);
            string comment = "ddr 2 load \"C:\\Clips\\open.mov\" and play and wait; dsk 1 on for 5 secnods then buffer 3 load";

            var commands = comment.Split(new[] { ";", " then " }, System.StringSplitOptions.RemoveEmptyEntries)
                .Select(interpreter.CreateCommand).ToList();

            var clip = commands[0];
            Assert.True(clip.DdrLoad && clip.WaitForDdr && !clip.Error);
            Assert.Equal(1, clip.DdrIndex);
            Assert.Equal("C:\\Clips\\open.mov", clip.Filename);
            Assert.Equal(new[] { "ddr2_select_clips_by_tag", "ddr2_play" }, clip.Shortcuts.Select(s => (string)s.Attribute("name")));
            Assert.Equal(clip.DdrClipId, (string)clip.Shortcuts[0].Element("entry").Attribute("value"));

            // "secnods" is read as "seconds": understood, with less confidence.
            var dsk = commands[1];
            Assert.Equal("dsk 1 on for 5 seconds", dsk.MatchedCommand);
            Assert.True(dsk.MatchQuality < 100);
            Assert.Equal("livestory_timed_dsk", (string)dsk.Shortcuts.Single().Attribute("name"));
            Assert.Equal(new[] { "main_dsk1", "5" }, dsk.Shortcuts.Single().Elements("entry").Select(e => (string)e.Attribute("value")));

            var buffer = commands[2];
            Assert.True(buffer.BufferLoad);
            Assert.Equal(3, buffer.BufferIndex);
            Assert.Equal(string.Empty, buffer.Filename);

            Assert.True(interpreter.CreateCommand("make it rain").Error);
        }
    }
}
