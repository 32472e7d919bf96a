// Stand-in for the native hardware probe's graphics adapter list (Utilities.HardwareInfo.CLR): the DXGI probe is not here.
using System.Collections.Generic;

namespace Utilities.HardwareInfo.CLR.GpuInfo
{
    /// <summary>The machine's graphics adapters; the stand-in finds none.</summary>
    public class GpuInfo
    {
        public List<AdapterDesc> Adapters { get; } = new List<AdapterDesc>();
    }

    /// <summary>One graphics adapter as the probe describes it.</summary>
    public class AdapterDesc
    {
        /// <summary>The PCI vendor id of Nvidia.</summary>
        public const uint NvidiaVendorId = 0x10DE;

        public uint VendorId { get; set; }

        public ulong DedicatedVideoMemory { get; set; }
    }
}
