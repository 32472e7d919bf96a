/*
 * Exposes a null Descriptor and a RegisterAllExtensions method that adds nothing to the given
 * extension registry.
 */
using System.Diagnostics;
using Google.ProtocolBuffers;

namespace Modules2.Replay.WPF.PTZ;

[DebuggerNonUserCode]
public static class PTZSettings
{
	internal static readonly object Descriptor;

	public static void RegisterAllExtensions(ExtensionRegistry registry)
	{
	}

	static PTZSettings()
	{
		Descriptor = null;
	}
}
