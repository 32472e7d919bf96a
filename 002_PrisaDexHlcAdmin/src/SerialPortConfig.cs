using System.IO.Ports;

namespace PrisaDex.HlcAdmin
{
    /// <summary>
    /// The settings SerialPortIo opens its port with.
    /// </summary>
    public class SerialPortConfig
    {
        public string Name { get; private set; }
        public int BaudRate { get; private set; }
        public int DataBits { get; private set; }
        public StopBits StopBits { get; private set; }
        public Parity Parity { get; private set; }
        public bool DtrEnable { get; private set; }
        public bool RtsEnable { get; private set; }

        public SerialPortConfig(string name, int baudRate, int dataBits, StopBits stopBits, Parity parity, bool dtrEnable, bool rtsEnable)
        {
            Name = name;
            BaudRate = baudRate;
            DataBits = dataBits;
            StopBits = stopBits;
            Parity = parity;
            DtrEnable = dtrEnable;
            RtsEnable = rtsEnable;
        }
    }
}
