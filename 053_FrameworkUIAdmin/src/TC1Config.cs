using System;
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;

namespace Framework.UI.Admin
{
  #region TC1Cfg

  /// <summary>
  /// Configuration for the TC1 release
  /// </summary>
  internal class TC1Config : ProductConfig
  {
    #region Public

    /// <summary>
    /// The shortened (code) name of this product.
    /// </summary>
    public override string Name
    {
      // TC1 is a hardware IxteZo with the full format range up to 4K p60, but no 4K displays
      // allowed.
      get
      {
        return "TC1";
      }
    }

    /// <summary>
    /// Type of product for update retrieval
    /// </summary>
    public override ProductType ProductType
    {
      get
      {
        // The type is HD rather than a TC1-specific value, so a lookup by ProductType.HD can
        // return this config or any later one with the same type.
        return ProductType.HD;
      }
    }

    /// <summary>
    /// The full (display) name of this product.
    /// </summary>
    public override string VerboseName
    {
      get
      {
        return "TC1";
      }
    }

    /// <summary>
    /// The generic (display) name of the product.
    /// </summary>
    public override string GenericName
    {
      get
      {
        return "TC1";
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
        // Licensing is handled locally, with a fallback to legacy registration.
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
        // Local-only mode turns off server mode and the bandwidth checks.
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
        // Interlaced SD is supported but progressive SD is not.
        return false;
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
        // This model requires an NVIDIA GPU.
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
        // The minimum screen size is 1920 x 1080, the highest floor among the configs shown.
        return 1920;
      }
    }

    /// <summary>
    /// The minimum resolution Y to support app usage
    /// </summary>
    public override int MinimumResY
    {
      get
      {
        return 1080;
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
        // Zero means no 4K display is allowed, which is not the same as -1, unlimited, even though
        // 4K formats are supported.
        return 0;
      }
    }

    /// <summary>
    /// The path to the OEM launcher xml
    /// </summary>
    public override string LauncherScriptPath
    {
      get
      {
        return "TC1.xml";
      }
    }

    /// <summary>
    /// Gets the app splash path.
    /// </summary>
    public override string AppSplashPath
    {
      get
      {
        // These are the generic splash and logo images, so the culture-specific splash is looked
        // up as "Images\GenericAppSplashScreen.<culture>.bmp".
        return "Images/GenericAppSplashScreen.bmp";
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

    #endregion Public
  }

  #endregion TC1Cfg
}
