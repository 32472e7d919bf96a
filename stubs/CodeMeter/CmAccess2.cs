// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
namespace CodeMeter;

/// <summary>
/// Access filter that carries a credential.
/// </summary>
public sealed class CmAccess2
{
	public CmAccess.Option Ctrl { get; set; }

	public CmCredential? Credential { get; set; }
}
