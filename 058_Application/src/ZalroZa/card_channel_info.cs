/*
 * Pairs a quadlink channel name with its list of SDI channel names.
 */
using System.Collections.Generic;

namespace ZalroZa
{
    
    public class card_channel_info
    {
        public string QuadlinkChannelName { get; set; }

        public List<string> SDIChannelNames { get; set; }

    }

}
