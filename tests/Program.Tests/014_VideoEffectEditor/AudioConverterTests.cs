using System;
using System.IO;
using System.Xml.Linq;
using Video_Effect_Editor;
using Xunit;

namespace Program.Tests.VideoEffectEditor
{
    // Export and installer builds: before the effect compiler runs, AudioConverter.Convert turns
    // the audio tracks named in the effect description (the audiofile and revaudiofile attributes
    // of its root) into WAV files in %TEMP%\ASCAudioConv with ffmpeg and points the description at
    // them. A false answer stops the build.
    public class AudioConverterTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p014_" + Guid.NewGuid().ToString("N"));

        public AudioConverterTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        [Fact]
        public void EffectWithoutAudioGoesOnUnchanged()
        {
            string xml = Path.Combine(m_dir, "effect.xml");
            File.WriteAllText(xml, "<effect type=\"0\" audiofile=\"\" revaudiofile=\"\" />");

            Assert.True(new AudioConverter().Convert(xml));
            Assert.Equal("<effect type=\"0\" audiofile=\"\" revaudiofile=\"\" />", File.ReadAllText(xml));
            Assert.True(Directory.Exists(Path.Combine(Path.GetTempPath(), "ASCAudioConv")));
        }

        // No ffmpeg is beside the program here, so a track cannot be converted: the build stops
        // and the description still names the original file.
        [Fact]
        public void FailedConversionStopsAndLeavesTheDescription()
        {
            string audio = Path.Combine(m_dir, "whoosh.mp3");
            File.WriteAllBytes(audio, new byte[16]);
            string xml = Path.Combine(m_dir, "effect.xml");
            new XElement("effect", new XAttribute("audiofile", audio)).Save(xml);

            Assert.False(new AudioConverter().Convert(xml));
            Assert.Equal(audio, (string)XElement.Load(xml).Attribute("audiofile"));
            Assert.False(new AudioConverter().ConvertToWav(audio, Path.Combine(m_dir, "whoosh.wav")));
        }

        [Fact]
        public void MissingOrUnreadableDescriptionStops()
        {
            string notXml = Path.Combine(m_dir, "effect.xml");
            File.WriteAllText(notXml, "");

            Assert.False(new AudioConverter().Convert(""));
            Assert.False(new AudioConverter().Convert(notXml));
            Assert.False(new AudioConverter().Convert(Path.Combine(m_dir, "missing.xml")));
        }
    }
}
