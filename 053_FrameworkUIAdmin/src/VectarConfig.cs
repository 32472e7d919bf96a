/*
 * Describes the Vectar studio product to the admin tool only through fixed overrides of
 * ProductConfig: resolutions up to 4Kp60 without progressive SD, HEVC support, premium access in
 * the launcher, and its own launcher script, splash and branding paths.
 */
using FrameWork.Versions.Base.CLR;
using Framework.Licensing.TELDEVEL;


namespace Framework.UI.Admin
{
    /// <summary>
    /// Has no access modifier, so it is internal to its assembly; unlike the 3Play base, it
    /// overrides none of the session or launcher methods.
    /// </summary>
    class VectarConfig : ProductConfig
    {
        public override bool UsesExportMedia => true;
        public override bool UsesImportMedia => true;
        public override bool UsesSocialMedia => true;
        public override bool DisableWhitelist { get => false; }
        public override bool RequiresLatestSessionType => true;
        public override bool UsesAnimationStoreCreator => true;

        public override string Name => "Vectar";
        public override ProductType ProductType => ProductType.PRODUCT_VECTAR;
        public override string VerboseName => "Galvavik Vectar";
        public override string GenericName => "Vectar";
        public override ProductCategory Category => ProductCategory.STUDIO;

        public override bool UsesTimecodePanel => true;

        public override bool Supports4kp60 => true;
        public override bool Supports4kp30 => true;
        public override bool Supports1440_60p => true;
        public override bool Supports1080_60p => true;
        public override bool Supports1080_30p => true;
        public override bool Supports1080_24p => true;
        public override bool Supports720_30p => true;
        public override bool Supports720_24p => true;
        public override bool SupportsProgressiveSd => false;
        public override bool SupportsInterlacedSd => true;

        /// <summary>
        /// False here, while every 3Play configuration in this project returns true.
        /// </summary>
        public override bool SupportsNtscJ => false;
        public override bool RequiresNvidiaGpu => true;
        public override bool SupportsHevc => true;
        public override string ProductID => "??";
        public override string UpdateVersion => "??";
        public override string UpdateLevel => "??";
        public override int MinimumResX => 1600;
        public override int MinimumResY => 1050;

        public override bool SupportsKvm => true;

        public override bool EnablePremiumAccessInLauncher => true;
        public override bool SupportLiveText => false;
        public override bool ShowZennoNiaStore => false;
        public override bool ShowLicenseAgreement => false;

        public override string LauncherScriptPath => "Vectar.xml";
        public override string AppSplashPath => "Images/GenericAppSplashScreen.bmp";
        public override string BrandingPath => "Images/GenericSelrotoLogo.PNG";
        /// <summary>
        /// The only configuration in these files that sets a user interface palette.
        /// </summary>
        public override string UserInterfacePalette => "Neo";
    }
}
