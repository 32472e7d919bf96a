using System;
using System.Collections.Generic;
using Components.UI.AudioMixer;
using FrameWork.Communication3.CLR;
using Xunit;

namespace Program.Tests.ComponentsUIAudioMixer
{
    // The mixer itself (AudioMixer4) keeps its presets and streams in 018 view models, which are
    // WPF objects: its mappings, VU passes (with the HLC light flags), preset saves and loads and
    // VU client list have no test here. These tests run the pieces of that work that touch no WPF
    // type.
    public class AudioMixerTests
    {
        [Fact]
        public void VuLevelsGoFromRawRatiosToDecibelsAndBack()
        {
            // ProcessMessage turns the engine's raw ratios into dB (silence is the -59.8 dB floor)
            // and publishes AudioMixer.vu_meters as ratios again.
            Assert.Equal(-59.8, AudioUtilities.RatioToDB(0.0));
            Assert.Equal(-20.0, AudioUtilities.RatioToDB(0.1), 10);
            Assert.Equal(0.0, AudioUtilities.RatioToDB(1.0), 10);
            Assert.Equal(0.25, AudioUtilities.DBToRatio(AudioUtilities.RatioToDB(0.25)), 10);
            Assert.Equal(0.001, AudioUtilities.DBToRatio(-60.0), 10);
        }

        [Fact]
        public void AudioFocusFollowsTheFilteredTrigger()
        {
            var focus = new FocusServer();

            // The names are matched without regard to case; entries that are not numbers are skipped.
            Assert.True(new Xml("<trigger name=\"AUDIO_FOCUS_FILTERED\" value=\"3,x,5\"/>").Send("UI|Audiomixer.FocusServer:server"));
            Assert.Equal(new[] { 3, 5 }, focus.ActiveInputs);

            // A new set replaces the old one item by item; other triggers change nothing.
            new Xml("<trigger name=\"audio_focus_filtered\" value=\"5,7\"/>").Send("UI|Audiomixer.FocusServer:server");
            new Xml("<trigger name=\"audio_focus\" value=\"1\"/>").Send("UI|Audiomixer.FocusServer:server");
            Assert.Equal(new[] { 5, 7 }, focus.ActiveInputs);
        }

        [Fact]
        public void SdiEmbeddedAudioChangesAreHandedOn()
        {
            var manager = new SDIAudioManager(2);
            var changes = new List<SDIAudioEventArgs>();
            manager.AllowEmbeddedChanged += (sender, e) => changes.Add(e);

            manager.SetEmbeddedAllowed(1, true);

            SDIAudioEventArgs change = Assert.Single(changes);
            Assert.Equal(1, change.InputChanged);
            Assert.True(change.EmbeddedAudioEnabled);

            // An input the manager does not hold throws before anyone hears of it.
            Assert.Throws<IndexOutOfRangeException>(() => manager.SetEmbeddedAllowed(2, true));
            Assert.Single(changes);
        }
    }
}
