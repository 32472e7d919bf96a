/*
 * Carries switcher input-change state to event handlers, storing the caller's dictionaries and
 * notifier as given, without copying.
 */
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Services;
using System;
using System.Collections.Generic;

namespace Components.UI.Switcher
{
    public class InputChangedArgs : EventArgs
    {
        public readonly Dictionary<eAllSwitcherSources, int> SourcesCurrentlyChanged;
        public readonly Dictionary<int, SourceActive> ActiveColumnSources;
        public readonly Dictionary<eAllSwitcherSources, Pair<int, SourceActive>> AllStates;
        /// <summary>
        /// Unlike the other fields this one is not readonly, so a handler can replace the
        /// dictionary itself.
        /// </summary>
        public Dictionary<int, bool> SourcesOnOutputChanged;
        public readonly ISourceNotifier IpSourceNotifier;

        public InputChangedArgs(
            Dictionary<eAllSwitcherSources, int> _SourcesCurrentlyChanged,
            Dictionary<int, SourceActive> _ActiveColumnSources,
            Dictionary<eAllSwitcherSources, Pair<int, SourceActive>> _AllStates,
            Dictionary<int, bool> _SourcesOnOutputChanged,
            ISourceNotifier ipSourceNotifier)
        {
            // Readonly fixes only the references, so the raiser and handlers share these
            // dictionaries and see each other's content changes.
            SourcesCurrentlyChanged = _SourcesCurrentlyChanged;
            ActiveColumnSources = _ActiveColumnSources;
            AllStates = _AllStates;
            SourcesOnOutputChanged = _SourcesOnOutputChanged;
            IpSourceNotifier = ipSourceNotifier;
        }
    }
}
