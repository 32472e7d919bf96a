using System;
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
  #region TC2Cfg

  /// <summary>
  /// Configuration for the IxteZo Mini 4K release
  /// </summary>
  internal class TcMini4kConfig : ProductConfig
  {
    #region Public

    /// <summary>
    /// The shortened (code) name of this product.
    /// </summary>
    public override string Name
    {
      // The class is TcMini4kConfig even though the file is named TC410PlusConfig.cs; lookups use
      // the Name value below.
      get
      {
        return "TCMINI4K";
      }
    }

    /// <summary>
    /// Type of product for update retrieval
    /// </summary>
    public override ProductType ProductType
    {
      get
      {
        return ProductType.TC_Mini_4K;
      }
    }

    /// <summary>
    /// The full (display) name of this product.
    /// </summary>
    public override string VerboseName
    {
      get
      {
        // The display name leaves out "4K", so it does not tell this model apart from other Mini
        // configs.
        return "IxteZo Mini";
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
        return true;
      }
    }

    /// <summary>
    /// Set to true to allow this product to fall back to legacy registration if activation fails 
    /// (and there is a legacy code for this product)
    /// </summary>
    public override bool SupportLegacyRegistration
    {
      get
      {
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
        return false;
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
        // Interlaced modes are allowed, but the general 24p flag below is turned off even though
        // 1080@24 and 720@24 return true.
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
        return true;
      }
    }

    /// <summary>
    /// Whether or not this product defaults to 4KP30
    /// </summary>
    public override bool DefaultsTo4kp30
    {
      get
      {
        // New setups default to 4K p30.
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
        // Premium Access is enabled through an edit to the launcher XML rather than through
        // Presence Valid.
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
        // Only one 4K display is allowed.
        return 1;
      }
    }

    /// <summary>
    /// The path to the OEM launcher xml
    /// </summary>
    public override string LauncherScriptPath
    {
      get
      {
        return "TCMINI4K.xml";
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
        // The Mini4k theme is shared with TcMiniSConfig.
        return ProductConfig.Theme.Mini4k; 
      }
    }
    #endregion Public

    public override bool LaunchDhcpLite()
    {
      // a DHCPService registry value of "Disabled" blocks DHCP lite from launching
      try
      {
        // The key is opened read-only and is never disposed.
        Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\ZennoNia\");
        // A missing key or a DHCPService value other than "Disabled" (case is ignored) lets DHCP
        // lite launch.
        if (key != null)
          return !(key.GetValue("DHCPService", string.Empty) as string).Equals("Disabled", StringComparison.OrdinalIgnoreCase);
      }
      catch
      {
        // Any registry error counts as allowing the launch.
        return true;
      }

      return true;
    }
  }

  #endregion TC2Cfg
}
