using Framework.Licensing.Data;
using Xunit;

namespace Program.Tests.FrameworkLicensing;

/// <summary>
/// The XML that LicensingCommunicationServer sends to other processes and reads back from them.
/// </summary>
public class LicensingMessageTests
{
	[Fact]
	public void LicenseMessage_RoundTripsAsItsOwnType()
	{
		string xml = XmlUtil.Serialize(new LicenseWarning { Message = "130-1234567 expiring in less than 30 days." });

		Assert.True(XmlUtil.TryDeserialize(xml, out var obj));
		var warning = Assert.IsType<LicenseWarning>(obj);
		Assert.Equal("130-1234567 expiring in less than 30 days.", warning.Message);
	}

	[Theory]
	[InlineData("not xml")]
	[InlineData("<LicenseObject><ResolvedType>NoSuchType</ResolvedType></LicenseObject>")]
	public void UnreadableMessage_IsRejected(string data)
	{
		Assert.False(XmlUtil.TryDeserialize(data, out var obj));
		Assert.Null(obj);
	}
}
