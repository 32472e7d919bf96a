using Components.UI.Ext;
using Xunit;

namespace Program.Tests.ComponentsUIExt
{
    // NDI ISO recording: the command line NDIRecorder.StartRecording gives the recorder program
    // and how the recorder's output lines reach the NDIRecorderModel.
    public class NDIRecorderTests
    {
        [Fact]
        public void CommandLineNamesSourceAddressOutputAndChannels()
        {
            Assert.Equal("-i \"STUDIO (Cam 1)\" -o \"D:\\rec\\cam1.mov\" -u \"10.0.0.5:5961\" -zennonia -higher_priority -no_channels \"8\"",
                NDIRecorder.RecorderArguments("STUDIO (Cam 1)", "D:\\rec\\cam1.mov", "10.0.0.5:5961", 8, false));

            // Without an address the -u option is left out; with LTC on the timecode clock is used.
            Assert.Equal("-i \"A\" -o \"B\"  -zennonia -higher_priority -no_channels \"2\" -usetimecodeclock",
                NDIRecorder.RecorderArguments("A", "B", null, 2, true));
        }

        [Fact]
        public void ArgumentsAreEscapedByWindowsQuotingRules()
        {
            Assert.Equal("say \\\"hi\\\"", NDIRecorder.EscapeArgument("say \"hi\""));
            // Backslashes before a quote are doubled, plus one for the quote.
            Assert.Equal("a\\\\\\\"b", NDIRecorder.EscapeArgument("a\\\"b"));
            // Trailing backslashes are doubled so they do not escape the closing quote.
            Assert.Equal("C:\\dir\\\\", NDIRecorder.EscapeArgument("C:\\dir\\"));
            // Other backslashes stay as they are.
            Assert.Equal("C:\\dir\\file", NDIRecorder.EscapeArgument("C:\\dir\\file"));
            Assert.Equal("", NDIRecorder.EscapeArgument(""));
        }

        [Fact]
        public void RecorderOutputLinesFillTheModel()
        {
            var recorder = new NDIRecorder(0, null, null);
            NDIRecorderModel model = recorder.NDIRecordModel;

            recorder.ProcessRecorderOutput("<record_started frame_rate_n=\"60000\" frame_rate_d=\"1001\" xres=\"1920\" yres=\"1080\" />");
            Assert.Equal(60000, model.FrameRateN);
            Assert.Equal(1001, model.FrameRateD);
            Assert.Equal(1920, model.XRes);
            Assert.Equal(1080, model.YRes);

            // Text around the element is skipped; only the first <...> span is read.
            recorder.ProcessRecorderOutput("[recorder] <recording no_frames=\"120\" start_timecode=\"1000\" timecode=\"5000\"/> trailing");
            Assert.Equal(120, model.NumFramesWritten);
            Assert.Equal(1000, model.StartTimecode);
            Assert.Equal(5000, model.LastTimecode);

            // A malformed value leaves that field alone but the others are still read.
            recorder.ProcessRecorderOutput("<recording no_frames=\"x\" timecode=\"6000\"/>");
            Assert.Equal(120, model.NumFramesWritten);
            Assert.Equal(6000, model.LastTimecode);

            // Lines that are not XML change nothing.
            recorder.ProcessRecorderOutput("no element here");
            recorder.ProcessRecorderOutput("<recording no_frames=");
            recorder.ProcessRecorderOutput(null);
            Assert.Equal(120, model.NumFramesWritten);
        }
    }
}
