using System;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Raises ListChanged, so cached pane references should be reread after it fires.
    /// </summary>
    public interface ISwitcherPanesCollection
    {
        /// <summary>
        /// Get the count of switcher panes on an M/E.
        /// </summary>
        public int Count { get; }

        /// <summary>
        /// Return the switcher panes in an M/E.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ISwitcherPane this[int index] { get;  }

        /// <summary>Notifies change to the collection list of sessionPanes.</summary>
        public event EventHandler? ListChanged;
    }
}
