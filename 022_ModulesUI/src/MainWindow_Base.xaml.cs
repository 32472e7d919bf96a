/*
 * Part of the main window class. Once the engine's configuration script has been processed,
 * OnConfigProcessed builds the rest of the interface in one long ordered pass: network inputs,
 * service and publishing set-up, a lower tab pane chosen by product type, the workspace managers
 * and their menu, genlock indicators, the crosspoint model, ghost tab buttons and a daily
 * stream-update check. It then raises ConfigProcessed and restores saved visibility from the
 * session. It also starts a deferred loop in which FinishLoading polls every 20 ms until the
 * window is loaded, then calls AfterCompletelyLoaded. Later steps rely on fields set earlier in
 * the same pass, such as m_LowerTabPane and _CrosspointModel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.Win32;

using Modules.UI.Importing;
using Modules.UI.OutputConfig;

using FrameWork.Versions.CLR;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;

using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Graphics;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.External;
using Framework.UI.Video.Macros;
using Framework.UI.Video.Switcher;
using Framework.Publishing;
using Framework.Versions;

using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using static Components.UI.Controls.ControlsHelper;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.Macros;
using Components.UI.Publishing;
using Components.UI.Record;
using Components.UI.RemoteStreaming;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Services;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Components.UI.WindowedControls;

using Components.UI.WebBrowser;
using Components.UI.StreamUpdate;
using Components.UI.FileBrowsers;





using System.ComponentModel;
using System.Collections.Immutable;
using Modules2.Replay.WPF;

namespace Modules.UI
{
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, Components.UI.Ext.IExtApp, IHasSwitcherHwnd, IDisposable
    {
        /// <summary>
        /// The preview bus, whose place in the bus list goes with an input configuration request
        /// from the crosspoint tabs.
        /// </summary>
        private readonly Bus _PreviewBus = BusList.GetBus(Rows.PREVIEW);

        /// <summary>
        /// Waits, 20 ms at a time, until the window has loaded, then runs the last start-up step
        /// with the time the engine's configuration was asked for.
        /// </summary>
        private void FinishLoading()
        {
            if (!IsLoaded)
            {
                // Re-arms the same deferred action, so this method runs again 20 ms later. The
                // polling has no cap and continues until IsLoaded turns true.
                _WaitForLoadedDeferredAction.Defer(TimeSpan.FromMilliseconds(20));
                return;
            }

            // Reached only once the window reports loaded. The start time comes from the field,
            // not from the parameter of OnConfigProcessed.
            AfterCompletelyLoaded(_StartupTime);
        }

        /// <summary>
        /// The NDI genlock locked or lost its lock: the time display shows it.
        /// </summary>
        private void OnNDIGenlockFrameLockedChanged(object sender, EventArgs e)
        {
            // The genlock event may be raised off the interface thread, so the update is
            // marshalled onto the dispatcher before it touches the clock.
            NetUtilities.BeginInvokeIfNecessary(() =>
            {
                // The clock is a resource of the top bar. If the lookup does not yield a
                // TimeClient, the event changes nothing.
                if (TopBarControl.FindResource("TheTimeClient") is TimeClient theClock)
                {
                    // Only the NDI sync state is used here, and it overwrites the value that the
                    // hardware-output and external IO handlers in OnConfigProcessed set from their
                    // own combined state.
                    theClock.IsGenlockFrameLocked = ColumnList.InputSettings.SyncSetting.NdiGenlockLocked;
                }
            });
        }

        /// <summary>
        /// The top bar's recorder started or stopped; nothing of the window follows it.
        /// </summary>
        private void OnIsRecordingChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs once at start-up, off the interface thread; it hands the flex view nothing.
        /// </summary>
        private void SetFlexViewUrl()
        {
        }

        /// <summary>
        /// Builds the main interface after the configuration script has been processed. The order
        /// matters: the column list and NetServer come before net inputs, the lower tab pane before
        /// its ghost tabs and crosspoint handlers, and Show runs only after the display settings
        /// are adjusted. It returns early in the designer, so nothing after the switcher event
        /// subscriptions runs there.
        /// </summary>
        private void OnConfigProcessed(DateTime startupTime)
        {
            this.Title = Access.Setting("/product/verbose_name");

            // Resets the remembered positions of file dialogs before any dialog can open from the
            // new interface.
            WindowsUtilities.CleanFileDialogPositioning();

            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("UI has processed config script.  Now rendering UI.", "UI");

            // Keeps the switcher's shared column list. The net input loop and the later input
            // counts read this same list.
            m_Columns = (Components.UI.Switcher.Switcher.TheColumnList);

            // The value of this expression is discarded. The loop below reaches the server only
            // through NetServer.g_instance, so this line has to stay ahead of it.
            new NetServer(true);

            List<NetInput> AddedNetInputs = new();
            // The script-side index counts only net input columns and starts at 1. For example,
            // columns of type Input, Netinput and Netinput give two NetInputs with indices 1 and
            // 2, each keeping its own column index.
            int JSNetInputIndex = 1;
            foreach (var column in m_Columns)
            {
                if (column.Type == ColumnType.Netinput)
                {
                    AddedNetInputs.Add(new(column.ResponseName, column.CommandName, column.ColumnIndex, JSNetInputIndex));
                    // Last() is the NetInput added on the line above, so each server entry matches
                    // the list entry.
                    NetServer.g_instance.AddNetInput(AddedNetInputs.Last());
                    ++JSNetInputIndex;
                }
            }

            SchedulerController.InitializeComponents();
            Components.UI.Macros.ConfigurationManager.Load();

            VideoDriverCheck driverCheck = new();
            // The result gates the output config panel's version check and, later, the live-call
            // notification and the application desktop workspace.
            IsValidWindowsVersion = driverCheck.CheckWindows10(WINDOWS_LIVE_CALL_EXCLUSION_BUILD_MIN, -1);
            WindowsBuildVersion = driverCheck.WindowsBuildVersion;
            OutputConfigPanel.PassedLCCVersionCheck = IsValidWindowsVersion;
            // Any positive build number reported by the driver check counts as Windows 10 for
            // publishing. Zero or below does not.
            PublishingServices.IsWindows10 = WindowsBuildVersion > 0;
            PublishingServices.Initialize();

            ImportConfiguration.Initialize();
            StreamingConfiguration.Initialize();

            // Cleared first so that the field stays null if no template below is found. The later
            // ghost tab and crosspoint handlers dereference it.
            this.m_LowerTabPane = null;

            ((Brush)new BrushConverter().ConvertFrom("#FF9b2222")).Freeze();
            ((Brush)new BrushConverter().ConvertFrom("#FF398422")).Freeze();
            ((Brush)new BrushConverter().ConvertFrom("#FF455B00")).Freeze();

            ServiceResolver.Register<IFC3ThirdParty>(new FC3ThirdPartyService());

            ME_Pane_Expander_Button.LayoutUpdated += ME_Pane_Expander_Button_LayoutUpdated;
            ME_Pane_Collapser_Button.LayoutUpdated += ME_Pane_Collapser_Button_LayoutUpdated;
            this.m_TimecodeServer = new TimecodeServer("UI|tc_server:response", _pgDict);
            var timeClient = TopBarControl.FindResource("TheTimeClient") as TimeClient;
            if (null != timeClient)
            {
                timeClient.DataLinkState = m_TCHDCommand.DataLinkState;
            }
            SetDataLinkFields();

            ControlTemplate lowerTabPaneTemplate = null;
            var productType = Access.ProductType();
            // A missing or empty setting counts as one DDR. Any other value goes through
            // Convert.ToInt32, so "4" selects the four-DDR template below.
            int numberOfDdrs = string.IsNullOrEmpty(Access.Setting("/switcher/num_video_ddrs")) ? 1 : Convert.ToInt32(Access.Setting("/switcher/num_video_ddrs"));

            // The branches are tested in order. A setting of four DDRs therefore wins over the
            // IxteZoConnect branch, because the four-DDR test comes first.
            if (productType == ProductType.HeadwindsLivePlus)
            {
                lowerTabPaneTemplate = this.FindResource("HlcEmptyLowerTabPaneTemplate") as ControlTemplate;
            }
            else if (productType == ProductType.HeadwindsSDI2 || productType == ProductType.HeadwindsSDI || productType == ProductType.HeadwindsQuattro2 || productType == ProductType.HeadwindsQuattro || productType == ProductType.HeadwindsSDI4 || numberOfDdrs == 4)
            {
                lowerTabPaneTemplate = this.FindResource("XdFourDdrLowerTabPaneTemplate") as ControlTemplate;
            }
            else if (productType == ProductType.IxteZoConnect)
            {
                lowerTabPaneTemplate = this.FindResource("TCSLowerTabPaneTemplate") as ControlTemplate;
            }
            else
            {
                lowerTabPaneTemplate = this.FindResource("XdTwoDdrLowerTabPaneTemplate") as ControlTemplate;
            }

            if (null != lowerTabPaneTemplate)
            {
                LowerTabContentControl.Template = lowerTabPaneTemplate;
                // The template has to be applied before FindName, or the named LowerTabPane part
                // does not exist yet.
                LowerTabContentControl.ApplyTemplate();
                m_LowerTabPane = (LowerTabPane)lowerTabPaneTemplate.FindName("LowerTabPane", LowerTabContentControl);
                m_LowerTabPane.RequestBufferConfig += OnRequestBufferConfig;
                m_LowerTabPane.HideMediaPane += HideMediaPaneHandler;
                m_LowerTabPane.ShowMediaPane += ShowMediaPaneHandler;
                // A PTZ configuration request moves the output panel to its second tab. If the
                // audio mixer tab is showing, it also selects the last item of the view pane.
                m_LowerTabPane.RequestPtzConfig += (sender, e) =>
                {
                    OutputPanel.SelectedIndex = 1;
                    if (m_LowerTabPane.AudioMixerTabControl.IsSelected)
                    {
                        m_LowerTabPane.viewPanel.viewPane.SelectedIndex = m_LowerTabPane.viewPanel.viewPane.Items.Count - 1;
                    }
                };
            }

            // Reads the font handler singleton at background priority, so whatever that access
            // sets up runs after the dispatcher's higher-priority work.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                var fh = FontHandler.Instance;
            }));

            m_TeeConfig = new IxteZoTeeConfiguration();

            if (TopBarControl.RecordConfig != null)
            {
                // The recorder in the top bar and the output config panel share the same main tee
                // manager from this configuration.
                TopBarControl.RecordConfig.TeeManager = m_TeeConfig.MainTeeMgr;
            }

            this.OutputConfigPanel.TeeManager = m_TeeConfig.MainTeeMgr;
            // The LCC tee manager gets a single group definition, "video", and talks on its own
            // command and response channels.
            TeeGroupDefinition[] lcc_tee_ops =
            [
                new TeeGroupDefinition("video",1,true)
            ];
            this.OutputConfigPanel.LCCTeeManager = new TeeManager("windowsdriver_tee:command", "windowsdriver_tee:response", lcc_tee_ops);
            TeeSoundConfig = new TeeSoundConfig();

            // Keeps the incoming change processor. The same singleton is fetched again later to
            // pass it the network output and hardware output configuration.
            process_Incoming_MainANDPreview_Changes = ProcessSourceChanges.Instance(ProcessSourceChanges.xml_direction.INCOMING);
            m_SwitcherEventsServer = new SwitcherEventsServer(this, "UI|switcher:events");

            m_ServiceDelegate = new Fc3ServiceDelegate();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Starts the polling in FinishLoading. It is skipped in the designer, where the
                // window never finishes loading as it does at run time.
                _WaitForLoadedDeferredAction = DeferredAction.Create(() => FinishLoading());
                _WaitForLoadedDeferredAction.Defer(TimeSpan.FromMilliseconds(20));
            }

            Components.UI.Switcher.Switcher.SwitcherLoadedEvent += SwitcherLoadedEvent;

            Components.UI.Switcher.Switcher.RequestConfig += OnSwitcherRequestInputConfig;

            // Everything below needs run-time configuration and displays, so design mode stops
            // here.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            #region Adding Dynamic WorkSpace
            // Stays null unless the show-MEs and show-media-tabs menu items are created. The
            // restore step at the end of the method is skipped in that case.
            Dictionary<MenuItem, string> stateMenuItemMapping = null;
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The DWM manager exists only when this setting is exactly "true". It is handed
                // only to the multiview workspaces.
                if (Access.Setting("/dwm_manager/is_enabled") == "true")
                {
                    m_DwmManager = new DwmManager();

                }
                var multiviewWorkspacesContents = new ItemsControl[] { WorkspaceMultiview1, WorkspaceMultiview2, WorkspaceMultiview3 };
                var interfaceTallWorkspaces = new List<Uri>() { };
                var multiviewTallWorkspaces = new List<Uri>() { };
                var multiviewWorkspaceUris = new List<Uri>() { };

                Uri applicationDesktopWorkspace = null;
                string customWorkspacesFilePath = null;

                // Searches the workspace directories in order. The first file whose path contains
                // "workspaces_custom.xaml" wins, so a name such as "old_workspaces_custom.xaml"
                // also matches.
                var niceDirList = DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.Workspaces);
                foreach (var s in niceDirList)
                {
                    if (Directory.Exists(s))
                    {
                        foreach (var file in Directory.GetFiles(s))
                        {
                            if (file.Contains("workspaces_custom.xaml"))
                            {
                                customWorkspacesFilePath = file;
                                // This leaves only the file loop. The check below then stops the
                                // directory search as well.
                                break;
                            }
                        }
                    }
                    if (customWorkspacesFilePath != null)
                    {
                        break;
                    }
                }

                // The ratio is taken in double so that integer aspect values are not truncated.
                // Ratios from 0.88 to 1.13 count as square, so 1:1 matches while 4:3 (1.33) does
                // not. 9:16 (0.56) falls to the portrait branch.
                if ((((double)SwitcherProperties.AspectRatioX / SwitcherProperties.AspectRatioY) >= 0.88) &&
                    (((double)SwitcherProperties.AspectRatioX / SwitcherProperties.AspectRatioY) <= 1.13))
                {
                    interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/SquareInterfaceWorkspaces.xaml"));
                    multiviewTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/SquareInterfaceWorkspaces-Tall.xaml"));
                    multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/SquareMultiviewWorkspaces.xaml"));
                }
                else if (SwitcherProperties.AspectRatioX < SwitcherProperties.AspectRatioY)
                {
                    interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/PortraitInterfaceWorkspaces.xaml"));
                    multiviewTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/PortraitInterfaceWorkspaces-Tall.xaml"));
                    multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/PortraitMultiviewWorkspaces.xaml"));
                }
                // The product and input-count layouts are added after any square or portrait
                // entries, so those come first in each list.
                if (productType == ProductType.HeadwindsLivePlus)
                {
                    interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/LpcInterfaceWorkspaces.xaml"));
                    multiviewTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/LpcInterfaceWorkspaces-Tall.xaml"));
                    multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/LpcVgaWorkspaces.xaml"));
                }
                else
                {
                    // More than 16 inputs gives an interface and a VGA layout but no tall
                    // multiview layout. Exactly 16 or 12 inputs pick their own sets, and any other
                    // count, such as 10, falls back to the 8-input set.
                    if (Components.UI.Switcher.Switcher.TheColumnList.CountOfType(ColumnType.Input) > 16)
                    {
                        interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/IpInterfaceWorkspaces.xaml"));
                        multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/IpVgaWorkspaces.xaml"));
                    }
                    else if (Components.UI.Switcher.Switcher.TheColumnList.CountOfType(ColumnType.Input) == 16)
                    {
                        interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/16InputInterfaceWorkspaces.xaml"));
                        multiviewTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/16InputInterfaceWorkspaces-Tall.xaml"));
                        multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/16InputVgaWorkspaces.xaml"));
                    }
                    else if (Components.UI.Switcher.Switcher.TheColumnList.CountOfType(ColumnType.Input) == 12)
                    {
                        interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/12InputInterfaceWorkspaces.xaml"));
                        multiviewTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/12InputInterfaceWorkspaces-Tall.xaml"));
                        multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/12InputVgaWorkspaces.xaml"));
                    }
                    else
                    {
                        interfaceTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/8InputInterfaceWorkspaces.xaml"));
                        multiviewTallWorkspaces.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/8InputInterfaceWorkspaces-Tall.xaml"));
                        multiviewWorkspaceUris.Add(new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/8InputVgaWorkspaces.xaml"));
                    }
                }

                if (WorkspaceManager.ShowAppDesktop) { applicationDesktopWorkspace = new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/AppDesktopWorkspace.xaml"); }

                // One multiview workspace per multiview display, capped by the three content
                // controls. For example, five displays give three workspaces.
                int numWorkspacesNeeded = Math.Min(DisplayManager.MultiviewDisplays.Count, multiviewWorkspacesContents.Count());
                int maxWorkspaces = int.MaxValue;
                // Only a parsed numeric setting lowers the count. When parsing fails,
                // maxWorkspaces is not used.
                if (int.TryParse(Access.Setting("/output_panel/connections/max_num_multiviews"), out maxWorkspaces))
                {
                    numWorkspacesNeeded = Math.Min(numWorkspacesNeeded, maxWorkspaces);
                }
                // Fewer multiview workspaces give more columns, clamped to 2..4. With 0
                // workspaces, 8/1=8 is clamped to 4. With 1, 8/2=4. With 2, 8/3=2. With 3, 8/4=2.
                int numMultiviewColumns = 8 / (numWorkspacesNeeded + 1);
                if (numMultiviewColumns > 4)
                {
                    numMultiviewColumns = 4;
                }
                else if (numMultiviewColumns < 2)
                {
                    numMultiviewColumns = 2;
                }

                var rotatedItems = this.TopBarControl.WorkspacesMenu;
                int? isSoftwareOnly = null;
                // Any exception while reading the registry is swallowed, which leaves
                // isSoftwareOnly null.
                try
                {
                    string ProductNode = @"Software\ZennoNia\Version\";
                    RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ProductNode);
                    // The "as int?" cast yields a value only for an integer registry value. A
                    // missing key or a value of another type leaves null.
                    isSoftwareOnly = key?.GetValue("is_software_only") as int?;
                }
                catch
                {
                }
                // True only for a software-only install, meaning the registry value is above zero,
                // on a Windows build that failed the version check.
                m_liveCallConnectNotification = (isSoftwareOnly.HasValue) && (0 < isSoftwareOnly.Value) && !IsValidWindowsVersion;
                 
                // All workspace managers and the extra menu items are built only when the top bar
                // exposes its workspaces menu.
                if (rotatedItems != null)
                {
                    m_winVersionCheckForAppDesk = !m_liveCallConnectNotification;
                    // The interface workspace is labelled with suffix 1 and the multiview
                    // workspaces with i + 2. Three multiview displays therefore give labels ending
                    // 2, 3 and 4.
                    interfaceWorkspace = new WorkspaceManager(WorkspaceMain, rotatedItems, 16d / 3d, "interface", LocalizedString.GetStringResource("MultiviewSpace") + "1", interfaceTallWorkspaces, null, numMultiviewColumns, customWorkspacesFilePath != null ? new[] { new Uri(customWorkspacesFilePath) } : Enumerable.Empty<Uri>(), multiviewTallWorkspaces, applicationDesktopWorkspace, m_winVersionCheckForAppDesk);
                    Workspaces.Add(interfaceWorkspace);
                    interfaceWorkspace.AllIsosLoaded += OnAllIsosLoaded;
                    interfaceWorkspace.OnInterfaceApplicationDesktopSelected += OnInterfaceApplicationDesktopSelected;

                    for (int i = 0; i < numWorkspacesNeeded; i++)
                    {
                        // Each multiview workspace's menu entries are preceded by a separator in
                        // the shared menu.
                        rotatedItems.Items.Add(new Separator());
                        multiviewWorkspaces.Add(new WorkspaceManager(multiviewWorkspacesContents[i], rotatedItems, 16d / 9d, "multiview" + i, LocalizedString.GetStringResource("MultiviewSpace") + (i + 2), multiviewWorkspaceUris, m_DwmManager, numMultiviewColumns, customWorkspacesFilePath != null ? new[] { new Uri(customWorkspacesFilePath) } : Enumerable.Empty<Uri>(), Enumerable.Empty<Uri>(), applicationDesktopWorkspace, m_winVersionCheckForAppDesk));
                        Workspaces.Add(multiviewWorkspaces.Last());
                        multiviewWorkspaces.Last().AllIsosLoaded += OnAllIsosLoaded;
                    }

                    // The case display workspace gets a MenuItem of its own that is never added to
                    // the menu, one column and a single fixed layout.
                    caseDisplayWorkspace = new WorkspaceManager(WorkspaceCaseDisplay, new MenuItem(), 16 / 9d, "case_display", LocalizedString.GetStringResource("CaseDisplay"), new[] { new Uri("pack://application:,,,/Modules.UI;Component/Workspaces/CaseDisplayWorkspace.xaml") }, null, 1, null, null, null, true);
                    Workspaces.Add(caseDisplayWorkspace);
                    caseDisplayWorkspace.AllIsosLoaded += OnAllIsosLoaded;

                    // The visibility items, and with them the session restore at the end, exist
                    // only for products other than HeadwindsLivePlus and IxteZoConnect.
                    if (productType != ProductType.HeadwindsLivePlus && productType != ProductType.IxteZoConnect)
                    {
                        rotatedItems.Items.Add(new Separator());

                        // Show Switcher Menu Item
                        MenuItem showSwitcherMenuItem = new MenuItem { Header = LocalizedString.GetStringResource("ShowSwitcher") };
                        showSwitcherMenuItem.IsCheckable = true;
                        showSwitcherMenuItem.Click += ToggleSwitcherVisibility;
                        // The check mark follows the switcher area's IsVisible one way. The toggle
                        // itself runs on Click, while the other two items below react to Checked
                        // and Unchecked.
                        showSwitcherMenuItem.SetBinding(MenuItem.IsCheckedProperty, new Binding("IsVisible") { Source = Main_Switcher_Area, Mode = BindingMode.OneWay });
                        rotatedItems.Items.Add(showSwitcherMenuItem);

                        // Show MEs Menu Item
                        MenuItem showMEsMenuItem = new MenuItem { Header = LocalizedString.GetStringResource("ShowMEs") };
                        showMEsMenuItem.IsCheckable = true;
                        showMEsMenuItem.Checked += ToggleMEsVisibility;
                        showMEsMenuItem.Unchecked += ToggleMEsVisibility;
                        showMEsMenuItem.SetBinding(MenuItem.IsCheckedProperty, new Binding("IsVisible") { Source = MEPane_Tabs_grid, Mode = BindingMode.OneWay });
                        rotatedItems.Items.Add(showMEsMenuItem);

                        // Show Media Tabs Menu Item
                        MenuItem showMediaTabsMenuItem = new MenuItem { Header = LocalizedString.GetStringResource("ShowMediaTabs") };
                        showMediaTabsMenuItem.IsCheckable = true;
                        showMediaTabsMenuItem.Checked += ToggleMediaTabsVisibility;
                        showMediaTabsMenuItem.Unchecked += ToggleMediaTabsVisibility;
                        showMediaTabsMenuItem.SetBinding(MenuItem.IsCheckedProperty, new Binding("IsVisible") { Source = Media_grid, Mode = BindingMode.OneWay });
                        rotatedItems.Items.Add(showMediaTabsMenuItem);

                        // Reads the saved states now. They are applied to these items only at the
                        // end of the method.
                        stateMenuItemMapping = new Dictionary<MenuItem, string>
                        {
                            { showMEsMenuItem, SessionHandler.GetSessionHandler().GetAttribute("show_mes") },
                            { showMediaTabsMenuItem, SessionHandler.GetSessionHandler().GetAttribute("show_media_tabs") }
                        };
                    }

                    if (!Access.Setting("/features/dynamic_workspaces").Equals("false"))
                    {
                        rotatedItems.Items.Add(new Separator());

                        // Display Settings... item.
                        MenuItem displayMenuItem = new MenuItem { Header = LocalizedString.GetStringResource("DisplaySettingsEllipsis") };
                        displayMenuItem.Click += RequestDisplaySettingsDialog;
                        rotatedItems.Items.Add(displayMenuItem);
                    }
                    if (Access.Setting("/features/led_control").Equals("true"))
                    {
                        // A separator is added here only when dynamic workspaces are off, because
                        // otherwise the Display Settings entry above has already added one.
                        if (Access.Setting("/features/dynamic_workspaces").Equals("false")) { rotatedItems.Items.Add(new Separator()); }
                        MenuItem configureLedDisplaysMenuItem = new MenuItem { Header = LocalizedString.GetStringResource("LEDDisplaysElipsis") };
                        configureLedDisplaysMenuItem.Click += OnConfigureLEDDisplays;
                        rotatedItems.Items.Add(configureLedDisplaysMenuItem);
                    }

                    Framework.UI.UnifiedDisplayManager.DisplayManager.DisplaySettingsChanged += OnDisplaySettingsChanged;

                    // Every manager in Workspaces is wired here, including the interface,
                    // multiview and case display workspaces.
                    foreach (WorkspaceManager workspace in Workspaces)
                    {
                        workspace.RequestOutputConfig += OnRequestOutputConfig;
                        workspace.RequestConfig += OnRequestConfig;
                        workspace.RequestGrab += OnRequestGrab;
                        workspace.ScopesVisual = _TcModel.DisplaySettings.Scopes;
                        workspace.RequestLivePanelConfig += OnRequestLivePanelConfig;
                    }
                }
            }
            #endregion
            _TcModel.DisplaySettings.DeveloperModeChanged += OnModuleDeveloperModeChanged;

            OutputConfigPanel.OutputSourceChanged += OnOutputSourceChanged;
            OutputConfigPanel.ConnectorOutputSourceChanged += OnConnectorOutputSourceChanged;
            SetupDynamicDDRsAndVirtualInputs();

            // The window is made borderless at a manual position, and the display settings are
            // applied before it is first shown.
            WindowState = WindowState.Normal;
            WindowStartupLocation = WindowStartupLocation.Manual;
            WindowStyle = WindowStyle.None;

            if (Access.ProductType() == ProductType.IxteZoConnect)
            {
                OverrideUI_TCS();
            }

            AdjustDisplaySettings();
            Show();

            if (TopBarControl.RecordConfig is not null)
            {
                TopBarControl.RecordConfig.IsRecordingChanged += OnIsRecordingChanged;
            }

            // Pads the per-display settings list with defaults until it has one entry per attached
            // display, so the indexing below stays in range.
            while (_TcModel.DisplaySettings.WindowProcamps.Count() < DisplayManager.AttachedDisplays.Count())
            {
                _TcModel.DisplaySettings.AddDefaultItemToList("WindowProcamps");
            }

            // Each case display gets fixed picture values: brightness 0.15, contrast 0.5 and
            // saturation 0.8. The bounds check skips any index outside the list.
            foreach (var disp in DisplayManager.AttachedDisplays.Where(disp => disp.IsCaseDisplay()))
            {
                var index = DisplayManager.AttachedDisplays.IndexOf(disp);
                if (index < _TcModel.DisplaySettings.WindowProcamps.Count() && index >= 0)
                {
                    _TcModel.DisplaySettings.WindowProcamps[index].IsModuleEnabled = true;
                    _TcModel.DisplaySettings.WindowProcamps[index].IsUiEnabled = true;
                    _TcModel.DisplaySettings.WindowProcamps[index].Brightness = 0.15F;
                    _TcModel.DisplaySettings.WindowProcamps[index].Contrast = 0.5f;
                    _TcModel.DisplaySettings.WindowProcamps[index].Saturation = 0.8f;
                }
            }
            // Five media delegate states share one handler.
            var shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.AttachToStateChange("media_delegate", OnMediaDelegateChanged);
            shortcuts.AttachToStateChange("media2_delegate", OnMediaDelegateChanged);
            shortcuts.AttachToStateChange("timewarp_delegate", OnMediaDelegateChanged);
            shortcuts.AttachToStateChange("shatner_delegate", OnMediaDelegateChanged);
            shortcuts.AttachToStateChange("flexdual_media_delegate", OnMediaDelegateChanged);

            // If a control surface is already current at this point, its connection is handled now
            // rather than waiting for a change.
            if (Components.UI.Shortcuts.Shortcuts.GetShortcuts().CurrentSurfaceName != null)
            {
                HandleSurfaceConnected(Components.UI.Shortcuts.Shortcuts.GetShortcuts().CurrentSurfaceName);
            }

            timeClient = TopBarControl.FindResource("TheTimeClient") as TimeClient;
            // The genlock indicator is the OR of the hardware-output and external IO states. A
            // hardware-output change refreshes only the clock in the top bar.
            m_HWOutResponseServer.GenlockFrameLockedChanged += (sender, e) =>
            {
                if (null != timeClient)
                {
                    timeClient.IsGenlockFrameLocked = m_HWOutResponseServer.IsGenlockFrameLocked | m_ExtIONotificationServer.IsGenlockFrameLocked;
                }
            };
            // An external IO change refreshes only the output config panel.
            m_ExtIONotificationServer.ExtIOGenlockFrameLockedChanged += (sender, e) =>
            {
                OutputConfigPanel.IsGenlockFrameLocked = m_HWOutResponseServer.IsGenlockFrameLocked | m_ExtIONotificationServer.IsGenlockFrameLocked;
            };
            // Both indicators are set once here, so they are correct before any change event
            // arrives.
            OutputConfigPanel.IsGenlockFrameLocked = m_HWOutResponseServer.IsGenlockFrameLocked | m_ExtIONotificationServer.IsGenlockFrameLocked;
            if (null != timeClient)
            {
                timeClient.IsGenlockFrameLocked = m_HWOutResponseServer.IsGenlockFrameLocked | m_ExtIONotificationServer.IsGenlockFrameLocked;
            }
            // The NDI handler is attached only when the input settings and their sync setting both
            // exist.
            if ((ColumnList.InputSettings is not null) &&
                (ColumnList.InputSettings.SyncSetting is not null))
            {
                ColumnList.InputSettings.SyncSetting.NDIGenlockFrameLockedChanged += OnNDIGenlockFrameLockedChanged;
            }

            ProcessSourceChanges.Instance(ProcessSourceChanges.xml_direction.INCOMING).SetNetworkOutputConfig(_TcModel.NetworkOutputConfiguration);
            ProcessSourceChanges.Instance(ProcessSourceChanges.xml_direction.INCOMING).SetupHWOutputs(_TcModel.NetoutHwInputs);

            MacrosWebInterface.Initialize();

            var numberOfCrosspointItems = Access.Setting("/product/num_crosspoint_outputs");
            int numCpOutputs = 0;
            // A missing or non-numeric setting leaves zero crosspoint outputs.
            int.TryParse(numberOfCrosspointItems, out numCpOutputs);

            // Outputs are labelled by the "OUT {0}" format. The eight source names repeat MIX 1 to
            // MIX 4 twice.
            _CrosspointModel = new CrosspointModel(numCpOutputs, "Crosspoint", "OUT {0}", new List<string>() { "MIX 1", "MIX 2", "MIX 3", "MIX 4", "MIX 1", "MIX 2", "MIX 3", "MIX 4" });
            // The switcher and the ME pane share this one model instance.
            Components.UI.Switcher.Switcher.CrosspointModel = MePane.CrosspointModel = _CrosspointModel;

            var stackPanelForMeTabs = ME_Pane_Expander_Button.Template.FindName("Fake_ME_Tabs", ME_Pane_Expander_Button) as StackPanel;
            // With no crosspoint outputs, the fake crosspoint tabs are hidden and the fake ME tabs
            // lose their margin to take the freed space.
            if (numCpOutputs < 1)
            {
                var stackPanelForExteriorCp = ME_Pane_Expander_Button.Template.FindName("Fake_CP_Tabs", ME_Pane_Expander_Button) as UIElement;
                if (stackPanelForExteriorCp != null)
                {
                    stackPanelForExteriorCp.Visibility = Visibility.Collapsed;
                }
                if (stackPanelForMeTabs != null)
                {
                    stackPanelForMeTabs.Margin = new Thickness(0);
                }
            }
            AttachMeGhostButtons();

            // A crosspoint input configuration request first deselects the audio mixer tab. It
            // then asks the outgoing processor for the column's input config, anchored to a 2x2
            // rectangle and tied to the preview bus index.
            _CrosspointModel.RequestConfig += (sender, e) =>
            {
                m_LowerTabPane.AudioMixerTabControl.IsSelected = false;
                var rect = new Rect(Side.Left, Side.Left, 2, 2);
                var config = Access.Setting($"/input_config_panel/column[@index='{e.Column.ColumnIndex}']/sounds_locked");
                bool wasLocked = false;
                // The sounds are locked only when the setting parses as a boolean true. A missing
                // value, or a value such as "yes", gives false.
                bool isLocked = (config != null) && (Boolean.TryParse(config, out wasLocked)) && wasLocked;
                ProcessSourceChanges.Instance(ProcessSourceChanges.xml_direction.OUTGOING).RequestInputConfig(e.Column.ColumnIndex, e.Column.CommandName, rect, null, _PreviewBus.BusIndex, LocalizedString.GetStringResource(e.Column.CommandName), 0, isLocked);
            };
            // Output configuration requests from the crosspoint model are passed straight to the
            // output config panel.
            _CrosspointModel.RequestOutputConfig += (sender, e) => this.OutputConfigPanel.RequestCrosspointOutputConfig();

            // IxteZoConnect gets no ghost tabs. Every other product mirrors the lower pane's tabs
            // onto the media expander's three aligned panels.
            if (Access.ProductType() != ProductType.IxteZoConnect)
            {
                var stackPanelForLeft = MEDIA_Pane_Expander_Button.Template.FindName("LeftAligned_tabs", MEDIA_Pane_Expander_Button) as StackPanel;
                var stackPanelForCenter = MEDIA_Pane_Expander_Button.Template.FindName("CenterAligned_tabs", MEDIA_Pane_Expander_Button) as StackPanel;
                var stackPanelForRight = MEDIA_Pane_Expander_Button.Template.FindName("RightAligned_tabs", MEDIA_Pane_Expander_Button) as StackPanel;

                // Each tuple holds the target panel, the tabs to mirror and the tab control that
                // owns them. The audio mixer is wrapped in a one-item list.
                var ghostTabs = new List<Tuple<StackPanel, List<OnyxLowerTabItem>, TabControl>>()
                {
                    new Tuple<StackPanel, List<OnyxLowerTabItem>, TabControl>(stackPanelForLeft, m_LowerTabPane.LeftTabItems, m_LowerTabPane.TabControlLeft),
                    new Tuple<StackPanel, List<OnyxLowerTabItem>, TabControl>(stackPanelForRight, m_LowerTabPane.RightTabItems, m_LowerTabPane.TabControlRight),
                    new Tuple<StackPanel, List<OnyxLowerTabItem>, TabControl>(stackPanelForCenter,
                        new List<OnyxLowerTabItem>(){m_LowerTabPane.AudioMixerTabControl}, m_LowerTabPane.TabControlAudio)
                };

                foreach (var ghostTuple in ghostTabs)
                {
                    foreach (var tabItem in ghostTuple.Item2)
                    {
                        if (tabItem != null)
                        {
                            // Each ghost is a transparent button copying the real tab's header,
                            // width and visibility, with a fixed height of 36.
                            var ghostTab = new OnyxButton
                            {
                                HorizontalAlignment = ghostTuple.Item1.HorizontalAlignment,
                                VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                                Width = tabItem.Width,
                                Height = 36,
                                BorderBrush = null,
                                Background = new BrushConverter().ConvertFrom("#00000000") as SolidColorBrush,
                                Tag = "V1",
                                Content = tabItem.Header,
                                BorderThickness = new Thickness(0),
                                Margin = new Thickness(0),
                                Visibility = tabItem.Visibility
                            };

                            // The foreach variables are captured fresh on each pass, so each
                            // button selects its own tab in its own control.
                            ghostTab.Click += (sender, e) =>
                            {
                                ghostTuple.Item3.SelectedItem = tabItem;
                            };
                            ghostTuple.Item1.Children.Add(ghostTab);
                        }
                    }
                }
            }

            // The flex view step runs on the thread pool, off the interface thread.
            Task.Run(new Action(SetFlexViewUrl));

            try
            {
                this._streamUpdateTimer = new DispatcherTimer();
                // A DispatcherTimer fires only after its first interval, so the first stream
                // update check happens a day after start-up, not at once.
                this._streamUpdateTimer.Interval = TimeSpan.FromDays(1); //every day
                this._streamUpdateTimer.Tick += (s, earg) =>
                {
                    // The update parameters are fetched on the thread pool. The result is then
                    // posted back to the dispatcher at background priority before it is set on the
                    // top bar.
                    Task<StreamUpdateConfig>.Factory.StartNew((Func<StreamUpdateConfig>)(() =>
                        StreamUpdateHelper.SetUpdateParams())).ContinueWith((Action<Task<StreamUpdateConfig>>)(t => this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
                            this.TopBarControl.LiveUpdateConfig = t.Result))));
                };
                this._streamUpdateTimer.Start();
            }
            catch
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Exception setting streaming update check.", "Streaming");
            }

            _TcModel.UpdateSkypeTallyImage();

            TopBarControl.MenuController.TcMenuOptionChanged += OnTcMenuOptionChanged;

            if (Access.Setting("/features/enable_mext_skype_sources").Equals("true"))
            {
                string skypeTallyRequested = SessionHandler.GetSessionHandler().GetAttribute("skype_tx_overlay_enabled");
                // The watermark option is forced off first. It turns on only when the saved
                // session attribute equals "true", ignoring case.
                TopBarControl.MenuController.SetOption(MenuOption.TallyWatermarkSwitching, false);
                if (!string.IsNullOrEmpty(skypeTallyRequested) && skypeTallyRequested.ToLower() == "true")
                {
                    TopBarControl.MenuController.SetOption(MenuOption.TallyWatermarkSwitching, true);
                }
            }

            // Subscribers are notified after most of the interface is built, but before the SDI
            // filtering and session restore below.
            ConfigProcessed?.Invoke(this, new EventArgs());

            if (EnableBiDirectionalSDI && OutputConfigPanel.Rows != null)
            {
                foreach (OutputConfigRow rowViewModel in OutputConfigPanel.Rows)
                {
                    // The flag is set once any row has an external output source whose current
                    // input comes from one of the two listed manufacturers, ignoring case. After
                    // that, the test is skipped for later rows.
                    if (!_hasBiDirectionalSDICard)
                    {
                        if (rowViewModel?.ExtOutVideoTeeController?.ExternalOutSources?.Count(e =>
                            e is ExternalInputModel exModel &&
                            exModel is not null && exModel.CurrentVideoInput is Framework.UI.Video.External.Input exInput &&
                            exInput is not null && (exInput.Manufacturer.Equals("aja", StringComparison.OrdinalIgnoreCase) ||
                            exInput.Manufacturer.Equals("blackmagic design", StringComparison.OrdinalIgnoreCase))) > 0)
                        {
                            _hasBiDirectionalSDICard = true;
                        }
                    }
                    // Every external input controller is filtered again for each row, and then the
                    // row itself is filtered.
                    foreach (var extInputController in ExtInputVideoSourceControllerList)
                    {
                        FilterBiDirectionalSources(extInputController);
                    }
                    FilterBiDirectionalSources(null, rowViewModel);
                }
            }

            MePane.ParentTabControl.SelectionChanged += MePaneTabSelectionChanged;
            //Main Switcher Area: Set to last setting...
            var mainSwitcherAreaWasHidden = SessionHandler.GetSessionHandler().GetAttribute("main_switcher_area_collapsed");
            // The switcher area is restored only when a saved value exists and Media_grid is not
            // inside the ME tab grid.
            if (!string.IsNullOrEmpty(mainSwitcherAreaWasHidden) && !MEPane_Tabs_grid.Children.Contains(Media_grid))
            {
                // The area is toggled only when the saved state and the current one disagree. A
                // saved "false" with a collapsed area, or a saved "true" with a visible area,
                // calls the toggle.
                if (mainSwitcherAreaWasHidden.ToLower().Equals("false") && Main_Switcher_Area.Visibility == Visibility.Collapsed ||
                    mainSwitcherAreaWasHidden.ToLower().Equals("true") && Main_Switcher_Area.Visibility == Visibility.Visible)
                {
                    ToggleSwitcherVisibility(null, null);
                }
            }

            //ME Tabs: Set to last setting...
            if (stateMenuItemMapping is not null)
            {
                // A missing or empty saved value shows the pane. Any other value shows it unless
                // it equals "false", ignoring case. Setting IsChecked raises the item's Checked or
                // Unchecked handler.
                foreach (var pair in stateMenuItemMapping)
                {
                    if (!string.IsNullOrEmpty(pair.Value))
                    {
                        pair.Key.IsChecked = !(pair.Value.ToLower().Equals("false"));
                    }
                    else
                    {
                        pair.Key.IsChecked = true;
                    }
                }
            }
        }
    }
}
