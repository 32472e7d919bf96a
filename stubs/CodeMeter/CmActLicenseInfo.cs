// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
namespace CodeMeter;

/// <summary>
/// Basic information of a product item; ProductIdMajor is the container's CmActId.
/// </summary>
public sealed class CmActLicenseInfo
{
	public string? ProductIdMajor { get; init; }
}
