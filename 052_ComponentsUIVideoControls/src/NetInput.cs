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
        /// <summary>The list of a switcher network input column (022's OnConfigProcessed): its column and 1-based index among the network inputs.</summary>
        public NetInput(string responseName, string commandName, int columnIndex, int listID)
        {
            ColumnIndex = columnIndex;
            ListID = listID;
        }

        public int ListID { get; }

        public int ColumnIndex { get; }

        public ObservableCollection<NetItem> Items { get; } = new ObservableCollection<NetItem>();

        /// <summary>The source the input is connected to, or null.</summary>
        public DisplayNetItem Current { get; set; }

        /// <summary>The input's source list is dropped down (010's monitor tile closes it for a dialog).</summary>
        public bool DropDownIsOpen { get; set; }

        /// <summary>
        /// Brings the list's IP cameras in line with the ones the user has added (NetServer): new
        /// ones are added, removed ones taken off; other entries stay.
        /// </summary>
        public void UpdateLiveCollection()
        {
            var cameras = NetServer.g_instance.IpCameras;
            foreach (NetItem gone in Items.Where(item => item.Type == NetItem.ItemType.IPCamera && !cameras.Contains(item)).ToList())
                Items.Remove(gone);
            foreach (NetItem camera in cameras.Where(camera => !Items.Contains(camera)).ToList())
                Items.Add(camera);
        }

        /// <summary>The current source was edited: Current is made anew from its item (new name or address).</summary>
        public void RefreshCurrentConnection()
        {
            if (Current != null)
                Current = new DisplayNetItem(Current.Item) { Connected = Current.Connected };
        }

        /// <summary>
        /// How many sources of the list carry the name (0 when none, so the name is free).
        /// </summary>
        public int FindOnLiveList(string name)
        {
            return Items.Count(item => item.Name == name);
        }
    }
}
