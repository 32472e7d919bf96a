/*
 * Translates events from a hardware control surface and keyboard shortcuts into actions on the
 * replay model, its playback controllers and the main window, and pushes lamp, colour and state
 * values back through the shared shortcut registry. AttachToShortcuts binds each shortcut name to
 * a handler, and several names share one handler that tells them apart by a suffix of ShortcutName
 * such as "shft", "update", "cue" or "sel". Jog, T-bar and button-group handlers keep running
 * state between events: accumulated jog ticks and their anchor, the last T-bar position and change
 * count, per-group button bitmasks and live repeaters, most of which OnSurfaceDisconnected resets.
 * Clip marking keeps at most one open clip in m_incomplete_clip, shared by mark-in, mark-out,
 * CompleteClip and RecordStartedCallback. When outputs are synchronized, play, stop, jog, speed
 * and clip stepping act on every output instead of only the active one.
 */
using Components.UI.Shortcuts;
using FrameWork.Data.CLR;
using FrameWork.Display;
using Framework.UI;
using FrameWork.Versions.CLR;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Components.UI.Ext;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Holds the input state for one control surface. Handlers only run once AttachToShortcuts has
    /// registered them, and every handler reads the model, players and window through m_Parent at
    /// the time of the event.
    /// </summary>
    public class Surface
    {
        /// <summary>
        /// Direction of a single button edge, as found by GetButtonsChanged when a group bitmask
        /// changes.
        /// </summary>
        private enum ButtonState
        {
            Pressed,
            Released
        }

        /// <summary>
        /// One changed button: Position is its bit index in the group's 32-bit mask, State tells
        /// whether that bit went to 1 (pressed) or to 0 (released).
        /// </summary>
        private struct ButtonStatus
        {
            public int Position;

            public ButtonState State;
        }

        /// <summary>
        /// Frames moved per jog tick in slow mode on small-step surfaces: 1/16, so 16 ticks move
        /// one frame.
        /// </summary>
        private static readonly double ms_SlowTickDelta = 0.0625;

        /// <summary>
        /// Frames per tick in fast mode on small-step surfaces, and for every tick on the
        /// per-output jog shortcuts: two ticks move one frame.
        /// </summary>
        private static readonly double ms_FastTickDelta = 0.5;

        /// <summary>
        /// Top speed in percent of normal (200 means twice normal speed) that the T-bar reaches at
        /// either end in alternate mode.
        /// </summary>
        private static readonly double ms_MaxPlaySpeedFromTbar = 200.0;

        /// <summary>
        /// Half-width of the centre dead zone in percent of travel: positions from 0.45 to 0.55
        /// give speed 0 in alternate mode.
        /// </summary>
        private static readonly double ms_TbarDeadZonePct = 5.0;

        /// <summary>
        /// The four button-group names serve as shortcut names for single-button events, as keys
        /// into m_GroupStates and m_RepeatableStates, and with "-states" appended as the names of
        /// the bitmask shortcuts.
        /// </summary>
        private static readonly string ms_DigitsGroupName = "digit";

        private static readonly string ms_SelectTransitionGroupName = "select-transition";

        private static readonly string ms_NavigationGroupName = "navigation";

        private static readonly string ms_NavigationSelectionGroupName = "navigation-sel";

        /// <summary>
        /// Wait before a held button starts repeating, taken from the Windows keyboard delay
        /// setting: (setting + 1) × 250 ms, so a setting of 1 gives 500 ms.
        /// </summary>
        private static readonly TimeSpan ms_RepeatingShortcutDelay = TimeSpan.FromMilliseconds((double)(System.Windows.SystemParameters.KeyboardDelay + 1) * 250.0);

        /// <summary>
        /// Interval between repeats from the Windows keyboard speed setting; Math.Max turns a
        /// setting of 0 into 1 so the division cannot fail, giving 1000 ms, while 31 gives about 32
        /// ms.
        /// </summary>
        private static readonly TimeSpan ms_RepeatingShortcutSpeed = TimeSpan.FromMilliseconds(1000.0 / Math.Max(1, System.Windows.SystemParameters.KeyboardSpeed));

        /// <summary>
        /// Tab stepping through clip lists or playlists stops at the ends instead of wrapping; in
        /// Clips mode OnTabNavigationTriggered uses the overrun to open the search results.
        /// </summary>
        private static readonly bool ms_WrapTabNavigation = false;

        /// <summary>
        /// Tag tab stepping wraps from the last tag to the first and back.
        /// </summary>
        private static readonly bool ms_WrapTagTabNavigation = true;

        private MainController m_Parent;

        /// <summary>
        /// Mirrored into the "fast-jog" shortcut state by the FastJog setter; selects the fast
        /// column of the frames-per-tick table.
        /// </summary>
        private bool m_FastJog;

        /// <summary>
        /// While true, digit buttons build tag numbers instead of typing digits, and digit buttons
        /// fire once per press.
        /// </summary>
        private bool m_IsTagging;

        /// <summary>
        /// Alternate T-bar mode: the centre means stop and the ends mean full reverse or forward
        /// speed; in normal mode travel from 0 to 1 maps to 0 to 100 percent.
        /// </summary>
        private bool m_TbarAltMode;

        /// <summary>
        /// True for any surface other than the two names checked in OnSurfaceConnected; selects
        /// coarser jog scaling, a lower jog threshold and 10 ticks per revolution.
        /// </summary>
        private bool m_LargeStepSize;

        /// <summary>
        /// Running sum of jog ticks from OnJogTriggered and OnEditJogTriggered; only its distance
        /// from m_JogAnchorValue matters.
        /// </summary>
        private long m_CurrentJogValue;

        /// <summary>
        /// Jog total at the last accepted jog or at the start of the current burst; CanJog measures
        /// the distance from here.
        /// </summary>
        private long m_JogAnchorValue;

        /// <summary>
        /// Time of the previous jog event; a gap of more than 2 s starts a new burst.
        /// </summary>
        private DateTime m_LastJogEvent;

        /// <summary>
        /// Clip opened by mark-in whose out point is still pending, null when no clip is open; the
        /// "mark-in" lamp state follows whether it is set.
        /// </summary>
        private Clip m_incomplete_clip;

        /// <summary>
        /// Digits entered so far for a tag number while tagging; combined as decimal once enough
        /// have arrived.
        /// </summary>
        private List<int> m_TagDigitsQueue = new List<int>();

        /// <summary>
        /// Last bitmask seen per button group; null means every button counts as released, so the
        /// next report is compared with all zeros.
        /// </summary>
        private Dictionary<string, BitArray> m_GroupStates = new Dictionary<string, BitArray>();

        /// <summary>
        /// Per group: true starts a repeater on press and stops it on release, false fires the
        /// shortcut once per press and ignores releases.
        /// </summary>
        private Dictionary<string, bool> m_RepeatableStates = new Dictionary<string, bool>();

        /// <summary>
        /// Format read from the application resources in the constructor; ShowClipCreationMessage
        /// inserts the clip id into it.
        /// </summary>
        private string m_created_clip_str_format;

        /// <summary>
        /// Raw position from the last T-bar event; alternate mode treats 0.5 as the centre.
        /// </summary>
        private double m_CurrTbarValue;

        /// <summary>
        /// Milliseconds without an "rsc ping" before the lost-connection notice appears; stays 0
        /// until an "rsc connected" message sets it.
        /// </summary>
        private int m_RscPingInterval;

        /// <summary>
        /// Debounces the lost-connection notice, so each ping pushes it out by another full
        /// interval.
        /// </summary>
        private Components.UI.Controls.Utilities.DebounceDispatcher m_DebounceRSCTimer = new Components.UI.Controls.Utilities.DebounceDispatcher();

        /// <summary>
        /// Counts T-bar events, stopping at 2; GetTbarChangeOrigin handles the first two events
        /// differently from all later ones.
        /// </summary>
        private int m_tbarChanges;

        /// <summary>
        /// Recording timecodes of up to ten bookmarks, oldest first.
        /// </summary>
        public List<double> m_BookMarkQueue = new List<double>();

        /// <summary>
        /// Index of the bookmark the next "goto-prevbookmark" jumps to; -1 before any bookmark is
        /// stored.
        /// </summary>
        public int m_BookMarkIndex = -1;

        /// <summary>
        /// Running repeaters for held buttons; StartRepeatingShortcut stops others of the same name
        /// before adding, so it adds at most one per shortcut name.
        /// </summary>
        private List<ShortcutRepeater> m_Repeaters = new List<ShortcutRepeater>();

        /// <summary>
        /// The position of a key in this list is the type number for bulk input changes: F1 to F12
        /// give 0 to 11, and Q to P along the top letter row give 12 to 21.
        /// </summary>
        private readonly List<System.Windows.Input.Key> m_BulkChangeKeys = new List<System.Windows.Input.Key>
        {
            System.Windows.Input.Key.F1,
            System.Windows.Input.Key.F2,
            System.Windows.Input.Key.F3,
            System.Windows.Input.Key.F4,
            System.Windows.Input.Key.F5,
            System.Windows.Input.Key.F6,
            System.Windows.Input.Key.F7,
            System.Windows.Input.Key.F8,
            System.Windows.Input.Key.F9,
            System.Windows.Input.Key.F10,
            System.Windows.Input.Key.F11,
            System.Windows.Input.Key.F12,
            System.Windows.Input.Key.Q,
            System.Windows.Input.Key.W,
            System.Windows.Input.Key.E,
            System.Windows.Input.Key.R,
            System.Windows.Input.Key.T,
            System.Windows.Input.Key.Y,
            System.Windows.Input.Key.U,
            System.Windows.Input.Key.I,
            System.Windows.Input.Key.O,
            System.Windows.Input.Key.P
        };

        /// <summary>
        /// Starts with every flag off, no jog history and no open clip, and reads the clip-created
        /// message format from the application resources.
        /// </summary>
        public Surface(MainController parentController, string surfaceCommand)
        {
            m_Parent = parentController;
            m_FastJog = false;
            m_TbarAltMode = false;
            m_IsTagging = false;
            m_LargeStepSize = false;
            m_CurrentJogValue = 0L;
            m_JogAnchorValue = 0L;
            m_LastJogEvent = DateTime.MinValue;
            string[] groupNames = new string[4]
            {
                ms_NavigationGroupName,
                ms_NavigationSelectionGroupName,
                ms_DigitsGroupName,
                ms_SelectTransitionGroupName
            };
            // Every group starts with no known mask. Digits repeat only while not tagging, which
            // is true here because IsTagging is still false; select-transition buttons fire once
            // per press; both navigation groups repeat.
            foreach (string text in groupNames)
            {
                m_GroupStates[text] = null;
                if (text == ms_DigitsGroupName)
                {
                    m_RepeatableStates[text] = !IsTagging;
                }
                else if (text == ms_SelectTransitionGroupName)
                {
                    m_RepeatableStates[text] = false;
                }
                else
                {
                    m_RepeatableStates[text] = true;
                }
            }
            m_incomplete_clip = null;
            // Used as a composite format string: {0} receives "ParentID-ID" in
            // ShowClipCreationMessage.
            m_created_clip_str_format = parentController.TheApp.Resources["txt_ef_created_clip"] as string;
        }

        public bool FastJog
        {
            get
            {
                return m_FastJog;
            }
            set
            {
                // The shortcut state is only sent when the value really changes, so setting the
                // same value again sends nothing.
                if (m_FastJog != value)
                {
                    m_FastJog = value;
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("fast-jog", m_FastJog);
                }
            }
        }

        public bool IsTagging
        {
            get
            {
                return m_IsTagging;
            }
            set
            {
                if (m_IsTagging != value)
                {
                    // The field changes before the window check, so with no MainWindow the flag
                    // flips but the digit repeat mode, the digit queue and the "tagging" state are
                    // left as they were.
                    m_IsTagging = value;
                    MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                    if (mainWindow == null)
                    {
                        return;
                    }
                    // Entering tagging leaves tag edit mode and lights the tag keys; leaving it
                    // clears the highlights.
                    if (m_IsTagging)
                    {
                        mainWindow.IsEditingTags = false;
                        mainWindow.SetTagsHighlighting();
                    }
                    else
                    {
                        mainWindow.ResetTagsHighlighting();
                    }
                    // Tag digits stop auto-repeating so a held button enters one digit rather than
                    // a stream, any digit repeater already running is stopped, and a partly typed
                    // number is dropped.
                    m_RepeatableStates[ms_DigitsGroupName] = ! m_IsTagging;
                    m_TagDigitsQueue.Clear();
                    StopRepeatingShortcut(ms_DigitsGroupName);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("tagging", m_IsTagging);
                }
            }
        }

        public bool TbarAltMode
        {
            get
            {
                return m_TbarAltMode;
            }
            set
            {
                if (m_TbarAltMode != value)
                {
                    m_TbarAltMode = value;
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("tbar-alt-mode", m_TbarAltMode);
                    // The lighting depends on the mode, because alternate mode folds brightness
                    // around the centre, so it is recomputed.
                    SetTbarLighting();
                }
            }
        }

        public int TicksPerRevolution
        {
            get
            {
                // Small-step surfaces report 480 ticks per turn, large-step ones 10.
                if (!m_LargeStepSize)
                {
                    return 480;
                }
                return 10;
            }
        }

        /// <summary>
        /// Closes the open clip at the current recording timecode and turns the "mark-in" lamp off;
        /// does nothing when no clip is open.
        /// </summary>
        public void CompleteClip()
        {
            if (m_incomplete_clip != null)
            {
                int trackNo;
                double trackStart;
                double currentTimecode;
                m_Parent.Model.GetRecordingStatus(out trackNo, out trackStart, out currentTimecode);
                m_incomplete_clip.Complete(currentTimecode, true);
                m_incomplete_clip = null;
                // Sends false here, since the field was cleared just before.
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("mark-in", m_incomplete_clip != null);
            }
        }

        /// <summary>
        /// Replays property-changed notifications to the parent for recording, active output, sync,
        /// active mode and playback state, so its handlers refresh the surface from the model, then
        /// resends this class's own lamp states, the auto-advance flag and the T-bar colour.
        /// </summary>
        public void SyncSurfaceToModel()
        {
            string[] recordingEvents = new string[3] { "Recording", "ActiveOutput", "SynchronizedOutputs" };
            foreach (string prop in recordingEvents)
            {
                m_Parent.MainModelPropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
            recordingEvents = new string[1] { "ActiveMode" };
            foreach (string prop in recordingEvents)
            {
                m_Parent.OutputModelPropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
            recordingEvents = new string[1] { "PlaybackState" };
            foreach (string prop in recordingEvents)
            {
                m_Parent.HudModelPropertyChanged(this, new PropertyChangedEventArgs(prop));
            }
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("fast-jog", FastJog);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("tagging", IsTagging);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("tbar-alt-mode", TbarAltMode);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("mark-in", m_incomplete_clip != null);
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null)
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("auto-advance-tagging", mainWindow.AutoAdvanceTags);
            }
            SetTbarLighting();
        }

        /// <summary>
        /// Binds every shortcut name to its handler. Names sharing a handler are told apart inside
        /// it by ShortcutName, and the "-states" names deliver whole button-group bitmasks to
        /// OnGroupStatesChanged.
        /// </summary>
        public void AttachToShortcuts()
        {
            Components.UI.Shortcuts.Shortcuts shortcuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
            shortcuts.AttachToShortcut("surface_connected", OnSurfaceConnected);
            shortcuts.AttachToShortcut("surface_disconnected", OnSurfaceDisconnected);
            shortcuts.AttachToShortcut("surface_connected_info", OnSurfaceConnectedInfo);
            shortcuts.AttachToShortcut("display_version", OnDisplayVersion);
            shortcuts.AttachToShortcut("record", OnRecordTriggered);
            shortcuts.AttachToShortcut("stop-record", OnRecordTriggered);
            shortcuts.AttachToShortcut("record_blink", OnRecordBlinkTriggered);
            shortcuts.AttachToShortcut("output", OnOutputTriggered);
            shortcuts.AttachToShortcut("output-sync", OnOutputSyncTriggered);
            shortcuts.AttachToShortcut("mode", OnModeTriggered);
            shortcuts.AttachToShortcut("mark-in", OnMarkInTriggered);
            shortcuts.AttachToShortcut("mark-in-update", OnMarkInTriggered);
            shortcuts.AttachToShortcut("mark-out", OnMarkOutTriggered);
            shortcuts.AttachToShortcut("mark-out-update", OnMarkOutTriggered);
            shortcuts.AttachToShortcut("set-bookmark", OnBookMarkTriggered);
            shortcuts.AttachToShortcut("goto-prevbookmark", OnBookMarkTriggered);
            shortcuts.AttachToShortcut("select-prev-row", OnSelectPrevRowTriggered);
            shortcuts.AttachToShortcut("select-prev-row-shft", OnSelectPrevRowTriggered);
            shortcuts.AttachToShortcut("select-prev-column", OnSelectPrevColumnTriggered);
            shortcuts.AttachToShortcut("select-next-row", OnSelectNextRowTriggered);
            shortcuts.AttachToShortcut("select-next-row-shft", OnSelectNextRowTriggered);
            shortcuts.AttachToShortcut("select-next-column", OnSelectNextColumnTriggered);
            shortcuts.AttachToShortcut("bank", OnBankTriggered);
            shortcuts.AttachToShortcut("page", OnPageTriggered);
            shortcuts.AttachToShortcut("esc", OnEscTriggered);
            shortcuts.AttachToShortcut("enter", OnEnterTriggered);
            shortcuts.AttachToShortcut("enter-shft", OnEnterTriggered);
            shortcuts.AttachToShortcut("add-to-list", OnAddToListTriggered);
            shortcuts.AttachToShortcut("play", OnPlayTriggered);
            shortcuts.AttachToShortcut("stop", OnStopTriggered);
            shortcuts.AttachToShortcut("play-speed", OnPlaySpeedTriggered);
            shortcuts.AttachToShortcut("jog", OnJogTriggered);
            shortcuts.AttachToShortcut("local-jog", OnJogTriggered);
            shortcuts.AttachToShortcut("fast-jog", OnFastJogTriggered);
            shortcuts.AttachToShortcut("edit-jog", OnEditJogTriggered);
            shortcuts.AttachToShortcut("edit-tbar", OnEditTBarTriggered);
            shortcuts.AttachToShortcut("edit-speed", OnEditSpeedTriggered);
            shortcuts.AttachToShortcut("loop", OnLoopTriggered);
            shortcuts.AttachToShortcut("remove", OnRemoveTriggered);
            shortcuts.AttachToShortcut("auto-advance-tagging", OnAutoAdvanceTaggingTriggered);
            shortcuts.AttachToShortcut("toggle-tags-panel", OnToggleTagsPanelTriggered);
            shortcuts.AttachToShortcut("tagging", OnTaggingTriggered);
            // Single digit presses, fired either directly by the surface or by
            // OnGroupStatesChanged and the repeaters after decoding the "digit-states" mask.
            shortcuts.AttachToShortcut(ms_DigitsGroupName, OnDigitTriggered);
            shortcuts.AttachToShortcut("cut", OnCutTriggered);
            shortcuts.AttachToShortcut("copy", OnCopyTriggered);
            shortcuts.AttachToShortcut("paste", OnPasteTriggered);
            shortcuts.AttachToShortcut("tbar", OnTbarChanged);
            shortcuts.AttachToShortcut("tbar-alt-mode", OnTbarAltModeTriggered);
            shortcuts.AttachToShortcut("publish", OnPublishTriggered);
            shortcuts.AttachToShortcut("grab", OnGrabTriggered);
            shortcuts.AttachToShortcut("goto-clip", OnGotoClipTriggered);
            shortcuts.AttachToShortcut("goto-angle", OnGotoAngleTriggered);
            shortcuts.AttachToShortcut("goto-angle-cue", OnGotoAngleTriggered);
            shortcuts.AttachToShortcut("goto-angle-offset", OnGoToAngleOffsetTriggered);
            shortcuts.AttachToShortcut("search", OnSearchTriggered);
            // Both navigation groups share one handler; the "sel" suffix adds Shift to the arrow
            // key.
            shortcuts.AttachToShortcut(ms_NavigationGroupName, OnNavigationTriggered);
            shortcuts.AttachToShortcut(ms_NavigationSelectionGroupName, OnNavigationTriggered);
            shortcuts.AttachToShortcut("navigation-tabs", OnTabNavigationTriggered);
            shortcuts.AttachToShortcut("navigation-tag-tabs", OnTagTabNavigationTriggered);
            // The four "-states" shortcuts carry bitmasks; OnGroupStatesChanged turns them back
            // into per-button "navigation", "navigation-sel", "digit" and "select-transition"
            // triggers.
            shortcuts.AttachToShortcut("navigation-states", OnGroupStatesChanged);
            shortcuts.AttachToShortcut("navigation-sel-states", OnGroupStatesChanged);
            shortcuts.AttachToShortcut(ms_DigitsGroupName + "-states", OnGroupStatesChanged);
            shortcuts.AttachToShortcut(ms_SelectTransitionGroupName + "-states", OnGroupStatesChanged);
            shortcuts.AttachToShortcut("goto-prev-clip", OnGotoPrevClipTriggered);
            shortcuts.AttachToShortcut("goto-next-clip", OnGotoNextClipTriggered);
            shortcuts.AttachToShortcut("goto-in-point", OnGotoInPointTriggered);
            shortcuts.AttachToShortcut("goto-out-point", OnGotoOutPointTriggered);
            shortcuts.AttachToShortcut("bulk-video-input-types-change", OnBulkChangeVideoTypesTriggered);
            shortcuts.AttachToShortcut("bulk-audio-input-types-change", OnBulkChangeAudioTypesTriggered);
            shortcuts.AttachToShortcut("dsk_take", OnDskTransitionTriggered);
            shortcuts.AttachToShortcut("dsk_auto", OnDskTransitionTriggered);
            // Output 0 gets "prev_jog" and every other index "prog_jog", since the condition
            // reduces to outputIndex == 0; OnOutputJogTriggered recovers the output index from the
            // name through Operations.GetOutputIndexForShortcut.
            for (int outputIndex = 0; outputIndex < m_Parent.Model.NumOutputs; outputIndex++)
            {
                string format = ((outputIndex == 0 && outputIndex < 2) ? "prev" : "prog");
                string arg = "jog";
                shortcuts.AttachToShortcut(string.Format("{0}_{1}", format, arg), OnOutputJogTriggered);
            }
        }

        /// <summary>
        /// Tracks the health of the remote surface from status strings. "rsc
        /// connected:&lt;interval&gt;:&lt;misses&gt;" sets the silence allowed before a
        /// lost-connection notice, each "rsc ping" restarts that wait, and "manual disconnected"
        /// posts a plain disconnect notice.
        /// </summary>
        private void OnSurfaceConnectedInfo(object sender, ShortcutEventArgs e)
        {
            if ((e.Value is string value) && value != null)
            {
                if (value.StartsWith("rsc connected"))
                {
                    // Expects exactly three parts: the prefix, the ping interval in seconds and
                    // the number of pings that may be missed.
                    var parts = value.Split(":");
                    List<string> val_list = parts.ToList<string>();
                    if(val_list is not null)
                    {
                        if((val_list.Count == 3) && (double.TryParse(val_list.ElementAt<string>(1), out double intervalSeconds)) && (int.TryParse(val_list.ElementAt<string>(2), out int missCount)))
                        {                            
                            // Only intervalSeconds is cast to int, so its fraction is dropped
                            // before multiplying: "2.5" with 3 misses gives 2 × 4 × 1000 = 8000
                            // ms. The +1 allows one interval beyond the missed count.
                            m_RscPingInterval = (int)intervalSeconds * (missCount + 1) * 1000;
                            // Schedules the critical notice at idle priority; each later ping
                            // debounces again with the same interval.
                            m_DebounceRSCTimer.Debounce(m_RscPingInterval, (action) => Components.UI.Config.NotificationSystem.Instance.AddMessage($"RSC Lost Connection... {Components.UI.Shortcuts.Shortcuts.GetShortcuts().CurrentSurfaceName} will likely need a reboot to reestablish connection.", Components.UI.Config.PriorityLevel.eCritical), null, System.Windows.Threading.DispatcherPriority.ApplicationIdle, null, false);
                        }
                        else
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                    }
                }
                else if(Components.UI.Controls.ControlsHelper.FastEquals(value, "manual disconnected"))
                {
                    // Debounces again with zero delay, no action and the last flag set, then posts
                    // a default-priority notice.
                    m_DebounceRSCTimer.Debounce(0, null, null, System.Windows.Threading.DispatcherPriority.Normal, null, true);
                    Components.UI.Config.NotificationSystem.Instance.AddMessage("Surface Disconnected", Components.UI.Config.PriorityLevel.eDefault);
                }
                else if (Components.UI.Controls.ControlsHelper.FastEquals(value, "rsc ping"))
                {
                    // Pings that arrive before any "rsc connected" message are ignored because no
                    // interval is known yet.
                    if (m_RscPingInterval != 0)
                    {
                        m_DebounceRSCTimer.Debounce(m_RscPingInterval, (action) => Components.UI.Config.NotificationSystem.Instance.AddMessage($"RSC Lost Connection... {Components.UI.Shortcuts.Shortcuts.GetShortcuts().CurrentSurfaceName} will likely need a reboot to reestablish connection.", Components.UI.Config.PriorityLevel.eCritical), null, System.Windows.Threading.DispatcherPriority.ApplicationIdle, null, false);
                    }
                }
            }
        }

        /// <summary>
        /// Drops partly typed tag digits so the next digit starts a new number.
        /// </summary>
        public void ClearTagsDigitQueue()
        {
            m_TagDigitsQueue.Clear();
        }

        private static void Swap<T>(ref T lhs, ref T rhs)
        {
            T val = lhs;
            lhs = rhs;
            rhs = val;
        }

        /// <summary>
        /// Sends the T-bar LED colour as a "0xRRGGBB" string in the "tbar-colors" state. The hue
        /// follows the active output's mode (blue for Clips, orange for Playlist, green for Live
        /// and Delayed) and the intensity follows the T-bar position.
        /// </summary>
        public void SetTbarLighting()
        {
            double brightness = m_CurrTbarValue;
            // Alternate mode folds the travel around the centre, so the light is dark at stop and
            // bright at either end: 0.5 gives 0, 0.25 gives 0.5 and 1.0 gives 1.
            if (TbarAltMode)
            {
                if (brightness > 0.5)
                {
                    brightness = (brightness - 0.5) / (1.0 - 0.5);
                }
                else
                {
                    brightness = (0.5 - brightness) / 0.5;
                }
            }
            // The 2.35 power keeps low positions dim: a brightness of 0.5 becomes about 0.196.
            float scaleFactor = (float)Math.Pow(brightness, 2.35);
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            // Without an active output model no colour is sent.
            if (outputModel == null)
            {
                return;
            }
            System.Windows.Media.Color MAX = new System.Windows.Media.Color();
            System.Windows.Media.Color MIN = new System.Windows.Media.Color();
            // Modes not listed below leave both colours at their default value.
            if (outputModel.ActiveMode == OutputModel.Mode.eClips)
            {
                MAX = System.Windows.Media.Color.FromRgb(0, 0, 100);
                MIN = System.Windows.Media.Color.FromRgb(0, 0, 4);
            }
            else if (outputModel.ActiveMode == OutputModel.Mode.ePlaylist)
            {
                MAX = System.Windows.Media.Color.FromRgb(90, 30, 0);
                MIN = System.Windows.Media.Color.FromRgb(6, 3, 0);
            }
            else if (outputModel.ActiveMode == OutputModel.Mode.eLive || outputModel.ActiveMode == OutputModel.Mode.eDelayed)
            {
                MAX = System.Windows.Media.Color.FromRgb(0, 90, 0);
                MIN = System.Windows.Media.Color.FromRgb(0, 6, 0);
            }
            // Blends from MIN at scaleFactor 0 to MAX at 1 with the Color channel operators, then
            // formats only the RGB bytes as hex.
            System.Windows.Media.Color color = (MAX - MIN) * scaleFactor + MIN;
            string notificationData = string.Format("0x{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("tbar-colors", notificationData);
        }

        private void OnSurfaceConnected(object sender, ShortcutEventArgs e)
        {
            // A null event or a value that is not a string leaves the step size unchanged.
            if (e != null)
            {
                if (!(e.Value is string text))
                {
                    return;
                }
                text = text.ToLowerInvariant();
                // The two named models use fine jog steps (480 ticks per turn); every other
                // surface name uses large steps. The comparison is case-insensitive because the
                // name is lowercased first.
                m_LargeStepSize = !(text == "shatner" || text == "3p-830");
            }
        }

        /// <summary>
        /// Forgets everything tied to the physical surface: step size, jog history, button masks
        /// (so the next report is compared with all released), running repeaters and partial tag
        /// digits.
        /// </summary>
        private void OnSurfaceDisconnected(object sender, ShortcutEventArgs e)
        {
            m_LargeStepSize = false;
            m_CurrentJogValue = 0L;
            m_JogAnchorValue = 0L;
            m_LastJogEvent = DateTime.MinValue;
            List<string> list = m_GroupStates.Keys.ToList();
            foreach (string item in list)
            {
                m_GroupStates[item] = null;
            }
            // Each repeater is cancelled and disposed before the list is emptied, so none keeps
            // firing after the surface is gone.
            foreach (ShortcutRepeater repeater in m_Repeaters)
            {
                repeater.Cancel();
                repeater.Dispose();
            }
            m_Repeaters.Clear();
            m_TagDigitsQueue.Clear();
        }

        /// <summary>
        /// Posts the product name, version id and build number, with the session tag on a second
        /// line, as a high-priority notice.
        /// </summary>
        private void OnDisplayVersion(object sender, ShortcutEventArgs e)
        {
            string productName = FrameWork.Versions.CLR.Access.Setting("/product/verbose_name");
            string versionId = FrameWork.Versions.CLR.Access.Setting("/product/version_id");
            string sessionTag = Components.UI.Config.SessionHandler.GetSessionHandler().GetSessionTag();
            Components.UI.Config.NotificationSystem.Instance.AddMessage(productName + " Build:  " + FrameWork.Versions.CLR.Access.Setting("/product/version_id") + "-" + Framework.UI.Admin.BuildNumber.GetBuildNumber() + "\n" + sessionTag, Components.UI.Config.PriorityLevel.eHigh);
        }

        private void OnRecordTriggered(object sender, ShortcutEventArgs e)
        {
            // "record" with a bool sets recording to that value; without a bool it only starts
            // recording and never stops it. "stop-record" stops recording.
            if (e.ShortcutName == "record")
            {
                // An external record press while already recording first resets the blink lamp and
                // then retriggers "record_blink" with true, which OnRecordBlinkTriggered turns
                // back on.
                if (m_Parent.Model.Recording && e.SenderName == "external")
                {
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_blink", false);
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("record_blink", m_Parent.Model.Recording);
                }

                if (e.Value is bool)
                {
                    m_Parent.Model.Recording = (bool)e.Value;
                }
                else if (!m_Parent.Model.Recording)
                {
                    m_Parent.Model.Recording = true;
                }
            }
            else if (e.ShortcutName == "stop-record")
            {
                m_Parent.Model.Recording = false;
            }
        }

        private void OnRecordBlinkTriggered(object sender, ShortcutEventArgs e)
        {
            // Only a boxed true turns the blink state on; false or any other value leaves it
            // alone.
            if (e.Value != null && e.Value.GetType() == typeof(bool) && (e.Value as bool?).GetValueOrDefault())
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("record_blink", true);
            }
        }

        private void OnOutputTriggered(object sender, ShortcutEventArgs e)
        {
            if (e.Value is int value)
            {
                // Values outside 0 to NumOutputs − 1 are ignored, so the active output never
                // points past the outputs.
                if (value < 0 || value >= m_Parent.Model.NumOutputs)
                {
                    return;
                }
                m_Parent.Model.ActiveOutput = value;
            }
        }

        private void OnOutputSyncTriggered(object sender, ShortcutEventArgs e)
        {
            // Toggles output sync unless a bool supplies the new value; the resolved value is
            // written back into e.Value so the sender sees the final state.
            bool synchronized = !m_Parent.Model.SynchronizedOutputs;
            if (e != null && e.Value != null && e.Value is bool)
            {
                synchronized = (bool)e.Value;
            }
            e.Value = synchronized;
            m_Parent.Model.SynchronizedOutputs = synchronized;
        }

        private void OnModeTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int))
            {
                return;
            }
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            if (outputModel != null)
            {
                // Button index 0 to 3 maps to Clips, Playlist, Live and Delayed; other indexes are
                // ignored.
                int modeIndex = (int)e.Value;
                OutputModel.Mode[] modes = new OutputModel.Mode[4]
                {
                    OutputModel.Mode.eClips,
                    OutputModel.Mode.ePlaylist,
                    OutputModel.Mode.eLive,
                    OutputModel.Mode.eDelayed
                };
                if (modeIndex < 0 || modeIndex >= modes.Length)
                {
                    return;
                }
                // Only choosing Live while outputs are synchronized switches every output; every
                // other case changes just the active output.
                if (!m_Parent.Model.SynchronizedOutputs || modes[modeIndex] != OutputModel.Mode.eLive)
                {
                    // Pressing the mode that is already active changes nothing and only returns
                    // keyboard focus to the main window.
                    if (outputModel.ActiveMode == modes[modeIndex])
                    {
                        if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
                        {
                            mainWindow.RestoreFocus();
                        }
                    }
                    else
                    {
                        // The mode change is skipped when the application's main window is not a
                        // MainWindow.
                        if (!(System.Windows.Application.Current.MainWindow is MainWindow))
                        {
                            return;
                        }
                        outputModel.ActiveMode = modes[modeIndex];
                    }
                    return;
                }
                for (int i = 0; i < m_Parent.Model.NumOutputs; i++)
                {
                    outputModel = m_Parent.Model.Output(i);
                    if (outputModel != null)
                    {
                        outputModel.ActiveMode = modes[modeIndex];
                    }
                }
            }
        }

        /// <summary>
        /// Opens a clip at the current timecode. Outside Delayed mode, an "update" press in Clips
        /// or Playlist mode moves the player's in point instead, and a press while not recording
        /// starts recording with reason eMarkIn so RecordStartedCallback opens the clip at the
        /// record start.
        /// </summary>
        private void OnMarkInTriggered(object sender, ShortcutEventArgs e)
        {
            OutputModel output = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (output == null || activePlaya == null)
            {
                return;
            }
            bool isDelayed = output.ActiveMode == OutputModel.Mode.eDelayed;
            // Live mode never counts as an update, so "mark-in-update" there acts like "mark-in".
            bool isUpdate = output.ActiveMode != OutputModel.Mode.eLive && e.ShortcutName.EndsWith("update");
            double settingsFrameRate = m_Parent.TheApp.Settings.FrameRate;
            // Supplies the recording track and its start; currentTimecode is the record head
            // unless Delayed mode replaces it below.
            m_Parent.Model.GetRecordingStatus(out int recordingTrackNo, out double trackStart, out double currentTimecode);
            if (!isDelayed)
            {
                if (isUpdate)
                {
                    activePlaya.UpdateIn();
                    return;
                }
                if (!m_Parent.Model.Recording)
                {
                    m_Parent.Model.Record(MainModel.RecordReasonEnum.eMarkIn);
                    return;
                }
            }
            else
            {
                // Delayed mode marks against the clip being replayed, and needs both a delayed
                // clip and an active project.
                if (output.DelayedModeClip == null)
                {
                    return;
                }
                if (!activePlaya.ProjectActive)
                {
                    return;
                }
                // The replay position, not the record head, becomes the in point.
                currentTimecode = output.HUD.CurrentItemTimecode;
                int trackNo = output.DelayedModeClip.TrackNo;
                // When the replayed clip lies on a different track from the one recording, a
                // complete clip from the replay position to that track's end is created at once,
                // and no clip is left open.
                if (trackNo != recordingTrackNo)
                {
                    m_Parent.Model.GetTrackInfo(trackNo, out trackStart, out double trackEnd);
                    Clip clip = new Clip(trackNo, settingsFrameRate, trackStart, trackEnd, currentTimecode, trackEnd);
                    output.Clips.Add(clip);
                    output.Clips.ReSyncID(output.Clips.Count - 1, 1);
                    m_Parent.ClipAdded(clip, output.LiveCamera);
                    ShowClipCreationMessage(clip);
                    return;
                }
            }
            // An open clip that is still the last entry of the current clip list only gets a new
            // in point; otherwise it is closed at this timecode and a new one is opened below.
            if (m_incomplete_clip != null)
            {
                ClipsModel clips = output.Clips;
                if (clips.Count > 0 && clips[clips.Count - 1] == m_incomplete_clip)
                {
                    m_incomplete_clip.UpdateIn(currentTimecode, true);
                }
                else
                {
                    m_incomplete_clip.Complete(currentTimecode, true);
                    m_incomplete_clip = null;
                }
            }
            if (m_incomplete_clip == null)
            {
                // Only Live and Delayed modes tag the new clip with the live camera; other modes
                // pass -1.
                int liveSource = -1;
                if (output.ActiveMode == OutputModel.Mode.eLive || output.ActiveMode == OutputModel.Mode.eDelayed)
                {
                    liveSource = output.LiveCamera;
                }
                // This becomes the open clip; its out point is set later through Complete by
                // mark-out, CompleteClip, RecordStartedCallback or the next mark-in.
                m_incomplete_clip = new Clip(recordingTrackNo, settingsFrameRate, trackStart, currentTimecode);
                output.Clips.Add(m_incomplete_clip);
                output.Clips.ReSyncID(output.Clips.Count - 1, 1);
                m_Parent.ClipAdded(m_incomplete_clip, liveSource);
                ShowClipCreationMessage(m_incomplete_clip);
            }
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("mark-in", m_incomplete_clip != null);
        }

        /// <summary>
        /// Closes the open clip at the current timecode or, when none is open, creates a complete
        /// clip that ends now and starts one preroll earlier. Update presses and the not-recording
        /// case mirror mark-in, using UpdateOut and reason eMarkOut.
        /// </summary>
        private void OnMarkOutTriggered(object sender, ShortcutEventArgs e)
        {
            OutputModel output = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (output == null || activePlaya == null)
            {
                return;
            }
            bool isDelayed = output.ActiveMode == OutputModel.Mode.eDelayed;
            bool isUpdate = output.ActiveMode != OutputModel.Mode.eLive && e.ShortcutName.EndsWith("update");
            double settingsFrameRate = m_Parent.TheApp.Settings.FrameRate;
            m_Parent.Model.GetRecordingStatus(out int clipTrackNo, out double trackStart, out double currentTimecode);
            if (!isDelayed)
            {
                if (isUpdate)
                {
                    activePlaya.UpdateOut();
                    return;
                }
                if (!m_Parent.Model.Recording)
                {
                    m_Parent.Model.Record(MainModel.RecordReasonEnum.eMarkOut);
                    return;
                }
            }
            else
            {
                if (output.DelayedModeClip == null)
                {
                    return;
                }
                if (!activePlaya.ProjectActive)
                {
                    return;
                }
                currentTimecode = output.HUD.CurrentItemTimecode;
                int trackNo = output.DelayedModeClip.TrackNo;
                // Delayed mode on a different track: the new clip goes on the replayed clip's
                // track, with its start taken from that track's info.
                if (trackNo != clipTrackNo)
                {
                    clipTrackNo = trackNo;
                    m_Parent.Model.GetTrackInfo(clipTrackNo, out trackStart, out var _);
                }
            }
            if (m_incomplete_clip != null)
            {
                m_incomplete_clip.Complete(currentTimecode, true);
                m_incomplete_clip = null;
            }
            else
            {
                int liveSource = -1;
                if (output.ActiveMode == OutputModel.Mode.eLive || output.ActiveMode == OutputModel.Mode.eDelayed)
                {
                    liveSource = output.LiveCamera;
                }
                // The in point is now minus the preroll but never before the track start: at 12 s
                // with a 10 s preroll and a track start of 5 s the clip runs from 5 to 12.
                // double.MaxValue fills the track-end argument.
                Clip clip = new Clip(clipTrackNo, settingsFrameRate, trackStart, double.MaxValue, Math.Max(trackStart, currentTimecode - GetMarkOutPreroll()), currentTimecode);
                output.Clips.Add(clip);
                output.Clips.ReSyncID(output.Clips.Count - 1, 1);
                m_Parent.ClipAdded(clip, liveSource);
                ShowClipCreationMessage(clip);
            }
            // Publishes the outcome to the surface: the "mark-in" lamp, then the open clip's id
            // and times, or -1 values when no clip is open.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("mark-in", m_incomplete_clip != null);
            if (m_incomplete_clip != null)
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("new_event_id", $"{m_incomplete_clip.ParentID}-{m_incomplete_clip.ID}");
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("new_event_in", m_incomplete_clip.InTC);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("new_event_out", m_incomplete_clip.OutTC);
            }
            else
            {
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("new_event_id", "-1");
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("new_event_in", -1);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetAndSendState("new_event_out", -1);
            }
        }

        /// <summary>
        /// Formats the controller's preroll with one decimal and runs it through the timecode
        /// string parser to get seconds at the current frame rate.
        /// </summary>
        private double GetMarkOutPreroll()
        {
            return Framework.UI.TimeCodeUtilities.ConvertStringToSeconds(m_Parent.MarkOutPreroll.ToString("0.0"), m_Parent.TheApp.Settings.FrameRate, 0.0);
        }

        /// <summary>
        /// "set-bookmark" while recording stores the record head; "goto-prevbookmark" replays
        /// stored bookmarks newest first, cycling round.
        /// </summary>
        private void OnBookMarkTriggered(object sender, ShortcutEventArgs e)
        {
            OutputModel output = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (output == null || activePlaya == null)
            {
                return;
            }
            bool isDelayed = output.ActiveMode == OutputModel.Mode.eDelayed;
            bool isPrevBookmark = e.ShortcutName.EndsWith("prevbookmark");
            _ = m_Parent.TheApp.Settings.FrameRate;
            m_Parent.Model.GetRecordingStatus(out var _, out _, out var currentTimecode);
            if (!isPrevBookmark && m_Parent.Model.Recording)
            {
                // Keeps the newest ten: the eleventh drops the oldest, and the cursor moves to the
                // newest.
                m_BookMarkQueue.Add(currentTimecode);
                if (m_BookMarkQueue.Count > 10)
                {
                    m_BookMarkQueue.RemoveAt(0);
                }
                m_BookMarkIndex = m_BookMarkQueue.Count - 1;
            }
            else
            {
                // Returns for an empty list and for "set-bookmark" while not recording; the
                // non-short-circuit | evaluates both sides, neither of which has side effects.
                if ((m_BookMarkQueue.Count <= 0) | !isPrevBookmark)
                {
                    return;
                }
                if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
                {
                    // Clears the delayed clip before jumping, then renders the bookmarked time
                    // from the live camera.
                    output.DelayedModeClip = null;
                    mainWindow.RenderBookMarkTime(activePlaya, output.LiveCamera, m_BookMarkQueue[m_BookMarkIndex], isDelayed);
                }
                // Steps the cursor back for the next press and wraps from the oldest to the
                // newest: with three bookmarks, presses show 2, 1, 0 and then 2 again.
                if (m_BookMarkIndex == 0)
                {
                    m_BookMarkIndex = m_BookMarkQueue.Count - 1;
                }
                else
                {
                    m_BookMarkIndex--;
                }
            }
        }

        /// <summary>
        /// Receives the new track and start time when recording starts; closes any clip left open
        /// on the previous track, then creates the clip asked for by the mark that started
        /// recording.
        /// </summary>
        public void RecordStartedCallback(int track_no, double timecode, MainModel.RecordReasonEnum reason)
        {
            if (m_incomplete_clip != null)
            {
                // Closes the old clip at the previous track's end (track_no − 1); if that lookup
                // fails, the clip is dropped from tracking without an out point.
                if (m_Parent.Model.GetTrackInfo(track_no - 1, out var _, out var out_timecode))
                {
                    m_incomplete_clip.Complete(out_timecode, true);
                }
                m_incomplete_clip = null;
            }
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            double settingsFrameRate = m_Parent.TheApp.Settings.FrameRate;
            int liveSource = -1;
            if (outputModel.ActiveMode == OutputModel.Mode.eLive || outputModel.ActiveMode == OutputModel.Mode.eDelayed)
            {
                liveSource = outputModel.LiveCamera;
            }
            if (reason == MainModel.RecordReasonEnum.eMarkIn)
            {
                // Mark-in: an open clip starting at the record start.
                m_incomplete_clip = new Clip(track_no, settingsFrameRate, timecode, timecode);
                outputModel.Clips.Add(m_incomplete_clip);
                outputModel.Clips.ReSyncID(outputModel.Clips.Count - 1, 1);
                m_Parent.ClipAdded(m_incomplete_clip, liveSource);
                ShowClipCreationMessage(m_incomplete_clip);
            }
            else if (reason == MainModel.RecordReasonEnum.eMarkOut)
            {
                // Mark-out: a one-frame clip at the record start; at 25 fps it runs from timecode
                // to timecode + 0.04.
                Clip clip = new Clip(track_no, settingsFrameRate, timecode, double.MaxValue, timecode, timecode + 1.0 / settingsFrameRate);
                outputModel.Clips.Add(clip);
                outputModel.Clips.ReSyncID(outputModel.Clips.Count - 1, 1);
                m_Parent.ClipAdded(clip, liveSource);
                ShowClipCreationMessage(clip);
                m_incomplete_clip = null;
            }
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("mark-in", m_incomplete_clip != null);
        }

        private void ShowClipCreationMessage(Clip clip)
        {
            // The id is shown as "ParentID-ID", for example "3-12", inside the resource format.
            string arg = string.Format("{0}-{1}", clip.ParentID, clip.ID);
            string message = string.Format(m_created_clip_str_format, arg);
            Components.UI.Config.NotificationSystem.Instance.AddMessage(message, Components.UI.Config.PriorityLevel.eHigh);
        }

        private void OnSelectPrevRowTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                // Moves the clip selection one row up; the "shft" variant extends the selection
                // instead of replacing it.
                bool shouldExtendSelection = e.ShortcutName.EndsWith("shft");
                mainWindow.MoveClipSelection(-1, true, false, shouldExtendSelection);
            }
        }

        private void OnSelectPrevColumnTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                // Column moves never extend the selection.
                mainWindow.MoveClipSelection(-1, false, false, false);
            }
        }

        private void OnSelectNextRowTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                // One row down, extending the selection for the "shft" variant.
                bool shouldExtendSelection = e.ShortcutName.EndsWith("shft");
                mainWindow.MoveClipSelection(1, true, false, shouldExtendSelection);
            }
        }

        private void OnSelectNextColumnTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.MoveClipSelection(1, false, false, false);
            }
        }

        private void OnBankTriggered(object sender, ShortcutEventArgs e)
        {
            // Jumps to the first page of a bank. Ignored unless the value is an int and the main
            // window is a MainWindow.
            if (!(e.Value is int) || !(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            int bank = (int)e.Value;
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            OutputModel.Mode activeMode = outputModel.ActiveMode;
            if (activeMode == OutputModel.Mode.eClips)
            {
                System.Collections.ObjectModel.ObservableCollection<ClipsModel> clips = m_Parent.Model.Clips;
                // The list index is bank × MaxPagesPerBank: bank 2 with 8 pages per bank gives
                // list 16; a bank past the end is ignored.
                int clipsIndex = bank * mainWindow.MaxPagesPerBank;
                if (clipsIndex >= clips.Count)
                {
                    return;
                }
                outputModel.Clips = clips[clipsIndex];
            }
            else
            {
                if (activeMode != OutputModel.Mode.ePlaylist)
                {
                    // In Live and Delayed mode with more than four inputs, the bank selects camera
                    // bank + 4; with four or fewer inputs nothing happens.
                    if ((activeMode == OutputModel.Mode.eLive || activeMode == OutputModel.Mode.eDelayed) && m_Parent.Model.NumInputs > 4)
                    {
                        outputModel.LiveCamera = bank + 4;
                    }
                    return;
                }
                System.Collections.ObjectModel.ObservableCollection<PlaylistModel> playlists = m_Parent.Model.Playlists;
                int playlistIndex = bank * mainWindow.MaxPagesPerBank;
                if (playlistIndex < playlists.Count)
                {
                    outputModel.Playlist = playlists[playlistIndex];
                }
            }
        }

        /// <summary>
        /// Picks a page within the current bank of clip lists or playlists, or a camera in the live
        /// modes.
        /// </summary>
        private void OnPageTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int) || !(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            int page = (int)e.Value;
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            OutputModel.Mode activeMode = outputModel.ActiveMode;
            if (activeMode == OutputModel.Mode.eClips)
            {
                System.Collections.ObjectModel.ObservableCollection<ClipsModel> clips = m_Parent.Model.Clips;
                // The bank start is the current list index rounded down to a multiple of
                // MaxPagesPerBank: index 19 with 8 pages and page 2 gives 16 + 2 = 18. A list that
                // is not found (IndexOf −1) truncates to 0, so the page counts from the first
                // bank.
                int clipsIndex = (int)((double)clips.IndexOf(outputModel.Clips) / (double)mainWindow.MaxPagesPerBank) * mainWindow.MaxPagesPerBank + page;
                if (clipsIndex < clips.Count)
                {
                    outputModel.Clips = clips[clipsIndex];
                }
            }
            else
            {
                if (activeMode == OutputModel.Mode.ePlaylist)
                {
                    System.Collections.ObjectModel.ObservableCollection<PlaylistModel> playlists = m_Parent.Model.Playlists;
                    int playlistIndex = (int)((double)playlists.IndexOf(outputModel.Playlist) / (double)mainWindow.MaxPagesPerBank) * mainWindow.MaxPagesPerBank + page;
                    if (playlistIndex < playlists.Count)
                    {
                        outputModel.Playlist = playlists[playlistIndex];
                    }
                    return;
                }
                if (activeMode == OutputModel.Mode.eLive || activeMode == OutputModel.Mode.eDelayed)
                {
                    // In the live modes the page number is the camera index directly.
                    outputModel.LiveCamera = page;
                }
            }
        }

        /// <summary>
        /// While tagging, digits build a tag number; otherwise each digit is sent as a number key
        /// press to the focused control.
        /// </summary>
        private void OnDigitTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int))
            {
                return;
            }
            int digit = (int)e.Value;
            if (IsTagging)
            {
                if (!(m_Parent.TheApp.MainWindow is MainWindow mainWindow))
                {
                    return;
                }
                // A digit is accepted only if it is below the current tag set's count and the text
                // box is editable; other digits are dropped without touching the queue.
                if (mainWindow.CurrentTag != null && digit >= 0 && mainWindow.CurrentTag.Count > digit && !mainWindow.UniversalTextBox.IsReadOnly)
                {
                    m_TagDigitsQueue.Add(digit);
                    // With more than ten tags the first digit picks a row, which is highlighted
                    // along with the columns while the next digit is awaited.
                    if (m_TagDigitsQueue.Count == 1 && mainWindow.CurrentTag.HasMoreThan10Tags)
                    {
                        mainWindow.HighlightTagRowAt(m_TagDigitsQueue[0]);
                        mainWindow.HighlightTagColumns();
                    }
                    // Digits combine as decimal, 1 then 3 giving 13; the queue is cleared before
                    // activation so the next tag starts fresh.
                    if (m_TagDigitsQueue.Count == mainWindow.NumDigitsToActivateTag)
                    {
                        int tagId = 0;
                        for (int i = 0; i < m_TagDigitsQueue.Count; i++)
                        {
                            tagId = tagId * 10 + m_TagDigitsQueue[i];
                        }
                        m_TagDigitsQueue.Clear();
                        mainWindow.ActivateTag(tagId);
                    }
                }
            }
            else
            {
                // Key.D0 to Key.D9 are consecutive, so digit n maps to D0 + n. The range check
                // drops everything else; a value of 10, for instance, lands on a defined letter
                // key and is rejected.
                int keyValue = (int)System.Windows.Input.Key.D0 + digit;
                if (!Enum.IsDefined(typeof(System.Windows.Input.Key), keyValue))
                {
                    return;
                }
                System.Windows.Input.Key key = (System.Windows.Input.Key)Enum.ToObject(typeof(System.Windows.Input.Key), keyValue);
                if (key >= System.Windows.Input.Key.D0 && key <= System.Windows.Input.Key.D9)
                {
                    UiUtils.SendKeys(key);
                }
            }
        }

        /// <summary>
        /// Closes popups and cancels edits, resets and reapplies tag highlighting, drops partial
        /// tag digits and then forwards Escape to the focused element.
        /// </summary>
        private void OnEscTriggered(object sender, ShortcutEventArgs e)
        {
            if (m_Parent.TheApp.MainWindow is MainWindow mainWindow)
            {
                mainWindow.ClosePopups();
                mainWindow.CancelEdits();
                mainWindow.ResetTagsHighlighting();
                mainWindow.SetTagsHighlighting();
            }
            m_TagDigitsQueue.Clear();
            UiUtils.SendKeys(System.Windows.Input.Key.Escape);
        }

        private void OnEnterTriggered(object sender, ShortcutEventArgs e)
        {
            // Sends Return, with Shift for the "enter-shft" shortcut.
            UiUtils.SendKeys(e.ShortcutName.EndsWith("shft") ? System.Windows.Input.ModifierKeys.Shift : System.Windows.Input.ModifierKeys.None, System.Windows.Input.Key.Return);
        }

        private void OnAddToListTriggered(object sender, ShortcutEventArgs e)
        {
            if (m_Parent.TheApp.MainWindow is MainWindow mainWindow)
            {
                mainWindow.AddSelectedClipsToPlaylist();
            }
        }

        private void OnPlayTriggered(object sender, ShortcutEventArgs e)
        {
            // Nothing happens without an active player, while it renders to a file, or when the
            // active output is Live.
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (activePlaya == null || activePlaya.IsRenderingToFile)
            {
                return;
            }
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            if (outputModel != null && outputModel.ActiveMode == OutputModel.Mode.eLive)
            {
                return;
            }
            // Synchronized: any Live output switches to Delayed while recording, outputs stopped
            // at the project end rewind to item 0, and if no output is already running or stuck in
            // Live, PlayAll starts them together; otherwise each non-live output plays separately.
            if (m_Parent.Model.SynchronizedOutputs)
            {
                bool allOutputsAtBeginning = true;
                for (int i = 0; i < m_Parent.Model.NumOutputs; i++)
                {
                    outputModel = m_Parent.Model.Output(i);
                    activePlaya = m_Parent.Playa(i);
                    if (outputModel.ActiveMode == OutputModel.Mode.eLive)
                    {
                        if (m_Parent.Model.Recording)
                        {
                            outputModel.ActiveMode = OutputModel.Mode.eDelayed;
                        }
                        else
                        {
                            allOutputsAtBeginning = false;
                        }
                    }
                    else if (!activePlaya.IsStopped())
                    {
                        allOutputsAtBeginning = false;
                    }
                    else if (activePlaya.IsStoppedAtProjectEnd())
                    {
                        activePlaya.SeekToPlaylistItem(0);
                    }
                }
                if (allOutputsAtBeginning)
                {
                    m_Parent.PlayAll();
                    return;
                }
                // Runs after the first loop, so outputs switched to Delayed there are played here
                // as well.
                for (int j = 0; j < m_Parent.Model.NumOutputs; j++)
                {
                    if (m_Parent.Model.Output(j).ActiveMode != OutputModel.Mode.eLive)
                    {
                        m_Parent.Playa(j).Play(true);
                    }
                }
            }
            else
            {
                // At the project end playback restarts from the first item.
                if (activePlaya.IsStoppedAtProjectEnd())
                {
                    activePlaya.SeekToPlaylistItem(0);
                }
                activePlaya.Play(true);
            }
        }

        /// <summary>
        /// Stops playback; a Live output is switched to Delayed first while recording, so it has a
        /// player to stop.
        /// </summary>
        private void OnStopTriggered(object sender, ShortcutEventArgs e)
        {
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (activePlaya == null || activePlaya.IsRenderingToFile)
            {
                return;
            }
            OutputModel outputModel;
            if (m_Parent.Model.SynchronizedOutputs)
            {
                // The flag stays true only when every output's player reports not stopped and no
                // output remains Live; then StopAll stops them together, otherwise each non-live
                // player stops separately.
                bool allOutputsInactive = true;
                for (int i = 0; i < m_Parent.Model.NumOutputs; i++)
                {
                    outputModel = m_Parent.Model.Output(i);
                    if (outputModel.ActiveMode == OutputModel.Mode.eLive)
                    {
                        if (m_Parent.Model.Recording)
                        {
                            outputModel.ActiveMode = OutputModel.Mode.eDelayed;
                        }
                        else
                        {
                            allOutputsInactive = false;
                        }
                    }
                    else if (m_Parent.Playa(i).IsStopped())
                    {
                        allOutputsInactive = false;
                    }
                }
                if (allOutputsInactive)
                {
                    m_Parent.StopAll();
                    return;
                }
                for (int j = 0; j < m_Parent.Model.NumOutputs; j++)
                {
                    if (m_Parent.Model.Output(j).ActiveMode != OutputModel.Mode.eLive)
                    {
                        m_Parent.Playa(j).Stop();
                    }
                }
            }
            else
            {
                outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
                if (outputModel != null && outputModel.ActiveMode == OutputModel.Mode.eLive && m_Parent.Model.Recording)
                {
                    outputModel.ActiveMode = OutputModel.Mode.eDelayed;
                }
                if (outputModel.ActiveMode != OutputModel.Mode.eLive)
                {
                    activePlaya.Stop();
                }
            }
        }

        /// <summary>
        /// Estimates the T-bar position the current move started from; OnTbarChanged turns it into
        /// the ramp origin that HandlePlaySpeedChange uses as one bound of the pick-up range.
        /// </summary>
        private double GetTbarChangeOrigin(double currTbarValue)
        {
            double result = 0.0;
            // From the third event on, the origin is simply the previous position.
            if (m_tbarChanges > 1)
            {
                result = m_CurrTbarValue;
            }
            else
            {
                // Second event: the origin is extrapolated one step further back, so 0.3 then 0.35
                // gives 0.35 − 2 × 0.05 = 0.25, clamped to 0..1; a rising move from below 0.05 is
                // taken to start at 0.
                if (m_tbarChanges > 0)
                {
                    double delta = currTbarValue - m_CurrTbarValue;
                    if (m_CurrTbarValue < 0.05 && delta > 0.0)
                    {
                        result = 0.0;
                    }
                    else
                    {
                        result = currTbarValue - 2.0 * delta;
                        result = Math.Max(0.0, Math.Min(1.0, result));
                    }
                }
                else
                {
                    // First event: the origin is the new position itself, so equal speeds come out
                    // and no change is applied.
                    result = currTbarValue;
                }
                // The count stops at 2, because this branch only runs while it is 0 or 1.
                m_tbarChanges++;
            }
            return result;
        }

        private void OnTbarChanged(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is double))
            {
                return;
            }
            // Non-double values are ignored, so the T-bar must send a double position.
            double position = (double)e.Value;
            double positionScale = 0.0;
            // The origin has to be computed before m_CurrTbarValue is overwritten, because it
            // reads the previous value.
            double currGold = GetTbarChangeOrigin(position);
            double prevGold = 0.0;
            m_CurrTbarValue = position;
            if (TbarAltMode)
            {
                double deadZonePercent = ms_TbarDeadZonePct / 100.0;
                double deadZoneLow = 0.5 - deadZonePercent;
                double deadZoneHigh = 0.5 + deadZonePercent;
                // Alternate mode: below the dead zone 0..0.45 maps to −1..0, above it 0.55..1 maps
                // to 0..1, both scaled by 200 percent; inside the dead zone the scale stays 0, so
                // speed is 0. For example 0.225 gives −0.5 and so −100, reverse at normal speed.
                if (position <= deadZoneLow || deadZoneHigh <= position)
                {
                    position = ((position < 0.5) ? (position / deadZoneLow - 1.0) : ((position - deadZoneHigh) / (1.0 - deadZoneHigh)));
                    positionScale = ms_MaxPlaySpeedFromTbar;
                }
                // The origin goes through the same mapping so both speeds are comparable.
                if (currGold <= deadZoneLow || deadZoneHigh <= currGold)
                {
                    currGold = ((currGold < 0.5) ? (currGold / deadZoneLow - 1.0) : ((currGold - deadZoneHigh) / (1.0 - deadZoneHigh)));
                    prevGold = ms_MaxPlaySpeedFromTbar;
                }
            }
            else
            {
                // Normal mode: 0..1 maps linearly to 0..100 percent for both the position and the
                // origin.
                positionScale = (prevGold = 100.0);
            }
            int speed = (int)Math.Floor(positionScale * position);
            int rampedFromSpeed = (int)Math.Floor(prevGold * currGold);
            // Equal speeds, such as on the first event or a small move that floors to the same
            // percent, send nothing.
            if (speed != rampedFromSpeed)
            {
                HandlePlaySpeedChange(speed, rampedFromSpeed);
            }
            SetTbarLighting();
        }

        /// <summary>
        /// Reports the speed the T-bar currently asks for as a reduced fraction of normal speed,
        /// using the same mapping as OnTbarChanged without the origin: 0.75 in normal mode is 75,
        /// giving 3/4; the dead zone gives 0/1.
        /// </summary>
        public void GetCurrentTbarSpeed(out int speedNum, out int speedDen)
        {
            double position = m_CurrTbarValue;
            double positionScale = 0.0;
            if (TbarAltMode)
            {
                double deadZonePercent = ms_TbarDeadZonePct / 100.0;
                double deadZoneLow = 0.5 - deadZonePercent;
                double deadZoneHigh = 0.5 + deadZonePercent;
                if (position <= deadZoneLow || deadZoneHigh <= position)
                {
                    position = ((position < 0.5) ? (position / deadZoneLow - 1.0) : ((position - deadZoneHigh) / (1.0 - deadZoneHigh)));
                    positionScale = ms_MaxPlaySpeedFromTbar;
                }
            }
            else
            {
                positionScale = 100.0;
            }
            int speed = (int)Math.Floor(positionScale * position);
            // ComputeGCD returns a negative divisor for negative speeds (−50 gives −50), so it is
            // made positive to keep the sign on the numerator: −50 becomes −1/2.
            int divisor = ComputeGCD(speed, 100);
            if (divisor < 0)
            {
                divisor = -divisor;
            }
            speedNum = speed / divisor;
            speedDen = 100 / divisor;
        }

        private void OnTbarAltModeTriggered(object sender, ShortcutEventArgs e)
        {
            // Sets the mode from a bool or toggles it otherwise, and writes the result back into
            // e.Value.
            bool altMode = (!(e.Value is bool)) ? (!TbarAltMode) : ((bool)e.Value);
            e.Value = altMode;
            TbarAltMode = altMode;
        }

        /// <summary>
        /// Applies a speed in percent, where rampedFrom is the speed at which the control's move
        /// started.
        /// </summary>
        private void HandlePlaySpeedChange(int speed, int rampedFrom)
        {
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (activePlaya == null)
            {
                return;
            }
            int delta = speed - rampedFrom;
            double low;
            double high;
            // low and high bound the range swept by this move, as fractions of normal speed.
            if (delta >= 0)
            {
                low = (double)rampedFrom / 100.0;
                high = (double)speed / 100.0;
            }
            else
            {
                low = (double)speed / 100.0;
                high = (double)rampedFrom / 100.0;
            }
            bool apply = true;
            // Pick-up rule: while playing, a moving control only takes over once its swept range
            // includes the player's current speed. Playing at 1.0, a move from 30 to 40 percent is
            // ignored, one from 95 to 105 percent is applied. A move to 0 in normal mode is
            // applied regardless.
            if (delta != 0 && activePlaya.IsPlaying() && (speed != 0 || m_TbarAltMode))
            {
                activePlaya.GetPlaySpeed(out var speedNum, out var speedDen);
                double currentSpeed = (double)speedNum / (double)speedDen;
                apply = currentSpeed >= low && currentSpeed <= high;
            }
            if (!apply)
            {
                return;
            }
            // Only a move from 0 to a non-zero speed also starts playback; play-speed presses pass
            // equal values and so never start it.
            bool startsPlayback = rampedFrom == 0 && speed != 0;
            // Reduces speed/100 to lowest terms, for example 30 percent to 3/10.
            int divisor = ComputeGCD(speed, 100);
            if (divisor < 0)
            {
                divisor = -divisor;
            }
            int numerator = speed / divisor;
            int denominator = 100 / divisor;
            if (m_Parent.Model.SynchronizedOutputs)
            {
                // Synchronized: if no output is Live and every player should be playing, or this
                // move starts playback, SetPlaySpeedAll sets them together; otherwise each player
                // gets the speed and, when starting, each non-live one plays.
                bool allPlaybacksActive = true;
                for (int i = 0; i < m_Parent.Model.NumOutputs; i++)
                {
                    OutputModel outputModel = m_Parent.Model.Output(i);
                    if (outputModel.ActiveMode == OutputModel.Mode.eLive)
                    {
                        allPlaybacksActive = false;
                    }
                    else if (!m_Parent.Playa(i).ShouldBePlaying && !startsPlayback)
                    {
                        allPlaybacksActive = false;
                    }
                }
                if (allPlaybacksActive)
                {
                    m_Parent.SetPlaySpeedAll(numerator, denominator);
                    return;
                }
                for (int j = 0; j < m_Parent.Model.NumOutputs; j++)
                {
                    activePlaya = m_Parent.Playa(j);
                    activePlaya.SetPlaySpeed(numerator, denominator);
                    if (startsPlayback && m_Parent.Model.Output(j).ActiveMode != OutputModel.Mode.eLive)
                    {
                        activePlaya.Play(false);
                    }
                }
                return;
            }
            // Unsynchronized: the speed is only resent when it differs from what the player
            // already has.
            activePlaya.GetPlaySpeed(out var currentNum, out var currentDen);
            if (currentNum != numerator || currentDen != denominator)
            {
                activePlaya.SetPlaySpeed(numerator, denominator);
            }
            if (startsPlayback)
            {
                activePlaya.Play(false);
            }
        }

        /// <summary>
        /// Sets an absolute speed in percent; a double value is floored, so 49.9 gives 49. Passing
        /// the same value as origin means the pick-up check always passes. The raw value is echoed
        /// to the shortcut state.
        /// </summary>
        private void OnPlaySpeedTriggered(object sender, ShortcutEventArgs e)
        {
            int speed;
            if (e.Value is double)
            {
                speed = (int)Math.Floor((double)e.Value);
            }
            else
            {
                if (!(e.Value is int))
                {
                    return;
                }
                speed = (int)e.Value;
            }
            HandlePlaySpeedChange(speed, speed);
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(e.ShortcutName, e.Value);
        }

        /// <summary>
        /// Decides whether the jog accumulated so far is large enough to act on. Local events, and
        /// external events on a stopped or paused non-live output, pass at once. External events
        /// while playing or on Live need the running total to be 120 ticks from the anchor on
        /// small-step surfaces, a quarter turn at 480 ticks, or 2 ticks on large-step ones.
        /// </summary>
        private bool CanJog(ShortcutEventArgs e)
        {
            bool isLocal = e.SenderName != "external";
            bool largeSteps = m_LargeStepSize;
            if (!largeSteps)
            {
                largeSteps = isLocal;
            }
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            HeadsUpDisplayModel.PBStateEnum playbackState = outputModel.HUD.PlaybackState;
            bool isLive = outputModel.ActiveMode == OutputModel.Mode.eLive;
            long threshold = 0L;
            if (!isLocal && (playbackState == HeadsUpDisplayModel.PBStateEnum.ePlay || isLive))
            {
                threshold = ((!largeSteps) ? 120 : 2);
            }
            return threshold == 0 || Math.Abs(m_JogAnchorValue - m_CurrentJogValue) >= threshold;
        }

        /// <summary>
        /// Jogs one specific output chosen by shortcut name at the fixed rate of half a frame per
        /// tick: 10 ticks at 25 fps give 5 frames, or 0.2 s. No threshold and no fast-jog choice
        /// apply here.
        /// </summary>
        private void OnOutputJogTriggered(object sender, ShortcutEventArgs e)
        {
            double ticks;
            if (e.Value is double)
            {
                ticks = (double)e.Value;
            }
            else
            {
                if (!(e.Value is int))
                {
                    return;
                }
                ticks = (int)e.Value;
            }
            int outputIndexForShortcut = Operations.GetOutputIndexForShortcut(e.ShortcutName);
            // Names starting with "local" make the player jog only locally.
            bool jogLocallyOnly = e.ShortcutName.StartsWith("local");
            double settingsFrameRate = m_Parent.TheApp.Settings.FrameRate;
            double frames = ticks * ms_FastTickDelta;
            double calculatedJog = 1.0 / settingsFrameRate * frames;
            OutputModel outputModel = m_Parent.Model.Output(outputIndexForShortcut);
            // A Live output switches to Delayed while recording, so the jog has something to move.
            if (outputModel != null && outputModel.ActiveMode == OutputModel.Mode.eLive && m_Parent.Model.Recording)
            {
                outputModel.ActiveMode = OutputModel.Mode.eDelayed;
            }
            if (outputModel.ActiveMode != OutputModel.Mode.eLive)
            {
                m_Parent.Playa(outputIndexForShortcut).Jog(calculatedJog, jogLocallyOnly);
            }
        }

        private void OnJogTriggered(object sender, ShortcutEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            double ticks;
            if (e.Value is double)
            {
                ticks = (double)e.Value;
            }
            else
            {
                if (!(e.Value is int))
                {
                    return;
                }
                ticks = (int)e.Value;
            }
            // Ticks are summed into the running total; after more than 2 s of silence the anchor
            // restarts at the new total, so a fresh burst must reach the threshold by itself.
            m_CurrentJogValue += (long)ticks;
            if (DateTime.Now - m_LastJogEvent > TimeSpan.FromSeconds(2.0))
            {
                m_JogAnchorValue = m_CurrentJogValue;
            }
            m_LastJogEvent = DateTime.Now;
            if (!CanJog(e))
            {
                return;
            }
            // Once a jog is accepted the anchor catches up, so the next external jog during play
            // again needs a full threshold. Only this event's ticks move the player; ticks
            // gathered below the threshold just unlock it.
            m_JogAnchorValue = m_CurrentJogValue;
            bool largeSteps = m_LargeStepSize;
            if (!largeSteps)
            {
                largeSteps = e.SenderName != "external";
            }
            bool jogLocallyOnly = e.ShortcutName.StartsWith("local");
            double settingsFrameRate = m_Parent.TheApp.Settings.FrameRate;
            // Frames per tick: large steps (or any local event) use 1 slow and 2 fast, small steps
            // use 1/16 slow and 1/2 fast. Small-step slow: 16 ticks make 1 frame, 0.04 s at 25
            // fps.
            double slowFrames = (largeSteps ? 1.0 : ms_SlowTickDelta);
            double fastFrames = (largeSteps ? 2.0 : ms_FastTickDelta);
            double frames = ticks * (FastJog ? fastFrames : slowFrames);
            double calculatedJog = 1.0 / settingsFrameRate * frames;
            // Synchronized: any Live output switches to Delayed while recording; if none stays
            // Live, JogAll moves them together, otherwise each non-live player jogs separately.
            if (m_Parent.Model.SynchronizedOutputs)
            {
                bool allJoggable = true;
                for (int i = 0; i < m_Parent.Model.NumOutputs; i++)
                {
                    OutputModel outputModel = m_Parent.Model.Output(i);
                    if (outputModel.ActiveMode == OutputModel.Mode.eLive)
                    {
                        if (m_Parent.Model.Recording)
                        {
                            outputModel.ActiveMode = OutputModel.Mode.eDelayed;
                        }
                        else
                        {
                            allJoggable = false;
                        }
                    }
                }
                if (allJoggable)
                {
                    m_Parent.JogAll(calculatedJog, jogLocallyOnly);
                    return;
                }
                for (int j = 0; j < m_Parent.Model.NumOutputs; j++)
                {
                    if (m_Parent.Model.Output(j).ActiveMode != OutputModel.Mode.eLive)
                    {
                        m_Parent.Playa(j).Jog(calculatedJog, jogLocallyOnly);
                    }
                }
                return;
            }
            OutputModel activeOutputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            if (activeOutputModel != null && activeOutputModel.ActiveMode == OutputModel.Mode.eLive && m_Parent.Model.Recording)
            {
                activeOutputModel.ActiveMode = OutputModel.Mode.eDelayed;
            }
            if (activeOutputModel.ActiveMode != OutputModel.Mode.eLive)
            {
                m_Parent.GetActivePlaya().Jog(calculatedJog, jogLocallyOnly);
            }
        }

        private void OnFastJogTriggered(object sender, ShortcutEventArgs e)
        {
            // Sets from a bool or toggles otherwise, writing the result back into e.Value so the
            // sender sees it.
            bool fastJog = ((!(e.Value is bool)) ? (!FastJog) : ((bool)e.Value));
            e.Value = fastJog;
            FastJog = fastJog;
        }

        private void OnAutoAdvanceTaggingTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(m_Parent.TheApp.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            // Sets the auto-advance flag from a bool or flips it, echoing the result into e.Value.
            bool autoAdvance = ((!(e.Value is bool)) ? (!mainWindow.AutoAdvanceTags) : ((bool)e.Value));
            e.Value = autoAdvance;
            mainWindow.AutoAdvanceTags = autoAdvance;
        }

        private void OnToggleTagsPanelTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(m_Parent.TheApp.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            // Finds the panel's toggle button inside the tags grid splitter; it is only used if
            // its name ends with "btn", and IsChecked is then set or flipped and echoed.
            System.Windows.Controls.Primitives.ToggleButton visualChild = UiUtils.GetVisualChild<System.Windows.Controls.Primitives.ToggleButton>(mainWindow.Tags_GridSplitter);
            if (!(visualChild == null) && visualChild.Name.EndsWith("btn"))
            {
                bool isChecked = ((!(e.Value is bool)) ? (!visualChild.IsChecked.GetValueOrDefault()) : ((bool)e.Value));
                e.Value = isChecked;
                visualChild.IsChecked = isChecked;
            }
        }

        private void OnTaggingTriggered(object sender, ShortcutEventArgs e)
        {
            bool isTagging = ((!(e.Value is bool)) ? (!IsTagging) : ((bool)e.Value));
            e.Value = isTagging;
            IsTagging = isTagging;
            // Also opens or closes the tags panel to match the new tagging state.
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("toggle-tags-panel", IsTagging);
        }

        /// <summary>
        /// Feeds jog ticks to the cell being edited instead of a player. The anchor moves with
        /// every tick, so editing has no threshold. Uses the same frames-per-tick table as
        /// OnJogTriggered, but only the surface's step size decides between large and small steps;
        /// −1.0 fills the intensity argument.
        /// </summary>
        private void OnEditJogTriggered(object sender, ShortcutEventArgs e)
        {
            double ticks;
            if (e.Value is double)
            {
                ticks = (double)e.Value;
            }
            else
            {
                if (!(e.Value is int))
                {
                    return;
                }
                ticks = (int)e.Value;
            }
            m_CurrentJogValue += (long)ticks;
            m_JogAnchorValue = m_CurrentJogValue;
            m_LastJogEvent = DateTime.Now;
            if (!(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            double slowFrames = (m_LargeStepSize ? 1.0 : ms_SlowTickDelta);
            double fastFrames = (m_LargeStepSize ? 2.0 : ms_FastTickDelta);
            double frames = ticks * (FastJog ? fastFrames : slowFrames);
            mainWindow.AdjustCurrentCellValue(ticks, frames, -1.0, false);
        }

        /// <summary>
        /// Rounds the value half up with (int)(x + 0.5), so 42.6 gives 43, and passes it to the
        /// edited cell as a fraction, 0.43, in the intensity argument.
        /// </summary>
        private void OnEditTBarTriggered(object sender, ShortcutEventArgs e)
        {
            int relativeIntensity;
            if (e.Value is double)
            {
                relativeIntensity = (int)((double)e.Value + 0.5);
            }
            else
            {
                if (!(e.Value is int))
                {
                    return;
                }
                relativeIntensity = (int)e.Value;
            }
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.AdjustCurrentCellValue(0.0, 0.0, (double)relativeIntensity / 100.0, false);
            }
        }

        /// <summary>
        /// Same rounding and scaling as edit-tbar, with the last argument set to true.
        /// </summary>
        private void OnEditSpeedTriggered(object sender, ShortcutEventArgs e)
        {
            int relativeIntensity;
            if (e.Value is double)
            {
                relativeIntensity = (int)((double)e.Value + 0.5);
            }
            else
            {
                if (!(e.Value is int))
                {
                    return;
                }
                relativeIntensity = (int)e.Value;
            }
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.AdjustCurrentCellValue(0.0, 0.0, (double)relativeIntensity / 100.0, true);
            }
        }

        private void OnLoopTriggered(object sender, ShortcutEventArgs e)
        {
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            if (activePlaya == null)
            {
                return;
            }
            // Sets looping from a bool or flips the player's current setting, then echoes it into
            // e.Value and the "loop" state.
            bool loop = ((!(e.Value is bool)) ? (!activePlaya.GetLoop()) : ((bool)e.Value));
            activePlaya.SetLoop(loop);
            e.Value = loop;
            Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState("loop", loop);
        }

        private void OnRemoveTriggered(object sender, ShortcutEventArgs e)
        {
            if (m_Parent.TheApp.MainWindow is MainWindow mainWindow)
            {
                // Delete, cut, copy and paste shortcuts all forward to the main window's data
                // grid.
                mainWindow.TriggerDataGridDelete();
            }
        }

        private void OnCutTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.TriggerDataGridCut();
            }
        }

        private void OnCopyTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.TriggerDataGridCopy();
            }
        }

        private void OnPasteTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.TriggerDataGridPaste();
            }
        }

        private void OnPublishTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.AddSelectedItemsToSocialMedia(null, null);
            }
        }

        private void OnGrabTriggered(object sender, ShortcutEventArgs e)
        {
            // Still capture is handled entirely by the parent controller.
            m_Parent.GrabStill();
        }

        private void OnGotoClipTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.GoToClipNumber();
            }
        }

        /// <summary>
        /// Switches the angle of the current clip. Angle buttons are 1-based and track numbers
        /// 0-based, so button 1 gives track 0. The "cue" variant forces a stream render. In Clips
        /// mode playback resumes if it was running before the switch.
        /// </summary>
        private void OnGotoAngleTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int) || !(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            OutputModel.Mode activeMode = m_Parent.Model.Output(m_Parent.Model.ActiveOutput).ActiveMode;
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            bool wasPlaying = activeMode == OutputModel.Mode.eClips && activePlaya.IsPlaying();
            bool forceStreamRender = e.ShortcutName.EndsWith("cue");
            int streamTrackNumber = (int)e.Value - 1;
            mainWindow.SwitchClipAngle(streamTrackNumber, forceStreamRender);
            if (wasPlaying)
            {
                activePlaya.Play(false);
            }
        }

        private void OnGoToAngleOffsetTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int) || !(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            // Moves the current angle by a signed offset taken from the value.
            int offset = (int)e.Value;
            mainWindow.AdjustCurrentAngleByOffset(offset);
        }

        private void OnSearchTriggered(object sender, ShortcutEventArgs e)
        {
            if (System.Windows.Application.Current.MainWindow is MainWindow mainWindow)
            {
                mainWindow.ShowSearchResults(true);
            }
        }

        private void OnDskTransitionTriggered(object sender, ShortcutEventArgs e)
        {
            // "dsk_auto" calls FadeOnDSK with takeDSK true and "dsk_take" with false, both on the
            // active output.
            int activeOutput = m_Parent.Model.ActiveOutput;
            string shortcutName = e.ShortcutName;
            if (shortcutName.EndsWith("auto"))
            {
                m_Parent.TheApp.Controller.GetSwitcherConfig().FadeOnDSK(activeOutput, takeDSK: true);
            }
            else if (shortcutName.EndsWith("take"))
            {
                m_Parent.TheApp.Controller.GetSwitcherConfig().FadeOnDSK(activeOutput, takeDSK: false);
            }
        }

        private void OnNavigationTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int))
            {
                return;
            }
            // Value 0 to 3 maps to Left, Up, Right and Down; "navigation-sel" adds Shift to extend
            // the selection. Other values are ignored.
            int direction = (int)e.Value;
            System.Windows.Input.ModifierKeys modifiers = (e.ShortcutName.EndsWith("sel") ? System.Windows.Input.ModifierKeys.Shift : System.Windows.Input.ModifierKeys.None);
            System.Windows.Input.Key[] arrowKeys = new System.Windows.Input.Key[4]
            {
                System.Windows.Input.Key.Left,
                System.Windows.Input.Key.Up,
                System.Windows.Input.Key.Right,
                System.Windows.Input.Key.Down
            };
            if (direction >= 0 && direction < arrowKeys.Length)
            {
                UiUtils.SendKeys(modifiers, arrowKeys[direction]);
            }
        }

        /// <summary>
        /// Turns a group bitmask into per-button press and release events.
        /// </summary>
        private void OnGroupStatesChanged(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int))
            {
                return;
            }
            // The group is the name before the last dash, so "navigation-sel-states" gives
            // "navigation-sel"; names not in m_GroupStates are ignored.
            int dashIndex = e.ShortcutName.LastIndexOf('-');
            if (dashIndex < 0)
            {
                return;
            }
            string groupName = e.ShortcutName.Substring(0, dashIndex);
            if (!m_GroupStates.ContainsKey(groupName) || !m_RepeatableStates.ContainsKey(groupName))
            {
                return;
            }
            // Strips "-states"; for the four registered names the result equals groupName.
            string shortcutName = e.ShortcutName.Substring(0, e.ShortcutName.Length - "-states".Length);
            // The int's four bytes give a 32-bit BitArray, one bit per button: 6 (binary 110)
            // means buttons 1 and 2 are down.
            BitArray currState = new BitArray(BitConverter.GetBytes((int)e.Value));
            List<ButtonStatus> buttonsChanged = GetButtonsChanged(m_GroupStates[groupName], currState);
            foreach (ButtonStatus item in buttonsChanged)
            {
                // Repeatable groups start a repeater on press and stop only that button's repeater
                // on release.
                if (m_RepeatableStates[groupName])
                {
                    switch (item.State)
                    {
                        case ButtonState.Pressed:
                            StartRepeatingShortcut(shortcutName, item.Position);
                            break;
                        case ButtonState.Released:
                            StopRepeatingShortcut(shortcutName, item.Position);
                            break;
                    }
                }
                else if (item.State == ButtonState.Pressed)
                {
                    // Non-repeatable groups fire the shortcut once with the button index on press;
                    // releases do nothing.
                    ShortcutEventArgs shortcutEventArgs = new ShortcutEventArgs();
                    shortcutEventArgs.Value = item.Position;
                    Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutName, shortcutEventArgs);
                }
            }
            // Each group of a pair forgets the other's stored mask (and, except for digits, stops
            // the other's repeaters), so when the other group reports again its current buttons
            // are seen as new presses.
            if (shortcutName == ms_SelectTransitionGroupName)
            {
                m_GroupStates[ms_DigitsGroupName] = null;
                StopRepeatingShortcut(ms_DigitsGroupName);
            }
            else if (shortcutName == ms_DigitsGroupName)
            {
                m_GroupStates[ms_SelectTransitionGroupName] = null;
            }
            else if (shortcutName == ms_NavigationGroupName)
            {
                m_GroupStates[ms_NavigationSelectionGroupName] = null;
                StopRepeatingShortcut(ms_NavigationSelectionGroupName);
            }
            else if (shortcutName == ms_NavigationSelectionGroupName)
            {
                m_GroupStates[ms_NavigationGroupName] = null;
                StopRepeatingShortcut(ms_NavigationGroupName);
            }
            // Stored after the comparison so the next report is compared with this one.
            m_GroupStates[groupName] = currState;
        }

        private void OnTabNavigationTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int) || !(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            // Value 0 steps back, any other value steps forward, through the clip lists or
            // playlists of the active output; the clips search tab acts as an extra stop past
            // either end.
            int step = (((int)e.Value == 0) ? (-1) : 1);
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            OutputModel.Mode activeMode = outputModel.ActiveMode;
            IList list = null;
            object currentList = null;
            if (activeMode == OutputModel.Mode.eClips)
            {
                list = m_Parent.Model.Clips;
                currentList = outputModel.Clips;
            }
            else if (activeMode == OutputModel.Mode.ePlaylist)
            {
                list = m_Parent.Model.Playlists;
                currentList = outputModel.Playlist;
            }
            if (list == null || currentList == null)
            {
                return;
            }
            // A list that is not found starts at index 0. Wrapping is off, so the index can leave
            // the valid range.
            int listIndex = list.IndexOf(currentList);
            if (listIndex < 0)
            {
                listIndex = 0;
            }
            else if (ms_WrapTabNavigation)
            {
                listIndex = (listIndex + step) % list.Count;
                listIndex = (listIndex + list.Count) % list.Count;
            }
            else
            {
                listIndex += step;
            }
            // In Clips mode, stepping past either end opens the search results.
            if ((listIndex > list.Count - 1 || listIndex < 0) && !mainWindow.IsSearchTabChecked[m_Parent.Model.ActiveOutput] && activeMode == OutputModel.Mode.eClips)
            {
                mainWindow.ShowSearchResults(false);
                return;
            }
            // From the search tab, stepping back goes to the last list and forward to the first,
            // and the search tab is unchecked.
            if (mainWindow.IsSearchTabChecked[m_Parent.Model.ActiveOutput] && activeMode == OutputModel.Mode.eClips)
            {
                listIndex = ((step < 0) ? (list.Count - 1) : 0);
                mainWindow.IsSearchTabChecked[m_Parent.Model.ActiveOutput] = false;
                mainWindow.RefreshClipsTabStates();
            }
            // In Playlist mode stepping past an end does nothing.
            if (listIndex < 0 || listIndex > list.Count - 1)
            {
                return;
            }
            if (activeMode == OutputModel.Mode.eClips)
            {
                outputModel.Clips = m_Parent.Model.Clips[listIndex];
            }
            else if (activeMode == OutputModel.Mode.ePlaylist)
            {
                outputModel.Playlist = m_Parent.Model.Playlists[listIndex];
            }
        }

        private void OnTagTabNavigationTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            if (!(e.Value is int))
            {
                return;
            }
            int step = (((int)e.Value == 0) ? (-1) : 1);
            IList tagsCollection = m_Parent.Model.TagsCollection;
            object currentTag = mainWindow.CurrentTag;
            // Wraps: index 0 stepping back over five tags gives (−1 % 5 + 5) % 5 = 4. An unknown
            // current tag starts at index 0.
            int tagIndex = tagsCollection.IndexOf(currentTag);
            if (tagIndex < 0)
            {
                tagIndex = 0;
            }
            else if (ms_WrapTagTabNavigation)
            {
                tagIndex = (tagIndex + step) % tagsCollection.Count;
                tagIndex = (tagIndex + tagsCollection.Count) % tagsCollection.Count;
            }
            else
            {
                tagIndex = Math.Max(0, Math.Min(tagIndex + step, tagsCollection.Count - 1));
            }
            mainWindow.CurrentTag = m_Parent.Model.TagsCollection[tagIndex];
        }

        /// <summary>
        /// Steps to the previous or next clip. Playlists skip items through their player, clip
        /// lists move through the list, and search results move through the search view.
        /// </summary>
        private void GotoClip(bool next)
        {
            if (!(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            OutputModel outputModel = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            PlaybackController activePlaya = m_Parent.GetActivePlaya();
            bool synchronizedOutputs = m_Parent.Model.SynchronizedOutputs;
            // When synchronized and every output is in Playlist mode, all of them skip together.
            if (synchronizedOutputs)
            {
                bool allPlaylists = true;
                for (int i = 0; allPlaylists && i < m_Parent.Model.NumOutputs; i++)
                {
                    allPlaylists = m_Parent.Model.Output(i).ActiveMode == OutputModel.Mode.ePlaylist;
                }
                if (allPlaylists)
                {
                    m_Parent.SkipAll(next);
                    return;
                }
            }
            else if (outputModel.ActiveMode == OutputModel.Mode.ePlaylist)
            {
                activePlaya.Skip(next);
                return;
            }
            int step = (next ? 1 : (-1));
            for (int j = 0; j < m_Parent.Model.NumOutputs; j++)
            {
                OutputModel output = m_Parent.Model.Output(j);
                PlaybackController playa = m_Parent.Playa(j);
                // Read before any Stop, so playback can resume after the jump.
                bool wasPlaying = playa.IsPlaying() && playa.ShouldBePlaying;
                // Unsynchronized: only the active output moves.
                if (!(synchronizedOutputs || j == m_Parent.Model.ActiveOutput))
                {
                    continue;
                }
                // Clips mode without the search tab is handled here; Clips mode with the search
                // tab checked and the live modes fall to the last branch.
                if (output.ActiveMode == OutputModel.Mode.eClips && !mainWindow.IsSearchTabChecked[j])
                {
                    int index = m_Parent.Ops.FindClipOnOutput(output.Clips, j, out var clip, out var streamTrackNumber);
                    if (clip == null)
                    {
                        continue;
                    }
                    playa.Stop();
                    // Going back more than 3 s into a clip restarts that clip instead of moving to
                    // the previous one: at 10 s into a clip with in point 5 s, the same clip
                    // restarts from its in point.
                    if (!next && output.HUD.CurrentItemTimecode - clip.InTC >= 3.0)
                    {
                        if (clip.IsNative)
                        {
                            playa.RenderClipAndSeek(clip, streamTrackNumber, clip.InTC);
                        }
                        else
                        {
                            playa.RenderClip(clip, streamTrackNumber);
                        }
                        if (wasPlaying)
                        {
                            playa.Play(false);
                        }
                        if (j == m_Parent.Model.ActiveOutput)
                        {
                            mainWindow.SelectClip(clip, (streamTrackNumber >= 0) ? streamTrackNumber : 0);
                        }
                        continue;
                    }
                    // Beyond the first or last clip the output is left stopped where it was.
                    index += step;
                    if (index < 0 || index >= output.Clips.Count)
                    {
                        continue;
                    }
                    clip = output.Clips[index];
                    // Native clips need a track and default to 0; other clips use −1.
                    if (clip.IsNative && streamTrackNumber < 0)
                    {
                        streamTrackNumber = 0;
                    }
                    else if (!clip.IsNative)
                    {
                        streamTrackNumber = -1;
                    }
                    playa.RenderClip(clip, streamTrackNumber);
                    if (wasPlaying)
                    {
                        playa.Play(false);
                    }
                    if (j == m_Parent.Model.ActiveOutput)
                    {
                        mainWindow.SelectClip(clip, (streamTrackNumber >= 0) ? streamTrackNumber : 0);
                    }
                }
                else if (output.ActiveMode == OutputModel.Mode.ePlaylist)
                {
                    playa.Skip(next);
                }
                else
                {
                    // Only search results are stepped here; outputs without the search tab checked
                    // are skipped.
                    if (!mainWindow.IsSearchTabChecked[j])
                    {
                        continue;
                    }
                    CompositeCollectionEx<ClipsModel, Clip> searchCollection = mainWindow.GetSearchCollection(j);
                    if (searchCollection == null)
                    {
                        continue;
                    }
                    playa.Stop();
                    System.ComponentModel.ICollectionView defaultView = System.Windows.Data.CollectionViewSource.GetDefaultView(searchCollection);
                    if (defaultView == null)
                    {
                        continue;
                    }
                    Clip searchClip = m_Parent.Ops.FindSearchClipOnOutput(searchCollection, j, out var searchTrackNumber);
                    if (searchClip == null)
                    {
                        continue;
                    }
                    if (!next && output.HUD.CurrentItemTimecode - searchClip.InTC >= 3.0)
                    {
                        if (searchClip.IsNative)
                        {
                            playa.RenderClipAndSeek(searchClip, searchTrackNumber, searchClip.InTC);
                        }
                        else
                        {
                            playa.RenderClip(searchClip, searchTrackNumber);
                        }
                        if (wasPlaying)
                        {
                            playa.Play(false);
                        }
                        if (j == m_Parent.Model.ActiveOutput)
                        {
                            mainWindow.SelectClip(searchClip, (searchTrackNumber >= 0) ? searchTrackNumber : 0);
                        }
                        continue;
                    }
                    // Positions the collection view on the current search clip and steps it;
                    // running off either end leaves CurrentItem null, and the output stays
                    // stopped.
                    defaultView.MoveCurrentTo(searchClip);
                    if (next)
                    {
                        defaultView.MoveCurrentToNext();
                    }
                    else
                    {
                        defaultView.MoveCurrentToPrevious();
                    }
                    Clip nextSearchClip = defaultView.CurrentItem as Clip;
                    if (nextSearchClip == null)
                    {
                        continue;
                    }
                    if (nextSearchClip.IsNative && searchTrackNumber < 0)
                    {
                        searchTrackNumber = 0;
                    }
                    else if (!nextSearchClip.IsNative)
                    {
                        searchTrackNumber = -1;
                    }
                    playa.RenderClip(nextSearchClip, searchTrackNumber);
                    if (wasPlaying)
                    {
                        playa.Play(false);
                    }
                    if (j == m_Parent.Model.ActiveOutput)
                    {
                        mainWindow.SelectClip(nextSearchClip, (searchTrackNumber >= 0) ? searchTrackNumber : 0);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the current clip to its in point (next false) or out point (next true), or seeks a
        /// playlist to the item on this output.
        /// </summary>
        private void GotoEndPoint(bool next)
        {
            if (!(System.Windows.Application.Current.MainWindow is MainWindow mainWindow))
            {
                return;
            }
            _ = m_Parent.Model.Output(m_Parent.Model.ActiveOutput);
            _ = m_Parent.GetActivePlaya();
            bool synchronizedOutputs = m_Parent.Model.SynchronizedOutputs;
            int numOutputs = m_Parent.Model.NumOutputs;
            for (int i = 0; i < numOutputs; i++)
            {
                OutputModel output = m_Parent.Model.Output(i);
                PlaybackController activePlaya = m_Parent.Playa(i);
                // A playing output ends the whole call; the check comes before the active-output
                // filter, so outputs earlier in the loop have already been moved.
                if (activePlaya.IsPlaying() && activePlaya.ShouldBePlaying)
                {
                    return;
                }
                if (i != m_Parent.Model.ActiveOutput && !synchronizedOutputs)
                {
                    continue;
                }
                if (output.ActiveMode == OutputModel.Mode.eClips)
                {
                    m_Parent.Ops.FindClipOnOutput(output.Clips, i, out var clip, out var streamTrackNumber);
                    if (clip == null)
                    {
                        continue;
                    }

                    if (!next)
                    {
                        activePlaya.RenderClipAndSeek(clip, streamTrackNumber, clip.InTC);
                        if (i == m_Parent.Model.ActiveOutput)
                        {
                            mainWindow.SelectClip(clip, (streamTrackNumber >= 0) ? streamTrackNumber : 0);
                        }
                    }
                    else
                    {
                        activePlaya.RenderClipAndSeek(clip, streamTrackNumber, clip.OutTC);
                        if (i == m_Parent.Model.ActiveOutput)
                        {
                            mainWindow.SelectClip(clip, (streamTrackNumber >= 0) ? streamTrackNumber : 0);
                        }
                    }
                }
                else if (output.ActiveMode == OutputModel.Mode.ePlaylist)
                {
                    PlayListItem playListItem = null;
                    // Keeps the last playlist item that reports being on this output.
                    for (int j = 0; j < output.Playlist.Count; j++)
                    {
                        PlayListItem item =  output.Playlist[j];
                        if (item.IsOnOutput(i))
                        {
                            playListItem = item;
                        }
                    }
                    if (playListItem != null)
                    {
                        // The next flag is passed through to the seek.
                        activePlaya.SeekToPlaylistItem(output.Playlist.IndexOf(playListItem), next);
                    }
                }
            }
        }

        private void OnGotoPrevClipTriggered(object sender, ShortcutEventArgs e)
        {
            GotoClip(next: false);
        }

        private void OnGotoNextClipTriggered(object sender, ShortcutEventArgs e)
        {
            GotoClip(next: true);
        }

        private void OnGotoInPointTriggered(object sender, ShortcutEventArgs e)
        {
            GotoEndPoint(next: false);
        }

        private void OnGotoOutPointTriggered(object sender, ShortcutEventArgs e)
        {
            GotoEndPoint(next: true);
        }

        private void ChangeInputTypes(int typeNum, bool video)
        {
            if (!m_Parent.Model.Recording)
            {
                for (int i = 0; i < m_Parent.Model.NumInputs; i++)
                {
                }
            }
        }

        private void OnBulkChangeVideoTypesTriggered(object sender, ShortcutEventArgs e)
        {
            // The value is converted to a Key by name, for example "F3", and its position in
            // m_BulkChangeKeys gives the type number: F3 gives 2, Q gives 12. Keys not in the list
            // do nothing.
            System.Windows.Input.KeyConverter keyConverter = new System.Windows.Input.KeyConverter();
            System.Windows.Input.Key key = (System.Windows.Input.Key)keyConverter.ConvertFrom(e.Value);
            int typeNum = m_BulkChangeKeys.IndexOf(key);
            if (typeNum >= 0)
            {
                ChangeInputTypes(typeNum, video: true);
            }
        }

        private void OnBulkChangeAudioTypesTriggered(object sender, ShortcutEventArgs e)
        {
            // Same key-to-type mapping as the video variant, for audio inputs.
            System.Windows.Input.KeyConverter keyConverter = new System.Windows.Input.KeyConverter();
            System.Windows.Input.Key key = (System.Windows.Input.Key)keyConverter.ConvertFrom(e.Value);
            int typeNum = m_BulkChangeKeys.IndexOf(key);
            if (typeNum >= 0)
            {
                ChangeInputTypes(typeNum, video: false);
            }
        }

        /// <summary>
        /// Lists bits that differ between the previous and current masks: 1 now means pressed, 0
        /// means released. Previous 5 (101) and current 6 (110) give bit 0 released and bit 1
        /// pressed.
        /// </summary>
        private List<ButtonStatus> GetButtonsChanged(BitArray prevState, BitArray currState)
        {
            List<ButtonStatus> changes = new List<ButtonStatus>();
            // No current mask yields no changes.
            if (currState == null)
            {
                return changes;
            }
            if (prevState == null)
            {
                // No previous mask counts every button as released, so every set bit comes out as
                // a press.
                prevState = new BitArray(currState.Count, defaultValue: false);
            }
            // Xor works in place on prevState, which may be the array stored in m_GroupStates;
            // OnGroupStatesChanged replaces that entry with currState afterwards.
            BitArray changedBits = prevState.Xor(currState);
            for (int i = 0; i < changedBits.Count; i++)
            {
                if (changedBits[i])
                {
                    changes.Add(new ButtonStatus
                    {
                        Position = i,
                        State = ((!currState[i]) ? ButtonState.Released : ButtonState.Pressed)
                    });
                }
            }
            return changes;
        }

        /// <summary>
        /// Fires the shortcut once at once, then repeats it after the keyboard delay at the
        /// keyboard speed until stopped.
        /// </summary>
        private void StartRepeatingShortcut(string shortcutName, object value)
        {
            // A repeater already running for this name and value is left alone, so repeated
            // reports of the same press do not restart it.
            if (!m_Repeaters.Exists((ShortcutRepeater r) => r.Name == shortcutName && (r.Value == null || r.Value.Equals(value))))
            {
                // Any other repeater of the same name is stopped first, so pressing a second
                // button in a group takes over from the first.
                StopRepeatingShortcut(shortcutName);
                ShortcutEventArgs args = new ShortcutEventArgs
                {
                    Value = value
                };
                ShortcutRepeater shortcutRepeater = new ShortcutRepeater(shortcutName, args, ms_RepeatingShortcutDelay, ms_RepeatingShortcutSpeed);
                m_Repeaters.Add(shortcutRepeater);
                Components.UI.Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(shortcutName, args);
                shortcutRepeater.Start();
            }
        }

        private void StopRepeatingShortcut(string shortcutName, object value)
        {
            // FindAll returns a separate list, so removing from m_Repeaters inside the loop does
            // not disturb the enumeration.
            foreach (ShortcutRepeater repeater in m_Repeaters.FindAll(r =>  r.Name == shortcutName && (r.Value == null || r.Value.Equals(value))))
            {
                repeater.Cancel();
                repeater.Dispose();
                m_Repeaters.Remove(repeater);
            }
        }

        private void StopRepeatingShortcut(string shortcutName)
        {
            // Stops every repeater for the name whatever its value, for example when a group's
            // partner takes over or tagging changes.
            foreach (ShortcutRepeater repeater in m_Repeaters.FindAll(r => r.Name == shortcutName))
            {
                repeater.Cancel();
                repeater.Dispose();
                m_Repeaters.Remove(repeater);
            }
        }

        /// <summary>
        /// Euclid's algorithm. The result's sign follows the inputs: (30, 100) gives 10, (−50, 100)
        /// gives −50 and (0, 100) gives 100, which is why callers take the absolute value.
        /// </summary>
        private static int ComputeGCD(int a, int b)
        {
            while (b != 0)
            {
                int previousB = b;
                b = a % b;
                a = previousB;
            }
            return a;
        }
    }
}
