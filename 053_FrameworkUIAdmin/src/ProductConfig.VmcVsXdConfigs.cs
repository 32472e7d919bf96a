/*
 * Defines ten product profiles, each a subclass of ProductConfig that answers the same questions
 * through overridden read-only properties. These cover identity (Name, ProductType, display names,
 * Category), which UI features and video formats to offer, and product settings such as ProductID,
 * minimum screen size and launcher and image paths. Almost every getter returns a literal, so a
 * profile has no fields, shares no state and needs no call order. The two exceptions are
 * XD40HdmiConfig.SupportsKvm, which is read from the OS version on each call, and
 * vPCRSWConfig.CoreProductCodes, which builds a new list on each call. Any property a class does
 * not override takes whatever ProductConfig itself returns.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
    /// <summary>
    /// Profile that returns the same text from Name, VerboseName and GenericName, so nothing in its
    /// naming separates a short name from a display name. It has VmcOut as its ProductType, and its
    /// values differ from every VmcSw profile below on most feature and format flags.
    /// </summary>
    internal class VMC1OutConfig : ProductConfig
    {
        public override String Name
        {
            get { return "VMC1OUT"; }
        }
        public override ProductType ProductType
        {
            get { return ProductType.VmcOut; }
        }
        public override String VerboseName
        {
            get { return "VMC1OUT"; }
        }
        public override String GenericName
        {
            get { return "VMC1OUT"; }
        }

        /// <summary>
        /// Control is shared by all four VMC profiles in this file. The three VS profiles use
        /// ProductCategory.TalkShow, vPCRSWConfig and XD40HdmiConfig share ProductCategory.IxteZo,
        /// and VSE2Config alone uses VSEPlus.
        /// </summary>
        public override ProductCategory Category
        {
            get { return ProductCategory.Control; }
        }

        #region UI features

        /// <summary>
        /// All four media, timecode and social flags are off here, while each VmcSw profile below
        /// turns all four on. A maintainer adding one of these features must flip the getter in
        /// each class, because there is no shared table.
        /// </summary>
        public override Boolean UsesTimecodePanel
        {
            get { return false; }
        }

        public override Boolean UsesExportMedia
        {
            get { return false; }
        }

        public override Boolean UsesImportMedia
        {
            get { return false; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return false; }
        }
        /// <summary>
        /// Every profile in this file returns false from DisableWhitelist, and every one also
        /// returns false from RequiresNvidiaGpu.
        /// </summary>
        public override bool DisableWhitelist
        {
            get { return false; }
        }

        /// <summary>
        /// False here, as in VS4000Config, VS4000SWConfig and VSE2Config. Every other profile in
        /// this file returns true.
        /// </summary>
        public override Boolean RequiresLatestSessionType
        {
            get { return false; }
        }
        /// <summary>
        /// Off here and in the three VS profiles. VSE2Config turns it on even though it offers no
        /// output format at all.
        /// </summary>
        public override Boolean UsesAnimationStoreCreator
        {
            get { return false; }
        }
        /// <summary>
        /// Nothing above 1080 is offered. All five 1080 and 720 progressive rates below are on, and
        /// of the SD flags only interlaced SD is on.
        /// </summary>
        public override Boolean Supports4kp60
        {
            get { return false; }
        }

        public override Boolean Supports4kp30
        {
            get { return false; }
        }

        public override Boolean Supports1440_60p
        {
            get { return false; }
        }

        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }
        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        /// <summary>
        /// The identifiers are strings, not numbers, and no other profile in this file returns
        /// "78".
        /// </summary>
        public override string ProductID
        {
            get { return "78"; }
        }

        public override string UpdateVersion
        {
            get { return "??"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        /// <summary>
        /// Every profile in this file returns 1600 by 1050 as its minimum size. A change meant for
        /// all products therefore has to be made in ten classes, once for X and once for Y.
        /// </summary>
        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        /// <summary>
        /// False here, in the three VS profiles and in VSE2Config. The VmcSw profiles and
        /// vPCRSWConfig return true, and XD40HdmiConfig decides at run time.
        /// </summary>
        public override bool SupportsKvm
        {
            get { return false; }
        }

        /// <summary>
        /// This is the only launcher script name in this file that contains a space.
        /// </summary>
        public override string LauncherScriptPath
        {
            get { return @"VMC1 OUT.xml"; }
        }

        /// <summary>
        /// Splash and branding paths are String.Empty here rather than null, the same as in
        /// VS4000Config, VS4000SWConfig and VSE2Config.
        /// </summary>
        public override string AppSplashPath
        {
            get { return String.Empty; }
        }

        public override string BrandingPath
        {
            get { return String.Empty; }
        }
        #endregion
    }

    /// <summary>
    /// Control-category profile with every media, timecode, social and animation-store feature on,
    /// and every listed rate from 720p24 up to 4Kp60. VmcSw16PaConfig returns the same value for
    /// every member both classes override. It differs only in Name, ProductType and
    /// LauncherScriptPath, and in overriding EnablePremiumAccessInLauncher, which this class leaves
    /// to ProductConfig.
    /// </summary>
    internal class VmcSw16Config : ProductConfig
    {
        public override String Name
        {
            get { return "VMC_SW_16"; }
        }
        /// <summary>
        /// Each of the three VmcSw profiles has its own ProductType member, so code that switches
        /// on ProductType treats them separately even where all their flags match.
        /// </summary>
        public override ProductType ProductType
        {
            get { return ProductType.VisionMixerControllerSoftware; }
        }
        /// <summary>
        /// The three VmcSw profiles all return "VMC" for both VerboseName and GenericName, so
        /// neither name tells them apart; only Name and ProductType do.
        /// </summary>
        public override String VerboseName
        {
            get { return "VMC"; }
        }
        public override String GenericName
        {
            get { return "VMC"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.Control; }
        }


        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return true; }
        }

        public override Boolean UsesExportMedia
        {
            get { return true; }
        }

        public override Boolean UsesImportMedia
        {
            get { return true; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return true; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return true; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return true; }
        }
        /// <summary>
        /// Only the three VmcSw profiles and vPCRSWConfig offer 4K and 1440p in this file, and all
        /// four return true for both 4K rates and for 1440p60.
        /// </summary>
        public override Boolean Supports4kp60
        {
            get { return true; }
        }

        public override Boolean Supports4kp30
        {
            get { return true; }
        }

        public override Boolean Supports1440_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        /// <summary>
        /// SD is offered interlaced only. Progressive SD and NTSC-J stay off even though every HD
        /// and 4K rate is on.
        /// </summary>
        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }

        #endregion

        #region Unclassified

        /// <summary>
        /// VmcSw16PaConfig returns the same ProductID "75" and UpdateVersion "43". Code that tells
        /// products apart by these strings alone sees the two as one, while Name and ProductType do
        /// separate them.
        /// </summary>
        public override string ProductID
        {
            get { return "75"; }
        }

        public override string UpdateVersion
        {
            get { return "43"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        /// <summary>
        /// Set to false in the three VmcSw profiles and to true in vPCRSWConfig. The remaining
        /// profiles take ProductConfig's value.
        /// </summary>
        public override Boolean ShowWatermarkWhenUnregistered
        {
            get { return false; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return true; }
        }

        /// <summary>
        /// AllowsSessionsOnSystemDrive and SupportsHevc are overridden only in the three VmcSw
        /// profiles and vPCRSWConfig, each time to true. The other six profiles inherit both.
        /// </summary>
        public override Boolean AllowsSessionsOnSystemDrive
        {
            get { return true; }
        }
        public override Boolean SupportsHevc
        {
            get { return true; }
        }
        public override string LauncherScriptPath
        {
            get { return @"VMC_SW_16.xml"; }
        }

        /// <summary>
        /// Image paths are relative and use forward slashes. This splash file is shared by all
        /// three VmcSw profiles and vPCRSWConfig.
        /// </summary>
        public override string AppSplashPath
        {
            get { return @"Images/GenericAppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return @"Images/GenericZennoNiaLogo.PNG"; }
        }
        #endregion
    }
    /// <summary>
    /// Its flag, size and image values match VmcSw16Config member for member. What sets it apart is
    /// its own Name, ProductType and LauncherScriptPath, and EnablePremiumAccessInLauncher, which
    /// it turns on.
    /// </summary>
    internal class VmcSw16PaConfig : ProductConfig
    {
        public override String Name
        {
            get { return "VMC_SW_16_PA"; }
        }
        public override ProductType ProductType
        {
            get { return ProductType.VisionMixerControllerSoftware16PA; }
        }
        public override String VerboseName
        {
            get { return "VMC"; }
        }
        public override String GenericName
        {
            get { return "VMC"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.Control; }
        }


        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return true; }
        }

        public override Boolean UsesExportMedia
        {
            get { return true; }
        }

        public override Boolean UsesImportMedia
        {
            get { return true; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return true; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return true; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return true; }
        }
        public override Boolean Supports4kp60
        {
            get { return true; }
        }

        public override Boolean Supports4kp30
        {
            get { return true; }
        }

        public override Boolean Supports1440_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }

        #endregion

        #region Unclassified

        /// <summary>
        /// These identifier strings are the same as VmcSw16Config's, not values of this profile's
        /// own.
        /// </summary>
        public override string ProductID
        {
            get { return "75"; }
        }

        public override string UpdateVersion
        {
            get { return "43"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override Boolean ShowWatermarkWhenUnregistered
        {
            get { return false; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return true; }
        }

        public override Boolean AllowsSessionsOnSystemDrive
        {
            get { return true; }
        }

        /// <summary>
        /// True in this profile, VmcSw44PaConfig and vPCRSWConfig. VmcSw16Config does not override
        /// it.
        /// </summary>
        public override bool EnablePremiumAccessInLauncher
        {
            get { return true; }
        }
        public override Boolean SupportsHevc
        {
            get { return true; }
        }
        public override string LauncherScriptPath
        {
            get { return @"VMC_SW_16_PA.xml"; }
        }

        public override string AppSplashPath
        {
            get { return @"Images/GenericAppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return @"Images/GenericZennoNiaLogo.PNG"; }
        }
        #endregion
    }

    /// <summary>
    /// Its feature and format flags match VmcSw16PaConfig one for one, as do its size, watermark,
    /// KVM, premium, HEVC and image values. Besides Name, ProductType and LauncherScriptPath, it
    /// differs only in returning "??" for ProductID and UpdateVersion, where that profile returns
    /// "75" and "43".
    /// </summary>
    internal class VmcSw44PaConfig : ProductConfig
    {
        public override String Name
        {
            get { return "VMC_SW_44_PA"; }
        }
        public override ProductType ProductType
        {
            get { return ProductType.VisionMixerControllerSoftware44PA; }
        }
        public override String VerboseName
        {
            get { return "VMC"; }
        }
        public override String GenericName
        {
            get { return "VMC"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.Control; }
        }


        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return true; }
        }

        public override Boolean UsesExportMedia
        {
            get { return true; }
        }

        public override Boolean UsesImportMedia
        {
            get { return true; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return true; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return true; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return true; }
        }
        public override Boolean Supports4kp60
        {
            get { return true; }
        }

        public override Boolean Supports4kp30
        {
            get { return true; }
        }

        public override Boolean Supports1440_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }

        #endregion

        #region Unclassified

        /// <summary>
        /// ProductID, UpdateVersion and UpdateLevel all return the same "??" text here, as they do
        /// in vPCRSWConfig.
        /// </summary>
        public override string ProductID
        {
            get { return "??"; }
        }

        public override string UpdateVersion
        {
            get { return "??"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override Boolean ShowWatermarkWhenUnregistered
        {
            get { return false; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return true; }
        }

        public override bool EnablePremiumAccessInLauncher
        {
            get { return true; }
        }

        public override Boolean AllowsSessionsOnSystemDrive
        {
            get { return true; }
        }

        public override Boolean SupportsHevc
        {
            get { return true; }
        }

        public override string LauncherScriptPath
        {
            get { return @"VMC_SW_44_PA.xml"; }
        }

        public override string AppSplashPath
        {
            get { return @"Images/GenericAppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return @"Images/GenericZennoNiaLogo.PNG"; }
        }
        #endregion
    }

    /// <summary>
    /// Profile for Vectar with the embedded Viz Engine. It is the only profile here that sets
    /// licensing codes, NTSC-O, the UI palette and the store and update switches, and it uses the
    /// Selroto logo instead of the generic one.
    /// </summary>
    internal class vPCRSWConfig : ProductConfig
    {
        /// <summary>
        /// Name returns the same text as the ProductType member's name and the launcher script's
        /// base name. Keeping the three in step is a manual job, since nothing here derives one
        /// from another.
        /// </summary>
        public override string Name
        {
            get { return "vPCR_SW"; }
        }

        public override ProductType ProductType
        {
            get { return ProductType.vPCR_SW; }
        }

        public override string VerboseName
        {
            get { return "IxteZo Vectar with embedded Viz Engine"; }
        }
        public override String GenericName
        {
            get { return "Vectar"; }
        }

        /// <summary>
        /// This category is shared with XD40HdmiConfig, although the two profiles differ on most
        /// format and feature flags.
        /// </summary>
        public override ProductCategory Category
        {
            get { return ProductCategory.IxteZo; }
        }

        #region Viz-Engine Licensing

        /// <summary>
        /// The three licensing flags work together. Selroto licensing is on, but registration and
        /// runtime checks are both turned off. The watermark flag below decides what an
        /// unregistered system shows.
        /// </summary>
        public override bool SelrotoLicensing
        {
            get { return true; }
        }

        public override bool SelrotoLicensingNoRegistration
        {
            get { return true; }
        }

        public override bool SelrotoLicensingNoRuntimeChecks
        {
            get { return true; }
        }

        /// <summary>
        /// Of these profiles, only this one returns true. The three VmcSw profiles return false,
        /// and the other six leave it to ProductConfig.
        /// </summary>
        public override bool ShowWatermarkWhenUnregistered
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a fresh three-element list on every read. A caller may add or remove entries
        /// without changing what the next caller gets, at the cost of one allocation per access.
        /// The entries come back in the order written below.
        /// </summary>
        public override List<TELDEVELProductCode> CoreProductCodes
        {
            get
            {
                return new List<TELDEVELProductCode>()
                    {
                        TELDEVELProductCode.VECTAR_CORE_3D_ELEMENTS,
                        TELDEVELProductCode.VECTAR_PLUS_CORE_BASIC_ELEMENTS,
                        TELDEVELProductCode.VECTAR_PLUS_CORE_DVE_ELEMENT
                    };
            }
        }

        #endregion
        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return true; }
        }

        public override Boolean UsesExportMedia
        {
            get { return true; }
        }

        public override Boolean UsesImportMedia
        {
            get { return true; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return true; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return true; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return true; }
        }
        /// <summary>
        /// The same format set as the VmcSw profiles: every rate from 720p24 to 4Kp60 on, with
        /// interlaced SD but not progressive SD or NTSC-J.
        /// </summary>
        public override Boolean Supports4kp60
        {
            get { return true; }
        }

        public override Boolean Supports4kp30
        {
            get { return true; }
        }

        public override Boolean Supports1440_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override Boolean SupportsNtscO
        {
            get { return true; }
        }
        public override Boolean SupportsHevc
        {
            get { return true; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        public override string ProductID
        {
            get { return "??"; }
        }

        public override string UpdateVersion
        {
            get { return "??"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return true; }
        }

        public override Boolean AllowsSessionsOnSystemDrive
        {
            get { return true; }
        }
        public override bool EnablePremiumAccessInLauncher
        {
            get { return true; }
        }
        /// <summary>
        /// The members from SupportLiveText through SupportsProductUpdate are overridden only in
        /// this class. Every other profile in this file gets ProductConfig's values for them.
        /// </summary>
        public override bool SupportLiveText
        {
            get { return false; }
        }

        public override bool ShowZennoNiaStore
        {
            get { return false; }
        }

        public override bool ShowLicenseAgreement
        {
            get { return true; }
        }

        public override bool ValidateAppDesktopApps
        {
            get { return true; }
        }

        public override bool CanConfigureNDICodecQuality
        {
            get { return true; }
        }

        public override bool SupportsHDROptions
        {
            get { return true; }
        }

        public override bool SupportsProductUpdate
        {
            get { return false; }
        }
        public override string LauncherScriptPath
        {
            get { return @"vPCR_SW.xml"; }
        }

        public override string AppSplashPath
        {
            get { return @"Images/GenericAppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return @"Images/GenericSelrotoLogo.PNG"; }
        }

        public override string UserInterfacePalette
        {
            get { return @"Neo"; }
        }
        #endregion

    }

    /// <summary>
    /// Profile in ProductCategory.TalkShow and the only one in this file that turns on NTSC-J.
    /// Unlike VS4000Config and VS4000SWConfig, it drops 1080p60 but requires the latest session
    /// type. It is also the only one of the three with numeric text in all of ProductID,
    /// UpdateVersion and UpdateLevel.
    /// </summary>
    internal class VS100Config : ProductConfig
    {
        #region Product features

        public override String Name
        {
            get { return "VS100"; }
        }

        public override ProductType ProductType
        {
            get { return ProductType.VS100; }
        }

        public override string VerboseName
        {
            get { return "TalkShow VS-100"; }
        }

        public override String GenericName
        {
            get { return "TalkShow"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.TalkShow; }
        }

        #endregion
        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return false; }
        }

        public override Boolean UsesExportMedia
        {
            get { return false; }
        }

        public override Boolean UsesImportMedia
        {
            get { return false; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return false; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return true; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return false; }
        }
        public override Boolean Supports4kp60
        {
            get { return false; }
        }

        public override Boolean Supports4kp30
        {
            get { return false; }
        }

        public override Boolean Supports1440_60p
        {
            get { return false; }
        }

        /// <summary>
        /// Off here even though 1080p30 and 1080p24 are on, so 1080 output is limited to the lower
        /// frame rates.
        /// </summary>
        public override Boolean Supports1080_60p
        {
            get { return false; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        /// <summary>
        /// True only in this profile. The other nine return false.
        /// </summary>
        public override Boolean SupportsNtscJ
        {
            get { return true; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        public override string ProductID
        {
            get { return "57"; }
        }

        public override string UpdateVersion
        {
            get { return "79"; }
        }

        public override string UpdateLevel
        {
            get { return "1"; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return false; }
        }

        /// <summary>
        /// Shares TalkShow.xml with VS4000Config, so both profiles point at the same launcher
        /// script. VS4000SWConfig names its own.
        /// </summary>
        public override string LauncherScriptPath
        {
            get { return @"TalkShow.xml"; }
        }

        /// <summary>
        /// The same splash file as XD40HdmiConfig, instead of the generic splash used by the VmcSw
        /// profiles and vPCRSWConfig.
        /// </summary>
        public override string AppSplashPath
        {
            get { return @"Images/AppSplashScreen.bmp"; }
        }

        public override string BrandingPath
        {
            get { return @"Images/GenericZennoNiaLogo.PNG"; }
        }
        #endregion
    }

    /// <summary>
    /// Returns the same values as VS4000SWConfig for every member, except Name, ProductType,
    /// VerboseName and LauncherScriptPath, and the two share ProductID "74". Compared with
    /// VS100Config it adds 1080p60, drops NTSC-J, does not require the latest session type, and
    /// leaves the splash and branding paths empty.
    /// </summary>
    internal class VS4000Config : ProductConfig
    {
        public override String Name
        {
            get { return "VS4000"; }
        }
        public override ProductType ProductType
        {
            get { return ProductType.VS4000; }
        }
        public override String VerboseName
        {
            get { return "TalkShow VS-4000"; }
        }
        public override String GenericName
        {
            get { return "TalkShow"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.TalkShow; }
        }


        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return false; }
        }

        public override Boolean UsesExportMedia
        {
            get { return false; }
        }

        public override Boolean UsesImportMedia
        {
            get { return false; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return false; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return false; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return false; }
        }
        public override Boolean Supports4kp60
        {
            get { return false; }
        }

        public override Boolean Supports4kp30
        {
            get { return false; }
        }

        public override Boolean Supports1440_60p
        {
            get { return false; }
        }

        /// <summary>
        /// Every 1080 and 720 rate is on here, but nothing above 1080 and no progressive SD.
        /// </summary>
        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        /// <summary>
        /// The same ProductID as VS4000SWConfig, so this string alone does not tell the two apart.
        /// </summary>
        public override string ProductID
        {
            get { return "74"; }
        }

        public override string UpdateVersion
        {
            get { return "??"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return false; }
        }

	    public override string LauncherScriptPath
        {
            get { return @"TalkShow.xml"; }
        }

        public override string AppSplashPath
        {
            get { return string.Empty; }
        }

        public override string BrandingPath
        {
            get { return string.Empty; }
        }
        #endregion
    }

    /// <summary>
    /// Differs from VS4000Config only in Name, ProductType, VerboseName and its launcher script. If
    /// the two are meant to offer the same things, a flag changed in one must be changed in the
    /// other as well.
    /// </summary>
    internal class VS4000SWConfig : ProductConfig
    {
        public override String Name
        {
            get { return "VS4000SW"; }
        }
        public override ProductType ProductType
        {
            get { return ProductType.VS4000SW; }
        }
        public override String VerboseName
        {
            get { return "TalkShow VS-4000 Software"; }
        }
        public override String GenericName
        {
            get { return "TalkShow"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.TalkShow; }
        }

        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return false; }
        }

        public override Boolean UsesExportMedia
        {
            get { return false; }
        }

        public override Boolean UsesImportMedia
        {
            get { return false; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return false; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return false; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return false; }
        }
        public override Boolean Supports4kp60
        {
            get { return false; }
        }

        public override Boolean Supports4kp30
        {
            get { return false; }
        }

        public override Boolean Supports1440_60p
        {
            get { return false; }
        }

        public override Boolean Supports1080_60p
        {
            get { return true; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return true; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return true; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return true; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        public override string ProductID
        {
            get { return "74"; }
        }

        public override string UpdateVersion
        {
            get { return "??"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return false; }
        }

        /// <summary>
        /// The only launcher script name in ProductCategory.TalkShow that no other profile shares.
        /// </summary>
        public override string LauncherScriptPath
        {
            get { return @"TalkShow_SW.xml"; }
        }

        public override string AppSplashPath
        {
            get { return string.Empty; }
        }

        public override string BrandingPath
        {
            get { return string.Empty; }
        }
        #endregion
    }

    /// <summary>
    /// Profile with ProductType VsePlus in the VSEPlus category. Every resolution and SD flag,
    /// NTSC-J included, returns false, so it offers none of the formats listed here, yet
    /// UsesAnimationStoreCreator is on. Its launcher, splash and branding paths are all empty
    /// strings.
    /// </summary>
    internal class VSE2Config : ProductConfig
    {
        #region Product features

        public override String Name
        {
            get { return "VSE2"; }
        }

        public override ProductType ProductType
        {
            get { return ProductType.VsePlus; }
        }

        public override string VerboseName
        {
            get { return "ZennoNia VSE2"; }
        }
        public override String GenericName
        {
            get { return "VSE2"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.VSEPlus; }
        }


        #endregion
        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return false; }
        }

        public override Boolean UsesExportMedia
        {
            get { return false; }
        }

        public override Boolean UsesImportMedia
        {
            get { return false; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return false; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return false; }
        }
        /// <summary>
        /// The only feature flag this profile turns on. Media, timecode, social and
        /// latest-session-type are all off.
        /// </summary>
        public override Boolean UsesAnimationStoreCreator
        {
            get { return true; }
        }
        /// <summary>
        /// Every format flag from here through SupportsNtscJ returns false, the only profile in
        /// this file where that is so.
        /// </summary>
        public override Boolean Supports4kp60
        {
            get { return false; }
        }

        public override Boolean Supports4kp30
        {
            get { return false; }
        }

        public override Boolean Supports1440_60p
        {
            get { return false; }
        }

        public override Boolean Supports1080_60p
        {
            get { return false; }
        }

        public override Boolean Supports1080_30p
        {
            get { return false; }
        }

        public override Boolean Supports1080_24p
        {
            get { return false; }
        }

        public override Boolean Supports720_30p
        {
            get { return false; }
        }

        public override Boolean Supports720_24p
        {
            get { return false; }
        }

        public override Boolean SupportsProgressiveSd
        {
            get { return false; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return false; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        public override string ProductID
        {
            get { return "47"; }
        }

        public override string UpdateVersion
        {
            get { return "1"; }
        }

        public override string UpdateLevel
        {
            get { return "1"; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        public override bool SupportsKvm
        {
            get { return false; }
        }

        /// <summary>
        /// The only profile in this file whose LauncherScriptPath is empty rather than a file name.
        /// </summary>
        public override string LauncherScriptPath
        {
            get { return string.Empty; }
        }

        public override string AppSplashPath
        {
            get { return string.Empty; }
        }

        public override string BrandingPath
        {
            get { return string.Empty; }
        }
        #endregion
    }

    /// <summary>
    /// Its Name is "XDMINI" and its ProductType is XdMini, neither of which matches the class name,
    /// so look for this profile by those values, not by the class name. It is the only profile here
    /// that offers progressive SD but not interlaced SD, and the only one whose SupportsKvm is
    /// computed.
    /// </summary>
    internal class XD40HdmiConfig : ProductConfig
    {
        public override String Name
        {
            get { return "XDMINI"; }
        }

        public override ProductType ProductType
        {
            get { return ProductType.XdMini; }
        }

        public override string VerboseName
        {
            get { return "IxteZo Mini"; }
        }

        public override String GenericName
        {
            get { return "IxteZo"; }
        }

        public override ProductCategory Category
        {
            get { return ProductCategory.IxteZo; }
        }


        #region UI features

        public override Boolean UsesTimecodePanel
        {
            get { return true; }
        }

        public override Boolean UsesExportMedia
        {
            get { return true; }
        }

        public override Boolean UsesImportMedia
        {
            get { return true; }
        }

        public override Boolean UsesSocialMedia
        {
            get { return true; }
        }
        public override bool DisableWhitelist
        {
            get { return false; }
        }
        public override Boolean RequiresLatestSessionType
        {
            get { return true; }
        }
        public override Boolean UsesAnimationStoreCreator
        {
            get { return true; }
        }
        public override Boolean Supports4kp60
        {
            get { return false; }
        }

        public override Boolean Supports4kp30
        {
            get { return false; }
        }

        public override Boolean Supports1440_60p
        {
            get { return false; }
        }

        /// <summary>
        /// At 1080 and 720 only the 30p rates are on. 60p and 24p are off, and nothing above 1080
        /// is offered.
        /// </summary>
        public override Boolean Supports1080_60p
        {
            get { return false; }
        }

        public override Boolean Supports1080_30p
        {
            get { return true; }
        }

        public override Boolean Supports1080_24p
        {
            get { return false; }
        }

        public override Boolean Supports720_30p
        {
            get { return true; }
        }

        public override Boolean Supports720_24p
        {
            get { return false; }
        }

        /// <summary>
        /// Progressive SD on and interlaced SD off, the reverse of every other profile here that
        /// offers SD at all.
        /// </summary>
        public override Boolean SupportsProgressiveSd
        {
            get { return true; }
        }

        public override Boolean SupportsInterlacedSd
        {
            get { return false; }
        }

        public override Boolean SupportsNtscJ
        {
            get { return false; }
        }

        public override bool RequiresNvidiaGpu
        {
            get { return false; }
        }
        #endregion

        #region Unclassified

        public override string ProductID
        {
            get { return "67"; }
        }

        public override string UpdateVersion
        {
            get { return "88"; }
        }

        public override string UpdateLevel
        {
            get { return "??"; }
        }

        public override Int32 MinimumResX
        {
            get { return 1600; }
        }

        public override Int32 MinimumResY
        {
            get { return 1050; }
        }

        /// <summary>
        /// Evaluated on every read from Environment.OSVersion and not cached. A major version of 6
        /// or lower gives false, and anything higher gives true. For example, Windows 7 reports 6.1
        /// and yields false. On .NET Framework without an application manifest that declares newer
        /// Windows versions, Windows 8.1 and 10 report 6.2 and also yield false.
        /// </summary>
        public override bool SupportsKvm
        {
            get { return Environment.OSVersion.Version.Major > 6; }
        }

        public override string LauncherScriptPath
        {
            get { return @"IxteZoMini.xml"; }
        }

        public override string AppSplashPath
        {
            get { return @"Images/AppSplashScreen.bmp"; }
        }

        /// <summary>
        /// The same logo as the VmcSw profiles and VS100Config, while its splash file matches
        /// VS100Config's.
        /// </summary>
        public override string BrandingPath
        {
            get { return @"Images/GenericZennoNiaLogo.PNG"; }
        }
        #endregion
    }
}
