using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// One router: its name and the names of its inputs and outputs.
    /// </summary>
    public class RouterDescVM
    {
        public RouterDescVM(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public ObservableCollection<string> InputNames { get; } = new ObservableCollection<string>();

        public ObservableCollection<string> OutputNames { get; } = new ObservableCollection<string>();
    }
}
