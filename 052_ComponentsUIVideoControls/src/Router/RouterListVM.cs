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
            StateName = stateName;
        }

        public string StateName { get; }

        public ObservableCollection<RouterDescVM> Routers { get; } = new ObservableCollection<RouterDescVM>();
    }
}
