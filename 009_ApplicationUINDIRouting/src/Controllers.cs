/*
 * Builds the receiver and sender controllers from the two host tree collections of the given view
 * models, and keeps all three together for the rest of the UI.
 */
using System.Security.Cryptography;

namespace Application.UI.NDIRouting
{
    public class Controllers
    {
        public Controllers(ViewModels vms)
        {
            VMs = vms;
            ReceiversController = new RxController(vms.RxHostTreeItems);
            SendersController = new TxController(vms.TxHostTreeItems);
        }

        public RxController ReceiversController { get; private set; }
        public TxController SendersController { get; private set; }

        public ViewModels VMs { get; private set; }
    }
}
