using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the VMC1 hardware. ProductConfigRetriever.ProductName gives "VMC" for it, so that is its Name.
    /// </summary>
    internal class VMC1Config : ProductConfig
    {
        public override string Name { get { return "VMC"; } }
        public override ProductType ProductType { get { return ProductType.VMC1; } }
        public override string VerboseName { get { return "VMC1"; } }
        public override string GenericName { get { return "VMC"; } }
        public override ProductCategory Category { get { return ProductCategory.Control; } }
        public override bool UsesTimecodePanel { get { return true; } }
        public override bool UsesExportMedia { get { return true; } }
        public override bool UsesImportMedia { get { return true; } }
        public override bool UsesSocialMedia { get { return true; } }
        public override bool DisableWhitelist { get { return false; } }
        public override bool RequiresLatestSessionType { get { return true; } }
        public override bool UsesAnimationStoreCreator { get { return true; } }
        public override bool Supports4kp60 { get { return true; } }
        public override bool Supports4kp30 { get { return true; } }
        public override bool Supports1440_60p { get { return true; } }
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
        public override string LauncherScriptPath { get { return @"VMC1.xml"; } }
        public override string AppSplashPath { get { return string.Empty; } }
        public override string BrandingPath { get { return string.Empty; } }
    }
}
