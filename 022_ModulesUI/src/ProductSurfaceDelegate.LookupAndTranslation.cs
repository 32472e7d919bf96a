/*
 * Loads the product-to-surface lookup tables that map each surface, row type and bank to an
 * ordered list of source names, and translates switcher state changes into per-surface shortcut
 * states. InitLookupDictionary picks a user and a default mappings file, falling back to an
 * embedded resource. It fills _lookupDictionary and _defLookupDictionary through
 * BuildLookupDictionary, which also sets _surfaceProduct and _surfaceNameTranslations. It then
 * attaches the shortcut and state-change handlers and replays queued surface connections. The
 * Translate handlers later turn an incoming input name into an index in those source lists and
 * send it to the shortcut name a connected surface listens on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Win32Utilities = FrameWork.Win32Utilities;
namespace Modules.UI
{
    public partial class ProductSurfaceDelegate
    {
        /// <summary>
        /// Must run before the Translate handlers can produce anything, because they read
        /// _lookupDictionary and _surfaceProduct, which are filled here. The user file wins over
        /// the default file, and the embedded resource is the last resort. Handlers are attached
        /// and _IsInitialized is set inside the main block, after both tables exist.
        /// </summary>
        public void
    InitLookupDictionary(string ProductSurfaceConfigFilename, IEnumerable<string> configDirs)
        {
            // BuildLookupDictionary compares this name with the registration product type to
            // choose which product element of the XML to load.
            _currentProduct = FrameWork.Versions.CLR.Access.ProductName();
            var regObj = FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject();
            var productType = regObj.ProductType();

            //Get User Defaults Locations (file and directory location)
            string productSurfaceConfigFilePath_User = string.Empty;
            string productSurfaceConfigFilePath_Default = string.Empty;

            // Get the paths for each of the files that match the filename
            string localAppDataPath = Environment.GetEnvironmentVariable("LOCALAPPDATA");

            foreach (var path in configDirs.Select(dir => Path.Combine(dir, ProductSurfaceConfigFilename)))
            {
                if (path.StartsWith(localAppDataPath, StringComparison.OrdinalIgnoreCase))
                {
                    // Both branches assign only while the user path is still empty, so the first
                    // local path is kept whatever the brand setting says; only the debug label
                    // ("user1" or "user2") differs.
                    if (!string.IsNullOrEmpty(FrameWork.Versions.CLR.Access.Setting("/product/brand")) && FrameWork.Versions.CLR.Access.Setting("/product/brand").ToLower().Contains("selroto"))
                    {
                        if (String.IsNullOrEmpty(productSurfaceConfigFilePath_User))
                        {
                            productSurfaceConfigFilePath_User = path;
                            Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}", "user1", productSurfaceConfigFilePath_User), "Surface.Config.Path.TC");
                        }
                    }
                    else if (String.IsNullOrEmpty(productSurfaceConfigFilePath_User))
                    {
                        productSurfaceConfigFilePath_User = path;
                        Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}", "user2", productSurfaceConfigFilePath_User), "Surface.Config.Path.TC");
                    }
                }
                else
                {
                    // No emptiness check here, so the last non-local directory in configDirs wins.
                    productSurfaceConfigFilePath_Default = path;
                }
            }
            // A single flag covers both files: it is set if the user file or the default file is
            // still missing after the searches below. This is why the embedded stream can be used
            // for either table.
            bool needsEmbeddedDefault = false;

            string userSelrotoLocalAppDir = Path.Combine(localAppDataPath, "Selroto");
            string userZennoNiaLocalAppDir = Path.Combine(localAppDataPath, "ZennoNia");

            //Always, check default User Locations [temporary code for compatibility]
            // 1. Make sure we don't already have a valid user conf path
            // 2. Look for directory equivalent to ZennoNia/<productFolder> to see if there's anything from prior installation
            // 3. Overwrite User Path if we have it
            if (!File.Exists(productSurfaceConfigFilePath_User) && Directory.Exists(userZennoNiaLocalAppDir))
            {
                // The search is recursive and takes the first match in enumeration order; the
                // break stops after that one file. It runs only when the candidate from configDirs
                // does not exist. File.Exists returns false for an empty path.
                foreach (var file in Directory.EnumerateFiles(userZennoNiaLocalAppDir, "product_surface_mappings.xml", SearchOption.AllDirectories))
                {
                    productSurfaceConfigFilePath_User = file;
                    break;
                }
            }

            //Look/Overwrite User Path into Selroto/... Directory if we find it 
            if (!File.Exists(productSurfaceConfigFilePath_User) && Directory.Exists(userSelrotoLocalAppDir))
            {
                // The second folder is searched only if the first search found no existing file,
                // so a file under the first folder takes precedence.
                foreach (var file in Directory.EnumerateFiles(userSelrotoLocalAppDir, "product_surface_mappings.xml", SearchOption.AllDirectories))
                {
                    productSurfaceConfigFilePath_User = file;
                    break;
                }
            }

            //If we don't find either Selroto/ZennoNia User Directories, then we need to try using the embedded user config as fall back
            if (!File.Exists(productSurfaceConfigFilePath_User))
                needsEmbeddedDefault = true;

            //Default File Locations
            string programDataPath = Environment.GetEnvironmentVariable("PROGRAMDATA");
            string globalSelrotoAppDir = Path.Combine(programDataPath, "Selroto");
            string globalZennoNiaAppDir = Path.Combine(programDataPath, "ZennoNia");

            //Always, check for ZennoNia Locations
            // 1. Make sure we don't already have a valid default conf path
            // 2. Look for directory equivalent to ZennoNia/<productFolder> to see if there's anything from prior installation
            // 3. Overwrite default Path if we have it
            if (!File.Exists(productSurfaceConfigFilePath_Default) && Directory.Exists(globalZennoNiaAppDir))
            {
                foreach (var file in Directory.EnumerateFiles(globalZennoNiaAppDir, "product_surface_mappings.xml", SearchOption.AllDirectories))
                {
                    productSurfaceConfigFilePath_Default = file;
                    break;
                }
            }

            //Look/Overwrite Default Path into PROGRAMDATA/Selroto/... Directory if we find it 
            if (!File.Exists(productSurfaceConfigFilePath_Default) && Directory.Exists(globalSelrotoAppDir))
            {
                foreach (var file in Directory.EnumerateFiles(globalSelrotoAppDir, "product_surface_mappings.xml", SearchOption.AllDirectories))
                {
                    productSurfaceConfigFilePath_Default = file;
                    break;
                }
            }

            // A missing default file raises the same flag as a missing user file. Each table still
            // prefers its own real file, because File.Exists is checked first below.
            if (!File.Exists(productSurfaceConfigFilePath_Default))
                needsEmbeddedDefault = true;

            Trace.WriteLine(productSurfaceConfigFilePath_Default, "DefaultConfigPath");
            Trace.WriteLine(productSurfaceConfigFilePath_User, "UserConfigPath");

            Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}", "default", productSurfaceConfigFilePath_Default), "Surface.Config.Path.TC");
            Win32Utilities.Utilities.FrameworkDebugOutput(string.Format("{0}:{1}", "user", productSurfaceConfigFilePath_User), "Surface.Config.Path.TC");

            // Either a file exists or the flag was set because one is missing, so in practice the
            // tables and handlers are always set up here.
            if ((File.Exists(productSurfaceConfigFilePath_User) || File.Exists(productSurfaceConfigFilePath_Default)) || needsEmbeddedDefault)
            {
                // A fresh dictionary each call, so a repeat call replaces the table instead of
                // merging into it.
                _lookupDictionary = new Dictionary<SurfaceBank, List<string>>();

                if (File.Exists(productSurfaceConfigFilePath_User))
                {
                    BuildLookupDictionary(_lookupDictionary, productSurfaceConfigFilePath_User);
                }
                //Take the embedded User Product Surface Mappings as fall back
                else if (needsEmbeddedDefault)
                {
                    // configFilename is passed as empty, so BuildLookupDictionary reads from the
                    // stream. The using block disposes the stream once parsing is done.
                    using (Stream rscStream = GetProductSurfaceMappingsRscStream())
                    {
                        Win32Utilities.Utilities.FrameworkDebugOutput("User Internal ProductSurface Mappings #1", "PROD_SURF_MAP_LOC");
                        BuildLookupDictionary(_lookupDictionary, string.Empty, rscStream);
                    }
                }

                //Build COntrol Surface Lookup Dictionary
                if (File.Exists(productSurfaceConfigFilePath_Default))
                {
                    Win32Utilities.Utilities.FrameworkDebugOutput("Default ProductSurface Mappings Exist!", "PROD_SURF_MAP_LOC");
                    // The default table is only created on these two paths; the fallback check
                    // below reads its Count.
                    _defLookupDictionary = new Dictionary<SurfaceBank, List<string>>();
                    BuildLookupDictionary(_defLookupDictionary, productSurfaceConfigFilePath_Default);
                }
                //If we don't find either Selroto/ZennoNia Default Directories, then we need to try using the embedded default config as fall back
                else if (needsEmbeddedDefault)
                {
                    // A second resource stream is opened because the first one was disposed after
                    // the user table was built.
                    _defLookupDictionary = new Dictionary<SurfaceBank, List<string>>();
                    using (Stream rscStream = GetProductSurfaceMappingsRscStream())
                    {
                        Win32Utilities.Utilities.FrameworkDebugOutput("Default Internal ProductSurface Mappings #3", "PROD_SURF_MAP_LOC");
                        BuildLookupDictionary(_defLookupDictionary, string.Empty, rscStream);
                    }
                }

                //if we can't find the user location, we will use the other file as backup
                if (_lookupDictionary.Count == 0 && _defLookupDictionary.Count != 0)
                {
                    // A user table with no entries means the file had no element for this product.
                    // The copy is a new dictionary that holds the same List instances as the
                    // default table.
                    _lookupDictionary = new Dictionary<SurfaceBank, List<string>>(_defLookupDictionary);
                    if (!File.Exists(productSurfaceConfigFilePath_User))
                        try
                        {
                            // Saves the default XML as the user file so the next start finds a
                            // real user file. Any failure here, such as an unwritable folder, is
                            // swallowed so initialization carries on.
                            Directory.CreateDirectory(Path.GetDirectoryName(productSurfaceConfigFilePath_User));
                            XElement.Load(productSurfaceConfigFilePath_Default).Save(productSurfaceConfigFilePath_User);
                        }
                        catch
                        {
                        }
                }

                // Records the surface-prefixed shortcut names attached below so the same name is
                // not attached twice in the first loop.
                HashSet<string> macroShortcutSet = new HashSet<string>();
                HashSet<string> shortcutSet = new HashSet<string>();

                // The loops run over every combination of distinct surfaces, row types and banks,
                // even combinations with no entry in the table. Only row types listed in
                // _supportedShortcuts produce names.
                foreach (string surface in _lookupDictionary.Keys.Select(k => k.Surface).Distinct())
                {
                    foreach (string rowtype in _lookupDictionary.Keys.Select(k => k.RowType).Distinct())
                    {
                        foreach (int bank in _lookupDictionary.Keys.Select(k => k.Bank).Distinct())
                        {
                            if (_supportedShortcuts.ContainsKey(rowtype))
                            {
                                foreach (string action in _supportedShortcuts[rowtype])
                                {
                                    bool is_gemini = surface.StartsWith(_gemini);
                                    // For surface "cs850", bank 2, row "main" and action "a_row",
                                    // this gives "cs850_bank2_main_a_row". For a surface starting
                                    // with _gemini the bank is left out, giving
                                    // "<surface>_bank_main_a_row", so every bank yields the same
                                    // name.
                                    string macroShortcut = string.Format("{0}_bank{1}_{2}_{3}", surface, is_gemini ? string.Empty : bank.ToString(), rowtype, action);
                                    // The set lookup uses the name before the "main_toggle" to
                                    // "toggle" replacement, while the set stores it after.
                                    // Example: "x_bank1_main_toggle" is stored as
                                    // "x_bank1_toggle".
                                    if (!macroShortcutSet.Contains(macroShortcut))
                                    {
                                        macroShortcut = macroShortcut.Replace("main_toggle", "toggle");
                                        m_shortKuts.AttachToShortcut(macroShortcut, HandleShortcut);
                                        macroShortcutSet.Add(macroShortcut);
                                    }
                                }
                            }
                        }
                    }
                }
                //Attach to state changes from minics and pass it down to all banks
                foreach (string minics in _lookupDictionary.Keys.Select(k => k.Surface).Distinct())
                {
                    // These names are built exactly as TranslateMainDSKStateChange builds them.
                    // For "cs450", bank 1 and "main_dskrow", this gives
                    // "cs450_bank1_main_dsk1_select" and "cs450_bank1_main_dsk2_select".
                    if (ControlsHelper.FastEquals(minics, "cs850") || ControlsHelper.FastEquals(minics, "cs450"))
                    {
                        foreach (string rowtype in _lookupDictionary.Keys.Select(k => k.RowType).Distinct())
                        {
                            if (ControlsHelper.FastEquals(rowtype, "main_dskrow"))
                            {
                                foreach (int bank in _lookupDictionary.Keys.Select(k => k.Bank).Distinct())
                                {
                                    if (_supportedShortcuts.ContainsKey(rowtype))
                                    {
                                        foreach (string rowsuffix in new[] { "_dsk1_select", "_dsk2_select" })
                                        {
                                            string shortrowtype = rowtype.Replace("_dskrow", rowsuffix);
                                            string macroShortcut = string.Format("{0}_bank{1}_{2}", minics, bank.ToString(), shortrowtype);
                                            m_shortKuts.AttachToShortcut(macroShortcut, HandleShortcut);
                                            macroShortcutSet.Add(macroShortcut);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (ControlsHelper.FastEquals(minics, "tcs"))
                    {
                        foreach (string rowtype in _lookupDictionary.Keys.Select(k => k.RowType).Distinct())
                        {
                            if (ControlsHelper.FastEquals(rowtype, "main_virtualinputs"))
                            {
                                foreach (string rowsuffix in new[] { "a_row", "b_row" })
                                {
                                    // Gives "tcs_main_virtualinputs_a_row" and "..._b_row", the
                                    // targets TranslateTCSStateChange writes for the A and B rows.
                                    string macroShortcut = string.Format("{0}_{1}_{2}", "tcs", "main_virtualinputs", rowsuffix);
                                    m_shortKuts.AttachToShortcut(macroShortcut, HandleTCSShortcut);
                                    macroShortcutSet.Add(macroShortcut);
                                }
                            }
                            else if (ControlsHelper.FastEquals(rowtype, "virtualinputs_dskrow"))
                            {
                                foreach (string rowsuffix in new[] { "bank1", "bank2" })
                                {
                                    // Gives "tcs_main_virtualinputs_dskrow_bank1" and "..._bank2",
                                    // matching the map in TranslateTCSStateChange.
                                    string macroShortcut = string.Format("{0}_{1}_{2}", "tcs", "main_virtualinputs_dskrow", rowsuffix);
                                    m_shortKuts.AttachToShortcut(macroShortcut, HandleTCSShortcut);
                                    macroShortcutSet.Add(macroShortcut);
                                }
                            }
                        }
                    }
                    else if (ControlsHelper.FastEquals(minics, "swit45") || ControlsHelper.FastEquals(minics, "minics"))
                    {
                        foreach (string rowtype in _lookupDictionary.Keys.Select(k => k.RowType).Distinct())
                        {
                            if (ControlsHelper.FastEquals(rowtype, "main"))
                            {
                                foreach (string rowsuffix in new[] { "bank1_a_row", "bank1_b_row", "bank1_toprow", "bank2_a_row", "bank2_b_row", "bank2_toprow" })
                                {
                                    // For "minics" and "bank2_toprow", the shortcut name is
                                    // "minics_bank2_toprow".
                                    string macroShortcut = string.Format("{0}_{1}", minics, rowsuffix);
                                    m_shortKuts.AttachToShortcut(macroShortcut, HandleMiniCSShortcut);
                                    macroShortcutSet.Add(macroShortcut);
                                    // Split('_')[0] is the bank part, so removing it and its
                                    // underscore gives "minics_toprow". Both banks give the same
                                    // state name, so each row's state handler is attached once per
                                    // bank.
                                    macroShortcut = macroShortcut.Replace(rowsuffix.Split('_')[0] + "_", string.Empty);
                                    m_shortKuts.AttachToStateChange(macroShortcut, HandleMiniCSState);
                                }
                            }
                        }
                    }
                }
                // Title preset selections on these six surface prefixes all go to one handler. The
                // same six prefixes are used by TranslateFrameBufferStateChange.
                foreach (string csName in new[] { "cs8000", "tc1l", "strip1", "strip2", "strip3", "strip4" })
                {
                    m_shortKuts.AttachToShortcut(csName + "_framebuffer_title_select_anim_preset", TranslateCSesShortcutChange);
                    m_shortKuts.AttachToShortcut(csName + "_framebuffer_title_select_data_preset", TranslateCSesShortcutChange);
                }
                //foreach row_type in surface
                foreach (string rowType in _lookupDictionary.Keys.Select(k => k.RowType).Distinct())
                {
                    if (_supportedShortcuts.ContainsKey(rowType))
                    {
                        foreach (string action in _supportedShortcuts[rowType])
                        {
                            // For row type "main" and action "a_row", the state name is
                            // "main_a_row_named_input". The first loop stores surface-prefixed
                            // names, so the check here is against those names.
                            string stateMacro = String.Join("_", new string[] { rowType, action, "named_input" });
                            if (!macroShortcutSet.Contains(stateMacro))
                            {
                                m_shortKuts.AttachToStateChange(stateMacro, TranslateStateChange);
                                shortcutSet.Add(stateMacro);
                            }
                        }
                    }
                }
                //need to attach to the main_dskrow shortcut too
                m_shortKuts.AttachToStateChange("main_dsk1_select_named_input", TranslateMainDSKStateChange);
                m_shortKuts.AttachToStateChange("main_dsk2_select_named_input", TranslateMainDSKStateChange);
                // Each strip prefix is combined with each virtual-input row type and three fixed
                // suffixes, all sent to TranslateStateChange.
                foreach (string stripPrefix in _stripes_prefix)
                {
                    foreach (string rowType in VirtualInputsOptions)
                    {
                        m_shortKuts.AttachToStateChange(stripPrefix + _underline + rowType + _rowtoggle_ac_row_named_input, TranslateStateChange);
                        m_shortKuts.AttachToStateChange(stripPrefix + _underline + rowType + _rowtoggle_bd_row_named_input, TranslateStateChange);
                        m_shortKuts.AttachToStateChange(stripPrefix + _underline + rowType + _dskrow_select_named_input, TranslateStateChange);
                    }
                }

                //For TCSes
                m_shortKuts.AttachToStateChange("tcs_a_row_named_input", TranslateTCSStateChange);
                // The A and B row names take the per-bank path in TranslateTCSStateChange; the two
                // DSK names take its column-lookup path.
                m_shortKuts.AttachToStateChange("tcs_b_row_named_input", TranslateTCSStateChange);
                m_shortKuts.AttachToStateChange("tcs_dsk1_select_named_input", TranslateTCSStateChange);
                m_shortKuts.AttachToStateChange("tcs_dsk2_select_named_input", TranslateTCSStateChange);

                // The framebuffer selection is rebroadcast to six surface prefixes by
                // TranslateFrameBufferStateChange.
                m_shortKuts.AttachToStateChange("framebuffer_select", TranslateFrameBufferStateChange);

                //For PTZs
                foreach (string ptzshortStuff in ControlsHelper.RepeatStringWithIndexAppended("ptz_input", 16))
                {
                    // The handler turns the number in each name into an index counted from one, so
                    // these names must carry that number for the handler to find its slot.
                    m_shortKuts.AttachToStateChange(ptzshortStuff + "_set_auto_focus", TranslatePTZStateChange);
                    m_shortKuts.AttachToStateChange(ptzshortStuff + "_set_auto_iris", TranslatePTZStateChange);
                }

                // Set before replaying the queued surfaces so that HandleSurfaceConnected sees the
                // tables as ready. The loop iterates a ToList copy, so changes to
                // _startupConnectedSurfaces during the calls do not disturb it.
                _IsInitialized = true;
                //Execute connection made on startup
                foreach (string surfaceName in _startupConnectedSurfaces.ToList())
                {
                    HandleSurfaceConnected(surfaceName, true);
                }
                // Cleared so each queued connection is replayed only once.
                _startupConnectedSurfaces.Clear();
                HandleSurfaceConnected("Keyboard", false);
            }
        }

        /// <summary>
        /// Returns false only when the key's "product" value matches one of the three names below,
        /// ignoring case. A null key, a missing value or any exception while reading gives true.
        /// </summary>
        public bool IsZennoNiaProduct(Microsoft.Win32.RegistryKey version_key)
        {
            bool retVal = true;
            try
            {
                var value = version_key?.GetValue("product");
                if (string.Equals(value?.ToString(), "Verdi", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(value?.ToString(), "Vectar", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(value?.ToString(), "vPCR_SW", StringComparison.OrdinalIgnoreCase))
                {
                    retVal = false;
                }
            }
            catch
            {
                return retVal;
            }
            return retVal;
        }
        /// <summary>
        /// Adds entries for the current product to TheLookUp and records surface name translations.
        /// Keys for the same surface, row type and bank overwrite earlier ones, because assignment
        /// uses the indexer. Also sets _surfaceProduct, which the Translate handlers use to build
        /// their lookup keys.
        /// </summary>
        void BuildLookupDictionary(Dictionary<SurfaceBank, List<string>> TheLookUp, string configFilename, Stream stream = null)
        {
            // With no stream and no existing file there is nothing to parse, and TheLookUp is left
            // unchanged.
            if (!File.Exists(configFilename) && stream == null)
            {
                return;
            }
            XElement root = stream == null ? XElement.Load(configFilename) : XElement.Load(stream);

            var regObj = FrameWork.Versions.Base.CLR.Registration.GetRegistrationObject();
            var productType = regObj.ProductType();
            // A registration type such as "X_SW" that differs from _currentProduct "X" selects the
            // "X_SW" product element. Otherwise the element named after _currentProduct is used.
            bool isSW = (ControlsHelper.NotEquals(productType.ToString(), _currentProduct) && productType.ToString().EndsWith("_SW"));

            _surfaceProduct = isSW ? productType.ToString() : _currentProduct;
            Win32Utilities.Utilities.FrameworkDebugOutput("BuildLookupDictionary for Product: " + this._surfaceProduct, "PROD_SURF_MAP_LOC");
            // Only product elements whose name attribute equals _surfaceProduct, ignoring case,
            // are read. A file with no such element leaves the table empty.
            foreach (var product in root.Elements("product").Where(el => String.Equals(_surfaceProduct, (string)el.Attribute("name"), StringComparison.OrdinalIgnoreCase)))
            {
                foreach (var surface in product.Elements("surface"))
                {
                    foreach (var bank in surface.Elements("surface_bank"))
                    {
                        string offical_name = (string)product.Attribute("name");
                        string surface_name = (string)surface.Attribute("name");
                        // Up to three module names are mapped to the surface's name attribute. The
                        // mapping is rewritten once per surface_bank with the same values, and a
                        // later surface that uses the same module name replaces the earlier
                        // mapping.
                        if (surface.HasAttribute("module_name"))
                        {
                            _surfaceNameTranslations[(string)surface.Attribute("module_name")] = surface_name;
                        }
                        if (surface.HasAttribute("module_name2"))
                        {
                            _surfaceNameTranslations[(string)surface.Attribute("module_name2")] = surface_name;
                        }
                        if (surface.HasAttribute("module_name3"))
                        {
                            _surfaceNameTranslations[(string)surface.Attribute("module_name3")] = surface_name;
                        }
                        if (!String.IsNullOrEmpty(offical_name) && !String.IsNullOrEmpty(surface_name))
                        {
                            string bankstr = (string)bank.Attribute("bank");
                            int banknumber = 1;
                            // TryParse sets the out value to 0 when it fails, so a missing or
                            // non-numeric bank attribute gives bank 0, not the initial 1.
                            int.TryParse(bankstr, out banknumber);
                            List<string> sources = new List<string>();
                            SurfaceBank surfaceSwitcherPair = new SurfaceBank(offical_name, surface_name, (string)bank.Attribute("rowtype"), banknumber);
                            foreach (var source in bank.Elements("source"))
                            {
                                // Sources are stored in lower case, and the handlers lower-case
                                // incoming input names before IndexOf, so the match ignores case
                                // and the list position becomes the state value.
                                sources.Add(source.Value.ToLower());
                            }

                            // A row type such as "stripX_virtualinputs" is stored as strip1 to
                            // strip4 and also as "main_virtualinputs". All five keys share the
                            // same sources list.
                            if (surfaceSwitcherPair.RowType.Contains("stripX"))
                            {
                                for (int i = 0; i < 4; i++)
                                {
                                    string stripid = surfaceSwitcherPair.RowType.Replace("stripX", "strip" + (i + 1).ToString());
                                    SurfaceBank ssp = new SurfaceBank(surfaceSwitcherPair.Product, surfaceSwitcherPair.Surface, stripid, surfaceSwitcherPair.Bank);
                                    TheLookUp[ssp] = sources;
                                }
                                var main_ssp = new SurfaceBank(surfaceSwitcherPair.Product, surfaceSwitcherPair.Surface, surfaceSwitcherPair.RowType.Replace("stripX", "main"), surfaceSwitcherPair.Bank);
                                TheLookUp[main_ssp] = sources;
                            }
                            else
                            {
                                TheLookUp[surfaceSwitcherPair] = sources;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles the main DSK1 and DSK2 named-input changes. For each connected cs450 or cs850
        /// surface and each bank that has a "main_dskrow" entry, it sends the input's position in
        /// that bank's source list.
        /// </summary>
        protected void TranslateMainDSKStateChange(object sender, FeedbackEventArgs args)
        {
            if (!(args.Value is string str))
            {
                return;
            }
            string inputname = str.ToLower();
            string rowType = "main_dskrow";
            // The DSK number comes from the triggering shortcut name:
            // "main_dsk2_select_named_input" gives 2. A name with neither DSK gives no value, and
            // nothing is sent.
            int? dsk_number_from_name = args.ShortcutName.Contains("dsk1") ? 1 : args.ShortcutName.Contains("dsk2") ? 2 : new int?();
            if (string.IsNullOrEmpty(rowType) && !dsk_number_from_name.HasValue)
            {
                return;
            }
            if (this._supportedShortcuts.ContainsKey(rowType) && dsk_number_from_name.HasValue)
            {
                foreach (string stateSurface in this._lookupDictionary.Keys.Select(k => k.Surface).Distinct())
                {
                    bool is_450 = stateSurface.StartsWith("cs450");
                    bool is_850 = stateSurface.StartsWith("cs850");
                    if (is_450 || is_850)
                    {
                        foreach (int bank in this._lookupDictionary.Keys.Select(k => k.Bank).Distinct())
                        {
                            SurfaceBank surfaceSwitcherPair = new SurfaceBank(this._surfaceProduct, stateSurface, rowType, bank);
                            if (this._lookupDictionary.ContainsKey(surfaceSwitcherPair))
                            {
                                // IndexOf returns -1 when the input is not in the list, and that
                                // -1 is sent as the state.
                                int state = this._lookupDictionary[surfaceSwitcherPair].IndexOf(inputname);
                                string surface = stateSurface;
                                string bank2 = bank.ToString();
                                // With DSK 1 and bank 2 on "cs850", name becomes
                                // "main_dsk1_select" and shortcutbank becomes
                                // "cs850_bank2_main_dsk1_select", the name attached in
                                // InitLookupDictionary.
                                string name = ((is_450 || is_850) && ControlsHelper.FastEquals(rowType, "main_dskrow") ? rowType.Replace("dskrow", "dsk" + dsk_number_from_name.Value.ToString()) : rowType) + "_select";
                                string shortcutbank = string.Format("{0}_bank{1}_{2}", surface, bank2, name);
                                // _HasFailedDueToMissingSurface makes this message appear only
                                // once. The flag is not cleared in this method.
                                if (_connectedSurfaces.Count() == 0 && _HasFailedDueToMissingSurface == false)
                                {
                                    FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput("Tried to send product/surface states but there was no surface connected", "UISURF");
                                    _HasFailedDueToMissingSurface = true;
                                }
                                if (_connectedSurfaces.Contains(stateSurface))
                                {
                                    m_shortKuts.SetState(shortcutbank, state);
                                }

                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sends TCS state changes. The DSK shortcut names use the value as a column name and fill
        /// both banks of the "virtualinputs_dskrow" table. The A and B row names fill only the bank
        /// selected by _cS.Alt, and also drive the matching VU meter.
        /// </summary>
        protected void TranslateTCSStateChange(object sender, FeedbackEventArgs args)
        {
                if (!(args.Value is string str))
                {
                    return;
                }
                string inputname = str.ToLower();
                string rowType = "main_virtualinputs";
                if (string.IsNullOrEmpty(rowType))
                {
                    return;
                }

                if (args.ShortcutName.Equals("tcs_dsk1_select_named_input") || args.ShortcutName.Equals("tcs_dsk2_select_named_input"))
                {
                    // Index 0 is an empty placeholder so bank numbers 1 and 2 index the list
                    // directly. Both DSK names map to the same two targets.
                    Dictionary<string, List<string>> map = new Dictionary<string, List<string>> { { "tcs_dsk1_select_named_input", new List<string> { "", "tcs_main_virtualinputs_dskrow_bank1", "tcs_main_virtualinputs_dskrow_bank2" } }, { "tcs_dsk2_select_named_input", new List<string> { "", "tcs_main_virtualinputs_dskrow_bank1", "tcs_main_virtualinputs_dskrow_bank2" } } };
                    string inputNameState = args.Value as string;

                    if (inputNameState != null)
                    {
                        // The value is a column name. The column's Id, lower-cased, is the entry
                        // looked for in the bank's source list.
                        var targetColumn = Components.UI.Switcher.ColumnList.GetColumnList().GetColumnByName(inputNameState);
                        rowType = "virtualinputs_dskrow";
                        string surface = "tcs";
                        if (targetColumn != null && _connectedSurfaces.Contains(surface))
                        {
                            foreach (int bank in Enumerable.Range(1, 2))
                            {
                                SurfaceBank surfaceSwitcherPair = new SurfaceBank(this._surfaceProduct, surface, rowType, bank);
                                var columns = new List<string>();
                                if (_lookupDictionary.TryGetValue(surfaceSwitcherPair, out columns))
                                {
                                    // As with input names, a column Id missing from the list gives
                                    // state -1.
                                    int state = columns.IndexOf(targetColumn.Id.ToLower());
                                    string shortcutbank = map[args.ShortcutName][bank];
                                    m_shortKuts.SetState(shortcutbank, state);
                                }
                            }
                        }
                    }
                }
                else
                {
                foreach (string stateSurface in _lookupDictionary.Keys.Select(k => k.Surface).Distinct())
                {
                    foreach (int bank in _lookupDictionary.Keys.Select(k => k.Bank).Distinct())
                    {
                        // Only one bank is used per call: bank 1 when _cS.Alt is false, bank 2
                        // when it is true.
                        bool isPreview1 = bank == 1 && _cS.Alt == false;
                        bool isPreview2 = bank == 2 && _cS.Alt == true;
                        SurfaceBank surfaceSwitcherPair = new SurfaceBank(_surfaceProduct, stateSurface, rowType, bank);
                        if (this._lookupDictionary.ContainsKey(surfaceSwitcherPair) && (isPreview1 || isPreview2))
                        {
                            int state = _lookupDictionary[surfaceSwitcherPair].IndexOf(inputname);
                            string shortcutbank = null;
                            // "tcs_a_row_named_input" becomes "tcs_main_virtualinputs_a_row". Any
                            // other name is treated as the B row.
                            if (args.ShortcutName.Contains("_a_"))
                            {
                                shortcutbank = args.ShortcutName.Replace("tcs_a_row_named_input", "tcs_main_virtualinputs_a_row");
                            }
                            else
                            {
                                shortcutbank = args.ShortcutName.Replace("tcs_b_row_named_input", "tcs_main_virtualinputs_b_row");
                            }
                            if (_connectedSurfaces.Count() == 0 && _HasFailedDueToMissingSurface == false)
                            {
                                FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput("Tried to send product/surface states but there was no surface connected", "UISURF");
                                _HasFailedDueToMissingSurface = true;
                            }
                            if (_connectedSurfaces.Contains(stateSurface))
                            {
                                m_shortKuts.SetState(shortcutbank, state);

                                //ALSO TRY TO SET VU METER
                                if (args.ShortcutName.Contains("_a_"))
                                {
                                    shortcutbank = args.ShortcutName.Replace("tcs_a_row_named_input", "tcs_a_vu_meter");
                                }
                                else
                                {
                                    shortcutbank = args.ShortcutName.Replace("tcs_b_row_named_input", "tcs_b_vu_meter");
                                }
                                // The meter receives 2 raised to the state, so state 3 sends 8 and
                                // state 0 sends 1. State -1 gives 0.5, which the int cast
                                // truncates to 0.
                                m_shortKuts.SetState(shortcutbank, (int)Math.Pow(2, state), string.Empty, true);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebroadcasts a framebuffer selection to the six surface prefixes. Nothing is sent when
        /// the value is null.
        /// </summary>
        protected void TranslateFrameBufferStateChange(object sender, FeedbackEventArgs args)
        {
            string value = args.ShortcutName;
            // The cast needs Value to be an int or null.
            int? val = (int?)args.Value;

            if (val.HasValue)
            {
                // For the shortcut "framebuffer_select" with value 3, this sets
                // "cs8000_framebuffer_select" through "strip4_framebuffer_select" to 3.
                foreach (string triger in new string[] { "cs8000_", "tc1l_", "strip1_", "strip2_", "strip3_", "strip4_" })
                {
                    var e = new ShortcutEventArgs()
                    {
                        ShortcutName = triger + value,
                        Value = val
                    };
                    m_shortKuts.SetState(e.ShortcutName, e.Value, null, true);
                }
            }
        }
        /// <summary>
        /// Keeps one entry per PTZ camera for auto focus and one for auto iris. Each change updates
        /// the camera's slot and sends the whole array's ToInt value under a single aggregate
        /// shortcut. Value must be a bool.
        /// </summary>
        protected void TranslatePTZStateChange(object sender, FeedbackEventArgs args)
        {
            string shortcutname = args.ShortcutName;
            bool boolVal = (bool)args.Value;
            // The number in the name is counted from one, so a name carrying 5 updates index 4.
            int index = shortcutname.ExtractNumbersAsInt() - 1;
            if (args.ShortcutName.EndsWith("_set_auto_focus"))
            {
                // The array holds every camera's setting, so the value sent covers all cameras,
                // not just the one that changed.
                arrPtzAutoFocus.Set(index, boolVal);
                var e = new ShortcutEventArgs()
                {
                    Value = arrPtzAutoFocus.ToInt(),
                    ShortcutName = "ptzs_flags_set_auto_focus"
                };
                m_shortKuts.SetState(e.ShortcutName, e.Value, null, true);

            }
            else if (args.ShortcutName.EndsWith("_set_auto_iris"))
            {

                arrPtzAutoIris.Set(index, boolVal);
                var e = new ShortcutEventArgs()
                {
                    Value = arrPtzAutoIris.ToInt(),
                    ShortcutName = "ptzs_flags_set_auto_iris"
                };
                m_shortKuts.SetState(e.ShortcutName, e.Value, null, true);
            }
        }
    }
}
