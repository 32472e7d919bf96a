/*
 * Configures a compact model with no 4K or 1440p output, using constant ProductConfig overrides
 * for identity, licensing, features, formats and paths. It also adds one runtime check.
 * LaunchDhcpLite is the only member that reads outside state: it looks up a machine-wide registry
 * value and answers true unless that value says Disabled. The visual theme is the same Mini4k
 * theme that TcMiniSSubConfig uses.
 */
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using System;
using System.Runtime.CompilerServices;

namespace Framework.UI.Admin
{
	internal class TCMiniGoConfig : ProductConfig
	{
		public override string Name
		{
			get
			{
				return "TCMINIGO";
			}
		}

		public override ProductType ProductType
		{
			get
			{
				return ProductType.eTCMINIGO;
			}
		}

		public override string VerboseName
		{
			get
			{
				return "IxteZo Mini Go";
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
		/// 4K and 1440p are off, and DefaultsTo4kp30 and Maximum4KDisplaysSupported below agree
		/// with that by returning false and 0.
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
		/// Unlike the Elite, Flex and TC410 classes, progressive SD is on here, and
		/// SupportsInterlaced is also overridden to true.
		/// </summary>
		public override bool SupportsProgressiveSd
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsInterlacedSd
		{
			get
			{
				return true;
			}
		}

		public override bool SupportsInterlaced
		{
			get
			{
				return true;
			}
		}

		public override bool Supports24p
		{
			get
			{
				return false;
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

		public override bool DefaultsTo4kp30
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// The version strings are the literal "??".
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

		/// <summary>
		/// Launcher premium access is off here, unlike in the Elite and Flex models.
		/// </summary>
		public override bool EnablePremiumAccessInLauncher
		{
			get
			{
				return false;
			}
		}

		public override bool SupportsKvm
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
		/// Live text is off, while HEVC and KVM stay on.
		/// </summary>
		public override bool SupportLiveText
		{
			get
			{
				return false;
			}
		}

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
				return "TCMiniGo.xml";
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
		/// Uses the Mini4k theme, shared with TcMiniSSubConfig; the other classes in this group
		/// take VisualTheme from ProductConfig.
		/// </summary>
		public override ProductConfig.Theme VisualTheme
		{
			get
			{
				return ProductConfig.Theme.Mini4k;
			}
		}

		/// <summary>
		/// Returns whether DHCP lite should be launched, based on the DHCPService value under the
		/// LocalMachine software subkey opened below. A missing key, a missing value, a non-string
		/// value or any exception all lead to true, and only a string equal to Disabled in any
		/// letter case gives false. For example, "disabled" gives false and "Enabled" gives true. A
		/// DWORD 0 becomes null through the as cast, then "" through ??, and so gives true.
		/// </summary>
		public override bool LaunchDhcpLite()
		{
			try
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\");
				// OpenSubKey returns null when the key does not exist, and that case falls through
				// to the final return true.
				if (registryKey != null)
				{
					return !((registryKey.GetValue("DHCPService", string.Empty) as string) ?? "").Equals("Disabled", StringComparison.OrdinalIgnoreCase);
				}
			}
			catch
			{
				// Any failure to read the registry, such as a security exception, defaults to
				// launching.
				return true;
			}
			return true;
		}
		/// <summary>
		/// There are no fields, and the registry is read afresh on each LaunchDhcpLite call, so
		/// nothing is cached.
		/// </summary>
		public TCMiniGoConfig()
		{
		}
	}
}
