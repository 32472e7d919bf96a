/*
 * Holds the state of a macro transport and its four trigger-gesture slots (primary, secondary,
 * alternate and second alternate): which actions are currently allowed, the playback and recording
 * state, and for each slot its text, input type, conflict flag, recording flag, learn-error flag
 * and button label. Every property reads and writes its backing field under the inherited
 * SyncObject lock and raises a property-changed notification through the BaseNotifier base when
 * the value differs or ForceNotification is true. The constructor calls Reset to reach idle
 * defaults, seeds the four recording labels, and subscribes to a static MacroVariables event that
 * keeps CanSaveGlobalVars in step with the global variable count. HitTestVisibilityChanged and
 * RequestItemSourceRefresh let other code react when hit-test visibility flips or when
 * RequestRefresh asks for a refresh.
 */
using System;
using Components.UI.Controls;
using Framework.UI.Localization;

namespace Components.UI.Macros;

/// <summary>
/// Writeable object to controls playback.
/// </summary>
public sealed class TransportController : BaseNotifier
{
    #region Static Members

    /// <summary>
    /// Evaluated once, when the type is first initialized, so it keeps the Strings.Reset value of
    /// that moment; the IsRecording...Gesture setters read Strings.Reset again each time they run.
    /// The constructor assigns this value to all four recording-text properties.
    /// </summary>
    private static readonly string DefaultRecordingText = Strings.Reset;

    #endregion

    #region Delegates

    /// <summary>
    /// Occurs when the hit test visibility state changed.
    /// </summary>
    public event EventHandler HitTestVisibilityChanged;

    /// <summary>
    /// Occurs when a refresh of the item source is requested.
    /// </summary>
    public event EventHandler RequestItemSourceRefresh;

    #endregion

    #region Variables

    /// <summary>
    /// Gesture text for each slot; the primary one is exposed as GestureText, not under a matching
    /// name. All four start empty, and Reset empties them again through their setters, so
    /// subscribers are notified when they held text.
    /// </summary>
    private string _TriggerGesture  = string.Empty;
    private string _SecondaryGesture  = string.Empty;
    private string _AlternateGesture  = string.Empty;
    private string _SecondAlternateGesture = string.Empty;

    /// <summary>
    /// Backing store for Playspeed. Reset writes this field directly instead of using the property,
    /// so clearing it there raises no Playspeed notification.
    /// </summary>
    private string _CurrentPlayspeed        = string.Empty;

    /// <summary>
    /// Button label per gesture slot. The IsRecording...Gesture setters switch each between
    /// Strings.Cancel and Strings.Reset, and the constructor seeds all four with
    /// DefaultRecordingText.
    /// </summary>
    private string _PrimaryRecordingText        = string.Empty;
    private string _SecondaryRecordingText        = string.Empty;
    private string _AlternateRecordingText        = string.Empty;
    private string _SecondAlternateRecordingText  = string.Empty;

    /// <summary>
    /// Capability flags behind the Can... properties. Reset sets all of them to false except the
    /// two behind CanCreateNewFolder and CanCreateNewMacro, which it sets to true.
    /// </summary>
    private bool _CanPlay             = false;
    private bool _CanStop             = false;
    private bool _CanLoop             = false;
    private bool _CanEdit             = false;
    private bool _CanReset            = false;
    private bool _CanPaste            = false;
    private bool _CanRecord           = false;
    private bool _CanSetGesture       = false;
    /// <summary>
    /// Exposed as CanChangePlayspeed; no property named after this field exists.
    /// </summary>
    private bool _CanChangeSpeed      = false;
    private bool _CanCreateNewMacro   = false;
    private bool _CanCreateNewFolder  = false;
    /// <summary>
    /// The one capability flag Reset never touches; it changes only through
    /// OnGlobalVariablesChanged or an outside assignment to CanSaveGlobalVars.
    /// </summary>
    private bool _canSaveGlobalVars   = false;
    private bool _CanSetSecondaryGesture        = false;
    private bool _CanSetAlternateGesture        = false;
    private bool _CanSetSecondAlternateGesture  = false;

    /// <summary>
    /// Playback state plus, for each gesture slot, a conflict flag, a recording flag and a
    /// learn-error flag. Reset clears all of these except _IsHitTestVisible, which it sets to true.
    /// </summary>
    private bool _IsLooped             = false;
    private bool _IsPlaying            = false;
    private bool _IsPaused             = false;
    private bool _IsStopped            = false;
    private bool _IsRecording          = false;
    /// <summary>
    /// Starts false, but the constructor's call to Reset sets it to true, so a newly built
    /// controller reports itself hit-test visible.
    /// </summary>
    private bool _IsHitTestVisible     = false;
    private bool _IsPrimaryConflicted  = false;
    private bool _IsSecondaryConflicted = false;
    private bool _IsAlternateConflicted = false;
    private bool _IsSecondAlternateConflicted = false;
    /// <summary>
    /// Besides their own notification, the four recording flags drive the matching recording-text
    /// labels through their setters.
    /// </summary>
    private bool _IsRecordingPrimaryGesture   = false;
    private bool _IsRecordingSecondaryGesture = false;
    private bool _IsRecordingAlternateGesture = false;
    private bool _IsRecordingSecondAlternateGesture = false;
    private bool _HasPrimaryLearnError         = false;
    private bool _HasSecondaryLearnError       = false;
    private bool _HasAlternateLearnError       = false;
    private bool _HasSecondAlternateLearnError = false;

    /// <summary>
    /// Input kind for each gesture slot, Keyboard by default. Reset does not touch these, so a
    /// slot's type survives a reset while its gesture text is cleared.
    /// </summary>
    private GestureType _GestureType = GestureType.Keyboard;
    private GestureType _SecondaryGestureType = GestureType.Keyboard;
    private GestureType _AlternateGestureType = GestureType.Keyboard;
    private GestureType _SecondAlternateGestureType = GestureType.Keyboard;

    #endregion

    #region Properties

    /// <summary>
    /// Primary gesture slot, stored in _TriggerGesture.
    /// </summary>
    public string GestureText
    {
        get
        {
            // This initial value is never returned; it is always overwritten inside the lock,
            // which is the same SyncObject lock every setter takes, so the read is ordered against
            // concurrent writes to the field.
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._TriggerGesture;
            }

            return val;
        }
        // The old value is read through the getter, which takes and releases the lock on its own,
        // before the write locks again. Comparison and notification run after the lock is
        // released, so property-changed handlers invoked from here never run while this setter
        // holds SyncObject.
        set
        {
            string oldVal = this.GestureText;

            lock (this.SyncObject)
            {
                this._TriggerGesture = value;
            }

            // The comparison re-reads the property and strings compare by value, so assigning an
            // equal but separate string raises nothing unless ForceNotification is true. Example:
            // old "" and new "" raises no notification; old "" and new "X" raises one.
            if (this.ForceNotification == true ||
                this.GestureText != oldVal)
            {
                // nameof keeps the notified name in step with the property if it is renamed.
                this.NotifyPropertyChanged(nameof(GestureText));
            }
        }
    }

    /// <summary>
    /// Secondary slot; same locked read, locked write and compare-then-notify pattern as
    /// GestureText.
    /// </summary>
    public string SecondaryGestureText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._SecondaryGesture;
            }

            return val;
        }
        set
        {
            string oldVal = this.SecondaryGestureText;

            lock (this.SyncObject)
            {
                this._SecondaryGesture = value;
            }

            if (this.ForceNotification == true ||
                this.SecondaryGestureText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(SecondaryGestureText));
            }
        }
    }

    /// <summary>
    /// Alternate slot; Reset sets it to empty, notifying only if it held text or ForceNotification
    /// is true.
    /// </summary>
    public string AlternateGestureText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._AlternateGesture;
            }

            return val;
        }
        set
        {
            string oldVal = this.AlternateGestureText;

            lock (this.SyncObject)
            {
                this._AlternateGesture = value;
            }

            if (this.ForceNotification == true ||
                this.AlternateGestureText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(AlternateGestureText));
            }
        }
    }

    /// <summary>
    /// Second alternate slot, the fourth of the gesture texts Reset empties.
    /// </summary>
    public string SecondAlternateGestureText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._SecondAlternateGesture;
            }

            return val;
        }
        set
        {
            string oldVal = this.SecondAlternateGestureText;

            lock (this.SyncObject)
            {
                this._SecondAlternateGesture = value;
            }

            if (this.ForceNotification == true ||
                this.SecondAlternateGestureText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(SecondAlternateGestureText));
            }
        }
    }

    /// <summary>
    /// Input kind of the primary slot. The getter's local default Keyboard matches the field
    /// default and is always replaced under the lock.
    /// </summary>
    public GestureType GestureType
    {
        get
        {
            GestureType val = GestureType.Keyboard;

            lock (this.SyncObject)
            {
                val = this._GestureType;
            }

            return val;
        }
        set
        {
            GestureType oldVal = this.GestureType;

            lock (this.SyncObject)
            {
                this._GestureType = value;
            }

            // Enum values compare with !=, so setting the same GestureType twice notifies at most
            // once unless ForceNotification is true.
            if (this.ForceNotification == true ||
                this.GestureType != oldVal)
            {
                this.NotifyPropertyChanged(nameof(GestureType));
            }
        }
    }

    /// <summary>
    /// Secondary slot's input kind; independent of the primary slot's, so the slots may mix
    /// keyboard and other gesture types.
    /// </summary>
    public GestureType SecondaryGestureType
    {
        get
        {
            GestureType val = GestureType.Keyboard;

            lock (this.SyncObject)
            {
                val = this._SecondaryGestureType;
            }

            return val;
        }
        set
        {
            GestureType oldVal = this.SecondaryGestureType;

            lock (this.SyncObject)
            {
                this._SecondaryGestureType = value;
            }

            if (this.ForceNotification == true ||
                this.SecondaryGestureType != oldVal)
            {
                this.NotifyPropertyChanged(nameof(SecondaryGestureType));
            }
        }
    }

    /// <summary>
    /// Alternate slot's input kind; left unchanged by Reset.
    /// </summary>
    public GestureType AlternateGestureType
    {
        get
        {
            GestureType val = GestureType.Keyboard;

            lock (this.SyncObject)
            {
                val = this._AlternateGestureType;
            }

            return val;
        }
        set
        {
            GestureType oldVal = this.AlternateGestureType;

            lock (this.SyncObject)
            {
                this._AlternateGestureType = value;
            }

            if (this.ForceNotification == true ||
                this.AlternateGestureType != oldVal)
            {
                this.NotifyPropertyChanged(nameof(AlternateGestureType));
            }
        }
    }

    /// <summary>
    /// Second alternate slot's input kind; left unchanged by Reset.
    /// </summary>
    public GestureType SecondAlternateGestureType
    {
        get
        {
            GestureType val = GestureType.Keyboard;

            lock (this.SyncObject)
            {
                val = this._SecondAlternateGestureType;
            }

            return val;
        }
        set
        {
            GestureType oldVal = this.SecondAlternateGestureType;

            lock (this.SyncObject)
            {
                this._SecondAlternateGestureType = value;
            }

            if (this.ForceNotification == true ||
                this.SecondAlternateGestureType != oldVal)
            {
                this.NotifyPropertyChanged(nameof(SecondAlternateGestureType));
            }
        }
    }

    /// <summary>
    /// Gets or sets the current speed.
    /// </summary>
    public string Playspeed
    {
        // The speed is held as a string and this class never parses or validates it; any text,
        // including empty, is accepted.
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._CurrentPlayspeed;
            }

            return val;
        }
        set
        {
            string oldVal = this.Playspeed;

            lock (this.SyncObject)
            {
                this._CurrentPlayspeed = value;
            }

            // Because Reset clears the field directly, subscribers see a Playspeed change only
            // when a caller assigns through this property.
            if (this.ForceNotification == true ||
                this.Playspeed != oldVal)
            {
                this.NotifyPropertyChanged(nameof(Playspeed));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the macro can be edited.
    /// </summary>
    public bool CanEdit
    {
        // Reset sets this to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanEdit;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanEdit;

            lock (this.SyncObject)
            {
                this._CanEdit = value;
            }

            if (this.ForceNotification == true ||
                this.CanEdit != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanEdit));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can play.
    /// </summary>
    public bool CanPlay
    {
        // CanPlay only records permission; nothing in this class sets IsPlaying from it or checks
        // it before playback flags change.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanPlay;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanPlay;

            lock (this.SyncObject)
            {
                this._CanPlay = value;
            }

            if (this.ForceNotification == true ||
                this.CanPlay != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanPlay));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can stop.
    /// </summary>
    public bool CanStop
    {
        // Reset sets this to false; this class keeps no link between CanStop and IsStopped.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanStop;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanStop;

            lock (this.SyncObject)
            {
                this._CanStop = value;
            }

            if (this.ForceNotification == true ||
                this.CanStop != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanStop));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can loop.
    /// </summary>
    public bool CanLoop
    {
        // CanLoop and IsLooped are separate fields; setting one never changes the other.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanLoop;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanLoop;

            lock (this.SyncObject)
            {
                this._CanLoop = value;
            }

            if (this.ForceNotification == true ||
                this.CanLoop != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanLoop));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can record.
    /// </summary>
    public bool CanRecord
    {
        // CanRecord and IsRecording are independent here; Reset sets both to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanRecord;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanRecord;

            lock (this.SyncObject)
            {
                this._CanRecord = value;
            }

            if (this.ForceNotification == true ||
                this.CanRecord != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanRecord));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can reset.
    /// </summary>
    public bool CanReset
    {
        // Reset sets CanReset to false along with the other capability flags, even though Reset
        // itself can always be called.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanReset;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanReset;

            lock (this.SyncObject)
            {
                this._CanReset = value;
            }

            if (this.ForceNotification == true ||
                this.CanReset != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanReset));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can paste.
    /// </summary>
    public bool CanPaste
    {
        // Reset sets this to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanPaste;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanPaste;

            lock (this.SyncObject)
            {
                this._CanPaste = value;
            }

            if (this.ForceNotification == true ||
                this.CanPaste != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanPaste));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can set the gesture.
    /// </summary>
    public bool CanSetGesture
    {
        // Permission to set the primary gesture; it is not tied to IsRecordingPrimaryGesture or
        // GestureText in this class.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanSetGesture;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanSetGesture;

            lock (this.SyncObject)
            {
                this._CanSetGesture = value;
            }

            if (this.ForceNotification == true ||
                this.CanSetGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanSetGesture));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can set the secondary gesture.
    /// </summary>
    public bool CanSetSecondaryGesture
    {
        // Permission for the secondary slot; Reset sets it to false along with the other three
        // slot permissions.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanSetSecondaryGesture;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanSetSecondaryGesture;

            lock (this.SyncObject)
            {
                this._CanSetSecondaryGesture = value;
            }

            if (this.ForceNotification == true ||
                this.CanSetSecondaryGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanSetSecondaryGesture));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can set the alternate gesture.
    /// </summary>
    public bool CanSetAlternateGesture
    {
        // Permission for the alternate slot.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanSetAlternateGesture;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanSetAlternateGesture;

            lock (this.SyncObject)
            {
                this._CanSetAlternateGesture = value;
            }

            if (this.ForceNotification == true ||
                this.CanSetAlternateGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanSetAlternateGesture));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can set the second alternate gesture.
    /// </summary>
    public bool CanSetSecondAlternateGesture
    {
        // Permission for the second alternate slot.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanSetSecondAlternateGesture;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanSetSecondAlternateGesture;

            lock (this.SyncObject)
            {
                this._CanSetSecondAlternateGesture = value;
            }

            if (this.ForceNotification == true ||
                this.CanSetSecondAlternateGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanSetSecondAlternateGesture));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can set speed.
    /// </summary>
    public bool CanChangePlayspeed
    {
        // Independent of Playspeed: turning this off does not clear the stored speed text.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanChangeSpeed;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanChangePlayspeed;

            lock (this.SyncObject)
            {
                this._CanChangeSpeed = value;
            }

            if (this.ForceNotification == true ||
                this.CanChangePlayspeed != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanChangePlayspeed));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can create a new macro.
    /// </summary>
    public bool CanCreateNewMacro
    {
        // One of only two capability flags Reset sets to true, so creating a new macro is allowed
        // right after construction.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanCreateNewMacro;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanCreateNewMacro;

            lock (this.SyncObject)
            {
                this._CanCreateNewMacro = value;
            }

            if (this.ForceNotification == true ||
                this.CanCreateNewMacro != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanCreateNewMacro));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can save the current 
    /// state of global variables.
    /// </summary>
    public bool CanSaveGlobalVars
    {
        // The getter follows the same locked read as the others; the value is set from
        // MacroVariables.GlobalVars.Count in OnGlobalVariablesChanged.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._canSaveGlobalVars;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanSaveGlobalVars;

            lock (this.SyncObject)
            {
                this._canSaveGlobalVars = value;
            }

            // Unlike the other setters, this one does not consult ForceNotification; it notifies
            // only when the value actually changes, e.g. false to true when the first global
            // variable appears.
            if (this.CanSaveGlobalVars != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanSaveGlobalVars));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether transport can create a new folder.
    /// </summary>
    public bool CanCreateNewFolder
    {
        // The other capability flag Reset sets to true.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._CanCreateNewFolder;
            }

            return val;
        }
        set
        {
            bool oldVal = this.CanCreateNewFolder;

            lock (this.SyncObject)
            {
                this._CanCreateNewFolder = value;
            }

            if (this.ForceNotification == true ||
                this.CanCreateNewFolder != oldVal)
            {
                this.NotifyPropertyChanged(nameof(CanCreateNewFolder));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the primary learning operation has an error
    /// </summary>
    public bool HasPrimaryLearnError
    {
        // Learn-error flag for the primary slot; it is separate from IsPrimaryConflicted, and
        // Reset clears both.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._HasPrimaryLearnError;
            }

            return val;
        }
        set
        {
            bool oldVal = this.HasPrimaryLearnError;

            lock (this.SyncObject)
            {
                this._HasPrimaryLearnError = value;
            }

            if (this.ForceNotification == true ||
                this.HasPrimaryLearnError != oldVal)
            {
                this.NotifyPropertyChanged(nameof(HasPrimaryLearnError));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the secondary learning operation has an error
    /// </summary>
    public bool HasSecondaryLearnError
    {
        // Learn-error flag for the secondary slot; Reset sets it to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._HasSecondaryLearnError;
            }

            return val;
        }
        set
        {
            bool oldVal = this.HasSecondaryLearnError;

            lock (this.SyncObject)
            {
                this._HasSecondaryLearnError = value;
            }

            if (this.ForceNotification == true ||
                this.HasSecondaryLearnError != oldVal)
            {
                this.NotifyPropertyChanged(nameof(HasSecondaryLearnError));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the alternate learning operation has an error
    /// </summary>
    public bool HasAlternateLearnError
    {
        // Learn-error flag for the alternate slot; Reset sets it to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._HasAlternateLearnError;
            }

            return val;
        }
        set
        {
            bool oldVal = this.HasAlternateLearnError;

            lock (this.SyncObject)
            {
                this._HasAlternateLearnError = value;
            }

            if (this.ForceNotification == true ||
                this.HasAlternateLearnError != oldVal)
            {
                this.NotifyPropertyChanged(nameof(HasAlternateLearnError));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the second alterante learning operation has an error
    /// </summary>
    public bool HasSecondAlternateLearnError
    {
        // Learn-error flag for the second alternate slot; Reset sets it to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._HasSecondAlternateLearnError;
            }

            return val;
        }
        set
        {
            bool oldVal = this.HasSecondAlternateLearnError;

            lock (this.SyncObject)
            {
                this._HasSecondAlternateLearnError = value;
            }

            if (this.ForceNotification == true ||
                this.HasSecondAlternateLearnError != oldVal)
            {
                this.NotifyPropertyChanged(nameof(HasSecondAlternateLearnError));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the macro will loop on playback.
    /// </summary>
    public bool IsLooped
    {
        // Reset sets this to false; it is the first flag Reset assigns.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsLooped;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsLooped;

            lock (this.SyncObject)
            {
                this._IsLooped = value;
            }

            if (this.ForceNotification == true ||
                this.IsLooped != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsLooped));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the macro is paused.
    /// </summary>
    public bool IsPaused
    {
        // IsPaused, IsPlaying and IsStopped are separate fields; this class does not keep them
        // mutually exclusive, so setting one leaves the others as they were.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsPaused;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsPaused;

            lock (this.SyncObject)
            {
                this._IsPaused = value;
            }

            if (this.ForceNotification == true ||
                this.IsPaused != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsPaused));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the macro is playing on not.
    /// </summary>
    public bool IsPlaying
    {
        // Reset sets this to false; no other member of this class writes it.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsPlaying;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsPlaying;

            lock (this.SyncObject)
            {
                this._IsPlaying = value;
            }

            if (this.ForceNotification == true ||
                this.IsPlaying != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsPlaying));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the macro is recording or not.
    /// </summary>
    public bool IsRecording
    {
        // Whole-macro recording flag, distinct from the four per-slot gesture recording flags; it
        // does not change any recording label.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsRecording;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsRecording;

            lock (this.SyncObject)
            {
                this._IsRecording = value;
            }

            if (this.ForceNotification == true ||
                this.IsRecording != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsRecording));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the macro is stopped.
    /// </summary>
    public bool IsStopped
    {
        // Reset sets this to false.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsStopped;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsStopped;

            lock (this.SyncObject)
            {
                this._IsStopped = value;
            }

            if (this.ForceNotification == true ||
                this.IsStopped != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsStopped));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the transport is hit test visible.
    /// </summary>
    public bool IsHitTestVisible
    {
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsHitTestVisible;
            }

            return val;
        }
        // This is the only setter that raises a second, non-property event in addition to the
        // property-changed notification.
        set
        {
            bool oldVal = this.IsHitTestVisible;

            lock (this.SyncObject)
            {
                this._IsHitTestVisible = value;
            }

            if (this.ForceNotification == true ||
                this.IsHitTestVisible != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsHitTestVisible));

                // Raised only inside the same changed-or-forced condition and after the property
                // notification; it carries EventArgs.Empty, so handlers read IsHitTestVisible for
                // the new value.
                if (this.HitTestVisibilityChanged != null)
                {
                    this.HitTestVisibilityChanged(this, EventArgs.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the current primary trigger gesture is in conflict.
    /// </summary>
    public bool IsPrimaryConflicted
    {
        // Conflict flag for the primary slot; this class only stores it and never computes
        // conflicts itself.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsPrimaryConflicted;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsPrimaryConflicted;

            lock (this.SyncObject)
            {
                this._IsPrimaryConflicted = value;
            }

            if (this.ForceNotification == true ||
                this.IsPrimaryConflicted != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsPrimaryConflicted));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the current secondary trigger gesture is in conflict.
    /// </summary>
    public bool IsSecondaryConflicted
    {
        // Conflict flag for the secondary slot; Reset clears it.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsSecondaryConflicted;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsSecondaryConflicted;

            lock (this.SyncObject)
            {
                this._IsSecondaryConflicted = value;
            }

            if (this.ForceNotification == true ||
                this.IsSecondaryConflicted != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsSecondaryConflicted));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the current alternate trigger gesture is in conflict.
    /// </summary>
    public bool IsAlternateConflicted
    {
        // Conflict flag for the alternate slot; Reset clears it.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsAlternateConflicted;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsAlternateConflicted;

            lock (this.SyncObject)
            {
                this._IsAlternateConflicted = value;
            }

            if (this.ForceNotification == true ||
                this.IsAlternateConflicted != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsAlternateConflicted));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the current second alternate trigger gesture is in conflict.
    /// </summary>
    public bool IsSecondAlternateConflicted
    {
        // Conflict flag for the second alternate slot; Reset clears it.
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsSecondAlternateConflicted;
            }

            return val;
        }
        set
        {
            bool oldVal = this.IsSecondAlternateConflicted;

            lock (this.SyncObject)
            {
                this._IsSecondAlternateConflicted = value;
            }

            if (this.ForceNotification == true ||
                this.IsSecondAlternateConflicted != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsSecondAlternateConflicted));
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the primary trigger gesture is being recorded.
    /// </summary>
    public bool IsRecordingPrimaryGesture
    {
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsRecordingPrimaryGesture;
            }

            return val;
        }
        // Setting this also rewrites PrimaryRecordingText, so one assignment can raise two
        // notifications, the flag's first and the label's second.
        set
        {
            bool oldVal = this.IsRecordingPrimaryGesture;

            lock (this.SyncObject)
            {
                this._IsRecordingPrimaryGesture = value;
            }

            if (this.ForceNotification == true ||
                this.IsRecordingPrimaryGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsRecordingPrimaryGesture));
            }

            // Runs on every assignment, not only on a change, so the label is brought back in line
            // with the flag even when the flag was already set. Example: false to true notifies
            // IsRecordingPrimaryGesture, then sets the label to Strings.Cancel and notifies
            // PrimaryRecordingText if the label differed.
            if (this.IsRecordingPrimaryGesture == true)
            {
                this.PrimaryRecordingText = Strings.Cancel;
            }
            else
            {
                this.PrimaryRecordingText = Strings.Reset;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the secondary trigger gesture is being recorded.
    /// </summary>
    public bool IsRecordingSecondaryGesture
    {
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsRecordingSecondaryGesture;
            }

            return val;
        }
        // Same flag-then-label sequence as the primary slot, driving SecondaryRecordingText.
        set
        {
            bool oldVal = this.IsRecordingSecondaryGesture;

            lock (this.SyncObject)
            {
                this._IsRecordingSecondaryGesture = value;
            }

            if (this.ForceNotification == true ||
                this.IsRecordingSecondaryGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsRecordingSecondaryGesture));
            }

            // Re-evaluated on each assignment; the label setter's own comparison keeps a repeated
            // value from notifying twice.
            if (this.IsRecordingSecondaryGesture == true)
            {
                this.SecondaryRecordingText = Strings.Cancel;
            }
            else
            {
                this.SecondaryRecordingText = Strings.Reset;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the alternate trigger gesture is being recorded.
    /// </summary>
    public bool IsRecordingAlternateGesture
    {
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsRecordingAlternateGesture;
            }

            return val;
        }
        // Same flag-then-label sequence, driving AlternateRecordingText.
        set
        {
            bool oldVal = this.IsRecordingAlternateGesture;

            lock (this.SyncObject)
            {
                this._IsRecordingAlternateGesture = value;
            }

            if (this.ForceNotification == true ||
                this.IsRecordingAlternateGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsRecordingAlternateGesture));
            }

            if (this.IsRecordingAlternateGesture == true)
            {
                this.AlternateRecordingText = Strings.Cancel;
            }
            else
            {
                this.AlternateRecordingText = Strings.Reset;
            }
        }
    }

    /// <summary>
    /// Gets or sets a value representing whether the second alternate trigger gesture is being recorded.
    /// </summary>
    public bool IsRecordingSecondAlternateGesture
    {
        get
        {
            bool val = false;

            lock (this.SyncObject)
            {
                val = this._IsRecordingSecondAlternateGesture;
            }

            return val;
        }
        // Same flag-then-label sequence, driving SecondAlternateRecordingText.
        set
        {
            bool oldVal = this.IsRecordingSecondAlternateGesture;

            lock (this.SyncObject)
            {
                this._IsRecordingSecondAlternateGesture = value;
            }

            if (this.ForceNotification == true ||
                this.IsRecordingSecondAlternateGesture != oldVal)
            {
                this.NotifyPropertyChanged(nameof(IsRecordingSecondAlternateGesture));
            }

            if (this.IsRecordingSecondAlternateGesture == true)
            {
                this.SecondAlternateRecordingText = Strings.Cancel;
            }
            else
            {
                this.SecondAlternateRecordingText = Strings.Reset;
            }
        }
    }

    /// <summary>
    /// Gets or sets a string representing the current primary recording text.
    /// </summary>
    public string PrimaryRecordingText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._PrimaryRecordingText;
            }

            return val;
        }
        // Normally written by IsRecordingPrimaryGesture and the constructor, but public, so an
        // outside assignment stands until the recording flag is next set.
        set
        {
            string oldVal = this.PrimaryRecordingText;

            lock (this.SyncObject)
            {
                this._PrimaryRecordingText = value;
            }

            if (this.ForceNotification == true ||
                this.PrimaryRecordingText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(PrimaryRecordingText));
            }
        }
    }

    /// <summary>
    /// Gets or sets a string representing the current secondary recording text.
    /// </summary>
    public string SecondaryRecordingText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._SecondaryRecordingText;
            }

            return val;
        }
        // Label for the secondary slot; follows IsRecordingSecondaryGesture whenever that flag is
        // assigned.
        set
        {
            string oldVal = this.SecondaryRecordingText;

            lock (this.SyncObject)
            {
                this._SecondaryRecordingText = value;
            }

            if (this.ForceNotification == true ||
                this.SecondaryRecordingText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(SecondaryRecordingText));
            }
        }
    }

    /// <summary>
    /// Gets or sets a string representing the current alternate recording text.
    /// </summary>
    public string AlternateRecordingText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._AlternateRecordingText;
            }

            return val;
        }
        // Label for the alternate slot; follows IsRecordingAlternateGesture whenever that flag is
        // assigned.
        set
        {
            string oldVal = this.AlternateRecordingText;

            lock (this.SyncObject)
            {
                this._AlternateRecordingText = value;
            }

            if (this.ForceNotification == true ||
                this.AlternateRecordingText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(AlternateRecordingText));
            }
        }
    }

    /// <summary>
    /// Gets or sets a string representing the current second alternate recording text.
    /// </summary>
    public string SecondAlternateRecordingText
    {
        get
        {
            string val = string.Empty;

            lock (this.SyncObject)
            {
                val = this._SecondAlternateRecordingText;
            }

            return val;
        }
        // Label for the second alternate slot; follows IsRecordingSecondAlternateGesture whenever
        // that flag is assigned.
        set
        {
            string oldVal = this.SecondAlternateRecordingText;

            lock (this.SyncObject)
            {
                this._SecondAlternateRecordingText = value;
            }

            if (this.ForceNotification == true ||
                this.SecondAlternateRecordingText != oldVal)
            {
                this.NotifyPropertyChanged(nameof(SecondAlternateRecordingText));
            }
        }
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs the controller.
    /// </summary>
    public TransportController()
    {
        // Reset goes through the setters, so every value that differs from its field default
        // notifies; e.g. IsHitTestVisible, CanCreateNewFolder and CanCreateNewMacro each go from
        // false to true.
        this.Reset();

        // Reset has already set each label to Strings.Reset through the recording-flag setters,
        // which assign the label even when the flag stays false; while Strings.Reset still returns
        // the value captured in DefaultRecordingText, these lines change nothing and notify only
        // under ForceNotification.
        this.PrimaryRecordingText = DefaultRecordingText;
        this.SecondaryRecordingText = DefaultRecordingText;
        this.AlternateRecordingText = DefaultRecordingText;
        this.SecondAlternateRecordingText = DefaultRecordingText;

        // Attaches to a static event, so every constructed controller receives each later change.
        // CanSaveGlobalVars is not computed here and stays false until the event first fires, even
        // if MacroVariables.GlobalVars already holds entries.
        MacroVariables.GlobalVariablesChanged += this.OnGlobalVariablesChanged;
    }

    /// <summary>
    /// Handles the case where the global variables changed.
    /// </summary>
    /// <param name="sender">Sender executing the operation.</param>
    /// <param name="e">Event arguments accompanying request.</param>
    private void OnGlobalVariablesChanged(object sender, EventArgs e)
    {
        // Enabled exactly when at least one global variable exists: a count of 0 gives false, 3
        // gives true, and the setter notifies only on a real change.
        this.CanSaveGlobalVars = MacroVariables.GlobalVars.Count > 0;
    }
    #endregion

    #region Methods
    /// <summary>
    /// Resets the controller.
    /// </summary>
    public void Reset()
    {
        // Playback flags are cleared first; each assignment goes through its setter, so only the
        // values that actually change notify unless ForceNotification is set.
        this.IsLooped  = false;
        this.IsPaused  = false;
        this.IsPlaying = false;
        this.IsStopped = false;
        this.IsRecording          = false;
        this.IsPrimaryConflicted  = false;
        this.IsSecondaryConflicted = false;
        this.IsAlternateConflicted = false;
        this.IsSecondAlternateConflicted = false;
        // Clearing these four also resets each slot's recording label to Strings.Reset as a side
        // effect of the setters.
        this.IsRecordingPrimaryGesture   = false;
        this.IsRecordingSecondaryGesture = false;
        this.IsRecordingAlternateGesture = false;
        this.IsRecordingSecondAlternateGesture = false;

        this.IsStopped = false;
        // Turning hit testing back on can also raise HitTestVisibilityChanged if it was off.
        this.IsHitTestVisible = true;

        // Leaves only folder and macro creation allowed; CanSaveGlobalVars is not part of the
        // reset and keeps whatever the last global-variable change set.
        this.CanChangePlayspeed = false;
        this.CanCreateNewFolder = true;
        this.CanCreateNewMacro  = true;
        this.CanEdit            = false;
        this.CanLoop            = false;
        this.CanPaste           = false;
        this.CanPlay            = false;
        this.CanRecord          = false;
        this.CanSetGesture      = false;
        this.CanSetSecondaryGesture = false;
        this.CanSetAlternateGesture = false;
        this.CanSetSecondAlternateGesture = false;
        this.CanStop            = false;
        this.CanReset           = false;

        // Learn errors are cleared after the conflict and recording flags, so a slot ends with no
        // error, no conflict and no recording in progress.
        this.HasPrimaryLearnError         = false;
        this.HasSecondaryLearnError       = false;
        this.HasAlternateLearnError       = false;
        this.HasSecondAlternateLearnError = false;

        // Direct field write, bypassing the Playspeed setter and its notification.
        this._CurrentPlayspeed = string.Empty;
        // Gesture texts are emptied through their setters and notify if they held text; the four
        // GestureType values are left as they were.
        this.GestureText = string.Empty;
        this.SecondaryGestureText = string.Empty;
        this.AlternateGestureText = string.Empty;
        this.SecondAlternateGestureText = string.Empty;
    }

    /// <summary>
    /// Requests a data refresh from the underlying item source.
    /// </summary>
    public void RequestRefresh()
    {
        // Only raises the event; the controller refreshes nothing itself, and with no handler
        // attached the call does nothing.
        if (this.RequestItemSourceRefresh != null)
        {
            this.RequestItemSourceRefresh(this, EventArgs.Empty);
        }
    }
    #endregion
}
