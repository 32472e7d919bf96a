/*
 * Holds one host's name, a settable offset and an observable list of sender names. ToString
 * returns the host name, so the object displays as that name wherever it is shown as plain text.
 */
using FrameWork.Communication4.CLR;
using static FrameWork.Data.Network.NDI.router;
using static FrameWork.Data.Network.NDI.router.Types;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Application.UI.NDIRouting
{
    public class TxHostViewModel
    {
        private ObservableCollection<string> _Senders = new ObservableCollection<string>();

        public TxHostViewModel(string hostName, int txOffset)
        {
            HostName = hostName;
            TxOffset = txOffset;
        }

        public string HostName { get; private set; }

        public int TxOffset { get; set; }

        public override string ToString()
        {
            return HostName;
        }

        public ObservableCollection<string> Senders { get { return _Senders; } set { _Senders = value; } }
    }

}
