using Components.UI.Ext;
using Xunit;

namespace Program.Tests.ComponentsUIExt
{
    // NDI ISO recording: the command line NDIRecorder.StartRecording gives the recorder program
    // and how the recorder's output lines reach the NDIRecorderModel (through RecorderText, as
    // NDIRecorder's static constructor builds 018's launcher configuration, a WPF object).
    public class NDIRecorderTests
    {
        [Fact]
        public void CommandLineNamesSourceAddressOutputAndChannels()
        {
            Assert.Equal("-i \"STUDIO (Cam 1)\" -o \"D:\\rec\\cam1.mov\" -u \"10.0.0.5:5961\" -zennonia -higher_priority -no_channels \"8\"",
                RecorderText.Arguments("STUDIO (Cam 1)", "D:\\rec\\cam1.mov", "10.0.0.5:5961", 8, false));

            // Without an address the -u option is left out; with LTC on the timecode clock is used.
            Assert.Equal("-i \"A\" -o \"B\"  -zennonia -higher_priority -no_channels \"2\" -usetimecodeclock",
                RecorderText.Arguments("A", "B", null, 2, true));
        }

        [Fact]
        public void ArgumentsAreEscapedByWindowsQuotingRules()
        {
            Assert.Equal("say \\\"hi\\\"", RecorderText.EscapeArgument("say \"hi\""));
            // Backslashes before a quote are doubled, plus one for the quote.
            Assert.Equal("a\\\\\\\"b", RecorderText.EscapeArgument("a\\\"b"));
            // Trailing backslashes are doubled so they do not escape the closing quote.
            Assert.Equal("C:\\dir\\\\", RecorderText.EscapeArgument("C:\\dir\\"));
            // Other backslashes stay as they are.
            Assert.Equal("C:\\dir\\file", RecorderText.EscapeArgument("C:\\dir\\file"));
            Assert.Equal("", RecorderText.EscapeArgument(""));
        }

        [Fact]
        public void RecorderOutputLinesFillTheModel()
        {
            var model = new NDIRecorderModel();

            RecorderText.ReadOutputLine(model, "<record_started frame_rate_n=\"60000\" frame_rate_d=\"1001\" xres=\"1920\" yres=\"1080\" />");
            Assert.Equal(60000, model.FrameRateN);
            Assert.Equal(1001, model.FrameRateD);
            Assert.Equal(1920, model.XRes);
            Assert.Equal(1080, model.YRes);

            // Text around the element is skipped; only the first <...> span is read, and the
            // element goes back to NDIRecorder (record_stopped, record_error...).
            Assert.Equal("recording", RecorderText.ReadOutputLine(model, "[recorder] <recording no_frames=\"120\" start_timecode=\"1000\" timecode=\"5000\"/> trailing").Name.LocalName);
            Assert.Equal(120, model.NumFramesWritten);
            Assert.Equal(1000, model.StartTimecode);
            Assert.Equal(5000, model.LastTimecode);

            // A malformed value leaves that field alone but the others are still read.
            RecorderText.ReadOutputLine(model, "<recording no_frames=\"x\" timecode=\"6000\"/>");
            Assert.Equal(120, model.NumFramesWritten);
            Assert.Equal(6000, model.LastTimecode);

            // Lines that hold no element change nothing.
            Assert.Null(RecorderText.ReadOutputLine(model, "no element here"));
            Assert.Null(RecorderText.ReadOutputLine(model, "<recording no_frames="));
            Assert.Equal(120, model.NumFramesWritten);
        }
    }
}
