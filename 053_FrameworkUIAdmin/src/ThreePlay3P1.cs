/*
 * Sets up the 3P1 model as a ThreePlayBaseConfig: an input count the caller can change, plus fixed
 * answers for names, category, feature switches, supported formats, screen size and asset files.
 * NumInputs is the only member with state. It starts at 4 and returns whatever value was last
 * assigned on that instance, while every other member returns a literal. Of the three ThreePlay
 * classes, this one offers the narrowest format range, topping out at 1080p60.
 */
using CommonVersion = FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
   public class ThreePlay3P1 : ThreePlayBaseConfig
   {
      /// <summary>
      /// Per-instance input count, starting at 4; ThreePlay3P2 and ThreePlay3P2Pro start at 8.
      /// </summary>
      private int _numInputs = 4;

      public override int NumInputs
      {
         get { return _numInputs; }
         // The setter stores the value with no range check, so zero or a negative count is kept as
         // given and returned by the getter.
         set { _numInputs = value; }
      }

      public override string Name
      {
         get { return "3P1"; }
      }

      public override CommonVersion.ProductType ProductType
      {
         get { return CommonVersion.ProductType.eProductType_THREEPLAY3P1; }
      }

      public override string VerboseName
      {
         get { return "3Play 3P1"; }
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

      /// <summary>
      /// False here, while ThreePlay3P2 and ThreePlay3P2Pro return true.
      /// </summary>
      public override bool RequiresLatestSessionType
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// The animation store creator is off in all three ThreePlay classes, while every TC profile
      /// shown turns it on.
      /// </summary>
      public override bool UsesAnimationStoreCreator
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// No 4K or 1440p60 here, while both ThreePlay3P2 classes enable them.
      /// </summary>
      public override bool Supports4kp60
      {
         get { return false; }
      }

      public override bool Supports4kp30
      {
         get { return false; }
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

      public override bool SupportsInterlacedSd
      {
         get { return true; }
      }

      public override bool SupportsProgressiveSd
      {
         get { return false; }
      }

      /// <summary>
      /// Supports NTSC-J, which the IxteZo profiles do not.
      /// </summary>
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
      /// True in all three ThreePlay classes.
      /// </summary>
      public override bool UsingNDIRecorder
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Points at 3Play.xml, while the two 3P2 classes use their own script files. This class also
      /// leaves SupportsSessionCleanup to the base class.
      /// </summary>
      public override string LauncherScriptPath
      {
         get { return "3Play.xml"; }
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
