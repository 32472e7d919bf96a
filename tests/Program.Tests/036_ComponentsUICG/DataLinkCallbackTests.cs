using System;
using System.Threading;
using Components.UI.CG;
using FrameWork.Communication4.CLR;
using FrameWork.Data.DataLink;
using Framework.UI.Video;
using Xunit;

namespace Program.Tests.ComponentsUICG
{
    /// <summary>
    /// The title editors watch the DataLink settings through a state that calls their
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

            var writer = new StateData<settings.Builder>("DataLink.settings", settings.CreateBuilder());
            writer.GetData().AddDatabase(settings.Types.key_value_type.CreateBuilder().SetKey("Title" + Guid.NewGuid().ToString("N")).SetValue("logo.png"));
            Assert.True(writer.ChangedAndSync());

            Assert.True(editor.Changed.Wait(TimeSpan.FromSeconds(10)));
            GC.KeepAlive(editorState);
        }
    }
}
