using Framework.Licensing.Data;
using Framework.Licensing.TELDEVEL;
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

	[Fact]
	public void LeaseObject_RoundTripsWithItsHandleBytes()
	{
		var lease = new LeaseObject
		{
			Data = new byte[] { 9, 8, 7, 0, 255 },
			ContainerSerial = 1234567,
			ProductCode = TELDEVELProductCode.VL_TELDEVEL_ID_3_LORRAVEL_TETRA,
			Owner = 4242
		};

		Assert.True(XmlUtil.TryDeserialize(XmlUtil.Serialize(lease), out var obj));
		var received = Assert.IsType<LeaseObject>(obj);
		Assert.Equal(lease.Data, received.Data);
		Assert.Equal(1234567u, received.ContainerSerial);
		Assert.Equal(TELDEVELProductCode.VL_TELDEVEL_ID_3_LORRAVEL_TETRA, received.ProductCode);
		Assert.False(received.CheckOwner());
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
