using Components.UI.Ext;
using Xunit;

namespace Program.Tests.ComponentsUIExt
{
    // What an input's source controller keeps in the session for its selected source, and how it
    // reads it back on the next start.
    public class ExternalInputSourceControllerTests
    {
        [Fact]
        public void SelectedSourceIsSavedAndReadBack()
        {
            string section = "ExternalInputsTest_" + System.Guid.NewGuid().ToString("N");
            var ndi = new SerializedObject
            {
                Name = "STUDIO (Cam 1)",
                Url = "10.0.0.5:5961",
                SrcType = InputSourceType.NDISource,
                ModelType = ExternalInputSourceController.ExtInModelType.Audio,
                MappingIndex = 3
            };
            ExternalInputSourceController.WriteSerializedObject(section, ndi);

            SerializedObject read = ExternalInputSourceController.ReadSerializedObject(section);
            Assert.Equal("STUDIO (Cam 1)", read.Name);
            Assert.Equal("10.0.0.5:5961", read.Url);
            Assert.Null(read.FilePath);
            Assert.Equal(InputSourceType.NDISource, read.SrcType);
            Assert.Equal(ExternalInputSourceController.ExtInModelType.Audio, read.ModelType);
            Assert.Equal(3, read.MappingIndex);
            Assert.Equal(-1, read.IsFlowicsOverlayForInd);

            // A later choice replaces the earlier one, including the address it no longer has.
            var media = new SerializedObject { Name = "clip.mov", FilePath = "/media/clip.mov", SrcType = InputSourceType.MediaSource, MappingIndex = 3 };
            ExternalInputSourceController.WriteSerializedObject(section, media);
            read = ExternalInputSourceController.ReadSerializedObject(section);
            Assert.Equal("/media/clip.mov", read.FilePath);
            Assert.Null(read.Url);
            Assert.Equal(InputSourceType.MediaSource, read.SrcType);
        }

        [Fact]
        public void NothingOrAnUnreadableSourceGivesNoSelection()
        {
            Assert.Null(ExternalInputSourceController.ReadSerializedObject("ExternalInputsNeverSaved").Name);

            string section = "ExternalInputsTest_" + System.Guid.NewGuid().ToString("N");
            Components.UI.Config.SessionHandler session = Components.UI.Config.SessionHandler.GetSessionHandler();
            session.SetAttribute("SourceName", "Cam", section);
            session.SetAttribute("SourceType", "NoSuchType", section);
            session.SetAttribute("ModelType", "Video", section);
            session.SetAttribute("MappingIn", "0", section);
            Assert.Null(ExternalInputSourceController.ReadSerializedObject(section).Name);
        }
    }
}
