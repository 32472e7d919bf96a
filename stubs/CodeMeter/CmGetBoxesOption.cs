// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.

namespace CodeMeter;

public enum CmGetBoxesOption : uint
{
	AllPorts = 1
}
