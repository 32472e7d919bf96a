using System;
using System.IO;
using System.Xml.Serialization;
using Components.LiveSet.Preview.CLR;
using Xunit;

namespace Program.Tests.ComponentsLiveSetPreviewCLR
{
    // A live-set project file is VSEProject written by XmlSerializer (PreviewControl.SaveProjectAs and
    // LoadProject). Its groups hold the WPF PreviewControl, so here an angle, which does not, is
    // written and read with its camera keys and lens flares; its flares share their renderers.
    public sealed class LiveSetLayerFileTests : IDisposable
    {
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "p016-" + Guid.NewGuid().ToString("N"));

        public LiveSetLayerFileTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        private T RoundTrip<T>(T value)
        {
            string file = Path.Combine(m_dir, typeof(T).Name + ".xml");
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            TextWriter writer = new StreamWriter(file);
            serializer.Serialize(writer, value);
            writer.Close();
            using (StreamReader reader = new StreamReader(file))
                return (T)serializer.Deserialize(reader);
        }

        [Fact]
        public void AngleKeepsItsCameraKeysAndLensFlares()
        {
            VSEAngle angle = new VSEAngle { DisplayName = "Front", Alias = "Wide", DefaultAngle = true, SelectedKeyframe = 1 };
            angle.CameraKeyframes.Add(new PositionKey { UseDefaultZoom = false, ZoomLevel = 0.5, ZoomX = 0.25, ZoomY = 0.75, DefaultZoomLevel = 1 });
            angle.CameraKeyframes.Add(new PositionKey { DefaultZoomX = 0.5 });
            angle.LensFlares.Add(new FlareLayer { Filename = "sun.flare", DisplayName = "Flare (1)", Index = 0, PositionX = 0.3f, PositionY = 0.6f, Scale = 0.5f, Masked = false });

            VSEAngle loaded = RoundTrip(angle);

            Assert.Equal(("Front", "Wide", true, 0), (loaded.DisplayName, loaded.Alias, loaded.DefaultAngle, loaded.SelectedKeyframe));
            Assert.Equal(2, loaded.CameraKeyframes.Count);
            PositionKey custom = (PositionKey)loaded.CameraKeyframes[0];
            Assert.Equal((false, 0.5, 0.25, 0.75, 1.0), (custom.UseDefaultZoom, custom.ZoomLevel, custom.ZoomX, custom.ZoomY, custom.DefaultZoomLevel));
            PositionKey fallback = (PositionKey)loaded.CameraKeyframes[1];
            Assert.Equal((true, 0.5), (fallback.UseDefaultZoom, fallback.DefaultZoomX));
            FlareLayer flare = (FlareLayer)Assert.Single(loaded.LensFlares);
            Assert.Equal(("sun.flare", "Flare (1)", 0.3f, 0.6f, 0.5f, false), (flare.Filename, flare.DisplayName, flare.PositionX, flare.PositionY, flare.Scale, flare.Masked));
            // Not set, so still what a new flare starts with.
            Assert.Equal((1f, 1f), (flare.Transparency, flare.FadeOffscreen));
            loaded.Dispose();
            angle.Dispose();
        }

        [Fact]
        public void FlareRendererCountsTheLayersThatShareIt()
        {
            FlareRender sun = new FlareRender();
            FlareRender moon = new FlareRender();
            FlareLayer first = new FlareLayer();
            FlareLayer second = new FlareLayer();
            VSEAngle angle = new VSEAngle();
            angle.LensFlares.Add(first);
            angle.LensFlares.Add(second);

            first.SetFlareRender(sun);
            second.SetFlareRender(sun);
            second.SetFlareRender(sun);
            Assert.Equal(2, sun.ref_count());

            second.SetFlareRender(moon);
            Assert.Equal((1, 1), (sun.ref_count(), moon.ref_count()));

            // Disposing the angle disposes its flares, which give their renderers back.
            angle.Dispose();
            Assert.Equal((0, 0), (sun.ref_count(), moon.ref_count()));
            Assert.Empty(angle.LensFlares);
        }
    }
}
