using System;
using System.Collections.Generic;

namespace Components.UI.LiveStory
{
    /// <summary>
    /// A stretch of the script, in prompter positions from StartTime up to EndTime, whose
    /// DataLink values (SCRIPT_* keys) hold while the eyeline is in it (SimpleWordDoc.UpdateDatalinkZones).
    /// </summary>
    public class Zone
    {
        public Int64 StartTime { get; set; }
        public Int64 EndTime { get; set; } = Int64.MaxValue;
        public StateType RunType { get; set; }
        public Dictionary<string, string> DatalinkPairs { get; set; } = new Dictionary<string, string>();
    }
}
