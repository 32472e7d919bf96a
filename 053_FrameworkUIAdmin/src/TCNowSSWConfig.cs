/*
 * Answers the ProductConfig questions for the TCNOWS_SW product type with fixed values: licensing
 * and registration switches, feature toggles, the video formats offered, the screen size floor and
 * the launcher, splash and branding files. Every override here is a getter that returns a
 * constant, so an instance holds no state and values may be read repeatedly in any order. Compared
 * with TCNowMSWConfig, it also sets SupportsInterlaced, Supports24p and DefaultsTo4kp30 and allows
 * progressive SD. It leaves SupportsPremiumAccess, Maximum4KDisplaysSupported and
 * ValidateAppDesktopApps to ProductConfig and asks for a smaller minimum screen.
 */
using CommonVersion = FrameWork.Versions.Base.CLR;
using FrameWork.Debug;
using Framework.Licensing.TELDEVEL;

namespace Framework.UI.Admin
{
   /// <summary>
   /// Profile for the TCNOWS_SW model; it shares its display names with the other IxteZo Now
   /// profiles.
   /// </summary>
   class TCNowSSWConfig : ProductConfig
   {
      public override string Name
      {
         get { return "TCNOWS_SW"; }
      }

      /// <summary>
      /// The Name string and the enum member spell the model code in different orders (TCNOWS_SW
      /// against TCNOW_SSW).
      /// </summary>
      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_TCNOW_SSW; }
      }

      public override string VerboseName
      {
         get { return "IxteZo Now"; }
      }

      public override string GenericName
      {
         get { return "IxteZo Now"; }
      }

      public override CommonVersion.ProductCategory Category
      {
         get { return CommonVersion.ProductCategory.eProductCategory_TC; }
      }

      public override bool SelrotoLicensing
      {
         get
         {
            return true;
         }
      }

      public override bool SupportLegacyRegistration
      {
         get { return true; }
      }

      public override bool UsesTimecodePanel
      {
         get { return true; }
      }

      public override bool UsesExportMedia
      {
         get { return true; }
      }

      public override bool UsesImportMedia
      {
         get { return true; }
      }

      public override bool UsesSocialMedia
      {
         get { return true; }
      }

      public override bool RequiresLatestSessionType
      {
         get
         {
            return true;
         }
      }

      public override bool UsesAnimationStoreCreator
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// The whitelist is disabled, as in the other IxteZo Now profiles.
      /// </summary>
      public override bool DisableWhitelist
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// 4K is offered at both 60p and 30p and 1440p60 is on; DefaultsTo4kp30 below is true as
      /// well.
      /// </summary>
      public override bool Supports4kp60
      {
         get { return true; }
      }

      public override bool Supports4kp30
      {
         get { return true; }
      }

      public override bool Supports1440_60p
      {
         get { return true; }
      }

      public override bool Supports1080_60p
      {
         get { return true; }
      }

      public override bool Supports1080_30p
      {
         get { return true; }
      }

      public override bool Supports1080_24p
      {
         get { return true; }
      }

      public override bool Supports720_30p
      {
         get { return true; }
      }

      public override bool Supports720_24p
      {
         get { return true; }
      }

      public override bool SupportsProgressiveSd
      {
         get { return true; }
      }

      public override bool SupportsInterlacedSd
      {
         get { return true; }
      }

      public override bool SupportsInterlaced
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Supports24p is false although 1080p24 and 720p24 are enabled. These flags are separate
      /// overrides with no link between them in this class.
      /// </summary>
      public override bool Supports24p
      {
         get
         {
            return false;
         }
      }

      public override bool SupportsNtscJ
      {
         get { return false; }
      }

      public override bool RequiresNvidiaGpu
      {
         get
         {
            return true;
         }
      }

      public override bool DefaultsTo4kp30
      {
         get
         {
            return true;
         }
      }

      public override string ProductID
      {
         get
         {
            return "??";
         }
      }

      public override string UpdateVersion
      {
         get
         {
            return "??";
         }
      }

      public override string UpdateLevel
      {
         get
         {
            return "??";
         }
      }

      /// <summary>
      /// The minimum screen size is 1600 by 1050, matching TCNowTSWConfig and TCSConfig and below
      /// the 1920 by 1080 of TCNowMSWConfig.
      /// </summary>
      public override int MinimumResX
      {
         get { return 1600; }
      }

      public override int MinimumResY
      {
         get { return 1050; }
      }

      public override bool EnablePremiumAccessInLauncher
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// No watermark while unregistered, as in TCNowMSWConfig and TCNowTSWConfig.
      /// </summary>
      public override bool ShowWatermarkWhenUnregistered
      {
         get
         {
            return false;
         }
      }

      public override bool SupportsKvm
      {
         get { return true; }
      }

      public override bool SupportsHevc
      {
         get
         {
            return true;
         }
      }

      public override bool SupportLiveText
      {
         get { return false; }
      }

      /// <summary>
      /// Product update is off, the same as in the other two TCNow profiles.
      /// </summary>
      public override bool SupportsProductUpdate
      {
         get { return false; }
      }

      /// <summary>
      /// Each TCNow profile names a different launcher script file.
      /// </summary>
      public override string LauncherScriptPath
      {
         get { return "TCNowS_SW.xml"; }
      }

      /// <summary>
      /// Shares the AppSplashScreen.bmp splash with TCMiniXConfig, TCNowTSWConfig and TCSConfig,
      /// while TCNowMSWConfig and TCVizionConfig use the generic one.
      /// </summary>
      public override string AppSplashPath
      {
         get { return "Images/AppSplashScreen.bmp"; }
      }

      public override string BrandingPath
      {
         get { return "Images/GenericZennoNiaLogo.PNG"; }
      }
   }
}
