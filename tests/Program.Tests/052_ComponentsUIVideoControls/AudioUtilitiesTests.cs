using Components.UI.VideoControls;
using Xunit;

namespace Program.Tests.ComponentsUIVideoControls
{
    // The audio level conversions behind the dB sliders (RatioToDBConverter) and VU scales.
    public class AudioUtilitiesTests
    {
        [Fact]
        public void LevelsConvertBetweenRatioAndDecibels()
        {
            Assert.Equal(0.0, AudioUtilities.RatioToDB(1.0), 10);
            Assert.Equal(-6.0206, AudioUtilities.RatioToDB(0.5), 4);
            Assert.Equal(0.5, AudioUtilities.DBToRatio(AudioUtilities.RatioToDB(0.5)), 10);

            // Silence is the -59.8 dB floor, and the floor and below are silence again.
            Assert.Equal(-59.8, AudioUtilities.RatioToDB(0.0));
            Assert.Equal(0.0, AudioUtilities.DBToRatio(-59.8));
            Assert.Equal(0.0, AudioUtilities.DBToRatio(-80.0));

            Assert.Equal(0.0, AudioUtilities.DBToRange(-60.0));
            Assert.Equal(0.75, AudioUtilities.DBToRange(0.0));
            Assert.Equal(1.0, AudioUtilities.DBToRange(20.0));
        }
    }
}
