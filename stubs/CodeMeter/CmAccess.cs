// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
using System;

namespace CodeMeter;

/// <summary>
/// Filter of an access: which firm code, product code and box.
/// </summary>
public sealed class CmAccess
{
	[Flags]
	public enum Option : uint
	{
		LocalAccess = 0x1,
		RemoteAccess = 0x2,
		NoUserLimit = 0x4,
		BoxInfoSpecified = 0x8
	}

	public Option Ctrl { get; set; }

	public uint FirmCode { get; set; }

	public uint ProductCode { get; set; }

	public CmBoxInfo BoxInfo { get; } = new();
}
