using System;
using System.Linq;
using System.Reflection;
using Framework.Licensing.TELDEVEL;
using Framework.UI.Admin;
using FrameWork.Versions.Base.CLR;
using Xunit;

namespace Program.Tests.FrameworkUIAdmin
{
    // The product configurations that GenerateProductConfigs lists. ProductConfigRetriever itself
    // reads the Windows registry when it is first used, so the configurations are made here one
    // by one, as its list makes them.
    public class ProductConfigTests
    {
        [Fact]
        public void ConfigsTellTheirFormatsAndLicenceCodes()
        {
            var miniS = new TcMiniSConfig();
            Assert.Equal("TCMINIS_SW", miniS.Name, ignoreCase: true);
            Assert.Equal(new[] { TELDEVELProductCode.VL_TELDEVEL_ID_3_IXTEZO_MINI_CODE }, miniS.CoreProductCodes);

            var tetra = new LorraVelTetraConfig();
            Assert.Equal(new[] { TELDEVELProductCode.VL_TELDEVEL_ID_3_LORRAVEL_TETRA }, tetra.CoreProductCodes);
            Assert.True(tetra.SupportLegacyRegistration);

            var vectar = new VectarSWConfig();
            Assert.True(vectar.Supports4kp60);
            Assert.Equal(3, vectar.CoreProductCodes.Count);

            var xdMini = new XD40HdmiConfig();
            Assert.False(xdMini.Supports1080_60p);
            Assert.True(xdMini.Supports1080_30p);
            Assert.Empty(xdMini.CoreProductCodes);
        }

        // ProductIDManager names a product from the registry, the configs by their own type:
        // GetProductConfig(ProductIDManager.GetProductType()) finds a config only where both agree.
        [Fact]
        public void RegistryProductTypesAreTheConfigsTypes()
        {
            Assert.Equal(ProductType.TC_MINI_S, new TcMiniSConfig().ProductType);
            Assert.Equal(ProductType.TC_MINI_S_OS, new TcMiniSSubConfig().ProductType);
            Assert.Equal(ProductType.TC1PRO, new TC1EliteConfig().ProductType);
            Assert.Equal(ProductType.REPLAY_3P2, new ThreePlay3P2().ProductType);
            Assert.Equal(ProductType.REPLAY_3P2_SW, new ThreePlay3P2SWConfig().ProductType);
            Assert.Equal(ProductType.VPCR_SW, new vPCRSWConfig().ProductType);
            Assert.Equal(ProductType.VMC1, new VMC1Config().ProductType);
        }

        // GetProductConfig(name) takes the first config whose name matches ignoring case.
        [Fact]
        public void EveryConfigHasItsOwnName()
        {
            Type[] types;
            try
            {
                types = typeof(ProductConfig).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // The part's windows need WPF, which does not load here; the configs do not.
                types = e.Types;
            }
            var names = types
                .Where(t => t != null && typeof(ProductConfig).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => ((ProductConfig)Activator.CreateInstance(t, nonPublic: true)).Name.ToUpperInvariant())
                .ToList();
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}
