using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The source list of one network input.
    /// </summary>
    public class NetInput
    {
        public NetInput(int listID)
        {
            ListID = listID;
        }

        public int ListID { get; }

        public ObservableCollection<NetItem> Items { get; } = new ObservableCollection<NetItem>();

        /// <summary>
        /// How many sources of the list carry the name (0 when none, so the name is free).
        /// </summary>
        public int FindOnLiveList(string name)
        {
            return Items.Count(item => item.Name == name);
        }
    }
}
