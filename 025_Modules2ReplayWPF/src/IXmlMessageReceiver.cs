/*
 * Contract for any object that accepts XML messages as XElement.
 */
using System.Xml.Linq;

namespace Modules2.Replay.WPF
{
    public interface IXmlMessageReceiver
    {
        void ReceiveXml(XElement xml);
    }
}
