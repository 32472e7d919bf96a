// Stand-in for the engine's router list (its shared state, not here): no router is ever listed.
using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The routers known under a shared-state name ("Router.configuration").
    /// </summary>
    public class RouterListVM
    {
        public RouterListVM(string stateName)
        {
        }

        public ObservableCollection<RouterDescVM> Routers { get; } = new ObservableCollection<RouterDescVM>();
    }
}
