/*
 * Builds a WPF pane with two tab strips, source tabs plus an optional previz tab above one shared
 * switcher pane view, and a crosspoint tab strip. The constructor subscribes to the switcher's
 * view-models-created event and also calls that handler itself. Guards in the handler make its
 * setup run at most once, and only after InitializeComponent. The setup assigns tab colours, binds
 * headers, wires shortcuts and menus, restores the saved source tab, and then hooks the selection
 * handlers. From then on the two strips exclude each other: selecting in one clears the other,
 * swaps the colour rectangles and pane visibility, and writes indices to the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Views;
using Components.UI.Shortcuts;
using Components.UI.Styles;
using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Views;
using Framework.UI.Localization;
using Strings = Framework.UI.Localization.Strings;

namespace Modules.UI
{
    /// <summary>
    /// Interaction logic for MePane.xaml
    /// </summary>
    public partial class MePane : UserControl, IVirtualInputsContainer
    {
        /// <summary>
        /// Registered with no default, so each tab colour stays null until setup assigns it from
        /// the switcher's colour list.
        /// </summary>
        public static readonly DependencyProperty ME1TabColorProperty =
            DependencyProperty.Register("ME1TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME2TabColorProperty =
            DependencyProperty.Register("ME2TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME3TabColorProperty =
            DependencyProperty.Register("ME3TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME4TabColorProperty =
            DependencyProperty.Register("ME4TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME5TabColorProperty =
            DependencyProperty.Register("ME5TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME6TabColorProperty =
            DependencyProperty.Register("ME6TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME7TabColorProperty =
            DependencyProperty.Register("ME7TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());

        public static readonly DependencyProperty ME8TabColorProperty =
            DependencyProperty.Register("ME8TabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());


        /// <summary>
        /// The previz colour is the list entry just past the last source colour; the index used is
        /// the source column count.
        /// </summary>
        public static readonly DependencyProperty PREVIZTabColorProperty =
            DependencyProperty.Register("PREVIZTabColor", typeof(Brush), typeof(MePane), new UIPropertyMetadata());


        /// <summary>
        /// Filled from the first two entries of the crosspoint colour list during setup.
        /// </summary>
        public static readonly DependencyProperty Crosspoint1TabColorProperty =
            DependencyProperty.Register("Crosspoint1TabColor", typeof(Brush), typeof(MePane), new PropertyMetadata());

        public static readonly DependencyProperty Crosspoint2TabColorProperty =
            DependencyProperty.Register("Crosspoint2TabColor", typeof(Brush), typeof(MePane), new PropertyMetadata());

        /// <summary>
        /// Backing store for CrosspointModel; the setter also pushes rows into both crosspoint
        /// panes.
        /// </summary>
        CrosspointModel _CrosspointModel;

        /// <summary>
        /// One pane view shared by every source tab. It is created only when at least one source
        /// column exists, so it can stay null, hence the null checks in the selection handlers.
        /// </summary>
        private SwitcherPaneView V1SwitcherPaneView;

        /// <summary>
        /// Set after InitializeComponent so the setup handler does nothing if the event fires
        /// before the named XAML elements exist.
        /// </summary>
        private bool InitAlready = false;
        /// <summary>
        /// Visible source tabs that get program/preview marking; null until setup has run.
        /// </summary>
        private List<OnyxLowerTabItem> TabItemList;
        /// <summary>
        /// Tabs whose text colour is chosen from their background brightness; the previz tab joins
        /// it when shown.
        /// </summary>
        private List<OnyxLowerTabItem> METabList;
        /// <summary>
        /// Once-only guard, needed because both the constructor and the switcher event call the
        /// setup handler.
        /// </summary>
        private bool ProcessedAlready = false;

        /// <summary>
        /// Stays false until the first crosspoint selection change restores the saved crosspoint
        /// tab; until then source tab changes do not write both indices.
        /// </summary>
        private bool m_HasDeserializedTabSelections;
        /// <summary>
        /// Copied from the versioning flag at the end of setup.
        /// </summary>
        public bool UndoSwitch { get; set; }

        public MePane()
        {
            // Subscribing before the direct call covers both orders: view models already created,
            // or created later.
            Switcher.SwitcherViewModelsCreated += Switcher_SwitcherViewModelsCreated;
            InitializeComponent();
            InitAlready = true;
            // Direct call for the case where the view models already exist; the guards make a
            // later event call a no-op.
            Switcher_SwitcherViewModelsCreated(null, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the whole one-time setup; the order below matters because later steps read lists
        /// and tabs built earlier.
        /// </summary>
        private void Switcher_SwitcherViewModelsCreated(object sender, EventArgs e)
        {
            // In the previsualisation product nothing is configured: no colours, tabs, shortcuts
            // or selection handlers.
            if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Previsualisation)
            {
                return;
            }

            if (!InitAlready)
            {
                return;
            }

            if (ProcessedAlready == true)
            {
                return;
            }

            // Set before any work so a re-entrant call from the event returns at once.
            ProcessedAlready = true;

            // first we need to initlialize the label colors for the MEx pane .. these should sustain for all MEx panes that get created with the columns available
            Switcher.METabColors = new List<Brush>()
            {
                (Brush)new BrushConverter().ConvertFrom("#FF00B2F7"),
                (Brush)new BrushConverter().ConvertFrom("#FF3Cf3DD"),
                (Brush)new BrushConverter().ConvertFrom("#FFE695AE"),
                (Brush)new BrushConverter().ConvertFrom("#FFFE7652"),
                (Brush)new BrushConverter().ConvertFrom("#FF0282FF"),
                (Brush)new BrushConverter().ConvertFrom("#FFFF86FF"),
                (Brush)new BrushConverter().ConvertFrom("#FFA8FF00"),
                (Brush)new BrushConverter().ConvertFrom("#FFC42172"),
                (Brush)new BrushConverter().ConvertFrom("#FF627087"),
            };
            // Two crosspoint colours, read by index 0 and 1 below.
            Switcher.CPTabColors = new List<Brush>()
            {
                (Brush)new BrushConverter().ConvertFrom("#FFDDCC44"),
                (Brush)new BrushConverter().ConvertFrom("#FF11FF55"),
            };

            // Frozen brushes are immutable in WPF and can be shared by the pane view's rows; the
            // null-conditional skips a failed conversion.
            Brush RowAForeground = (Brush)new BrushConverter().ConvertFrom("#FF00A9C7");
            RowAForeground?.Freeze();
            Brush RowBForeground = (Brush)new BrushConverter().ConvertFrom("#FFBC6D00");
            RowBForeground?.Freeze();               
            Brush RowCForeground = (Brush)new BrushConverter().ConvertFrom("#FF952A95");
            RowCForeground?.Freeze();                
            Brush RowDForeground = (Brush)new BrushConverter().ConvertFrom("#FF74A000");
            RowDForeground?.Freeze();

            // Tabs 1 to 4 always get a colour. Tabs 5 to 8 get one only with more than four source
            // columns; otherwise their properties stay null.
            ME1TabColor = Switcher.METabColors.ElementAt(0);
            ME2TabColor = Switcher.METabColors.ElementAt(1);
            ME3TabColor = Switcher.METabColors.ElementAt(2);
            ME4TabColor = Switcher.METabColors.ElementAt(3);
            if (ColumnList.GetColumnList().CountOfType(ColumnType.Source) > 4)
            {
                ME5TabColor = Switcher.METabColors.ElementAt(4);
                ME6TabColor = Switcher.METabColors.ElementAt(5);
                ME7TabColor = Switcher.METabColors.ElementAt(6);
                ME8TabColor = Switcher.METabColors.ElementAt(7);
            }

            int sourceCount = ColumnList.GetColumnList().CountOfType(ColumnType.Source);
            
            // Example: with 4 source columns the previz tab takes entry 4, the colour tab 5 would
            // have used. The nine-entry list covers up to eight sources.
            PREVIZTabColor = Switcher.METabColors.ElementAt(sourceCount);
            Crosspoint1TabColor = Switcher.CPTabColors.ElementAt(0);
            Crosspoint2TabColor = Switcher.CPTabColors.ElementAt(1);

            // With no source columns the shared pane view is never created or added to the grid.
            if (ColumnList.GetColumnList().CountOfType(ColumnType.Source) > 0)
            {
                SetupMESwitcherPaneView(RowAForeground, RowBForeground, RowCForeground, RowDForeground);
                // V1SwitcherPaneView exists only after SetupMESwitcherPaneView has run, which
                // needs at least one source column.
                V1SwitcherPaneView.Height = Double.NaN;
                // NaN height lets the view size to its content. The 36 bottom margin replaces the
                // zero margin set in SetupMESwitcherPaneView.
                V1SwitcherPaneView.Margin = new Thickness(0, 0, 0, 36);

                TheGrid.Children.Add(V1SwitcherPaneView);
            }

            // Pairs the column name used for header lookup with its tab element. The position in
            // this list is the tab number minus one.
            var myVITabTuples = new List<(string, OnyxLowerTabItem)>
            {
                ("v1", V1_Tab),
                ("v2", V2_Tab),
                ("v3", V3_Tab),
                ("v4", V4_Tab),
                ("v5", V5_Tab),
                ("v6", V6_Tab),
                ("v7", V7_Tab),
                ("v8", V8_Tab),
            };          

            // Both lists are rebuilt here and filled only in the loop below.
            METabList = new List<OnyxLowerTabItem>();
            TabItemList = new List<OnyxLowerTabItem>();
            // Only these tabs get the Configure context menu; previz is added after the menus are
            // built, so it gets none.
            List<OnyxLowerTabItem> MEHasMenuTabItemList = new();

            // Compared with the sum of the R, G and B channels, each 0 to 255, so the sum ranges
            // from 0 to 765.
            const int csBrightnessThreshold = 425;
            int cpCount = ColumnList.GetColumnList().CountOfType(ColumnType.Source);

            // The first cpCount tabs are bound and listed; the rest are collapsed. Example: 3
            // source columns show v1 to v3 and collapse v4 to v8.
            for (int i = 0; i < 8; i++)
            {
                if (i < cpCount)
                {
                    METabHeaderBinding(myVITabTuples[i].Item1, myVITabTuples[i].Item2);

                    METabList.Add(myVITabTuples[i].Item2);
                    TabItemList.Add(myVITabTuples[i].Item2);
                    MEHasMenuTabItemList.Add(myVITabTuples[i].Item2);
                }
                else
                {
                    myVITabTuples[i].Item2.Visibility = Visibility.Collapsed;
                }
            }

            // TryParse leaves 0 on a missing or non-numeric setting, so the crosspoint strip is
            // then hidden and the source strip loses its margin.
            string numCrosspointOuts = FrameWork.Versions.CLR.Access.Setting("/product/num_crosspoint_outputs");
            int CrosspointOuts;
            int.TryParse(numCrosspointOuts, out CrosspointOuts);
            if (CrosspointOuts < 1)
            {
                CrosspointTabControl.Visibility = Visibility.Collapsed;
                ParentTabControl.Margin = new Thickness(0.0);
            }            

            // Previz header binding works only if a column named "previz" exists; otherwise the
            // header is left as is.
            if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab)
            {
                METabHeaderBinding("previz", PREVIZ_Tab);
            }

            if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab)
            {
                METabList.Add(PREVIZ_Tab);
            }

            // Red is only a placeholder; every path below replaces it. Example: a solid background
            // with R=G=B=200 sums to 600, above 425, so the text is black. Darker or non-solid
            // backgrounds use the shared ForegroundBrush resource.
            foreach (OnyxLowerTabItem tab in METabList)
            {
                tab.Foreground = Brushes.Red;
                if (tab.Background is SolidColorBrush backgroundColor)
                {
                    if (backgroundColor.Color.R + backgroundColor.Color.G + backgroundColor.Color.B > csBrightnessThreshold)
                    {
                        tab.Foreground = Brushes.Black; // High brightness -> Black
                        continue;
                    }
                }
                tab.Foreground = (Brush)FindResource("ForegroundBrush"); //low brightness -> similar to other tabs
            }

            // Each source column gets a shortcut named show_<id in lower case>_tab.
            // ShowTabShortcut handles them all by the digits in the name.
            ColumnList tcl = Switcher.TheColumnList;
            Shortcuts shortcuts = Shortcuts.GetShortcuts();
            tcl.Where(col => col.Type == ColumnType.Source).ToList().ForEach(column =>
            {
                shortcuts.AttachToShortcut($"show_{column.Id.ToLower()}_tab", ShowTabShortcut);
            });

            // The fixed shortcuts are matched by exact name in ShowTabShortcut.
            shortcuts.AttachToShortcut("show_previz_tab", ShowTabShortcut);
            shortcuts.AttachToShortcut("show_out1_tab", ShowTabShortcut);
            shortcuts.AttachToShortcut("show_out2_tab", ShowTabShortcut);

            // Each menu reads the tab's Tag as a column name when clicked, so the Tag must hold a
            // column name for the lookup to find a column.
            MEHasMenuTabItemList.ForEach(tab => 
            {
                tab.ContextMenu = new ContextMenu();
                var configureInputMenuItem = new MenuItem { Header = Strings.Configure_Ell };
                FrameworkElement frmWrk = tab;
                configureInputMenuItem.Click += (ss, ee) => { Switcher.RequestInputConfig(ColumnList.GetColumnList().GetColumnByName((string)tab.Tag), frmWrk); };
                tab.ContextMenu.Items.Add(configureInputMenuItem);
            });

            // Previz joins the menu list only after the menus exist, so it gets no menu. When
            // previz is not shown, its tab is collapsed.
            if (Components.UI.Switcher.Entities.Versioning.ShowPrevizTab == true)
            {
                MEHasMenuTabItemList.Add(PREVIZ_Tab);
            }
            else
            {
                PREVIZ_Tab.Visibility = Visibility.Collapsed;
            }

            // Restored before the SelectionChanged handlers are attached, so restoring does not
            // trigger a session save.
            LoadSavedTab();
            
            ParentTabControl.SelectionChanged += TabSelectionChanged;
            CrosspointTabControl.SelectionChanged += CrosspointTabControl_SelectionChanged;

            // Read once here; later changes to the flag are not picked up.
            this.UndoSwitch = Components.UI.Switcher.Entities.Versioning.SwitcherUndo;
        }


        /// <summary>
        /// Restores the crosspoint tab from the session. An empty value clears the selection. An
        /// out-of-range value leaves it unchanged. A valid index is set at once and again through a
        /// queued dispatcher call, so it is applied once more after the current work completes.
        /// </summary>
        private void LoadCrosspointTab()
        {
            string crosspoint_tab_string = SessionHandler.GetSessionHandler().GetAttribute("crosspoint_tab_index");
            if (!String.IsNullOrEmpty(crosspoint_tab_string))
            {
                int items_count = CrosspointTabControl.Items.Count;
                if (ControlsHelper.ToInteger(crosspoint_tab_string) < items_count)
                {
                    CrosspointTabControl.SelectedIndex = ControlsHelper.ToInteger(crosspoint_tab_string);
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { CrosspointTabControl.SelectedIndex = ControlsHelper.ToInteger(crosspoint_tab_string); }));
                    return;
                }
            }
            else
            {
                CrosspointTabControl.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Creates the single pane view, registers it in the switcher's two view lists, and gives
        /// it the "v1" shortcut prefix and state name. Its container is this control.
        /// </summary>
        private void SetupMESwitcherPaneView(Brush RowAForeground, Brush RowBForeground, Brush RowCForeground, Brush RowDForeground)
        {
            V1SwitcherPaneView = new(false);
            Switcher.ListOfISwitcherViewPane.Add(V1SwitcherPaneView);
            Switcher.ListOfISwitcherView.Add(V1SwitcherPaneView);                       
            
            V1SwitcherPaneView.Name = "MESwitcherPane";
            ShortcutsManager.SetPrefix(V1SwitcherPaneView, "v1");

            ViewStateManager.SetName(V1SwitcherPaneView, "v1");
            V1SwitcherPaneView.VirtualInputIndex = 1;
            ((IVirtualInput)V1SwitcherPaneView).VirtualInputsContainer = this;

            SwitcherPaneView.SetRowAForeground(V1SwitcherPaneView, RowAForeground);
            SwitcherPaneView.SetRowBForeground(V1SwitcherPaneView, RowBForeground);
            SwitcherPaneView.SetRowCForeground(V1SwitcherPaneView, RowCForeground);
            SwitcherPaneView.SetRowDForeground(V1SwitcherPaneView, RowDForeground);
            // Later overwritten by the 36-unit bottom margin set in the caller.
            V1SwitcherPaneView.Margin = new Thickness(0, 0, 0, 0);
            V1SwitcherPaneView.HorizontalAlignment = HorizontalAlignment.Stretch;
        }

        /// <summary>
        /// Binds the tab header two-way to the column's CustomLongName through the column list's
        /// indexer. Example: a column whose Id is v2 gives the path "[v2].CustomLongName". A
        /// missing column or tab leaves the header unbound.
        /// </summary>
        private void METabHeaderBinding(string strVIName, OnyxLowerTabItem VITab)
        {
            var tcl = Switcher.TheColumnList;
            var myColumn = tcl.GetColumnByName(strVIName);
            if (myColumn != null && VITab != null)
            {
                var mybinding = new Binding("[" + myColumn.Id + "].CustomLongName")
                {
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    Mode = BindingMode.TwoWay,
                    Source = tcl
                };
                VITab.SetBinding(HeaderedContentControl.HeaderProperty, mybinding);
            }
        }

        /// <summary>
        /// Selects a tab from the digits in the column's Id. Example: Id "v3" selects index 2, so
        /// tab order must match the number. A PreViz Id selects the previz tab by position, and any
        /// other Id does nothing.
        /// </summary>
        public void OpenTabForInputNumber(int input)
        {
            string id = ColumnList.GetColumnList().GetColumn(input).Id;

            if (id.StartsWith("v", StringComparison.OrdinalIgnoreCase))
            {
                string numberPart = Regex.Match(id, @"\d+").Value;

                if (!string.IsNullOrEmpty(numberPart))
                {
                    int extractedNumber = int.Parse(numberPart);
                    ParentTabControl.SelectedIndex = extractedNumber - 1;
                }
            }
            else if (string.Equals(id, "PreViz", StringComparison.OrdinalIgnoreCase))
            {
                int index = ParentTabControl.Items.IndexOf(PREVIZ_Tab);

                if (index != -1)
                {
                    ParentTabControl.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Selects the named tab in whichever TabControl is its parent. A name that is not a tab,
        /// or a tab without a TabControl parent, does nothing.
        /// </summary>
        public void OpenTabWithName(string tabName)
        {
            if (FindName(tabName) is OnyxLowerTabItem tab)
            {
                if (tab.Parent is TabControl tabControl)
                {
                    tabControl.SelectedItem = tab;
                }
            }
        }

        /// <summary>
        /// Marks as program every source tab whose sources list contains the number. It does
        /// nothing before setup has built TabItemList.
        /// </summary>
        public void ProcessNewProgramSelection(int program)
        {
            if (TabItemList == null || TabItemList.Count() < 1)
            {
                return;
            }

            foreach (OnyxLowerTabItem tab in TabItemList)
            {
                tab.IsProgram = tab.SourcesList.Contains(program);
            }
        }

        /// <summary>
        /// Same as ProcessNewProgramSelection, but sets the preview flag.
        /// </summary>
        public void ProcessNewPreviewSelection(int preview)
        {
            if (TabItemList == null || TabItemList.Count() < 1)
            {
                return;
            }

            foreach (OnyxLowerTabItem tab in TabItemList)
            {
                tab.IsPreview = tab.SourcesList.Contains(preview);
            }
        }

        public Brush ME1TabColor
        {
            get => (Brush)GetValue(ME1TabColorProperty);
            set => SetValue(ME1TabColorProperty, value);
        }

        public Brush ME2TabColor
        {
            get => (Brush)GetValue(ME2TabColorProperty);
            set => SetValue(ME2TabColorProperty, value);
        }

        public Brush ME3TabColor
        {
            get => (Brush)GetValue(ME3TabColorProperty);
            set => SetValue(ME3TabColorProperty, value);
        }

        public Brush ME4TabColor
        {
            get => (Brush)GetValue(ME4TabColorProperty);
            set => SetValue(ME4TabColorProperty, value);
        }

        public Brush ME5TabColor
        {
            get => (Brush)GetValue(ME5TabColorProperty);
            set => SetValue(ME5TabColorProperty, value);
        }

        public Brush ME6TabColor
        {
            get => (Brush)GetValue(ME6TabColorProperty);
            set => SetValue(ME6TabColorProperty, value);
        }

        public Brush ME7TabColor
        {
            get => (Brush)GetValue(ME7TabColorProperty);
            set => SetValue(ME7TabColorProperty, value);
        }

        public Brush ME8TabColor
        {
            get => (Brush)GetValue(ME8TabColorProperty);
            set => SetValue(ME8TabColorProperty, value);
        }

        public Brush PREVIZTabColor
        {
            get => (Brush)GetValue(PREVIZTabColorProperty);
            set => SetValue(PREVIZTabColorProperty, value);
        }

        public Brush Crosspoint1TabColor
        {
            get { return (Brush)GetValue(Crosspoint1TabColorProperty); }
            set { SetValue(Crosspoint1TabColorProperty, value); }
        }

        public Brush Crosspoint2TabColor
        {
            get { return (Brush)GetValue(Crosspoint2TabColorProperty); }
            set { SetValue(Crosspoint2TabColorProperty, value); }
        }

        /// <summary>
        /// Assigning the same model does nothing. Rows before CpPane2.CpRowStart go to pane 1 and
        /// the rest to pane 2, in slot i mod 4. Example: with CpRowStart 4, row 5 goes to pane 2,
        /// slot 1.
        /// </summary>
        public CrosspointModel CrosspointModel
        {
            get
            {
                return _CrosspointModel;
            }

            set
            {
                if (_CrosspointModel != value)
                {
                    _CrosspointModel = value;

                    for (int i = 0; i < _CrosspointModel.Rows.Count; i++)
                    {
                        CpPane1.CrosspointParent = _CrosspointModel;
                        CpPane2.CrosspointParent = _CrosspointModel;
                        int slot = i % 4;

                        if (i < CpPane2.CpRowStart)
                        {
                            CpPane1.Crosspoints[slot] = _CrosspointModel.Rows[i];
                        }
                        else
                        {
                            CpPane2.Crosspoints[slot] = _CrosspointModel.Rows[i];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns -1 while a crosspoint tab is selected, because that handler clears the source
        /// selection.
        /// </summary>
        public int SelectedIndex => ParentTabControl.SelectedIndex;
        public IVirtualInput[] VirtualInputs => null;

        /// <summary>
        /// Restores the source tab only when the saved index is below the number of source columns;
        /// otherwise it selects the first tab. Example: "5" with 4 sources selects index 0. An
        /// empty value leaves the selection unchanged.
        /// </summary>
        private void LoadSavedTab()
        {
            string me_tab_index = SessionHandler.GetSessionHandler().GetAttribute("me_tab_index");
            if (!String.IsNullOrEmpty(me_tab_index))
            {
                int sourceMECount = ColumnList.GetColumnList().Count(col => col.Type == ColumnType.Source);
                if (ControlsHelper.ToInteger(me_tab_index) < sourceMECount)
                {
                    ParentTabControl.SelectedIndex = short.Parse(me_tab_index);
                    return;
                }
                ParentTabControl.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Previz and the two outputs are matched by exact name; any other shortcut picks a tab
        /// from its digits. Example: show_v3_tab selects index 2.
        /// </summary>
        private void ShowTabShortcut(object? sender, ShortcutEventArgs e)
        {
            if (e.ShortcutName.Equals("show_previz_tab"))
            {
                int index = ParentTabControl.Items.IndexOf(PREVIZ_Tab);
                if (index != -1) ParentTabControl.SelectedIndex = index;
            }
            else if (e.ShortcutName.Equals("show_out1_tab")) CrosspointTabControl.SelectedIndex = 0;
            else if (e.ShortcutName.Equals("show_out2_tab")) CrosspointTabControl.SelectedIndex = 1;
            else
            {
                string numberPart = Regex.Match(e.ShortcutName, @"\d+").Value;

                if (!string.IsNullOrEmpty(numberPart))
                {
                    int extractedNumber = int.Parse(numberPart);

                    // Turning Focusable off and on makes the focused element give up keyboard
                    // focus before focus moves to the tab control.
                    IInputElement focusedElement = Keyboard.FocusedElement;
                    if (focusedElement != null)
                    {
                        focusedElement.Focusable = false;
                        focusedElement.Focusable = true;
                    }
                    if (ParentTabControl != null) Keyboard.Focus(ParentTabControl);
                    ParentTabControl.SelectedIndex = extractedNumber - 1;

                    // Only in the production product, and only once all switcher presets have
                    // loaded: the view model whose virtual input index matches gets view type EX2,
                    // and every other one gets EX.
                    if (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.Production)
                    {
                        if (Switcher.bLoadedAllSwitcherPreset)
                        {
                            foreach (var item in Switcher.ListOfTheSwitcherViewModels)
                            {
                                if (item.VirtualInputIndex == extractedNumber) item.TheSwitcherPaneData.TcsActivatedSwitcherViewType = SwitcherViewType.EX2;
                                else item.TheSwitcherPaneData.TcsActivatedSwitcherViewType = SwitcherViewType.EX;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Runs when a source tab is clicked and the pane view exists. It shows the pane, clears
        /// the crosspoint selection, and sends the tab's 1-based position among visible tabs to the
        /// macro and the preview-index shortcut. Example: the third visible tab sends show_v3_tab
        /// and index 2.
        /// </summary>
        private void SpoofTabShortcut(object sender, RoutedEventArgs e)
        {
            if (sender is TabItem && V1SwitcherPaneView != null)
            {
                V1SwitcherPaneView.Visibility = Visibility.Visible;
                M_E_Color_Rect.Visibility = Visibility.Visible;
                CrosspointTabControl.SelectedIndex = -1;
                C_P_Color_Rect.Visibility = Visibility.Collapsed;


                int vSourceInput = ParentTabControl.Items.OfType<TabItem>().Where(ti => ti.Visibility == Visibility.Visible).ToList().IndexOf((TabItem)sender) + 1;

                Shortcuts.GetShortcuts().SendShortcutToMacro("show_v" + vSourceInput + "_tab");
                // send trigger for first video module 2nd monitor
                Shortcuts.GetShortcuts().TriggerShortcut("me_preview_index", new ShortcutEventArgs("me_preview_index", vSourceInput - 1));
                // this toggle is to resize to small preview
                TCHDLive myMainWindow = Application.Current.MainWindow as TCHDLive;
                if (myMainWindow != null)
                {
                    myMainWindow.ProcessMonitorsSizeChange();
                }
            }
        }

        private void CrosspointTabSelected(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// A right-button press returns early, so opening a context menu does not trigger the pane
        /// shortcut.
        /// </summary>
        private void OnSelectorClicked(object sender, RoutedEventArgs e)
        {
            if (Mouse.RightButton == MouseButtonState.Pressed)
                return;

            Type typeOfSender = sender.GetType();

            // Exact type comparison, so subclasses of either tab type are not handled here.
            if (typeOfSender == typeof(OnyxLowerTabItem))
            {
                OnyxLowerTabItem lowerTabSender = sender as OnyxLowerTabItem;
                if (lowerTabSender != null && lowerTabSender.IsSelected)
                {
                    // A click on the already-selected source tab triggers me_pane_show with false
                    // and marks the event handled.
                    Shortcuts.GetShortcuts().TriggerShortcut("me_pane_show", false);
                    e.Handled = true;
                }
            }
            else if (typeOfSender == typeof(OnyxCrosspointTabItem))
            {
                OnyxCrosspointTabItem crosspointTabSender = sender as OnyxCrosspointTabItem;
                if (crosspointTabSender != null && crosspointTabSender.IsSelected)
                {
                    //The TabItem is only selected by clicking anywhere on the Grid
                    if(((OnyxCrosspointTabItem)sender).IsSelected)
                    {                     
                        // The template's RootGrid limits the trigger to clicks over that grid.
                        Grid? rootGrid = (Grid)crosspointTabSender.Template.FindName("RootGrid",crosspointTabSender);
                        if(ControlsHelper.NotNullAndEmpty(rootGrid) && rootGrid.IsMouseOver)
                        {
                            Shortcuts.GetShortcuts().TriggerShortcut("me_pane_show", false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Once the crosspoint tab has been restored, each source tab change saves both indices. A
        /// selected source tab then shows the pane, clears the crosspoint selection and saves its
        /// index.
        /// </summary>
        protected void TabSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_HasDeserializedTabSelections)
            {
                SessionHandler.GetSessionHandler().SetAttribute("crosspoint_tab_index", CrosspointTabControl.SelectedIndex.ToString(), false);
                SessionHandler.GetSessionHandler().SetAttribute("me_tab_index", ParentTabControl.SelectedIndex.ToString(), false);
                SessionHandler.GetSessionHandler().SaveSession();
            }


            if (ParentTabControl.SelectedIndex >= 0)
            {
                if (V1SwitcherPaneView != null) V1SwitcherPaneView.Visibility = Visibility.Visible;
                M_E_Color_Rect.Visibility = Visibility.Visible;
                // Clearing the crosspoint index raises that control's SelectionChanged; its
                // handler acts only on a non-negative index, except for its first-call restore.
                CrosspointTabControl.SelectedIndex = -1;
                C_P_Color_Rect.Visibility = Visibility.Collapsed;
                SessionHandler.GetSessionHandler().SetAttribute("me_tab_index", ParentTabControl.SelectedIndex.ToString(), false);
                SessionHandler.GetSessionHandler().SaveSession();               
            }
        }

        /// <summary>
        /// The first call, for any reason, restores the saved crosspoint tab and enables saving
        /// both indices. A selected crosspoint tab clears the source selection and swaps the
        /// rectangle and pane visibility.
        /// </summary>
        private void CrosspointTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!m_HasDeserializedTabSelections)
            {
                LoadCrosspointTab();
                m_HasDeserializedTabSelections = true;
            }

            if (CrosspointTabControl.SelectedIndex >= 0)
            {
                ParentTabControl.SelectedIndex = -1;
                C_P_Color_Rect.Visibility = Visibility.Visible;
                if (V1SwitcherPaneView != null) V1SwitcherPaneView.Visibility = Visibility.Collapsed;
                M_E_Color_Rect.Visibility = Visibility.Collapsed;
            }
        }
    }
}
