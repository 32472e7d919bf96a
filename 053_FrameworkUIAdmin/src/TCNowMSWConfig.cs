/*
 * Supplies the fixed settings for the TCNOWM_SW product type: name strings, licensing and
 * registration switches, feature toggles, supported video formats, a minimum screen size and the
 * launcher, splash and branding file names. Each member is a read-only override of ProductConfig
 * that returns a constant, so instances carry no state and values can be read in any order. Any
 * member not overridden here keeps what ProductConfig supplies.
 */
using CommonVersion = FrameWork.Versions.Base.CLR;
using FrameWork.Debug;
using Framework.Licensing.TELDEVEL;

namespace Framework.UI.Admin
{
   class TCNowMSWConfig : ProductConfig
   {
      public override string Name
      {
         get { return "TCNOWM_SW"; }
      }

      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_TCNOW_MSW; }
      }

      public override string VerboseName
      {
         // VerboseName and GenericName carry the same text, so code that picks one over the other
         // shows the same name.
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
      /// Whitelist checking is off for this profile. TCMiniXConfig and TCSConfig return false here
      /// instead.
      /// </summary>
      public override bool DisableWhitelist
      {
         get 
         { 
            return true;
         }
      }

      /// <summary>
      /// The full format range from 4K60 down to 720p24 is on. Unlike TCNowSSWConfig and
      /// TCNowTSWConfig, this class does not override SupportsInterlaced, Supports24p or
      /// DefaultsTo4kp30, so those values come from ProductConfig.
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
         get { return false; }
      }

      public override bool SupportsInterlacedSd
      {
         get { return true; }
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
      /// The minimum screen size is 1920 by 1080, larger than the 1600 by 1050 of TCNowSSWConfig
      /// and TCNowTSWConfig.
      /// </summary>
      public override int MinimumResX
      {
         get { return 1920; }
      }

      public override int MinimumResY
      {
         get { return 1080; }
      }

      public override bool SupportsKvm
      {
         get { return true; }
      }

      public override bool EnablePremiumAccessInLauncher
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// No watermark is shown while unregistered. SupportsPremiumAccess is false even though
      /// EnablePremiumAccessInLauncher is true; the two are separate overrides, and neither is
      /// derived from the other.
      /// </summary>
      public override bool ShowWatermarkWhenUnregistered
      {
         get
         {
            return false;
         }
      }

      public override bool SupportsHevc
      {
         get
         {
            return true;
         }
      }

      public override bool SupportsPremiumAccess
      {
         get
         {
            return false;
         }
      }

      public override bool SupportLiveText
      {
         get { return false; }
      }

      public override bool ValidateAppDesktopApps
      {
         get { return true; }
      }

      /// <summary>
      /// At most two 4K displays, the same limit as TCMiniXConfig.
      /// </summary>
      public override int Maximum4KDisplaysSupported
      {
         get { return 2; }
      }

      /// <summary>
      /// Product update is turned off here, as in TCNowSSWConfig and TCNowTSWConfig.
      /// </summary>
      public override bool SupportsProductUpdate
      {
         get { return false; }
      }

      public override string LauncherScriptPath
      {
         get { return "TCNowM_SW.xml"; }
      }

      /// <summary>
      /// Uses the generic splash image, whereas TCNowSSWConfig and TCNowTSWConfig point at
      /// AppSplashScreen.bmp.
      /// </summary>
      public override string AppSplashPath
      {
         get { return "Images/GenericAppSplashScreen.bmp"; }
      }

      public override string BrandingPath
      {
         get { return "Images/GenericZennoNiaLogo.PNG"; }
      }
   }
}
