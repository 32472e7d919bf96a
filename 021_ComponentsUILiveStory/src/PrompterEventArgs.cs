/*
 * Carries the data the prompter output raises as events: the position reported as Time, load
 * progress, the layout results of a rendered script, and int-keyed tooltip text with parse-error
 * flags.
 */
using System;
using System.Collections.Generic;
using Processing.FuzzyCommands.CLR;
using Components.UI.Switcher;

namespace Components.UI.LiveStory
{
    public class PrompterUpdateEventArgs : System.EventArgs
    {
        public Int64 Time { get; set; }
    }

    public class PrompterLoadProgressEventArgs : EventArgs
    {
        public Int32 Progress { get; set; }
        /// <summary>
        /// Defaults describe a load in progress; RenderProc's error path sends Progress 100 with
        /// IsLoading false.
        /// </summary>
        public Boolean IsLoading { get; set; } = true;

        public Boolean IsRightToLeft { get; set; } = false;
    }

    public class PrompterLayoutUpdateEventArgs : EventArgs
    {
        public List<AutomationCommand> CommandList;
        public List<Zone> DatalinkZones;
        public List<int> SectionLocations;
        public List<FrameBufferItem> Buffers;
        public Dictionary<Int32, String> InitialBuffers;
    }

    public class ToolTipsUpdateEventArgs : EventArgs
    {
        public Dictionary<int, string> ToolTipTextList;
        public Dictionary<int, Boolean> ParseErrors;
    }
}
