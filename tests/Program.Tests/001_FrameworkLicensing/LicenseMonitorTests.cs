using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Framework.Licensing;
using Framework.Licensing.TELDEVEL;
using Xunit;

namespace Program.Tests.FrameworkLicensing;

/// <summary>
/// The periodic licence check as the hosts start it. CodeMeter is the stand-in that finds no box,
/// so the check stays refused.
/// </summary>
public class LicenseMonitorTests
{
	/// <summary>The hosts' legacy registration check, here one that refuses and records each question.</summary>
	private sealed class RefusingLegacyVerifier : ILicenseVerifier
	{
		public readonly List<(bool DebugMode, bool ShowExpirationPopup)> Asked = new();

		public bool SupportsLegacyRegistration() => true;

		public bool ValidLicensesExist(bool debugMode = false, bool showExpirationPopup = true)
		{
			Asked.Add((debugMode, showExpirationPopup));
			return false;
		}
	}

	[Fact]
	public async Task Validation_WithoutAnyContainer_FallsBackToLegacyAndStaysInvalid()
	{
		var legacy = new RefusingLegacyVerifier();
		using var monitor = new LicenseMonitor("Program.Tests",
			new List<TELDEVELProductCode> { TELDEVELProductCode.VL_TELDEVEL_ID_VIZ_VECTAR_PLUS },
			new List<TELDEVELProductCode>(), false, false)
		{
			VizLicCntlrForLegacy = legacy
		};

		// ValidateLicenseAsync gives the value that each run sends as LicenseValidationCheckResult.IsValid.
		var validate = typeof(LicenseMonitor).GetMethod("ValidateLicenseAsync", BindingFlags.NonPublic | BindingFlags.Instance)!;
		bool isValid = await (Task<bool>)validate.Invoke(monitor, null)!;

		Assert.False(isValid);
		Assert.Equal(new[] { (false, false) }, legacy.Asked);
		Assert.False(monitor.CheckOnlyLegacyLicense);
	}
}
