// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
namespace CodeMeter;

/// <summary>
/// Identifies one box (dongle or activation container) by mask and serial.
/// </summary>
public sealed class CmBoxInfo
{
	public ushort BoxMask { get; set; }

	public uint SerialNumber { get; set; }
}
