/*
 * Defines a model of the family through ProductConfig overrides that turn off every 4K and 1440p
 * format, allow no 4K displays and lower the minimum screen size. It keeps the licensing switches
 * and media features of the TC1 and TC2 configurations. It is the only configuration here whose
 * ProductID and UpdateVersion hold digits. All values are constants, so instances carry no state.
 */
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using System.Runtime.CompilerServices;

namespace Framework.UI.Admin
{
	internal class TC410PlusConfig : ProductConfig
	{
		public override string Name
		{
			get
			{
				return "TC410PLUS";
			}
		}

		public override ProductType ProductType
		{
			get
			{
				return ProductType.eTC410PLUS;
			}
		}

		public override string VerboseName
		{
			get
			{
				return "IxteZo TC410 Plus";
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
		/// The 4K and 1440p flags are all false, which agrees with a Maximum4KDisplaysSupported of
		/// 0 further down; change them together so the format list and the display count stay
		/// consistent.
		/// </summary>
		public override bool Supports4kp60
		{
			get
			{
				return false;
			}
		}

		public override bool Supports4kp30
		{
			get
			{
				return false;
			}
		}

		public override bool Supports1440_60p
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Every format from 1080p60 down to 720p24 is on.
		/// </summary>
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
		/// ProductID "66" and UpdateVersion "87" are digit strings held as string rather than int,
		/// while UpdateLevel is still the literal "??".
		/// </summary>
		public override string ProductID
		{
			get
			{
				return "66";
			}
		}

		public override string UpdateVersion
		{
			get
			{
				return "87";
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
		/// The minimum screen size is 1600 by 1050.
		/// </summary>
		public override int MinimumResX
		{
			get
			{
				return 1600;
			}
		}

		public override int MinimumResY
		{
			get
			{
				return 1050;
			}
		}

		/// <summary>
		/// Unlike the Elite and Flex classes, this one does not override premium access, HEVC or
		/// live text, so for those it gets ProductConfig's own definitions.
		/// </summary>
		public override bool SupportsKvm
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Zero 4K displays, which is consistent with the 4K formats being off.
		/// </summary>
		public override int Maximum4KDisplaysSupported
		{
			get
			{
				return 0;
			}
		}

		public override string LauncherScriptPath
		{
			get
			{
				return "TC410PLUS.xml";
			}
		}

		/// <summary>
		/// Uses AppSplashScreen.bmp rather than the generic splash used by the two Elite classes;
		/// the branding image is the same as theirs.
		/// </summary>
		public override string AppSplashPath
		{
			get
			{
				return "Images/AppSplashScreen.bmp";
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
		/// There are no fields to set up.
		/// </summary>
		public TC410PlusConfig()
		{
		}
	}
}
