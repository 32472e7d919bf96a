using System.Collections.ObjectModel;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// The IP cameras the user has added to the network sources (IpCameraDialog's Add), which
    /// every input's source list (NetInput.UpdateLiveCollection) shows.
    /// </summary>
    public class NetServer
    {
        public static readonly NetServer g_instance = new NetServer();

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
