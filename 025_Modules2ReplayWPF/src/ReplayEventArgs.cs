using System;
using System.Collections.Generic;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Raised by MainController when clips were made from the recording (the angle each one was
    /// made on goes with it).
    /// </summary>
    public class ClipsAddedEventArgs : EventArgs
    {
        public ClipsAddedEventArgs(List<Clip> clipsAdded, List<int> clipAngles)
        {
            ClipsAdded = clipsAdded;
            ClipAngles = clipAngles;
        }

        public List<Clip> ClipsAdded { get; private set; }

        public List<int> ClipAngles { get; private set; }
    }

    /// <summary>
    /// Raised by MainController when items were added to a playlist.
    /// </summary>
    public class PlaylistAddedEventArgs : EventArgs
    {
        public PlaylistAddedEventArgs(List<PlayListItem> playlistItemAdded)
        {
            PlaylistItemAdded = playlistItemAdded;
        }

        public List<PlayListItem> PlaylistItemAdded { get; private set; }
    }

    /// <summary>
    /// Raised by MainController once the preview output was pushed to program: the outputs swapped.
    /// </summary>
    public class PushToProgramDoneEventArgs : EventArgs
    {
        public PushToProgramDoneEventArgs(int fromOutputIndex, int toOutputIndex, bool auto)
        {
            FromOutputIndex = fromOutputIndex;
            ToOutputIndex = toOutputIndex;
        }

        public int FromOutputIndex { get; private set; }

        public int ToOutputIndex { get; private set; }
    }

    /// <summary>
    /// Raised by a clip or playlist item when the user changes one of its times: the parameter
    /// ("In", "Out", "Duration" or a time) and whether it is still being scrubbed.
    /// </summary>
    public class UIChangedParamEventArgs : EventArgs
    {
        public UIChangedParamEventArgs(string paramName, bool scrubbing)
        {
            ParamName = paramName;
            Scrubbing = scrubbing;
        }

        public string ParamName { get; private set; }

        public bool Scrubbing { get; private set; }
    }
}
