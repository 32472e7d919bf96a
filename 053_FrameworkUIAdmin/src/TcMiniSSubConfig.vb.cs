/*
 * Configures the Mini S variant named TCMINIS_SUB_SW through ProductConfig overrides, with the
 * widest set of switches in this group. These include licensing with deactivation allowed, core
 * and additional TELDEVEL product codes, full 4K support defaulting to 4K30, RequiresNvidiaGpu set
 * to false, a list of virtual-machine types and the Mini4k theme. Values are constants or new
 * lists built on each read. The exception is LaunchDhcpLite, which reads the registry at call time
 * exactly as TCMiniGoConfig does.
 */
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Framework.UI.Admin
{
	internal class TcMiniSSubConfig : ProductConfig
	{
		public override string Name
		{
			get
			{
				return "TCMINIS_SUB_SW";
			}
		}
        
		public override ProductType ProductType
		{
			get
			{
				return ProductType.eTCMINISSUB;
			}
		}

		public override string VerboseName
		{
			get
			{
				return "IxteZo Mini S";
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

		/// <summary>
		/// Among these configurations, only this class overrides UseSelrotoTestEnvironment (false)
		/// and SelrotoLicensingAllowDeactivation (true).
		/// </summary>
		public override bool UseSelrotoTestEnvironment
		{
			get
			{
				return false;
			}
		}

		public override bool SelrotoLicensingAllowDeactivation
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
		/// The same TcMiniS core code as TC2EliteConfig, returned in a new list on each read.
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
		/// The additional code is TcMiniSSub; because a fresh list is built each time, callers can
		/// modify the result without affecting later reads.
		/// </summary>
		public override List<TELDEVELProductCode> AdditionalProductCodes
		{
			get
			{
				return new List<TELDEVELProductCode>
				{
					TELDEVELProductCode.TcMiniSSub
				};
			}
		}

		/// <summary>
		/// ShowWatermarkWhenUnregistered is overridden only in this class, and it returns false.
		/// </summary>
		public override bool ShowWatermarkWhenUnregistered
		{
			get
			{
				return false;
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

		/// <summary>
		/// DisableWhitelist returns true, making this the only configuration in this group that
		/// does so.
		/// </summary>
		public override bool DisableWhitelist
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
		/// Progressive and interlaced SD are both on, while Supports24p is false and NTSC-J is off.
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

		/// <summary>
		/// RequiresNvidiaGpu is false, unlike every other configuration shown, and DefaultsTo4kp30
		/// below is true where TCMiniGoConfig has false.
		/// </summary>
		public override bool RequiresNvidiaGpu
		{
			get
			{
				return false;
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

		public override bool EnablePremiumAccessInLauncher
		{
			get
			{
				return true;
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
		/// AllowsSessionsOnSystemDrive is overridden only in this class.
		/// </summary>
		public override bool AllowsSessionsOnSystemDrive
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
		/// One 4K display, even though both 4K formats are on.
		/// </summary>
		public override int Maximum4KDisplaysSupported
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// Live text is off, as in TCMiniGoConfig.
		/// </summary>
		public override bool SupportLiveText
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Returns a new list of five VMSoftwareType entries on each read, in initializer order.
		/// List does not filter duplicates, so add each type only once.
		/// </summary>
		public override List<VMSoftwareType> VirtualMachineBlacklist
		{
			get
			{
				return new List<VMSoftwareType>
				{
					VMSoftwareType.HyperV,
					VMSoftwareType.VMwarePlayer,
					VMSoftwareType.VMwareWorkstation,
					VMSoftwareType.VirtualBox,
					VMSoftwareType.Xen
				};
			}
		}

		public override string LauncherScriptPath
		{
			get
			{
				return "TCMiniS_Sub_SW.xml";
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

		public override ProductConfig.Theme VisualTheme
		{
			get
			{
				return ProductConfig.Theme.Mini4k;
			}
		}

		/// <summary>
		/// Uses the same logic as TCMiniGoConfig.LaunchDhcpLite: it returns true unless DHCPService
		/// under the LocalMachine subkey is a string equal to Disabled, ignoring case. A missing
		/// key, a non-string value or an exception all yield true. To keep the two models aligned,
		/// change both classes together.
		/// </summary>
		public override bool LaunchDhcpLite()
		{
			try
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\ZennoNia\\");
				if (registryKey != null)
				{
					// The as cast turns a non-string value into null and ?? turns that into "", so
					// only an actual string can produce false. For example, "DISABLED" gives false
					// and "Off" gives true.
					return !((registryKey.GetValue("DHCPService", string.Empty) as string) ?? "").Equals("Disabled", StringComparison.OrdinalIgnoreCase);
				}
			}
			catch
			{
				// Read failures fall back to true.
				return true;
			}
			return true;
		}
		/// <summary>
		/// There are no fields, so every instance behaves the same.
		/// </summary>
		public TcMiniSSubConfig()
		{
		}
	}
}
