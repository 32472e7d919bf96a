using System;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// The source that a switcher pane's row now shows.
    /// </summary>
    public class SourceChangeArgs : EventArgs
    {
        public SourceChangeArgs(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }
    }
}
