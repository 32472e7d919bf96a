using System;
using System.Collections.Generic;
using System.IO;
using Framework.Licensing.TELDEVEL;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;

namespace Framework.UI.Admin
{
  #region ProductConfig

  /// <summary>
  /// Contains information common to all products as well as contracts that each must implement.
  /// </summary>
  public abstract class ProductConfig
  {
    #region Public

    #region Required

    /// <summary>
    /// The shortened (code) name of this product.
    /// </summary>
    public abstract string Name { get; }

    /// <summary>
    /// Type of product for update retrieval
    /// </summary>
    public abstract ProductType ProductType { get; }

    /// <summary>
    /// The full (display) name of this product.
    /// </summary>
    public abstract string VerboseName { get; }

    /// <summary>
    /// The generic (display) name of the product.
    /// </summary>
    public abstract string GenericName { get; }

    /// <summary>
    /// The category of this product (IxteZo, 3Play, or Sniper).
    /// </summary>
    public abstract ProductCategory Category { get; }

    /// <summary>
    /// Whether or not this product uses the Timecode Panel
    /// </summary>
    public abstract bool UsesTimecodePanel { get; }

    /// <summary>
    /// Whether or not this product uses the ExportMedia 
    /// </summary>
    public abstract bool UsesExportMedia { get; }

    /// <summary>
    /// Whether or not this product uses the ImportMedia 
    /// </summary>
    public abstract bool UsesImportMedia { get; }

    /// <summary>
    /// Whether or not this product uses the Social Media 
    /// </summary>
    public abstract bool UsesSocialMedia { get; }

    /// <summary>
    /// Whether or not this product uses a whitelist for browser 
    /// extensions and download sites 
    /// </summary>
    public abstract bool DisableWhitelist { get; }

    /// <summary>
    /// Whether or not this product uses 4.1 session type
    /// </summary>
    public abstract bool RequiresLatestSessionType { get; }

    /// <summary>
    /// Whether or not this product uses UsesAnimationStoreCreator 
    /// </summary>
    public abstract bool UsesAnimationStoreCreator { get; }

    /// <summary>
    /// Whether or not this product supports 4K p60
    /// </summary>
    public abstract bool Supports4kp60 { get; }

    /// <summary>
    /// Whether or not this product supports 4K p30
    /// </summary>
    public abstract bool Supports4kp30 { get; }

    /// <summary>
    /// Whether or not this product supports 1440@60
    /// </summary>
    public abstract bool Supports1440_60p { get; }

    /// <summary>
    /// Whether or not this product supports 1080@60
    /// </summary>
    public abstract bool Supports1080_60p { get; }

    /// <summary>
    /// Whether or not this product supports 1080@30
    /// </summary>
    public abstract bool Supports1080_30p { get; }

    /// <summary>
    /// Whether or not this product supports 1080@24
    /// </summary>
    public abstract bool Supports1080_24p { get; }

    /// <summary>
    /// Whether or not this product supports 720@30
    /// </summary>
    public abstract bool Supports720_30p { get; }

    /// <summary>
    /// Whether or not this product supports 720@24
    /// </summary>
    public abstract bool Supports720_24p { get; }

    /// <summary>
    /// Whether or not this product supports SD progressive
    /// </summary>
    public abstract bool SupportsProgressiveSd { get; }

    /// <summary>
    /// Whether or not this product supports SD interlaced
    /// </summary>
    public abstract bool SupportsInterlacedSd { get; }

    /// <summary>
    /// Whether or not this model supports NTSC-J (29.97DF)
    /// </summary>
    public abstract bool SupportsNtscJ { get; }

    /// <summary>
    /// Whether or not this product requires an NVIDIA GPU
    /// </summary>
    public abstract bool RequiresNvidiaGpu { get; }

    /// <summary>
    /// The ProductID for this product
    /// </summary>
    public abstract string ProductID { get; }

    /// <summary>
    /// The update version for this product
    /// </summary>
    public abstract string UpdateVersion { get; }

    /// <summary>
    /// The update level of the build
    /// </summary>
    public abstract string UpdateLevel { get; }

    /// <summary>
    /// The minimum resolution X to support app usage
    /// </summary>
    public abstract int MinimumResX { get; }

    /// <summary>
    /// The minimum resolution Y to support app usage
    /// </summary>
    public abstract int MinimumResY { get; }

    /// <summary>
    /// Does the product have a KVM port 
    /// </summary>
    public abstract bool SupportsKvm { get; }

    /// <summary>
    /// The path to the OEM launcher xml
    /// </summary>
    public abstract string LauncherScriptPath { get; }

    /// <summary>
    /// Gets the app splash path.
    /// </summary>
    public abstract string AppSplashPath { get; }

    /// <summary>
    /// Gets the branding logo path.
    /// </summary>
    public abstract string BrandingPath { get; }

    #endregion Required

    #region Optional

    /// <summary>
    /// Gets the default DPI setting for the product.
    /// </summary>
    public virtual int DefaultDPI
    {
      // -1 is the default and means the product sets no DPI of its own.
      get { return -1; }
    }

    /// <summary>
    /// Does the product support Viz AI
    /// </summary>
    public virtual bool SupportsVizAI
    {
      get { return false; }
    }

    /// <summary>
    /// [Hardware products only]Whether or not this product defaults to 4KP30
    /// </summary>
    public virtual bool DefaultsTo4kp30
    {
      get { return false; }
    }

    /// <summary>
    /// Whether or not this product supports interlaced modes
    /// </summary>
    public virtual bool SupportsInterlaced
    {
      // The base class allows interlaced modes and 24p by default, so a model that does not
      // support them has to override these properties.
      get { return true; }
    }

    /// <summary>
    /// Whether or not this product supports 24p
    /// </summary>
    public virtual bool Supports24p
    {
      get { return true; }
    }

    /// <summary>
    /// Determines if a product demands an XML edit to enable Premium Access 
    /// (as opposed to Presence Valid)
    /// </summary>
    public virtual bool EnablePremiumAccessInLauncher
    {
      get { return false; }
    }

    /// <summary>
    /// Determine if this product allows sessions on the system drive. This boolean
    /// can also be used as a flag to determine if this is a software only product.
    /// </summary>
    public virtual bool AllowsSessionsOnSystemDrive
    {
      // The name suggests a system-drive rule, but TcMiniSConfig also turns this on as its
      // software-only flag, so changing it in one place can affect both meanings.
      get { return false; }
    }

    /// <summary>
    /// Determine if this product uses an Matrox SDI card.
    /// </summary>
    public virtual bool UsingMatroxSdiCard
    {
      get { return false; }
    }

    /// <summary>
    /// Is this product software only
    /// </summary>
    public virtual bool IsSoftwareOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Should we show the watermark anywhere when unregistered
    /// </summary>
    public virtual bool ShowWatermarkWhenUnregistered
    {
      // The watermark is shown by default, and only configs that override this property hide it.
      get { return true; }
    }

    /// <summary>
    /// Set to true if you want to support LiveText Captioning
    /// </summary>
    public virtual bool SupportLiveText
    {
      get { return true; }
    }

    /// <summary>
    /// Whether or not to show the store in the Launcher
    /// </summary>
    public virtual bool ShowZennoNiaStore
    {
      get { return true; }
    }

    /// <summary>
    /// Whether or not to show the License Agreement Button
    /// </summary>
    public virtual bool ShowLicenseAgreement
    {
      get { return true; }
    }

    /// <summary>
    /// Whether or not to show the Automation Guide under help
    /// </summary>
    public virtual bool ShowAutomationGuide
    {
      get { return false; }
    }

    /// <summary>
    /// Whether or not the Verdi Config tool can run, or if it's possible to run it at all
    /// </summary>
    public virtual bool CanRunVerdiConfigTool
    {
      get { return false; }
    }

    /// <summary>
    /// Does the product support HEVC for Clip-On
    /// </summary>
    public virtual bool SupportsHevc
    {
      get { return false; }
    }

    /// <summary>
    /// For those legacy products grandfathered into Premium Access
    /// </summary>
    public virtual bool SupportsPremiumAccess
    {
      get { return true; }
    }

    /// <summary>
    /// For the desktop apps (post-spyware controversy) to validate the app(s) in the Desktop folder
    /// </summary>
    public virtual bool ValidateAppDesktopApps
    {
      get { return false; }
    }

    /// <summary>
    /// Whether this product consumes the sessions in the Trash
    /// </summary>
    public virtual bool SupportsSessionCleanup
    {
      get { return false; }
    }

    /// <summary>
    /// How many different 4k displays can be supported.
    /// -1 = Unlimited.
    /// </summary>
    public virtual int Maximum4KDisplaysSupported
    {
      // -1 means unlimited, and 0 means no 4K display at all, which is the value TC1Config
      // returns.
      get { return -1; }
    }

    /// <summary>
    /// Whether or not this model supports NTSC-O (23.98)
    /// </summary>
    public virtual bool SupportsNtscO
    {
      get { return false; }
    }

    /// <summary>
    /// Whether or not this product allows the user to control the bitrate configuration with the NDI codec.
    /// </summary>
    public virtual bool CanConfigureNDICodecQuality
    {
      get { return false; }
    }

    /// <summary>
    /// Whether or not this product allows the advanced user to configure the NDI codec quality via the registry.
    /// </summary>
    public virtual bool AllowNDICodecQualitySettingRegistry
    {
      get { return false; }
    }

    /// <summary>
    /// Whether or not this product allows the advanced user to configure enabling HDR Recording / Playback
    /// </summary>
    public virtual bool SupportsHDROptions
    {
      get { return false; }
    }

    /// <summary>
    /// Determine if this product should attempt to launch WPC. Useful for products such 
    /// as 3Play 830, where IxteZo services aren't running and dont' need to.
    /// </summary>
    public virtual bool SupportsProductUpdate
    {
      // Returning false stops WPC from being launched, for products where the IxteZo services
      // do not run.
      get { return true; }
    }

    /// <summary>
    /// Determine if this product is licensed by Selroto (turn on to enable licensing changes)
    /// </summary>
    public virtual bool SelrotoLicensing
    {
      get { return false; }
    }

    /// <summary>
    /// Whether the application runs the periodic licence check (LicenseMonitor) at start: the
    /// products licensed by Selroto do.
    /// </summary>
    public virtual bool SelrotoLicensingArclessCheck
    {
      get { return SelrotoLicensing; }
    }

    /// <summary>
    /// Whether the product is of the VZTC family (its category says so)
    /// </summary>
    public virtual bool IsVZTC
    {
      get { return Category == ProductCategory.VZTC; }
    }

    /// <summary>
    /// Determine if this product should use Selroto's test environment
    /// </summary>
    public virtual bool UseSelrotoTestEnvironment
    {
      get { return false; }
    }

    /// <summary>
    /// Set to true to allow this product to fall back to legacy registration if activation fails 
    /// (and there is a legacy code for this product)
    /// </summary>
    public virtual bool SupportLegacyRegistration
    {
      get { return false; }
    }

    /// <summary>
    /// Disable the server hosts (all server mode & bandwidth checks)
    /// </summary>
    public virtual bool SelrotoLicensingLocalOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Disable the registration server hosts (all non-demo modes)
    /// </summary>
    public virtual bool SelrotoLicensingNoRegistration
    {
      get { return false; }
    }

    /// <summary>
    /// Disable periodic license checks
    /// </summary>
    public virtual bool SelrotoLicensingNoRuntimeChecks
    {
      get { return false; }
    }

    /// <summary>
    /// Obtain the core licensing product codes
    /// </summary>
    public virtual List<TELDEVELProductCode> CoreProductCodes
    {
      // A new list is built on every read, so a caller that adds to the returned list does not
      // change the product's codes.
      get { return new List<TELDEVELProductCode>(); }
    }

    /// <summary>
    /// Obtain the additional licensing product codes
    /// </summary>
    public virtual List<TELDEVELProductCode> AdditionalProductCodes
    {
      get { return new List<TELDEVELProductCode>(); }
    }

    /// <summary>
    /// Allows Premium features to be enabled/disabled
    /// </summary>
    public virtual bool SelrotoLicensingAllowDeactivation
    {
      get { return false; }
    }

    /// <summary>
    /// If this product is not allowed to run in a VM, add the corresponding
    /// VMSoftwareType(s) to this property, and call the 
    /// Software.CheckVirtualMachineBlacklist at an appropriate juncture.
    /// </summary>
    public virtual List<VMSoftwareType> VirtualMachineBlacklist
    {
      // An empty list means the product has no virtual machine restriction, and the list only
      // matters if Software.CheckVirtualMachineBlacklist is called.
      get { return new List<VMSoftwareType>(); }
    }
    /// <summary>
    /// Gets the app splah path for the active culture. Typically en-us.
    /// </summary>
    public string AppSplashPathForThisCulture
    {
      get
      {
        // The culture name is inserted before the extension. For example, with en-US,
        // "Images/AppSplashScreen.bmp" becomes "Images\AppSplashScreen.en-US.bmp". An empty path
        // makes GetDirectoryName return null, and Path.Combine then throws.
        return Path.Combine(Path.GetDirectoryName(AppSplashPath),
          Path.GetFileNameWithoutExtension(AppSplashPath)) +
          "." + System.Threading.Thread.CurrentThread.CurrentUICulture.Name +
          Path.GetExtension(AppSplashPath);
      }
    }
    #endregion Optional

    #region Customize Virtual Functions

    /// <summary>
    /// Each IxteZo product has a different launcher script.    
    /// Therefore, each IxteZo launcher script
    /// can optionally be customized to update properties or perform
    /// post-processing as necessary.
    /// </summary>
    /// <param name="launcherPath">Launcher script path to be updated/modified.</param>
    /// <param name="sessionPath">The current sesion path.</param>
    /// <param name="sessionName">The new session name.</param>
    /// <returns>Wether or not the launcher script was modified</returns>
    public virtual bool CustomizeLauncherScript(
      string launcherPath,
      string sessionPath,
      string sessionName)
    {
      // The base class never edits the launcher script and reports that nothing was modified.
      return false;
    }

    /// <summary>
    /// Determines if a session name is unique or not.
    /// 
    /// WARNING: The unit must handle multiple calls to determine if 
    ///          a new session name is unique, then perform a 
    ///          replace action very quickly.
    /// </summary>
    /// <param name="sessionPath">The current session path.</param>
    /// <param name="sessionName">The new session name.</param>
    /// <returns>Wether or not the session name is unique</returns>
    public virtual bool IsSessionNameUnique(
      string sessionPath,
      string sessionName)
    {
      // The name is plain string concatenation, so sessionPath must end with a separator.
      // Otherwise "D:\S" plus "A" is checked as "D:\SA\" instead of "D:\S\A\".
      return !Directory.Exists(sessionPath + sessionName + "\\");
    }

    /// <summary>
    /// Calls unit specific replace operations
    /// </summary>
    /// <param name="sessionPath">The current session path.</param>
    /// <param name="sessionName">The new session name.</param>
    /// <returns>Wether or not replacing was successful</returns>
    public virtual bool CreateNewSession(
      string sessionPath,
      string sessionName)
    {
      // The base class does nothing here and reports success.
      return true;
    }

    /// <summary>
    /// Used for products that have the ability to spread 
    /// 1 single session across multiple media
    /// </summary>
    /// <returns>string[] of disk spanning paths</returns>
    public virtual List<string> GetDiskSpanningPaths(string sessionPath, string sessionName)
    {
      return new List<string>();
    }

    /// <summary>
    /// Used for products that have the ability to spread 
    /// 1 single session across multiple media
    /// </summary>
    /// <returns>A bool representing whether all disk spanning paths are mounted.</returns>
    public virtual bool AreAllSpannedDisksMounted(string sessionPath, string sessionName)
    {
      // With no spanned disks there is nothing to wait for, so the base class reports that all of
      // them are mounted.
      return true;
    }

    /// <summary>
    /// Determine if this product can use multidrive
    /// </summary>
    /// <returns></returns>
    public virtual bool CanUseMultidrive()
    {
      return true;
    }

    /// <summary>
    /// Any product specific logic for determining whether to launch the DHCP lite service
    /// </summary>
    /// <returns></returns>
    public virtual bool LaunchDhcpLite()
    {
      return false;
    }

    /// <summary>
    /// Determines if this product is a recording product
    /// </summary>
    public virtual bool UsingNDIRecorder
    {
      get { return false; }
    }

    /// <summary>
    /// whether or not this product supports some DDR4 memory access optimizations 
    /// (may result on PCIe read timeout in some cases)
    /// </summary>
    public virtual bool SupportsDualQuadLink
    {
      get { return false; }
    }

    #endregion Customize Virtual Functions

    #region Skinning

    /// <summary>
    /// Gets the visual theme associated with this product.
    /// </summary>
    public virtual Theme VisualTheme
    {
      get { return Theme.Default; }
    }

    /// <summary>
    /// Gets the string name for the UI Palette that should be used by this product.
    /// </summary>
    public virtual string UserInterfacePalette
    {
      get { return "Neo"; }
    }

    /// <summary>
    /// This enum is meant to support the visual theme of the specific product, such
    /// as listed via VisualTheme property.
    /// </summary>
    public enum Theme
    {
      /// <summary>
      /// The theme values are explicit so that Default stays 0, the value a newly created enum
      /// holds.
      /// </summary>
      Default = 0,
      Verdi,
      Mini4k
    };
    #endregion Skinning

    #endregion Public

    #region Protected

    /// <summary>
    /// Base Constructor
    /// </summary>
    protected ProductConfig() { }

    #endregion Protected
  }

  #endregion ProductConfig
}
