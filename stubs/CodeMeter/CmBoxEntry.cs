// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
namespace CodeMeter;

/// <summary>
/// One product item in a box.
/// </summary>
public sealed class CmBoxEntry
{
	public uint ProductCode { get; init; }

	public CmTime ExpirationTime { get; init; } = new();
}
