using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Resources;
using System.Xml.Linq;
using Framework.Licensing;
using Framework.UI.Admin;
using Microsoft.Win32;

namespace Framework.UI.Admin
{
  /// <summary>
  /// Used to obtain an instance of ProductConfig
  /// </summary>
  public class ProductConfigRetriever
  {
    static ProductConfigRetriever()
    {
      // This reads is_software_only once per process. A missing key or a value that is not a DWORD
      // leaves it null, which counts as not software-only.
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\Version\",
             RegistryKeyPermissionCheck.ReadSubTree))
        _is_sw_only = key?.GetValue("is_software_only") as int?;
    }

    /// <summary>
    /// Get the Product Name
    /// </summary>
    public static string ProductName
    {
      get
      {
        // The name is cached after the first successful lookup, so a later registry change is not
        // seen.
        if (!string.IsNullOrEmpty(m_ProductName))
          return m_ProductName;

        // Any registry failure is swallowed, and the lookup falls through to the install folder.
        try
        {
          // use the registry as the default
          using (RegistryKey registryKey =
             Registry.LocalMachine.OpenSubKey(@"SOFTWARE\ZennoNia\Version\",
              RegistryKeyPermissionCheck.ReadSubTree))
          {
            // When the key is missing, the name stays null and the fallbacks below decide it.
            m_ProductName = registryKey?.GetValue("product") as string;
            if (!string.IsNullOrEmpty(m_ProductName))
            {
              // Order matters because the checks use substrings: "3P2PRO" must be tested before
              // "3P2", or Pro units would map to "3P2".
              if (m_ProductName.Contains("VMC1") ||
                  m_ProductName.Equals(
                    "VMC", StringComparison.OrdinalIgnoreCase))
              {
                m_ProductName = "VMC";
              }
              else if (m_ProductName.Contains("Verdi"))
              {
                m_ProductName = "Verdi";
              }
              else if (m_ProductName.Contains("Vectar") ||
                       m_ProductName.Contains("vPCR"))
              {
                m_ProductName = "IxteZo Vectar";
              }
              else if (m_ProductName.Contains("3P2PRO"))
              {
                m_ProductName = "3P2 Pro";
              }
              else if (m_ProductName.Contains("3P2"))
              {
                // The same registry value maps to a different name when the machine is
                // software-only.
                m_ProductName = _is_sw_only.HasValue && _is_sw_only.Value > 0
                  ? "3Play 3PV"
                  : "3P2";
              }
              else if (m_ProductName.Contains("TCNOW"))
              {
                m_ProductName = "IxteZo Now";
              }
              else
              {
                // An unrecognized product value is cleared so that the fallbacks below decide the
                // name.
                m_ProductName = null;
              }
            }
          }
        }
        catch
        {
        }

        if (!string.IsNullOrEmpty(m_ProductName))
          return m_ProductName;

        // next default to derivation from our launcher
        if (m_ProductConfig == null)
        {
          // The name is guessed from the entry assembly's folder. A folder without a known marker
          // defaults to "IxteZo".
          DirectoryInfo appDir = new DirectoryInfo(
            Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
          if (appDir.FullName.Contains("VMC1"))
          {
            m_ProductName = "VMC";
          }
          else if (appDir.FullName.Contains("Verdi"))
          {
            m_ProductName = "Verdi";
          }
          else if (appDir.FullName.Contains("Vectar"))
          {
            m_ProductName = "Vectar";
          }
          else
          {
            m_ProductName = "IxteZo";
          }
        }
        else
        {
          // finally default to our generic name if we are initialized
          m_ProductName = m_ProductConfig.GenericName;
        }

        return m_ProductName;
      }
    }

    /// <summary>
    /// Get the Product configuration through name
    /// </summary>
    /// <param name="productName">name</param>
    /// <returns></returns>
    public static ProductConfig GetProductConfig(string productName)
    {
      // create an instance of each product so we could be called with any one of them 
      List<ProductConfig> productConfigs = GenerateProductConfigs();

      // start fresh
      m_ProductConfig = null;
      
      // On software-only machines, the "_sw" suffix is added so the lookup finds the software
      // variant, for example "3P2" becomes "3P2_SW". A null productName throws here.
      if (_is_sw_only.HasValue && _is_sw_only.Value > 0 && !productName.ToLowerInvariant().EndsWith("_sw" ))
        productName += "_sw";
      // loop for our matching product, if none, we return null
      foreach (ProductConfig productConfig in productConfigs)
      {
        // Matching ignores case, and the first match wins and becomes the cached current config.
        if (productConfig.Name.ToUpperInvariant() == productName.ToUpperInvariant())
        {
          m_ProductConfig = productConfig;
          return m_ProductConfig;
        }
      }

      // This is reached only when nothing matched, and it returns null after clearing the cached
      // config.
      return m_ProductConfig;
    }

    /// <summary>
    /// Get the Product configuration through the product type
    /// </summary>
    /// <param name="productType"></param>
    /// <returns></returns>
    public static ProductConfig GetProductConfig(FrameWork.Versions.Base.CLR.ProductType productType)
    {
      // create an instance of each product so we could be called with any one of them 
      List<ProductConfig> productConfigs = GenerateProductConfigs();

      // start fresh
      m_ProductConfig = null;

      // loop for our matching product, if none, we return null
      foreach (ProductConfig productConfig in productConfigs)
      {
        // There is no break, so the last matching config in list order wins.
        if (productConfig.ProductType == productType)
          m_ProductConfig = productConfig;
      }
      return m_ProductConfig;
    }

    /// <summary>
    /// Get the Product configuration
    /// </summary>
    /// <returns></returns>
    public static ProductConfig GetProductConfig()
    {
      // Returns whichever config the most recent GetProductConfig call cached, or null if none has
      // run yet or the last lookup failed.
      return m_ProductConfig;
    }

    /// <summary>
    /// Create instances of each ProductConfig
    /// </summary>
    /// <returns></returns>
    public static List<ProductConfig> GenerateProductConfigs()
    {
      // Every call creates new instances, and list order decides ties in the ProductType lookup.
      List<ProductConfig> productConfigs = new List<ProductConfig>
      {
         new HLC100Config(),
         new TC1Config(),
         new VMC1Config(),
         new TC410PlusConfig(),
         new TCFlexNoCSConfig(),
         new TCFlexS1Config(),
         new TCFlexS2Config(),
         new TC1EliteConfig(),
         new TC2EliteConfig(),
         new TCVizionConfig(),
         new TCMiniXConfig(),
         new TCMiniGoConfig(),
         new XD40HdmiConfig(),
         new XDMiniSdiConfig(),
         new VmcSw44PaConfig(),
         new VmcSw16Config(),
         new VmcSw16PaConfig(),
         new VerdiSWConfig(),
         new VectarSWConfig(),
         new vPCRSWConfig(),
         new VizSDIIOSwConfig(),
         new Viz2110IOSwConfig(),
         new LorraVelTetraConfig(),
         new VSE2Config(),
         new VS100Config(),
         new NDIXD400Config(),
         new NDIRecConfig(),
         new VMC1InConfig(),
         new VMC1OutConfig(),
         new NC1IOConfig(),
         new NC2IOConfig(),
         new NC1IOIPConfig(),
         new VS4000Config(),
         new VS4000SWConfig(),
         new Mds1Config(),
        new ThreePlay440Config(),
        new ThreePlay3P1(),
        new ThreePlay3P2(),
        new ThreePlay3P2Pro(),
        new ThreePlay440HDMIConfig(),
        new ThreePlay830Config(),
        new ThreePlay3PlayProConfig(),
        new TCNowSSWConfig(),
        new TCNowMSWConfig(),
        new TCNowTSWConfig(),
        new ThreePlay3P2SWConfig(),
        new TcMiniSConfig(),
        new TcMiniSSubConfig(),
        new TcMini4kConfig(),
        new TCSConfig(),
        new VerdiConfig(),
        new VectarConfig(),
        new SelrotoSDIIOConfig(),
        new Selroto2110IOConfig()
      };

      return productConfigs;
    }

    /// <summary>
    /// The launcher scripts that this assembly holds, by product name: for each product, the XML
    /// that its LauncherScriptPath names. A product whose script is not held here is left out.
    /// </summary>
    public static Dictionary<string, XElement> ReadXml()
    {
      var scripts = new Dictionary<string, XElement>();
      foreach (ProductConfig productConfig in GenerateProductConfigs())
      {
        try
        {
          StreamResourceInfo info = System.Windows.Application.GetResourceStream(
            new Uri("pack://application:,,,/Framework.UI.Admin;component/" + productConfig.LauncherScriptPath));
          if (info != null)
            using (Stream stream = info.Stream)
              scripts[productConfig.Name] = XElement.Load(stream);
        }
        catch (IOException)
        {
        }
      }
      return scripts;
    }

    /// <summary>
    /// Null means the registry value was absent, and only values above 0 count as software-only.
    /// </summary>
    private static int? _is_sw_only;

    private static ProductConfig m_ProductConfig = null;
    private static string m_ProductName = null;
  }
}
