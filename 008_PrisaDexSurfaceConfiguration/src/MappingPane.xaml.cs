/*
 * Provides a WPF pane for reordering the sources assigned to a control surface's buttons and
 * saving that order per user. The constructor works out ProductId and two paths to a mappings XML
 * file: a default one under the program-data folder and a user one under local app data. It takes
 * them from the registration's product type, that type's description attribute or the registry.
 * LoadFromConfigFiles loads both trees, falling back to an embedded resource, and picks this
 * product's element. Selecting a surface rebuilds Mappings from the default banks, overlaid with
 * the user order. Drag-and-drop and typed positions reorder Mappings through SwapMappings, and
 * Save writes the order back into the user tree and file.
 */
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.WindowedControls;
using Framework.UI.Localization;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Microsoft.Win32;
using Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;



namespace PrisaDex.SurfaceConfiguration
{
	/// <summary>
	/// Interaction logic for MappingPane.xaml
	/// </summary>
	public partial class MappingPane : UserControl
	{
		/// <summary>
		/// Number of "bfr" sources that RefreshMappingsList guarantees on the two gemini surfaces,
		/// giving bfr1 through bfr15.
		/// </summary>
		const int _framebuffer_count = 15;

		#region MEMBERS-------
		/// <summary>
		/// Default and user paths to product_surface_mappings.xml, both built in the constructor
		/// from the same head folder and product folder.
		/// </summary>
		protected string DefaultConfigPath;
		protected string UserConfigPath;
		/// <summary>
		/// Matched case-insensitively against each product element's "name" attribute in both XML
		/// trees, and used as the key into _ProductsWithExtendedHWInputs.
		/// </summary>
		protected string ProductId;
		private string _SelectedSurfaceName;
        /// <summary>
        /// Text written as a source's value when its mapping is marked blank; RefreshMappingsList
        /// reads it back and takes the "defsrc" attribute in its place.
        /// </summary>
        const string blankBtn = "None";
		/// <summary>
		/// Folder under the common application data folder used as the starting directory for
		/// import and export; it is created on demand by those handlers.
		/// </summary>
		readonly protected string ExportedMappingsPath = string.Empty;
		/// <summary>
		/// Whole default tree and whole user tree; the two "current product" fields point at the
		/// product element inside each one that matches ProductId.
		/// </summary>
		private XElement _mappingsXml;
		private XElement _currentProductXml;
		private XElement _userMappingsXml;
		private XElement _userCurrentProductXml;
		/// <summary>
		/// ListBoxItem under the last left-button press; drag, drop and checkbox handlers all read
		/// it, so it must stay set until the drag finishes.
		/// </summary>
		private ListBoxItem _clickedLbi;
		private ObservableCollection<Mapping> _Mappings = new ObservableCollection<Mapping>();
		/// <summary>
		/// Product IDs, matched ignoring case, mapped to how many "inputN" sources gemini surfaces
		/// must list for that product.
		/// </summary>
		private Dictionary<string, int> _ProductsWithExtendedHWInputs;
        private ProductType _productType = ProductType.TC2ELITE;
		#endregion Members

		#region ACCESSORS-------
		/// <summary>
		/// Maps each surface's "name" to its "display_name", or to the name again when no display
		/// name is given; surface names must be unique, as ToDictionary throws on a repeated key.
		/// </summary>
		public IDictionary<string, string>		SurfaceStrings				{ get { return SurfaceElements.Select(surfXml => 
                                                                                                new KeyValuePair<string, string>(
                                                                                                    (string)surfXml.Attribute("name"), 
                                                                                                    (string)surfXml.Attribute("display_name") ?? (string)surfXml.Attribute("name")
                                                                                                    )
                                                                                              )
                                                                                                .ToDictionary(x => x.Key, x => x.Value); }}
		/// <summary>
		/// Yields nothing rather than throwing when no product in the default file matched
		/// ProductId.
		/// </summary>
		public IEnumerable<XElement>			SurfaceElements				{ get { return _currentProductXml == null ? new List<XElement>() : _currentProductXml.Elements("surface"); }}
		/// <summary>
		/// Finds the default surface whose name equals SelectedSurfaceName ignoring case, or null
		/// when there is none.
		/// </summary>
		private XElement						SelectedSurfaceXml			{ get { return SurfaceElements.Where(surfXml => string.Equals((string)surfXml.Attribute("name"), SelectedSurfaceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(); }
			set {
					XElement oldVal = SurfaceElements.Where(surfXml => string.Equals((string)surfXml.Attribute("name"), SelectedSurfaceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
					// Replaces the matched element in place: the new one is added right after the
					// old and the old one is removed, so the surface keeps its position. With no
					// match or a null value nothing changes.
					if(oldVal != null && value != null)
					{
						// AddAfterSelf adds a parentless element as is; one that already has a
						// parent is copied in.
						oldVal.AddAfterSelf(value);
						oldVal.Remove();
					}
			}
		}
		/// <summary>
		/// Same lookups as above, but over the user tree, so a surface can be missing here while it
		/// exists in the default file.
		/// </summary>
		public IEnumerable<XElement> UserSurfaceElements	{ get { return _userCurrentProductXml == null ? new List<XElement>() : _userCurrentProductXml.Elements("surface"); }}
		private XElement UserSelectedSurfaceXml				{ get { return UserSurfaceElements.Where(surfXml => string.Equals((string)surfXml.Attribute("name"), SelectedSurfaceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault(); }
			set {
					XElement oldVal = UserSurfaceElements.Where(surfXml => string.Equals((string)surfXml.Attribute("name"), SelectedSurfaceName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
					if(oldVal != null && value != null)
					{
						oldVal.AddAfterSelf(value);
						oldVal.Remove();
					}
			}
		}
		public string SelectedSurfaceName							{ get{return _SelectedSurfaceName;}  set
                                                                                                 {
                                                                                                      Debug.WriteLine($"Selected surface {_SelectedSurfaceName} vs recieved surface {value}");
                                                                                                     // The comparison is ordinal and case-sensitive, so a
                                                                                                     // name differing only in case still counts as a
                                                                                                     // change and rebuilds the list.
                                                                                                     if (!string.Equals(_SelectedSurfaceName, value))//otherwise trying to set to the same
                                                                                                     {
                                                                                                        {
                                                                                                            _SelectedSurfaceName = value;
                                                                                                            // These flags pick surfaces whose rows keep
                                                                                                            // duplicate sources, so repeated buttons are not
                                                                                                            // collapsed.
                                                                                                            bool specialCaseTC1TC1Pro = (((ProductId.ToLower().Equals("tc1") || ProductId.ToLower().Equals("tc1pro")) && _SelectedSurfaceName.Equals("geminijr"))) ? true : false;
                                                                                                            bool specialCaseTC2 = ((ProductId.ToLower().Equals("tc2elite") &&
                                                                                                                                    (_SelectedSurfaceName.Equals("gemini") || _SelectedSurfaceName.Equals("geminijr"))) ? true : false);
                                                                                                            CheckSurfaceConfigurationStripeInfoWidget();//ensure the TC1 TC1Pro geminijr info text is displayed
                                                                                                            // Must be set before RefreshMappings, because the
                                                                                                            // rebuild and Save choose between matching by source
                                                                                                            // name and matching by position from this flag.
                                                                                                            IgnoreSurfaceBtnDuplicates = !(specialCaseTC1TC1Pro || specialCaseTC2);
                                                                                                            RefreshMappings();
                                                                                                        }
                                                                                                     }
                                                                                                 }
		}

        /// <summary>
        /// Display a Geminijr note on the geminijr surface config screen
        /// </summary>
        void CheckSurfaceConfigurationStripeInfoWidget()
        {
            // The setter can run from the constructor before InitializeComponent has created these
            // widgets; the check skips that case and MappingPane_Loaded applies the visibility
            // later.
            if (SurfaceConfiguration2StripeInfoWidget != null && SurfaceConfiguration4StripeInfoWidget != null)
            {
                // The comparison is exact and case-sensitive; any other surface name, null or
                // empty hides both notes.
                if (!string.IsNullOrEmpty(_SelectedSurfaceName) && _SelectedSurfaceName.Equals("geminijr"))
                {
                    SurfaceConfiguration2StripeInfoWidget.Visibility = Visibility.Visible;
                    SurfaceConfiguration4StripeInfoWidget.Visibility = Visibility.Collapsed;
                }
                else if (!string.IsNullOrEmpty(_SelectedSurfaceName) && _SelectedSurfaceName.Equals("gemini"))//Add notes when switch the surface to gemini.
                {
                    SurfaceConfiguration2StripeInfoWidget.Visibility = Visibility.Collapsed;
                    SurfaceConfiguration4StripeInfoWidget.Visibility = Visibility.Visible;
                }
                else
                {
                    SurfaceConfiguration2StripeInfoWidget.Visibility = Visibility.Collapsed;
                    SurfaceConfiguration4StripeInfoWidget.Visibility = Visibility.Collapsed;
                }
            }
        }
        
        /// <summary>
        /// True makes the list drop repeated sources and match user entries by source name; false
        /// keeps every source and matches user entries by position.
        /// </summary>
        public bool IgnoreSurfaceBtnDuplicates { get; set; } //^^part of above-mentioned workaround for changing geminijr just on 2 DSKROWS
                                                             //we need to keep doing so for all future products BUT just for the geminijr
                                                             //which has this newly available feature. TC2 Elite has this by default
        public ObservableCollection<Mapping>	Mappings					{ get{return _Mappings;} set{_Mappings = value;} }
		/// <summary>
		/// Null when the running application object is not an App, which the constructor checks
		/// before reading ProductName.
		/// </summary>
		public App								theApp						{ get { return Application.Current as App; }}
		#endregion Accessors

		#region METHODS--------

		public MappingPane ()
		{
            // Each count gives how many "inputN" sources RefreshMappingsList adds for that product
            // on gemini surfaces, e.g. 32 gives input1 through input32.
            _ProductsWithExtendedHWInputs = new Dictionary<string,int>(StringComparer.OrdinalIgnoreCase){{"TC2ELITE",32},
                                                                       {"TCVIZION",44},
																	   {"Vectar",44},
																	   {"Vectar_SW",44},
                                                                       {"Verdi",44},
                                                                       {"Verdi_SW",44},
                                                                       {"VMC1",44},
                                                                       {"VMC8",44},
                                                                       {"VMC_SW_44_PA",44},
                                                                       {"vPCR_SW",44}};

			// The registration object must be set up before its product type is read on the next
			// lines.
			Registration.InitRegistrationObject(ProductCategory.Webcasting);

			bool isVizBranded = false;
			ProductType prod = Registration.GetRegistrationObject().ProductType();
            Trace.WriteLine(prod.ToString(), "Product Type");
            Utilities.FrameworkDebugOutput($"{prod.ToString()}:Product Type", "Surface.Config.Path.APP");
			// Reads the Desc_Attr on the enum member named after the product type; its Text, when
			// set, becomes ProductId.
			object[] attrs = typeof(ProductType).GetMember(prod.ToString())[0].GetCustomAttributes(typeof(Desc_Attr), false);

			// The five listed product types use the alternate head folder; every other type keeps
			// the default one.
			switch(prod)
			{
				case ProductType.Vectar:
					isVizBranded = true;
					break;
				case ProductType.Vectar_SW:
					isVizBranded = true;
					break;
				case ProductType.Verdi:
					isVizBranded = true;
					break;
				case ProductType.Verdi_SW:
					isVizBranded = true;
					break;
				case ProductType.vPCR_SW:
					isVizBranded = true;
					break;
				default:
					isVizBranded = false;
					break;
			}
			string headFolder = isVizBranded ? "Selroto" : "ZennoNia";
            // Default product folder; the branches below can replace it from the description text
            // or the registry.
            string product = "IxteZo";


			// An empty description text and a missing attribute both fall back to the registry,
			// but only the empty-text case asks CheckRegistry to keep the default product folder.
			if (attrs.Count() > 0 && attrs[0] is Desc_Attr)
			{
                var temp = attrs[0] as Desc_Attr; 
                if (temp != null)
                {
                    if (string.IsNullOrEmpty(temp.Text))
                    {
                        Trace.WriteLine("EMPTY!", "desc_Attr");
                        Utilities.FrameworkDebugOutput($"EMPTY!:desc_Attr", "Surface.Config.Path.APP");
                        CheckRegistry(ref headFolder, ref product, true);
                    }
                    else
                    {
                        Trace.WriteLine(temp.Text, "desc_Attr");
                        ProductId = temp.Text;

                        // The checks run in order on the lower-case ID and the first substring
                        // found wins; an ID matching none of them keeps the default folder.
                        if (ProductId.ToLowerInvariant().Contains("vmc1"))
                        {
                            product = "VMC1";
                        }
                        else if (ProductId.ToLowerInvariant().Contains("verdi"))
                        {
                            product = "Verdi";
                        }
                        else if (ProductId.ToLowerInvariant().Contains("vectar") || ProductId.ToLowerInvariant().Contains("vpcr_sw"))
                        {
                            product = "Vectar";
                        }
                        Utilities.FrameworkDebugOutput($"product:{product}", "Surface.Config.Path.APP");
                    }
                }
			}
			else
			{
                Trace.WriteLine("EMPTY!", "CustomAttributes");
                Utilities.FrameworkDebugOutput($"EMPTY!:CustomAttributes", "Surface.Config.Path.APP");
                CheckRegistry(ref headFolder, ref product);
            }

			ExportedMappingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\" + headFolder + "\\Surface Configurations";
            if (theApp != null && !string.IsNullOrEmpty(theApp.ProductName) )
            {
                Trace.WriteLine(theApp.ProductName, "Incoming App.ProductName");
                Utilities.FrameworkDebugOutput($"{theApp.ProductName}:Incoming App.ProductName", "Surface.Config.Path.APP");
            }

            // When ProductId equals the TCMINIS enum name and the app reports that sub-product
            // name, ProductId is switched to the TC2ELITE name in upper case, so that product's
            // entries are used.
            if (string.Equals(ProductId, ProductType.TCMINIS.ToString(),StringComparison.OrdinalIgnoreCase) &&
                theApp != null && !string.IsNullOrEmpty(theApp.ProductName) && string.Equals( theApp.ProductName, "TCMINIS_SUB_SW", StringComparison.OrdinalIgnoreCase) )
			{
                ProductId = ProductType.TC2ELITE.ToString().ToUpper();
                Utilities.FrameworkDebugOutput($"{ProductId}:VizLicenseActive", "Surface.Config.Path.APP");
			}

			// Both paths share the same head and product folders, so a user file is always a
			// per-user copy of the default file for the same product.
			UserConfigPath = string.Format(Environment.GetEnvironmentVariable("LOCALAPPDATA") + "\\{0}\\{1}\\Configuration\\product_surface_mappings.xml", headFolder, product);
            DefaultConfigPath = string.Format(Environment.GetEnvironmentVariable("PROGRAMDATA") + "\\{0}\\{1}\\Configuration\\product_surface_mappings.xml", headFolder, product);


            Trace.WriteLine(ProductId, "ProductId");
            Trace.WriteLine(DefaultConfigPath, "DefaultConfigPath");
            Trace.WriteLine(UserConfigPath, "UserConfigPath");

            Utilities.FrameworkDebugOutput($"ProductId:{ProductId}", "Surface.Config.Path.APP");
            Utilities.FrameworkDebugOutput($"default:{DefaultConfigPath}", "Surface.Config.Path.APP");
            Utilities.FrameworkDebugOutput($"user:{UserConfigPath}", "Surface.Config.Path.APP");

			// Loading runs before InitializeComponent, so the first surface selection happens
			// while the XAML widgets do not exist yet.
			LoadFromConfigFiles();
			InitializeComponent(); this.Loaded += MappingPane_Loaded;
		}

		
		//Utility method for getting necessary values if they don't come back from the WPF version "CLR DLL" due to support for old products
		void CheckRegistry(ref string HeadFolder, ref string product, bool useDefProduct = false)
		{
            // OpenSubKey returns null when this key is absent. ProductId then stays unset, and no
            // product is matched.
            const string RegVersionPath = @"Software\ZennoNia\Version\"; // must be an exact string

            // Reads the machine-wide version key; HeadFolder and product are changed only when the
            // key exists and is not a ZennoNia product.
            RegistryKey version_key = Registry.LocalMachine.OpenSubKey(RegVersionPath);
			if(version_key != null)
			{
				ProductId = version_key.GetValue("product") as string;
                Trace.WriteLine(ProductId, @"Software\ZennoNia\Version\product");
                Utilities.FrameworkDebugOutput($@"{@"Software\ZennoNia\Version\product"}:{ProductId}", "Surface.Config.Path.APP.Registry");

                //If its not a ZennoNia Product swap to use product name in place of profile name to find correct folder for products with Products suite
                if (!IsZennoNiaProduct(version_key))
                {
                    HeadFolder = "Selroto";
                    // Can't blindly replace product with ProductId as it would bypass profile/product name mapping,
                    //  particularly in FW scenarios with multiproducts that do not follow product naming standards,
                    //  i.e. TCB's profile name is "ZennoNia-TCBasic" but product name is "IxteZo" which itself maps
                    //  to a "IxteZo" product suite, so switch only for explict cases such as "vectar" ...
                    if (ProductId.ToLowerInvariant().Contains("vectar") || ProductId.ToLowerInvariant().Contains("vpcr_sw"))
                    {
                        product = "Vectar";
                    }
                    else
                    {
                        // When the Desc_Attr text was empty, the folder stays "IxteZo".
                        // Otherwise the registry product name itself becomes the folder.
                        product = useDefProduct ? "IxteZo" : ProductId;
                    }
                }
                // Logs the head folder and product folder that the constructor will use to build
                // the config paths.
                Utilities.FrameworkDebugOutput($"{HeadFolder}:{product}", "Surface.Config.Path.APP.Registry");
			}
		}
		
		
		/// <summary>
		/// Applies the note visibility once the widgets exist, since the earlier call from the
		/// setter found them null.
		/// </summary>
		private void MappingPane_Loaded (object sender, RoutedEventArgs e)
		{
			CheckSurfaceConfigurationStripeInfoWidget();
		}
		
		/// <summary>
		/// Returns false only for the three registry product names checked below.
		/// </summary>
		public bool IsZennoNiaProduct(RegistryKey version_key)
		{
			bool returnVal = true;

			try
			{
				// A null key gives a null value, which matches none of the three names.
				object product = version_key?.GetValue("product");

				// Only these three registry products count as non-ZennoNia, compared ignoring case.
				// A missing value or a read error counts as ZennoNia.
				if(string.Equals(product?.ToString(), "Verdi", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(product?.ToString(), "Vectar", StringComparison.OrdinalIgnoreCase) ||
					string.Equals(product?.ToString(), "vPCR_SW", StringComparison.OrdinalIgnoreCase))
				{
					returnVal = false;
				}
			}
			catch
			{
				return returnVal;
			}
			return returnVal;
		}
		
		/// <summary>
		/// Two separate debouncers, so a pending list rebuild and a pending typed-index swap do not
		/// replace each other.
		/// </summary>
		private Components.UI.Controls.Utilities.DebounceDispatcher debounceRefresh = new DebounceDispatcher();
		private Components.UI.Controls.Utilities.DebounceDispatcher debounceDisplayIndexChanged = new DebounceDispatcher();
		
		public void RefreshMappings()
		{
			// Routes the rebuild through the debouncer with a 135 ms interval instead of calling
			// RefreshMappingsList directly; the name setter and LoadFromConfigFiles both go
			// through here.
			debounceRefresh.Debounce(135, nada => { RefreshMappingsList(); });
		}
		
		public void RefreshMappingsList()
		{
			// Without a selected default surface the list is left as it was.
			if(SelectedSurfaceXml == null) return;

			Mappings.Clear();

			int idx = -1;
			// Only banks whose rowtype is exactly "main" or "stripX" feed the list; other rows,
			// such as "stripX_dskrow", are left out.
			List<XElement> banks = SelectedSurfaceXml.Elements("surface_bank").Where(bank => string.Equals("main", (string)bank.Attribute("rowtype")) || string.Equals("stripX", (string)bank.Attribute("rowtype"))).ToList();
			List<XElement> userBanks = new List<XElement>();
			if(UserSelectedSurfaceXml != null)
				userBanks = UserSelectedSurfaceXml.Elements("surface_bank").Where(bank => string.Equals("main", (string)bank.Attribute("rowtype")) || string.Equals("stripX", (string)bank.Attribute("rowtype"))).ToList();
			
			HashSet<string> dups = new HashSet<string>();
            // Decides whether the blank checkbox is shown; this test ignores case, while the
            // gemini checks below need an exact match.
            bool geminiBased = SelectedSurfaceName.StartsWith("gemini", StringComparison.OrdinalIgnoreCase);

			foreach(XElement bank in banks)
			{
				foreach(XElement source in bank.Elements("source"))
				{
					string sourceStr = source.Value;
					if(!string.IsNullOrWhiteSpace(sourceStr))
					{
						// With duplicates ignored, only the first occurrence of a source gets a
						// row; OldIndex is its place among the rows kept, not among all sources.
						if(!IgnoreSurfaceBtnDuplicates || !dups.Contains(sourceStr)) //part of workaround for changing geminijr just on 2 DSKROWS
						{
                            ++idx;
                            Mappings.Add(new Mapping { Source = sourceStr, OldIndex = idx, Owner = Mappings, UserIndex = -1 });
							dups.Add(sourceStr);
						}
					}
				}
			}

			#region GeminiChecks
			// Gemini surfaces always list every frame buffer source, and for products in
			// _ProductsWithExtendedHWInputs every numbered input source, even when the default
			// banks leave some out.
			if (!string.IsNullOrEmpty(_SelectedSurfaceName))//do not default compare on ordinalignorecase
			{
				if (string.CompareOrdinal(_SelectedSurfaceName, "gemini") == 0 || string.CompareOrdinal(_SelectedSurfaceName, "geminijr") == 0)
				{
					//generate missing gemini inputs
					foreach (int inputNum in Enumerable.Range(1, _framebuffer_count))
					{
						int existingMapCount = Mappings.Count(i => string.CompareOrdinal(i.Source, "bfr" + inputNum.ToString()) == 0);
						// The test comes down to "no row has this source yet"; added rows take the
						// next OldIndex after the bank sources.
						if (existingMapCount != 1 && existingMapCount < 1)
						{
                            ++idx;
							Mappings.Add(new Mapping { Source = "bfr" + inputNum.ToString(), OldIndex = idx, Owner = Mappings, UserIndex = -1 });
						}
					}

					int PreNamedHWInputCount;

					// Products missing from the table get no generated input rows.
					if (_ProductsWithExtendedHWInputs.TryGetValue(ProductId, out PreNamedHWInputCount))
					{
						foreach (int inputNum in Enumerable.Range(1, PreNamedHWInputCount))
						{
							int existingMapCount = Mappings.Count(i => string.CompareOrdinal(i.Source, "input" + inputNum.ToString()) == 0);
							if (existingMapCount != 1 && existingMapCount < 1)
							{
                                ++idx;
								Mappings.Add(new Mapping { Source = "input" + inputNum.ToString(), OldIndex = idx, Owner = Mappings, UserIndex = -1 });
							}
						}
					}
				}
			}
			#endregion GeminiChecks


			// User entries are numbered from zero again, so UserIndex and NewIndex count positions
			// in the user file, not in the default list.
			idx = -1;
			
			
			if(IgnoreSurfaceBtnDuplicates)//^^part of workaround for changing geminijr just on 2 DSKROWS
			{
				dups = new HashSet<string>();
				foreach(XElement bank in userBanks)
				{
					foreach(XElement source in bank.Elements("source"))
					{
						// A blank user button stores "None" as its value, so its "defsrc"
						// attribute is used in its place to recover the real source.
						string sourceStr = source.Value.FastEquals(blankBtn) ? source.GetAttributeValue("defsrc") : source.Value;
						if(!string.IsNullOrWhiteSpace(sourceStr) && !dups.Contains(sourceStr))
						{
                            ++idx;
                            // Looks up the row by "defsrc" when present, otherwise by the user
                            // value; user sources with no matching row keep their index slot but
                            // change nothing.
                            Mapping m = Mappings.Where(mapping => mapping.Source.FastEquals(source.IsXAttributeExist("defsrc")? source.GetAttributeValue("defsrc") : sourceStr)).FirstOrDefault();
							if(m != null)
							{
								m.UserIndex = idx;
								m.NewIndex = idx;
                                m.Source = source.IsXAttributeExist("defsrc") ? source.GetAttributeValue("defsrc") : sourceStr;
								// The DefSource is reset first, then set from "defsrc" if present,
								// else kept, or taken from the user value when empty.
								m.ResetDefSource();
								m.DefSource = source.IsXAttributeExist("defsrc") ? source.GetAttributeValue("defsrc") : 
												 (string.IsNullOrEmpty(m.DefSource) ? sourceStr : m.DefSource);
								m.IsBlank = source.IsXAttributeExist("isblank") ? (bool)source.Attribute("isblank") : false;
							}
							// The value actually read is recorded, so a second user entry with the
							// same source is skipped without using an index.
							dups.Add(sourceStr);
						}
					}
				}
			}
			else
			{
				foreach(XElement bank in userBanks)
				{
					foreach(XElement source in bank.Elements("source"))
					{
						string sourceStr = source.Value;
						if(!string.IsNullOrWhiteSpace(sourceStr))
						{
                            ++idx;
                            // Here the match is by position alone, so there must be at least as
                            // many rows as non-blank user sources. Extra user sources beyond the
                            // row count are left unmatched.
                            Mapping m = Mappings.ElementAtOrDefault<Mapping>(idx);
							if(m != null)
							{
								m.UserIndex = idx;
								m.NewIndex = idx;
								m.Source = source.IsXAttributeExist("defsrc") ? source.GetAttributeValue("defsrc") : sourceStr;
								m.ResetDefSource();
								m.DefSource = source.IsXAttributeExist("defsrc") ? source.GetAttributeValue("defsrc") : 
												 (string.IsNullOrEmpty(m.DefSource) ? sourceStr : m.DefSource);
								m.IsBlank = source.IsXAttributeExist("isblank") ? (bool)source.Attribute("isblank") : false;
							}
						}
					}
				}
			}
			// DisplayIndex is the row's 1-based place in the current order, e.g. the third row
			// shows 3.
			foreach(var it in Mappings.Select((x,i) => new { map = x, Index = i }))
            {
                it.map.DisplayIndex = it.Index+1;
                it.map.ShowIsBlank = geminiBased;
            }
		}
		public bool UpdatingIndices { get; set; }
		
		/// <summary>
		/// Renumbers after a reorder and lets each row recompute its NewIndex from that position.
		/// </summary>
		public void UpdateMappingIndicies()
		{
			if(SelectedSurfaceXml == null) return;

            bool geminiBased = SelectedSurfaceName.StartsWith("gemini", StringComparison.OrdinalIgnoreCase);
			// Raised while DisplayIndex values are rewritten so ClickAwayTextBox_TextChanged
			// ignores the text changes they cause.
			UpdatingIndices = true;
			foreach(var it in Mappings.Select((x,i) => new { map = x, Index = i }))
            {
                it.map.DisplayIndex = it.Index+1;
                it.map.UpdateNewIndex();
                it.map.ShowIsBlank = geminiBased;
            }
			UpdatingIndices = false;
		}
		
		protected void LoadFromConfigFiles()
		{
			// The default tree is loaded outside any try, so an unreadable default file or missing
			// resource ends this call with an exception.
			if(File.Exists(DefaultConfigPath))
				_mappingsXml = XElement.Load(DefaultConfigPath);
			else
			{
				using(Stream defaultContentFrm = GetProductSurfaceMappingsRscStream())
				{
					_mappingsXml = XElement.Load(defaultContentFrm);
				}
			}

			try
			{
				// Any failure reading the user file, or the resource in its place, leaves
				// _userMappingsXml null, and the user overlay is then skipped.
				if(File.Exists(UserConfigPath))
					_userMappingsXml = XElement.Load(UserConfigPath);
				else
				{
					using(Stream defaultContentFrm = GetProductSurfaceMappingsRscStream())
					{
						_userMappingsXml = XElement.Load(defaultContentFrm);
					}
				}
			}
			catch
			{
				_userMappingsXml = null;
			}
			
			// Keeps the last product whose name matches; when none matches, the earlier product
			// element is left as it was.
			foreach(XElement product in _mappingsXml.Elements("product"))
			{
				if(string.Equals(ProductId, (string)product.Attribute("name"), StringComparison.OrdinalIgnoreCase))
				{
					_currentProductXml = product;
					Trace.WriteLine($"Default Product Found {ProductId}");
				}
			}
			
			if(_userMappingsXml != null)
			{
				foreach(XElement product in _userMappingsXml.Elements("product"))
				{
					if(string.Equals(ProductId, (string)product.Attribute("name"), StringComparison.OrdinalIgnoreCase))
					{
						_userCurrentProductXml = product;
						Trace.WriteLine($"User Product Found {ProductId}");
					}
				}
			}
			
			// The first surface is chosen only on the first load; later reloads keep the current
			// selection and just rebuild.
			if((SurfaceElements.Count() > 0) && SelectedSurfaceName == null)
				SelectedSurfaceName = (string)SurfaceElements.First().Attribute("name");
			
			RefreshMappings();
		}

		#region DRAG&DROP-------
		
		protected void OnLbiPreviewMouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				// Mouse moves that start on a checkbox never start a drag, so checkbox clicks keep
				// working.
				if(e.OriginalSource is CheckBox)
				return;

				Dispatcher.Invoke(new Action(() =>
				{
					if(e.LeftButton == MouseButtonState.Pressed)
					{
						// The item is copied before capture is released; DoDragDrop runs until the
						// drop ends, and only then is _clickedLbi cleared, so OnDrop still sees
						// it.
						ListBoxItem captured = _clickedLbi;
						Mouse.Capture(null);
						if(_clickedLbi != null)
						{
							_clickedLbi.IsSelected = true;

							try
							{
								DragDrop.DoDragDrop(captured, captured.DataContext, DragDropEffects.Move);
								_clickedLbi = null;

								e.Handled = true;
							}
							catch(Exception)
							{
								// we are seeing intermittent InvalidOperationExceptions indicating an
								// already-active drag operation on input mice move ... so try that again?
							}
						}
					}
				}));
			}
			catch(Exception)
			{
				// to many to known to catch! ... just eat it?
				// We are seeing the InvalidComObjectException from the Dispatcher.Invoke. Wrapping the Dispatcher.Invoke into a try/catch does not help in this regard.
			}
		}

		protected void OnLbiPreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Remembers which row was pressed; the drag, drop and checkbox handlers all read this.
			_clickedLbi = sender as ListBoxItem;
		}

		protected void OnLbiPreviewLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Checkbox releases keep _clickedLbi so MyCheckBox_Click can still find the row.
			if(e.OriginalSource is CheckBox)
			return;

			_clickedLbi = null;
			Mouse.Capture(null);
		}

		protected void OnDrop(object sender, DragEventArgs e)
		{
			// Drops that did not start from a row press, or whose row holds no Mapping, are
			// ignored.
			if(_clickedLbi == null || !(_clickedLbi.DataContext is Mapping)) return;

			Mapping droppedData = _clickedLbi.DataContext as Mapping;
			Mapping target = ((ListBoxItem)sender).DataContext as Mapping;

			SwapMappings(droppedData, target);
		}
		
		/// <summary>
		/// Moves the dragged row next to the target rather than swapping the two: with A,B,C,D,
		/// dragging A onto C gives B,C,A,D; dragging D onto B gives A,D,B,C.
		/// </summary>
		void SwapMappings(Mapping droppedData, Mapping target)
		{
			int removedIdx  = Mappings.IndexOf(droppedData);
			int targetIdx	= Mappings.IndexOf(target);

			if(removedIdx < targetIdx)
			{
				// Inserting first past the target and then removing the earlier slot leaves the
				// dragged row just after the target.
				Mappings.Insert(targetIdx + 1, droppedData);
				Mappings.RemoveAt(removedIdx);
			}
			else
			{
				// Inserting before the source row shifts it one place down, so the old copy is
				// removed at its index plus one; dropping a row on itself leaves the order
				// unchanged.
				int remIdx = removedIdx + 1;
				if(Mappings.Count + 1 > remIdx)
				{
					Mappings.Insert(targetIdx, droppedData);
					Mappings.RemoveAt(remIdx);
				}
			}

			// NewIndex and DisplayIndex depend on list positions, so they are recomputed after
			// every move.
			UpdateMappingIndicies();
		}

		#endregion Drag&Drop


		#region BUTTONS---------

		protected void OnSaveClicked(object sender,RoutedEventArgs e)
		{
			if(SelectedSurfaceXml == null) return;
            {
			    int idx = -1;
			    // The edits below work on a string copy of the default surface, so the default
			    // tree is not changed in this branch.
			    string userSurface = SelectedSurfaceXml.ToString();

			    if(IgnoreSurfaceBtnDuplicates)//part of workaround for changing geminijr just on 2 DSKROWS
			    {
				    foreach(XElement bank in SelectedSurfaceXml.Elements("surface_bank").ToList())
				    {
					    foreach(XElement source in bank.Elements("source"))
					    {
						    // Every source in every bank is counted here, so idx follows the same
						    // order as the Mapping indices only where those were built the same
						    // way.
						    ++idx;
						    string newSrc = null;
						    string oldSrc = null;

						    IEnumerable<Mapping> newSrcList = Mappings.Where(m => m.NewIndex == idx);
						    if(newSrcList.Count() >= 1)
							    newSrc = newSrcList.First().Source;

						    IEnumerable<Mapping> oldSrcList = Mappings.Where(m => m.OldIndex == idx);
						    if(oldSrcList.Count() >= 1)
							    oldSrc = oldSrcList.First().Source;

						    // Every whole-word occurrence of the old source in the surface text
						    // becomes "_new_" plus the new one; "_" is a word character, so the
						    // prefix stops later replacements from matching a name just written.
						    if(newSrc != null && oldSrc != null && !string.Equals(newSrc, oldSrc, StringComparison.OrdinalIgnoreCase))
							    userSurface = Regex.Replace(userSurface, "\\b" + oldSrc + "\\b", "_new_" + newSrc);
					    }
				    }
				    // Once all positions are handled the prefix is stripped, e.g. "_new_bfr2"
				    // becomes "bfr2".
				    userSurface = userSurface.Replace("_new_", "");

				    XElement tempSurf = XElement.Parse(userSurface);
				
				    if(tempSurf != null)
				    {
					    foreach(XElement bank in tempSurf.Elements("surface_bank").Where(bank => string.Equals("stripX_dskrow", (string)bank.Attribute("rowtype")) || string.Equals("stripX", (string)bank.Attribute("rowtype"))).ToList())
					    {
						    // Numbering restarts at bank "1", so each bank group's sources map to
						    // rows from position 0 on.
						    if(bank.Attribute("bank").Value.Equals("1"))
							    idx = -1;

						    foreach(XElement source in bank.Elements("source"))
						    {
							    ++idx;

							    Mapping m = Mappings.ElementAt<Mapping>(idx);
							    if(m != null)
							    {
								    // Each written source stores "None" or its DefSource as its
								    // value, plus "isblank" and "defsrc" attributes, which
								    // RefreshMappingsList reads back.
								    source.SetValue(m.IsBlank ? blankBtn : m.DefSource);
								    source.SetAttributeValue("isblank", m.IsBlank);
								    source.SetAttributeValue("defsrc", m.DefSource);
							    }
						    }
					    }
					    userSurface = tempSurf.ToString();
				    }
			    }
			    else
			    {
				    // This branch writes the row values straight into the default tree's surface
				    // element in memory before copying it as text.
				    foreach(XElement bank in SelectedSurfaceXml.Elements("surface_bank").Where(bank => string.Equals("stripX_dskrow", (string)bank.Attribute("rowtype")) || string.Equals("stripX", (string)bank.Attribute("rowtype"))).ToList())
				    {
					    if(bank.Attribute("bank").Value.Equals("1"))
						    idx = -1;

					    foreach(XElement source in bank.Elements("source"))
					    {
						    ++idx;

						    Mapping m = Mappings.ElementAt(idx);
						    if(m !=  null)
						    {
							    source.SetValue(m.IsBlank ? blankBtn : m.DefSource);
							    source.SetAttributeValue("isblank", m.IsBlank);
							    source.SetAttributeValue("defsrc", m.DefSource);
						    }
					    }
				    }
                    userSurface = SelectedSurfaceXml.ToString();
                }

			    // The surface replaces the user file's copy, or is appended to the user product
			    // when the user file does not hold this surface yet.
			    XElement savedSurface = XElement.Parse(userSurface);
			    // When the user file has this product but not this surface, the surface is
			    // appended; otherwise the setter replaces the existing copy, which does nothing
			    // when no copy exists.
			    if(UserSelectedSurfaceXml == null && _userCurrentProductXml != null)
				    _userCurrentProductXml.Add(savedSurface);
			    else
				    UserSelectedSurfaceXml = savedSurface;

			    try
			    {
				    // The user folder is created first, since it may not exist before the first
				    // save.
				    Directory.CreateDirectory(Path.GetDirectoryName(UserConfigPath));						
				    _userMappingsXml.Save(UserConfigPath);
				    // Reloading rereads both files and rebuilds the list, so indices match the
				    // saved file.
				    LoadFromConfigFiles( );
			    }
			    catch(Exception ex)
			    {
				    MessageBox.Show(ex.Message.ToString());
			    }
            }
		}

		protected void OnRevertClicked(object sender,RoutedEventArgs e)
		{
			// Max below needs at least one row, which this return ensures.
			if(Mappings.Count < 1) return;

			var TempMappings = Mappings.ToList();
			int idx;

			Mappings.Clear();
			// Rebuilds the list in index order, from 0 up to the largest OldIndex or UserIndex.
			for(idx = 0; idx <= TempMappings.Max(m => Math.Max(m.OldIndex, m.UserIndex)); idx++)
			{
			
				// At each index a row placed there by the user file comes first, with its original
				// blank state and source restored; otherwise the row with that default index is
				// used.
				var searchListnew = TempMappings.Where(m => m.UserIndex >= 0 && m.UserIndex == idx);
                var searchListOld = TempMappings.Where(m => m.OldIndex == idx);

				if(searchListnew.Count() != 0)
				{
					if(searchListnew.First().OriginalBlankState != null)
					{
						searchListnew.First().IsBlank = (bool)searchListnew.First().OriginalBlankState;
						searchListnew.First().Source = searchListnew.First().DefSource;
					}
				}

				// An index claimed by neither kind of row is skipped, so the list can get shorter
				// but never holds gaps.
				if(searchListOld.Count() != 0 || searchListnew.Count() != 0)
						Mappings.Add(searchListnew.Count()>0? searchListnew.First() : searchListOld.First());

				}
			UpdateMappingIndicies();
		}

		protected void OnRestoreOriginalClicked(object sender,RoutedEventArgs e)
		{
			try
			{
				// Removing the user file makes LoadFromConfigFiles fall back to the embedded
				// resource for the user tree.
				if(File.Exists(UserConfigPath))
				{
					File.Delete(UserConfigPath);
				}
				LoadFromConfigFiles();
			}
			catch
			{
				MessageBox.Show("Failed to delete custom mappings. Please shutdown all other applications and try again.", "Delete Failed");
			}
		}
		#endregion Buttons

		#region IMPORTEXPORT----
		protected void OnImportClicked(object sender,RoutedEventArgs e)
		{
			if(!Directory.Exists(ExportedMappingsPath)) Directory.CreateDirectory(ExportedMappingsPath);

			OpenFileDialog importDlg = new OpenFileDialog();
			importDlg.Title = "Import Mappings File";
			importDlg.Filter = "Mappings Files (*.ntm)|*.ntm";
			importDlg.Multiselect = true;
			importDlg.InitialDirectory = ExportedMappingsPath;
			bool validKeyFile = false;

			// Only FileName is used, so of several selected files just one is imported.
			if(importDlg.ShowDialog().Value && File.Exists(importDlg.FileName))
			{
				try
				{
					// Parsing the file checks only that it is well-formed XML; its product and
					// surface elements are not checked.
					var isSave = XElement.Load(importDlg.FileName);
					
					validKeyFile = true;
				}
				catch
				{
					validKeyFile = false;
				}

				if(!validKeyFile)
				{
					MessageBox.Show("File is not valid mappings XML. Import canceled.");
					return;
				}

				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(UserConfigPath));							
					// The chosen file overwrites the user mappings, and the reload applies it at
					// once.
					File.Copy(importDlg.FileName, UserConfigPath, true);
					LoadFromConfigFiles();
				}
				catch
				{
					MessageBox.Show("Import failed, user mappings file in use.");
				}
			}
		}

		protected void OnExportClicked(object sender,RoutedEventArgs e)
		{
			if(!Directory.Exists(ExportedMappingsPath)) Directory.CreateDirectory(ExportedMappingsPath);

			SaveFileDialog exportDlg = new SaveFileDialog();
			exportDlg.Title = "Export Mappings File";
			exportDlg.DefaultExt = "ntm";
			exportDlg.Filter = "Mappings Files (*.ntm)|*.ntm";
			// The suggested name is today's date as year-month-day, with the "ntm" extension added
			// by the dialog.
			exportDlg.FileName = DateTime.Now.ToString("yyyy-MM-dd");
			exportDlg.InitialDirectory = ExportedMappingsPath;

			if(exportDlg.ShowDialog().GetValueOrDefault())
			{
				try
				{
					// Exports the user file when it exists, otherwise the default file; if neither
					// exists the copy fails and the message is shown.
					File.Copy(File.Exists(UserConfigPath) ? UserConfigPath : DefaultConfigPath, exportDlg.FileName, true);
				}
				catch
				{
					MessageBox.Show("Export failed, file in use.");
				}
			}
		}
		#endregion Import/Export
		
		private void MyCheckBox_Click(object sender, RoutedEventArgs e)
		{
			// Uses the row recorded on mouse down rather than the checkbox's own data context.
			if(_clickedLbi == null || !(_clickedLbi.DataContext is Mapping)) return;

			if(sender is CheckBox)
			{
				Mapping w = _clickedLbi.DataContext as Mapping;
				if(w != null)
					w.UpdateNewIndex();
			}
		}
		
		private void ClickAwayTextBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Text changes caused by UpdateMappingIndicies rewriting DisplayIndex are not treated
			// as typed input.
			if(UpdatingIndices == true) return;

			var s  = sender as TextBox;
			if(s != null)
			{
				Mapping d = s.DataContext as Mapping;
				int newval;

				var n = s.Text;
				// Only whole numbers from 1 to the row count move a row, e.g. typing 3 in a list
				// of five targets the third row.
				if(d != null && int.TryParse(n, out newval) && newval >= 1 && newval <= Mappings.Count)
				{
					Mapping target = Mappings.ElementAt(newval-1);
					// The move waits 555 ms through the debouncer, so typing "12" acts on the
					// final value instead of moving to row 1 first.
					debounceDisplayIndexChanged.Debounce(555, (srcMap,trgMap) => { SwapMappings(srcMap,trgMap); }, d, target, System.Windows.Threading.DispatcherPriority.Normal,Application.Current.Dispatcher );
				}
				else
				{
					bool omitDebounce = true;
					// Invalid text cancels any pending move through the omit flag with an empty
					// action, then renumbering puts the displayed positions back.
					debounceDisplayIndexChanged.Debounce<Mapping, Mapping>(0, (srcMap,trgMap) => { }, null, null, System.Windows.Threading.DispatcherPriority.Normal, Application.Current.Dispatcher, omitDebounce);
					UpdateMappingIndicies();
				}
			}
		}

		/// <summary>
		/// Returns the first embedded resource whose name ends with the mappings file name, or null
		/// when none does; the caller disposes it.
		/// </summary>
		public Stream GetProductSurfaceMappingsRscStream()
		{
			Stream retStream = null;
			var resourceNames = Assembly.GetExecutingAssembly().GetManifestResourceNames();
			foreach (var name in resourceNames)
			{
				if (name.EndsWith("product_surface_mappings.xml"))
				{
					retStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
					break;
				}
			}
			return retStream;
		}

		#endregion Methods
	}
}
