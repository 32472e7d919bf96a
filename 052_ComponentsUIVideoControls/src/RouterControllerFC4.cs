/*
 * Keeps, for each of a fixed number of system inputs, which router and router output feeds it, and
 * reads and writes router input-to-output mappings through RouterListVM and RouterMappingListVM.
 * The constructor builds one SystemConnection per input, fills aliases and input nicknames from
 * the first router_setup.xml it finds, then runs ResolveAliases; that order matters because
 * ResolveAliases reads the Alias and Rname that LoadRouterSetup writes. Mapping changes come in
 * through SetMapping or the "set_router_mapping" shortcut and end in AddMapping on the mapping
 * list. When callbacks are given, changes to routers, mappings or any single mapping re-run
 * HandleNotifications, which reports each input's router input and nickname.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Xml;
using System.ComponentModel;
using Components.UI.Config;
using Components.UI.Shortcuts;
using Components.UI.Macros;
using Framework.UI;
using Framework.UI.Video;

namespace Components.UI.VideoControls
{
    /*This is a revived version of the RouterController class awaiting new features before being released
     for productions.
     */
    public class RouterControllerFC4
    {
        private RouterListVM m_routerListVM;
        private RouterMappingListVM m_mappingListVM;
        /// <summary>
        /// Upper bound for every system-input index; m_connections and m_mappingIndexForSystemInput
        /// are both this long.
        /// </summary>
        private int m_Ninputs; //number of inputs held by TC chassis
        /// <summary>
        /// Code here treats an Rname of "" as the first router, and a null Rname or a negative Rout
        /// as an input with no mapping.
        /// </summary>
        private SystemConnection[] m_connections; //One entry for each TC input. outputName is string representation of int output value.
        private RouterMappingsChangedDelegate m_mapping_callback;
        private RouterRenameInputDelegate m_rename_callback;
        /// <summary>
        /// Cached index into m_mappingListVM.Mappings per system input, -1 when unknown; allocated
        /// only when a callback is given, and HandleNotifications re-checks each entry before
        /// trusting it.
        /// </summary>
        private int[] m_mappingIndexForSystemInput;

        //Open an existing route file sependent on Ixtezo model.
        public RouterControllerFC4(int NumInputs) : this(NumInputs, null, null) { }

        public string[] GetInputNames(int tcin)
        {
            // FindRouter returns null for an out-of-range, unmapped or unknown-router input, and
            // so does this method.
            RouterDescVM router = FindRouter(tcin);
            if (router == null)
                return null;

            // Copying into a new list means the returned array is separate from the router's own
            // InputNames list.
            List<string> names = new List<string>(router.InputNames);
            return names.ToArray();
        }

        /// <summary>
        /// Finds the mapping whose router and output match this input's connection and returns its
        /// router input number, or -1 when the index is out of range, the input is unmapped or no
        /// mapping matches.
        /// </summary>
        public int GetSelectedInput(int tcin)
        {
            if (tcin < 0 || tcin >= m_Ninputs)
                return -1;

            string rtrName = m_connections[tcin].Rname;
            int output = (int)m_connections[tcin].Rout;
            if (output < 0 || rtrName == null)
                return -1;
            if (rtrName == "")
                rtrName = m_routerListVM.Routers.First().Name;

            RouterMappingDescVM mapping = m_mappingListVM.Find(rtrName, (uint)output);
            if (mapping != null)
                return (int)mapping.InputNo;

            return -1;

        }

        /// <summary>
        /// Adds a mapping of router input rin onto the output this system input is wired to, then
        /// sends a "set_router_mapping" shortcut carrying rin and tcin to macros.
        /// </summary>
        public void SetMapping(int rin, int tcin)
        {
            RouterDescVM router = FindRouter(tcin);
            if (router == null)
            {
                return;
            }

            int output = (int)m_connections[tcin].Rout;
            // An unmapped input returns here, so neither a mapping nor a shortcut is sent.
            if (output == -1)
            {
                return;
            }

            SetMapping(router.Name, rin, output, tcin);
			
			var args = new ShortcutEventArgs();
            args.ShortcutName = "set_router_mapping";
            args.SetValue("router_input", rin);
            args.SetValue("system_input", tcin);
			Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro (args.ShortcutName, args);            
        }

        //Open an existing route file with specified callbacks.
        public RouterControllerFC4(int NumImputs, RouterMappingsChangedDelegate mapCB, RouterRenameInputDelegate renameCB)
            : this(NumImputs, "", "", mapCB, renameCB) { }

        /// <summary>
        /// Nicknames read from the input elements of router_setup.xml; FindInputNickname searches
        /// them by router name and input number.
        /// </summary>
        private ThreadSafeList<Nickname> m_input_tags = new ThreadSafeList<Nickname>();

        public RouterControllerFC4(int NumInputs, string DLLserver_name, string UIresponse_name, RouterMappingsChangedDelegate mapCB, RouterRenameInputDelegate renameCB)
        {

            //Support single router config for legacy apps.
            m_routerListVM = new RouterListVM("Router.configuration");

            //Bind and monitor a list of current mappings.
            m_mappingListVM = new RouterMappingListVM("Router.settings");

            //Initialize the connection list. Each input will get a connection entry.
            m_Ninputs = NumInputs;
            // Each SystemConnection starts with Rname "" so ResolveAliases and FindRouter fall
            // back to the first router unless the setup file names another.
            m_connections = new SystemConnection[m_Ninputs];
            for (int i = 0; i < m_Ninputs; i++)
            {
                m_connections[i] = new SystemConnection();
                //Default to the first or only router. If there is no routing config file, 
                //this router will have no inputs.
                m_connections[i].Rname = "";
            }
            //Get the canonical saved router config file (router_setup.xml in base dir).
            //not in a console, if there is one.
            IEnumerable<string> dirLst;
            dirLst = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.static_current);
            string routingPath = "";
            // The first directory in list order that holds the file wins; with none, routingPath
            // stays "" and any error while loading it is swallowed by LoadRouterSetup's catch.
            foreach (string dir in dirLst)
            {
                if (System.IO.File.Exists(dir + "router_setup.xml"))
                {
                    routingPath = dir + "router_setup.xml";
                    break;
                }
            }

            //Load it into inputs' connections, if it exists.
            LoadRouterSetup(routingPath);

            //Resolve the given router or output names into actual router/output values.
            ResolveAliases();

            // The shortcut handler is attached on every construction, whether or not callbacks
            // were given.
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("set_router_mapping", OnSetMappingShortcut);

            //Since this is a needed feature, may as well initialize it in the constructor.
            if (mapCB != null || renameCB != null)
            {
                //Cache indexes into the ListBox for each system input.
                m_mappingIndexForSystemInput = new int[m_Ninputs];
                // Starting every entry at -1 forces the first HandleNotifications pass to search
                // for each input's mapping.
                for (int iSysInput = 0; iSysInput < m_Ninputs; ++iSysInput)
                    m_mappingIndexForSystemInput[iSysInput] = -1;

                m_mapping_callback = mapCB;
                m_rename_callback = renameCB;
                // Pushes the current state to the callbacks once before subscribing, so they start
                // with real values.
                HandleNotifications();

                // Existing mappings are hooked here; OnMappingsCollectionChanged keeps these hooks
                // in step as mappings are later added, removed or replaced.
                m_routerListVM.Routers.CollectionChanged += OnDetectedRoutersCollectionChanged;
                foreach (RouterMappingDescVM mapping in m_mappingListVM.Mappings)
                    mapping.PropertyChanged += OnMappingPropertyChanged;
                m_mappingListVM.Mappings.CollectionChanged += OnMappingsCollectionChanged;
            }

        }

        private void OnDetectedRoutersCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A router appearing can lift RouterCount above zero, which HandleNotifications needs
            // before it reports anything.
            HandleNotifications();
        }

        private void OnMappingsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e == null)
                return;

            // For any removed mapping, stop observing it.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                if (e.OldItems != null)
                {
                    foreach (object existingMapping in e.OldItems)
                        if (existingMapping is RouterMappingDescVM)
                            (existingMapping as RouterMappingDescVM).PropertyChanged -= OnMappingPropertyChanged;
                }
            }

            // For any added mapping, start observing it.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add || e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
            {
                if (e.NewItems != null)
                {
                    foreach (object newMapping in e.NewItems)
                        if (newMapping is RouterMappingDescVM)
                            (newMapping as RouterMappingDescVM).PropertyChanged += OnMappingPropertyChanged;
                }
            }

            HandleNotifications();
        }

        private void OnMappingPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is RouterMappingDescVM))
                return;
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    HandleNotifications();
                });
        }

        /// <summary>
        /// Re-reports every mapped system input: reuses the cached mapping index when it still
        /// points at a mapping with the same output and router, otherwise searches by router name
        /// and output and caches that result, then calls the mapping callback with router input,
        /// system input and input names, and the rename callback with the matching nickname if one
        /// exists.
        /// </summary>
        private void HandleNotifications()
        {
            // Returning with no routers also keeps the Routers.First() call below from running on
            // an empty list.
            if (RouterCount == 0 || (m_mapping_callback == null && m_rename_callback == null))
                return;

            //For each system input, tell TC to update the selected input.
            for (int iSysInput = 0; iSysInput < m_Ninputs; ++iSysInput)
            {
                SystemConnection connection = m_connections[iSysInput];

                //If the system input is unmapped, this function has no logical basis.
                if (connection.Rout >= 0 && connection.Rname != null)
                {
                    int iMapping = m_mappingIndexForSystemInput[iSysInput];

                    //If the cached mapping info is invalid.
                    if (iMapping >= m_mappingListVM.Mappings.Count)
                    {
                        iMapping = -1;
                    }
                    //If the mapping doesn't match up with the existing indices.
                    //Wrong mapping index will crash app upon switcher load with external output configured.
                    else if (iMapping > -1)
                    {
                        RouterMappingDescVM candidateMapping = m_mappingListVM.Mappings[iMapping];
                        // For example, cached index 3 with Rout 5 stays if mapping 3 has OutputNo
                        // 5 and Rname is ""; with Rname "B" and mapping 3 on router "A" it is
                        // dropped and searched again.
                        if (connection.Rout != candidateMapping.OutputNo ||                 //Output should match
                            (connection.Rname != "" && connection.Rname != candidateMapping.RouterName) ) //Rname may be "".
                        {
                            iMapping = -1;
                        }
                    }
                    //If we don't cache get out the correct mapping from the list of set maps.
                    if (iMapping < 0)
                    {
                        string routerName = connection.Rname;
                        if (routerName == "")
                            routerName = m_routerListVM.Routers.First().Name;
                        // A -1 result is cached as well, so the next pass searches again.
                        iMapping = m_mappingIndexForSystemInput[iSysInput] = m_mappingListVM.FindIndexOf(routerName, (uint)m_connections[iSysInput].Rout);
                    }

                    // FindIndexOf may return -1, so the index is bounds-checked before use.
                    if (iMapping > -1 && iMapping < m_mappingListVM.Mappings.Count)
                    {
                        RouterMappingDescVM mapping = m_mappingListVM.Mappings[iMapping];

                        if (m_mapping_callback != null)
                        {
                            m_mapping_callback((int)mapping.InputNo, iSysInput, GetInputNames(iSysInput));
                        }

                        if (m_rename_callback != null)
                        {
                            // FindInputNickname matches on both router name and input number.
                            Nickname nn = FindInputNickname(mapping.RouterName, (int)mapping.InputNo);
                            if (nn != null)
                            {
                                m_rename_callback(iSysInput, nn.switcherLongName, nn.switcherShortName, nn.audioLongName);
                            }
                        }


                    }


                }
            }
        }

        public int RouterCount { get { return m_routerListVM.Routers.Count; } }

        public int GetNumInputs(int tcin)
        {
            RouterDescVM router = FindRouter(tcin);
            if (router == null)
                return 0;
            return router.InputNames.Count;
        }

        public int GetNumOutputs(int tcin)
        {
            if (tcin < 0 || tcin >= m_Ninputs)
                return 0;

            RouterDescVM router = FindRouter(tcin);
            if (router == null)
                return 0;
            return router.OutputNames.Count;
        }

        private RouterDescVM FindRouter(int tcin)
        {
            // Only an Rout of exactly -1 counts as unmapped at this check; a null Rname or a name
            // matching no router also gives null, and "" gives the first router.
            if (RouterCount == 0 || tcin < 0 || tcin >= m_Ninputs || m_connections[tcin].Rout == -1)
                return null;

            string rtr = m_connections[tcin].Rname;
            if (rtr == null)
                return null;

            if (rtr == "")
                return m_routerListVM.Routers[0];

            for (int irtr = 0; irtr < RouterCount; ++irtr)
                if (m_routerListVM.Routers[irtr].Name == rtr)
                    return m_routerListVM.Routers[irtr];

            return null;

        }

        /// <summary>
        /// Set from the allow_mapping_change_on_pgm attribute of the routing element: true unless
        /// it reads exactly "false"; stays false when no routing element is read.
        /// </summary>
        public bool AllowMappingChangeOnPgm { get; private set; }

        private void SetMapping(string rname, int inNum, int outNum, int TCin)
        {
            // Negative numbers are rejected here before they are cast to uint; TCin is only
            // range-checked and is not stored with the mapping.
            if (rname == null || inNum < 0 || outNum < 0 || TCin < 0 || TCin >= m_Ninputs)
                return;

            if (RouterCount == 0)
                return;

            string router = rname;
            if (router == "")
                router = m_routerListVM.Routers[0].Name;

            m_mappingListVM.AddMapping(router, (uint)inNum, (uint)outNum);
        }

        private void SetExternalMapping(string rname, int inNum, int outNum)
        {
            // The mapping always goes on the first router, and only when at least one router
            // exists.
            if (m_routerListVM.Routers.Count > 0 && inNum >= 0 && outNum >= 0)
                m_mappingListVM.AddMapping(m_routerListVM.Routers[0].Name, (uint)inNum, (uint)outNum);
        }

        /// <summary>
        /// Accepts two payloads. With router_input or system_input present, the output comes from
        /// that system input's connection. Otherwise input, output and tcinput are read; e.g. input
        /// 3, output 7 and no tcinput add 3 to 7 on the first router through SetExternalMapping.
        /// Anything still missing a router input, output or system input is ignored.
        /// </summary>
        private void OnSetMappingShortcut(object sender, ShortcutEventArgs args)  //What about main & preview monitor outputs?
        {
            int? rin = (int?)args.GetValue("router_input");
            int? tcin = (int?)args.GetValue("system_input");
            int? rout = null;

            if (!rin.HasValue && !tcin.HasValue)
            {
                rin = (int?)args.GetValue("input");
                rout = (int?)args.GetValue("output");
                tcin = (int?)args.GetValue("tcinput");

                if ((!tcin.HasValue || tcin < 0 || tcin > m_connections.Length) && rout.HasValue && rin.HasValue && m_routerListVM.Routers.Count > 0)
                {
                    SetExternalMapping(m_routerListVM.Routers[0].Name, rin.Value, rout.Value);
                    return;
                }
            }
            else if (tcin.HasValue && tcin >= 0 && tcin < m_connections.Length)
                rout = m_connections[tcin.Value].Rout;

            // Reached with rout null when system_input is missing or out of range in the first
            // payload form.
            if (!rin.HasValue || !rout.HasValue || !tcin.HasValue)
                return;

            RouterDescVM router = FindRouter(tcin.Value);
            if (router == null)
                return;

            SetMapping(router.Name, rin.Value, rout.Value, tcin.Value);
        }

        //Load the router setup file, if it exists.
        private void LoadRouterSetup(string routerConfigPath)
        {
            try
            {

                //Load the nicknames.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreComments = true;
                XmlReader reader = XmlReader.Create(routerConfigPath, settings);

                if (!reader.ReadToFollowing("routing"))
                    return;

                string s = reader.GetAttribute("allow_mapping_change_on_pgm");
                AllowMappingChangeOnPgm = s == "false" ? false : true;

                if (!reader.ReadToFollowing("mapping"))
                    return;
                do
                {
                    // For example, zennonia_input "2" with router_output "Out3" and no name sets
                    // m_connections[1].Alias to "Out3" and leaves Rname "", meaning the first
                    // router.
                    s = reader.GetAttribute("zennonia_input");
                    string ss_name = reader.GetAttribute("name");
                    string ss_output = reader.GetAttribute("router_output");

                    if (!String.IsNullOrEmpty(s) && !String.IsNullOrEmpty(ss_output))
                    {
                        int ssInput = -1;
                        // The attribute is 1-based; values outside 1 to m_Ninputs or that do not
                        // parse are skipped.
                        if (Int32.TryParse(s, out ssInput) && ssInput >= 1 && ssInput <= m_Ninputs)
                        {
                            ssInput--; //Make zero based
                            m_connections[ssInput].Alias = ss_output;
                            if (!String.IsNullOrEmpty(ss_name))
                                m_connections[ssInput].Rname = ss_name;
                        }
                    }
                } while (reader.ReadToNextSibling("mapping"));

                if (!reader.ReadToFollowing("input"))
                    return;

                do
                {
                    s = reader.GetAttribute("router_input_index");
                    string ssr_name = reader.GetAttribute("name");

                    if (!String.IsNullOrEmpty(ssr_name) && !String.IsNullOrEmpty(s))
                    {
                        Nickname nn = new Nickname();
                        nn.routerName = ssr_name;

                        int rin = -1;
                        if (Int32.TryParse(s, out rin) && rin >= 1)
                        {
                            // Kept 1-based, matching how FindInputNickname compares it with
                            // mapping.InputNo.
                            nn.inputNum = rin;

                            nn.switcherLongName = reader.GetAttribute("switcher_long_name");
                            nn.switcherShortName = reader.GetAttribute("switcher_short_name");
                            nn.menuName = reader.GetAttribute("menu_name");
                            nn.audioLongName = reader.GetAttribute("audio_long_name");

                            //Set a property on that input.
                            m_input_tags.Add(nn);
                        }
                    }
                } while (reader.ReadToNextSibling("input"));
            }
            catch { }
        }

        /// <summary>
        /// Turns each connection's Alias into an Rout on its named router, or on the first router
        /// when Rname is ""; if no router matches or the alias does not resolve, Rout is left
        /// unchanged.
        /// </summary>
        private void ResolveAliases()
        {
            if (RouterCount < 1)
                return;

            //iterate over all mapped inputs                
            for (int iSys = 0; iSys < m_connections.Length; ++iSys)
            {
                //Use the given router or the first, if nothing is given.
                if (m_connections[iSys].Rname.Equals(""))
                {
                    int routerOut = FindAliasOnRouter(m_routerListVM.Routers[0], m_connections[iSys].Alias);
                    if (routerOut >= 0)
                        m_connections[iSys].Rout = routerOut;
                    continue;
                }

                //See if a router exists for the given name. 
                for (int iRtr = 0; iRtr < RouterCount; ++iRtr)
                {
                    if (m_connections[iSys].Rname.Equals(m_routerListVM.Routers[iRtr].Name))
                    {
                        int routerOut = FindAliasOnRouter(m_routerListVM.Routers[iRtr], m_connections[iSys].Alias);
                        if (routerOut >= 0)
                        {
                            m_connections[iSys].Rout = routerOut;
                            break;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Returns the 0-based index of an output whose name equals the alias; otherwise reads the
        /// alias as a 1-based number. With OutputNames ["PGM","PVW"], "PVW" gives 1 and "3" gives
        /// 2; "0", an empty alias or non-numeric text gives -1, which callers treat as unresolved.
        /// </summary>
        private int FindAliasOnRouter(RouterDescVM rtr, string outputNam)
        {
            if (String.IsNullOrEmpty(outputNam))
                return -1;

            //Check by name first.
            for (int iRtrOut = 0; iRtrOut < rtr.OutputNames.Count; ++iRtrOut)
                if (rtr.OutputNames[iRtrOut].Equals(outputNam))
                    return iRtrOut;

            //Else check by integer.
            int nOut;
            if (Int32.TryParse(outputNam, out nOut))
                return nOut - 1;

            return -1;

        }

        /// <summary>
        /// Returns the first nickname whose router name and input number both match, or null; an
        /// input number of -1 skips the search.
        /// </summary>
        private Nickname FindInputNickname(string rtrNam, int rtrIn)
        {
            if (rtrIn != -1)
            {
                foreach (Nickname nn in m_input_tags)
                    if (nn.routerName == rtrNam && nn.inputNum == rtrIn)
                        return nn;
            }
            return null;
        }
    }
}
