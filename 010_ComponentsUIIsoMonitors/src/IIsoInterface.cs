using System;
using System.ComponentModel;

namespace Components.UI.IsoMonitors
{
    public enum IsoSource { Input, Output, Preview, Program, ProgramClean, MeFollow, MePreview, ColorGroup, Crosspoint, None };
    public enum IsoType { Camera, Network, Ddr, SilentDdr, MeRow, FrameBuffer, LivePanel, Other, Unknown, Input };
    /// <summary>
    /// These member names are colour codes with a readable Description. Their values must stay
    /// aligned with IsoColorGroup plus 6, e.g. BLUE is 2 + 6 = 8.
    /// </summary>
    public enum IsoBus { None = 0, Program = 1, Preview = 2, MePreview = 3, MeFollow = 4, ProgramClean = 5, [Description("GREEN")]FF244C24 = 6, [Description("GOLD")]FF917646 = 7, [Description("BLUE")]FF476F94 = 8, [Description("RED")]FF643030 = 9};	
    public enum IsoColorGroup { [Description("GREEN")]FF244C24 = 0, [Description("GOLD")]FF917646= 1, [Description("BLUE")]FF476F94= 2, [Description("RED")]FF643030=3 };	
    public enum IsoMode { PreviewMonitor = 0, Clock = 1, Image = 2, NotScope = 3 }	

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
