/*
 * Declares the fixed profile for the TCS product type as ProductConfig overrides that each return
 * a literal: names, category, licensing and registration switches, a default DPI, feature toggles,
 * supported video formats, a minimum screen size and asset file names. No member keeps or changes
 * state, so the object can be read any number of times in any order. It is the only profile shown
 * whose VerboseName is its short code, and the only one to set DefaultDPI.
 */
using CommonVersion = FrameWork.Versions.Base.CLR;
using FrameWork.Debug;
using Framework.Licensing.TELDEVEL;

namespace Framework.UI.Admin
{
   class TCSConfig : ProductConfig
   {
      public override string Name
      {
         get { return "TCS"; }
      }

      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_TCS; }
      }

      public override string VerboseName
      {
         get { return "TCS"; }
      }

      public override string GenericName
      {
         get { return "IxteZo"; }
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

      /// <summary>
      /// Local-only licensing is on here, as in TCMiniXConfig and TCVizionConfig, while the TCNow
      /// profiles leave this flag to ProductConfig.
      /// </summary>
      public override bool SelrotoLicensingLocalOnly
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// A default DPI of 150. No other profile shown overrides this value, so they all keep the
      /// ProductConfig value.
      /// </summary>
      public override int DefaultDPI
      {
         get
         {
            return 150;
         }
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

      /// <summary>
      /// Whitelist checking stays on, as in TCMiniXConfig and the ThreePlay classes, while the
      /// TCNow profiles turn it off.
      /// </summary>
      public override bool DisableWhitelist
      {
         get
         {
            return false;
         }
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
      /// Every listed format from 4K60 down to 720p24 is enabled, but progressive SD and NTSC-J are
      /// not.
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

      public override int MinimumResX
      {
         get { return 1600; }
      }

      public override int MinimumResY
      {
         get { return 1050; }
      }

      public override bool SupportsKvm
      {
         get { return true; }
      }

      /// <summary>
      /// Live text is off here, while TCMiniXConfig and TCVizionConfig turn it on.
      /// </summary>
      public override bool SupportLiveText
      {
         get { return false; }
      }

      /// <summary>
      /// Premium access is off, and this class sets no EnablePremiumAccessInLauncher override.
      /// TCNowMSWConfig and TCVizionConfig set that launcher flag to true while also returning
      /// false here.
      /// </summary>
      public override bool SupportsPremiumAccess
      {
         get
         {
            return false;
         }
      }

      public override string LauncherScriptPath
      {
         get { return "TCS.xml"; }
      }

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
