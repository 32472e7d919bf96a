// Replacement for Processing.FuzzyCommands.CLR's automation command, written from its callers.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Processing.FuzzyCommands.CLR
{
    /// <summary>
    /// One command of a script comment, as the interpreter understood it: the shortcuts it sends
    /// when the prompter's eyeline reaches Time, and what SimpleWordDoc pre-loads for it (clips
    /// into a DDR, a title into a frame buffer, a transition or overlay effect).
    /// </summary>
    public class AutomationCommand
    {
        /// <summary>The comment text the command came from.</summary>
        public string OriginalText { get; set; } = string.Empty;

        /// <summary>The command the text was read as, in the interpreter's own words.</summary>
        public string MatchedCommand { get; set; } = string.Empty;

        /// <summary>How sure the reading is, in percent.</summary>
        public int MatchQuality { get; set; }

        /// <summary>The text was not understood well enough to be trusted.</summary>
        public bool Error { get; set; }

        /// <summary>The prompter position at which the command runs.</summary>
        public Int64 Time { get; set; }

        /// <summary>Shortcuts sent when the command runs: &lt;shortcut name value&gt;&lt;entry key value/&gt;&lt;/shortcut&gt;.</summary>
        public List<XElement> Shortcuts { get; } = new List<XElement>();

        public bool DdrLoad { get; set; }
        public int DdrIndex { get; set; }
        public string DdrClipId { get; set; } = string.Empty;
        public bool BufferLoad { get; set; }
        public int BufferIndex { get; set; }
        public string Filename { get; set; } = string.Empty;

        public bool TransitionLoad { get; set; }
        public bool OverlayFxLoad { get; set; }
        public string EffectFilename { get; set; } = string.Empty;
        public string EffectLoadPrefix { get; set; } = string.Empty;

        /// <summary>The prompter holds while DDR DdrIndex plays the clip this command starts.</summary>
        public bool WaitForDdr { get; set; }

        /// <summary>Seconds to wait before the command's shortcuts are sent.</summary>
        public double WaitSeconds { get; set; }
    }
}
