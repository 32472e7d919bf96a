/*
 * Wraps a NetItem for list display, adding a Connected flag and deriving a highlight value and an
 * icon visibility from the item's type and state. The Item property can swap the wrapped item, and
 * both derived properties are recomputed on every read from whatever item is current.
 */
using System;
using System.Windows;
using System.Timers;
using System.Windows.Controls;

namespace Components.UI.VideoControls
{
    public class DisplayNetItem
    {
        private NetItem m_NetItem;

        public DisplayNetItem(NetItem setNetItem)
        {
            m_NetItem = setNetItem;
        }
        
        public NetItem Item
        {
            get { return m_NetItem; }
            set { m_NetItem = value; }
        }

        private bool m_connected = false;
        public bool Connected
        {
            get { return m_connected; }
            set { m_connected = value; }
        }

        /// <summary>
        /// Receive, add, disconnect and noDefinedDevice entries always get 1.0. Any other item gets
        /// 1.0 only when it has a non-empty IP address and is either Connected or Available. For
        /// example, an item with an address that is neither connected nor available gets 0.5.
        /// </summary>
        public Double ItemHilite
        {
            get
            {
                if(m_NetItem.Type == NetItem.ItemType.receive ||
                    m_NetItem.Type == NetItem.ItemType.addIP ||
                    m_NetItem.Type == NetItem.ItemType.addJVC ||
                    m_NetItem.Type == NetItem.ItemType.addLorvolin ||
                    m_NetItem.Type == NetItem.ItemType.disconnect ||
                    m_NetItem.Type == NetItem.ItemType.noDefinedDevice)
                {
                    return 1.0;
                }
                if (!String.IsNullOrEmpty(m_NetItem.IpAddress))
                {
                    if (Connected || m_NetItem.Available)
                    {
                        return 1.0;
                    }
                }
                return 0.5;
            }
        }

        /// <summary>
        /// Only receive items show the icon; Hidden keeps the icon's layout space, unlike
        /// Collapsed.
        /// </summary>
        public Visibility IconVisibility
        {
            get 
            {
                if (m_NetItem.Type != NetItem.ItemType.receive)
                    return Visibility.Hidden;

                return Visibility.Visible;
            }
        }
    }
}
