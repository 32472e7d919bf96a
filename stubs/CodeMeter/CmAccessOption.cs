// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
using System;

namespace CodeMeter;

/// <summary>
/// Where an access looks: 0 is the local runtime, Lan | Subsystem (17) the network.
/// </summary>
[Flags]
public enum CmAccessOption : uint
{
	Local = 0x0,
	Lan = 0x1,
	Subsystem = 0x10,
	FirmCodeSetInAccessFilterObject = 0x100,
	ProductCodeSetInAccessFilterObject = 0x200
}
