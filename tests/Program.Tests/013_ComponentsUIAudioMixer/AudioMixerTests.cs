using System;
using System.Collections.Generic;
using Components.UI.AudioMixer;
using FrameWork.Communication3.CLR;
using FrameWork.Data.AudioMixer;
using Xunit;
using input_stream = FrameWork.Data.AudioMixer.ui_configuration.Types.input_stream;
using output_stream = FrameWork.Data.AudioMixer.ui_configuration.Types.output_stream;
using preset = FrameWork.Data.AudioMixer.ui_configuration.Types.preset;

namespace Program.Tests.ComponentsUIAudioMixer
{
    // The mixer itself (AudioMixer4) keeps its presets and streams in 018 view models, which are
    // WPF objects: its mappings, VU passes (with the HLC light flags), preset loads and VU client
    // list are followed through the code. These tests run the pieces of those jobs that touch no
    // WPF type.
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
        public void PresetBufferKeepsItsInputsAndOutputs()
        {
            // GetSaveXml writes each preset buffer as hex; LoadFromPresetXml merges it back.
            preset saved = preset.CreateBuilder()
                .AddInputs(input_stream.CreateBuilder().SetId("input1").SetIndex(0).SetFaderLevelDb(-6f).SetMute(true)
                    .AddRoutingMasks(AudioMixer4.DefaultRoutingMatrix))
                .AddInputs(input_stream.CreateBuilder().SetId("input2").SetIndex(1).SetSolo(true).SetPan0(-40f))
                .AddOutputs(output_stream.CreateBuilder().SetId("master").SetFaderLevelDb(-3f).SetIsAgcEnabled(true))
                .Build();

            string hex = AudioMixer4.ByteArrayToString(saved.ToByteArray());
            Assert.Matches("^[0-9a-f]+$", hex);

            preset loaded = preset.ParseFrom(Convert.FromHexString(hex));
            Assert.Equal(saved, loaded);
            Assert.Equal(new[] { "input1", "input2" }, new[] { loaded.GetInputs(0).Id, loaded.GetInputs(1).Id });
            Assert.Equal(AudioMixer4.DefaultRoutingMatrix, loaded.GetInputs(0).GetRoutingMasks(0));
            Assert.Equal(-40f, loaded.GetInputs(1).Pan0);
            Assert.True(loaded.GetOutputs(0).IsAgcEnabled);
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
