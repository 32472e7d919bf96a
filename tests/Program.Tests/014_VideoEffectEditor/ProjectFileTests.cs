using System;
using System.IO;
using System.Xml.Serialization;
using Utilities.VideoEffect.Compiler.CLR;
using Video_Effect_Editor;
using Xunit;

namespace Program.Tests.VideoEffectEditor
{
    // The .aseproj project file: Window1.SaveProject serializes an AnimationStroreProject with
    // XmlSerializer through a StreamWriter, and Window1.LoadProject reads it back from the file.
    public class ProjectFileTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p014_" + Guid.NewGuid().ToString("N"));

        public ProjectFileTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private static AnimationStroreProject Load(string file)
        {
            var serializer = new XmlSerializer(typeof(AnimationStroreProject));
            using (FileStream stream = File.OpenRead(file))
            {
                return serializer.Deserialize(stream) as AnimationStroreProject;
            }
        }

        [Fact]
        public void SavedProjectLoadsBack()
        {
            var saved = new AnimationStroreProject
            {
                AudioFile = @"C:\Audio\whoosh.wav",
                RevAudioFile = @"C:\Audio\hsoohw.wav",
                CutFrame = 42,
                FrameRate = 59.97,
                Interlaced = true,
                PlayMode = PreviewDevice.e_playback_type.pingpong,
                MatteSequence = "matte_0000.png",
                OverlaySequence = @"D:\Seq\overlay_0000.png",
                TransitionType = 3,
                Quality = 2,
                UseMatte = true,
                UseOverlay = true,
                IconFrame = 7,
                MajorVersion = 3,
                MinorVersion = 5
            };
            string file = Path.Combine(m_dir, "Sting.aseproj");
            using (TextWriter writer = new StreamWriter(file))
            {
                new XmlSerializer(typeof(AnimationStroreProject)).Serialize(writer, saved);
            }

            AnimationStroreProject loaded = Load(file);

            Assert.Equal(saved.AudioFile, loaded.AudioFile);
            Assert.Equal(saved.RevAudioFile, loaded.RevAudioFile);
            Assert.Equal(42, loaded.CutFrame);
            Assert.Equal(59.97, loaded.FrameRate);
            Assert.True(loaded.Interlaced);
            Assert.Equal(PreviewDevice.e_playback_type.pingpong, loaded.PlayMode);
            Assert.Equal("matte_0000.png", loaded.MatteSequence);
            Assert.Equal(saved.OverlaySequence, loaded.OverlaySequence);
            Assert.Equal(3, loaded.TransitionType);
            Assert.Equal(2, loaded.Quality);
            Assert.True(loaded.UseMatte);
            Assert.True(loaded.UseOverlay);
            Assert.Equal(7, loaded.IconFrame);
            Assert.Equal(3, loaded.MajorVersion);
            Assert.Equal(5, loaded.MinorVersion);
        }

        // A project of an older version lacks the newer values; LoadProject then works with the
        // class's defaults (medium quality, 29.97 fps, no sequences or audio, version 0, which it
        // reads as a wipe).
        [Fact]
        public void OldProjectWithoutNewerValuesGetsTheDefaults()
        {
            string file = Path.Combine(m_dir, "Old.aseproj");
            File.WriteAllText(file, "<?xml version=\"1.0\"?>\n<AnimationStroreProject CutFrame=\"12\" UseOverlay=\"true\">\n  <OverlaySequence>ovl_000.tga</OverlaySequence>\n</AnimationStroreProject>");

            AnimationStroreProject loaded = Load(file);

            Assert.Equal(12, loaded.CutFrame);
            Assert.True(loaded.UseOverlay);
            Assert.Equal("ovl_000.tga", loaded.OverlaySequence);
            Assert.Equal(1, loaded.Quality);
            Assert.Equal(29.97, loaded.FrameRate);
            Assert.Equal(PreviewDevice.e_playback_type.e_playback_type_playback_in_and_out, loaded.PlayMode);
            Assert.Equal(string.Empty, loaded.MatteSequence);
            Assert.Equal(string.Empty, loaded.AudioFile);
            Assert.Equal(string.Empty, loaded.RevAudioFile);
            Assert.Equal(0, loaded.MajorVersion);
            Assert.Equal(0, loaded.TransitionType);
        }
    }
}
