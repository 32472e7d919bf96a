/*
 * View model for one connection protocol, built on protocol.Builder, whose VmBinding properties
 * give its ids, name, connection type, supported baud rates, default IP port and whether IP port
 * and chain index can be set.
 */
using System.Collections.ObjectModel;
using static FrameWork.Data.PTZ.config.Types;
using Framework.UI.Video;

namespace Components.UI.PTZ.Models
{
    public class Protocol : ViewModel<protocol.Builder>
    {
        /// <summary>
        /// Passes owner and parent on to the base view model and adds no setup of its own.
        /// </summary>
        public Protocol(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        { }

        [VmBinding] public string Id { get; set; }
        [VmBinding] public string Name { get; set; }
        [VmBinding] public string ParentId { get; set; }
        [VmBinding] public connection_type_enum Type { get; set; }
        [VmBinding] public bool CanSetIpPort { get; set; }
        [VmBinding] public bool CanSetChainIndex { get; set; }
        [VmBinding("SupportedBaudRatesList")] public ObservableCollection<int> SupportedBaudRates { get; set; }
        [VmBinding] public int DefaultIpPort { get; set; }
    }
}
