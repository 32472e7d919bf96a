/*
 * Registers iso monitor layouts as they initialize, wires their events into the manager, and
 * re-raises their configuration, grab and live-panel requests to the manager's own subscribers.
 * Deck and timecode controls are kept per column in two arrays indexed by column number. They are
 * pushed onto every monitor whose switcher index matches, both when set and whenever a monitor's
 * index changes. OnIsoMonitorInitialized registers a monitor and OnIsoMonitorUnloaded removes it,
 * detaching the handlers that initialization attached. Column list changes grow the arrays and
 * raise a Columns property change.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Components.UI.Controls;
using Components.UI.DDR.Interfaces;
using Framework.UI.Video;
using Framework.UI;
using Components.UI.Switcher;
using Components.UI.IsoMonitors;
using System.Linq;
using Components.UI.WebBrowser;
using Components.UI.Config;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Automation;
using System.Windows.Data;
using Components.UI.VideoControls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.Switcher.Interfaces.Constants;
using Framework.UI.Video.Switcher.DisplaySettings;
using Components.UI.AudioMixer;

namespace Modules.UI
{
    public class IsoManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Main window, used to attach and detach OpenGL previews and to trigger monitor resizing.
        /// </summary>
        protected TCHDLive m_Parent;
        /// <summary>
        /// Slot n holds the deck for column n; slots stay null until SetDeckOverlord stores one.
        /// </summary>
        private IHasDeck[] m_deckOverlords;
        private TimeCodeDisplay[] m_timecodeOverlords;
        private const double POPUPXMARGIN = 0;

        protected ScopesVisual m_ScopesVisual;

        /// <summary>
        /// Count of previews still expected to load. It is only decremented here, so AllIsosLoaded
        /// can fire only after something sets it above zero.
        /// </summary>
        protected int m_MonitorsToLoad;

        public ColumnList Columns
        {
            // Each read returns the shared column list, the same list whose CollectionChanged the
            // constructor subscribes to.
            get { return ColumnList.GetColumnList(); }
        }

        public List<IsoMonitorLayout> IsoMonitors { get; set; }
        public bool HasBeenLoaded { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler RequestOutputConfig;
        public event EventHandler RequestLivePanelConfig;
        public event EventHandler<RequestIsoConfigArgs> RequestConfig;
        public event EventHandler<GrabArgs> RequestGrab;
        public event EventHandler AllIsosLoaded;

        public ToggleButton[] Gears { get; set; }
        public TimeCodeDisplay[] TimeCodeDisplays { get; set; }

        public IsoManager()
        {
            HasBeenLoaded = false;
            IsoMonitors = new List<IsoMonitorLayout>();
            // Both arrays are sized from the column count at construction and grow when columns are
            // added; indexes past their current size are ignored by the setters.
            m_deckOverlords = new IHasDeck[Columns.Count()];
            m_timecodeOverlords = new TimeCodeDisplay[Columns.Count()];
            ColumnList.GetColumnList().CollectionChanged += OnColumnsChanged;

            // The cast throws InvalidCastException if the main window is not a TCHDLive.
            NetUtilities.InvokeIfNecessary(() => { m_Parent = (TCHDLive) Application.Current.MainWindow; });
        }

        public Binding GetNetworkNameBinding(int zeroBasedIndex)
        {
            return null;
        }

        public Binding GetNetworkAirPlayBinding(int zeroBasedIndex)
        {
            return null;
        }

        protected virtual void OnPanelUpdated(object sender, RoutedEventArgs e)
        {
        }

        public void IsoBarClicked(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Only visible previews are attached to OpenGL, but every load counts down. Example: with
        /// m_MonitorsToLoad at 3, the third load brings it to 0 and raises AllIsosLoaded once.
        /// Later loads find it at 0 and do nothing.
        /// </summary>
        public void OnPreviewLoaded(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(sender as DependencyObject))
                return;

            OpenGLPreview preview = (OpenGLPreview) sender;

            if (preview.Visibility == Visibility.Visible)
                m_Parent.AttachPreviewToOpenGL(preview);
            if (m_MonitorsToLoad > 0)
            {
                m_MonitorsToLoad--;
                if (m_MonitorsToLoad == 0)
                {
                    if (AllIsosLoaded != null)
                        AllIsosLoaded(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The original sender is forwarded unchanged, so subscribers see the monitor that asked,
        /// not the manager.
        /// </summary>
        public void OnRequestOutputConfig(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(sender as DependencyObject))
                return;

            if (RequestOutputConfig != null)
                RequestOutputConfig(sender, e);
        }

        public void OnRequestConfig(object sender, RequestIsoConfigArgs args)
        {
            if (DesignerProperties.GetIsInDesignMode(sender as DependencyObject))
                return;

            if (RequestConfig != null)
                RequestConfig(sender, args);
        }

        public void OnRequestGrab(object sender, GrabArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(sender as DependencyObject))
                return;

            if (RequestGrab != null)
                RequestGrab(sender, e);
        }

        private void OnRequestLivePanel(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(sender as DependencyObject))
                return;

            if (RequestLivePanelConfig != null)
                RequestLivePanelConfig(sender, e);
        }

        public void OnMonitorIndexChanged(object sender, EventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(sender as DependencyObject))
                return;

            // Senders other than an IsoMonitorLayout are ignored.
            if (!(sender is IsoMonitorLayout))
                return;

            IsoMonitorLayout monitor = (IsoMonitorLayout) sender;

            ProcessMonitorIndexChanged(monitor);
        }

        public virtual void SetSelectedTab(int tab)
        {
        }

        public virtual int GetSelectedTab()
        {
            return -1;
        }

        private List<IsoMonitorLayout> GetIsoMonitorsForColumn(int col)
        {
            // Several monitors can follow the same column, so all of them are returned. FindAll
            // builds a new list, so callers loop over a snapshot.
            return IsoMonitors.FindAll(monitor => monitor.SwitcherIoIndex == col);
        }

        public void SetDeckOverlord(IHasDeck deck, int columnNumber)
        {
            // An out-of-range column is not stored, but matching monitors still get the deck
            // directly. Example: with 4 slots and column 5, monitors on index 5 get the deck now.
            // A monitor that later switches to index 5 finds no stored deck.
            if (m_deckOverlords.Count() > columnNumber && columnNumber >= 0)
                m_deckOverlords[columnNumber] = deck;
            foreach (var mon in GetIsoMonitorsForColumn(columnNumber))
                mon.DeckOverlord = deck;
        }

        public void SetTimecodeControlOverlord(TimeCodeDisplay timecode, int columnNumber)
        {
            if (m_timecodeOverlords.Count() > columnNumber && columnNumber >= 0)
                m_timecodeOverlords[columnNumber] = timecode;
            foreach (var mon in GetIsoMonitorsForColumn(columnNumber))
                mon.TimecodeControlOverlord = timecode;
        }

        // Find out which NetInput matches with the selected column.
        public NetInput GetNetList(int columnIndex)
        {
            // Only monitors following the switcher program bus whose SwitcherIoName equals the
            // column Id qualify. The first one with a non-null NetList wins, in registration
            // order. An unknown column index or no match gives null.
            Column column = ColumnList.GetColumnList().GetColumn(columnIndex);
            if (column != null)
            {
                foreach (var monitor in IsoMonitors)
                {
                    if (monitor.BusFollowing == IsoBus.SwitcherProgram && monitor.SwitcherIoName == column.Id)
                    {
                        if (monitor.NetList != null)
                            return monitor.NetList;
                    }
                }
            }

            return null;
        }

        protected void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Reapplies everything that depends on the monitor's column: stored overlords, iso type,
        /// input and, for net input columns, the net list. It runs on initialize and on every index
        /// change.
        /// </summary>
        private void ProcessMonitorIndexChanged(IsoMonitorLayout monitor)
        {
            if (monitor == null)
                return;

            ColumnNumToIsoTypeConverter conv = new ColumnNumToIsoTypeConverter();
            if (conv == null)
                return;

            int column = monitor.SwitcherIoIndex;

            // If the column is outside the arrays, the monitor keeps whatever overlords it already
            // had.
            if (m_deckOverlords.Count() > column && 0 <= column)
                monitor.DeckOverlord = m_deckOverlords[column];
            if (m_timecodeOverlords.Count() > column && 0 <= column)
                monitor.TimecodeControlOverlord = m_timecodeOverlords[column];

            //convert the column number to an isotype.
            object ret = conv.Convert(column, typeof(IsoType), null, null);
            // The iso type is left unchanged when the converter returns anything other than an
            // IsoType.
            if (ret is IsoType)
                monitor.IsoType = (IsoType) ret;

            Column myColumn = ColumnList.GetColumnList().GetColumn(monitor.SwitcherIoIndex);
            if (myColumn != null)
            {
                monitor.Input = myColumn.Input;

                // The index comparison guards against the looked-up column reporting a different
                // ColumnIndex. A monitor that moves off a net input column keeps its previous
                // NetList, because it is not cleared here.
                if (monitor.SwitcherIoIndex == myColumn.ColumnIndex && myColumn.Type == ColumnType.NetInput)
                {
                    monitor.NetList = NetServer.g_instance.GetNetInputFromInput(monitor.SwitcherIoIndex);
                }
            }
            else
            {
                // With no column at that index the input is cleared. NetList and the overlords are
                // not touched.
                monitor.Input = null;
            }
        }

        protected void OnColumnsChanged(object Sender, NotifyCollectionChangedEventArgs e)
        {
            // Column changes are raised as a property change, and the overlord arrays grow to cover
            // added columns.
            int count = Columns.Count();
            // The arrays only grow and never shrink, so entries for removed columns stay. Example:
            // going from 4 to 6 columns resizes both arrays to 6, keeps slots 0 to 3 and leaves
            // slots 4 and 5 null.
            if (m_deckOverlords.Length < count)
                Array.Resize(ref m_deckOverlords, count);
            if (m_timecodeOverlords.Length < count)
                Array.Resize(ref m_timecodeOverlords, count);
            NotifyPropertyChanged("Columns");
        }

        public void OnIsoMonitorUnloaded(object sender, EventArgs e)
        {
            // Senders that are not layouts are ignored.
            IsoMonitorLayout monitor = sender as IsoMonitorLayout;
            if (monitor == null)
                return;

            IsoMonitors.Remove(monitor);
            monitor.Unloaded -= OnIsoMonitorUnloaded;
            // The preview must leave the OpenGL renderer before the monitor goes away. The
            // monitor's data is saved so its state survives the unload.
            m_Parent.RemovePreviewFromOpenGL(monitor.OpenGLPreview);
            monitor.TimecodeControlOverlord = null;

            if (monitor.IsoMonitorData != null)
                monitor.IsoMonitorData.SaveToSession();

            monitor.SwitcherIndexChanged -= OnMonitorIndexChanged;
            monitor.PreviewLoaded -= OnPreviewLoaded;
            monitor.RequestOutputConfig -= OnRequestOutputConfig;
            monitor.RequestConfig -= OnRequestConfig;
            monitor.RequestGrab -= OnRequestGrab;
        }

        //deals with IsoMonitor Events, ie iso-specific loading.
        public void OnIsoMonitorInitialized(object sender, EventArgs e)
        {
            // The Contains check stops a layout that initializes twice from being listed twice.
            // Its AutomationId is taken from SaveName.
            IsoMonitorLayout layout = sender as IsoMonitorLayout;

            if (DesignerProperties.GetIsInDesignMode(layout))
                return;

            if (layout != null && !IsoMonitors.Contains(layout))
            {
                IsoMonitors.Add(layout);
                layout.SetValue(AutomationProperties.AutomationIdProperty, layout.SaveName);
            }

            layout.Unloaded += OnIsoMonitorUnloaded;
            layout.IsoMonitorData.SaveToSession();
            // The current ScopesVisual is handed over only at initialization. Setting the
            // ScopesVisual property later does not update monitors already registered.
            layout.ScopesVisual = ScopesVisual;

            layout.SwitcherIndexChanged += OnMonitorIndexChanged;
            layout.PreviewLoaded += OnPreviewLoaded;
            layout.RequestOutputConfig += OnRequestOutputConfig;
            layout.RequestConfig += OnRequestConfig;
            layout.RequestGrab += OnRequestGrab;
            layout.RequestLivePanel += OnRequestLivePanel;

            if (layout != null)
            {
                // The index is processed first so overlords, type and input are in place before
                // the preview and program rows are applied.
                ProcessMonitorIndexChanged(layout);
                if (Switcher.GetPrevSource() != null) // get source switching monitors to the last output source when active
                {
                    // The row is changed only when the stored source maps to a known column.
                    if (Columns.GetColumnByInternalSwitcherModuleId(Switcher.GetPrevSource()) != null)
                        layout.ProcessPreviewRowChanged(
                            Columns.GetColumnByInternalSwitcherModuleId(Switcher.GetPrevSource()).ColumnIndex);
                }

                if (Switcher.GetMainSource() != null) // get source switching monitors to the last output source when active
                {
                    if (Columns.GetColumnByInternalSwitcherModuleId(Switcher.GetMainSource()) != null)
                        layout.ProcessProgramRowChanged(
                            Columns.GetColumnByInternalSwitcherModuleId(Switcher.GetMainSource()).ColumnIndex);
                }
            }

            // For a net input column the net list is looked up again only if the index processing
            // above left it null.
            this.Columns.ToList().ForEach(col =>
            {
                if (layout != null && layout.SwitcherIoIndex == col.ColumnIndex && col.Type == ColumnType.NetInput)
                {
                    if (layout.NetList == null)
                        layout.NetList = NetServer.g_instance.GetNetInputFromInput(col.ColumnIndex);
                }
            });
        }

        /// <summary>
        /// Tab changes and splitter drags both make the main window recompute monitor sizes.
        /// </summary>
        protected void OnMonitorTabChange(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(m_Parent))
                return;

            m_Parent.ProcessMonitorsSizeChange();
        }

        protected void switcher_name_KeyDown(object sender, KeyEventArgs e)
        {
            // A TextBox's Text binding updates its source on focus loss by default. Pressing Enter
            // pushes the typed name to the source at once.
            if (e != null && e.Key == Key.Enter)
            {
                TextBox tb = sender as TextBox;
                if (tb != null)
                {
                    BindingExpression be = tb.GetBindingExpression(TextBox.TextProperty);
                    if (be != null)
                        be.UpdateSource();
                }
            }
        }

        protected void OnGridSplitterDragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(m_Parent))
                return;

            m_Parent.ProcessMonitorsSizeChange();
        }

        /// <summary>
        /// Monitors read this only when they initialize.
        /// </summary>
        public ScopesVisual ScopesVisual
        {
            get { return m_ScopesVisual; }
            set { m_ScopesVisual = value; }
        }
    }
}
