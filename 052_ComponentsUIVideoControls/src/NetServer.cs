using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The IP cameras the user has added to the network sources (IpCameraDialog's Add), which
    /// every input's source list (NetInput.UpdateLiveCollection) shows.
    /// </summary>
    public class NetServer
    {
        public static NetServer g_instance = new NetServer();

        public NetServer()
        {
        }

        /// <summary>The switcher window's server (022's OnConfigProcessed): it becomes g_instance when asked to.</summary>
        public NetServer(bool makeInstance)
        {
            if (makeInstance)
            {
                g_instance = this;
            }
        }

        /// <summary>The network input columns the switcher has (AddNetInput, one a Netinput column).</summary>
        public List<NetInput> NetInputs { get; } = new List<NetInput>();

        public void AddNetInput(NetInput netInput)
        {
            NetInputs.Add(netInput);
        }

        /// <summary>The source list of the network input on the switcher column, or null.</summary>
        public NetInput GetNetInputFromInput(int columnIndex)
        {
            return NetInputs.FirstOrDefault(netInput => netInput.ColumnIndex == columnIndex);
        }

        public ObservableCollection<NetItem> IpCameras { get; } = new ObservableCollection<NetItem>();

        /// <summary>Adds the camera the dialog was filled in with.</summary>
        public void AddIpCameraItem(IpCameraDialog dialog)
        {
            IpCameras.Add(new NetItem(NetItem.ItemType.IPCamera, dialog.ResultName, dialog.ResultAddress));
        }

        public void RemoveIPCamera(NetItem item)
        {
            IpCameras.Remove(item);
        }
    }
}
