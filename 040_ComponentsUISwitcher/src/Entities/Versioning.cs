// The switcher's feature switches. The keyer counts come from the engine's input definition (InputConfiguration); the rest are product settings read from settings.xml under /features, with the defaults below.
using System.Linq;
using Components.UI.Switcher.Interfaces.Constants;
using FrameWork.Versions.CLR;

namespace Components.UI.Switcher.Entities
{
    public static class Versioning
    {
        private static bool Feature(string name, bool defaultValue)
        {
            string value = Access.Setting("/features/" + name);
            return bool.TryParse(value, out bool result) ? result : defaultValue;
        }

        private static int Number(string name, int defaultValue)
        {
            string value = Access.Setting("/features/" + name);
            return int.TryParse(value, out int result) ? result : defaultValue;
        }

        /// <summary>The keyers of the main layer and of an M/E, as the engine's input definition gives them.</summary>
        public static int MainNumDSKs => InputConfiguration.MainNumDSKs;

        public static int MENumDSKs => InputConfiguration.MENumDSKs;

        /// <summary>The simple switcher tabs (Standard, Simple, Show) stand in for the M/E pane tabs.</summary>
        public static bool SimpleUI => Feature("simple_ui", false);

        public static bool ShowPrevizTab => Feature("show_previz_tab", false);

        public static bool SwitcherUndo => Feature("switcher_undo", true);

        public static bool ReEntrancy_Enabled => Feature("reentrancy", true);

        public static bool InputTracker_Enabled => Feature("input_tracker", false);

        public static bool IsColorGroupEnabled => Feature("color_groups", true);

        public static bool TransitionWithBGKD => Feature("transition_with_background", false);

        public static bool Supports_FrameBuffers => Feature("frame_buffers", true);

        public static bool SaveSourceAsInputName => Feature("save_source_as_input_name", false);

        public static bool CompWithKeys => Feature("comp_with_keys", true);

        public static int MaxLivesetSources => Number("max_liveset_sources", 4);

        /// <summary>Whether each strip of a Gemini panel keeps its own bank (else one bank for all).</summary>
        public static bool GeminiIndividualStripSupport => Feature("gemini_individual_strip", false);

        /// <summary>The video players are the switcher's DDR columns.</summary>
        public static int NumOfVideoDDRs => Switcher.TheColumnList.Count(column => column.Type == ColumnType.DDR);

        /// <summary>The frame buffers are the switcher's frame-buffer columns.</summary>
        public static int TotalFrmBfrs => Switcher.TheColumnList.Count(column => column.Type == ColumnType.FrameBuffer);

        public static int NumOfFrmBfrs => TotalFrmBfrs;

        /// <summary>How many of the frame buffers (the first ones) play animations, and how many play web pages.</summary>
        public static int NumOfFrmBfrsSupportAnim => System.Math.Min(TotalFrmBfrs, Number("frame_buffers_with_animation", TotalFrmBfrs));

        public static int NumOfFrmBfrsSupportHtml => System.Math.Min(TotalFrmBfrs, Number("frame_buffers_with_html", 0));
    }
}
