/*
 * Event data carrying two counts, ClipCount and StillCount, fixed by the constructor and read-only
 * afterwards.
 */
using System;

namespace Components.UI.FileBrowsers
{
    public class RecentFilesChangedEventArgs : EventArgs
    {
        public readonly int ClipCount, StillCount;

        public RecentFilesChangedEventArgs(int cntClip, int cntStill)
        {
            ClipCount = cntClip;
            StillCount = cntStill;
        }
    }
}
