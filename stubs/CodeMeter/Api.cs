// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
using System;

namespace CodeMeter;

/// <summary>
/// Entry point of the licence runtime. Without the runtime every access fails (null handle), every
/// list is empty, every update is refused, and the last error says why.
/// </summary>
public sealed class Api
{
	private const string NotAvailable = "CodeMeter runtime is not available: no licence container can be accessed.";

	public HCMSysEntry? CmAccess(CmAccessOption option, CmAccess access) => null;

	public HCMSysEntry? CmAccess2(CmAccessOption option, CmAccess2 access) => null;

	public CmBoxInfo[] CmGetBoxes(HCMSysEntry? handle, CmGetBoxesOption option) => Array.Empty<CmBoxInfo>();

	public CmBoxEntry[] CmGetBoxContents(HCMSysEntry? handle, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo box) => Array.Empty<CmBoxEntry>();

	public object? CmGetInfo(HCMSysEntry? handle, CmGetInfoOption option) => null;

	public bool CmExecuteRemoteUpdate(HCMSysEntry? handle, CmExecuteRemoteUpdateOption option, byte[] data, CmFas[] fas, out CmFas[] result)
	{
		result = Array.Empty<CmFas>();
		return false;
	}

	public bool CmGetRemoteContextBuffer(HCMSysEntry? handle, CmGetContextFileOption option, uint[] firmCodes, out string? context)
	{
		context = null;
		return false;
	}

	public bool CmSetRemoteUpdateBuffer(HCMSysEntry? handle, byte[] data) => false;

	public bool CmRelease(HCMSysEntry? handle) => false;

	public string CmGetLastErrorText() => NotAvailable;
}
