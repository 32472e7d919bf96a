/*
 * Models one macro or folder node in a tree: its recorded shortcut commands, four gesture slots
 * that start playback, and child nodes. Playback runs from a gesture trigger or Play, which
 * collects enabled commands up to the first interrupt command. Execute then either sends
 * everything at once in snapshot mode (Playspeed -1) or starts PlayExecutor on a worker task.
 * PlayExecutor groups commands by time code, waits through the speed-scaled Delay and sends each
 * group as a shortcuts XML string. Recording attaches a ShortcutRecorder and appends what it
 * reports, and GetObjectData, Parse and OldParse convert nodes to and from XML.
 */
using System.Collections.ObjectModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;

using FrameWork;
using FrameWork.Versions;
using Components.UI.Shortcuts;
using Components.UI.Controls;
using Components.UI.Config;
using FrameWork.Win32Utilities;
namespace Components.UI.Macros {
    /// <summary>
    /// Commands, Type, Playspeed, IsLooped, SyncObject, ForceNotification and NotifyPropertyChanged
    /// come from the Element base. Most flag properties follow one pattern: read the old value
    /// through the getter, write the backing field under SyncObject, then notify when the value
    /// changed or ForceNotification is set. Because the comparison happens outside the lock, two
    /// threads writing at once can each see their own prevValue. Monitor locks are reentrant, so a
    /// getter that calls another locked getter does not deadlock.
    /// </summary>
    public sealed class MacroController : Element {
        #region Events

        /// <summary>
        /// Raised by the IsEditing setter on the dispatcher thread. Off-thread writes use a
        /// blocking Invoke, so the writer waits until handlers have run.
        /// </summary>
        public event EventHandler IsEditingChanged;
        /// <summary>
        /// Raised by the IsPlaying setter, which the playback worker task also calls. Off-thread
        /// writes are queued with BeginInvoke, so handlers may run after later state changes and
        /// should read current state rather than assume a value.
        /// </summary>
        public event EventHandler IsPlayingChanged;
        public event EventHandler IsRecordingChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Each subscription carries the macro name, so a rename is pushed into every existing
        /// subscription. Subscriptions created later pick the name up in AddSubscription.
        /// </summary>
        public override string Name {
            get { return base.Name; }
            set {
                base.Name = value;

                foreach (var subscription in Subscriptions)
                    subscription.Name = base.Name;
            }
        }

        /// <summary>
        /// Shows the primary slot's friendly text. PrimaryGesture is null once Delete has emptied
        /// Gestures, so this getter needs at least one slot to exist.
        /// </summary>
        public String GestureString {
            get {
                var result = String.Empty;

                lock (SyncObject) {
                    result = PrimaryGesture.UserFriendlyValue;
                }

                return result;
            }
        }

        /// <summary>
        /// Holds DateTime.Now ticks from construction. HeapSortChildren uses it as the tie-breaker
        /// when two names compare equal.
        /// </summary>
        public long TimeCreated { get; private set; }

        public bool AllowDrops {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _AllowDrops;
                }
                return value;
            }
            set {
                var prevValue = AllowDrops;
                lock (SyncObject) {
                    _AllowDrops = value;
                }

                if (ForceNotification || AllowDrops != prevValue)
                    NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// True for every non-Macro type, such as Folder, SessionFolder and SystemFolder. These are
        /// the node kinds Parse lets hold children.
        /// </summary>
        public bool ShowExpander {
            get {
                var result = false;

                lock (SyncObject) {
                    result = Type != ElementType.Macro;
                }

                return result;
            }
        }

        /// <summary>
        /// Only plain macros can be favorites; folders of any kind cannot.
        /// </summary>
        public bool CanFavorite {
            get {
                var result = false;

                lock (SyncObject) {
                    result = Type == ElementType.Macro;
                }

                return result;
            }
        }

        /// <summary>
        /// The cheap unlocked checks run first. The macro must be writable, enabled, under an
        /// enabled parent and of Macro type. The lock then covers only the IsPlaying read. Being
        /// already recording is not excluded here; Record checks that itself.
        /// </summary>
        public bool CanRecord {
            get {
                if (IsReadOnly || IsDisabled || IsParentDisabled || Type != ElementType.Macro)
                    return false;

                var result = false;

                lock (SyncObject) {
                    result = !IsPlaying;
                }

                return result;
            }
        }

        /// <summary>
        /// Needs at least one command, Macro type, and neither playback nor recording active.
        /// Disabled state is not part of this test; Play rejects disabled macros separately.
        /// </summary>
        public bool CanPlay {
            get {
                var result = false;

                lock (SyncObject) {
                    result = (Commands.Count > 0) && (Type == ElementType.Macro) && (!IsPlaying) && (!IsRecording);
                }

                return result;
            }
        }

        /// <summary>
        /// Delay polls this flag every sleep interval and stops its stopwatch while it is set, so
        /// paused time is not counted toward a wait.
        /// </summary>
        public bool IsPaused {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsPaused;
                }
                return value;
            }
            set {
                var prevValue = IsPaused;
                lock (SyncObject) {
                    _IsPaused = value;
                }

                if (ForceNotification || IsPaused != prevValue)
                    NotifyPropertyChanged();

                // The second test reads the raw field and ignores ForceNotification. A forced
                // notification with an unchanged value is therefore not logged.
                if (_IsPaused != prevValue) {
                    Utilities.FrameworkDebugOutput(
                        String.Format("{0} Macro: {1} Speed: {2} Looped: {3}",
                        _IsPaused ? "Paused" : "Unpaused",
                        Name,
                        Playspeed,
                        IsLooped.ToString()),
                        "MACROS");
                }
            }
        }

        /// <summary>
        /// Written by UpdatePlayState from both the UI thread and the playback worker. PlayExecutor
        /// and Delay poll this flag to decide when to stop.
        /// </summary>
        public bool IsPlaying {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsPlaying;
                }
                return value;
            }
            set {
                var prevValue = IsPlaying;
                lock (SyncObject) {
                    _IsPlaying = value;
                }

                if (ForceNotification || IsPlaying != prevValue) {
                    NotifyPropertyChanged();

                    if (IsPlayingChanged != null) {
                        var args = EventArgs.Empty;
                        // On the UI dispatcher thread the handlers run inline; from the worker
                        // thread they are queued.
                        if (Dispatcher.CheckAccess())
                            IsPlayingChanged(this, args);
                        else
                            Dispatcher.BeginInvoke(IsPlayingChanged, this, args);
                    }

                    // Logs only the false-to-true transition. Stopping, or a forced
                    // re-notification while already playing, writes no log line.
                    if (_IsPlaying && _IsPlaying != prevValue) {
                        Utilities.FrameworkDebugOutput(
                            string.Format("Playing Macro: {0} Speed: {1} Looped: {2}",
                            Name,
                            Playspeed,
                            IsLooped.ToString()),
                            "MACROS");
                    }
                }
            }
        }

        /// <summary>
        /// Written through UpdateRecordingState by Record and Stop. CanPlay and Play refuse to
        /// start while it is set.
        /// </summary>
        public bool IsRecording {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsRecording;
                }
                return value;
            }
            set {
                var prevValue = IsRecording;
                lock (SyncObject) {
                    _IsRecording = value;
                }
                if (ForceNotification || IsRecording != prevValue) {
                    NotifyPropertyChanged();

                    if (IsRecordingChanged != null) {
                        var args = EventArgs.Empty;
                        if (Dispatcher.CheckAccess())
                            IsRecordingChanged(this, args);
                        else
                            Dispatcher.BeginInvoke(IsRecordingChanged, this, args);
                    }
                }
            }
        }

        public bool IsEditing {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsEditing;
                }
                return value;
            }
            set {
                var prevValue = IsEditing;
                lock (SyncObject) {
                    _IsEditing = value;
                }
                if (ForceNotification || IsEditing != prevValue) {
                    NotifyPropertyChanged();

                    if (IsEditingChanged != null) {
                        var args = EventArgs.Empty;
                        // Unlike the playing and recording events, this uses the blocking Invoke,
                        // so an off-thread caller waits until handlers have run.
                        if (Dispatcher.CheckAccess())
                            IsEditingChanged(this, args);
                        else
                            Dispatcher.Invoke(IsEditingChanged, this, args);
                    }
                }
            }
        }

        /// <summary>
        /// Also recomputes every slot's IsEnabled as "neither parent nor self disabled", so a
        /// disabled folder silences its children's triggers. That loop runs on every write, even
        /// when the value did not change. Parse and OldParse copy the parent's IsDisabled into this
        /// when they attach a child.
        /// </summary>
        public bool IsParentDisabled {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsParentDisabled;
                }
                return value;
            }
            set {
                var prevValue = IsParentDisabled;
                lock (SyncObject) {
                    _IsParentDisabled = value;
                }
                if (ForceNotification || IsParentDisabled != prevValue)
                    NotifyPropertyChanged();

                if (Gestures != null) {
                    foreach (var gesture in Gestures) {
                        gesture.IsEnabled = (!IsParentDisabled && !IsDisabled);
                    }
                }
            }
        }

        /// <summary>
        /// Shares the gesture-enabling rule with IsParentDisabled. For example, parent disabled and
        /// self enabled gives every slot IsEnabled false; both enabled gives true. Gestures is
        /// null-checked because base setters can run before the constructor body has created the
        /// collection.
        /// </summary>
        public override bool IsDisabled {
            get {
                return base.IsDisabled;
            }
            set {
                var prevValue = IsDisabled;
                base.IsDisabled = value;
                if (ForceNotification || IsDisabled != prevValue)
                    NotifyPropertyChanged();

                if (Gestures != null) {
                    foreach (var gesture in Gestures) {
                        gesture.IsEnabled = (!IsParentDisabled && !IsDisabled);
                    }
                }
            }
        }

        /// <summary>
        /// Set to true by Copy, Parse and OldParse when a node is attached under another node.
        /// </summary>
        public bool IsParented {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsParented;
                }
                return value;
            }
            set {
                var prevValue = IsParented;
                lock (SyncObject) {
                    _IsParented = value;
                }
                if (ForceNotification || IsParented != prevValue)
                    NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Children are asked to refresh IsIndented as well as this node, since their indentation
        /// can depend on the parent's hidden state. Nothing else about IsIndented is visible in
        /// this class.
        /// </summary>
        public bool IsHidden {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsHidden;
                }
                return value;
            }
            set {
                var prevValue = IsHidden;
                lock (SyncObject) {
                    _IsHidden = value;
                }

                if (ForceNotification || IsHidden != prevValue) {
                    foreach (var child in Children) {
                        child.NotifyPropertyChanged("IsIndented");
                    }

                    NotifyPropertyChanged();
                    NotifyPropertyChanged("IsIndented");
                }
            }
        }

        /// <summary>
        /// An expand request on a node with no children is refused: the field is reset to false and
        /// a notification is raised.
        /// </summary>
        public bool IsExpanded {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsExpanded;
                }
                return value;
            }
            set {
                var prevValue = IsExpanded;
                lock (SyncObject) {
                    _IsExpanded = value;
                }
                // Trace: for a folder with zero children, setting true resets the field to false
                // and notifies. IsExpanded then equals prevValue (false), so the second
                // notification fires only under ForceNotification. This reset writes the field
                // outside the lock.
                if (_IsExpanded && Children.Count == 0) {
                    _IsExpanded = false;
                    NotifyPropertyChanged();
                }
                if (ForceNotification || IsExpanded != prevValue)
                    NotifyPropertyChanged();
                // Runs on every write, expanding or collapsing. If any direct child is among the
                // global selection, the whole selection is cleared and the transport controls
                // refreshed. The loop stops at the first match because the clear is global.
                if (Children.Count > 0) {
                    foreach (var child in Children) {
                        if (ConfigurationManager.SelectedItems.Contains(child)) {
                            ConfigurationManager.ClearSelections();
                            ConfigurationManager.UpdateTransportControls();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The setter is private, so selection changes only through Select, SelectAndEdit, Unselect
        /// and ClearSelections.
        /// </summary>
        public bool IsSelected {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsSelected;
                }
                return value;
            }
            private set {
                var prevValue = IsSelected;
                lock (SyncObject) {
                    _IsSelected = value;
                }
                if (ForceNotification || IsSelected != prevValue)
                    NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Has no backing field. This is why each slot setter and each SetXGesture method raises
        /// "IsConflicted" by name.
        /// </summary>
        public bool IsConflicted {
            get {
                return IsPrimaryConflicted ||
                    IsSecondaryConflicted ||
                    IsAlternateConflicted ||
                    IsSecondAlternateConflicted;
            }
        }

        /// <summary>
        /// The flag is stored on the slot-0 Gesture object, not in this class. The setter raises
        /// "IsConflicted" on every write, even when nothing changed. It is also written from
        /// OnGestureConflictedChanged.
        /// </summary>
        public bool IsPrimaryConflicted {
            get {
                var value = false;

                lock (SyncObject) {
                    value = PrimaryGesture.IsConflicted;
                }

                return value;
            }
            set {
                var prevValue = IsPrimaryConflicted;

                lock (SyncObject) {
                    PrimaryGesture.IsConflicted = value;
                }

                if (ForceNotification || IsPrimaryConflicted != prevValue)
                    NotifyPropertyChanged();

                NotifyPropertyChanged("IsConflicted");
            }
        }

        /// <summary>
        /// Same as the primary variant, but for slot 1.
        /// </summary>
        public bool IsSecondaryConflicted {
            get {
                var value = false;

                lock (SyncObject) {
                    value = SecondaryGesture.IsConflicted;
                }

                return value;
            }
            set {
                var prevValue = IsSecondaryConflicted;

                lock (SyncObject) {
                    SecondaryGesture.IsConflicted = value;
                }

                if (ForceNotification || IsSecondaryConflicted != prevValue)
                    NotifyPropertyChanged();

                NotifyPropertyChanged("IsConflicted");
            }
        }

        /// <summary>
        /// Same pattern, for slot 2.
        /// </summary>
        public bool IsAlternateConflicted {
            get {
                var value = false;

                lock (SyncObject) {
                    value = AlternateGesture.IsConflicted;
                }

                return value;
            }
            set {
                var prevValue = IsAlternateConflicted;

                lock (SyncObject) {
                    AlternateGesture.IsConflicted = value;
                }

                if (ForceNotification || IsAlternateConflicted != prevValue)
                    NotifyPropertyChanged();

                NotifyPropertyChanged("IsConflicted");
            }
        }

        /// <summary>
        /// Same pattern, for slot 3, the last of the four constructor-created slots.
        /// </summary>
        public bool IsSecondAlternateConflicted {
            get {
                var value = false;

                lock (SyncObject) {
                    value = SecondAlternateGesture.IsConflicted;
                }

                return value;
            }
            set {
                var prevValue = IsSecondAlternateConflicted;

                lock (SyncObject) {
                    SecondAlternateGesture.IsConflicted = value;
                }

                if (ForceNotification || IsSecondAlternateConflicted != prevValue)
                    NotifyPropertyChanged();

                NotifyPropertyChanged("IsConflicted");
            }
        }


        public bool IsAlternate {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsAlternate;
                }
                return value;
            }
            set {
                var prevValue = IsAlternate;
                lock (SyncObject) {
                    _IsAlternate = value;
                }
                if (ForceNotification || IsAlternate != prevValue)
                    NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true by the constructor, so new nodes start hit-testable.
        /// </summary>
        public bool IsHitTestVisible {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsHitTestVisible;
                }
                return value;
            }
            set {
                var prevValue = IsHitTestVisible;
                lock (SyncObject) {
                    _IsHitTestVisible = value;
                }
                if (ForceNotification || IsHitTestVisible != prevValue)
                    NotifyPropertyChanged();
            }
        }

        public bool IsTopDragVisible {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsTopDragVisible;
                }
                return value;
            }
            set {
                var prevValue = IsTopDragVisible;
                lock (SyncObject) {
                    _IsTopDragVisible = value;
                }

                if (ForceNotification || IsTopDragVisible != prevValue)
                    NotifyPropertyChanged();
            }
        }

        public bool IsBottomDragVisible {
            get {
                var value = false;
                lock (SyncObject) {
                    value = _IsBottomDragVisible;
                }
                return value;
            }
            set {
                var prevValue = IsBottomDragVisible;
                lock (SyncObject) {
                    _IsBottomDragVisible = value;
                }

                if (ForceNotification || IsBottomDragVisible != prevValue)
                    NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Execute sets this to the largest positive time code among the commands about to run.
        /// Time codes count as milliseconds, because Delay measures stopwatch ticks divided by
        /// ticks per millisecond.
        /// </summary>
        public double Playlength {
            get {
                var value = 0.0;
                lock (SyncObject) {
                    value = _Playlength;
                }
                return value;
            }
            set {
                var prevValue = Playlength;
                lock (SyncObject) {
                    _Playlength = value;
                }
                if (ForceNotification || Playlength != prevValue) {
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Advanced by Delay while the worker waits, so change notifications fire on the worker
        /// thread. The setter is private: only Execute, PlayExecutor and Delay move it.
        /// </summary>
        public double Playposition {
            get {
                var value = 0.0;
                lock (SyncObject) {
                    value = _Playposition;
                }
                return value;
            }
            private set {
                var prevValue = Playposition;
                lock (SyncObject) {
                    _Playposition = value;
                }
                if (ForceNotification || Playposition != prevValue) {
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Kept outside Gestures, so no Triggered handler is attached and it never starts playback
        /// itself. ResetPrimaryGesture copies it into slot 0, and GetObjectData saves it as a
        /// separate "default" element.
        /// </summary>
        public Gesture DefaultGesture { get; private set; }

        /// <summary>
        /// Slots are addressed by position: 0 primary, 1 secondary, 2 alternate, 3 second
        /// alternate. Each getter returns null when Gestures is null or too short, as it is after
        /// Delete.
        /// </summary>
        public Gesture PrimaryGesture {
            get {
                Gesture value = null;
                lock (SyncObject) {
                    if (Gestures != null && Gestures.Count > 0)
                        value = Gestures[0];
                }
                return value;
            }
        }

        public Gesture SecondaryGesture {
            get {
                Gesture value = null;
                lock (SyncObject) {
                    if (Gestures != null && Gestures.Count > 1)
                        value = Gestures[1];
                }
                return value;
            }
        }

        public Gesture AlternateGesture {
            get {
                Gesture value = null;
                lock (SyncObject) {
                    if (Gestures != null && Gestures.Count > 2)
                        value = Gestures[2];
                }
                return value;
            }
        }

        public Gesture SecondAlternateGesture {
            get {
                Gesture value = null;
                lock (SyncObject) {
                    if (Gestures != null && Gestures.Count > 3)
                        value = Gestures[3];
                }
                return value;
            }
        }

        public bool IgnoreFavoriteChange { get; set; }

        /// <summary>
        /// Saved as the "variables" element. ResetInterupt copies these into LocalVars at the start
        /// of every Play, so they act as starting values for each run.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> InitialVariables { get; internal set; } = new ObservableCollection<KeyValuePair<string, string>>();

        /// <summary>
        /// Passed by reference to ShortcutEntry.GetShortcut while commands are sent. The variables
        /// overload of Play merges caller values into it. Keys not in InitialVariables keep
        /// whatever value they had from earlier runs.
        /// </summary>
        public Dictionary<string, string> LocalVars = new Dictionary<string, string>();
        /// <summary>
        /// Holds one entry per client name. Only subscriptions created without ignoreFeedback are
        /// stored; Delete detaches and removes them.
        /// </summary>
        private List<Subscription> Subscriptions = new List<Subscription>();

        /// <summary>
        /// The constructor fills this with four empty keyboard slots. Parse can append more when a
        /// saved index is beyond the last slot.
        /// </summary>
        public ObservableCollection<Gesture> Gestures { get; internal set; }

        public ObservableCollection<MacroController> Children { get; private set; }

        /// <summary>
        /// Static, so it is shared across all instances and threads. Nothing in this class ever
        /// removes an identifier from it, including Delete.
        /// </summary>
        private static ObservableCollection<Guid> UniqueIdentifiers { get; set; } = new ObservableCollection<Guid>();

        #endregion

        #region Fields 

        public static readonly Guid SystemCommandIdentifier = new Guid("3f597eb0-bc99-4010-aefd-11cb8d333f33");
        public static readonly Guid SessionFolderIdentifier = new Guid("3f597eb0-bc99-419f-83e1-c5e4735c4e6f");
        private bool _AllowDrops;
        private bool _IsPaused;
        private bool _IsExpanded;
        private bool _IsPlaying;
        /// <summary>
        /// Set by Delete. When it is set, a playback worker that finishes afterwards skips
        /// UpdatePlayState, which reads all four gesture slots that Delete has just removed.
        /// </summary>
        private bool _IsDeleting;
        private bool _IsRecording;
        private bool _IsEditing;
        private bool _IsHidden;
        private bool _IsSelected;
        private bool _IsParented;
        private bool _IsAlternate;
        private bool _IsHitTestVisible;
        private bool _IsTopDragVisible;
        private bool _IsParentDisabled;
        private bool _IsBottomDragVisible;
        /// <summary>
        /// Set when a run ends on an interrupt command. ContinueFromLastInterupt runs only while
        /// this is true and clears it before executing the next segment.
        /// </summary>
        private bool _IsInterupted;
        /// <summary>
        /// True when a run has a single command. Delay then leaves Playposition alone.
        /// </summary>
        private bool IgnorePlaypositionUpdates;
        /// <summary>
        /// Index in Commands of the interrupt command where the last segment stopped. ResetInterupt
        /// sets it to 0, and ContinueFromLastInterupt sets it to -1 once no further interrupt is
        /// found.
        /// </summary>
        private int _LastInteruptIndex;
        private double _Playlength;
        private double _Playposition;
        /// <summary>
        /// Nesting depth of switcher_begin_changes and switcher_finish_and_send_changes markers
        /// seen while recording. It never goes below 0.
        /// </summary>
        private Int32 BatchChangeCount;
        /// <summary>
        /// Time from the outermost begin marker. While BatchChangeCount is above 0, every recorded
        /// command gets this time code.
        /// </summary>
        private Double LastRecordedTime;
        /// <summary>
        /// Stopwatch ticks per millisecond. For example, a 10,000,000 ticks-per-second timer gives
        /// (long)(10,000,000 / 1000.0) = 10,000.
        /// </summary>
        private Int64 Frequency;
        /// <summary>
        /// One stopwatch per instance, reset at the start of every Delay call. This holds as long
        /// as only one playback worker per macro is waiting at a time.
        /// </summary>
        private Stopwatch DelayTimer;
        private ShortcutRecorder Recorder;

        /// <summary>
        /// Read once per process when the type is first used. A setting counts as on when it equals
        /// "true" in any letter case; changes after startup are not seen.
        /// </summary>
        private static readonly bool _supportsExcel = FrameWork.Versions.CLR.Access.Setting("/features/macro_excel").Equals("true", StringComparison.OrdinalIgnoreCase);
        private static readonly bool _supportsMacroVars = FrameWork.Versions.CLR.Access.Setting("/features/macro_variables").Equals("true", StringComparison.OrdinalIgnoreCase);

        #endregion

        #region Constructors

        /// <summary>
        /// Gets its identifier from GenerateUniqueIdentifier, which has already registered it in
        /// UniqueIdentifiers before the other constructor runs.
        /// </summary>
        public MacroController () : this(GenerateUniqueIdentifier(), false) { }

        /// <summary>
        /// With forceID false, an identifier already in UniqueIdentifiers is replaced with a fresh
        /// one, so two loaded nodes with the same Guid end up distinct. With forceID true, the
        /// given Guid is kept even if another instance already uses it, and is registered if it is
        /// new.
        /// </summary>
        public MacroController (Guid identifier, bool forceID = false) : base(identifier) {
            TimeCreated = DateTime.Now.Ticks;

            if (!forceID) {
                if (UniqueIdentifiers.Contains(identifier))
                    SetIndentifier(GenerateUniqueIdentifier());
                else
                    UniqueIdentifiers.Add(identifier);
            } else {
                if (!UniqueIdentifiers.Contains(identifier))
                    UniqueIdentifiers.Add(identifier);

                SetIndentifier(identifier);
            }

            IsHitTestVisible = true;

            DelayTimer = new Stopwatch();
            // Computed once here; Delay divides ElapsedTicks by it to get milliseconds.
            Frequency = (long)(Stopwatch.Frequency / 1000.0);

            Children = new ObservableCollection<MacroController>();
            
            // The four slots are created in the fixed order that the Primary, Secondary, Alternate
            // and SecondAlternate getters index. Each slot is owned by this node.
            Gestures = new ObservableCollection<Gesture>();
            Gestures.Add(new Gesture(GestureType.Keyboard, String.Empty) { Owner = this });
            Gestures.Add(new Gesture(GestureType.Keyboard, String.Empty) { Owner = this });
            Gestures.Add(new Gesture(GestureType.Keyboard, String.Empty) { Owner = this });
            Gestures.Add(new Gesture(GestureType.Keyboard, String.Empty) { Owner = this });
            DefaultGesture = new Gesture(GestureType.Keyboard, String.Empty) { Owner = this };
            // Triggered starts playback and ConflictedChanged updates the per-slot conflict
            // properties. Delete unhooks both before removing the slots.
            foreach (var gesture in Gestures) {
                gesture.Triggered += OnGestureTriggered;
                gesture.ConflictedChanged += OnGestureConflictedChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Teardown order matters. The deleting flag is set before Stop so a worker that is still
        /// running skips its final state update. Stop clears the playing flags so the worker exits
        /// at its next check. Children are deleted recursively before the collections are cleared.
        /// After this call Gestures is empty, so the slot getters return null.
        /// </summary>
        public void Delete() {
            _IsDeleting = true;
            Stop();

            foreach (var child in Children) {
                child.Delete();
            }

            Commands.Clear();
            Children.Clear();

            ClearSelections();

            // Walks backwards so RemoveAt never shifts an element that has not yet been visited.
            for (int i = Gestures.Count - 1; i >= 0; i--) {
                Gestures[i].Triggered -= OnGestureTriggered;
                Gestures[i].ConflictedChanged -= OnGestureConflictedChanged;
                Gestures.RemoveAt(i);
            }

            for (int i = Subscriptions.Count - 1; i >= 0; i--) {
                Subscriptions[i].DetachFromShortcuts();
                Subscriptions.RemoveAt(i);
            }

            if (Recorder != null) {
                Recorder.ShortcutRecorded -= OnShortcutRecorded;
                Recorder.RemoveNotificationHandler();
            }

            Recorder = null;

            RemoveNotificationHandler();
        }

        /// <summary>
        /// A client that already has a subscription, matched by case-sensitive name, just has its
        /// info resent. Otherwise a CommandInfo is built for each command whose value is a %name%
        /// placeholder, keyed by command key; the first command wins on duplicate keys. With
        /// ignoreFeedback the info is sent but the subscription is neither attached nor stored, so
        /// later calls and Delete never see it.
        /// </summary>
        public void AddSubscription(string clientName, bool ignoreFeedback) {
            Subscription subscription;

            foreach (var sub in Subscriptions) {
                if (String.Compare(clientName, sub.ClientName, false) == 0) {
                    sub.SendInfo();
                    return;
                }
            }

            subscription = new Subscription(clientName);
            subscription.Name = Name;

            foreach (var command in Commands) {
                // Example: a value of "%level%" qualifies; "level" or "%level" does not.
                if (command.Value.StartsWith("%") && command.Value.EndsWith("%")) {
                    var type = "double";
                    var min = "0.0";
                    var max = "1.0";
                    var currentValue = "0.0";

                    var pair = Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(command.Key, true);

                    // The CLR type name loses its namespace, so System.Int32 becomes "Int32" and
                    // System.String becomes "String". The branches below compare against these
                    // short names.
                    type = pair.Properties.ShortcutType.Type.ToString().Replace("System.", "");

                    if (!subscription.Values.Keys.Contains(command.Key)) {
                        if (pair.GetState() != null)
                            currentValue = pair.GetState().ToString();

                        if (type != "String") {
                            if (pair.Minimum != null)
                                min = pair.Minimum.ToString();

                            if (pair.Maximum != null)
                                max = pair.Maximum.ToString();

                            // Integer types replace the floating-point defaults. For example, an
                            // Int32 pair with no minimum, maximum or state ends with Min "0", Max
                            // "1" and CurrentValue "0". A real minimum such as "5" is left as it
                            // is.
                            if (type == "Int32" || type == "Int64") {
                                if (min == "0.0")
                                    min = "0";

                                if (max == "1.0")
                                    max = "1";

                                if (currentValue == "0.0")
                                    currentValue = "0";
                            }
                            
                        } else {
                            // A string command with no state reports an empty current value rather
                            // than the numeric default.
                            if (currentValue == "0.0")
                                currentValue = string.Empty;
                        }

                        subscription.Values.Add(command.Key, new CommandInfo() {
                            Type = type,
                            Min = min,
                            Max = max,
                            CurrentValue = currentValue
                        });
                    }
                }
            }

            subscription.SendInfo();

            // When no placeholder produced info, only the first command's shortcut is attached;
            // otherwise AttachToShortcuts is used.
            if(!ignoreFeedback) {
                if (subscription.Values.Count == 0 && Commands.Count > 0)
                    subscription.AttachToShortcut(Commands[0].Key);
                else
                    subscription.AttachToShortcuts();

                Subscriptions.Add(subscription);
            }
        }

        /// <summary>
        /// Recurses through the whole subtree, writing IsSelected only where it is set.
        /// </summary>
        public void ClearSelections() {
            if (IsSelected)
                IsSelected = false;

            foreach (var child in Children) {
                child.ClearSelections();
            }
        }

        /// <summary>
        /// Rejected while playing, recording or disabled, including through the parent.
        /// ResetInterupt restarts interrupt tracking at 0 and reloads the initial variables. If no
        /// commands are collected, play state is not touched.
        /// </summary>
        public void Play (string sender, bool isLogged = true) {
            if (IsPlaying || IsRecording || IsDisabled || IsParentDisabled)
                return;

            ResetInterupt();
            var shortcuts = new List<ShortcutEntry>();
            lock (SyncObject) {
                foreach (var command in Commands) {
                    // The first interrupt command ends the segment and is included even when
                    // disabled. Its index is remembered for ContinueFromLastInterupt. Other
                    // disabled commands are skipped.
                    if (command.IsInterupt) {
                        shortcuts.Add(command);
                        _LastInteruptIndex = Commands.IndexOf(command);
                        break;
                    } else
                    if (command.IsEnabled)
                        shortcuts.Add(command);
                }
            }
            // Execute repeats the playing and recording guard and then switches between the timed
            // and snapshot paths.
            if (shortcuts.Count > 0)
                Execute(sender, shortcuts, isLogged);
        }

        /// <summary>
        /// Runs the macro with placeholder replacements and extra variables applied to copies of
        /// the commands, so the stored commands are never changed. Without any replacements or
        /// variables it falls back to the plain Play overload.
        /// </summary>
        public void Play (string sender, List<ShortcutArg> entries, List<KeyValuePair<string, string>> localVars, bool isLogged = true) {
            if (IsPlaying || IsRecording || IsDisabled || IsParentDisabled)
                return;

            ResetInterupt();
            // When the macro-variables feature is off, caller variables are dropped entirely. A
            // call that only carries variables then becomes a plain Play.
            if (!_supportsMacroVars)
                localVars = null;
            if ((entries == null || entries.Count == 0) && (localVars == null || localVars.Count == 0)) {
                Play(sender, true);
            } else {
                var shortcuts = new List<ShortcutEntry>();

                // Caller variables are merged after ResetInterupt has loaded the initial values,
                // so a caller value wins over an initial value with the same key.
                lock (SyncObject) {
                    if (_supportsMacroVars && localVars != null)
                    {
                        foreach (var entry in localVars)
                          LocalVars[entry.Key] = entry.Value;
                    }

                    // Unlike the plain overload, a disabled command is skipped here even when it
                    // is an interrupt. An enabled interrupt ends the segment after being added.
                    foreach (var command in Commands) {
                        if (!command.IsEnabled) continue;

                        var timeCode = command.TimeCode;
                        var key = command.Key;
                        var value = command.Value;

                        // Only TimeCode, Key, Value and the argument pairs are carried into the
                        // new entry. Later replacements therefore touch only these copies.
                        var newCommand = new ShortcutEntry() {
                            TimeCode = timeCode,
                            Key = key,
                            Value = value
                        };

                        foreach (var ce in command.EntryCollection) {
                            newCommand.EntryCollection.Add(new ShortcutArg() {
                                Key = ce.Key,
                                Value = ce.Value
                            });
                        }

                        shortcuts.Add(newCommand);

                        if (command.IsInterupt) {
                            _LastInteruptIndex = Commands.IndexOf(command);
                            break;
                        }
                    }
                }

                // Every replacement is tried against every copied command's value and each of its
                // argument values. Matching is case-insensitive on the whole string.
                if (shortcuts.Count > 0 && entries != null && entries.Count > 0) {
                    var key = string.Empty;

                    foreach (var replacement in entries) {
                        for (int i = 0; i < shortcuts.Count; i++) {
                            key = replacement.Key;

                            // A key with no leading or trailing % is wrapped. For example, "gain"
                            // becomes "%gain%", so a command value of "%GAIN%" is replaced with
                            // the replacement value. A key such as "%gain" already starts with %,
                            // so it is used as it is.
                            if (!key.StartsWith("%") && !key.EndsWith("%")) {
                                key.Replace("%", "");
                                key = string.Format("%{0}%", replacement.Key);

                            }
                            if (!string.IsNullOrEmpty(shortcuts[i].Value) && String.Compare(shortcuts[i].Value, key, true) == 0) {
                                shortcuts[i].Value = replacement.Value;
                            }

                            for (int j = 0; j < shortcuts[i].EntryCollection.Count; j++) {
                                if (String.Compare(shortcuts[i].EntryCollection[j].Value, key, true) == 0) {
                                    shortcuts[i].EntryCollection[j].Value = replacement.Value;
                                }
                            }
                        }
                    }
                }
                if (shortcuts.Count > 0)
                    Execute(sender, shortcuts, isLogged);
            }
        }

        /// <summary>
        /// Stopping play clears the playing and paused flags; the playback task notices this at its
        /// next check and exits on its own.
        /// </summary>
        public void Stop() {
            if (IsPlaying)
                UpdatePlayState(false);

            // Cleared even when nothing is playing. This lets a worker stuck in Delay's pause
            // loop, which waits while both playing and paused, leave that loop.
            IsPaused = false;

            // Recording teardown undoes each hookup made in Record: the RecordShortcut handler,
            // the insert_pause_into_macro shortcut, the ShortcutRecorded handler and the
            // recorder's notification handler.
            if (IsRecording) {
                UpdateRecordingState(false);

                if (Recorder != null) {
                    Recorder.Stop();
                    Shortcuts.Shortcuts.GetShortcuts().RecordShortcut -= Recorder.OnRecordShortcut;
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut("insert_pause_into_macro", Recorder.OnInsertPause);
                    Recorder.ShortcutRecorded -= OnShortcutRecorded;
                    Recorder.RemoveNotificationHandler();
                }
                Recorder = null;
            }
        }

        /// <summary>
        /// Has no effect unless playing or recording. During playback, Delay sees the flag within
        /// one sleep interval and freezes its stopwatch.
        /// </summary>
        public void Pause() {
            if (!IsPlaying && !IsRecording)
                return;

            IsPaused = true;
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads as IsPlaying || (IsRecording &amp;&amp;
        /// IsPaused). During playback the flag is therefore cleared without checking whether it was
        /// set.
        /// </summary>
        public void Resume() {
            if(IsPlaying || IsRecording && IsPaused)
                IsPaused = false;
        }

        public void Record(bool append = false) {
            // Reads the raw fields, not the locked properties. A paused macro cannot start
            // recording until it is stopped or resumed.
            if (_IsPlaying || _IsRecording || _IsPaused || IsReadOnly || IsDisabled || IsParentDisabled)
                return;

            // Unlike the static feature flags, this setting is read on every call and compared
            // case-sensitively against "true".
            if (!FrameWork.Versions.CLR.Access.Setting("/features/enable_macros").Equals("true"))
                return;

            // A fresh recording clears the commands and restarts time from 0. Append keeps both
            // the commands and LastRecordedTime.
            if (!append)
                Commands.Clear();

            IsEditing = false;

            BatchChangeCount = 0;
            if (!append)
                LastRecordedTime = 0L;

            // The recorder's handlers are attached before Record starts it, so no shortcut
            // reported at start is missed. The recording state is published last.
            Recorder = new ShortcutRecorder();
            Shortcuts.Shortcuts.GetShortcuts().RecordShortcut += Recorder.OnRecordShortcut;
            Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut("insert_pause_into_macro", Recorder.OnInsertPause);
            Recorder.ShortcutRecorded += OnShortcutRecorded;
            Recorder.Record();
            UpdateRecordingState(true);

        }

        public void Hide() {
            IsHidden = false;
            Unselect();
        }

        public void Show() {
            IsHidden = true;
        }

        public void Select() {
            IsSelected = true;
        }

        public void SelectAndEdit() {
            IsSelected = true;
            IsEditing = true;
        }

        /// <summary>
        /// The focused element is made temporarily non-focusable while focus is cleared and its
        /// mouse capture released. It therefore loses both before editing and selection are turned
        /// off, and its Focusable flag is restored afterwards.
        /// </summary>
        public void Unselect() {
            var temp = Keyboard.FocusedElement;
            if (temp != null) {
                temp.Focusable = false;

                Keyboard.Focus(null);
                temp.ReleaseMouseCapture();
                temp.Focusable = true;
            }
            IsEditing = false;
            IsSelected = false;
        }

        /// <summary>
        /// Plain macros never expand. For folders, the IsExpanded setter still refuses when there
        /// are no children.
        /// </summary>
        public void Expand() {
            if (Type != ElementType.Macro)
                IsExpanded = true;
        }

        /// <summary>
        /// Writes the field directly, bypassing the lock, the empty-children reset and the
        /// selection clearing done by the IsExpanded setter.
        /// </summary>
        public void ForceExpand() {
            if (Type != ElementType.Macro) {
                _IsExpanded = true;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Resumes after the interrupt command at _LastInteruptIndex, up to and including the next
        /// interrupt. Trace with [A, I1, B, I2, C]: Play sends A and I1, with index 1; the first
        /// call sends B and I2, with index 3; the next call sends C. The index is then unchanged at
        /// 3, so it becomes -1.
        /// </summary>
        public void ContinueFromLastInterupt(string sender) {
            if (!_IsInterupted)
                return;
            var endBreak = _LastInteruptIndex;
            var shortcuts = new List<ShortcutEntry>();
            lock (SyncObject) {
                for (int i = _LastInteruptIndex + 1; i < Commands.Count; i++) {
                    var command = Commands[i];
                    if (command.IsInterupt) {
                        shortcuts.Add(command);
                        _LastInteruptIndex = i;
                        break;
                    } else
                    if (command.IsEnabled)
                        shortcuts.Add(command);
                }
            }
            // The index did not move, so no further interrupt was found. -1 makes a later
            // continuation start from the first command.
            if (endBreak == _LastInteruptIndex)
                _LastInteruptIndex = -1;
            // Cleared before Execute. PlayExecutor or Playsnapshot set it again only if the new
            // segment contains an interrupt.
            _IsInterupted = false;
            if (shortcuts.Count > 0) {
                Execute(sender, shortcuts);
            }
        }
        /// <summary>
        /// Called at the start of every Play. Initial variables overwrite matching keys in
        /// LocalVars; other keys keep values from previous runs.
        /// </summary>
        public void ResetInterupt() {
            _IsInterupted = false;
            _LastInteruptIndex = 0;
            foreach (var v in InitialVariables)
                LocalVars[v.Key] = v.Value;
        }

        public void Collapse() {
            IsExpanded = false;
        }

        /// <summary>
        /// Matching uses a case-sensitive substring test on Name. Every descendant is filtered with
        /// the same string, whatever the parent's result, and an empty or null filter shows the
        /// whole subtree.
        /// </summary>
        public void Filter(string filterString) {
            if (!String.IsNullOrEmpty(filterString)) {
                if (!Name.Contains(filterString))
                    Hide();
                else
                    Show();
            } else
                Show();

            foreach (var macroController in Children) {
                macroController.Filter(filterString);
            }
        }

        /// <summary>
        /// All Reset and Set methods copy Type and Value into the existing slot objects. The
        /// Gesture instances in Gestures, and the handlers attached to them, stay the same.
        /// </summary>
        public void ResetPrimaryGesture() {
            SetPrimaryGesture(DefaultGesture);
        }

        public void ResetSecondaryGesture() {
            SetSecondaryGesture(new Gesture(GestureType.Keyboard, string.Empty));
        }

        public void ResetAlternateGesture() {
            SetAlternateGesture(new Gesture(GestureType.Keyboard, string.Empty));
        }

        public void ResetSecondAlternateGesture() {
            SetSecondAlternateGesture(new Gesture(GestureType.Keyboard, string.Empty));
        }

        /// <summary>
        /// Only the type and value are taken; the argument's Owner and other state are not.
        /// </summary>
        public void SetDefaultGesture(Gesture gesture) {
            DefaultGesture.SetGesture(gesture.Type, gesture.Value);
        }

        /// <summary>
        /// Also raises GestureString, because that text is derived from slot 0.
        /// </summary>
        public void SetPrimaryGesture(Gesture gesture) {
            PrimaryGesture.SetGesture(gesture.Type, gesture.Value);
            NotifyPropertyChanged("GestureString");
            NotifyPropertyChanged("IsConflicted");
        }

        public void SetSecondaryGesture(Gesture gesture) {
            SecondaryGesture.SetGesture(gesture.Type, gesture.Value);
            NotifyPropertyChanged("IsConflicted");
        }

        public void SetAlternateGesture(Gesture gesture) {
            AlternateGesture.SetGesture(gesture.Type, gesture.Value);
            NotifyPropertyChanged("IsConflicted");
        }

        public void SetSecondAlternateGesture(Gesture gesture) {
            SecondAlternateGesture.SetGesture(gesture.Type, gesture.Value);
            NotifyPropertyChanged("IsConflicted");
        }

        /// <summary>
        /// The copy gets a new unique identifier and empty gesture slots; Clone fills those in.
        /// Commands are added as they are, without building new entries.
        /// </summary>
        public MacroController Copy () {
            var result = new MacroController();

            // Any non-macro type, including SessionFolder and SystemFolder, becomes a plain Folder
            // in the copy.
            if (Type != ElementType.Macro)
                result.Type = ElementType.Folder;
            else
                result.Type = ElementType.Macro;

            result.Name = Name;
            result.Alias = Alias;
            result.IsReadOnly = IsReadOnly;
            result.IsDisabled = IsDisabled;
            result.IsFavorite = IsFavorite;
            result.IsLooped = IsLooped;
            result.Playspeed = Playspeed;

            foreach (var command in Commands) {
                result.Commands.Add(command);
            }

            // Children are copied recursively in the same order and marked as parented. Clone
            // relies on that order when it matches source and target children by index.
            foreach (var macro in this.Children) {
                var childMacro = macro.Copy();
                childMacro.IsParented = true;
                result.Children.Add(childMacro);
            }

            return result;

        }

        /// <summary>
        /// With keepGuid, the source's identifier is assigned after Copy. The fresh Guid that Copy
        /// registered stays in UniqueIdentifiers.
        /// </summary>
        public MacroController Clone (bool keepGuid = false) {
            MacroController result;

            result = Copy();

            if (keepGuid)
                result.Identifier = Identifier;

            if (result.Type == ElementType.Macro) {
                result.SetPrimaryGesture(new Gesture(PrimaryGesture.Type, PrimaryGesture.Value));
                result.SetSecondaryGesture(new Gesture(SecondaryGesture.Type, SecondaryGesture.Value));
                result.SetAlternateGesture(new Gesture(AlternateGesture.Type, AlternateGesture.Value));
                result.SetSecondAlternateGesture(new Gesture(SecondAlternateGesture.Type, SecondAlternateGesture.Value));
            } else {
                // For a folder, the direct children's four slots are copied by matching index. The
                // folder's own slots stay empty.
                for (int i = 0; i < result.Children.Count; i++) {
                    var source = Children[i];
                    var target = result.Children[i];
                    target.SetPrimaryGesture(new Gesture(source.PrimaryGesture.Type, source.PrimaryGesture.Value));
                    target.SetSecondaryGesture(new Gesture(source.SecondaryGesture.Type, source.SecondaryGesture.Value));
                    target.SetAlternateGesture(new Gesture(source.AlternateGesture.Type, source.AlternateGesture.Value));
                    target.SetSecondAlternateGesture(new Gesture(source.SecondAlternateGesture.Type, source.SecondAlternateGesture.Value));
                }
            }

            return result;
        }

        /// <summary>
        /// Depth-first, checking this node before its children in order. Returns the first match,
        /// or null when none is found.
        /// </summary>
        public MacroController Find(Guid identifier) {
            MacroController result = null;

            if (Identifier == identifier)
                return this;

            foreach (MacroController child in Children) {
                result = child.Find(identifier);

                if (result != null)
                    return result;
            }

            return result;
        }

        /// <summary>
        /// Produces the XML that Parse reads back. The output is an Element with type, name, alias
        /// and identifier attributes, then variables, Properties, Commands and ChildElements in
        /// that order. Each of the last three is added only when it has content.
        /// </summary>
        public XElement GetObjectData () {
            var result = new XElement("Element",
                new XAttribute("type", Enum.GetName(typeof(ElementType), Type)),
                new XAttribute("name", Name),
                new XAttribute("alias", Alias ?? String.Empty),
                new XAttribute("identifier", Identifier.ToString()));

            if (IsReadOnly)
                result.Add(new XAttribute("readonly", "true"));

            // The containers are built first and attached only at the end, so empty ones can be
            // left out.
            var cElement = new XElement("Commands");
            var pElement = new XElement("Properties");
            var ceElement = new XElement("ChildElements");

            // commands
            foreach (ShortcutEntry command in Commands) {
                cElement.Add(command.GetObjectData());
            }

            // property 
            if (!Double.IsNaN(Playspeed)) {
                // -1 is written as "snapshot"; any other speed as a number followed by %, which
                // Parse strips before parsing.
                if (Playspeed == -1)
                    pElement.Add(new XAttribute("playspeed", "snapshot"));
                else
                    pElement.Add(new XAttribute("playspeed", String.Format("{0:0.#0}%", Playspeed)));

                if (IsDisabled)
                    pElement.Add(new XAttribute("isdisabled", "true"));

                if (IsAddOn)
                    pElement.Add(new XAttribute("isaddon", "true"));

                if (IsFavorite)
                    pElement.Add(new XAttribute("isfavorite", "true"));

                if (IsLooped)
                    pElement.Add(new XAttribute("islooped", "true"));


                // Only non-empty gestures are written, so Parse leaves the matching slots empty.
                // The slot position is saved as "index" so Parse can put each gesture back in the
                // same slot.
                if(!string.IsNullOrEmpty(DefaultGesture.Value))
                    pElement.Add(new XElement("default",
                        new XAttribute("type", Enum.GetName(typeof(GestureType), DefaultGesture.Type)),
                        new XAttribute("value", DefaultGesture.Value)));

                foreach (Gesture gesture in Gestures) {
                    if (!string.IsNullOrEmpty(gesture.Value))
                        pElement.Add(new XElement("gesture",
                            new XAttribute("type", Enum.GetName(typeof(GestureType), gesture.Type)),
                            new XAttribute("value", gesture.Value),
                            new XAttribute("index", Gestures.IndexOf(gesture))));
                }
            } else {
                // A NaN Playspeed takes this branch. It writes isdisabled as "true" or "false" and
                // omits playspeed, so Parse skips favorite, loop and gesture reading for this
                // node.
                pElement.Add(new XAttribute("isdisabled", IsDisabled.ToString().ToLower()));
                
                if (IsAddOn)
                    pElement.Add(new XAttribute("isaddon", "true"));
            }

            // Each pair is written as a variable with name and value. Parse rebuilds
            // InitialVariables from these.
            if (InitialVariables.Count > 0) {
                var varsNode = new XElement("variables");
                foreach (var v in InitialVariables) {
                    varsNode.Add(new XElement("variable", new XAttribute("name", v.Key), new XAttribute("value", v.Value)));
                }
                result.Add(varsNode);
            }

            // subelements
            foreach (MacroController macroController in Children) {
                ceElement.Add(macroController.GetObjectData());
            }

            // The Properties element is written even when only one attribute is set.
            if (pElement.HasAttributes || pElement.HasElements)
                result.Add(pElement);

            if (cElement.HasAttributes || cElement.HasElements)
                result.Add(cElement);

            if (ceElement.HasAttributes || ceElement.HasElements)
                result.Add(ceElement);

            return result;
        }

        /// <summary>
        /// Heap-sorts a copy of the children by name, case-insensitively, placing later-created
        /// nodes after earlier ones when names tie. It then moves items in the observable
        /// collection into that order, and recurses into every child.
        /// </summary>
        public void SortChildren() {
            if (Children.Count > 0) {
                int x = Children.Count;
                MacroController clone = null;
                List<MacroController> controllers = new List<MacroController>(Children);
                // Builds a max-heap by sifting down every parent node, from the last parent to the
                // root.
                for (int i = (x - 1) / 2; i >= 0; i--) {
                    HeapSortChildren(controllers, x, i);
                }

                // Each pass swaps the largest remaining item to the end, shrinks the heap and
                // restores it from the root. The list ends up in ascending order.
                for (int i = (controllers.Count - 1); i > 0; i--) {
                    MacroController temp = controllers[i];
                    controllers[i] = controllers[0];
                    controllers[0] = temp;
                    x--;

                    HeapSortChildren(controllers, x, 0);
                }

                // Placing targets from the last position backwards keeps the positions above i
                // already final, so the item for position i is found at or below i. RemoveAt then
                // Insert moves it into place without disturbing the finished tail. Here b always
                // equals i.
                for (int i = controllers.Count - 1; i >= 0; i--) {
                    clone = controllers[i];
                    int a = Children.IndexOf(clone);
                    int b = controllers.IndexOf(clone);

                    if (a != b) {
                        // Set before the removal so the base class's remove handling is skipped
                        // for what is only a move.
                        clone.IgnoreRemoveHandlers = true;

                        Children.RemoveAt(a);
                        Children.Insert(b, clone);
                    }
                    clone.SortChildren();
                }

            }
        }

        /// <summary>
        /// Returns null unless name, type and identifier attributes exist. Any exception while
        /// reading this node also makes it null. A nested call that fails drops only that child,
        /// because its null result is skipped when children are attached.
        /// </summary>
        public static MacroController Parse (XElement element, bool forceID = false) {
            MacroController result = null;
            if (element == null) return result;
            if (!element.HasAttribute("name") ||
                    !element.HasAttribute("type") ||
                    !element.HasAttribute("identifier")) return result;

            try {
                var etype = ElementType.Macro;
                var nodeName = element.Attribute("name")?.Value;
                var alias = element.Attribute("alias")?.Value;
                var commands = element.Element("Commands");
                var props = element.Element("Properties");
                var childElements = element.Elements("ChildElements");
                var varsElement = element.Element("variables");
                // Types are lowered before matching, so "Folder" and "folder" both map to Folder.
                // Any other value, including "macro", stays a Macro.
                var type = element.Attribute("type")?.Value.ToLower();

                Guid.TryParse(element.Attribute("identifier")?.Value, out Guid identifier);

                Boolean.TryParse(element.Attribute("readonly")?.Value, out bool isReadonly);

                if (type == "folder") {
                    etype = ElementType.Folder;
                } else if (type == "sessionfolder") {
                    etype = ElementType.SessionFolder;
                } else if (type == "systemfolder") {
                    etype = ElementType.SystemFolder;
                }

                // Built through the deduplicating constructor, so a reused Guid is replaced unless
                // forceID is set.
                result = new MacroController(identifier, forceID) {
                    Name = nodeName,
                    Alias = alias,
                    IsReadOnly = isReadonly,
                    Type = etype
                };

                // ElementType child nodes
                if (commands != null && commands.HasElements) {
                    // Only lower-case "command" elements with a key attribute are read. A time or
                    // selected value that does not parse throws, which makes the whole node null.
                    foreach (var command in commands.Elements("command")) {
                        if (command.HasAttribute("key")) {
                            var entry = new ShortcutEntry();
                            entry.Key = command.Attribute("key")?.Value;

                            if (command.HasAttribute("time"))
                                entry.TimeCode = double.Parse(command.Attribute("time")?.Value);

                            if (command.HasAttribute("selected"))
                                entry.IsSelected = Boolean.Parse(command.Attribute("selected")?.Value);

                            if (_supportsExcel) {
                                if (command.HasAttribute("is_abs_time")) {
                                    Boolean.TryParse(command.Attribute("is_abs_time")?.Value, out bool time);
                                    entry.IsAbsTime = time;
                                }

                                if (command.HasAttribute("abs_time")) {
                                    // NoCurrentDateDefault gives a time-only string the date
                                    // 1/1/0001. PlayExecutor spots year 1 and moves that time onto
                                    // today's date.
                                    if (DateTime.TryParse(command.Attribute("abs_time")?.Value, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime time)) {
                                        entry.AbsDateTime = time;
                                    }
                                }

                                if (command.HasAttribute("is_rel_time")) {
                                    Boolean.TryParse(command.Attribute("is_rel_time")?.Value, out bool time);
                                    entry.IsRelativeTimeSpan = time;
                                }

                                if (command.HasAttribute("rel_time")) {
                                    if (TimeSpan.TryParse(command.Attribute("rel_time")?.Value, out TimeSpan time)) {
                                        entry.RelativeTimeSpan = time;
                                    }
                                }
                            }
                            if (command.HasAttribute("value"))
                                entry.Value = command.Attribute("value")?.Value;

                            if (command.HasElements) {
                                foreach (var entryElement in command.Elements("entry")) {
                                    if (entryElement != null && entryElement.HasAttribute("key")) {
                                        var arg = new ShortcutArg();
                                        arg.Key = entryElement.Attribute("key")?.Value;
                                        if (entryElement.HasAttribute("value"))
                                            arg.Value = entryElement.Attribute("value")?.Value;

                                        entry.EntryCollection.Add(arg);
                                    }
                                }
                            }

                            result.Commands.Add(entry);
                        }
                    }

                }

                if (props != null  && props.HasAttributes) {
                    if (props.HasAttribute("playspeed")) {
                        // Favorite, loop, default and gesture data are read only inside this
                        // block, matching GetObjectData, which writes them only together with
                        // playspeed.
                        var playspeed = props.Attribute("playspeed")?.Value.Replace("%", "");

                        if (playspeed == "snapshot")
                            result.Playspeed = -1.0;
                        else
                            result.Playspeed = double.Parse(playspeed.Replace("%", ""));


                        // Boolean.Parse throws on anything other than true or false in any case,
                        // which discards the whole node.
                        if (props.HasAttribute("isfavorite"))
                            result.IsFavorite = Boolean.Parse(props.Attribute("isfavorite")?.Value);

                        if (props.HasAttribute("islooped"))
                            result.IsLooped = Boolean.Parse(props.Attribute("islooped")?.Value);

                        var defaultGestureNode = props.Element("default");
                        var gestureNode = props.Elements("gesture");

                        // The default gesture is applied only when its type names a GestureType
                        // member, matched case-insensitively.
                        if (defaultGestureNode != null && defaultGestureNode.HasAttributes) {
                            var defaultType = defaultGestureNode.Attribute("type")?.Value;
                            if (Enum.TryParse(defaultType, true, out GestureType gType)) {
                                var value = defaultGestureNode.Attribute("value")?.Value;
                                var gesture = new Gesture(gType, value) {
                                    Owner = result
                                };
                                result.SetDefaultGesture(gesture);
                            }
                        }

                        // This variable is never read; the slot is chosen by each gesture's saved
                        // index attribute.
                        int current = 0;
                        if (gestureNode != null) {
                            foreach (var gesture in gestureNode) {
                                if (gesture != null) {
                                    if (!gesture.HasAttribute("type") ||
                                        !gesture.HasAttribute("value") ||
                                        !gesture.HasAttribute("index")) {
                                        // A gesture missing any of its three attributes is
                                        // reported once as a format error and skipped. Parsing
                                        // continues.
                                        NotificationSystem.Instance.AddMessage("Macro File Format Error", PriorityLevel.Medium);
                                    } else {
                                        var attributeType = gesture.Attribute("type")?.Value;
                                        var attributeValue = gesture.Attribute("value")?.Value;

                                        // A gesture with an empty type or value is skipped without
                                        // a message, matching GetObjectData, which writes only
                                        // non-empty gestures.
                                        if (!string.IsNullOrEmpty(attributeType) && !string.IsNullOrEmpty(attributeValue)) { 
                                            var gestureValue = gesture.Attribute("value")?.Value;

                                            if (Enum.TryParse(attributeType, true, out GestureType gestureType)) {
                                                var newGesture = new Gesture(gestureType, gestureValue) {
                                                    Owner = result
                                                };

                                                // If the saved index is not below the slot count,
                                                // the gesture is appended as an extra slot.
                                                // Otherwise the gesture fills the slot named by
                                                // its index.
                                                if (int.TryParse(gesture.Attribute("index").Value, out int index)) {
                                                    
                                                    if (result.Gestures.Count <= index) {
                                                        result.Gestures.Add(newGesture);
                                                        newGesture.ConflictedChanged += result.OnGestureConflictedChanged;
                                                    } else {
                                                        result.Gestures[index].SetGesture(newGesture.Type, newGesture.Value);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Read regardless of playspeed. bool.Parse throws on an invalid value, which
                    // makes the whole node null.
                    if (props.HasAttribute("isdisabled"))
                        result.IsDisabled = bool.Parse(props.Attribute("isdisabled").Value);

                    if (props.HasAttribute("isaddon")) {
                        bool value = false;
                        if (Boolean.TryParse(props.Attribute("isaddon").Value, out value))
                            result.IsAddOn = value;
                    }
                }

                // Variables with a blank name are skipped, and a missing or empty value becomes an
                // empty string. Duplicate names are all kept, so the last one wins when
                // ResetInterupt loads them.
                if (varsElement != null && varsElement.HasElements) {
                    foreach (var v in varsElement.Elements("variable")) {
                        var nameNode = v.Attribute("name");
                        var valueNode = v.Attribute("value");
                        if (nameNode != null && !string.IsNullOrWhiteSpace(nameNode.Value))
                        {
                            var initialValue = string.Empty;
                            if (valueNode != null && !string.IsNullOrEmpty(valueNode.Value))
                                initialValue = valueNode.Value;
                            result.InitialVariables.Add(new KeyValuePair<string, string>(nameNode.Value, initialValue));
                        }
                    }
                }

                // Only non-macro nodes keep children. Properties are parsed first, so each child
                // inherits this node's final disabled state as IsParentDisabled.
                if (childElements != null && childElements.Count() > 0 && result.Type != ElementType.Macro) {
                    foreach (var childElement in childElements) {
                        var trueChildElements = childElement.Elements("Element");
                        if (trueChildElements != null && trueChildElements.Count() > 0) {
                            foreach (var el in trueChildElements) {
                                var controller = Parse(el, forceID);
                                if (controller != null) {
                                    controller.IsParented = true;
                                    // Copies the parent's state at load time; later changes to the
                                    // parent's IsDisabled are not pushed down by this class.
                                    controller.IsParentDisabled = result.IsDisabled;
                                    result.Children.Add(controller);
                                }
                            }
                        }
                    }
                }
            } catch {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Reads the older layout, where per-user settings sit in User nodes under Properties and
        /// commands are capitalized "Command" elements. A failure outside a single command returns
        /// null for this node.
        /// </summary>
        public static MacroController OldParse (XElement element) {
            MacroController result = null;

            if (element != null) {
                try {
                    var etype = ElementType.Macro;
                    var nodeName = element.Attribute("name")?.Value;
                    var type = element.Attribute("type")?.Value;
                    var guid = element.Attribute("identifier")?.Value;

                    if (!String.IsNullOrEmpty(type)) {
                        // Matching is exact and case-sensitive, and "sessionfolder" is not
                        // handled. An unknown or missing type leaves the node as a Macro.
                        switch (type) {
                            case "macro": etype = ElementType.Macro; break;
                            case "folder": etype = ElementType.Folder; break;
                            case "systemfolder": etype = ElementType.SystemFolder; break;
                        }
                    }

                    Guid.TryParse(guid, out Guid identifier);

                    result = new MacroController(identifier) {
                        Name = nodeName,
                        Type = etype
                    };

                    var props = element.Element("Properties");
                    var commands = element.Element("Commands");
                    var childElements = element.Element("ChildElements");

                    // properties
                    if (props != null) {
                        // Per-user and default-key data are read only when Properties has a
                        // readonly attribute and child elements.
                        if (props.HasAttribute("readonly") && props.HasElements) {
                            var userNodes = props.Elements("User");
                            var owner = props.Attribute("owner")?.Value;
                            var macroReadOnly = props.Attribute("readonly")?.Value;
                            var defaultMacroKey = props.Attribute("default")?.Value;

                            if (!String.IsNullOrEmpty(macroReadOnly))
                                result.IsReadOnly = bool.Parse(macroReadOnly);

                            if (!string.IsNullOrEmpty(defaultMacroKey))
                                result.SetDefaultGesture(new Gesture(GestureType.Keyboard, defaultMacroKey));

                            // Only the User node whose name equals the owner attribute, ignoring
                            // case, applies. Its values are taken for disabled, shortcut, surface
                            // key, playspeed, loop and favorite.
                            foreach (var userNode in userNodes) {
                                var userNodeName = userNode.Attribute("name")?.Value;
                                if (!String.IsNullOrEmpty(userNodeName) && String.Compare(userNodeName, owner, StringComparison.OrdinalIgnoreCase) == 0) {
                                    var userNodeDisabled = userNode.Attribute("disabled")?.Value;

                                    if (!String.IsNullOrEmpty(userNodeDisabled))
                                        result.IsDisabled = Boolean.Parse(userNodeDisabled);

                                    if (result.Type == ElementType.Macro) {
                                        var userNodeShortcut = userNode.Attribute("shortcut")?.Value;

                                        if (!String.IsNullOrEmpty(userNodeShortcut))
                                            result.SetPrimaryGesture(new Gesture(GestureType.Keyboard, userNodeShortcut));

                                        // Set after the keyboard shortcut, so when both exist the
                                        // surface key ends up in the primary slot.
                                        var surfaceKey = userNode.Attribute("surfacekey")?.Value;
                                        if (!String.IsNullOrEmpty(surfaceKey))
                                            result.SetPrimaryGesture(new Gesture(GestureType.Surface, surfaceKey));

                                        var playspeed = userNode.Attribute("playspeed")?.Value;

                                        // A missing playspeed becomes 100, full speed for Delay's
                                        // scaling. "snapshot" becomes -1, which makes Execute send
                                        // everything at once.
                                        if (!String.IsNullOrEmpty(playspeed)) {
                                            if (playspeed == "snapshot")
                                                result.Playspeed = -1.0;
                                            else
                                                result.Playspeed = double.Parse(playspeed.Replace("%", ""));
                                        } else
                                            result.Playspeed = 100.0; // default value, for backward compatibility

                                        var looped = userNode.Attribute("looped")?.Value;

                                        if (!String.IsNullOrEmpty(looped))
                                            result.IsLooped = Boolean.Parse(looped);

                                        var favorite = userNode.Attribute("isfavorite")?.Value;

                                        if (!String.IsNullOrEmpty(favorite) && favorite != "null")
                                            result.IsFavorite = Boolean.Parse(favorite);
                                    }
                                }
                            }

                            // Migrates the old default key. If the user already has a primary
                            // shortcut, the default is discarded. Otherwise a default such as "F5"
                            // moves into the primary slot and the default is emptied. Folders lose
                            // all gestures.
                            if (result.Type == ElementType.Macro) {
                                if (!string.IsNullOrEmpty(result.PrimaryGesture.Value))
                                    result.SetDefaultGesture(new Gesture(GestureType.Keyboard, string.Empty));

                                if (!string.IsNullOrEmpty(result.DefaultGesture.Value)) {
                                    result.SetPrimaryGesture(new Gesture(result.DefaultGesture.Type, result.DefaultGesture.Value));
                                    result.SetDefaultGesture(new Gesture(GestureType.Keyboard, string.Empty));
                                }
                            } else {
                                result.SetDefaultGesture(new Gesture(GestureType.Keyboard, string.Empty));
                                foreach (var gesture in result.Gestures) {
                                    gesture.SetGesture(GestureType.Keyboard, string.Empty);
                                }
                            }
                        }
                    }

                    // ElementType child nodes
                    if (commands != null && commands.HasElements) {
                        // Old files use the capitalized "Command" element name, unlike the
                        // lower-case name Parse reads.
                        var commandNodes = commands.Elements("Command");

                        if (commandNodes != null && commandNodes.Count() > 0) {
                            foreach (var command in commandNodes) {
                                // Each command has its own try block, so one malformed command is
                                // dropped without losing the rest of the node.
                                try {
                                    if (command.HasAttribute("key")) {
                                        var entry = new ShortcutEntry();
                                        if (command.HasAttribute("time"))
                                            entry.TimeCode = double.Parse(command.Attribute("time").Value);

                                        if (command.HasAttribute("key"))
                                            entry.Key = command.Attribute("key").Value;

                                        if (command.HasAttribute("value"))
                                            entry.Value = command.Attribute("value").Value;

                                        if (command.HasElements) {
                                            var entryNodes = command.Elements("entry");
                                            if (entryNodes != null && entryNodes.Count() > 0) {
                                                foreach (var en in entryNodes) {
                                                    var arg = new ShortcutArg();
                                                    if (en.HasAttribute("key"))
                                                        arg.Key = en.Attribute("key").Value;
                                                    if (en.HasAttribute("value"))
                                                        arg.Value = en.Attribute("value").Value;
                                                    if (!string.IsNullOrEmpty(arg.Key)) {
                                                        entry.EntryCollection.Add(arg);
                                                    }
                                                }
                                            }
                                        }
                                        // Batch begin and finish markers are not kept, the same
                                        // rule OnShortcutRecorded applies while recording.
                                        if (!string.IsNullOrEmpty(entry.Key) && (String.Compare("switcher_begin_changes", entry.Key, true) != 0 && String.Compare("switcher_finish_and_send_changes", entry.Key, true) != 0))
                                            result.Commands.Add(entry);
                                    }
                                } catch {
                                }
                            }
                        }
                    }

                    // subelements
                    if (childElements != null && childElements.HasElements && result.Type != ElementType.Macro) {
                        // Children are read with OldParse too. Failed children are skipped and the
                        // rest are attached as parented, inheriting this node's disabled state.
                        var childNodes = childElements.Elements("Element");
                        if (childNodes != null && childNodes.Count() > 0) {
                            foreach (var child in childNodes) {
                                var controller = OldParse(child);
                                if (controller != null) {
                                    controller.IsParented = true;
                                    controller.IsParentDisabled = result.IsDisabled;
                                    result.Children.Add(controller);
                                }
                            }
                        }
                    }

                } catch {
                    return null;
                }
            }

            return result;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The sender label tells the shortcut system where the play came from: "keyboard",
        /// "keyboard_repeat" for auto-repeat, or "macros" for any other gesture type.
        /// </summary>
        private void OnGestureTriggered (object sender, EventArgs e) {
            if (sender is Gesture) {
                var gesture = (Gesture)sender;

                if (gesture.Type == GestureType.Keyboard)
                    Play("keyboard" + (gesture.IsRepeat ? "_repeat" : ""));
                else
                    Play("macros");
            }
        }

        /// <summary>
        /// Handlers on every slot are detached first. Any ConflictedChanged raised while the
        /// setters below write IsConflicted back to the gesture therefore cannot re-enter this
        /// method. Only slots 0 to 3 map to properties; for an appended slot nothing changes apart
        /// from the detach and reattach.
        /// </summary>
        public void OnGestureConflictedChanged(object sender, EventArgs e) {
            foreach (var gesture in Gestures) {
                gesture.ConflictedChanged -= OnGestureConflictedChanged;
            }

            if (sender == PrimaryGesture) {
                IsPrimaryConflicted = PrimaryGesture.IsConflicted;
            } else

            if (sender == SecondaryGesture) {
                IsSecondaryConflicted = SecondaryGesture.IsConflicted;
            } else

            if (sender == AlternateGesture) {
                IsAlternateConflicted = AlternateGesture.IsConflicted;
            } else

            if (sender == SecondAlternateGesture) {
                IsSecondAlternateConflicted = SecondAlternateGesture.IsConflicted;
            }

            foreach (var gesture in Gestures) {
                gesture.ConflictedChanged += OnGestureConflictedChanged;
            }
        }

        /// <summary>
        /// Play state is set before any work starts, so a second Play call returns early. A
        /// snapshot speed of -1, or a macro with no commands, sends synchronously on the caller's
        /// thread; otherwise a worker task handles the timing.
        /// </summary>
        private void Execute(string sender, List<ShortcutEntry> exeCommands, bool islogged = true) {
            if (IsPlaying || IsRecording)
                return;

            UpdatePlayState(true);

            if (Playspeed > -1.0 && Commands.Count > 0) {
                int t = exeCommands.Count;
                Playlength = 0.0;
                Playposition = 0.0;

                // Playlength becomes the largest positive time code in the segment. Zero and
                // negative time codes never raise it.
                for (int i = t - 1; i >= 0; i--) {
                    if (exeCommands[i].TimeCode > 0.0 &&
                        exeCommands[i].TimeCode > Playlength) {
                        Playlength = exeCommands[i].TimeCode;
                    }
                }

                if (exeCommands.Count > 0){
                    if (exeCommands[0] != Commands[0] && Commands.IndexOf(exeCommands[0]) > -1) {
                        Playposition = Commands[Commands.IndexOf(exeCommands[0]) - 1].TimeCode;
                    }
                }

                // Playposition is read when the task body runs and passed as the starting offset.
                Task.Run(() => PlayExecutor(sender, exeCommands, islogged, Playposition));

            } else {
                Playsnapshot(sender, exeCommands);
            }
        }

        /// <summary>
        /// Runs on a worker task. Each pass groups consecutive commands sharing a time code into a
        /// chunk, waits until the chunk's time, and sends it as one shortcuts XML batch. Stop,
        /// pause and a switch to snapshot speed are checked before, during and after each wait. At
        /// the end, unless deleting, play state is cleared and the transport controls refreshed.
        /// </summary>
        private void PlayExecutor(string sender, List<ShortcutEntry> commands, bool isLogged = true, double playposition = 0.0) {
            StringBuilder xmlData = new StringBuilder();
            bool hasDelays = false;

            do {
                int M = 0;
                int prevIndex = 0;
                var lastDelta = 0.0;
                var chunk = new List<ShortcutEntry>();
                // Checked once per pass. If any command in the segment is an interrupt, the run
                // ends after this pass and marks the macro as interrupted.
                var hasInterupt = commands.Where(item => item.IsInterupt).FirstOrDefault() != null;
                hasDelays = false;
                Playposition = 0;
                // With a single command there is nothing to track, so Delay leaves Playposition
                // alone.
                IgnorePlaypositionUpdates = commands.Count == 1;
                // The starting offset seeds lastDelta, so the first chunk waits only the
                // difference. For example, a start of 1000 with a chunk at 3000 gives Delay(2000).
                Playposition = lastDelta = playposition;
                // i is advanced by the inner loop, not by this for statement.
                for (int i = 0; i < commands.Count;) {
                    chunk.Clear();
                    // M ends as the index of the last command put into a chunk. The snapshot
                    // fallback below starts from there.
                    for (; i < commands.Count; i++) {
                        // stop accumulating commands if playback has stopped
                        if (!IsPlaying && !IsPaused || Playspeed == -1.0)
                            break;

                        // break if the next command has a different time code
                        if (chunk.Count > 0 && chunk[0].TimeCode != commands[i].TimeCode)
                            break;

                        M = i;
                        chunk.Add(commands[i]);
                    }

                    // stop streaming out commands if playback has stopped
                    if (!IsPlaying && !IsPaused || Playspeed == -1.0)
                        break;

                    // The chunk holds at least one command here. The inner loop ends without
                    // adding only when playback stopped, which the check above catches, or when i
                    // reached the end, which this for condition excludes.
                    var delta = 0.0;
                    if (chunk[0] != null)
                        delta = chunk[0].TimeCode;

                    // Set when an absolute time has already passed; that chunk is then not sent.
                    var skip = false;

                    // if there are commands
                    if (chunk.Count > 0) {
                        // and the command time code is ahead of playback position
                        if (chunk[0].TimeCode > lastDelta || chunk[0].IsAbsTime) {
                            // delay playback
                            if (_supportsExcel && chunk[0].IsAbsTime) {
                                // An absolute-time chunk waits in wall-clock milliseconds until
                                // its time. For example, 14:30:00 reached at 14:29:58 gives
                                // Delay(2000), while at 14:30:05 the result is negative and the
                                // chunk is skipped.
                                var currentDate = DateTime.Now;
                                var chunkDate = chunk[0].AbsDateTime;
                                // Year 1 means the saved value had only a time (see Parse), so the
                                // time is placed on today's date.
                                if (chunkDate.Year == DateTime.MinValue.Year)
                                    chunkDate = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, chunkDate.Hour, chunkDate.Minute, chunkDate.Second, chunkDate.Millisecond);
                                delta = (chunkDate - DateTime.Now).TotalMilliseconds;
                                if (delta < 0) {
                                    skip = true;
                                } else
                                    Delay(delta);
                            } else
                                Delay(delta - lastDelta);
                        }

                        if ((!IsPlaying && !IsPaused) || Playspeed == -1.0)
                            break;

                        // A disabled macro still waits out its timing but sends nothing.
                        if (!skip && (!IsDisabled)) {
                            xmlData.Clear();

                            // The batch's sender attribute is always "macros" here; the caller's
                            // sender is passed only to GetShortcut.
                            xmlData.Append(@"<shortcuts sender=""macros"" ");
                            if (!isLogged)
                                xmlData.Append(@"islogged=""false"" ");
                            xmlData.Append(@">");

                            // Interrupt commands are not sent, but their time codes still count
                            // toward hasDelays.
                            foreach (ShortcutEntry command in chunk) {
                                if (!command.IsInterupt)
                                    xmlData.Append(command.GetShortcut(sender, ref LocalVars));

                                // hasDelays becomes true once any sent command has a positive time
                                // code. A looped macro whose commands are all at time 0 therefore
                                // plays once.
                                if (!hasDelays)
                                    hasDelays = command.TimeCode > 0.0;
                            }

                            xmlData.Append(@"</shortcuts>");

                            Send(xmlData.ToString());
                        }
                    }

                    // Moves the reference point forward to the time just reached. Later chunks
                    // then wait only for the gap after this one.
                    if (chunk[0] != null)
                        lastDelta = (delta > lastDelta) ? delta : lastDelta;

                    // Ensures i moves forward every outer pass, so the loop cannot stall on the
                    // same index.
                    if (prevIndex == i)
                        i++;

                    prevIndex = i;

                }

                // If the speed switched to snapshot during the run, looping is turned off and
                // everything from index M on is sent at once.
                if (Playspeed == -1.0) {
                    IsLooped = false;

                    var snapshotCommands = new List<ShortcutEntry>();
                    for (int i = M; i < commands.Count; i++) {
                        snapshotCommands.Add(commands[i]);
                    }

                    if (snapshotCommands.Count > 0 && !IsDisabled) {
                        Playsnapshot(sender, snapshotCommands);
                    }
                }

                if (!IsPlaying && !IsPaused)
                    break;

                // The interrupt is registered with ConfigurationManager, and the loop ends even
                // when the macro is looped.
                if (hasInterupt || _IsInterupted) {
                    ConfigurationManager.SetInteruptMacro(this);
                    _IsInterupted = true;
                    break;
                }

                // The gap between loops is scaled so the real wait stays about 50 ms. At speed
                // 200, Delay(100) counts 2 ms per real millisecond, which takes about 50 ms.
                if (IsLooped)
                    Delay(50.0 / (100.0 / Playspeed));
            } while (IsLooped && !(Playspeed == -1.0) && hasDelays);

            // Skipped after Delete, because UpdatePlayState reads gesture slots that Delete has
            // removed.
            if (!_IsDeleting) {
                UpdatePlayState(false);
                ConfigurationManager.UpdateTransportControls();
            }
        }

        /// <summary>
        /// Sends every command in one batch with no timing, on the caller's thread, and clears play
        /// state immediately. Interrupt commands are not sent but mark the macro as interrupted.
        /// With no commands, nothing is sent but play state is still reset.
        /// </summary>
        private void Playsnapshot(string sender, List<ShortcutEntry> commands) {
            var hasInterupt = commands.Where(item => item.IsInterupt).FirstOrDefault() != null;
            StringBuilder xmlData = new StringBuilder();
            // Unlike PlayExecutor, the batch carries the caller's sender label.
            xmlData.AppendFormat(@"<shortcuts sender=""{0}"" >", sender);


            foreach (ShortcutEntry command in commands) {
                if (!command.IsInterupt)
                    xmlData.Append(command.GetShortcut(sender, ref LocalVars));
            }

            xmlData.Append(@"</shortcuts>");

            if (commands.Count > 0) {
                Send(xmlData.ToString());
            }

            UpdatePlayState(false);
            if (hasInterupt) {
                _IsInterupted = true;
                ConfigurationManager.SetInteruptMacro(this);
            }
        }

        /// <summary>
        /// Waits delta milliseconds of macro time, where each real millisecond counts Playspeed/100
        /// and Playspeed is reread on every step. It sleeps in 42 ms steps, stopping the stopwatch
        /// while paused, and returns early on stop or snapshot speed. For example, 1000 ms at speed
        /// 50 loses 21 per 42 ms step, so it takes about 2000 ms of real time.
        /// </summary>
        private void Delay (double delta) {
            if (delta <= 0)
                return;

            // how much we want to resolution we want, bigger sleeps means fewer Stopwatch calls
            int sleep_interval = 42;
            double prev = 0.0;
            double now = 0.0;

            // tdelta is the macro time still to wait. At Playspeed 0 it never shrinks, so the wait
            // lasts until playback stops or the speed changes.
            var tdelta = delta;
            var lastDelta = Playposition;

            // Reset, not just restarted, so elapsed time from an earlier Delay call is not
            // counted.
            DelayTimer.Reset();
            DelayTimer.Start();
            while (tdelta > sleep_interval) {
                System.Threading.Thread.Sleep(sleep_interval);
                // While paused, the stopwatch is stopped, so the paused time is not subtracted
                // from the wait.
                if (IsPaused) {
                    DelayTimer.Stop();

                    while (IsPlaying && IsPaused) {
                        Thread.Sleep(sleep_interval);
                    }

                    DelayTimer.Start();
                }

                // An early return leaves Playposition where the last step put it, without the
                // final correction.
                if (!IsPlaying || Playspeed == -1.0) {
                    DelayTimer.Stop();
                    return;
                }

                // Elapsed ticks divided by ticks per millisecond give milliseconds since this wait
                // began.
                now = (DelayTimer.ElapsedTicks / (double)Frequency);
                tdelta -= (now - prev) * (Playspeed / 100.0);

                if (!IgnorePlaypositionUpdates)
                    Playposition += ((now - prev) * (Playspeed / 100.0));
                prev = now;
            }
            
            if (!IsPlaying || Playspeed == -1.0) {
                DelayTimer.Stop();
                return;
            }

            // The remainder below one step is slept in one go, with no pause or stop check.
            int ms = (int)Math.Floor(tdelta);
            if (ms > 0) {
                Thread.Sleep(ms);
            }

            now = DelayTimer.ElapsedTicks / Frequency;
            tdelta -= (now - prev) * (Playspeed / 100.0);
            prev = now;
            DelayTimer.Stop();
            // Snaps the position to start plus delta, so small per-step errors do not build up
            // across chunks.
            if (!IgnorePlaypositionUpdates)
                Playposition = lastDelta + delta;
        }

        /// <summary>
        /// Hands the XML batch to the shortcut system, which carries out the commands.
        /// </summary>
        private void Send(string xmlData) {
            Shortcuts.Shortcuts.GetShortcuts().SendXmlDirectly(xmlData);
        }

        /// <summary>
        /// Mirrors the state into ConfigurationManager. The surface flag is written only when one
        /// of the four slots is a Surface gesture. All four slots must exist here.
        /// </summary>
        private void UpdatePlayState(bool isPlaying) {
            IsPlaying = isPlaying;
            ConfigurationManager.IsPlaying = isPlaying;

            if (PrimaryGesture.Type == GestureType.Surface ||
                SecondaryGesture.Type == GestureType.Surface ||
                AlternateGesture.Type == GestureType.Surface ||
                SecondAlternateGesture.Type == GestureType.Surface) {
                ConfigurationManager.IsMacroWithSurfacePlaying = isPlaying;
            }
        }

        /// <summary>
        /// Keeps ConfigurationManager's recording flag in step with this macro's flag.
        /// </summary>
        private void UpdateRecordingState(bool isRecording) {
            IsRecording = isRecording;
            ConfigurationManager.IsRecording = IsRecording;
        }

        /// <summary>
        /// Recording callback. Begin and finish markers are never stored, but every command between
        /// an outermost begin and its finish gets the begin's time, so the batch replays as one
        /// chunk. For example, begin at 1200, X at 1250, finish at 1400 and Z at 1500 store X at
        /// 1200 and Z at 1500.
        /// </summary>
        private void OnShortcutRecorded(double delta, string shortcut) {
            var temp = delta;
            var entry = ShortcutEntry.Create(shortcut);

            // Markers are matched case-insensitively, the same way OldParse filters them.
            var isStart = String.Compare(entry.Key, "switcher_begin_changes", true) == 0;
            var isEnd = String.Compare(entry.Key, "switcher_finish_and_send_changes", true) == 0;

            // The finish marker is counted first; extra finish markers are clamped so the depth
            // stays at 0.
            if (isEnd) {
                BatchChangeCount--;
                if (BatchChangeCount < 0)
                    BatchChangeCount = 0;
            }

            // Only the outermost begin sets the batch time; nested begins just deepen the count.
            if (isStart) {
                if (BatchChangeCount == 0)
                    LastRecordedTime = temp;

                BatchChangeCount++;
            }

            // Negative times are clamped to 0, for both this command and the batch time.
            temp = temp <= 0.0 ? 0.0 : temp;
            LastRecordedTime = LastRecordedTime <= 0.0 ? 0.0 : LastRecordedTime;

            // Inside a batch, this command takes the batch start time instead of its own.
            if (BatchChangeCount > 0) {
                temp = LastRecordedTime;
            }

            entry.TimeCode = temp;

            // Commands is written under the same lock that Play uses when reading it.
            lock (SyncObject) {
                if (!isEnd && !isStart)
                    Commands.Add(entry);
            }
        }

        /// <summary>
        /// Draws new Guids until one is not already registered, then registers it before returning.
        /// </summary>
        private static Guid GenerateUniqueIdentifier () {
            var result = Guid.NewGuid();

            while(UniqueIdentifiers.Contains(result))
                result = Guid.NewGuid();

            UniqueIdentifiers.Add(result);

            return result;
        }

        /// <summary>
        /// Sift-down step for a 0-based heap: the children of index i are at 2i+1 and 2i+2.
        /// "Larger" means a name that comes later ignoring case, or the same name with a later
        /// TimeCreated. For example, with names "b", "a" and "c" at 0, 1 and 2, index 2 wins, is
        /// swapped to the root, and sifting continues from 2.
        /// </summary>
        private void HeapSortChildren (List<MacroController> controllers, int heapSize, int index) {
            int left = (index + 1) * 2 - 1;
            int right = (index + 1) * 2;

            int largest = 0;
            int comparison = 0;


            // Only children inside heapSize count, so the sorted tail built by SortChildren is
            // left untouched.
            if (left < heapSize) {
                comparison = String.Compare(controllers[left].Name, controllers[index].Name, true);

                if (comparison > 0 || (comparison == 0 && controllers[left].TimeCreated > controllers[index].TimeCreated)) {
                    largest = left;
                } else {
                    largest = index;
                }
            } else {
                largest = index;
            }

            // The right child is compared against the winner so far, which is either the left
            // child or the node itself.
            if (right < heapSize) {
                comparison = String.Compare(controllers[right].Name, controllers[largest].Name, true);

                if (comparison > 0 || (comparison == 0 && controllers[right].TimeCreated > controllers[largest].TimeCreated))
                    largest = right;
            }

            // When the node is already larger than both children, the heap property holds and the
            // recursion stops.
            if (largest != index) {
                MacroController temp = controllers[index];
                controllers[index] = controllers[largest];
                controllers[largest] = temp;

                HeapSortChildren(controllers, heapSize, largest);
            }
        }
        #endregion
    }
}
