using System;
using System.IO;
using Components.UI.PTZ.Models;
using Xunit;

namespace Program.Tests.ComponentsUIPTZ
{
    // The PTZ presets' files and the camera selection: where a preset's thumbnail and metadata
    // live, and how the selected camera and the preview row's feedback are read.
    public class PtzRulesTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "ptz-" + Guid.NewGuid().ToString("N"));

        public PtzRulesTests()
        {
            Directory.CreateDirectory(_root);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private string Shared => Path.Combine(_root, "shared");
        private string Sessions => Path.Combine(_root, "sessions");

        [Fact]
        public void ACameraWithAnIdentityKeepsItsThumbnailsInTheSharedFolder()
        {
            // An IP camera: protocol, address and port.
            string path = PtzThumbnailPaths.Generate(new[] { "PTZ-1", "10.0.0.7", "52381" }, 0, 3, Shared, Sessions, "Show");

            Assert.Equal(Path.Combine(Shared, "Ptz", "PTZ-1", "10.0.0.7", "52381", "3.png"), path);
        }

        [Fact]
        public void EmptyPartsAndTheCameraIndexAreLeftOutAndBadCharactersReplaced()
        {
            // An NDI camera: its index (2 here) is no part of the folder, so the thumbnails follow
            // the source wherever the camera is; ':' cannot be in a file name.
            char bad = Path.GetInvalidFileNameChars()[0];
            string path = PtzThumbnailPaths.Generate(new[] { "NDI", "2", "", "HOST (Cam" + bad + "1)" }, 2, 0, Shared, Sessions, "Show");

            Assert.Equal(Path.Combine(Shared, "Ptz", "NDI", "HOST (Cam-1)", "0.png"), path);
        }

        [Fact]
        public void WithoutAnIdentityTheSessionFolderIsUsed()
        {
            Assert.Equal(Path.Combine(Sessions, "Show", "Ptz", "4", "7.png"),
                PtzThumbnailPaths.Generate(null, 4, 7, Shared, Sessions, "Show"));
            // An identity with nothing left in it counts as none.
            Assert.Equal(Path.Combine(Sessions, "Show", "Ptz", "4", "7.png"),
                PtzThumbnailPaths.Generate(new[] { "", "4" }, 4, 7, Shared, Sessions, "Show"));
        }

        [Fact]
        public void AJpgIsTakenWhenThereIsNoPng()
        {
            string png = Path.Combine(Sessions, "Show", "Ptz", "1", "2.png");
            Directory.CreateDirectory(Path.GetDirectoryName(png));
            File.WriteAllText(Path.ChangeExtension(png, ".jpg"), "jpg");

            Assert.Equal(Path.ChangeExtension(png, ".jpg"), PtzThumbnailPaths.Generate(null, 1, 2, Shared, Sessions, "Show"));

            File.WriteAllText(png, "png");
            Assert.Equal(png, PtzThumbnailPaths.Generate(null, 1, 2, Shared, Sessions, "Show"));
        }

        [Fact]
        public void MetadataRoundTripsBesideTheThumbnail()
        {
            string png = Path.Combine(Shared, "Ptz", "PTZ-1", "0.png");

            PtzPresetMetadata.Save(png, "Wide", "Stage left, <both> hosts");

            Assert.True(File.Exists(png + ".xml"));
            Assert.True(PtzPresetMetadata.Load(png, out string alias, out string comment));
            Assert.Equal("Wide", alias);
            Assert.Equal("Stage left, <both> hosts", comment);

            // Nothing given is written empty.
            PtzPresetMetadata.Save(png, null, null);
            Assert.True(PtzPresetMetadata.Load(png, out alias, out comment));
            Assert.Equal(string.Empty, alias);
            Assert.Equal(string.Empty, comment);
        }

        [Fact]
        public void MissingMetadataOrElementsGiveNothing()
        {
            string png = Path.Combine(Shared, "none.png");
            Assert.False(PtzPresetMetadata.Load(png, out string alias, out string comment));
            Assert.Null(alias);

            Directory.CreateDirectory(Shared);
            File.WriteAllText(png + ".xml", "<metadata><comment>only</comment></metadata>");
            Assert.True(PtzPresetMetadata.Load(png, out alias, out comment));
            Assert.Null(alias);
            Assert.Equal("only", comment);
        }

        [Fact]
        public void TheSelectedCameraIsSharedAsOneBit()
        {
            Assert.Equal(1L, PtzSelection.CameraMask(0));
            Assert.Equal(8L, PtzSelection.CameraMask(3));
            // No camera (-1) gives 0.5, which rounds to no bit.
            Assert.Equal(0L, PtzSelection.CameraMask(-1));

            Assert.Equal(3, PtzSelection.CameraIndexFromMask(8, 6));
            Assert.Equal(-1, PtzSelection.CameraIndexFromMask(0, 6));
            // Of several bits the highest within the cameras wins; bits past them are ignored.
            Assert.Equal(2, PtzSelection.CameraIndexFromMask(0b1000101, 4));
        }

        [Fact]
        public void PreviewFeedbackNamesTheInputFromOne()
        {
            Assert.Equal(3, PtzSelection.ParseInputFeedback("input3"));
            Assert.Equal(12, PtzSelection.ParseInputFeedback("INPUT12"));
            Assert.Null(PtzSelection.ParseInputFeedback("ddr1"));
            Assert.Null(PtzSelection.ParseInputFeedback("input"));
            Assert.Null(PtzSelection.ParseInputFeedback("inputx"));
            Assert.Null(PtzSelection.ParseInputFeedback(null));
        }
    }
}
