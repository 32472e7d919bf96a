namespace Framework.UI.Admin
{
  #region NdiXd400Cfg

  /// <summary>
  /// Configuration for the NDIXD400 release
  /// </summary>
  internal class NDIXD400Config : ProductConfig
  {
    #region Public

    /// <summary>
    /// The shortened (code) name of this product.
    /// </summary>
    public override string Name
    {
      // NDIXD400Config is an NDI-category model that supports interlaced SD and no other format
      // flag, and imports but does not export media.
      get
      {
        // GetProductConfig(string) compares this value against the requested name without regard
        // to case, so it has to be unique across every config listed in GenerateProductConfigs.
        return "NDIXD400";
      }
    }

    /// <summary>
    /// Type of product for update retrieval
    /// </summary>
    public override FrameWork.Versions.Base.CLR.ProductType ProductType
    {
      get
      {
        // GetProductConfig(ProductType) keeps the last config in the list whose type matches, so a
        // second config with this type listed after it would be returned in its place.
        return FrameWork.Versions.Base.CLR.ProductType.NDIXD400;
      }
    }

    /// <summary>
    /// The full (display) name of this product.
    /// </summary>
    public override string VerboseName
    {
      get
      {
        // The display name differs from the code name and from GenericName, so screens that need a
        // fixed code must read Name rather than this value.
        return "NDI ZennoNia Connect PRO";
      }
    }

    /// <summary>
    /// The generic (display) name of the product.
    /// </summary>
    public override string GenericName
    {
      get
      {
        // The trailing space is part of the value, and ProductName can return it as is when no
        // other source gives a name.
        return "ZennoNia Connect ";
      }
    }

    /// <summary>
    /// The category of this product (IxteZo, 3Play, or Sniper).
    /// </summary>
    public override FrameWork.Versions.Base.CLR.ProductCategory Category
    {
      get
      {
        // This model sets its category to NDI rather than to one of the three families the summary
        // mentions.
        return FrameWork.Versions.Base.CLR.ProductCategory.NDI;
      }
    }

    /// <summary>
    /// Whether or not this product uses the Timecode Panel
    /// </summary>
    public override bool UsesTimecodePanel
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product uses the ExportMedia 
    /// </summary>
    public override bool UsesExportMedia
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product uses the ImportMedia 
    /// </summary>
    public override bool UsesImportMedia
    {
      get
      {
        // Import is enabled while export, the timecode panel and social media are all off.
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
        return false;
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
        // False leaves the browser extension and download site whitelist in effect.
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
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product uses UsesAnimationStoreCreator 
    /// </summary>
    public override bool UsesAnimationStoreCreator
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 4K p60
    /// </summary>
    public override bool Supports4kp60
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 4K p30
    /// </summary>
    public override bool Supports4kp30
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1440@60
    /// </summary>
    public override bool Supports1440_60p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1080@60
    /// </summary>
    public override bool Supports1080_60p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1080@30
    /// </summary>
    public override bool Supports1080_30p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 1080@24
    /// </summary>
    public override bool Supports1080_24p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 720@30
    /// </summary>
    public override bool Supports720_30p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports 720@24
    /// </summary>
    public override bool Supports720_24p
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether or not this product supports SD progressive
    /// </summary>
    public override bool SupportsProgressiveSd
    {
      get
      {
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
        // Interlaced SD is the only video format this config enables, and every HD and 4K flag
        // returns false.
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
        return false;
      }
    }

    /// <summary>
    /// The ProductID for this product
    /// </summary>
    public override string ProductID
    {
      get
      {
        // ProductID and UpdateVersion use "XX" here, while the other shown configs use "??".
        return "XX";
      }
    }

    /// <summary>
    /// The update version for this product
    /// </summary>
    public override string UpdateVersion
    {
      get
      {
        return "XX";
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
        // 1600 x 1050 is the smallest screen the app is meant to run on, lower than the 1920 x
        // 1080 that TC1 requires.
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
    /// Does the product have a KVM port 
    /// </summary>
    public override bool SupportsKvm
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// The path to the OEM launcher xml
    /// </summary>
    public override string LauncherScriptPath
    {
      get
      {
        // This launcher file name is a bare file name with no folder part.
        return "TeldeFen.xml";
      }
    }

    /// <summary>
    /// Gets the app splash path.
    /// </summary>
    public override string AppSplashPath
    {
      get
      {
        // Both image paths are empty, so AppSplashPathForThisCulture must not be read for this
        // model, because its path arithmetic assumes a real file path.
        return string.Empty;
      }
    }

    /// <summary>
    /// Gets the branding logo path.
    /// </summary>
    public override string BrandingPath
    {
      get
      {
        return string.Empty;
      }
    }

    #endregion Public
  }

  #endregion NdiXd400Cfg     
}
