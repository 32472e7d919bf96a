/*
 * Supplies the fixed product settings of another model in the same family as ProductConfig
 * overrides: names, licensing switches with TELDEVEL product codes, feature toggles, video
 * formats, display limits and resource paths. Every getter returns either a constant or a freshly
 * built list, so there is no shared state and no call order to respect. Compared with
 * TC1EliteConfig, the only value differences are the two product-code lists, a limit of two 4K
 * displays, and its own name, type and launcher script.
 */
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Framework.UI.Admin
{
	internal class TC2EliteConfig : ProductConfig
	{
		public override string Name
		{
			get
			{
				return "TC2ELITE";
			}
		}

		public override ProductType ProductType
		{
			get
			{
				return ProductType.eTC2ELITE;
			}
		}

		public override string VerboseName
		{
			get
			{
				return "IxteZo 2 Elite";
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

		public override bool SelrotoLicensing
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

		/// <summary>
		/// Builds a new one-element list on every read, so a caller that adds to or clears the
		/// result changes only its own copy. The core code is TcMiniS, which is the same value
		/// TcMiniSSubConfig lists as its core code.
		/// </summary>
		public override List<TELDEVELProductCode> CoreProductCodes
		{
			get
			{
				return new List<TELDEVELProductCode>
				{
					TELDEVELProductCode.TcMiniS
				};
			}
		}

		/// <summary>
		/// This also returns a new list on each read, holding the single TC2EliteBundle code. Two
		/// calls never return the same instance, so compare contents rather than references.
		/// </summary>
		public override List<TELDEVELProductCode> AdditionalProductCodes
		{
			get
			{
				return new List<TELDEVELProductCode>
				{
					TELDEVELProductCode.TC2EliteBundle
				};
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
		/// All eight resolution-and-rate flags from 4K down to 720p return true. SD support is
		/// limited to interlaced, with progressive SD and NTSC-J off.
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

		public override bool SupportLegacyRegistration
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// All three version strings are the literal "??"; in this set, only TC410PlusConfig
		/// returns digits for ProductID and UpdateVersion.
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
		/// The minimum screen size of 1920 by 1080 matches TC1EliteConfig.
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
		/// Premium access is reported as unsupported even though EnablePremiumAccessInLauncher
		/// returns true, so check both when changing either.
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
		/// Two 4K displays, one more than TC1EliteConfig.
		/// </summary>
		public override int Maximum4KDisplaysSupported
		{
			get
			{
				return 2;
			}
		}

		public override string LauncherScriptPath
		{
			get
			{
				return "TC2Elite.xml";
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
		/// Nothing to initialise, because every answer lives in a getter.
		/// </summary>
		public TC2EliteConfig()
		{
		}
	}
}
