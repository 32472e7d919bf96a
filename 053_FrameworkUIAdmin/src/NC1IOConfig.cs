using System.Collections.Generic;
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the NC1 IO module (SDI); RegistrationWindowTELDEVEL shows the NC1IO logo for its type.
    /// </summary>
    internal class NC1IOConfig : ProductConfig
    {
        public override string Name { get { return "NC1IO"; } }
        public override ProductType ProductType { get { return ProductType.ConnectTetraOHF; } }
        public override string VerboseName { get { return "ZennoNia NC1 IO"; } }
        public override string GenericName { get { return "NC1"; } }
        public override ProductCategory Category { get { return ProductCategory.Connect; } }
        // Licensed as its twin SELROTO_CONNECT_TETRA (LorraVelTetraConfig) is: the same core and
        // additional codes.
        public override bool SelrotoLicensing { get { return true; } }
        public override bool SupportLegacyRegistration { get { return true; } }
        public override bool SelrotoLicensingLocalOnly { get { return true; } }
        public override List<TELDEVELProductCode> CoreProductCodes { get { return new List<TELDEVELProductCode>() { TELDEVELProductCode.SELROTO_TETRA_VIA_MULTIVIEW }; } }
        public override List<TELDEVELProductCode> AdditionalProductCodes { get { return new List<TELDEVELProductCode>() { TELDEVELProductCode.SELROTO_TETRA_MULTIVIEW }; } }
        public override bool UsesTimecodePanel { get { return false; } }
        public override bool UsesExportMedia { get { return false; } }
        public override bool UsesImportMedia { get { return true; } }
        public override bool UsesSocialMedia { get { return false; } }
        public override bool DisableWhitelist { get { return false; } }
        public override bool RequiresLatestSessionType { get { return false; } }
        public override bool UsesAnimationStoreCreator { get { return false; } }
        public override bool Supports4kp60 { get { return false; } }
        public override bool Supports4kp30 { get { return false; } }
        public override bool Supports1440_60p { get { return false; } }
        public override bool Supports1080_60p { get { return true; } }
        public override bool Supports1080_30p { get { return true; } }
        public override bool Supports1080_24p { get { return true; } }
        public override bool Supports720_30p { get { return true; } }
        public override bool Supports720_24p { get { return true; } }
        public override bool SupportsProgressiveSd { get { return false; } }
        public override bool SupportsInterlacedSd { get { return true; } }
        public override bool SupportsNtscJ { get { return false; } }
        public override bool RequiresNvidiaGpu { get { return false; } }
        public override string ProductID { get { return "??"; } }
        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }
        public override string LauncherScriptPath { get { return @"NC1IO.xml"; } }
        public override string AppSplashPath { get { return string.Empty; } }
        public override string BrandingPath { get { return string.Empty; } }
    }
}
