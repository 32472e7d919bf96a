using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The router crosspoints known under a shared-state name ("Router.settings"): at most one
    /// mapping per router output.
    /// </summary>
    public class RouterMappingListVM
    {
        public RouterMappingListVM(string stateName)
        {
            StateName = stateName;
        }

        public string StateName { get; }

        public ObservableCollection<RouterMappingDescVM> Mappings { get; } = new ObservableCollection<RouterMappingDescVM>();

        /// <summary>
        /// The position of the mapping of the router's output, or -1.
        /// </summary>
        public int FindIndexOf(string routerName, uint outputNo)
        {
            for (int i = 0; i < Mappings.Count; i++)
            {
                if (Mappings[i].RouterName == routerName && Mappings[i].OutputNo == outputNo)
                    return i;
            }
            return -1;
        }

        public RouterMappingDescVM Find(string routerName, uint outputNo)
        {
            int index = FindIndexOf(routerName, outputNo);
            return index < 0 ? null : Mappings[index];
        }

        /// <summary>
        /// Routes the input to the router's output: the output's mapping is changed, or added.
        /// </summary>
        public void AddMapping(string routerName, uint inputNo, uint outputNo)
        {
            RouterMappingDescVM mapping = Find(routerName, outputNo);
            if (mapping != null)
                mapping.InputNo = inputNo;
            else
                Mappings.Add(new RouterMappingDescVM(routerName, inputNo, outputNo));
        }
    }
}
