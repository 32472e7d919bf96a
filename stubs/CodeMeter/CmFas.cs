// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
namespace CodeMeter;

/// <summary>
/// Parameters and result of creating a container by remote update: what to select, and the firm
/// code, mask and serial that came of it.
/// </summary>
public sealed class CmFas
{
	public enum OptionSelect : uint
	{
		CmActLicense = 1
	}

	public enum OptionItemType : uint
	{
		UseFirstFreeWithMask = 1
	}

	public OptionSelect Select { get; set; }

	public OptionItemType ItemType { get; set; }

	public uint FirmCode { get; set; }

	public ushort Mask { get; set; }

	public uint Serial { get; set; }
}
