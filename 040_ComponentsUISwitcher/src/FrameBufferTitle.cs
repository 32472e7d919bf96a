/*
 * Groups a title host, one framebuffer bin item and an observable collection of preset items into
 * a single holder whose properties can each be replaced.
 */
using Components.UI.CG;
using Components.UI.VideoControls;
using System.Collections.ObjectModel;

namespace Components.UI.Switcher
{
    public class FrameBufferTitle
    {
        public ITitleHost Host { get; set; }
        public FBBinDataItem BinItem { get; set; }
        public ObservableCollection<FBBinDataItem> SimplePresets { get; set; }
    }
}
