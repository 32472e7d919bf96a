using System;
using Framework.UI.Video.Launcher;
using FrameWork.Communication4.CLR;
using FrameWork.Data.Launcher;
using Xunit;

namespace Program.Tests.FrameworkUIVideo
{
    /// <summary>
    /// The launcher's defined constants: DefinedConstant reads them from the launcher
    /// configuration that the shared state holds under its name.
    /// </summary>
    public class DefinedConstantTests
    {
        [Fact]
        public void ConstantsAreReadFromThePublishedConfiguration()
        {
            string name = "Launcher.configuration." + Guid.NewGuid().ToString("N");
            var launcher = new StateData<configuration.Builder>(name, configuration.CreateBuilder());
            launcher.GetData()
                .AddDefinedConstant(configuration.Types.defined_constant_type.CreateBuilder().SetName("inputs").SetValue("12"))
                .AddDefinedConstant(configuration.Types.defined_constant_type.CreateBuilder().SetName("model").SetValue("abc"))
                .AddDefinedConstant(configuration.Types.defined_constant_type.CreateBuilder().SetName("inputs").SetValue("8"));
            Assert.True(launcher.ChangedAndSync());

            var constants = new DefinedConstant(name);

            Assert.Equal("12", constants.GetConstantValue("inputs"));
            Assert.Equal(12, constants.GetConstantIntValue("inputs"));
            Assert.Null(constants.GetConstantValue("outputs"));
            Assert.Equal(0, constants.GetConstantIntValue("model"));
            Assert.Equal(0, constants.GetConstantIntValue("outputs"));
        }
    }
}
