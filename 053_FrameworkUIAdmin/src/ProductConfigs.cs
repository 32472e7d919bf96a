/*
 * Describes nine products as ProductConfig subclasses, each answering the same set of questions
 * with fixed values: identity, licensing, UI features, supported video formats, hardware needs and
 * asset paths. No class holds fields, and every getter returns a literal or a newly built list, so
 * reading a property changes no state and the order of reads does not matter. The classes fall
 * into two groups. Vectar_SW, Verdi and Verdi_SW are in the IO category, with media features and
 * 4K formats; the other six are in IO_SUBSYSTEM, stop at 1080p and name no branding image. Any
 * member a class does not override takes whatever ProductConfig provides.
 */
using FrameWork.Versions.Base.CLR;
using Framework.Licensing.TELDEVEL;
using System.Collections.Generic;
namespace Framework.UI.Admin
{
    /// <summary>
    /// Configuration for the software edition of IxteZo Vectar. It is the only class in this
    /// file that requires an NVIDIA GPU, turns off all three licensing checks listed on lines 21 to
    /// 23, and names three core product codes.
    /// </summary>
    internal class VectarSWConfig : ProductConfig
    {
        #region abstract overrides
        /// <summary>
        /// Name is a plain string kept separate from ProductType. Here it differs in letter case
        /// from the enum member VECTAR_SW, so the two are not interchangeable as text.
        /// </summary>
        public override string Name { get { return "Vectar_SW"; } }
                                                          
        /// <summary>
        /// Each of the nine classes returns a different ProductType member, so this value alone
        /// tells the configs apart, even where VerboseName or GenericName are shared.
        /// </summary>
        public override ProductType ProductType { get { return ProductType.VECTAR_SW; } }
        public override string VerboseName { get { return "IxteZo Vectar"; } }
        public override string GenericName { get { return "Vectar"; } }
        /// <summary>
        /// IO places this class with Verdi and Verdi_SW; every other class in the file returns
        /// IO_SUBSYSTEM.
        /// </summary>
        public override ProductCategory Category { get { return ProductCategory.IO; } }
        /// <summary>
        /// SelrotoLicensing is also set to true by LorraVel Tetra and the 2110 and SDI hardware
        /// modules. The NoRegistration and NoRuntimeChecks variants below are overridden only in
        /// this class, so other configs get the base values for them.
        /// </summary>
        public override bool SelrotoLicensing { get { return true; } }
        public override bool SelrotoLicensingNoRegistration { get { return true; } }
        public override bool SelrotoLicensingNoRuntimeChecks { get { return true; } }
        /// <summary>
        /// Verdi_SW is the only other class that overrides this flag, and it returns false; every
        /// remaining class takes the base value.
        /// </summary>
        public override bool ShowWatermarkWhenUnregistered { get { return true; } }
        /// <summary>
        /// The getter builds a new list on every read, so a caller that adds or removes codes
        /// changes only its own copy, and two reads never return the same instance. This list holds
        /// three codes; LorraVel Tetra's holds one.
        /// </summary>
        public override List<TELDEVELProductCode> CoreProductCodes { get { return new List<TELDEVELProductCode>() { TELDEVELProductCode.SELROTO_VECTAR, TELDEVELProductCode.SELROTO_ZENNONIA_NDI_CODEC, TELDEVELProductCode.SELROTO_CONNECT_7 }; } }
        public override bool UsesTimecodePanel { get { return true; } }
        public override bool UsesExportMedia { get { return true; } }
        public override bool UsesImportMedia { get { return true; } }
        public override bool UsesSocialMedia { get { return true; } }
        /// <summary>
        /// DisableWhitelist is false in every class that sets it, which is all nine.
        /// </summary>
        public override bool DisableWhitelist { get { return false; } }
        public override bool RequiresLatestSessionType { get { return true; } }
        public override bool UsesAnimationStoreCreator { get { return true; } }
        /// <summary>
        /// The 4K and 1440p flags are true only in the three IO-category classes; the subsystem
        /// classes stop at 1080p60, and LorraVel Tetra sets no progressive HD format at all.
        /// </summary>
        public override bool Supports4kp60 { get { return true; } }
        public override bool Supports4kp30 { get { return true; } }
        public override bool Supports1440_60p { get { return true; } }
        public override bool Supports1080_60p { get { return true; } }
        public override bool Supports1080_30p { get { return true; } }
        public override bool Supports1080_24p { get { return true; } }
        public override bool Supports720_30p { get { return true; } }
        public override bool Supports720_24p { get { return true; } }
        /// <summary>
        /// Across all nine classes, SupportsProgressiveSd is false, SupportsInterlacedSd is true
        /// and SupportsNtscJ is false, so SD support is interlaced only.
        /// </summary>
        public override bool SupportsProgressiveSd { get { return false; } }
        public override bool SupportsInterlacedSd { get { return true; } }
        public override bool SupportsNtscJ { get { return false; } }
        /// <summary>
        /// SupportsNtscO is overridden only here; the Verdi configs and all the subsystem classes
        /// take the base value.
        /// </summary>
        public override bool SupportsNtscO { get { return true; } }
        public override bool SupportsHevc { get { return true; } }
        /// <summary>
        /// This is the only class in the file that returns true for RequiresNvidiaGpu, although
        /// Verdi and Verdi_SW declare the same 4K formats.
        /// </summary>
        public override bool RequiresNvidiaGpu { get { return true; } }
        /// <summary>
        /// ProductID, UpdateVersion and UpdateLevel are string literals returned unchanged; nothing
        /// in this file derives them from build or version data. Verdi and Verdi_SW return the same
        /// three values as this class.
        /// </summary>
        public override string ProductID { get { return "??"; } }
        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }
        /// <summary>
        /// Every class in the file asks for the same minimum of 1600 by 1050, whatever formats or
        /// features it declares.
        /// </summary>
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }
        /// <summary>
        /// AllowsSessionsOnSystemDrive is overridden as true here and in Verdi_SW only; Verdi and
        /// the subsystem classes take the base value.
        /// </summary>
        public override bool AllowsSessionsOnSystemDrive { get { return true; } }
        public override bool EnablePremiumAccessInLauncher { get { return true; } }
        public override bool SupportLiveText { get { return false; } }
        public override bool ShowZennoNiaStore { get { return false; } }
        /// <summary>
        /// ShowLicenseAgreement is true only here; Verdi and Verdi_SW set it to false, and the
        /// subsystem classes do not override it.
        /// </summary>
        public override bool ShowLicenseAgreement { get { return true; } }
        /// <summary>
        /// ValidateAppDesktopApps, CanConfigureNDICodecQuality, SupportsHDROptions and
        /// SupportsProductUpdate are overridden only in this class, so any change to their defaults
        /// in ProductConfig reaches all eight other configs.
        /// </summary>
        public override bool ValidateAppDesktopApps { get { return true; } }
        public override bool CanConfigureNDICodecQuality { get { return true; } }

        public override bool SupportsHDROptions { get { return true; } }

        public override bool SupportsProductUpdate { get { return false; } }

        /// <summary>
        /// The launcher script is given as a bare file name with no folder, so where it is found
        /// depends on the caller. The only configs that share a script name are the 2110 pair and
        /// the SDI pair.
        /// </summary>
        public override string LauncherScriptPath { get { return @"Vectar_SW.xml"; } }
        /// <summary>
        /// The asset paths are relative and use forward slashes under Images. This class uses the
        /// generic splash, while Verdi and Verdi_SW share the Viz Verdi splash.
        /// </summary>
        public override string AppSplashPath { get { return "Images/GenericAppSplashScreen.bmp"; } }
        public override string BrandingPath { get { return @"Images/GenericSelrotoLogo.PNG"; } }

        /// <summary>
        /// Only the three IO-category classes set a palette, and all three use the same name.
        /// </summary>
        public override string UserInterfacePalette { get { return "Neo"; } }
        #endregion
    }

                                    
    /// <summary>
    /// Differs from VerdiSWConfig only in Name, ProductType and launcher script, and in leaving
    /// AllowsSessionsOnSystemDrive and ShowWatermarkWhenUnregistered to the base class. Unlike
    /// Vectar_SW, it overrides no Selroto licensing flag.
    /// </summary>
    internal class VerdiConfig : ProductConfig
    {
        #region abstract overrides
        public override string Name { get { return "Verdi"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.VERDI;
                                               
            }
        }
        /// <summary>
        /// VerboseName and GenericName are the same as in VerdiSWConfig, so text shown from them
        /// cannot distinguish the two; ProductType and Name can.
        /// </summary>
        public override string VerboseName { get { return "Viz Verdi";  } }
        public override string GenericName { get { return "Verdi";  } }
        public override ProductCategory Category { get { return ProductCategory.IO; } }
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
        /// <summary>
        /// SupportsHevc is true in seven classes; LorraVel Tetra and VMC1IN are the only two that
        /// leave it to the base class.
        /// </summary>
        public override bool SupportsHevc { get { return true; } }
        /// <summary>
        /// False even though the same 4K formats as Vectar_SW are declared; GPU needs and format
        /// support are separate flags.
        /// </summary>
        public override bool RequiresNvidiaGpu { get { return false; } }
        public override string ProductID { get { return "??"; } }
        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }
        public override bool EnablePremiumAccessInLauncher { get { return true; } } 
        public override bool SupportLiveText { get { return false; } }
        public override bool ShowZennoNiaStore { get { return false; } }
        /// <summary>
        /// ShowLicenseAgreement is false, the opposite of Vectar_SW.
        /// </summary>
        public override bool ShowLicenseAgreement { get { return false; } }                                                    
        /// <summary>
        /// ShowAutomationGuide and CanRunVerdiConfigTool are overridden only in the two Verdi
        /// configs.
        /// </summary>
        public override bool ShowAutomationGuide { get { return true; } }
        public override bool CanRunVerdiConfigTool { get { return true; } }
        public override string LauncherScriptPath { get { return @"Verdi.xml"; } }
        public override string AppSplashPath { get { return "Images/VizVerdiSplashScreen.bmp"; } }
        public override string BrandingPath { get { return @"Images/GenericSelrotoLogo.PNG"; } }
        /// <summary>
        /// VisualTheme is set only by the Verdi pair; all other classes use whatever theme
        /// ProductConfig returns.
        /// </summary>
        public override Theme VisualTheme { get { return Theme.Verdi; } }

        public override string UserInterfacePalette { get { return "Neo"; } }
        #endregion
    }

                                      
    /// <summary>
    /// The software counterpart of VerdiConfig, with the same feature, format and asset values. On
    /// top of those it returns true for AllowsSessionsOnSystemDrive and false for
    /// ShowWatermarkWhenUnregistered.
    /// </summary>
    internal class VerdiSWConfig : ProductConfig
    {
        #region abstract overrides
        public override string Name { get { return "Verdi_SW"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.VERDI_SW;
                                               
            }
        }
        public override string VerboseName { get { return "Viz Verdi"; } }
        public override string GenericName { get { return "Verdi"; } }
        public override ProductCategory Category { get { return ProductCategory.IO; } }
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
        public override bool SupportsHevc { get { return true; } }
        public override bool RequiresNvidiaGpu { get { return false; } }
        public override string ProductID { get { return "??"; } }
        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }
        public override bool AllowsSessionsOnSystemDrive { get { return true; } }
        public override bool EnablePremiumAccessInLauncher { get { return true; } }
        /// <summary>
        /// This is the only class that overrides the watermark flag to false; Vectar_SW sets it to
        /// true, and everyone else inherits it.
        /// </summary>
        public override bool ShowWatermarkWhenUnregistered { get { return false; } }
        public override bool SupportLiveText { get { return false; } }
        public override bool ShowZennoNiaStore { get { return false; } }
        public override bool ShowLicenseAgreement { get { return false; } }
        public override bool ShowAutomationGuide { get { return true; } }
        public override bool CanRunVerdiConfigTool { get { return true; } }

        /// <summary>
        /// This is the one asset value that differs from VerdiConfig; the splash, branding, theme
        /// and palette are the same for both.
        /// </summary>
        public override string LauncherScriptPath { get { return @"Verdi_SW.xml"; } }
        public override string AppSplashPath { get { return "Images/VizVerdiSplashScreen.bmp"; } }
        public override string BrandingPath { get { return @"Images/GenericSelrotoLogo.PNG"; } }
        public override Theme VisualTheme { get { return Theme.Verdi; } }

        public override string UserInterfacePalette { get { return "Neo"; } }
        #endregion
    }

                          
    /// <summary>
    /// The software counterpart of Selroto2110IOConfig. It has the same category, features,
    /// formats, minimum resolution, launcher script and ID strings, but no licensing overrides, and
    /// it uses its own Name, ProductType, VerboseName and splash image.
    /// </summary>
    internal class Viz2110IOSwConfig : ProductConfig
    {
        #region abstract overrides
        /// <summary>
        /// Here Name matches the ProductType member text exactly, as it does for every subsystem
        /// class in the file.
        /// </summary>
        public override string Name { get { return "SELROTO_2110_IO_SW"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.SELROTO_2110_IO_SW;
                                           
            }
        }
        public override string VerboseName { get { return "Viz 2110 IO Software"; } }
        /// <summary>
        /// GenericName is shared with the hardware module; only VerboseName separates "Software"
        /// from "Module" in text.
        /// </summary>
        public override string GenericName { get { return "Selroto 2110 IO"; } }
        public override ProductCategory Category { get { return ProductCategory.IO_SUBSYSTEM; } }
        /// <summary>
        /// Every media and UI feature flag is false except UsesImportMedia.
        /// RequiresLatestSessionType is also false, unlike in the three IO-category classes.
        /// </summary>
        public override bool UsesTimecodePanel { get { return false; } }
        public override bool UsesExportMedia { get { return false; } }
        public override bool UsesImportMedia { get { return true; } }
        public override bool UsesSocialMedia { get { return false; } }
        public override bool DisableWhitelist { get { return false; } }
        public override bool RequiresLatestSessionType { get { return false; } }
        public override bool UsesAnimationStoreCreator { get { return false; } }
        /// <summary>
        /// The highest format here is 1080p60; 4K and 1440p are turned off.
        /// </summary>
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
        /// <summary>
        /// The subsystem classes share these ID strings, except VMC1IN, which uses a different
        /// ProductID literal.
        /// </summary>
        public override string ProductID { get { return "XX"; } }
        public override string UpdateVersion { get { return "XX"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }

        public override bool SupportsHevc { get { return true; } }

        /// <summary>
        /// This launcher script is shared with Selroto2110IOConfig. Renaming the file affects both
        /// configs.
        /// </summary>
        public override string LauncherScriptPath { get { return @"NC1IO IP.xml"; } }
        /// <summary>
        /// The splash file name differs from the hardware module's only by the Software suffix.
        /// </summary>
        public override string AppSplashPath { get { return "Images/Selroto_2110_IO_Software_Splash.bmp"; } }
        /// <summary>
        /// Returns string.Empty rather than an image path, as every IO_SUBSYSTEM class in this file
        /// does, while the three IO classes name a logo image.
        /// </summary>
        public override string BrandingPath { get { return string.Empty; } }
        #endregion
    }

    /// <summary>
    /// Configuration for LorraVel Tetra. In this file, it is the only class with a list of
    /// additional product codes as well as core ones.
    /// </summary>
    internal class LorraVelTetraConfig : ProductConfig
    {
        #region abstract overrides
        /// <summary>
        /// Name and ProductType use the same text.
        /// </summary>
        public override string Name { get { return "SELROTO_CONNECT_TETRA"; } }
        /// <summary>
        /// ProductType here reads as the connect variant, while the product codes below refer to
        /// multiview.
        /// </summary>
        public override ProductType ProductType { get { return ProductType.SELROTO_CONNECT_TETRA; }}
        public override string VerboseName { get { return "LorraVel Tetra"; } }
        public override string GenericName { get { return "LorraVel Tetra"; } }
        public override bool SelrotoLicensing { get { return true; } }
        /// <summary>
        /// The core list holds one code. Like the other list getters, it builds a new list on each
        /// read, so the lists cannot be shared or changed in place.
        /// </summary>
        public override List<TELDEVELProductCode> CoreProductCodes { get { return new List<TELDEVELProductCode>() { TELDEVELProductCode.SELROTO_TETRA_VIA_MULTIVIEW }; } }
        /// <summary>
        /// AdditionalProductCodes is overridden only in this class; every other config takes the
        /// base value.
        /// </summary>
        public override List<TELDEVELProductCode> AdditionalProductCodes { get { return new List<TELDEVELProductCode>() { TELDEVELProductCode.SELROTO_TETRA_MULTIVIEW }; } }
        /// <summary>
        /// Legacy registration and local-only licensing go with the Selroto licensing turned on
        /// just above.
        /// </summary>
        public override bool SupportLegacyRegistration { get { return true; }}
        public override bool SelrotoLicensingLocalOnly { get { return true; } }
        /// <summary>
        /// Category is declared after the licensing members here, but member order in the class has
        /// no effect on the values returned.
        /// </summary>
        public override ProductCategory Category { get { return ProductCategory.IO_SUBSYSTEM; } }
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
        /// <summary>
        /// Every progressive HD flag is false, so SupportsInterlacedSd is the only format flag that
        /// is true; SupportsHevc is not overridden.
        /// </summary>
        public override bool Supports1080_60p { get { return false; } }
        public override bool Supports1080_30p { get { return false; } }
        public override bool Supports1080_24p { get { return false; } }
        public override bool Supports720_30p { get { return false; } }
        public override bool Supports720_24p { get { return false; } }
        public override bool SupportsProgressiveSd { get { return false; } }
        public override bool SupportsInterlacedSd { get { return true; } }
        public override bool SupportsNtscJ { get { return false; } }
        public override bool RequiresNvidiaGpu { get { return false; } }
        public override string ProductID { get { return "XX"; } }
        public override string UpdateVersion { get { return "XX"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        /// <summary>
        /// Together with VMC1IN, this is one of only two classes that turn KVM off.
        /// </summary>
        public override bool SupportsKvm { get { return false; } }

        /// <summary>
        /// No other class uses this launcher script name.
        /// </summary>
        public override string LauncherScriptPath { get { return @"NC2IO.xml"; } }
        /// <summary>
        /// This is the only splash path with a .png extension; every other non-empty splash is a
        /// .bmp.
        /// </summary>
        public override string AppSplashPath { get { return "Images/LorraVel_Tetra_Splash.png"; } }
        public override string BrandingPath { get { return string.Empty; } }
        #endregion
    }

                    
    /// <summary>
    /// Configuration for the hardware 2110 IO module. Its formats and launcher match
    /// Viz2110IOSwConfig, but it adds Selroto licensing.
    /// </summary>
    internal class Selroto2110IOConfig : ProductConfig
    {
        #region abstract overrides
        /// <summary>
        /// The Name and ProductType text is the same as for the software class without the _SW
        /// suffix.
        /// </summary>
        public override string Name { get { return "SELROTO_2110_IO"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.SELROTO_2110_IO;
                                           
            }
        }
        public override string VerboseName { get { return "Viz 2110 IO Module"; } }
        public override string GenericName { get { return "Selroto 2110 IO"; } }
        public override ProductCategory Category { get { return ProductCategory.IO_SUBSYSTEM; } }

        /// <summary>
        /// The licensing set is the same as LorraVel Tetra's and the SDI module's: Selroto
        /// licensing, legacy registration and local-only licensing. It overrides neither of
        /// Vectar_SW's NoRegistration or NoRuntimeChecks variants.
        /// </summary>
        public override bool SelrotoLicensing { get { return true; } }
        public override bool SupportLegacyRegistration { get { return true; } }

        public override bool SelrotoLicensingLocalOnly { get { return true; } }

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
        public override string ProductID { get { return "XX"; } }
        public override string UpdateVersion { get { return "XX"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }

        /// <summary>
        /// SupportsHevc is true, matching the software counterpart.
        /// </summary>
        public override bool SupportsHevc { get { return true; } }

        /// <summary>
        /// This script name is shared with Viz2110IOSwConfig, so both the hardware and software
        /// 2110 products start from the same launcher file.
        /// </summary>
        public override string LauncherScriptPath { get { return @"NC1IO IP.xml"; } }
        /// <summary>
        /// The splash image is the only asset that differs between this class and its software
        /// counterpart.
        /// </summary>
        public override string AppSplashPath { get { return "Images/Selroto_2110_IO_Splash.bmp"; } }
        public override string BrandingPath { get { return string.Empty; } }
        #endregion
    }

                    
    /// <summary>
    /// Configuration for the hardware SDI IO module. It matches SelrotoSDIIOConfig's software
    /// counterpart, VizSDIIOSwConfig, except for the licensing flags and the splash image.
    /// </summary>
    internal class SelrotoSDIIOConfig : ProductConfig
    {
        #region abstract overrides
        /// <summary>
        /// Name and ProductType follow the same pattern as the 2110 module, with SDI in place of
        /// 2110.
        /// </summary>
        public override string Name { get { return "SELROTO_SDI_IO"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.SELROTO_SDI_IO;
                                           
            }
        }
        public override string VerboseName { get { return "Viz SDI IO Module"; } }
        public override string GenericName { get { return "Selroto SDI IO"; } }
        public override ProductCategory Category { get { return ProductCategory.IO_SUBSYSTEM; } }

        /// <summary>
        /// Licensing is set the same way as in Selroto2110IOConfig.
        /// </summary>
        public override bool SelrotoLicensing { get { return true; } }
        public override bool SupportLegacyRegistration { get { return true; } }

        public override bool SelrotoLicensingLocalOnly { get { return true; } }

        public override bool UsesTimecodePanel { get { return false; } }
        public override bool UsesExportMedia { get { return false; } }
        public override bool UsesImportMedia { get { return true; }  }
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
        public override string ProductID { get { return "XX"; } }
        public override string UpdateVersion { get { return "XX"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }

        public override bool SupportsHevc { get { return true; } }

        /// <summary>
        /// This script name is shared with VizSDIIOSwConfig; renaming the file affects both
        /// configs.
        /// </summary>
        public override string LauncherScriptPath { get { return @"NC1IO.xml"; } }
        /// <summary>
        /// The module and software splash names differ only by the Software suffix.
        /// </summary>
        public override string AppSplashPath { get { return "Images/Viz_SDI_IO_Splash.bmp"; } }
        public override string BrandingPath { get { return string.Empty; } }
        #endregion
    }

                          
    /// <summary>
    /// Overrides no licensing member, so the Selroto licensing, legacy registration and local-only
    /// flags all come from ProductConfig. Apart from those and the identity, text and splash
    /// values, its settings are the same as SelrotoSDIIOConfig's.
    /// </summary>
    internal class VizSDIIOSwConfig : ProductConfig
    {
        #region abstract overrides
        public override string Name { get { return "SELROTO_SDI_IO_SW"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.SELROTO_SDI_IO_SW;
                                           
            }
        }
        /// <summary>
        /// VerboseName differs from the module's, while GenericName is shared with it.
        /// </summary>
        public override string VerboseName { get { return "Viz SDI IO Software"; } }
        public override string GenericName { get { return "Selroto SDI IO"; } }
        public override ProductCategory Category { get { return ProductCategory.IO_SUBSYSTEM; } }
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
        public override string ProductID { get { return "XX"; } }
        public override string UpdateVersion { get { return "XX"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        public override bool SupportsKvm { get { return true; } }

        public override bool SupportsHevc { get { return true; } }

        /// <summary>
        /// Points at the same script as the SDI hardware module.
        /// </summary>
        public override string LauncherScriptPath { get { return @"NC1IO.xml"; } }
        /// <summary>
        /// This splash is the one asset that differs from the hardware module.
        /// </summary>
        public override string AppSplashPath { get { return "Images/Viz_SDI_IO_Software_Splash.bmp"; } }
        public override string BrandingPath { get { return string.Empty; } }
        #endregion
    }

                   
    /// <summary>
    /// This is the narrowest config in the file. It imports no media, names no launcher script,
    /// splash or branding, and uses the same string for Name, VerboseName and GenericName. Its
    /// formats match the 2110 and SDI classes, up to 1080p60 plus interlaced SD.
    /// </summary>
    internal class VMC1InConfig : ProductConfig
    {
        #region abstract overrides
        public override string Name { get { return "VMC1IN"; } }
                                                          
        public override ProductType ProductType
        {
            get
            {
                return ProductType.VMC1IN;
                                            
            }
        }
        /// <summary>
        /// VerboseName and GenericName repeat the Name text, so any UI that shows these values will
        /// show the same string.
        /// </summary>
        public override string VerboseName { get { return "VMC1IN";  } }
        public override string GenericName { get { return "VMC1IN"; } }
        public override ProductCategory Category { get { return ProductCategory.IO_SUBSYSTEM; } }
        public override bool UsesTimecodePanel { get { return false; } }
        public override bool UsesExportMedia { get { return false; } }
        /// <summary>
        /// This is the only class in the file that returns false for UsesImportMedia; all other
        /// eight return true.
        /// </summary>
        public override bool UsesImportMedia { get { return false; } }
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
        /// <summary>
        /// ProductID is a literal different from every other class, while UpdateVersion and
        /// UpdateLevel use the same literal as the IO-category classes.
        /// </summary>
        public override string ProductID { get { return "77"; } }
        public override string UpdateVersion { get { return "??"; } }
        public override string UpdateLevel { get { return "??"; } }
        public override int MinimumResX { get { return 1600; } }
        public override int MinimumResY { get { return 1050; } }
        /// <summary>
        /// This is set to false, like LorraVel Tetra and unlike the 2110 and SDI configs.
        /// </summary>
        public override bool SupportsKvm { get { return false; } }

        /// <summary>
        /// This is the only class that returns string.Empty for the launcher script rather than a
        /// file name.
        /// </summary>
        public override string LauncherScriptPath { get { return string.Empty; } }
        /// <summary>
        /// This is also the only class with no splash path, so none of its three asset paths names
        /// a file.
        /// </summary>
        public override string AppSplashPath { get { return string.Empty; } }
        public override string BrandingPath { get { return string.Empty; } }
        #endregion
    }

}
