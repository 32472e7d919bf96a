/*
 * Describes one product model to the admin UI by overriding ProductConfig with fixed answers:
 * identity strings and enum values, licensing switches, feature toggles, supported video formats,
 * display limits and resource paths. No getter reads state or input, so each call returns the same
 * constant and the class can be created and queried in any order. Anything not overridden here
 * takes whatever ProductConfig itself defines.
 */
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using System.Runtime.CompilerServices;

namespace Framework.UI.Admin
{
	internal class TC1EliteConfig : ProductConfig
	{
		/// <summary>
		/// The class name says Elite, but the values here, in ProductType and in LauncherScriptPath
		/// all use the Pro spelling, so search by these strings rather than by the class name.
		/// </summary>
		public override string Name
		{
			get
			{
				return "TC1PRO";
			}
		}

		public override ProductType ProductType
		{
			get
			{
				return ProductType.eTC1PRO;
			}
		}

		public override string VerboseName
		{
			get
			{
				return "IxteZo 1 Pro";
			}
		}

		public override string GenericName
		{
			get
			{
				return "IxteZo";
			}
		}

		public override ProductCategory Category
		{
			get
			{
				return ProductCategory.eIxteZo;
			}
		}

		/// <summary>
		/// All three licensing-related overrides that follow return true.
		/// </summary>
		public override bool SelrotoLicensing
		{
			get
			{
				return true;
			}
		}

		public override bool SupportLegacyRegistration
		{
			get
			{
				return true;
			}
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
			get
			{
				return true;
			}
		}

		public override bool UsesExportMedia
		{
			get
			{
				return true;
			}
		}

		public override bool UsesImportMedia
		{
			get
			{
				return true;
			}
		}

		public override bool UsesSocialMedia
		{
			get
			{
				return true;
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

		public override bool DisableWhitelist
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Format matrix: every 4K, 1440, 1080 and 720 rate listed here is enabled, interlaced SD
		/// is on, and progressive SD and NTSC-J are off.
		/// </summary>
		public override bool Supports4kp60
		{
			get
			{
				return true;
			}
		}

		public override bool Supports4kp30
		{
			get
			{
				return true;
			}
		}

		public override bool Supports1440_60p
		{
			get
			{
				return true;
			}
		}

		public override bool Supports1080_60p
		{
			get
			{
				return true;
			}
		}

		public override bool Supports1080_30p
		{
			get
			{
				return true;
			}
		}

		public override bool Supports1080_24p
		{
			get
			{
				return true;
			}
		}

		public override bool Supports720_30p
		{
			get
			{
				return true;
			}
		}

		public override bool Supports720_24p
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsProgressiveSd
		{
			get
			{
				return false;
			}
		}

		public override bool SupportsInterlacedSd
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsNtscJ
		{
			get
			{
				return false;
			}
		}

		public override bool RequiresNvidiaGpu
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// ProductID, UpdateVersion and UpdateLevel each return the literal "??", so int.Parse on
		/// any of them would throw a FormatException.
		/// </summary>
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
		/// The minimum screen size is 1920 by 1080, which is larger than the 1600 by 1050 used by
		/// the Flex, Mini and TC410 configurations in this namespace.
		/// </summary>
		public override int MinimumResX
		{
			get
			{
				return 1920;
			}
		}

		public override int MinimumResY
		{
			get
			{
				return 1080;
			}
		}

		public override bool SupportsKvm
		{
			get
			{
				return true;
			}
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

		/// <summary>
		/// EnablePremiumAccessInLauncher above returns true while this returns false; they are
		/// separate switches and have to be changed independently.
		/// </summary>
		public override bool SupportsPremiumAccess
		{
			get
			{
				return false;
			}
		}

		public override bool SupportLiveText
		{
			get
			{
				return true;
			}
		}

		public override bool ValidateAppDesktopApps
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// At most one 4K display, although both 4K formats above are enabled; TC2EliteConfig
		/// allows two.
		/// </summary>
		public override int Maximum4KDisplaysSupported
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// These relative paths are returned verbatim; the script name is specific to this model,
		/// while the splash and branding images are the same as in TC2EliteConfig.
		/// </summary>
		public override string LauncherScriptPath
		{
			get
			{
				return "TC1Pro.xml";
			}
		}

		public override string AppSplashPath
		{
			get
			{
				return "Images/GenericAppSplashScreen.bmp";
			}
		}

		public override string BrandingPath
		{
			get
			{
				return "Images/GenericZennoNiaLogo.PNG";
			}
		}
		/// <summary>
		/// The constructor is empty because the class has no fields, so every instance gives
		/// identical answers.
		/// </summary>
		public TC1EliteConfig()
		{
		}
	}
}
