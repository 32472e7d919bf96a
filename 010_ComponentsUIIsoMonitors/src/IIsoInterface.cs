using System;
using System.ComponentModel;

namespace Components.UI.IsoMonitors
{
    // Custom is a source of the user's own choosing; the other names after None are 022's names
    // of the sources above (a switcher input by index, the bus's own source, the clean feed, the
    // M/E buses and the colour groups).
    public enum IsoSource { Input, Output, Preview, Program, ProgramClean, MeFollow, MePreview, ColorGroup, Crosspoint, None, Custom,
        IoIndex = Input, BusDefaults = Program, Clean_Feed = ProgramClean, MEFollow = MeFollow, MEPreview = MePreview, BusColors = ColorGroup };
    // 022's names: a still store is a frame buffer, a multi-effect an M/E row.
    public enum IsoType { Camera, Network, Ddr, SilentDdr, MeRow, FrameBuffer, LivePanel, Other, Unknown, Input, Store = FrameBuffer, MultiEffect = MeRow };
    /// <summary>
    /// These member names are colour codes with a readable Description. Their values must stay
    /// aligned with IsoColorGroup plus 6, e.g. BLUE is 2 + 6 = 8.
    /// </summary>
    public enum IsoBus { None = 0, Program = 1, Preview = 2, MePreview = 3, MeFollow = 4, ProgramClean = 5, [Description("GREEN")]FF244C24 = 6, [Description("GOLD")]FF917646 = 7, [Description("BLUE")]FF476F94 = 8, [Description("RED")]FF643030 = 9,
        // 022's names of the switcher's program bus and the M/E buses.
        SwitcherProgram = Program, ME_Preview = MePreview, ME_Follow = MeFollow};	
    public enum IsoColorGroup { [Description("GREEN")]FF244C24 = 0, [Description("GOLD")]FF917646= 1, [Description("BLUE")]FF476F94= 2, [Description("RED")]FF643030=3 };	
    // 022's name: an iso shows a source as a preview monitor does.
    public enum IsoMode { PreviewMonitor = 0, Clock = 1, Image = 2, NotScope = 3, Iso = PreviewMonitor }	

    public interface IHasIsoBar
    {
        /// <summary>
        /// SetupOnly defaults to false, so callers that omit it get the ordinary menu.
        /// </summary>
        void OpenContextMenu(IsoContextMenu menu, Boolean SetupOnly = false);
        void HighlightIsoBar();
        void DarkenIsoBar();
    }
}
