// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.

namespace CodeMeter;

public enum CmGetInfoOption : uint
{
	BoxStatus = 1,
	ProductItemList = 2,
	ProductItemBasicInformation = 3,
	EntryData = 4
}
