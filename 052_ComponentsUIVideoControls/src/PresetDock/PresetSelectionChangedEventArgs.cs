/*
 * Event data carrying the previous and new selected preset indices; both remain settable after
 * construction.
 */
using System;

namespace Components.UI.VideoControls.PresetDock
{
    public class PresetSelectionChangedEventArgs : EventArgs
    {
        public int OldIndex { get; set; }
        public int NewIndex { get; set; }

        public PresetSelectionChangedEventArgs(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }
    }
}
