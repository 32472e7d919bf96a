using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// One entry of a network input's source list: a network source or IP camera (with its name
    /// and address), or one of the list's action entries (add, disconnect...).
    /// </summary>
    public class NetItem
    {
        public enum ItemType
        {
            receive,
            IPCamera,
            NDITarget,
            NdiAnyTarget,
            addIP,
            addJVC,
            addLorvolin,
            disconnect,
            noDefinedDevice
        }

        public NetItem(ItemType type, string name, string ipAddress)
        {
            Type = type;
            Name = name;
            IpAddress = ipAddress;
        }

        public ItemType Type { get; set; }

        public string Name { get; set; }

        public string IpAddress { get; set; }

        /// <summary>
        /// True while the source is seen on the network.
        /// </summary>
        public bool Available { get; set; }

        /// <summary>
        /// Raised after UpdateIpItem changed the name or address.
        /// </summary>
        public event EventHandler Updated;

        public void UpdateIpItem(string name, string ipAddress)
        {
            Name = name;
            IpAddress = ipAddress;
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
