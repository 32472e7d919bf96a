using System;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Raised when the audio source of an output changes.
    /// </summary>
    public class OutputAudioSourceEventArgs : EventArgs
    {
        public int OutputIndex { get; set; }
    }
}
