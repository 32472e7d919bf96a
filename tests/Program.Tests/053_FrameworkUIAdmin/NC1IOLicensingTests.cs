using Framework.Licensing.TELDEVEL;
using Framework.UI.Admin;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // 029's default start (NC1_SDI_IO or NC1_IP_IO) takes the licence step only where the config
    // says Selroto licensing, and its LicenseMonitor and launched product name the core codes.
    // ProductConfigRetriever reads the Windows registry when first used, so the configs it lists
    // are made here.
    public class NC1IOLicensingTests
    {
        [Fact]
        public void TheNC1IOConfigsNameTheirLicenceProducts()
        {
            foreach (ProductConfig config in new ProductConfig[] { new NC1IOConfig(), new NC1IOIPConfig() })
            {
                Assert.True(config.SelrotoLicensing, config.Name);
                Assert.Equal(new[] { TELDEVELProductCode.VL_TELDEVEL_ID_3_LORRAVEL_TETRA }, config.CoreProductCodes);
            }
        }
    }
}
