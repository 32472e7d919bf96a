using System;
using System.Threading;
using Components.UI.CG;
using FrameWork.Data.DataLink;
using Framework.UI.Video;
using Framework.UI.Video.DataLink;
using Xunit;

namespace Program.Tests.ComponentsUICG
{
    /// <summary>
    /// Stands for TitleEditWindow and TitleEditControl (036's first-commit callers, WPF, so they do
    /// not run here): they watch the DataLink settings through a state that calls their
    /// OnDataLinkChanged, so a title's DataLink images are redrawn when a key changes.
    /// </summary>
    public class DataLinkCallbackTests
    {
        private class Editor : IHasDatalink
        {
            public readonly ManualResetEventSlim Changed = new ManualResetEventSlim();

            public void OnDataLinkChanged()
            {
                Changed.Set();
            }
        }

        [Fact]
        public void ADataLinkChangeReachesTheEditor()
        {
            var editor = new Editor();
            // As TitleEditWindow and TitleEditControl make it.
            var editorState = new VmStateData<settings.Builder>("DataLink.settings", new DataLinkCallback(editor));

            // A key set through 018's DataLink, as the DataLink panels set it.
            DataLinkStateData.GetDataLinkStateData().SetKey("Title" + Guid.NewGuid().ToString("N"), "logo.png");

            Assert.True(editor.Changed.Wait(TimeSpan.FromSeconds(10)));
            GC.KeepAlive(editorState);
        }
    }
}
