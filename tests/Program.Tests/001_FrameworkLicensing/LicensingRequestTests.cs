using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Framework.Licensing.TELDEVEL;
using Framework.Licensing.TELDEVEL.LicensingApi;
using Framework.Licensing.TELDEVEL.MarketingAPI;
using Xunit;

namespace Program.Tests.FrameworkLicensing;

/// <summary>
/// What the licence server and registration requests are built from, and how their replies are read.
/// No request is sent: the server addresses are fixed in the code.
/// </summary>
public class LicensingRequestTests
{
	[Fact]
	public void AutoUpdateRequest_FormFields_CarryGatewayDefaultsAndSetValuesOnly()
	{
		var parameters = new AutoUpdateFileRequestParameters
		{
			Id = "T-100",
			Firmcode = TELDEVELContainerType.ProductionFirmcode,
			CodeMeterActId = "200E",
			Context = null,
			ContainerSerial = "130-1234567",
			TicketLicenseIds = string.Join(';', new[] { "11", "12" })
		};

		var fields = parameters.GetParameters();

		Assert.Equal(new Dictionary<string, string>
		{
			["modus"] = "gateway",
			["lang"] = "en",
			["requiredversion"] = "2211",
			["lcaction"] = "autoupdate",
			["id"] = "T-100",
			["firmcode"] = "6000203",
			["cmactid"] = "200E",
			["cmserial"] = "130-1234567",
			["ticketlicenseids"] = "11;12"
		}, fields);
	}

	[Fact]
	public void ContainerTypes_AreChosenByEnvironment()
	{
		var production = TELDEVELProductCode.VL_TELDEVEL_ID_3_IXTEZO_CORE.GetContainerTypes(false);
		var test = TELDEVELProductCode.VL_TELDEVEL_ID_3_IXTEZO_CORE.GetContainerTypes(true);

		var prod = Assert.Single(production);
		Assert.Equal((6000203u, "200E", false), (prod.Firmcode, prod.CmActId, prod.TestEnvironment));
		var dev = Assert.Single(test);
		Assert.Equal((6001709u, "2003", true), (dev.Firmcode, dev.CmActId, dev.TestEnvironment));

		Assert.Equal(new[] { "2002", "200D", "3000", "1000" },
			TELDEVELProductCode.VL_TELDEVEL_ID_VIZ_VECTAR_PLUS.GetContainerTypes(false).ConvertAll(x => x.CmActId));
		Assert.Empty(TELDEVELProductCode.VL_TELDEVEL_ID_NOT_SET.GetContainerTypes(false));
	}

	[Theory]
	[InlineData("{\"returnmessage\":{\"returncode\": \"0x18060004\",\"errortext\":\"Ticket unknown\"}}", "0x18060004")]
	[InlineData("{\"returnmessage\":{\"returncode\":0}}", "")]
	public void LicenceServerReturnCode_IsReadFromReply(string reply, string expected)
	{
		var parse = typeof(Framework.Licensing.TELDEVEL.LicensingApi.RequestObject<AutoUpdateFileRequest, AutoUpdateFileRequestParameters>)
			.GetMethod("ParseTeldevelErrorCode", BindingFlags.NonPublic | BindingFlags.Static)!;

		Assert.Equal(expected, (string)parse.Invoke(null, new object[] { reply })!);
	}

	[Fact]
	public void UpdateFile_IsAppliedOnlyWhenItsMd5Matches()
	{
		byte[] update = { 0x01, 0x02, 0xFE, 0x00, 0x7F };
		string content = Convert.ToBase64String(update);
		string md5 = Convert.ToBase64String(MD5.HashData(Encoding.UTF8.GetBytes(content)));

		using var stream = new Base64FileData { Content = content, Md5Hash = md5 }.GetStream();
		Assert.Equal(update, stream.ToArray());

		var tampered = new Base64FileData { Content = Convert.ToBase64String(new byte[] { 0x01 }), Md5Hash = md5 };
		Assert.Equal("Hash verification failed.", Assert.Throws<Exception>(() => tampered.GetStream()).Message);
		Assert.Throws<ArgumentNullException>(() => new Base64FileData { Content = content }.GetStream());
	}
}
