// Stand-in for the CodeMeter .NET API (vendor licence runtime, dongles and CmActLicense containers): the vendor library is not served here; it finds no boxes and refuses every access.
using System;

namespace CodeMeter;

/// <summary>
/// An access handle, carried between processes as its raw bytes (Get/Set).
/// </summary>
public sealed class HCMSysEntry : IDisposable
{
	private byte[] m_data = Array.Empty<byte>();

	public byte[] Get() => m_data;

	public void Set(byte[] data) => m_data = data;

	public void Dispose()
	{
	}
}
