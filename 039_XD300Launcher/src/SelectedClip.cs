/*
 * Pairs a clip with the zero-based camera angle indexes chosen for export; equality compares only
 * the clip reference, giving one list entry per clip.
 */
using System;
using System.Collections.Generic;

namespace XD300_Launcher
{
    public struct SelectedClip : IEquatable<SelectedClip>
    {
        public Clip Clip;
        public List<int> SelectedAngles;

        public SelectedClip(Clip clip)
        {
            Clip = clip;
            SelectedAngles = new List<int>();
        }

        public bool Equals(SelectedClip otherClip)
        {
            return Clip == otherClip.Clip;
        }
    }
}
