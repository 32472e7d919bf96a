// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
using System;

namespace CodeMeter;

/// <summary>
/// One data block of a product item.
/// </summary>
public sealed class CmEntryData
{
	public byte[] Data { get; init; } = Array.Empty<byte>();
}
