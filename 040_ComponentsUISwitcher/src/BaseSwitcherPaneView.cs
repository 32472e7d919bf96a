/*
 * Backs a WPF switcher pane: SetupAbstractBase stores the pane's view model, four button rows with
 * their sub-grids, row-option and DSK controls, the T-bar and the take/transition buttons, and
 * most other members read those references. LoadSwitcherXML applies a serialized pane element in a
 * fixed order (mode, borders, deserialization, row options, extra data and delegates), then
 * re-syncs the switcher buttons, page indicators and T-bar with the view model. For hardware-input
 * columns it builds router context menus through a RouterControllerFC4 held in a static field. A
 * static map from column to router input is kept in step by router callbacks and menu clicks.
 * SetupTheRouter has to create that controller before SetupRouter uses it. T-bar lighting is
 * computed on a worker task and posted back to the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Entities;
using Components.UI.WindowedControls;

using Framework.UI;
using Framework.UI.Localization;

namespace Components.UI.Switcher
{
    public partial class BaseSwitcherPaneView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Element and attribute names used to read the pane XML; the "dsk" name is also combined
        /// with a 1-based DSK number, so DSK 2 is read from element "dsk2".
        /// </summary>
        internal const string _path = "path";
        internal const string _effect = "effect";
        internal const string _liveset = "liveset";
        internal const string _bkgd = "bkgd";
        internal const string _siminp = "siminp";
        internal const string _simulated_input = "simulated_input";
        internal const string _effect_path = "effect_path";
        internal const string _dsk = "dsk";
        internal const string _presets = "presets";
        internal const string _preset = "preset";
        internal const string _selected_preset_index = "selected_preset_index";
        internal const string _simulated_input_number = "simulated_input_number";
        /// <summary>
        /// XPath that selects every descendant element carrying an effect_path, path or effect
        /// attribute; PreparePaths walks this set.
        /// </summary>
        internal const string _effectpath_path_effect = ".//*[@effect_path|@path|@effect]";

        /// <summary>
        /// Points at the shared Switcher.TheColumnList once SetupAbstractBase has run; until then
        /// it is null, and the router callbacks return early on that null.
        /// </summary>
        internal ColumnList m_ColumnList = null;
        internal Shortcuts.Shortcuts m_ShortCuts;
        /// <summary>
        /// Raised together with the view model's flag only while SetRowOptionsVisibility runs
        /// inside LoadSwitcherXML, then lowered again right after.
        /// </summary>
        internal bool _ignoreSaveToPreset;
        /// <summary>
        /// Run by LoadSwitcherPaneMode when the pane is not in express mode: at once if all
        /// switcher presets are loaded, otherwise queued on the dispatcher at Background priority.
        /// </summary>
        internal Action _compPreVizAction;

        #region Public Properties
        public SwitcherViewModel m_ViewModel { get; set; }
        /// <summary>
        /// Rows A to D map to indices 0 to 3 in the local arrays the methods build, and to
        /// simulated-input sources A to D in that same order.
        /// </summary>
        public SwitcherButtonRow _uniRowA;
        public SwitcherButtonRow _uniRowB;
        public SwitcherButtonRow _uniRowC;
        public SwitcherButtonRow _uniRowD;
        /// <summary>
        /// Sub-grids under each row hold the OnyxButton page-label indicators and the
        /// RecordIndicatorControl items that are bound to that row's switcher buttons.
        /// </summary>
        public Grid _uniRowAsub;
        public Grid _uniRowBsub;
        public Grid _uniRowCsub;
        public Grid _uniRowDsub;

        public RowOptions_Control _rowOptions1;
        public RowOptions_Control _rowOptions2;
        public RowOptions_Control _rowOptions3;
        public RowOptions_Control _rowOptions4;

        /// <summary>
        /// ProcessDelegateSelection reads Model.LayerIndex from these controls. DSK1 is used
        /// without a null check; DSK2 to DSK4 are skipped when null.
        /// </summary>
        internal CompactDSK _dSK1_Control;
        internal CompactDSK _dSK2_Control;
        internal CompactDSK _dSK3_Control;
        internal CompactDSK _dSK4_Control;

        internal Grid _zoom_Grid;
        internal Grid _take_Grid;
        public OnyxButton _take;
        public OnyxToggleButton _transition;

        public Slider TheTBar;
        /// <summary>
        /// Bank toggles mirror the shown button page in ShowSwitcherBtnPage; any of them may be
        /// null and is then left alone.
        /// </summary>
        public OnyxToggleButton Bank1 { get; set; }
        public OnyxToggleButton Bank2 { get; set; }
        public OnyxToggleButton Bank3 { get; set; }

        /// <summary>
        /// Attribute names that PreparePaths tries in this order; only the first attribute found on
        /// an element is looked at.
        /// </summary>
        public List<string> ListXPaths;

        /// <summary>
        /// One controller shared by every pane instance; each SetupTheRouter call that has routers
        /// enabled replaces it, with callbacks bound to the calling pane.
        /// </summary>
        protected static RouterControllerFC4 _routerCntrlr;

        protected Popup TcsStripePop;
        protected Popup TcsAudioPop;
        protected static bool _routersAllowed = false;
        /// <summary>
        /// Keyed by the integer value of a button page; each list gives the columns shown on that
        /// page in button order. It is indexed directly, so the current page's key has to exist.
        /// </summary>
        internal Dictionary<int, List<Column>> RowPageButtons =
            new Dictionary<int, List<Column>>();
        /// <summary>
        /// Indexed by row number and cast to IUISwitcherRow when the active source of a row is
        /// toggled.
        /// </summary>
        internal List<FrameworkElement> m_RowControls =
           new List<FrameworkElement>();
        /// <summary>
        /// Upper bound for the row loops, and the value SourcesCount returns while no view model is
        /// set.
        /// </summary>
        internal int m_NumRows { get; set; }
        /// <summary>
        /// Maps a hardware-input column index to the router input routed to it. The value -1 means
        /// no explicit route, which SetupTheRouter and SetupRouter treat as router input number
        /// equal to the column index. The map is shared by all panes.
        /// </summary>
        protected static Dictionary<int, int> _dictHardwareInputRouterInputMapping =
            new Dictionary<int, int>();

        #region HasCrosspoints

        public static readonly DependencyProperty HasCrosspointsProperty =
            DependencyProperty.Register("HasCrosspoints", typeof(bool),
            typeof(SimpleSwitcherPaneView), new PropertyMetadata(
                false));

        public bool HasCrosspoints
        {
            get
            {
                return ((bool)GetValue(HasCrosspointsProperty));
            }
            set
            {
                SetValue(HasCrosspointsProperty, value);
            }
        }
        #endregion HasCrosspoints

        /// <summary>
        /// Returns the pane data's source count when a view model exists, otherwise m_NumRows. The
        /// setter has no such fallback and needs a view model.
        /// </summary>
        public int SourcesCount
        {
            get
            {
                if (m_ViewModel != null)
                {
                    return (this.m_ViewModel.TheSwitcherPaneData.SourcesCount);
                }
                else
                {
                    return (this.m_NumRows);
                }
            }
            set
            {
                m_ViewModel.TheSwitcherPaneData.SourcesCount = value;
            }
        }

        /// <summary>
        /// Reads None while there is no view model. The private setter stores the mode and swaps
        /// grid visibility: LiveSet shows the zoom grid and hides the take grid, Dsk does the
        /// reverse. Other modes leave both grids as they are, and without a view model nothing
        /// happens.
        /// </summary>
        public SwitcherConfigurationMode SwitcherPaneMode
        {
            get
            {
                if (m_ViewModel == null)
                {
                    return SwitcherConfigurationMode.None;
                }
                else
                {
                    return m_ViewModel.SwitcherPaneMode;
                }
            }
            private set
            {
                if (m_ViewModel != null)
                {
                    m_ViewModel.SwitcherPaneMode = value;
                    if (value == SwitcherConfigurationMode.LiveSet)
                    {
                        if (_zoom_Grid != null)
                        {
                            _zoom_Grid.Visibility = Visibility.Visible;
                        }
                        if (_take_Grid != null)
                        {
                            _take_Grid.Visibility = Visibility.Collapsed;
                        }
                    }
                    else if (value == SwitcherConfigurationMode.Dsk)
                    {
                        if (_zoom_Grid != null)
                        {
                            _zoom_Grid.Visibility = Visibility.Collapsed;
                        }
                        if (_take_Grid != null)
                        {
                            _take_Grid.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Empty string until a view model is attached.
        /// </summary>
        public string SwitcherName
        {
            get
            {
                if (m_ViewModel != null)
                {
                    return (m_ViewModel.TheSwitcherPaneData.SwitcherName.ToString());
                }
                else
                {
                    return (string.Empty);
                }
            }
        }
        private bool _isMain = false;
        /// <summary>
        /// Selects main-pane behaviour: LoadSwitcherPaneMode rejects LiveSet configs, the DSK count
        /// comes from iMain_num_dsks, source A can be locked against router changes, and rows C and
        /// D are not toggled.
        /// </summary>
        public bool IsMain
        {
            get
            {
                return (_isMain);
            }
            set
            {
                _isMain = value;
            }
        }
        #endregion Public Properties

        public BaseSwitcherPaneView()
        {
        }

        /// <summary>
        /// Must run before loading XML or showing pages, because those paths dereference the view
        /// model and the row and control references stored here; spvm has to be non-null since its
        /// VirtualInputIndex is read at the end. ListXPaths is set so effect_path is preferred over
        /// path, then effect.
        /// </summary>
        internal void SetupAbstractBase(SwitcherViewModel spvm, Slider main_tbar, Grid Zoom_Grid, Grid Take_Grid, OnyxButton Take, OnyxToggleButton Transition,
            SwitcherButtonRow UniRowA, SwitcherButtonRow UniRowB, SwitcherButtonRow UniRowC, SwitcherButtonRow UniRowD,
            Grid UniRowAsub, Grid UniRowBsub, Grid UniRowCsub, Grid UniRowDsub,
            RowOptions_Control _rowOptions1, RowOptions_Control _rowOptions2, RowOptions_Control _rowOptions3, RowOptions_Control _rowOptions4,
            CompactDSK DSK1_Control, CompactDSK DSK2_Control, CompactDSK DSK3_Control, CompactDSK DSK4_Control)
        {
            this.m_ViewModel = spvm;
            this.TheTBar = main_tbar;

            _zoom_Grid = Zoom_Grid;
            _take_Grid = Take_Grid;
            _take = Take;
            _transition = Transition;

            // The column list is the static Switcher list, not a copy, so column renames made
            // elsewhere are seen here.
            this.m_ColumnList = Switcher.TheColumnList;
            this.m_ShortCuts = Shortcuts.Shortcuts.GetShortcuts();
            this._ignoreSaveToPreset = false;

            this._uniRowA = UniRowA;
            this._uniRowB = UniRowB;
            this._uniRowC = UniRowC;
            this._uniRowD = UniRowD;
            this._uniRowAsub = UniRowAsub;
            this._uniRowBsub = UniRowBsub;
            this._uniRowCsub = UniRowCsub;
            this._uniRowDsub = UniRowDsub;

            this._rowOptions1 = _rowOptions1;
            this._rowOptions2 = _rowOptions2;
            this._rowOptions3 = _rowOptions3;
            this._rowOptions4 = _rowOptions4;

            this._dSK1_Control = DSK1_Control;
            this._dSK2_Control = DSK2_Control;
            this._dSK3_Control = DSK3_Control;
            this._dSK4_Control = DSK4_Control;

            this.ListXPaths =
               new List<string>() { _effect_path, _path, _effect };
            // Only the pane with VirtualInputIndex 0 subscribes, so replay-button bindings are
            // rebuilt from that pane when the network recorder comes up.
            if (this.m_ViewModel.VirtualInputIndex == 0)
            {
                Switcher.NetworkRecorderInitialized += Switcher_NetworkRecorderInitialized;
            }
        }

        /// <summary>
        /// When the router feature setting is on, gives every hardware-input column an entry of -1
        /// in the static map and creates the shared controller sized to the number of hardware
        /// inputs. It then seeds each hardware column's CurrentRouterSourceName from the
        /// controller's input names. When the setting is off, nothing is created, and later
        /// SetupRouter calls would find no controller.
        /// </summary>
        protected void SetupTheRouter()
        {
            // The setting must be exactly the lowercase text "true"; any other value, including
            // "True", turns routers off.
            BaseSwitcherPaneView._routersAllowed = FrameWork.Versions.CLR.Access.Setting("/features/router_allowed").Equals("true");

            #region Initialize the hardware input to router input maping dictionary, and the contoller itsef

            if (BaseSwitcherPaneView._routersAllowed)
            {
                Switcher.TheColumnList.Where(col => col.Type.Equals(ColumnType.HardwareInput)).ForEach(
                    delegate (Column Col)
                    {
                        // The map is static and outlives this pane, so existing entries are kept;
                        // a second pane's setup neither throws on duplicate keys nor resets routes
                        // already learned.
                        if (!BaseSwitcherPaneView._dictHardwareInputRouterInputMapping.ContainsKey(Col.ColumnIndex))
                        {
                            BaseSwitcherPaneView._dictHardwareInputRouterInputMapping.Add(Col.ColumnIndex, -1);
                        }
                    });

                // Both callbacks are bound to this instance, so mapping and rename notifications
                // from the new controller reach this pane's column list.
                RouterMappingsChangedDelegate routerMappingsChangedDel =
                    new RouterMappingsChangedDelegate(this.RtrCntrlChangedMapping);
                RouterRenameInputDelegate routerRenameInputDel =
                    new RouterRenameInputDelegate(RtrUpdateDisplayNames);
                BaseSwitcherPaneView._routerCntrlr = new RouterControllerFC4(Switcher.TheColumnList.Count(col => col.Type.Equals(ColumnType.HardwareInput)),
                        "router|0:command", "UI|router_config|0:response",
                        routerMappingsChangedDel, routerRenameInputDel);

                #region Initialize the Current Source for each fero source

                foreach (var srcfero in Switcher.TheColumnList.Where(c => c.Type.Equals(ColumnType.HardwareInput)))
                {
                    string[] swNm = BaseSwitcherPaneView._routerCntrlr.GetInputNames(srcfero.ColumnIndex);

                    if (swNm != null && swNm.Count() > 0)
                    {
                        // Starts with the identity route and takes the stored route when it is
                        // non-negative. Example: column 3 with stored -1 looks up name index 3;
                        // with stored 5 it looks up name index 5.
                        int curmappedval = srcfero.ColumnIndex;
                        if (srcfero.ColumnIndex < BaseSwitcherPaneView._dictHardwareInputRouterInputMapping.Count &&
                            BaseSwitcherPaneView._dictHardwareInputRouterInputMapping[srcfero.ColumnIndex] >= 0)
                        {
                            curmappedval = BaseSwitcherPaneView._dictHardwareInputRouterInputMapping[srcfero.ColumnIndex];
                        }

                        if (curmappedval >= 0 && curmappedval < swNm.Count())
                        {
                            // A name already present on the column is kept, so this seeding only
                            // fills in empty names; a route index outside the name list clears the
                            // name.
                            if (string.IsNullOrEmpty(srcfero.CurrentRouterSourceName))
                            {
                                srcfero.CurrentRouterSourceName = swNm[curmappedval];
                            }
                        }
                        else
                        {
                            srcfero.CurrentRouterSourceName = null; //just to make sure
                        }
                    }
                    else
                    {
                        // No router input names for this column means it is not routed, so any
                        // stale source name is cleared.
                        srcfero.CurrentRouterSourceName = null; //just to make sure
                    }
                }
                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Router Mapping Changed handler
        /// </summary>
        /// <param name="inputNum"></param>
        /// <param name="outputNum"></param>
        /// <param name="routerNames"></param>
        private void RtrCntrlChangedMapping(int inputNum, int outputNum, string[] routerNames)
        {
            // Router mapping callback: outputNum is used as the hardware-input column index and
            // inputNum as the router input now feeding it. It does nothing before
            // SetupAbstractBase has set the column list.
            if (this.m_ColumnList == null)
            {
                return;
            }

            //Set current router input value for each router output
            #region Set current router input for each router output
            if (ControlsHelper.NotNullAndEmpty(BaseSwitcherPaneView._dictHardwareInputRouterInputMapping))
            {
                // Outputs that were never seeded as hardware inputs are ignored, so neither the
                // map nor any column name changes for them.
                if (BaseSwitcherPaneView._dictHardwareInputRouterInputMapping.ContainsKey(outputNum))
                {
                    BaseSwitcherPaneView._dictHardwareInputRouterInputMapping[outputNum] = inputNum;

                    Column FeroColumn = this.m_ColumnList.GetColumn(outputNum);
                    // A negative or out-of-range inputNum still updates the map, but leaves the
                    // column's displayed source name as it was.
                    if (FeroColumn != null && inputNum >= 0 && inputNum < routerNames.Count())
                    {
                        FeroColumn.CurrentRouterSourceName = routerNames[inputNum];
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Rename callback from the router controller: an empty or null long or short name keeps
        /// the column's current custom name; only non-empty values overwrite it.
        /// </summary>
        private void RtrUpdateDisplayNames(int hwInputNo, string swLongName, string swShortName, string audioLongName)
        {
            if (this.m_ColumnList == null)
            {
                return;
            }

            // An unknown hardware input number finds no column, and the rename is dropped.
            Column FeroColumn = this.m_ColumnList.GetColumn(hwInputNo);
            if (FeroColumn == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(swLongName))
            {
                FeroColumn.CustomLongName = swLongName;
            }

            if (!string.IsNullOrEmpty(swShortName))
            {
                FeroColumn.CustomShortName = swShortName;
            }
        }

        /// <summary>
        /// Rebuilds the router part of a column's context menu and sets IsConnectedToRouter to
        /// match. A non-hardware column, or zero router inputs, outputs or names, gives "not
        /// connected". Otherwise it removes old string-headed items except "Configure…", then adds
        /// one checkable item per router input, checked for the current route. Needs the static
        /// controller from SetupTheRouter.
        /// </summary>
        protected void SetupRouter(Column col, ContextMenu cm)
        {
            if (col == null || col.Type != ColumnType.HardwareInput)
            {
                if (col != null)
                {
                    col.IsConnectedToRouter = false;
                }
                return;
            }
            int otpts = BaseSwitcherPaneView._routerCntrlr.GetNumOutputs(col.ColumnIndex);
            if (otpts == 0)
            {
                col.IsConnectedToRouter = false;
                return;
            }
            int inpts = BaseSwitcherPaneView._routerCntrlr.GetNumInputs(col.ColumnIndex);
            string[] swNm = BaseSwitcherPaneView._routerCntrlr.GetInputNames(col.ColumnIndex);
            if (inpts == 0 || otpts == 0 || swNm.Count() == 0)
            {
                col.IsConnectedToRouter = false;
                return;
            }

            var MIs = new List<MenuItem>();
            // The menu items are copied into a list first, because removing entries from cm.Items
            // while enumerating it would break the enumeration.
            MIs.AddRange(cm.Items.OfType<MenuItem>());

            MIs.ForEach(mi =>
            {
                // Items whose header is not a string, and the Configure item, stay in the menu;
                // every other string-headed item is taken out before the router entries are
                // rebuilt.
                if (mi.Header is string && !((string)mi.Header).Equals(Strings.Configure_Ell))
                {
                    cm.Items.Remove(mi);
                }
            });

            MIs.Clear();
            // On the main pane, when the controller forbids changing a route that is on program
            // and this column is the incoming source A, all separators are removed and no router
            // items are added. IsConnectedToRouter is not changed on this path.
            if (!BaseSwitcherPaneView._routerCntrlr.AllowMappingChangeOnPgm
                && this.IsMain)
            {
                if (this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceASource.Equals(col.ColumnIndex.ToString()))
                {
                    var SEPAs = new List<Separator>();
                    cm.Items.OfType<Separator>()
                        .ForEach(sepa => SEPAs.Add(sepa));

                    SEPAs.ForEach(sepa => cm.Items.Remove(sepa));
                    return;
                }
            }

            // Each item's Tag holds the column and the zero-based router input index, which
            // RouterMenuItemClick reads back.
            swNm.
                Select((x, i) => new { SwitcherName = x, SwitcherIndex = i }).
                ForEach(data => MIs.Add(
                                new MenuItem()
                                {
                                    Header = data.SwitcherName,
                                    IsCheckable = true,
                                    Tag = new object[] { col, data.SwitcherIndex },
                                }));

            // Adds the first inpts items. Item i-1 is checked when the stored route equals i-1, or
            // when the route is -1 and the column index equals i-1. Example: column 2 with route
            // -1 checks item 2; with route 0 it checks item 0.
            foreach (var i in Enumerable.Range(1, inpts))
            {
                var mi = MIs.ElementAt(i - 1);

                if (mi != null)
                {
                    mi.Click += new RoutedEventHandler(this.RouterMenuItemClick);

                    if (ControlsHelper.NotNullAndEmpty(BaseSwitcherPaneView._dictHardwareInputRouterInputMapping)
                        && BaseSwitcherPaneView._dictHardwareInputRouterInputMapping.ContainsKey(col.ColumnIndex)
                        && (BaseSwitcherPaneView._dictHardwareInputRouterInputMapping[col.ColumnIndex] == i - 1
                        || (BaseSwitcherPaneView._dictHardwareInputRouterInputMapping[col.ColumnIndex] == -1 && col.ColumnIndex == i - 1)))
                    {
                        mi.IsChecked = true;
                    }
                    else
                    {
                        mi.IsChecked = false;
                    }

                    // With only the kept Configure entry left, the router menu style and the block
                    // of separators are added once, just before the first router item; later
                    // iterations find more items and skip this.
                    if (cm.Items.Count == 1)
                    {
                        cm.Style = base.FindResource("ContextMenuForRouters") as Style;
                        cm.Items.Add(new Separator()
                        {
                            Style = base.FindResource("InvisibleSeparator") as Style
                        });
                        cm.Items.Add(new Separator()
                        {
                            Style = base.FindResource("InvisibleSeparator") as Style
                        });
                        cm.Items.Add(new Separator()
                        {
                            Style = base.FindResource("InvisibleSeparator") as Style
                        });
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new Separator());
                        cm.Items.Add(new Separator());

                    }
                    cm.Items.Add(mi);
                }
            }

            // Set only after the router items were added, so the earlier returns leave the column
            // marked as not connected.
            col.IsConnectedToRouter = true;
        }

        /// <summary>
        /// Applies the route picked in a router menu item: the Tag's router input index is mapped
        /// to the tagged column through the controller, and the static map is updated if the column
        /// has an entry. On the main pane, a locked program source A is refused: the item is
        /// unchecked and the event marked handled.
        /// </summary>
        protected void RouterMenuItemClick(object sender, RoutedEventArgs e)
        {
            MenuItem miCurrLku = sender as MenuItem;
            // Assumes Tag is an object array, as SetupRouter creates it; the two-element check
            // selects the column plus router index layout.
            if (miCurrLku != null && ((object[])miCurrLku.Tag).Count() == 2)
            {
                object[] tagData = (object[])miCurrLku.Tag;
                Column fero = (Column)tagData[0];
                int swrNum = (int)tagData[1];
                if (fero != null && swrNum != -1)
                {
                    if (!BaseSwitcherPaneView._routerCntrlr.AllowMappingChangeOnPgm
                        && this.IsMain)
                    {
                        if (this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceASource.Equals(fero.ColumnIndex.ToString()))
                        {
                            miCurrLku.IsChecked = false;
                            e.Handled = true;
                            return;
                        }
                    }


                    _routerCntrlr.SetMapping(swrNum, fero.ColumnIndex);
                    if (ControlsHelper.NotNullAndEmpty(BaseSwitcherPaneView._dictHardwareInputRouterInputMapping)
                        && BaseSwitcherPaneView._dictHardwareInputRouterInputMapping.ContainsKey(fero.ColumnIndex))
                    {
                        BaseSwitcherPaneView._dictHardwareInputRouterInputMapping[fero.ColumnIndex] = swrNum;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the element is null or has no children, or when LoadSwitcherPaneMode
        /// rejects it; otherwise it runs the full load and returns true. Min-xml output is
        /// suspended only after the mode has been accepted, so the early returns leave it
        /// untouched. LoadSwitcherXmlStatus holds lsx during the load and is reset to None at the
        /// end.
        /// </summary>
        internal virtual bool LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml lsx, XElement xeDeserialize, bool UnFluff = true, bool ignoreStartMinXml = false)
        {
            if (xeDeserialize == null || !xeDeserialize.HasElements)
            {
                return false;
            }

            this.m_ViewModel.LoadSwitcherXmlStatus = lsx;
            bool lResult = false;

            // The mode has to be applied first, because the later steps such as take enablement,
            // row-option visibility and button toggling read SwitcherPaneMode.
            if (!LoadSwitcherPaneMode(xeDeserialize))
            {
                return lResult;
            }

            // The PreViz paste check applies only when the XML contains a siminp element with a
            // simulated input.
            if (Entities.Versioning.ShowPrevizTab && m_ViewModel.SwitcherPaneType != eSwitcherPaneType.PreViz && xeDeserialize != null &&
                 xeDeserialize.Element(_siminp) != null && xeDeserialize.Element(_siminp).Element(_simulated_input) != null &&
                 ControlsHelper.IsXAttributeExistAndNotNull(xeDeserialize.Element(_siminp).Element(_simulated_input), _simulated_input_number))
            {
                // Needs a column named "PREVIZ". Pasting is flagged when the incoming
                // simulated_input_number equals that column's switcher input number; the flag is
                // cleared again near the end of this method.
                if (m_ColumnList.GetColumnByName("PREVIZ").SwitcherInputNumber != null)
                {
                    m_ViewModel.TheSwitcherPaneData.IsPreVizPasting = (int)xeDeserialize.Element(_siminp).
                        Element(_simulated_input).Attribute(_simulated_input_number) ==
                        m_ColumnList.GetColumnByName("PREVIZ").SwitcherInputNumber.Value;
                }
            }

            // Ignore any min xml from being sent to TD while we are deserializing this switcher.
            SwitcherOutXmlMsg.IgnMinXml();

            //Set Preload Flag
            if (Switcher.bFinishedLoading && !SwitcherViewModel.IsMETabIndexChanging)
            {
                // PreLoad is set only after startup has finished and while the ME tab index is not
                // changing.
                m_ViewModel.TheSwitcherPaneData.OutSimInpData.PreLoad = true;
            }

            //Load Source Count
            m_ViewModel.LoadSourceCount(xeDeserialize);
            // VerifyBorders writes border names into the siminp overlays of this same element, so
            // it has to run before DeSerialization reads them.
            VerifyBorders(xeDeserialize);

            // && binds tighter than ||, so the all-presets-loaded flag only gates the undo/redo
            // case. Tab changes, memory presets, PreViz loads and any PreViz pane always
            // deserialize the background and DSKs.
            if (Switcher.bLoadedAllSwitcherPreset && lsx == SwitcherViewModel.LoadSwitcherXml.FromUndoRedo || //Undo-Redo
                    lsx == SwitcherViewModel.LoadSwitcherXml.FromTabChange || lsx == SwitcherViewModel.LoadSwitcherXml.FromMemoryPreset || lsx == SwitcherViewModel.LoadSwitcherXml.FromPreViz || this.m_ViewModel.SwitcherPaneType == eSwitcherPaneType.PreViz) //Set BKGD,DSKs
            {
                // The last argument is true only when a tab change happens while AbortUndoRedo is
                // set.
                m_ViewModel.DeSerialization(xeDeserialize, UnFluff, SwitcherViewModel.AbortUndoRedo && lsx == SwitcherViewModel.LoadSwitcherXml.FromTabChange);
            }

            // Before all presets are loaded, only the row-option colour groups come from the XML;
            // after that, the current button page is redrawn.
            if (!Switcher.bLoadedAllSwitcherPreset)
            {
                m_ViewModel.DeserializeRowOptionsColorGroup(xeDeserialize);
            }
            else
            {
                this.ShowSwitcherBtnPage(Switcher.SwitcherBtnCurrentPage);
            }

            // Take and transition enablement depends on mode and selected delegates, so it is
            // evaluated here and again once the row-option step below has run.
            DisableTakeAndTransitionWhileInEFFECTMode();

            // The chained assignment raises both this view's and the view model's flag; they stay
            // raised only while SetRowOptionsVisibility runs.
            _ignoreSaveToPreset =
            m_ViewModel._ignoreSaveToPreset = true;
            // Row-option position indicators are shown only when the FX/MIX model is in LiveSet
            // mode.
            this.SetRowOptionsVisibility(m_ViewModel.TheSwitcherPaneData.FXMIXModel.Mode == SwitcherConfigurationMode.LiveSet);
            _ignoreSaveToPreset =
            m_ViewModel._ignoreSaveToPreset = false;

            DisableTakeAndTransitionWhileInEFFECTMode();

            // With extra_data present, delegates come from it, except during undo, redo or
            // save-all after startup; without it, the delegate is restored from the stored
            // "<name>_delegate" shortcut state.
            if (xeDeserialize.Element("extra_data") != null)
            {
                // Before loading finishes, extra data is applied even if an undo or redo flag is
                // set.
                if (!Switcher.bFinishedLoading || (!SwitcherViewModel.Undoing && !SwitcherViewModel.Redoing && !SwitcherViewModel.IsUndoRedoSavingAll))
                {
                    LoadExtraData(xeDeserialize);
                }
            }
            else
            {
                string _delegate = Shortcuts.Shortcuts.GetShortcuts().GetState(this.SwitcherName.ToString() + "_delegate") as string;
                m_ViewModel.ProcessDelegateSelection(_delegate);
            }

            // Button toggling runs after the delegates are processed and reads the incoming and
            // outgoing source data the load has set.
            ToggleTheSwitcherButtons();

            if (lsx == SwitcherViewModel.LoadSwitcherXml.FromTabChange)
            {
                // Only a tab change repositions the T-bar from the incoming delegate's stored
                // position.
                SetUITBarBaseOnFirstDelegate();
            }

            // Raised with the pane's current simulated input number, after buttons and delegates
            // reflect the new XML.
            m_ViewModel.OnSwitcherPaneModeChanged(new SimulatedInputNumChangedEventArgs(m_ViewModel.TheSwitcherPaneData.iSimulatedInputNumber));

            // Allow min xml to be sent to TD again now that we are deserialized.
            if (!ignoreStartMinXml)
            {
                SwitcherOutXmlMsg.StartMinXml();
            }

            m_ViewModel.TheSwitcherPaneData.IsImportingPreset = false;
            //make sure to reset previz background flag and sending pane index
            m_ViewModel.TheSwitcherPaneData.IsPreVizPasting = false;
            m_ViewModel.TheSwitcherPaneData.PrevizSentFrom = -1;//no source

            this.m_ViewModel.LoadSwitcherXmlStatus = SwitcherViewModel.LoadSwitcherXml.None;
            lResult = true;

            return lResult;
        }

        /// <summary>
        /// Once the network recorder is initialized, the record indicators of the current page are
        /// bound to their switcher buttons.
        /// </summary>
        private void Switcher_NetworkRecorderInitialized(object sender, EventArgs e)
        {
            BindingSwitcherButtonsToReplayButtons(Switcher.SwitcherBtnCurrentPage);
        }

        /// <summary>
        /// Moves the main T-bar to the stored position of the first selected delegate. The
        /// background delegate uses the nullable BKGD position, with null giving 0. DSK1 to DSK4
        /// use their own positions. With no delegate or no match the T-bar goes to 0.
        /// UpdateUIMainTBar then recomputes the lighting.
        /// </summary>
        internal void SetUITBarBaseOnFirstDelegate()
        {
            if (m_ViewModel == null ||
                m_ViewModel.TheSwitcherPaneData == null ||
                m_ViewModel.TheSwitcherPaneData.IncSimInpData == null) return;

            double TBarPosition = 0.0;
            //check if the incoming has any delegates
            var Delegates = m_ViewModel.TheSwitcherPaneData.SelectedDelegates;
            if (Delegates != null && !string.IsNullOrEmpty(Delegates.FirstOrDefault()))
            {
                // Matching is exact and case-sensitive against the pane data's shortcut names.
                if (Delegates.FirstOrDefault().Equals(m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName))
                {
                    if (m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.HasValue)
                        TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.Value;
                    else
                        TBarPosition = 0.0;

                }
                else if (Delegates.FirstOrDefault().Equals(m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName))
                    TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.DSK1TBarPosition;
                else if (Delegates.FirstOrDefault().Equals(m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName))
                    TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.DSK2TBarPosition;
                else if (Delegates.FirstOrDefault().Equals(m_ViewModel.TheSwitcherPaneData.DSK3_DSK_ShortCutName))
                    TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.DSK3TBarPosition;
                else if (Delegates.FirstOrDefault().Equals(m_ViewModel.TheSwitcherPaneData.DSK4_DSK_ShortCutName))
                    TBarPosition = m_ViewModel.TheSwitcherPaneData.IncSimInpData.DSK4TBarPosition;
            }

            UpdateUIMainTBar(TBarPosition);
        }

        /// <summary>
        /// LiveSet is chosen when a configmode element holds "liveset" in any letter case; a
        /// missing or empty value means Dsk. A main pane given LiveSet returns false. True is
        /// returned only when the view model, pane data and FX/MIX model all exist and the mode has
        /// been stored.
        /// </summary>
        internal virtual bool LoadSwitcherPaneMode(XElement xeDeserialize)
        {
            if (xeDeserialize != null)
            {
                bool liveset = xeDeserialize.Element("configmode") != null && !string.IsNullOrEmpty(xeDeserialize.Element("configmode").Value) ?
                    xeDeserialize.Element("configmode").Value.ToLower().Equals(_liveset) : false;

                if (IsMain & liveset)
                {
                    return false;
                }

                // The old mode is captured first so a real change can be told apart from reloading
                // the same mode.
                SwitcherConfigurationMode CurrentMode = this.SwitcherPaneMode;

                if (this.m_ViewModel != null &&
                    this.m_ViewModel.TheSwitcherPaneData != null &&
                    this.m_ViewModel.TheSwitcherPaneData.FXMIXModel != null)
                {
                    // Assigning the property also swaps the zoom and take grids, and the same
                    // value goes to the FX/MIX model.
                    this.m_ViewModel.TheSwitcherPaneData.FXMIXModel.Mode = this.SwitcherPaneMode =
                        liveset ? SwitcherConfigurationMode.LiveSet : SwitcherConfigurationMode.Dsk;

                    // Only on an actual mode change is the previous element reset, and the A-D row
                    // toggles too when all presets are loaded and the connection flag is set.
                    if (this.SwitcherPaneMode != CurrentMode)
                    {
                        if (Switcher.bLoadedAllSwitcherPreset && Switcher.IsGeminiConnected)
                        {
                            this.m_ViewModel.ResetRowToggleABCD();
                        }
                        this.m_ViewModel.ResetPreviousXE();
                    }

                    // The preset corresponding to the temporary tab is in the process of
                    // being loaded, wait to for it to finish before loading the compiled background config.
                    if (!this.m_ViewModel.TheSwitcherPaneData.IsExpressMode && this._compPreVizAction != null)
                    {
                        if (Switcher.bLoadedAllSwitcherPreset)
                        {
                            this._compPreVizAction();
                        }
                        else
                        {
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(this._compPreVizAction, System.Windows.Threading.DispatcherPriority.Background, null);
                        }
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each DSK from 1 to the pane's DSK count, reads dsk&lt;n&gt;/dsk/positioning/borders
        /// and copies the selected border's path, or an empty string when borders are disabled or
        /// none is selected, into border_name on the position of the siminp overlay whose
        /// z_order_position is n-1. Example: dsk2 updates the overlay with z_order_position "1".
        /// Every overlay element needs a z_order_position attribute, since its value is read
        /// directly.
        /// </summary>
        private void VerifyBorders(XElement xeDeserialize)
        {
            int _num_dsk = this.IsMain ? Switcher.iMain_num_dsks : Switcher.iME_num_dsks;
            Enumerable.Range(1, _num_dsk).ForEach((index) =>
            {
                if (xeDeserialize.Element(_dsk + index.ToString()) != null &&
                    xeDeserialize.Element(_dsk + index.ToString()).Element(_dsk) != null &&
                    xeDeserialize.Element(_dsk + index.ToString()).Element(_dsk).Element("positioning") != null &&
                    xeDeserialize.Element(_dsk + index.ToString()).Element(_dsk).Element("positioning").Element("borders") != null)
                {
                    var xe_borders = xeDeserialize.Element(_dsk + index.ToString()).Element(_dsk).Element("positioning").Element("borders");
                    bool border_enabled = ControlsHelper.IsXAttributeExist(xe_borders, "enabled") ? (bool)xe_borders.Attribute("enabled") : false;
                    int border_index = ControlsHelper.IsXAttributeExist(xe_borders, "selected_index") ? (int)xe_borders.Attribute("selected_index") : -1;
                    // A selected_index of -1 still passes this check and clears border_name; an
                    // index at or beyond the border count skips this DSK, leaving its overlay
                    // unchanged.
                    if (xe_borders.HasElements && border_index < xe_borders.Elements().Count())
                    {
                        var xeSelectedBorder = (((border_index == -1) ? null : xe_borders.Elements().ElementAt<XElement>(border_index)));
                        string selected_border_path = border_enabled && xeSelectedBorder != null && ControlsHelper.IsXAttributeExist(xeSelectedBorder, _path) ?  (string)xeSelectedBorder.Attribute(_path) : string.Empty;
                        if (xeDeserialize.Element(_siminp) != null && xeDeserialize.Element(_siminp).Element(_simulated_input) != null)
                        {
                            var xe_siminpoverlay = xeDeserialize.Element(_siminp).Element(_simulated_input);
                            if (xe_siminpoverlay != null)
                            {
                                var xe_sim_overlay = xe_siminpoverlay.Elements("overlay").FirstOrDefault<XElement>(xe => {return xe.Attribute("z_order_position").Value.Equals((index - 1).ToString());});
                                if (xe_sim_overlay != null && xe_sim_overlay.Element("position") != null)
                                {
                                    xe_sim_overlay.Element("position").SetAttributeValue("border_name", selected_border_path);
                                }
                            }   
                        }   
                    }
                }
            });
        }

        /// <summary>
        /// Does nothing unless IP sources exist. Otherwise it stores the page globally, syncs the
        /// bank toggles and assigns the page's columns to each row's buttons. It then checks each
        /// row's active source and updates that row's page indicator and record-indicator bindings.
        /// UseIncSimInpData chooses incoming instead of outgoing source data for the active
        /// columns.
        /// </summary>
        public virtual void ShowSwitcherBtnPage(Switcher.SwitBtnPage pagina, bool UseIncSimInpData = false)
        {
            if (Switcher.IPSourcesExist)
            {
                Switcher.SwitcherBtnCurrentPage = pagina;

                // Each bank toggle is written only when its checked state differs, to avoid extra
                // toggle events; IsChecked is assumed non-null.
                if (this.Bank1 != null && Bank1.IsChecked.Value != (pagina == Switcher.SwitBtnPage.Page1))
                {
                    Bank1.IsChecked = (pagina == Switcher.SwitBtnPage.Page1);
                }
                if (this.Bank2 != null && Bank2.IsChecked.Value != (pagina == Switcher.SwitBtnPage.Page2))
                {
                    Bank2.IsChecked = (pagina == Switcher.SwitBtnPage.Page2);
                }
                if (this.Bank3 != null && Bank3.IsChecked.Value != (pagina == Switcher.SwitBtnPage.Page3))
                {
                    Bank3.IsChecked = (pagina == Switcher.SwitBtnPage.Page3);
                }

                var rowGrids = new SwitcherButtonRow[] { _uniRowA, _uniRowB, _uniRowC, _uniRowD };
                // Needs a column named "Black" with a switcher input number.
                var blackColumnIsd = this.m_ColumnList.GetColumnByName("Black").SwitcherInputNumber.Value;
                // Starts with one copy of the Black input number per virtual-input column; the
                // button indices of hidden virtual inputs are added later, and indicator buttons
                // at any listed index stay hidden.
                List<int> reentrencyIgnore = Enumerable.Repeat(blackColumnIsd, this.m_ColumnList.CountOfType(ColumnType.VirtualInput)).ToList();

                var producttype = FrameWork.Versions.CLR.Access.ProductType();
                List<Column> DefSwitcherButtonColumns = null;
                // On this product type, non-main panes work on a copy so RowPageButtons is not
                // changed. V1 and V2 are replaced by bfr4 and bfr5 at the end, and BLACK is moved
                // last. Example: [A, V1, V2, BLACK, B] becomes [A, B, bfr4, bfr5, BLACK].
                if (producttype == FrameWork.Versions.Base.CLR.ProductType.FGPUPLUS && !IsMain)
                {
                    var extraColumnsForReEntrenceDevice = new List<Column>(this.RowPageButtons[(int)pagina]);
                    extraColumnsForReEntrenceDevice.Remove(this.m_ColumnList.GetColumnByName("V1"));
                    extraColumnsForReEntrenceDevice.Add(this.m_ColumnList.GetColumnByName("bfr4"));
                    extraColumnsForReEntrenceDevice.Remove(this.m_ColumnList.GetColumnByName("V2"));
                    extraColumnsForReEntrenceDevice.Add(this.m_ColumnList.GetColumnByName("bfr5"));
                    extraColumnsForReEntrenceDevice.Remove(this.m_ColumnList.GetColumnByName("BLACK"));
                    extraColumnsForReEntrenceDevice.Add(this.m_ColumnList.GetColumnByName("BLACK"));

                    DefSwitcherButtonColumns = extraColumnsForReEntrenceDevice;
                }
                else
                {
                    DefSwitcherButtonColumns = this.RowPageButtons[(int)pagina];
                }

                // An empty page leaves every row as it was.
                if (DefSwitcherButtonColumns.Count() != 0)
                {
                    int SwitcherBtnRowIndex = 0;
                    // Rows stop at the smaller of m_NumRows and SourcesCount. Example: four rows
                    // with two sources update rows A and B only.
                    while (SwitcherBtnRowIndex < m_NumRows)
                    {
                        if (SwitcherBtnRowIndex >= m_ViewModel.TheSwitcherPaneData.SourcesCount)
                        {
                            break;
                        }

                        var siwtcherButtons = rowGrids[SwitcherBtnRowIndex].SwitcherBtnGrid.Children.OfType<SwitcherButton>().ToArray();

                        siwtcherButtons.
                            Select((x, ii) => new { Button = x, Index = ii }).
                            ForEach(
                            switBtn =>
                            {
                                var switBtnValue = switBtn.Button;
                                switBtnValue.Visibility = Visibility.Visible;
                                // A button beyond the page's column count is made visible but
                                // keeps its previous column.
                                var switBtnCol = (switBtn.Index < DefSwitcherButtonColumns.Count) ? DefSwitcherButtonColumns.ElementAt(switBtn.Index) : null;
                                if (switBtnCol != null)
                                {

                                    // Without re-entrancy, non-main panes on other product types
                                    // hide virtual-input buttons and record their index; every
                                    // other button is retargeted to its column.
                                    if (!Entities.Versioning.ReEntrancy_Enabled && !IsMain && switBtnCol.Type == ColumnType.VirtualInput && producttype != FrameWork.Versions.Base.CLR.ProductType.FGPUPLUS)
                                    {
                                        switBtnValue.Visibility = Visibility.Hidden;
                                        if (!reentrencyIgnore.Contains(switBtn.Index))
                                        {
                                            reentrencyIgnore.Add(switBtn.Index);
                                        }
                                    }
                                    else
                                    {
                                        ChangeSwitcherButtonToCol(switBtnCol, switBtnValue);
                                    }
                                }

                                switBtnValue.UpdateLayout();
                            });

                        var xeSoucreDS = (UseIncSimInpData) ? m_ViewModel.TheSwitcherPaneData.IncSimInpData : m_ViewModel.TheSwitcherPaneData.OutSimInpData;

                        // Row 0 takes source A, 1 takes B, 2 takes C, and any other index takes D.
                        Column colActive = SwitcherBtnRowIndex == 0 ? xeSoucreDS.SourceAColumn() :
                            (SwitcherBtnRowIndex == 1 ? xeSoucreDS.SourceBColumn() :
                            (SwitcherBtnRowIndex == 2 ? xeSoucreDS.SourceCColumn() : xeSoucreDS.SourceDColumn()));

                        if (colActive != null)
                        {
                            IUISwitcherRow theSwitcher = (IUISwitcherRow)m_RowControls[SwitcherBtnRowIndex];
                            UpdateSwitcherButtonToggle(theSwitcher.GetSwitcherButtons(), colActive.ColumnIndex.ToString());
                            m_ViewModel.UpdateActiveSwitcherBtnPagesForRow(colActive.SwitcherModuleId, SwitcherBtnRowIndex);
                            if (m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage != null)
                            {
                                var activePageGrids = new Grid[] { _uniRowAsub, _uniRowBsub, _uniRowCsub, _uniRowDsub };
                                // The indicator is cleared when more than two sources are used or
                                // the active column is on the shown page. Otherwise the indicator
                                // at the column's position on its first recorded page shows its
                                // short name. Example: two sources, active column only on page 2,
                                // page 1 shown, so the label appears.
                                if (this.SourcesCount > 2 ||
                                    m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].Any<Switcher.SwitBtnPage>(pg => { return pg == pagina; }))
                                {
                                    ClearActiveIndicatiorSwitcherBtn(SwitcherBtnRowIndex);
                                }
                                else
                                {
                                    var count = m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].Count();
                                    int IndexOfSelectedSwitcherButton = -1;
                                    if (count != 0)
                                    {
                                        Switcher.SwitBtnPage oldpage = m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].First<Switcher.SwitBtnPage>();
                                        IndexOfSelectedSwitcherButton = m_ColumnList.GetIndexOfColumnFromPage(oldpage, colActive);
                                    }
                                    activePageGrids[SwitcherBtnRowIndex].Children.OfType<OnyxButton>().
                                        Select((x, i) => new { Buttons = x, Index = i }).
                                        ForEach(otb =>
                                        {
                                            TextBlock content = otb.Buttons.Content as TextBlock;

                                            if (otb.Index == IndexOfSelectedSwitcherButton && !reentrencyIgnore.Contains(otb.Index))
                                            {
                                                // The label follows the column's short name one way
                                                // and takes its background from the row's
                                                // Foreground, so it picks up the row colour.
                                                Binding EntBinding = new Binding("CustomShortName");
                                                EntBinding.Source = (object)colActive;
                                                EntBinding.Mode = BindingMode.OneWay;
                                                content.SetBinding(TextBlock.TextProperty, EntBinding);
                                                content.Margin = new Thickness(-0.1, -1, -0.1, 1);
                                                content.SnapsToDevicePixels = true;
                                                content.UseLayoutRounding = false;
                                                EntBinding = new Binding("Foreground");
                                                EntBinding.Source = (object)rowGrids[SwitcherBtnRowIndex];
                                                content.SetBinding(TextBlock.BackgroundProperty, EntBinding);
                                                content.Foreground = Brushes.Black;
                                                otb.Buttons.Visibility = Visibility.Visible;
                                            }
                                            else
                                            {
                                                // Every other indicator button in the row is
                                                // emptied, greyed and hidden, so at most one label
                                                // shows per row.
                                                content.Text = string.Empty;
                                                content.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFB4B4B4"));
                                                content.Background = null;
                                                otb.Buttons.Visibility = Visibility.Hidden;
                                            }
                                        });
                                }

                                // Only the pane with VirtualInputIndex 0 binds record indicators;
                                // indicator i uses switcher button i's Tag through the converter,
                                // and indicators beyond the button count are left unbound.
                                if (m_ViewModel.VirtualInputIndex == 0)
                                {
                                    #region Hookup Recorder Button
                                    var converter = new ColumnToRecorderConverter();

                                    //Match the buttons in a row with the replay button for the row.
                                    activePageGrids[SwitcherBtnRowIndex].Children.OfType<RecordIndicatorControl>().
                                        Select((x, i) => new { RecordIndicator = x, Index = i }).
                                        ForEach(ind =>
                                        {
                                            if (ind.Index >= 0 && ind.Index < siwtcherButtons.Length)
                                            {
                                                ind.RecordIndicator.SetBinding(
                                                    RecordIndicatorControl.DataContextProperty,
                                                    new System.Windows.Data.Binding("Tag")
                                                    {
                                                        Source = siwtcherButtons[ind.Index],
                                                        Converter = converter,
                                                    });

                                                if (ind.RecordIndicator.ReplayButton != null)
                                                {
                                                    ind.RecordIndicator.ReplayButton.SetBinding(
                                                        Control.DataContextProperty,
                                                        new System.Windows.Data.Binding("Tag")
                                                        {
                                                            Source = siwtcherButtons[ind.Index],
                                                            Converter = converter,
                                                        });
                                                }
                                            }
                                        });
                                    #endregion
                                }
                            }
                        }
                        SwitcherBtnRowIndex++;
                    }
                }

            }
        }

        /// <summary>
        /// Single-row counterpart of ShowSwitcherBtnPage: it checks the button whose Tag is
        /// SelectedColumn and redraws that row's page indicator the same way, but does not reassign
        /// button columns or record-indicator bindings.
        /// </summary>
        public virtual void ShowSwitcherBtnPageII(Switcher.SwitBtnPage pagina, int SwitcherBtnRowIndex, Column SelectedColumn)
        {
            if (Switcher.IPSourcesExist)
            {
                IUISwitcherRow theSwitcher = (IUISwitcherRow)m_RowControls[SwitcherBtnRowIndex];
                UpdateSwitcherButtonUI(theSwitcher.GetSwitcherButtons(), SelectedColumn);
                m_ViewModel.UpdateActiveSwitcherBtnPagesForRow(SelectedColumn.SwitcherModuleId, SwitcherBtnRowIndex);
                if (m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage != null)
                {
                    var activePageGrids = new Grid[] { _uniRowAsub, _uniRowBsub, _uniRowCsub, _uniRowDsub };
                    // Same rule as in ShowSwitcherBtnPage: more than two sources, or the column on
                    // the shown page, clears the indicator and stops here.
                    if (this.SourcesCount > 2 ||
                        m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].Any<Switcher.SwitBtnPage>(pg => { return pg == pagina; }))
                    {
                        ClearActiveIndicatiorSwitcherBtn(SwitcherBtnRowIndex);
                        return;
                    }

                    var count = m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].Count();
                    Int32 IndexOfSelectedSwitcherButton = -1;
                    if (count != 0)
                    {
                        Switcher.SwitBtnPage firstpage = m_ViewModel.TheSwitcherPaneData.SwitBtnRowsActivePage[SwitcherBtnRowIndex].First<Switcher.SwitBtnPage>();
                        IndexOfSelectedSwitcherButton = m_ColumnList.GetIndexOfColumnFromPage(firstpage, SelectedColumn);
                    }
                    activePageGrids[SwitcherBtnRowIndex].Children.OfType<OnyxButton>().
                        Select((x, i) => new { Buttons = x, Index = i }).
                        ForEach(otb =>
                        {
                            TextBlock content = otb.Buttons.Content as TextBlock;

                            if (otb.Index == IndexOfSelectedSwitcherButton)
                            {
                                Binding EntBinding = new Binding("CustomShortName");
                                EntBinding.Source = (object)SelectedColumn;
                                EntBinding.Mode = BindingMode.OneWay;
                                content.SetBinding(TextBlock.TextProperty, EntBinding);
                                content.Margin = new Thickness(-0.1, -1, -0.1, 1);
                                content.SnapsToDevicePixels = true;
                                content.UseLayoutRounding = false;
                                SwitcherButtonRow[] rowGrids1 = new SwitcherButtonRow[] { _uniRowA, _uniRowB, _uniRowC, _uniRowD };
                                EntBinding = new Binding("Foreground");
                                EntBinding.Source = (object)rowGrids1[SwitcherBtnRowIndex];
                                content.SetBinding(TextBlock.BackgroundProperty, EntBinding);
                                content.Foreground = Brushes.Black;
                                otb.Buttons.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                content.Text = string.Empty;
                                content.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFB4B4B4"));
                                content.Background = null;
                                otb.Buttons.Visibility = Visibility.Hidden;
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Repeats only the record-indicator binding of ShowSwitcherBtnPage for every visible row.
        /// It runs only when IP sources exist, the page has columns and the pane is
        /// VirtualInputIndex 0. The main pane also copies the converter's replay states into the
        /// view model's ListOfReplays.
        /// </summary>
        public void BindingSwitcherButtonsToReplayButtons(Switcher.SwitBtnPage pagina, bool UseIncSimInpData = false)
        {
            if (Switcher.IPSourcesExist)
            {
                var rowGrids = new SwitcherButtonRow[] { _uniRowA, _uniRowB, _uniRowC, _uniRowD };

                if (this.RowPageButtons[(int)pagina].Count() != 0)
                {
                    for (var index = 0; index < m_NumRows; index++)
                    {
                        if (index >= m_ViewModel.TheSwitcherPaneData.SourcesCount)
                        {
                            break;
                        }

                        var siwtcherButtons = rowGrids[index].SwitcherBtnGrid.Children.OfType<SwitcherButton>().ToArray();

                        var activePageGrids = new Grid[] { _uniRowAsub, _uniRowBsub, _uniRowCsub, _uniRowDsub };

                        if (m_ViewModel.VirtualInputIndex == 0)
                        {
                            #region ReplayButton Hookup
                            //Match the buttons in a row with the replay button for the row.

                            var converter = new ColumnToRecorderConverter();

                            activePageGrids[index].Children.OfType<RecordIndicatorControl>().
                            Select((x, i) => new { RecordIndicator = x, Index = i }).
                                    ForEach(ind =>
                                    {
                                        if (ind.Index >= 0 && ind.Index < siwtcherButtons.Length)
                                        {
                                            ind.RecordIndicator.SetBinding(
                                                RecordIndicatorControl.DataContextProperty,
                                                new System.Windows.Data.Binding("Tag")
                                                {
                                                    Source = siwtcherButtons[ind.Index],
                                                    Converter = converter,
                                                });

                                            if (ind.RecordIndicator.ReplayButton != null)
                                            {

                                                ind.RecordIndicator.ReplayButton.SetBinding(
                                                    Control.DataContextProperty,
                                                    new System.Windows.Data.Binding("Tag")
                                                    {
                                                        Source = siwtcherButtons[ind.Index],
                                                        Converter = converter,
                                                    });
                                            }
                                        }
                                    });

                            if (this.IsMain)
                            {
                                // Add a a collection sideline for creating labels for the replay buttons.

                                this.m_ViewModel.ListOfReplays = ColumnToRecorderConverter._states.Values.ToList<ReplayState>();

                            }

                            #endregion ReplayButton Hookup
                        }

                    }
                }
            }
        }

        /// <summary>
        /// On a non-main pane in LiveSet mode, take and transition are disabled when the piped
        /// delegate string equals the background shortcut name alone. Example: background alone
        /// disables; background plus a DSK enables. Every other case enables both.
        /// </summary>
        internal virtual void DisableTakeAndTransitionWhileInEFFECTMode()
        {
            //disable take while in EFFECT mode
            if (!this.IsMain && this.SwitcherPaneMode == SwitcherConfigurationMode.LiveSet)
            {
                string pipeSeparatedDeleteStr = m_ViewModel.GetPipedSelectedDelegates();
                if (ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(pipeSeparatedDeleteStr) && pipeSeparatedDeleteStr.Equals(m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName))
                {
                    this._take.IsEnabled = false;
                    this._transition.IsEnabled = false;
                }
                else
                {
                    this._take.IsEnabled = true;
                    this._transition.IsEnabled = true;
                }
            }
            else
            {
                this._take.IsEnabled = true;
                this._transition.IsEnabled = true;
            }
        }

        /// <summary>
        /// Forwards to each row-option model that exists; missing controls or models are skipped.
        /// </summary>
        internal virtual void SetRowOptionsVisibility(bool visibility)
        {
            if (this._rowOptions1 != null && this._rowOptions1.Model != null)
            {
                this._rowOptions1.Model.SetPositionIndicatorVisibility(visibility);
            }

            if (this._rowOptions2 != null && this._rowOptions2.Model != null)
            {
                this._rowOptions2.Model.SetPositionIndicatorVisibility(visibility);
            }

            if (this._rowOptions3 != null && this._rowOptions3.Model != null)
            {
                this._rowOptions3.Model.SetPositionIndicatorVisibility(visibility);
            }

            if (this._rowOptions4 != null && this._rowOptions4.Model != null)
            {
                this._rowOptions4.Model.SetPositionIndicatorVisibility(visibility);
            }
        }

        /// <summary>
        /// Loads delegate selection and then the view model's comp bin aliases, both only when an
        /// extra_data element is present.
        /// </summary>
        internal virtual void LoadExtraData(XElement xeDeserialize)
        {
            if (xeDeserialize.Element("extra_data") != null)
            {
                LoadExtraData4Delegate(xeDeserialize);
                this.m_ViewModel.LoadExtraData4CompBinAliases(xeDeserialize);
            }
        }

        /// <summary>
        /// Runs only once all presets are loaded and both incoming and outgoing source data exist.
        /// A row is toggled only when its incoming source text is non-blank, but the button to
        /// check comes from the outgoing column. Row A is always considered, row B only outside
        /// express mode, and rows C and D only on non-main panes outside express mode.
        /// </summary>
        internal virtual void ToggleTheSwitcherButtons()
        {
            // Get the target state.
            if (Switcher.bLoadedAllSwitcherPreset && m_ViewModel != null && m_ViewModel.TheSwitcherPaneData != null && m_ViewModel.TheSwitcherPaneData.IncSimInpData != null && m_ViewModel.TheSwitcherPaneData.OutSimInpData != null)
            {
                string SourceASourceVal = m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceASource;
                if (SourceASourceVal != null && SourceASourceVal.IsNOTNullOrEmptyOrEmptySpace() && _uniRowA != null)
                {
                    var SWBa = ((IViewSwitcherRow)_uniRowA).GetSwitcherButtons();

                    // Switch column A by matching the state value for the channel selector with the
                    // switcher-button's Source value.
                    Column colA = m_ViewModel.TheSwitcherPaneData.OutSimInpData.SourceAColumn();
                    if (SWBa != null && colA != null)
                    {
                        UpdateSwitcherButtonToggle(SWBa, colA.ColumnIndex.ToString());
                    }
                }
                if (!m_ViewModel.TheSwitcherPaneData.IsExpressMode)
                {
                    // Switch column B by matching the state value for the channel selector with the
                    // switcher-button's Source value.
                    string SourceBSourceVal = m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceBSource;
                    if (SourceBSourceVal != null && SourceBSourceVal.IsNOTNullOrEmptyOrEmptySpace() && _uniRowB != null)
                    {
                        var SWBb = ((IViewSwitcherRow)_uniRowB).GetSwitcherButtons();

                        Column colB = m_ViewModel.TheSwitcherPaneData.OutSimInpData.SourceBColumn();
                        if (SWBb != null && colB != null)
                        {
                            UpdateSwitcherButtonToggle(SWBb, colB.ColumnIndex.ToString());
                        }
                    }
                    if (!IsMain)
                    {
                        if (m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceCSource != null &&
                            m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceCSource.IsNOTNullOrEmptyOrEmptySpace() &&
                            _uniRowC != null)
                        {
                            var SWBc = ((IViewSwitcherRow)_uniRowC).GetSwitcherButtons();

                            Column colC = m_ViewModel.TheSwitcherPaneData.OutSimInpData.SourceCColumn();
                            if (SWBc != null && colC != null)
                            {
                                UpdateSwitcherButtonToggle(SWBc, colC.ColumnIndex.ToString());
                            }
                        }

                        if (m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceDSource != null &&
                            m_ViewModel.TheSwitcherPaneData.IncSimInpData.SourceDSource.IsNOTNullOrEmptyOrEmptySpace() &&
                            _uniRowD != null)
                        {
                            var SWBd = ((IViewSwitcherRow)_uniRowD).GetSwitcherButtons();

                            Column colD = m_ViewModel.TheSwitcherPaneData.OutSimInpData.SourceDColumn();
                            if (SWBd != null && colD != null)
                            {
                                UpdateSwitcherButtonToggle(SWBd, colD.ColumnIndex.ToString());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each element with a path-like attribute, takes the first attribute found in
        /// ListXPaths order. If its value has an extension and a directory separator, it is
        /// replaced with the path FindFilePathAmongDrives returns; otherwise it is left. The local
        /// StringBuilder hides the _path constant inside this method.
        /// </summary>
        internal virtual void PreparePaths(XElement xeDeserialize)
        {
            StringBuilder _path = new StringBuilder(255);

            System.Xml.XPath.Extensions.XPathSelectElements(xeDeserialize, _effectpath_path_effect).ForEach(
                xe =>
                {
                    foreach (String xpathString in ListXPaths)
                    {
                        if (ControlsHelper.TryGetValueFromAttribute(xe, xpathString, _path))
                        {
                            if (string.IsNullOrEmpty(_path.ToString()) || !Path.HasExtension(_path.ToString()) || !_path.ToString().Contains(Path.DirectorySeparatorChar))
                            {
                                break;
                            }
                            xe.SetAttributeValue(xpathString, Framework.UI.IoPathUtilities.FindFilePathAmongDrives(_path.ToString()));
                            break;
                        }
                    }
                });
        }

        internal virtual void ChangeSwitcherButtonToCol(Column colFrmBfrCol, SwitcherButton sb)
        {
            // Rebinding happens only when the button is tied to a different column or has lost its
            // content binding, so repeated page redraws leave bound buttons untouched.
            if (sb.Tag != colFrmBfrCol || BindingOperations.GetBindingExpression(sb, SwitcherButton.ContentProperty) == null)
            {
                sb.Tag = colFrmBfrCol;
                sb.Name = colFrmBfrCol.Id;
                sb.InternalName = colFrmBfrCol.Id;
                sb.DefaultLongName = colFrmBfrCol.CustomLongName;
                sb.DefaultShortName = colFrmBfrCol.CustomShortName;
                sb.SwitcherNum = colFrmBfrCol.ColumnIndex;
                sb.Type = colFrmBfrCol.Type;
                Binding bind = GetColumnShortNameBindingForSwitcherButton(colFrmBfrCol);
                sb.SetBinding(SwitcherButton.ContentProperty, bind);
                // The external-black indicator is bound two ways, so the button can write
                // IsExternalSourceBlack back to the column.
                Binding indicator = new Binding("IsExternalSourceBlack");
                indicator.Source = (object)colFrmBfrCol;
                indicator.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                indicator.Mode = BindingMode.TwoWay;
                sb.SetBinding(OnyxToggleButton.IsExtSrcBlackProperty, (BindingBase)indicator);
            }
        }

        /// <summary>
        /// Binds the column's CustomShortName through the multiline converter, with the column
        /// index as converter parameter. A null column gives a path-less Binding, which in WPF
        /// binds to the DataContext itself.
        /// </summary>
        internal virtual Binding GetColumnShortNameBindingForSwitcherButton(Column col)
        {
            Binding retbind;
            if (col != null)
            {
                retbind = new Binding("CustomShortName");
                retbind.Converter = new ColumnNumberToMultilineShortNameConverter();
                retbind.ConverterParameter = col.ColumnIndex.ToString();
                retbind.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                retbind.Mode = BindingMode.TwoWay;
                retbind.Source = (object)col;
            }
            else
            {
                retbind = new Binding();
            }

            return retbind;
        }

        /// <summary>
        /// source is a column index in text. PREVIEW, ME_PREVIEW and PREVIZ columns return null
        /// with no change. Otherwise the button whose SwitcherNum matches is checked and all others
        /// unchecked. The result is the button newly checked, or null if it was already checked or
        /// none matched. The index has to name an existing column.
        /// </summary>
        internal virtual SwitcherButton UpdateSwitcherButtonToggle(List<SwitcherButton> BtnLst, string source)
        {

            int SourceID = source.ToInteger();
            Column sourceCol = Switcher.TheColumnList.GetColumnByColumnIndex(SourceID);

            if (sourceCol.Id.EqualsIgnoreCase("PREVIEW".ToLower()) ||
                sourceCol.Id.EqualsIgnoreCase("ME_PREVIEW".ToLower()) ||
                sourceCol.Id.EqualsIgnoreCase("PREVIZ".ToLower()))
            {
                return null;
            }

            SwitcherButton LastSwitcherBtn = null;
            foreach (var SwitBtn in BtnLst)
            {
                // Matches as text, so source "3" matches SwitcherNum 3 but "03" would not.
                if (SwitBtn.SwitcherNum.ToString().Equals(source))
                {
                    if (SwitBtn.IsChecked.Value != true)
                    {
                        LastSwitcherBtn = SwitBtn;
                        SwitBtn.IsChecked = true;
                    }
                }
                else
                {
                    if (SwitBtn.IsChecked.Value == true)
                    {
                        SwitBtn.IsChecked = false;
                    }
                }
            }

            return (LastSwitcherBtn);
        }

        /// <summary>
        /// Like UpdateSwitcherButtonToggle, but matches buttons by the Column object in their Tag
        /// instead of by number, and returns nothing.
        /// </summary>
        internal virtual void UpdateSwitcherButtonUI(List<SwitcherButton> BtnLst, Column sourceCol)
        {
            if (sourceCol.Id.EqualsIgnoreCase("PREVIEW".ToLower()) ||
                sourceCol.Id.EqualsIgnoreCase("ME_PREVIEW".ToLower()) ||
                sourceCol.Id.EqualsIgnoreCase("PREVIZ".ToLower()))
            {
                return;
            }

            BtnLst.ForEach(SwitBtn =>
            {
                Column col = SwitBtn.Tag as Column;
                if (col != null && col == sourceCol)
                {
                    if (SwitBtn.IsChecked.Value != true)
                    {
                        SwitBtn.IsChecked = true;
                    }
                }
                else
                {
                    if (SwitBtn.IsChecked.Value == true)
                    {
                        SwitBtn.IsChecked = false;
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the UI thread through InvokeIfNecessary and hides, empties and greys every
        /// indicator button in the row's sub-grid that has TextBlock content.
        /// </summary>
        internal virtual void ClearActiveIndicatiorSwitcherBtn(int SwitcherBtnRowIndex)
        {
            var rowGridsubs = new Grid[] { _uniRowAsub, _uniRowBsub, _uniRowCsub, _uniRowDsub };

            NetUtilities.InvokeIfNecessary(() =>
            {
                rowGridsubs[SwitcherBtnRowIndex].Children.OfType<OnyxButton>().
                    ForEach(otb =>
                    {
                        TextBlock content = otb.Content as TextBlock;
                        if (content != null)
                        {
                            content.Background = null;
                            content.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom("#FFB4B4B4"));
                            content.Text = string.Empty;
                            otb.Visibility = Visibility.Hidden;
                        }
                    });
            });
        }

        /// <summary>
        /// Detects when binding source Onyx button labels were clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal virtual void OnyxButtonLabelClickHandle(object sender, RoutedEventArgs e)
        {
            // The indicator's integer Tag is the row, mapped to outgoing source A-D. Clicking
            // jumps to the first page that holds that row's active column; a column on no page
            // causes no jump.
            OnyxButton otb = sender as OnyxButton;
            if (otb != null && otb.Tag is int)
            {
                int row = (int)otb.Tag;
                SimulatedInputData DsCorSI = this.m_ViewModel.TheSwitcherPaneData.OutSimInpData;
                var col = row == 0 ? DsCorSI.SourceAColumn() :
                        (row == 1 ? DsCorSI.SourceBColumn() :
                        (row == 2 ? DsCorSI.SourceCColumn() : DsCorSI.SourceDColumn()));

                if (col != null)
                {
                    var pages = m_ColumnList.GetSwitBtnPagesWhereColumnExist(col);
                    if (pages.Count != 0)
                    {
                        Switcher.SwitchToPage((int)pages.First(), true);
                    }
                }
            }
        }

        /// <summary>
        /// Look into the extra data for data form the TransDelegates attribute and change the corresponding delegate shortcut.
        /// </summary>
        /// <param name="xeDeserialize"></param>
        internal virtual void LoadExtraData4Delegate(XElement xeDeserialize)
        {
            // Rewrites TransDelegates so its prefix is this pane's switcher name, fires the
            // "<name>_delegate" shortcut with it, then processes it in this view and the view
            // model. Example for a pane named "me1": "me2_background|me2_dsk1" becomes
            // "me1_background|me1_dsk1", and "me2_dsk1" becomes "me1_dsk1". Without the attribute,
            // the stored shortcut state is used.
            string _delegate = string.Empty;
            if (ControlsHelper.IsXAttributeExistAndNotNull(xeDeserialize.Element("extra_data"), "TransDelegates"))
            {
                _delegate = xeDeserialize.Element("extra_data").Attribute("TransDelegates").Value;
                if (_delegate.Contains('|'))
                {
                    // For piped values the text before the first underscore is replaced with
                    // Replace, which swaps every occurrence of that text in the string.
                    string _temporary = _delegate.Substring(0, _delegate.IndexOf('_'));
                    _delegate = _delegate.Replace(_temporary, this.m_ViewModel.SwitcherName.ToString());
                }
                else
                {
                    _delegate = this.m_ViewModel.SwitcherName.ToString() + _delegate.Substring(_delegate.IndexOf('_'));
                }

                string shortcut = this.SwitcherName.ToString() + "_delegate";

                this.m_ShortCuts.TriggerShortcut(shortcut, new ShortcutEventArgs(shortcut, _delegate), false);
                ProcessDelegateSelection(_delegate);
            }
            else
            {
                // Falls back to the delegate stored under "<name>_delegate"; that value is then
                // passed to the view model unchanged.
                _delegate = m_ShortCuts.GetState(this.SwitcherName + "_delegate") as string;
            }

            this.m_ViewModel.ProcessDelegateSelection(_delegate);

        }

        /// <summary>
        /// Splits the piped delegates and handles them in reverse order. A background, ftb or
        /// known-DSK entry runs DelegateSelection for the background and for each DSK the pane has.
        /// Any other entry resets the delegate shortcut to "&lt;name&gt;_dsk1". Take and transition
        /// enablement is recomputed at the end.
        /// </summary>
        internal virtual void ProcessDelegateSelection(String del)
        {
            var DelegatesList = del.Split('|').Reverse();
            DelegatesList.ForEach(
                value =>
                {
                    // This local hides the IsMain property: it reflects only whether the entry
                    // text contains "main_", and that prefix is stripped before comparing with the
                    // lower-cased DSK names.
                    bool IsMain = value.Contains("main_");
                    if (value.Contains("_background") || value.Contains("_ftb") || Switcher.ListOfAvaileDSKs.Any(eDsk => { return eDsk.ToString().ToLower().Equals(IsMain ? value.Substring("main_".ToCharArray().Count()) : value.ToLower()); }))
                    {
                        // Background and DSK1 are always evaluated; DSKs and the DSK1 control must
                        // therefore exist; a BKGDTBarPositionDbl without a value counts as 0.
                        DelegateSelection(del, value, this.m_ViewModel.TheSwitcherPaneData.BKGD_DSK_ShortCutName, 0, this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.BKGDTBarPositionDbl.GetValueOrDefault(), this.m_ViewModel.TheSwitcherPaneData.DSKs.First());
                        DelegateSelection(del, value, this.m_ViewModel.TheSwitcherPaneData.DSK1_DSK_ShortCutName, _dSK1_Control.Model.LayerIndex, this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(1), this.m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(1));
                        if (this._dSK2_Control != null)
                        {
                            // DSK2 needs a DSK count above 1, DSK3 above 2, DSK4 above 3; the
                            // count is the main one or the ME one, chosen by the entry's "main_"
                            // prefix.
                            if ((IsMain && Switcher.iMain_num_dsks > 1) || (!IsMain && Switcher.iME_num_dsks > 1))
                            {
                                DelegateSelection(del, value, this.m_ViewModel.TheSwitcherPaneData.DSK2_DSK_ShortCutName, _dSK2_Control.Model.LayerIndex, this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(2), this.m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(2));
                            }
                        }
                        if (this._dSK3_Control != null)
                        {
                            if ((IsMain && Switcher.iMain_num_dsks > 2) || (!IsMain && Switcher.iME_num_dsks > 2))
                            {
                                DelegateSelection(del, value, this.m_ViewModel.TheSwitcherPaneData.DSK3_DSK_ShortCutName, _dSK3_Control.Model.LayerIndex, this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(3), this.m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(3));
                            }
                        }
                        if (this._dSK4_Control != null)
                        {
                            if ((IsMain && Switcher.iMain_num_dsks > 3) || (!IsMain && Switcher.iME_num_dsks > 3))
                            {
                                DelegateSelection(del, value, this.m_ViewModel.TheSwitcherPaneData.DSK4_DSK_ShortCutName, _dSK4_Control.Model.LayerIndex, this.m_ViewModel.TheSwitcherPaneData.IncSimInpData.GetDSKTBarPositionByIndex(4), this.m_ViewModel.TheSwitcherPaneData.DSKs.ElementAt(4));
                            }
                        }

                    }
                    else
                    {
                        m_ShortCuts.TriggerShortcut(this.m_ViewModel.SwitcherName.ToString() + "_delegate", this.m_ViewModel.SwitcherName.ToString() + "_dsk1");
                    }
                });
            DisableTakeAndTransitionWhileInEFFECTMode();
        }

        /// <summary>
        /// If value is this delegate, its DSK is marked delegated, the main T-bar moves (outside
        /// express mode) and the progress bar updates. If the piped string lacks this delegate, it
        /// is undelegated and the progress bar updates. If the name is in the string but is not
        /// this value, nothing changes. Returns whether the first selected delegate is this one.
        /// </summary>
        internal virtual bool DelegateSelection(string del, string value, string DelegateName, int Index, double TBarValue, Components.UI.Switcher.Models.DskModel otb)
        {
            if (value.Equals(DelegateName))
            {
                if (!otb.IsDelegated)
                {
                    otb.IsDelegated = true;
                }
                if (!m_ViewModel.TheSwitcherPaneData.IsExpressMode)
                {
                    UpdateUIMainTBar(TBarValue);
                }
                m_ViewModel.UpdateDSKsPrgBar(Index, TBarValue);
            }
            else if (!del.Contains(DelegateName))
            {
                if (otb.IsDelegated)
                {
                    otb.IsDelegated = false;
                }
                m_ViewModel.UpdateDSKsPrgBar(Index, TBarValue);
            }

            bool lResult = false;
            if (GetFirstSelectedTransDelegate() != null)
            {
                lResult = GetFirstSelectedTransDelegate().Equals(DelegateName);
            }
            return lResult;
        }

        internal virtual void UpdateUIMainTBar(double dTBarValue)
        {
            // Setting the value does not refresh the lighting, so SetTbarLighting is called right
            // after.
            this.TheTBar.Value = dTBarValue;
            SetTbarLighting();
        }

        /// <summary>
        /// Captures the ME tab colour (by 1-based VirtualInputIndex, else a default Color), the
        /// pane name and the T-bar value on the UI thread. A task then picks gradient ends from the
        /// selected delegates and interpolates at the T-bar value. Opaque and fully transparent
        /// brushes of the result are posted back through the dispatcher.
        /// </summary>
        public void SetTbarLighting()
        {
            if (this.m_ViewModel == null)
            {
                return;
            }

            Color topColor = 
                (m_ViewModel.VirtualInputIndex >= 1 && m_ViewModel.VirtualInputIndex <= Switcher.METabColors.Count()) ?
                    ((SolidColorBrush)Switcher.METabColors.ElementAt(m_ViewModel.VirtualInputIndex - 1)).Color : new Color();

            // When we attempt to set the lighting seed from within the Task.Run below,
            // we get a Windows excepton stating that the TBarLighting dependency can
            // not be set from a task thread.
            string switcherName = this.SwitcherName;

            double lever = TheTBar.Value;

            var meTopColor = topColor;

            Task.Run(() =>
            {
                // The delegate string is read on the worker thread; a blank pane name or no
                // delegates leaves the lighting unchanged.
                string pipedDelegates = m_ViewModel.GetPipedSelectedDelegates();
                if (!switcherName.IsNOTNullOrEmptyOrEmptySpace() || String.IsNullOrWhiteSpace(pipedDelegates))
                {
                    return;
                }
                // Any "dsk" or "ftb" entry counts as a DSK selection, any "background" entry as a
                // background selection.
                bool dskied = pipedDelegates.Contains(_dsk) || pipedDelegates.Contains("ftb");
                bool bkgded = pipedDelegates.Contains("background");
                bool isPreviz = switcherName.Equals("previz");

                int delta = 0;

                // A name ending in a digit from 1 to 8 gives that digit, otherwise 0; for example
                // a name ending in 3 gives 3.
                if (switcherName.EndsWith("1"))
                {
                    delta = 1;
                }
                else if (switcherName.EndsWith("2"))
                {
                    delta = 2;
                }
                else if (switcherName.EndsWith("3"))
                {
                    delta = 3;
                }
                else if (switcherName.EndsWith("4"))
                {
                    delta = 4;
                }
                else if (switcherName.EndsWith("5"))
                {
                    delta = 5;
                }
                else if (switcherName.EndsWith("6"))
                {
                    delta = 6;
                }
                else if (switcherName.EndsWith("7"))
                {
                    delta = 7;
                }
                else if (switcherName.EndsWith("8"))
                {
                    delta = 8;
                }

                var bc = Color.FromRgb(0, 0, 0);

                // Nine entries cover every delta from 0 to 8, so tl[delta] stays in range.
                var tl = new Color[] { Color.FromRgb(0, 80, 0), bc, bc, bc, bc, bc, bc, bc, bc };

                var top = Colors.White;
                var btom = Colors.White;
                // Background without DSK: panes with a non-zero delta and the previz pane use the
                // ME tab colour on top, others get a fixed pair. Background with DSK, and DSK
                // only, each get their own fixed pair.
                if (bkgded && !dskied)
                {
                    btom = tl[delta];

                    if (delta > 0 | isPreviz)
                    {
                        top = meTopColor;
                    }
                    else
                    {
                        top = (Color)ColorConverter.ConvertFromString("#FFB90000");

                        btom = (Color)ColorConverter.ConvertFromString("#FF00AF00");
                    }
                }
                else if (bkgded)
                {
                    top = (Color)ColorConverter.ConvertFromString("#FF000023");

                    btom = (Color)ColorConverter.ConvertFromString("#FF0000FF");
                }
                else
                {
                    top = (Color)ColorConverter.ConvertFromString("#FF170021");

                    btom = (Color)ColorConverter.ConvertFromString("#FF9C00FF");
                }

                float[] returnedColor = new float[3];
                float t = (float)lever;
                // Interpolates each channel between top and bottom at the T-bar value; the results
                // are truncated to int before formatting. Example: 12.7 becomes 12, written "0C".
                Components.UI.Controls.Utilities.RGBHSL.InterpolateColor(new float[] { (float)top.R, (float)top.G, (float)top.B }, new float[] { (float)btom.R, (float)btom.G, (float)btom.B }, returnedColor, t);
                int red = (int)returnedColor[0];
                int green = (int)returnedColor[1];
                int blue = (int)returnedColor[2];

                var tlb = new BrushConverter();
                // Both brushes share the same RGB; one has alpha FF, the other 00. Freezing makes
                // them usable on the UI thread although created on the task thread.
                var tlbr = (Brush)(tlb.ConvertFrom("#FF" + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2")));
                tlbr.Freeze();

                var tld = new BrushConverter();
                var tldr = (Brush)(tld.ConvertFrom("#00" + red.ToString("X2") + green.ToString("X2") + blue.ToString("X2")));
                tldr.Freeze();
                // Dependency properties have to be set on the UI thread, so the assignments are
                // posted to the dispatcher with this pane and the brush as arguments.
                Dispatcher.BeginInvoke((Action<SwitcherPaneView, System.Windows.Media.Brush>)((switpane, scb) =>
                {
                    switpane.TBarLighting = scb;
                }), new object[] { this, tlbr });
                Dispatcher.BeginInvoke((Action<SwitcherPaneView, System.Windows.Media.Brush>)((switpane, scbtrans) =>
                {
                    switpane.TBarLightingTrans = scbtrans;
                }), new object[] { this, tldr });
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns an empty string without a view model; otherwise defers to the view model.
        /// </summary>
        internal virtual string GetFirstSelectedTransDelegate()
        {
            if (m_ViewModel == null)
            {
                return string.Empty;
            }
            return (m_ViewModel.GetFirstSelectedTransDelegate());
        }
    }
}
