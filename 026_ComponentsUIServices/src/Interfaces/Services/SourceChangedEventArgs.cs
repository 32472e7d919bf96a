using System;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// The source assigned to a switcher input; Source is null while the change is pending.
    /// </summary>
    public class SourceChangedEventArgs : EventArgs
    {
        public SourceChangedEventArgs(int switcherIndex, ISourceBase source)
        {
            SwitcherIndex = switcherIndex;
            Source = source;
        }

        public int SwitcherIndex { get; private set; }

        public ISourceBase Source { get; private set; }
    }
}
