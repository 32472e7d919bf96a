/*
 * Helper types for the switcher view model. A singleton registry of switcher panes registers
 * itself with ServiceResolver and raises ListChanged after each pane is added. In express mode,
 * the view model cleans the main_delegate shortcut state and re-triggers it. A take-complete
 * handler stamps a timestamped shortcut state. The remaining types are enums, event-argument
 * carriers and a property-change base class for the view model and its buses. SwitcherRow raises
 * attach or detach events whenever its color input source is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Xml.Linq;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Shortcuts;

namespace Components.UI.Switcher
{
    /// <summary>
    /// Switcher ViewModel
    /// </summary>
    public sealed partial class SwitcherViewModel : ViewModelBase,
        ISwitcherViewModel,
        IPreviewModeSupport,
        IShortcutProvider,
        ISwitcherPane
    {
        #region SwitcherPanesCollection

        /// <summary>
        /// Singleton whose static constructor creates the instance and registers it with
        /// ServiceResolver. With the constructor private, the first AddSwitcherPane call is what
        /// triggers that registration.
        /// </summary>
        private class SwitcherPanesCollection : ISwitcherPanesCollection
        {
            static readonly SwitcherPanesCollection _instance;

            static SwitcherPanesCollection()
            {
                _instance = new SwitcherPanesCollection();
                ServiceResolver.Register<ISwitcherPanesCollection>(_instance);
            }

            readonly List<ISwitcherPane> _switcherPanes = new List<ISwitcherPane>();

            private SwitcherPanesCollection() { }

            public event EventHandler ListChanged;

            /// <summary>
            /// Appends with no duplicate check, so adding the same pane twice makes it appear twice
            /// and counts it twice in Count. ListChanged fires after every add, with the singleton
            /// as sender.
            /// </summary>
            public static void AddSwitcherPane(ISwitcherPane switcherPane)
            {
                _instance._switcherPanes.Add(switcherPane);
                _instance.ListChanged?.Invoke(_instance, new EventArgs());
            }

            public int Count => _switcherPanes.Count;
            /// <summary>
            /// An out-of-range index yields null instead of throwing; with two panes, both -1 and 2
            /// return null.
            /// </summary>
            public ISwitcherPane this[int index] => (index < 0 || index >= Count) ? null : _switcherPanes[index];
        }

        #endregion

        #region Fields

        /// <summary>
        /// Each member is a separate bit, so combinations fit in one value; for example,
        /// _background | _dsk2 is 0x05.
        /// </summary>
        [Flags]
        public enum BkgdDskDelegateFlag
        {
            _background = 0x01,
            _dsk1 = 0x02,
            _dsk2 = 0x04,
            _dsk3 = 0x08,
            _dsk4 = 0x10
        }
        #endregion

        #region Methods

        /// <summary>
        /// Acts only when VirtualInputIndex is 0 and the pane is in express mode; otherwise it
        /// returns an empty string and triggers nothing. It returns the cleaned delegate state,
        /// whether that state was passed in or read from the shortcut.
        /// </summary>
        public string SetEXPRESSDelegate(string mainDelState = "")
        {
            if (VirtualInputIndex == 0 && TheSwitcherPaneData.IsExpressMode)
            {
                //let's gather the state of main_delegate shortcut only in case if main_delegate is still not passed
                bool user = string.IsNullOrEmpty(mainDelState);

                // Stays null unless the state is read from the shortcut; the comparison below
                // relies on it only in that case.
                object currentMainDelStrObj = null;
                if (user)
                {
                    currentMainDelStrObj = shortCuts.GetState("main_delegate");

                    // Only a non-blank string replaces mainDelState. Any other stored value leaves
                    // it empty, so the stripping below works on an empty string.
                    if (currentMainDelStrObj != null && currentMainDelStrObj is string && ((string)currentMainDelStrObj).IsNOTNullOrEmptyOrEmptySpace())
                    {
                        mainDelState = (string)currentMainDelStrObj;
                    }
                }

                // Remove the "trigger" for DSK 3 and 4 if they exist.
                mainDelState = mainDelState.Replace("main_dsk3", string.Empty);
                // Both DSK 3 and DSK 4 tokens are removed, in either order.
                mainDelState = mainDelState.Replace("main_dsk4", string.Empty);
                // Trim removes separators only at the ends. For example,
                // "main_background|main_dsk1|main_dsk3" becomes "main_background|main_dsk1|" after
                // the replace, then "main_background|main_dsk1".
                mainDelState = mainDelState.Trim('|');

                // When the state came from the shortcut, it is re-triggered only if cleaning
                // changed it, so an unchanged state causes no extra trigger. A caller-supplied
                // state is always triggered.
                if ((user && ((string)currentMainDelStrObj).FastNotEquals(mainDelState)) || (!user))
                {
                    // Raised with ShortcutProcessing.Immediate, so the main_delegate shortcut
                    // receives the cleaned state as soon as this call runs.
                    shortCuts.TriggerShortcut("main_delegate", new ShortcutEventArgs("main_delegate", mainDelState), ShortcutProcessing.Immediate, false);
                }

                return mainDelState;
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the state named ShortcutPrefix followed by "_background_take" to true. It is
        /// stamped with local time as year-month-day hours:minutes:seconds:milliseconds, so each
        /// take completion records when it finished.
        /// </summary>
        private void IsTakeComplete_TakeCompleteChanged(object sender, EventArgs e)
        {
            StringBuilder sb = new StringBuilder()
                .Append(ShortcutPrefix)
                .Append("_background_take");
            shortCuts.SetState(sb.ToString(), true, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff"), true);
        }

        public enum GetDSKStateFrom { Switcher, UpateWebPage, XML_NODES, Savedstate }

        /// <summary>
        /// Each member names a distinct origin of a switcher XML load; None is the last member.
        /// </summary>
        public enum LoadSwitcherXml
        {
            FromTCStart,
            FromMemoryPreset,
            FromPreViz,
            FromUndoRedo,
            FromTabChange,
            None
        }

        internal enum SaveOriginatingFrom
        {
            MainSourceA,
            MainPresetLoad,
            Other,
            None
        }

        private enum UndoRedoLastAction { None, Undo, Redo };


        public enum IsNewPreset { Yes,No}

        #endregion

    }

    /// <summary>
    /// Both enum fields start at None and both dictionaries start null until a caller assigns them.
    /// </summary>
    internal class UndoRedoSaveState
    {
        public enum UndoRedoSaveType { SaveA1, SaveA2, SaveUndo, None };
        public SwitcherViewModel.SaveOriginatingFrom SICT = SwitcherViewModel.SaveOriginatingFrom.None;
        public UndoRedoSaveType URST = UndoRedoSaveType.None;

        public Dictionary<XElement, XElement> PresetToSaveToUndoOrRedoStack;
        public Dictionary<int, XElement> PresetsToSave;
    }
    #region Custom Event Classes
    /// <summary>
    /// INotifyPropertyChanged event, also used for both main and preview bus 
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged              // <-- 1. implement the interface
    {
        /// <summary>
        /// Raised by NotifyPropertyChanged below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged; // <-- 2. declare the event
                                                                  // Create the NotifyPropertyChanged method to raise the event
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The null check means raising with no subscribers does nothing instead of throwing.
            // The name passed must match the property exactly for bindings to refresh.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class FrmBfrChangedEventArgs : EventArgs
    {
        public Column col;
        public int RowIndex;
        public int FrmBfrIndex;
        public bool isMain;


        /// <summary>
        /// When frmBfrIndex is omitted it stays -1, which no valid list position can take.
        /// </summary>
        public FrmBfrChangedEventArgs(Column Col, int Index, bool IsMain, int frmBfrIndex = -1)
        {
            col = Col;
            RowIndex = Index;
            isMain = IsMain;
            FrmBfrIndex = frmBfrIndex;
        }
    }

    public class UndoRedoChangedEventArgs : EventArgs
    {
        public readonly UndoRedoAction URA;

        /// <summary>
        /// The alias members share underlying values with the first four. As a result, Undo ==
        /// RedoLimit is true, and a value may print under either of its names.
        /// </summary>
        public enum UndoRedoAction
        {
            RedoLimit,
            UndoLimit,
            NoLimit,
            UndoLimit1stTime,
            // 022's names, by the buttons they leave enabled: undo only (at the redo limit), both,
            // redo only (at the undo limit), neither (nothing recorded yet).
            Undo = RedoLimit,
            UnDo = NoLimit,
            HideRedo = UndoLimit,
            Disable = UndoLimit1stTime
        }

        public UndoRedoChangedEventArgs(UndoRedoAction ura)
        {
            URA = ura;
        }
    }

    /// <summary>
    /// Pairs each undo, redo and save operation with a started and a finished member.
    /// </summary>
    public class UndoRedoSaveChangedArgs : EventArgs
    {
        public readonly UndoRedoSaveAction URSA;

        public enum UndoRedoSaveAction
        {
            UndoStarted,
            UndoFinished,
            RedoStarted,
            RedoFinished,
            SaveStarted,
            SaveFinished
        }

        public UndoRedoSaveChangedArgs(UndoRedoSaveAction ursa)
        {
            URSA = ursa;
        }
    }


    /// <summary>
    /// Carries the action together with the main-bus flag and the input number passed to the
    /// constructor.
    /// </summary>
    public class FXViewEventArgs : EventArgs
    {
        public readonly FXViewAction FXTransPreviewAction;
        public readonly bool IsMain;
        public readonly int SimInpNumber;

        public enum FXViewAction
        {
            None,
            Start,
            Stop,
            Take,
            AutoStarted,
            AutoComplete,
            Finished
        }

        public FXViewEventArgs(FXViewAction fxtransAction, bool isMain, int siminpnum)
        {
            FXTransPreviewAction = fxtransAction;
            IsMain = isMain;
            SimInpNumber = siminpnum;
        }
    }

    #endregion
    public class SwitcherBtnShrtCutInfo
    {
        public readonly ShortcutEventArgs shrtCut;
        public readonly Func<ShortcutEventArgs, bool, bool?> SwitcherButtonShortCutHandlerFunc;
        public readonly List<Action> Actions;

        public readonly bool bIgnoreSaving;

        /// <summary>
        /// Stores the shortcut arguments, the handler function and the flag for skipping saving.
        /// </summary>
        public SwitcherBtnShrtCutInfo(ShortcutEventArgs e, System.Func<ShortcutEventArgs, bool, bool?> switcherButtonShortCutHandlerFunc, bool IgnSaving )
        {
            shrtCut = e;
            SwitcherButtonShortCutHandlerFunc = switcherButtonShortCutHandlerFunc;
            bIgnoreSaving = IgnSaving;
        }
    }
    public class SwitcherRow : IViewModelSwitcherRow
    {
        public SwitcherRow()
        {

        }
        public string RowNamedInput { get; set; }
        public string RowInput { get; set; }
        public int RowIndex { get; set; }
        public string SelectedNameInput { get; set; }
        public int? SelectedInput { get; set; }
        public int CurrentFrmBfrIndex { get; set; }
        public string CurrentFrmBfrName { get; set; }

        public string ShrtCtFrmBfrInd { get; set; }

        IColorInputSource m_ColorInputSource;

        /// <summary>
        /// The setter raises ColorGroupDetached for null and ColorGroupAttached otherwise. It does
        /// this on every assignment, including re-assigning the same source.
        /// </summary>
        public IColorInputSource ColorInputSource
        {
            get => m_ColorInputSource;
            set
            {
                m_ColorInputSource = value;

                if (m_ColorInputSource == null)
                {
                    OnColorGroupDetached();
                }
                else
                {
                    OnColorGroupAttached();
                }
            }
        }

        public void Detach()
        {
            ColorInputSource = null;
            OnColorGroupDetached();
        }

        public event EventHandler ColorGroupAttached;
        public event EventHandler ColorGroupDetached;

        /// <summary>
        /// Returns early when nothing is subscribed; the row itself is the sender.
        /// </summary>
        protected virtual void OnColorGroupAttached()
        {
            if (ColorGroupAttached == null)
            {
                return;
            }

            ColorGroupAttached(this, new EventArgs());
        }

        /// <summary>
        /// Same pattern as the attach notification, with the row as sender.
        /// </summary>
        protected virtual void OnColorGroupDetached()
        {
            if (ColorGroupDetached == null)
            {
                return;
            }

            ColorGroupDetached(this, new EventArgs());
        }

        public bool IsInFXViewMode { get; set; }
    }
}
