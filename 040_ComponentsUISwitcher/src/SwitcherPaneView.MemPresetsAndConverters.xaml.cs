/*
 * Drives the switcher pane's memory presets, the composition-bin window, the virtual input sources
 * and the replay tag buttons, and also holds the event-args classes and WPF converters these use.
 * Loading a memory preset sets IsLoadingPreset, cancels any running comp-bin import and applies
 * the preset XML. It then starts a new import using the CancellationTokenSource in
 * _ctsImportCompBins, which the exit handler also cancels. The comp-bin window is created once,
 * placed next to its toggle button and shown modally. Replay buttons get a cached ReplayState per
 * column through ColumnToRecorderConverter, and RecorderStateConverter turns that state into a
 * bool or Visibility.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Services.Entities;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Entities;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;
using Components.UI.VideoControls.PresetDock;
using System.Windows.Input;
using WindowsInput;
using WindowsInput.Native;
using Components.UI.Styles;
using static Components.UI.Shortcuts.Shortcuts;
using Components.UI.FileBrowsers;
using System.Xml.Linq;
using Framework.UI.Video;
using Components.UI.Macros;
using Components.UI.Services.Interfaces;
using System.ComponentModel;
using NeoSmart.AsyncLock;
using Framework.UI;
using Framework.UI.Localization;
using Components.UI.WindowedControls;
using System.Windows.Threading;
using System.Windows.Markup;
using Components.UI.WebBrowser;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Interaction logic for SwitcherPaneView.xaml
    /// </summary>
    public sealed partial class SwitcherPaneView : BaseSwitcherPaneView,
        ISwitcherView,
        ISwitcherPaneShortCuts,
        IVirtualInput,
        ISwticherViewPane
    {
        private void OpenCompBinNotPopup()
        {
           // The window is built and wired only when none exists or the previous one is no longer
           // loaded, so the handlers below are attached once per window instance.
           if (CompBinNotPopup is null || !CompBinNotPopup.IsLoaded)
           {
               CompBinNotPopup = new CompBinWindow()
               {
                   HasComboAddButton = false,
                   HasComboClearButton = false,
                   ShowBinItemSelection = false,
                   ClosePopupOnClick = false,
                   BinItemWidth = 100,
                   BinItemHeight = 56,
                   BinColumns = TheSwitcherPane.CompBinNumCol,
                   BinRows = TheSwitcherPane.CompBinNumRow
               };
               CompBinNotPopup.ViewModel = m_ViewModel;
               CompBinNotPopup.BrowseClicked += SaveToCompBinItem;
               CompBinNotPopup.AliasEdited += BinCombo_AliasEdited;
               // The visibility handler is attached only when CompWithKeys is set at creation
               // time; changing that flag later does not affect an already open window.
               if (m_ViewModel.TheSwitcherPaneData.CompWithKeys)
               {
                   CompBinNotPopup.IsVisibleChanged += bimbo_IsVisibleChanged;
               }
               CompBinNotPopup.Focusable = true;
               Keyboard.Focus(CompBinNotPopup);

               CompBinNotPopup.TheItemsControl.SelectionChanged += BinCombo_SelectionChanged;

               CompBinNotPopup.Loaded += BinNotPopup_Loaded;
               CompBinNotPopup.Closing += BinNotPopup_Closing;
               // The one-way binding makes the toggle button show the window's IsVisible state
               // without letting the button change it.
               CompTglBtn.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsVisible")
               {
                   Source = CompBinNotPopup,
                   Mode = BindingMode.OneWay
               });
               // SetWindowLocation also shows the window with ShowDialog, so this call blocks
               // until the window closes.
               SetWindowLocation();
            }

        }

        //we get the position of the button on the screen
        private void SetWindowLocation()
        {
            // Nothing is positioned or shown while the toggle button is not connected to a
            // presentation source, for example before it is rendered.
            if (PresentationSource.FromVisual(CompTglBtn) is not null)
            {
                CompBinNotPopup.WindowStartupLocation = WindowStartupLocation.Manual;

                double screenHeight_pixel = SystemParameters.PrimaryScreenHeight;

                //I need to convert the coords of the button from pixels to Units
                Point Offset_location = CompTglBtn.PointToScreen(new Point(0, 0));
                // PointToScreen returns device pixels, and the main window's TransformFromDevice
                // converts them to device-independent units so they can be compared with Window
                // sizes.
                PresentationSource ps = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
                Point pixelCoords = new Point();
                if (ps != null)
                {
                    Matrix matrix = ps.CompositionTarget.TransformFromDevice;
                    Point deviceIndependentlocationDevicePixel = matrix.Transform(Offset_location);
                    pixelCoords.X = deviceIndependentlocationDevicePixel.X;
                    pixelCoords.Y = deviceIndependentlocationDevicePixel.Y;

                    //I calculate the settings of the window to be placed so it doesn't exceed the screen's borders
                    if ((pixelCoords.Y + CompBinNotPopup.Height) > screenHeight_pixel)
                    {
                        CompBinNotPopup.Top = screenHeight_pixel - CompBinNotPopup.Height;
                    }
                    else{
                        CompBinNotPopup.Top = pixelCoords.Y;
                    }

                    // Places the window's right edge at the button's left edge, so a 400-wide
                    // window next to a button at X 1000 gets Left 600.
                    CompBinNotPopup.Left = pixelCoords.X - CompBinNotPopup.Width;

                    // Any exception thrown by ShowDialog is caught and ignored here, and the
                    // method simply returns.
                    try
                    {
                        CompBinNotPopup.ShowDialog();
                    }
                    catch 
                    {
                        
                    }
                }
            }

        }
        /// <summary>
        /// Always true; it does not depend on any state.
        /// </summary>
        public bool IsPresetXml { get => true; }

        //if it is the main computer and if the configmode liveset was used
        private void MemPresetDockModel_MemPresetImportFinished(object sender, MemPresetEventArgs e)
        {
            if (e.MemPreset != null)
            {
                XElement XE = e.MemPreset.LoadXmlFromPreset();
                // A preset with no XML or no configmode element counts as not live-set, so it is
                // kept.
                bool configmodeLS = (XE != null && XE.Element("configmode") != null)
                    ? XE.Element("configmode").Value.ToLower().Equals(_liveset)
                    : false;

                if (IsMain && configmodeLS)
                {
                    e.MemPreset.Clear();
                    NotificationSystem.Instance.AddMessage("Failed to load eMem.");
                }
            }
        }

        private void OnMemPresetDefault(object sender, MemPresetEventArgs e)
        {
            MemPreset mem = e.MemPreset;
            m_ViewModel.SaveToSessionAndMaybeToMemPreset(mem, SwitcherViewModel.IsNewPreset.Yes);        
        }

        /// <summary>
        /// OnSelectMemPresetShortcut returns null only when the preset has no XML, so only an empty
        /// slot falls back to saving the current state into it. A busy or successful load (false or
        /// true) saves nothing.
        /// </summary>
        private void OnMemPresetLoad(object sender, MemPresetEventArgs e)
        {
            if (!OnSelectMemPresetShortcut(e.MemPreset.Index).HasValue)
            {
                m_ViewModel.OnMemPresetSave(sender, e);
            }
        }

        

        /// <summary>
        /// Returns false when a load is already running or a comp-bin import has not finished.
        /// Returns null when the preset yields no XML, and true otherwise. IsLoadingPreset is reset
        /// on every return path so later loads are not blocked.
        /// </summary>
        private bool? OnSelectMemPresetShortcut(int MemPresetIndex)
        {
            if (m_ViewModel.TheSwitcherPaneData.IsLoadingPreset)
            {
                return false;
            }
            //at this point, means that there's at least 1 MemPreset
      
            m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = true;                
            // ElementAt assumes MemPresetIndex is within the preset list.
            _currentMemPreset = Preset_Dock.Model.MemPresets.ElementAt(MemPresetIndex);
            XElement switcherXml = null;
            if (_currentMemPreset != null)
            {

                // A previous comp-bin import is asked to cancel first. The token source is
                // replaced only once the thumbnail counter is at zero; while thumbnails are still
                // pending the whole load is refused with false.
                if (_ctsImportCompBins != null)
                {
                    _ctsImportCompBins.Cancel(false);
                    if (CompBinDumbnailCounter.IsCounterAtZERO) //dispose when not already
                    {
                        _ctsImportCompBins.Dispose();
                        _ctsImportCompBins = new CancellationTokenSource();

                    }
                    else
                    {
                        m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = false;
                        return false;

                    }

                }
                   
                   

                // A null XML means the slot is empty. The model is told to load it from the eMem
                // and null is returned so the caller saves into the slot instead.
                if ((switcherXml = _currentMemPreset.LoadXmlFromPreset()) == null)
                {
                    m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = false;
                    m_ViewModel.ActivateLoadEmemForMaMeTimeStamp(MemPresetIndex, "_load_from_emem");
                    return null;
                }


                if (m_ViewModel.AreAllSourcesNamed(switcherXml))
                    m_ViewModel.SaveSession();


                // On success comp-bin items are imported asynchronously under the current token
                // and the session is saved. On failure the preset is cleared and a minimal output
                // XML is started.
                if (LoadSwitcherXML(SwitcherViewModel.LoadSwitcherXml.FromMemoryPreset, switcherXml))
                {
                    if (_ctsImportCompBins == null)
                        _ctsImportCompBins = new CancellationTokenSource();
                    m_ViewModel.ImportCompBinItems(MemPresetIndex, switcherXml, _ctsImportCompBins.Token);
                    m_ViewModel.SaveSession();
                    //If memory preset didn't have a thumbnail, create one.
                    if( _currentMemPreset.ThumbnailImage.UriSource.AbsoluteUri.Equals(_currentMemPreset.DefaultThumbUri))
                        m_ViewModel.CreateMemPresetThumbnail(_currentMemPreset);

                }
                else
                {
                    _currentMemPreset.Clear();
                    SwitcherOutXmlMsg.StartMinXml();
                }


            }
            // Reached also when the preset at the index is null, which still reports true.
            m_ViewModel.TheSwitcherPaneData.IsLoadingPreset = false;
            return true;


        }
      

        public IVirtualInputsContainer VirtualInputsContainer { get; set; }

        public string Title { get; set; }

        IInputSource[] IVirtualInput.ActiveInputSources
        {
            get
            {
                // In LiveSet mode the limit is the first live set's SourcesCount (0 if its Info is
                // missing), otherwise 2. A live set with 3 sources exposes the first 3 of the 4
                // row sources.
                int maxActive = m_ViewModel.TheSwitcherPaneData.FXMIXModel.Mode == SwitcherConfigurationMode.LiveSet ?
                                m_ViewModel.TheSwitcherPaneData.LiveSet.First().Info?.SourcesCount ?? 0 :
                                2; // before this switch, despite restrictions live set can have more active sources
                return ((IVirtualInput)this).InputSources.Take(maxActive).ToArray();
            }
        }

        IInputSource[] IVirtualInput.InputSources
        {
            get
            {
                // The four row sources are built lazily once, only when the view model exists and
                // color groups are enabled; until then the property returns whatever _inputSources
                // already holds, possibly null.
                if (m_ViewModel != null && _inputSources is null && Versioning.IsColorGroupEnabled)
                {
                    _inputSources = new SwitcherRowInputSource[]
                    {
                        new SwitcherRowInputSource(m_ViewModel.SwitcherName.ToString(), m_RowControls[0] as IUISwitcherRow, AllRowOptions[0].RowLabel,  0),
                        new SwitcherRowInputSource(m_ViewModel.SwitcherName.ToString(), m_RowControls[1] as IUISwitcherRow, AllRowOptions[1].RowLabel,  1),
                        new SwitcherRowInputSource(m_ViewModel.SwitcherName.ToString(), m_RowControls[2] as IUISwitcherRow, AllRowOptions[2].RowLabel,  2),
                        new SwitcherRowInputSource(m_ViewModel.SwitcherName.ToString(), m_RowControls[3] as IUISwitcherRow, AllRowOptions[3].RowLabel,  3)
                    };
                }
                return _inputSources;
            }
        }

        //helper class
        private class TBarInfo
        {
            public string TBarName { get; set; }
            public bool Is1stDelegated { get; set; }
            public bool IsDelegated { get; set; }

            public int? Direction { get; set; }
            public static int? Get1stDelegatedDirection { get; set; }

            public double TBarPosition { get; set; }
            public static double? TBarPositionFor1stDelegate { get; set; }

            public bool? IsTBarPositionEqualTo1stDelegated { get; set; }
            public bool? HasReachedLimit { get; set; }
            public static bool? Has1stDelegateReachedLimit { get; set; }
            public bool IsLastDelegate { get; set; }
            /// <summary>
            /// Resets the per-instance flags and also the shared first-delegate position and limit.
            /// It leaves TBarName, TBarPosition and the static Get1stDelegatedDirection unchanged,
            /// and sets Direction to 0 rather than null.
            /// </summary>
            public void Defaults()
            {
                Direction = 0;
                Is1stDelegated = false;
                IsDelegated = false;
                IsTBarPositionEqualTo1stDelegated = null;
                HasReachedLimit = null;
                Has1stDelegateReachedLimit = null;
                IsLastDelegate = false;
                TBarPositionFor1stDelegate = null;
            }
        }
        /// <summary>
        /// Cancels a running comp-bin import when the exit event is raised; the token source itself
        /// is not disposed here.
        /// </summary>
        private void OnTCHDExit(object sender, EventArgs e)
        {
            if (_ctsImportCompBins != null)
                _ctsImportCompBins.Cancel();

        }
        /// <summary>
        /// Triggers the record_replay shortcut for the clicked tag's column. replay is true only
        /// when the enclosing ReplayTagButton has SwitcherRowIndex 0, and holding Shift passes a
        /// duration factor of 2.0.
        /// </summary>
        private void ReplayTag_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement) || !((sender as FrameworkElement).DataContext is ReplayState))
                return;

            var rs = (sender as FrameworkElement).DataContext as ReplayState;
            var c = VisualTreeHelper.GetParent(sender as UIElement);
            var switcherButtonRow = ControlsHelper.FindSpecificVisualParent<ReplayTagButton>(c);

            ShortcutEventArgs args = new ShortcutEventArgs();
            args.ShortcutName = "record_replay";
            args.SetValue("row_name", rs.Column.Id);
            args.SetValue("replay", switcherButtonRow != null && switcherButtonRow.SwitcherRowIndex == 0);

            // assumption - replay button is visible only when recording is active. holding shift changes duration
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                args.SetValue("dur_factor", 2.0);
            }
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
        }

        /// <summary>
        /// Checks the buffer before the native call, because the native function fills exactly 256
        /// bytes.
        /// </summary>
        private static bool GetKeyboardState(byte[] keyStates)
        {
            if (keyStates == null)
            {
                throw new ArgumentNullException("keyState");
            }

            if (keyStates.Length != 256)
            {
                throw new ArgumentException("The buffer must be 256 bytes long.",
                    "keyState");
            }

            return NativeGetKeyboardState(keyStates);
        }

        /// <summary>
        /// A failed native call raises Win32Exception, but the empty catch swallows it, so callers
        /// always get a 256-byte array, all zeros if nothing was filled.
        /// </summary>
        private static byte[] GetKeyboardState()
        {
            byte[] keyStates = new byte[256];
            try
            {
                if (!GetKeyboardState(keyStates))
                {
                    throw new System.ComponentModel.Win32Exception(
                        Marshal.GetLastWin32Error());
                }
            }
            catch { }
            return keyStates;
        }
        /// <summary>
        /// Reports whether any key byte has its high bit (0x80) set after dropping eight specific
        /// entries. Removal runs from the highest index down so earlier removals do not shift the
        /// later indices. The first 8 remaining entries are then skipped, and any error yields
        /// false.
        /// </summary>
        private static bool AnyKeyPressed()
        {
            bool anyKey = false;
            try
            {
                var keyStates = GetKeyboardState().ToList();
                keyStates.RemoveAt(163);
                keyStates.RemoveAt(162);
                keyStates.RemoveAt(161);
                keyStates.RemoveAt(160);
                keyStates.RemoveAt(19);
                keyStates.RemoveAt(18);
                keyStates.RemoveAt(17);
                keyStates.RemoveAt(16);
                anyKey = keyStates.Skip(8).Any(state => (state & 0x80) != 0);
            }
            catch { }
            return anyKey;
        }

        #region "Source A/B Change"
        /// <summary>
        /// Raises SourceAChanged only when a handler is attached; with no subscribers the call does
        /// nothing.
        /// </summary>
        public void OnSourceAChanged(string source_changed)
        {
            if (SourceAChanged != null)
            {
                SourceChangeArgs args = new SourceChangeArgs(source_changed);
                SourceAChanged(this, args);
            }

        }

        /// <summary>
        /// Same as OnSourceAChanged, for source B.
        /// </summary>
        public void OnSourceBChanged(string source_changed)
        {
            if (SourceBChanged != null)
            {
                SourceChangeArgs args = new SourceChangeArgs(source_changed);
                SourceBChanged(this, args);
            }
        }


        #endregion

        /// <summary>
        /// Changes count as locked while _callingFromThisCode is above zero, so nested increments
        /// keep the lock until each is undone.
        /// </summary>
        private bool _isChangesLocked
        {
            get
            {
                return _callingFromThisCode > 0;
            }
        }
    }



    /// <summary>
    /// Carries the look-ahead preview and the list of sources on preview; the list reference is
    /// stored as given, so later changes to it are visible to handlers.
    /// </summary>
    public class LookAheadPreviewEventArgs : EventArgs
    {
        public LAP LAP;
        public List<int> SourcesOnPreview;

        public LookAheadPreviewEventArgs(LAP lap, List<int> SOP)
        {
            this.LAP = lap;
            this.SourcesOnPreview = SOP;
        }
    }

    /// <summary>
    /// Carries the new simulated input number as a read-only field.
    /// </summary>
    public class SimulatedInputNumChangedEventArgs : EventArgs
    {
        public readonly int iSimInpNum;
        public SimulatedInputNumChangedEventArgs(int SIN)
        {
            iSimInpNum = SIN;
        }
    }

    public class ColumnToRecorderConverter : IValueConverter
    {
        // we keep a cache of the states  so that we cant minimize the events
        public static SortedDictionary<string, ReplayState> _states = new SortedDictionary<string, ReplayState>();
        /// <summary>
        /// Initialized once for the type from the global column list, holding hardware-input
        /// columns sorted by ColumnIndex.
        /// </summary>
        private static List<Column> _inputColumns = ColumnList.GetColumnList().GetColumnByType(ColumnType.HardwareInput).OrderBy(x => x.ColumnIndex).ToList();
        /// <summary>
        /// Returns one shared ReplayState per column Id, creating and caching it on first request,
        /// so every binding for a column sees the same object and its change notifications.
        /// Anything that is not a Column yields null.
        /// </summary>
        public Object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var column = value as Column;
            if (column == null)
                return null;

            // The cache is static and shared by every converter instance and is never emptied
            // here, so states live for the rest of the process.
            if (_states.ContainsKey(column.Id))
                return _states[column.Id];

            var state = new ReplayState(column);
            _states[column.Id] = state;
            return state;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class RecorderStateConverter : IMultiValueConverter
    {
        public bool IsVisibility { get; set; }
        public bool Invert { get; set; }
        public bool CheckForChecked { get; set; }
        public bool CheckForReplay { get; set; }
        public bool CheckForIsRecording { get; set; }
        /// <summary>
        /// Starts from true and ANDs in one requirement per enabled flag; no ReplayState or null
        /// values gives false. With only CheckForReplay set, an input recorder that is checked plus
        /// an output recorder in instant replay still passes, because each step accepts either
        /// recorder.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null)
                return false;

            var state = values.FirstOrDefault(x => x is ReplayState) as ReplayState;
            bool condition = true;

            if (state != null)
            {
                var replayInputRecorder = state.InputRecordRow; // Replay for input column
                var replayOutputRecorder = state.OutputRecordRow; // Replay for generic column

                // CheckForReplay also turns on the checked test, so replay mode requires a checked
                // recorder as well as instant replay.
                if (CheckForChecked || CheckForReplay)
                {
                    condition &= replayInputRecorder != null && replayInputRecorder.Source != null && replayInputRecorder.Source.CanRecord && replayInputRecorder.IsChecked ||
                                 replayOutputRecorder != null && replayOutputRecorder.Source != null && replayOutputRecorder.Source.CanRecord && replayOutputRecorder.IsChecked;
                }

                if (CheckForReplay)
                {
                    condition &= replayInputRecorder != null && replayInputRecorder.Source != null && replayInputRecorder.Source.CanRecord && replayInputRecorder.InstantReplay ||
                                 replayOutputRecorder != null && replayOutputRecorder.Source != null && replayOutputRecorder.Source.CanRecord && replayOutputRecorder.InstantReplay;
                }
                //check if is recording

                if (CheckForIsRecording)
                {
                    condition &= (replayInputRecorder != null && replayInputRecorder.Source != null && replayInputRecorder.Source.CanRecord && replayInputRecorder.InstantReplay) ||
                                 (replayOutputRecorder != null && replayOutputRecorder.Source != null && replayOutputRecorder.Source.CanRecord && replayOutputRecorder.InstantReplay);
                }

            }
            else
                condition = false;

            // Inversion happens before the Visibility mapping, so Invert with IsVisibility turns a
            // false condition into Visible.
            if (Invert)
                condition = !condition;

            // Without IsVisibility the raw bool is returned; with it, false maps to Collapsed
            // rather than Hidden.
            if (IsVisibility)
                return condition ? Visibility.Visible : Visibility.Collapsed;

            return condition;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Per-column holder of the input and output recorder rows. Its notifications let
    /// RecorderStateConverter bindings update when the recorders for the column change.
    /// </summary>
    public class ReplayState : INotifyPropertyChanged
    {
        private IRecordRow _inputRecorderRow;
        public IRecordRow InputRecordRow
        {
            get
            {
                return _inputRecorderRow;
            }
            set
            {
                // Notifies only on a changed reference, so repeated Update calls with the same
                // recorders raise nothing.
                if (_inputRecorderRow == value)
                    return;

                _inputRecorderRow = value;
                NotifyPropertyChanged("InputRecordRow");
            }
        }

        private IRecordRow _oututRecorderRow;
        public IRecordRow OutputRecordRow
        {
            get
            {
                return _oututRecorderRow;
            }
            set
            {
                if (_oututRecorderRow == value)
                    return;
                _oututRecorderRow = value;
                NotifyPropertyChanged("OutputRecordRow");
            }
        }

        public Column Column
        {
            get;
            private set;
        }
        /// <summary>
        /// Registers with ServiceResolver so that, when the callback runs for IRecordService,
        /// output video source changes re-run Update. It also updates at once in case the service
        /// is already resolvable.
        /// </summary>
        public ReplayState(Column column)
        {
            this.Column = column;
            ServiceResolver.AddServiceNotifier<IRecordService>((service) =>
            {
                if (service.OutputConfigPanel != null)
                    service.OutputConfigPanel.OutputVideoSourceChanged += (s, args) => Update();
            });

            Update();
        }

        /// <summary>
        /// Does nothing when no record service can be resolved, leaving the previous recorder rows
        /// in place.
        /// </summary>
        public void Update()
        {
            var service = ServiceResolver.ResolveService<IRecordService>();
            if (service != null)
            {
                // get input and output recorder
                InputRecordRow = service.GetRecorderByColumnId(Column.Id, GetRecorderTypeEnum.Input);
                OutputRecordRow = service.GetRecorderByColumnId(Column.Id, GetRecorderTypeEnum.Output);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String prop)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
    }

    public class RecordIndicatorControl : ContentControl
    {
        /// <summary>
        /// Holds a ReplayTagButton reference; nothing in this file sets or reads it.
        /// </summary>
        public ReplayTagButton ReplayButton { get; set; }
    }

    public class ReplayTagButton : ContentControl
    {
        /// <summary>
        /// Row index read by ReplayTag_Click; only index 0 marks the click as a replay.
        /// </summary>
        public int SwitcherRowIndex { get; set; }
    }
}
