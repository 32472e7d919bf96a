/*
 * Provides the fixed ProductConfig answers for the S1 Flex model. These cover identity, media and
 * session features, the full format range from 4K60 down to 720p24, a minimum screen of 1600 by
 * 1050, two 4K displays and its resource paths. No licensing switches are overridden here, so
 * licensing behaviour is whatever ProductConfig defines. Each getter returns a constant, and the
 * class holds no state.
 */
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using System.Runtime.CompilerServices;

namespace Framework.UI.Admin
{
	internal class TCFlexS1Config : ProductConfig
	{
		/// <summary>
		/// Name and ProductType are the only members that differ from TCFlexNoCSConfig. VerboseName
		/// has the same text in both, so the display name alone cannot tell the two apart.
		/// </summary>
		public override string Name
		{
			get
			{
				return "TCFLEXS1";
			}
		}

		public override ProductType ProductType
		{
			get
			{
				return ProductType.eTCFLEXS1;
			}
		}

		public override string VerboseName
		{
			get
			{
				return "IxteZo Flex";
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

		/// <summary>
		/// DisableWhitelist returns false in every Flex class.
		/// </summary>
		public override bool DisableWhitelist
		{
			get
			{
				return false;
			}
		}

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

		/// <summary>
		/// SD support: interlaced is on, progressive is off and NTSC-J is off.
		/// </summary>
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
		/// The version fields are the literal "??".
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

		public override bool SupportsKvm
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Launcher premium access is enabled, while SupportsPremiumAccess below is false.
		/// </summary>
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

		public override bool SupportLiveText
		{
			get
			{
				return true;
			}
		}

		public override int Maximum4KDisplaysSupported
		{
			get
			{
				return 2;
			}
		}

		/// <summary>
		/// This script file is shared with TCFlexNoCSConfig, whereas TCFlexS2Config uses its own
		/// TCFLEXS2.xml.
		/// </summary>
		public override string LauncherScriptPath
		{
			get
			{
				return "TCFlexS1.xml";
			}
		}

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
		/// There is no state to set up.
		/// </summary>
		public TCFlexS1Config()
		{
		}
	}
}
