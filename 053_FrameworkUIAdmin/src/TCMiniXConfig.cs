/*
 * Describes one product profile by overriding ProductConfig members with fixed answers: identity
 * strings and enum values, licensing switches, feature toggles, the video formats offered, a
 * minimum screen size and the launcher, splash and branding file names. Every property getter
 * returns a constant, so an instance holds no state and its members can be read in any order.
 * LaunchDhcpLite is the one member that reads machine state. On each call it looks up a registry
 * value and answers true unless that value says the service is disabled.
 */
using System;
using FrameWork.Debug;
using FrameWork.Versions.Base.CLR;
using Microsoft.Win32;
using CommonVersion = FrameWork.Versions.Base.CLR;
using Framework.Licensing.TELDEVEL;

namespace Framework.UI.Admin
{
   class TCMiniXConfig : ProductConfig
   {
      public override string Name
      {
         get { return "TCMINIX"; }
      }

      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_TCMINIX; }
      }

      public override string VerboseName
      {
         get { return "IxteZo Mini X"; }
      }

      public override string GenericName
      {
         get { return "IxteZo"; }
      }

      /// <summary>
      /// ProductCategory is written here without the CommonVersion alias. It resolves through the
      /// plain using of the same CLR namespace, so both spellings name the same type.
      /// </summary>
      public override ProductCategory Category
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

      public override bool SelrotoLicensingLocalOnly
      {
         get 
         {
            return true;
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

      /// <summary>
      /// 4K is offered only at 30p in this profile. Supports4kp60 is false while Supports4kp30 and
      /// DefaultsTo4kp30 are true, and 1440p60 is off as well.
      /// </summary>
      public override bool Supports4kp60
      {
         get { return false; }
      }

      public override bool Supports4kp30
      {
         get { return true; }
      }

      public override bool Supports1440_60p
      {
         get { return false; }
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
      /// Supports24p is false even though Supports1080_24p and Supports720_24p are true. These are
      /// separate overrides, and none is derived from another.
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
      /// The minimum screen size is 1600 by 1050, smaller than the 1920 by 1080 that TCNowMSWConfig
      /// and TCVizionConfig require.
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
         get { return true; }
      }

      public override int Maximum4KDisplaysSupported
      {
         get { return 2; }
      }

      public override string LauncherScriptPath
      {
         get { return "TCMiniX.xml"; }
      }

      public override string AppSplashPath
      {
         get { return "Images/AppSplashScreen.bmp"; }
      }

      public override string BrandingPath
      {
         get { return "Images/GenericZennoNiaLogo.PNG"; }
      }

      public override Theme VisualTheme
      {
         get { return Theme.Mini4k; }
      }

      /// <summary>
      /// Returns false only when the DHCPService value under the opened LocalMachine subkey is a
      /// string equal to "Disabled" in any letter case, such as "disabled" or "DISABLED". A missing
      /// key, a missing value or any other text gives true.
      /// </summary>
      public override bool LaunchDhcpLite()
      {
         try {
            RegistryKey mKey = Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\");
            if (mKey != null)
            {
               // When the value is absent, the string.Empty default keeps test non-null, so the
               // comparison is false and the method returns true. A value of another registry
               // type, such as a DWORD, makes the as cast yield null; Equals then throws, and the
               // handler below returns true.
               string test = mKey.GetValue("DHCPService", string.Empty) as string;
               return !test.Equals("Disabled", StringComparison.OrdinalIgnoreCase);
            }
            return true;
         }
         catch { }
         // Reached only after an exception, such as a failed registry read. The answer matches the
         // one for a missing key, so a read failure leaves the service enabled.
         return true;
      } 
   }
}
