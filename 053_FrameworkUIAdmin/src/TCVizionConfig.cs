/*
 * Supplies the fixed ProductConfig answers for the TCVIZION product type. It is the only profile
 * shown that names license product codes, in a core list and an additional list. The other members
 * return literals for names, licensing, feature switches, supported formats, screen size, display
 * count and asset files. Both list getters build a new List on every read, so each caller gets its
 * own object and no state is shared between calls.
 */
using CommonVersion = FrameWork.Versions.Base.CLR;
using System.Collections.Generic;
using FrameWork.Debug;
using Framework.Licensing.TELDEVEL;

namespace Framework.UI.Admin
{
   class TCVizionConfig : ProductConfig
   {
      public override string Name
      {
         get { return "TCVIZION"; }
      }

      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_TCVIZION; }
      }

      public override string VerboseName
      {
         get { return "IxteZo Vizion"; }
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

      /// <summary>
      /// Local-only licensing is on, as for TCMiniXConfig and TCSConfig. Unlike those two, this
      /// profile sets no SupportLegacyRegistration override.
      /// </summary>
      public override bool SelrotoLicensingLocalOnly
      {
         get 
         {
            return true;
         }
      }

      /// <summary>
      /// A fresh single-element list is built on each get, so adding to or clearing the returned
      /// list cannot change what the next caller receives.
      /// </summary>
      public override List<TELDEVELProductCode> CoreProductCodes
      {
         get
         {
            return new List<TELDEVELProductCode>()
            {
                TELDEVELProductCode.eTELDEVELProducts_IxteZo_I
            };
         }
      }

      /// <summary>
      /// Also built afresh per call, with one entry that differs from the single entry in
      /// CoreProductCodes.
      /// </summary>
      public override List<TELDEVELProductCode> AdditionalProductCodes
      {
         get
         {
            return new List<TELDEVELProductCode>()
            {
                 TELDEVELProductCode.eTELDEVELProducts_IxteZoVizion_NDIRecorders
            };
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

      /// <summary>
      /// Neither progressive nor interlaced SD is supported. This is the only profile shown with
      /// both off, so the lowest format it reports is 720p24.
      /// </summary>
      public override bool SupportsProgressiveSd
      {
         get { return false; }
      }

      public override bool SupportsInterlacedSd
      {
         get { return false; }
      }

      public override bool SupportsNtscJ
      {
         get { return false; }
      }

      /// <summary>
      /// SupportsNtscO and SupportsVizAI are set only in this profile among those shown; NTSC-J
      /// stays off.
      /// </summary>
      public override bool SupportsNtscO
      {
         get { return true; }
      }

      public override bool SupportsVizAI
      {
         get { return true; }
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
      /// The minimum screen size is 1920 by 1080, the same as TCNowMSWConfig and larger than the
      /// 1600 by 1050 of the others.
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

      /// <summary>
      /// The HDR options and the codec-quality registry setting below are enabled only in this
      /// profile among those shown.
      /// </summary>
      public override bool SupportsHDROptions
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Live text is on, matching TCMiniXConfig; the TCNow profiles and TCSConfig turn it off.
      /// </summary>
      public override bool SupportLiveText
      {
         get { return true; }
      }

      /// <summary>
      /// Desktop app validation is on, as in TCNowMSWConfig.
      /// </summary>
      public override bool ValidateAppDesktopApps
      {
         get { return true; }
      }

      public override bool AllowNDICodecQualitySettingRegistry
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Up to four 4K displays, twice the limit in the IxteZo Mini X and TCNOWM_SW profiles.
      /// </summary>
      public override int Maximum4KDisplaysSupported
      {
         get { return 4; }
      }

      public override string LauncherScriptPath
      {
         get { return "TCVizion.xml"; }
      }

      /// <summary>
      /// Uses the generic splash, as TCNowMSWConfig does.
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
