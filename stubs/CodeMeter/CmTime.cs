// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
using System;

namespace CodeMeter;

/// <summary>
/// A time read from a box entry. Nothing here reads a box, so it is always the earliest date:
/// whatever holds it has expired.
/// </summary>
public sealed class CmTime
{
	public DateTime GetDateTime() => DateTime.MinValue;
}
