using System.Collections.Generic;
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using System;

namespace Framework.UI.Admin
{
  #region TC - Mini - S Cfg

  /// <summary>
  /// Configuration for the IxteZo Mini S release
  /// </summary>
  internal class TcMiniSConfig : ProductConfig
  {
    #region Public

    /// <summary>
    /// The shortened (code) name of this product.
    /// </summary>
    public override string Name
    {
      // The "_SW" suffix in the name means the lookup finds this config once GetProductConfig adds
      // the software-only suffix.
      get
      {
        return "TCMINIS_SW";
      }
    }

    /// <summary>
    /// Type of product for update retrieval
    /// </summary>
    public override ProductType ProductType
    {
      get
      {
        return ProductType.TCMINIS_SW;
      }
    }

    /// <summary>
    /// The full (display) name of this product.
    /// </summary>
    public override string VerboseName
    {
      get
      {
        return "IxteZo Mini S";
      }
    }

    /// <summary>
    /// The generic (display) name of the product.
    /// </summary>
    public override string GenericName
    {
      get
      {
        return "IxteZo";
      }
    }

    /// <summary>
    /// The category of this product (IxteZo, 3Play, or Sniper).
    /// </summary>
    public override ProductCategory Category
    {
      get
      {
        return ProductCategory.IxteZo;
      }
    }

    /// <summary>
    /// Determine if this product is licensed by Selroto (turn on to enable licensing changes)
    /// </summary>
    public override bool SelrotoLicensing
    {
      get
      {
        // Licensing is local only, and Premium features can be turned on and off.
        return true;
      }
    }

    /// <summary>
    /// Determine if this product should use Selroto's test environment
    /// </summary>
    public override bool UseSelrotoTestEnvironment
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Allows Premium features to be enabled/disabled
    /// </summary>
    public override bool SelrotoLicensingAllowDeactivation
    {
      get
      {
        // Deactivation is allowed, unlike TC1 and the Mini 4K.
        return true;
      }
    }

    /// <summary>
    /// Disable the server hosts (all server mode & bandwidth checks)
    /// </summary>
    public override bool SelrotoLicensingLocalOnly
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Core Product Codes
    /// </summary>
    public override List<TELDEVELProductCode> CoreProductCodes
    {
      get
      {
        // The core licence code is the Mini S code, and the one-N-one code is added on top.
        return new List<TELDEVELProductCode>
        {
          TELDEVELProductCode.TC_MiniS
        };
      }
    }


    /// <summary>
    /// Additional Product Codes
    /// </summary>
    public override List<TELDEVELProductCode> AdditionalProductCodes
    {
      get
      {
        return new List<TELDEVELProductCode>
        {
          TELDEVELProductCode.ONE_N_ONE
        };
      }
    }


    /// <summary>
    /// Should we show the watermark anywhere when unregistered
    /// </summary>
    public override bool ShowWatermarkWhenUnregistered
    {
      get
      {
        // No watermark is shown even when the product is unregistered.
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product uses the Timecode Panel
    /// </summary>
    public override bool UsesTimecodePanel
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product uses the ExportMedia 
    /// </summary>
    public override bool UsesExportMedia
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product uses the ImportMedia 
    /// </summary>
    public override bool UsesImportMedia
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product uses the Social Media 
    /// </summary>
    public override bool UsesSocialMedia
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product uses a whitelist for browser 
    /// extensions and download sites 
    /// </summary>
    public override bool DisableWhitelist
    {
      get
      {
        // True disables the browser whitelist, unlike the hardware models.
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product uses 4.1 session type
    /// </summary>
    public override bool RequiresLatestSessionType
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product uses UsesAnimationStoreCreator 
    /// </summary>
    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 4K p60
    /// </summary>
    public override bool Supports4kp60
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 4K p30
    /// </summary>
    public override bool Supports4kp30
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1440@60
    /// </summary>
    public override bool Supports1440_60p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1080@60
    /// </summary>
    public override bool Supports1080_60p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1080@30
    /// </summary>
    public override bool Supports1080_30p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1080@24
    /// </summary>
    public override bool Supports1080_24p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 720@30
    /// </summary>
    public override bool Supports720_30p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 720@24
    /// </summary>
    public override bool Supports720_24p
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports SD progressive
    /// </summary>
    public override bool SupportsProgressiveSd
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports SD interlaced
    /// </summary>
    public override bool SupportsInterlacedSd
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports interlaced
    /// </summary>
    public override bool SupportsInterlaced
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product supports 24p
    /// </summary>
    public override bool Supports24p
    {
      get
      {
        // As on the Mini 4K, 24p is turned off while the 1080@24 and 720@24 flags return true.
        return false;
      }
    }
    /// <summary>
    /// Whether or not this model supports NTSC-J (29.97DF)
    /// </summary>
    public override bool SupportsNtscJ
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product requires an NVIDIA GPU
    /// </summary>
    public override bool RequiresNvidiaGpu
    {
      get
      {
        // Unlike the hardware Minis, this model does not require an NVIDIA GPU.
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product defaults to 4KP30
    /// </summary>
    public override bool DefaultsTo4kp30
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// The ProductID for this product
    /// </summary>
    public override string ProductID
    {
      get
      {
        return "??";
      }
    }

    /// <summary>
    /// The update version for this product
    /// </summary>
    public override string UpdateVersion
    {
      get
      {
        return "??";
      }
    }

    /// <summary>
    /// The update level of the build
    /// </summary>
    public override string UpdateLevel
    {
      get
      {
        return "??";
      }
    }

    /// <summary>
    /// The minimum resolution X to support app usage
    /// </summary>
    public override int MinimumResX
    {
      get
      {
        return 1600;
      }
    }

    /// <summary>
    /// The minimum resolution Y to support app usage
    /// </summary>
    public override int MinimumResY
    {
      get
      {
        return 1050;
      }
    }

    /// <summary>
    /// Determines if a product demands an XML edit to enable Premium Access
    /// </summary>
    public override bool EnablePremiumAccessInLauncher
    {
      get
      {
        return true;
      }
    }
    /// <summary>
    /// Does the product have a KVM port 
    /// </summary>
    public override bool SupportsKvm
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Does the product support HEVC for Clip-On
    /// </summary>
    public override bool SupportsHevc
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// How many different 4k displays can be supported.
    /// -1 = Unlimited.
    /// </summary>
    public override int Maximum4KDisplaysSupported
    {
      get
      {
        return 1;
      }
    }

    /// <summary>
    /// Determine if this product allows sessions on the system drive. This boolean
    /// can also be used as a flag to determine if this is a software only product.
    /// </summary>
    public override bool AllowsSessionsOnSystemDrive
    {
      get
      {
        // This also marks the product as software-only for code that reads the flag that way.
        return true;
      }
    }


    public override bool SupportLiveText
    {
      get
      {
        // LiveText captioning is off for this model, while the base class turns it on.
        return false;
      }
    }

    /// <summary>
    /// If this product is not allowed to run in a VM, add the corresponding
    /// VMSoftwareType(s) to this property, and call the 
    /// Software.CheckVirtualMachineBlacklist at an appropriate juncture.
    /// </summary>
    public override List<VMSoftwareType> VirtualMachineBlacklist
    {
      get
      {
        // A new list is built on every read, and it only takes effect where
        // Software.CheckVirtualMachineBlacklist is called.
        return new List<VMSoftwareType>
        {
          VMSoftwareType.VMWare,
          VMSoftwareType.VirtualBox,
          VMSoftwareType.VirtualPC,
          VMSoftwareType.VirtualServer,
          VMSoftwareType.Parallels
        };
      }
    }

    /// <summary>
    /// The path to the OEM launcher xml
    /// </summary>
    public override string LauncherScriptPath
    {
      get
      {
        // The launcher file name is mixed-case, unlike the Name value, so any match on the file
        // system has to use this exact spelling.
        return "TCMiniS_SW.xml";
      }
    }

    /// <summary>
    /// Gets the app splash path.
    /// </summary>
    public override string AppSplashPath
    {
      get
      {
        return "Images/AppSplashScreen.bmp";
      }
    }

    /// <summary>
    /// Gets the branding logo path.
    /// </summary>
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

    #endregion Public

    public override bool LaunchDhcpLite()
    {
      // a DHCPService registry value of "Disabled" blocks DHCP lite from launching
      try
      {
        // This is the same DHCPService check as the Mini 4K's: only a value of "Disabled" blocks
        // the launch, and any error allows it.
        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\");
        if (key != null)
          return !(key.GetValue("DHCPService", string.Empty) as string).Equals("Disabled", StringComparison.OrdinalIgnoreCase);
      }
      catch
      {
        return true;
      }

      return true;
    }
  }

  #endregion TC - Mini - S Cfg
}
