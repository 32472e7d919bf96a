using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the MDS1.
    /// </summary>
    internal class Mds1Config : ProductConfig
    {
        public override string Name { get { return "MDS1"; } }
        public override ProductType ProductType { get { return ProductType.MDS1; } }
        public override string VerboseName { get { return "MDS1"; } }
        public override string GenericName { get { return "MDS1"; } }
        public override ProductCategory Category { get { return ProductCategory.IO; } }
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
        public override bool SupportsKvm { get { return false; } }
        public override string LauncherScriptPath { get { return @"MDS1.xml"; } }
        public override string AppSplashPath { get { return string.Empty; } }
        public override string BrandingPath { get { return string.Empty; } }
    }
}
