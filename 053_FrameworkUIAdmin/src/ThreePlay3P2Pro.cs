/*
 * Gives the 3P2 Pro model its ThreePlayBaseConfig answers: a settable input count and constant
 * values for identity, category, features, formats, screen size and asset files. NumInputs is the
 * single piece of state, an instance field that starts at 8 and returns the last value set on that
 * object; every other member returns a literal. It is the only ThreePlay class shown that enables
 * dual quad link. Apart from its names, product type and launcher script, it otherwise matches
 * ThreePlay3P2.
 */
using CommonVersion = FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
   public class ThreePlay3P2Pro : ThreePlayBaseConfig
   {
      /// <summary>
      /// The same starting count as ThreePlay3P2. The field is not static, so changing it on one
      /// instance does not touch others.
      /// </summary>
      private int _numInputs = 8;

      public override int NumInputs
      {
         get { return _numInputs; }
         // Stores the given value without range checks.
         set { _numInputs = value; }
      }

      public override string Name
      {
         get { return "3P2PRO"; }
      }

      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_THREEPLAY3P2PRO; }
      }

      public override string VerboseName
      {
         // VerboseName is a longer display form than Name. GenericName is the family label shared
         // by all three ThreePlay classes.
         get { return "3Play 3P2 Pro"; }
      }

      public override string GenericName
      {
         get { return "3Play"; }
      }

      public override CommonVersion.ProductCategory Category
      {
         get { return CommonVersion.ProductCategory.eProductCategory_3P; }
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
            return false;
         }
      }

      /// <summary>
      /// 4K at 60p and 30p and 1440p60 are on, as in ThreePlay3P2; ThreePlay3P1 offers none of
      /// them.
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

      public override bool SupportsInterlacedSd
      {
         get { return true; }
      }

      public override bool SupportsProgressiveSd
      {
         get { return false; }
      }

      public override bool SupportsNtscJ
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
      /// The minimum screen size is 1600 by 1050, shared by all three ThreePlay classes.
      /// </summary>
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

      public override bool UsingNDIRecorder
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Dual quad link support is set only in this class.
      /// </summary>
      public override bool SupportsDualQuadLink
      {
         get { return true; }
      }

      public override bool SupportsSessionCleanup
      {
         get { return true; }
      }

      /// <summary>
      /// A launcher script specific to this model, separate from 3Play3P2.xml.
      /// </summary>
      public override string LauncherScriptPath
      {
         get { return "3Play3P2Pro.xml"; }
      }

      public override string AppSplashPath
      {
         get { return "Images/3PLAY_AppSplashScreen.bmp"; }
      }

      public override string BrandingPath
      {
         get { return "Images/3PLAY_Horizontal.PNG"; }
      }
   }
}
