/*
 * Loads Word scripts into a teleprompter display, drives its scrolling, and runs timed
 * downstream-key (DSK) transitions, all through named shortcuts. Most buttons only trigger a
 * shortcut, so clicks, macros and remote controls reach the same handlers, which AttachToShortcuts
 * hooks up. Nearly every handler returns early unless a document is loaded and no load is in
 * progress. The last script folder and current script persist in the session under
 * "word_automation". Timed DSK work runs on background tasks, one TimedDsk per DSK prefix, kept in
 * a dictionary guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Components.UI.AudioMixer;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls.Utilities;
using Components.UI.DDR;
using Components.UI.Macros;
using Components.UI.Services;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Framework.UI;
using Framework.UI.Localization;
using FrameWork.Versions.CLR;

namespace Components.UI.LiveStory
{
    public partial class LiveStoryControl : UserControl, IAutomationLateInit
    {
        /// <summary>
        /// Created in AttachToShortcuts, in the same step that sets _shortcutsAttached.
        /// </summary>
        private ShuttleHost _shuttleHost;
        /// <summary>
        /// Timestamp in milliseconds of the last stop click that was acted on;
        /// StopButton_PreviewMouseLeftButtonDown compares against it to drop repeat clicks.
        /// </summary>
        private int _lastStopTime = 0;
        private const string _scutPrefix = "livestory";
        /// <summary>
        /// Set once all handlers are attached, so a second AttachToShortcuts call cannot register
        /// them twice.
        /// </summary>
        private bool _shortcutsAttached;
        /// <summary>
        /// While true, OnFontComboChanged returns at once.
        /// </summary>
        private bool _ignoreFontCombo;
        /// <summary>
        /// Folder the open-file dialog starts in; restored from the session in the constructor and
        /// replaced by the folder of each existing file passed to LoadScript.
        /// </summary>
        private string _lastScriptDir = string.Empty;
        /// <summary>
        /// Read once per instance; any casing of "true" turns on the shortcut handlers, the
        /// datalink reset values and the script folder lookup.
        /// </summary>
        private bool _supports_automation = Access.Setting("/features/word_automation").Equals("true", StringComparison.OrdinalIgnoreCase);
        public List<DDRInfo> DDRs { get; private set; } = new List<DDRInfo>();
        /// <summary>
        /// Wraps each DDR with two callbacks: play state always goes to the display by DDR index,
        /// but progress is forwarded only for the DDR the display is paused on, so other players
        /// never overwrite ClipProgress.
        /// </summary>
        public void AddDDR(DDR.DDR ddr)
        {
            DDRs.Add(new DDRInfo(ddr, (_ddr, isPlaying) => 
            {
                ThePrompterDisplay.SetDdrPlayState(_ddr.DDRIndex, isPlaying);
            },
            (_ddr, progress) => 
            {
                if (_ddr.DDRIndex == ThePrompterDisplay.DdrPauseIndex)
                    ThePrompterDisplay.ClipProgress = progress;
            }));
        }

        /// <summary>
        /// Changing this property runs OnAudioMixerChanged, which hands the mixer to the prompter
        /// display.
        /// </summary>
        public static readonly DependencyProperty AudioMixerProperty =
            DependencyProperty.Register("AudioMixer", typeof(AudioMixer4), typeof(LiveStoryControl),
                new PropertyMetadata(null, OnAudioMixerChanged));
        public AudioMixer4 AudioMixer
        {
            get { return (AudioMixer4)GetValue(AudioMixerProperty); }
            set { SetValue(AudioMixerProperty, value); }
        }

        /// <summary>
        /// The DSK handlers index this list with DSK input names of the form "bfrN", where N starts
        /// at 1.
        /// </summary>
        public static readonly DependencyProperty FrameBuffersProperty =
            DependencyProperty.Register("FrameBuffers", typeof(ObservableCollection<FrameBufferItem>), typeof(LiveStoryControl),
                new PropertyMetadata(new ObservableCollection<FrameBufferItem>()));
        public ObservableCollection<FrameBufferItem> FrameBuffers
        {
            get { return (ObservableCollection<FrameBufferItem>)GetValue(FrameBuffersProperty); }
            set { SetValue(FrameBuffersProperty, value); }
        }

        /// <summary>
        /// Bound brush that SetTbarLighting replaces as the speed slider moves; it is black while
        /// the speed sits in the dead zone.
        /// </summary>
        public static readonly DependencyProperty TBarLightingProperty =
            DependencyProperty.Register("TBarLighting", typeof(Brush), typeof(LiveStoryControl), 
                new PropertyMetadata(Brushes.Black));
        public Brush TBarLighting
        {
            get { return (Brush)GetValue(TBarLightingProperty); }
            set { SetValue(TBarLightingProperty, value); }
        }

        #region Public Functions/Properties/Members
        /// <summary>
        /// InitializeComponent must run first so the named elements such as ThePrompterDisplay
        /// exist. AttachToShortcuts does nothing when automation is off, while ClearDataLink still
        /// runs and removes the script keys.
        /// </summary>
        public LiveStoryControl()
        {

            InitializeComponent();
            FontCombobox.ItemsSource = ThePrompterDisplay.allfonts;

            AttachToShortcuts();
            ClearDataLink();

            if (!_supports_automation)
                return;

            // A saved folder wins. Only when none is stored is a default looked up below.
            SessionHandler session = SessionHandler.GetSessionHandler();
            _lastScriptDir = session.GetAttribute("last_script_dir", "word_automation");
            if (string.IsNullOrEmpty(_lastScriptDir))
            {
                // The brand setting only decides which of the two folders is tried first; the
                // other is the fallback, and My Documents is used when neither exists.
                string vizDir = @"c:\ProgramData\selroto\LiveStory";
                string tekDir = @"c:\ProgramData\ZennoNia\LiveStory";
                if (string.Equals("Selroto", Access.Setting("/product/brand"), StringComparison.OrdinalIgnoreCase))
                {
                    if (Directory.Exists(vizDir))
                        _lastScriptDir = vizDir;
                    else if (Directory.Exists(tekDir))
                        _lastScriptDir = tekDir;
                }
                else
                {
                    if (Directory.Exists(tekDir))
                        _lastScriptDir = tekDir;
                    else if (Directory.Exists(vizDir))
                        _lastScriptDir = vizDir;
                }
                
                if (string.IsNullOrEmpty(_lastScriptDir))
                    _lastScriptDir = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            
        }
        /// <summary>
        /// Forwards late initialisation to the display, but only when automation is on.
        /// </summary>
        public void LateInit()
        {            
            if (_supports_automation && ThePrompterDisplay != null)
                ThePrompterDisplay.LateInit();
        }
        #endregion

        #region Datalink Data
        /// <summary>
        /// Resets the SCRIPT_ datalink keys. Without automation each key is removed; with it each
        /// key is set to an empty string, so the key stays but shows blank. Runs at construction,
        /// on unload, and again during load.
        /// </summary>
        private void ClearDataLink()
        {
            string[] scriptVarNames ={ "SCRIPT_ShowTitle",      "SCRIPT_Title",      "SCRIPT_ShowDescription", "SCRIPT_Heading1",
                                      "SCRIPT_ShowSegment",    "SCRIPT_Heading2",   "SCRIPT_CueName",         "SCRIPT_Heading3",
                                      "SCRIPT_Info",           "SCRIPT_Subtitle",   "SCRIPT_CueDescription",  "SCRIPT_Heading4",
                                      "SCRIPT_Heading5",       "SCRIPT_Heading6",   "SCRIPT_Emphasis"};
            if (!_supports_automation)
            {
                foreach (string s in scriptVarNames)
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcutNoLog("remove_datalink_key", s);
                return;
            }
            foreach (string s in scriptVarNames)
            {
                ShortcutEventArgs ev = new ShortcutEventArgs() { ShortcutName = "set_datalink", };
                ev.SetValue("datalink_key", s);
                ev.SetValue("datalink_value", "");
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcutNoLog("set_datalink", ev);
            }
        }
        #endregion

        #region Session state serialization
        /// <summary>
        /// Changes val only when the session attribute exists and parses. The return value tells
        /// whether it did. For example, "True" sets val to true and returns true, while "yes"
        /// leaves val unchanged and returns false.
        /// </summary>
        private bool DeserializeBool(string attribute, string element, ref bool val)
        {
            bool res = false;
            string attVal = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(attVal) && bool.TryParse(attVal, out res))
            {
                val = res;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same contract as DeserializeBool: val keeps its old value unless the attribute parses as
        /// an int.
        /// </summary>
        private bool DeserializeInt(string attribute, string element, ref int val)
        {
            int res;
            string attVal = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(attVal) && int.TryParse(attVal, out res))
            {
                val = res;
                return true;
            }

            return false;
        }

        private bool DeserializeDouble(string attribute, string element, ref double val)
        {
            double res = 0;
            string attVal = SessionHandler.GetSessionHandler().GetAttribute(attribute, element);
            if (!string.IsNullOrEmpty(attVal) && FixedConvert.ToDoubleTry(attVal, ref res))
            {
                val = res;
                return true;
            }

            return false;
        }
        #endregion

        #region Shortcuts
        /// <summary>
        /// Safe to call more than once. If no Shortcuts instance exists yet, the flag stays false
        /// so a later call can still attach the handlers.
        /// </summary>
        public void AttachToShortcuts()
        {
            if (_shortcutsAttached || !_supports_automation)
                return;

            Shortcuts.Shortcuts cuts = Shortcuts.Shortcuts.GetShortcuts();
            if (cuts == null)
                return;

            cuts.AttachToShortcut("livestory_load_script", OnLoadScriptShortcut);
            cuts.AttachToShortcut("livestory_reload_script", OnReloadScriptShortcut);
            cuts.AttachToShortcut("livestory_unload_script", OnUnloadScriptShortcut);
            cuts.AttachToShortcut("livestory_timed_dsk", OnTimedDskShortcut);
            cuts.AttachToShortcut("livestory_dsk_directional", OnDskDirectionalShortcut);
            cuts.AttachToShortcut("livestory_stop_all_dsk_timers", OnStopAllDskTimersShortcut);
            cuts.AttachToShortcut("livestory_play", OnPlayShortcut);
            cuts.AttachToShortcut("livestory_stop", OnStopShortcut);
            cuts.AttachToShortcut("livestory_prev_segment", OnPrevSegmentShortcut);
            cuts.AttachToShortcut("livestory_next_segment", OnNextSegmentShortcut);
            cuts.AttachToShortcut("livestory_goto_segment", OnGoToSegmentShortcut);
            cuts.AttachToShortcut("livestory_jog", OnJogShortcut);
            cuts.AttachToShortcut("livestory_shuttle_zone", OnShuttleZoneShortcut);
            cuts.AttachToShortcut("livestory_teleprompter_speed", OnTeleprompterSpeedShortcut);
            cuts.AttachToShortcut("livestory_title_default_duration", OnTitleDefaultDuration);
            _shuttleHost = new ShuttleHost();

            _shortcutsAttached = true;
        }
        /// <summary>
        /// Debounces stop clicks: a click counts only if more than 500 ms have passed, or if the
        /// timestamp is lower than the stored one. For example, with the last stop at 1000, a click
        /// at 1400 is ignored and a click at 1600 triggers. The event is always marked handled.
        /// </summary>
        private void StopButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((e.Timestamp - _lastStopTime) > 500 || _lastStopTime > e.Timestamp)
            {
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_stop");
                _lastStopTime = e.Timestamp;
            }
            e.Handled = true;
        }
        /// <summary>
        /// Play goes through the shortcut, so it reaches OnPlayShortcut exactly as a macro would.
        /// </summary>
        private void PlayButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_play");
            e.Handled = true;
        }
        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            OutputConfigPopup.IsOpen = false;
        }

        private void OnLoadScriptButtonClicked(object sender, RoutedEventArgs e)
        {
            BrowseScript();
        }

        private void OnReloadButtonClick(object sender, RoutedEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_reload_script");
        }

        private void OnUnLoadScriptButtonClicked(object sender, RoutedEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_unload_script");
        }

        private void OnNextButtonClick(object sender, RoutedEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_next_segment");
        }

        private void OnPrevButtonClick(object sender, RoutedEventArgs e)
        {
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_prev_segment");
        }

        /// <summary>
        /// Opens a .docx picker in _lastScriptDir. The callback takes the first returned path and
        /// loads it through the "livestory_load_script" shortcut, so the busy check in
        /// OnLoadScriptShortcut applies. An empty list triggers nothing.
        /// </summary>
        private void BrowseScript()
        {
            string selectedFile = string.Empty;

            Window mainWindow = Application.Current.MainWindow;
            string filter = "Word Documents|*.docx";

            Action<List<string>> doSelectedAction = (uriList) =>
            {
                if (uriList.Count > 0) selectedFile = uriList.First();
                if (!string.IsNullOrEmpty(selectedFile))
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut("livestory_load_script", selectedFile);
            };

            Win32OpenFileDialogUtil.ShowOpenFileDialog(LocalizedString.GetStringResource("ImportFile"),
                _lastScriptDir, filter, false, doSelectedAction, null, mainWindow);
        }

        /// <summary>
        /// Ignored while a load is running. A value that is not a string reaches LoadScript as
        /// null, which File.Exists rejects, so a "File does not exist" notice is raised.
        /// </summary>
        private void OnLoadScriptShortcut(object sender, ShortcutEventArgs e)
        {
            if (ThePrompterDisplay.IsLoading)
                return;

            LoadScript(e.Value as string);
        }

        /// <summary>
        /// Stops playback and resets the speed before reloading, so the reloaded script does not
        /// start scrolling on its own.
        /// </summary>
        private void OnReloadScriptShortcut(object sender, ShortcutEventArgs e)
        {
            if (ThePrompterDisplay.IsLoading)
                return;

            ThePrompterDisplay.IsPlaying = false;
            ThePrompterDisplay.ResetSpeed();
            ThePrompterDisplay.Reload();
        }
        private void OnUnloadScriptShortcut(object sender, ShortcutEventArgs e)
        {
            if (ThePrompterDisplay.IsLoading)
                return;

            UnloadScript();
        }
        /// <summary>
        /// The first press starts playback. A press while already playing resets the speed when it
        /// is below the dead zone, which includes any reverse speed.
        /// </summary>
        private void OnPlayShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;

            if (!ThePrompterDisplay.IsPlaying)
            {
                ThePrompterDisplay.IsPlaying = true;
            }
            else if (ThePrompterDisplay.ScrollSpeed < PrompterDisplay.DeadZoneValue)
                ThePrompterDisplay.ResetSpeed();
        }
        /// <summary>
        /// Stop acts in two steps: the first press zeroes the speed and stops playback, and a press
        /// while already stopped jumps back to the start.
        /// </summary>
        private void OnStopShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;

            if (ThePrompterDisplay.IsPlaying)
            {
                ThePrompterDisplay.ScrollSpeed = 0;
                ThePrompterDisplay.IsPlaying = false;
                return;
            }
            ThePrompterDisplay.GoToStart();
        }
        private void OnPrevSegmentShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;
            ThePrompterDisplay.PreviousSection();

        }
        private void OnNextSegmentShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;
            ThePrompterDisplay.NextSection();
        }
        /// <summary>
        /// Only a boxed int is accepted; a long, string or any other type is ignored.
        /// </summary>
        private void OnGoToSegmentShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;

            if (e.Value == null || e.Value.GetType() != typeof(int))
                return;

            ThePrompterDisplay.GoToSegment((int)e.Value);
        }

        /// <summary>
        /// Each jog moves the speed by 0.025, forward for true and backward for false, clamped to
        /// [-1, 1]. For example, 0.99 + 0.025 = 1.015 is stored as 1.
        /// </summary>
        private void OnJogShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;

            if (e.Value == null || e.Value.GetType() != typeof(bool))
                return;

            double speed;
            if ((bool)e.Value)
            {
                speed = ThePrompterDisplay.ScrollSpeed + 0.025;
                ThePrompterDisplay.ScrollSpeed = Math.Min(1, Math.Max(-1, speed));
            }
            else
            {
                speed = ThePrompterDisplay.ScrollSpeed - 0.025;
                ThePrompterDisplay.ScrollSpeed = Math.Min(1, Math.Max(-1, speed));
            }
        }

        /// <summary>
        /// Sets the speed directly from a boxed double, clamped to [-1, 1]. The speed slider sends
        /// this shortcut during a drag.
        /// </summary>
        private void OnTeleprompterSpeedShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;

            if (e.Value == null || e.Value.GetType() != typeof(double))
                return;

            ThePrompterDisplay.ScrollSpeed = Math.Min(1, Math.Max(-1, (double)e.Value));
        }

        /// <summary>
        /// The value is a string holding whole seconds; anything unparsable or negative is ignored.
        /// The DSK handlers later multiply it by 1000 to get milliseconds.
        /// </summary>
        private void OnTitleDefaultDuration(object sender, ShortcutEventArgs e)
        {
            int duration = 0;
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading || 
                (!int.TryParse(e.Value as string, out duration) || duration < 0))
            {
                return;
            }

            ThePrompterDisplay.TitleDefaultDuration = duration;
        }

        /// <summary>
        /// Maps a shuttle zone from -7 to 7 onto speed. Zone 0 stops. Any other zone starts just
        /// past the dead zone and adds an equal step per zone, with full speed at ±7. For example,
        /// if DeadZoneValue were 0.1, the step is 0.9 / 7 ≈ 0.129, zone 1 gives ≈0.229, and zone -7
        /// gives -1.
        /// </summary>
        private void OnShuttleZoneShortcut(object sender, ShortcutEventArgs e)
        {
            if (!ThePrompterDisplay.IsDocLoaded || ThePrompterDisplay.IsLoading)
                return;

            if (e.Value == null || e.Value.GetType() != typeof(int))
                return;

            int zone = Math.Min(7, Math.Max(-7, (int)e.Value));
            double val = 0;
            if (zone != 0)
            {
                double div = (1 - PrompterDisplay.DeadZoneValue) / 7.0;
                val = PrompterDisplay.DeadZoneValue + div * Math.Abs(zone);
            }
            ThePrompterDisplay.ScrollSpeed = zone < 0 ? -val : val;
        }

        /// <summary>
        /// Stops and rewinds before clearing the datalink and unloading, so the display is idle
        /// when the document goes away.
        /// </summary>
        private void UnloadScript()
        {
            ThePrompterDisplay.IsPlaying = false;
            ThePrompterDisplay.GoToStart();
            ClearDataLink();
            ThePrompterDisplay.UnloadScript();
        }

        /// <summary>
        /// IsLoading is set first, so other shortcut handlers bail out during the load. On a
        /// missing file it is cleared here. The folder is saved to the session before Reload, so it
        /// is kept even if loading then fails, while current_script is stored only on success.
        /// </summary>
        private void LoadScript(string filename)
        {
            ThePrompterDisplay.IsLoading = true;
            UnloadScript();

            ThePrompterDisplay.IsPlaying = false;
            ThePrompterDisplay.GoToStart();
            ClearDataLink();
            if (!File.Exists(filename))
            {
                NotificationSystem.Instance.AddMessage("File does not exist: " + filename, PriorityLevel.Critical);
                ThePrompterDisplay.IsLoading = false;
                return;
            }

            _lastScriptDir = Path.GetDirectoryName(filename);
            SessionHandler.GetSessionHandler().SetAttribute("last_script_dir", 
                _lastScriptDir, "word_automation", true);

            ThePrompterDisplay.DocxFilename = filename;
            ThePrompterDisplay.Reload();
            if (!ThePrompterDisplay.Error)
            {
                SessionHandler.GetSessionHandler().SetAttribute("current_script", filename, "word_automation", true);
            }
            else
            {
                NotificationSystem.Instance.AddMessage("Failed to load file: " + filename, PriorityLevel.Critical);
            }
        }
        #endregion
        #region WPF Property Change Handlers
        /// <summary>
        /// Static WPF callback; it returns quietly if the display does not exist yet.
        /// </summary>
        private static void OnAudioMixerChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            LiveStoryControl ctrl = sender as LiveStoryControl;
            if (ctrl == null || ctrl.ThePrompterDisplay == null)
                return;

            ctrl.ThePrompterDisplay.AudioMixer = ctrl.AudioMixer;
        }

        #region Font Combobox
        private void OnFontComboChanged(object sender, RoutedEventArgs args)
        {
            if (_ignoreFontCombo)
                return;
        }

        #endregion

        #region Speed Slider
        /// <summary>
        /// The lighting follows every value change. The speed is sent only while the mouse is
        /// captured within the slider, so values set from code do not echo back as a shortcut.
        /// </summary>
        private void OnSpeedSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Slider info = (Slider)sender;
            if (info == null)
                return;

            double val = info.Value;
            SetTbarLighting(val);

            // The following is only in effect for the remote
            if (info.IsMouseCaptureWithin)
            {
                double speed = info.Value;
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro("livestory_teleprompter_speed", speed);
            }
        }

        /// <summary>
        /// Negative values are tinted red and positive ones green-yellow. Magnitudes below the dead
        /// zone stay black; larger ones blend from black toward the tint by the magnitude.
        /// </summary>
        public void SetTbarLighting(double value)
        {
            bool onAir = value < 0;
            double tempVal = Math.Abs(value);

            // Deadzone
            if (tempVal < PrompterDisplay.DeadZoneValue)
            {
                TBarLighting = Brushes.Black;
                return;
            }

            // Interpolate
            float[] result = new float[3];
            Color start = Colors.Black;
            Color finish = (onAir) ? Colors.Red : Colors.GreenYellow;

            // The colour channels go in as 0–255 floats, and the blend factor is the absolute
            // slider value.
            RGBHSL.InterpolateColor(new float[] {start.R, start.G, start.B}, new float[] {finish.R, finish.G, finish.B},
                result, (float)tempVal);

            // The casts truncate, and "X2" then writes each channel as two hex digits in an opaque
            // "#FFrrggbb" string.
            int r = (int) result[0];
            int g = (int) result[1];
            int b = (int) result[2];

            BrushConverter converter = new BrushConverter();
            Brush newBrush = (Brush) converter.ConvertFrom("#FF" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2"));
            newBrush.Freeze();
            BrushConverter converter2 = new BrushConverter();
            Brush newBrush2 = (Brush)converter2.ConvertFrom("#00" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2"));
            newBrush2.Freeze();

            TBarLighting = newBrush;
        }

        /// <summary>
        /// Shift plus double-click resets the speed; a plain double-click does nothing here.
        /// </summary>
        private void OnSpeedSliderMouseDoubleClick(object sender, MouseEventArgs e)
        {
            // If SHIFT, then we probably want to 0-out
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                ThePrompterDisplay.ResetSpeed();
            }
            return;
        }

        #endregion
        #endregion
        #region External Shortcuts
        /// <summary>
        /// Runs at most one background DSK sequence per prefix. Every Perform call first stops the
        /// running sequence, and the worker polls _exit between 100 ms sleeps.
        /// </summary>
        private class TimedDsk
        {
            /// <summary>
            /// Used both as the poll sleep in milliseconds and as the number of 5 ms waits in
            /// StopAndReset, which bounds that wait to about 500 ms.
            /// </summary>
            private const int DelayInterval = 100;

            private string _dskPrefix;
            private Task _task;
            private bool _exit;

            public TimedDsk(string dskPrefix)
            {
                _dskPrefix = dskPrefix;
            }

            /// <summary>
            /// Raises _exit and waits up to 100 × 5 ms for the task. The reference is then dropped
            /// either way, so a task still running after that keeps going on its own.
            /// </summary>
            public void StopAndReset()
            {
                _exit = true;
                int tCount = DelayInterval;
                while (_task != null && !_task.IsCompleted && tCount > 0)
                {
                    _task.Wait(5);
                    --tCount;
                }
                _task = null;
            }

            /// <summary>
            /// _exit must be cleared after StopAndReset and before the new task starts, or the new
            /// loop would end at once. LongRunning suits a task that sleeps for seconds.
            /// </summary>
            public void PerformTimedDsk(bool auto, int mSeconds)
            {
                StopAndReset();
                _exit = false;
                _task = Task.Factory.StartNew(() => PerformTimedDskAsync(auto, mSeconds),
                    TaskCreationOptions.LongRunning);
            }

            public void PerformAnimatedTitleDsk(string bfrPrefix, int bufferIndex, int mSeconds, bool goOn = true)
            {
                StopAndReset();
                _exit = false;
                _task = Task.Factory.StartNew(() => PerformAnimatedTitleDskAsync(bfrPrefix, bufferIndex, mSeconds, goOn),
                    TaskCreationOptions.LongRunning);
            }

            /// <summary>
            /// Zeroes the DSK value, waits 100 ms, turns the DSK on, then counts down in 100 ms
            /// steps before turning it off. For example, 8000 ms gives 80 steps. A zero or negative
            /// time turns the DSK off right after it goes on.
            /// </summary>
            private void PerformTimedDskAsync(bool auto, int mSeconds)
            {
                string dskScut = _dskPrefix + (auto ? "_auto_directional" : "_take_directional");
                Shortcuts.Shortcuts scuts = Shortcuts.Shortcuts.GetShortcuts();
                
                try
                {
                    // Make sure the value is zero before we start
                    scuts.TriggerShortcutNoLog(_dskPrefix + "_value", new ShortcutEventArgs(_dskPrefix + "_value", 0.0));
                    Thread.Sleep(DelayInterval);

                    // Turn it on
                    scuts.TriggerShortcutNoLog(dskScut, new ShortcutEventArgs(dskScut, true));

                    // Press on until told to stop
                    while (!_exit && mSeconds > 0)
                    {
                        Thread.Sleep(DelayInterval);
                        mSeconds -= DelayInterval;
                    }

                    // We were not placed on auto, so that step is skipped
                    if (_exit)
                        scuts.TriggerShortcutNoLog(dskScut, new ShortcutEventArgs(_dskPrefix + "_take_directional", false));
                    else
                        scuts.TriggerShortcutNoLog(dskScut, new ShortcutEventArgs(dskScut, false));
                }
                catch (Exception e)
                {

                }
            }

            /// <summary>
            /// An mSeconds of -1 means play forever. In that mode goOn picks one phase: true runs
            /// only the in phase and leaves the DSK on, and false runs only the out phase. Any
            /// other duration runs in, waits, then out.
            /// </summary>
            private void PerformAnimatedTitleDskAsync(string bfrPrefix, int bufferIndex, int mSeconds, bool goOn = true)
            {
                string dskScut = _dskPrefix + "_take_directional";
                ShortcutEventArgs sceArgs = new ShortcutEventArgs(dskScut, false);

                ShortcutEventArgs anim = new ShortcutEventArgs();
                string animState = bfrPrefix + "_title_select_anim_preset";
                anim.ShortcutName = animState;

                bool playForever = mSeconds == -1;

                Shortcuts.Shortcuts scuts = Shortcuts.Shortcuts.GetShortcuts();

                try
                {
                    if (!playForever || goOn)
                    {
                        // Make sure that we start OFF
                        sceArgs.SetValue(false);
                        scuts.TriggerShortcutNoLog(dskScut, sceArgs);
                        Thread.Sleep(100);

                        // Turn it on
                        sceArgs.SetValue(true);
                        scuts.TriggerShortcutNoLog(dskScut, sceArgs);

                        // Start the animation
                        anim.SetValue("preset", 10);
                        scuts.TriggerShortcutNoLog(animState, anim);

                        // Wait for time duration
                        while (!playForever && !_exit && mSeconds > 0)
                        {
                            Thread.Sleep(DelayInterval);
                            mSeconds -= DelayInterval;
                        }
                    }


                    // The out phase waits up to 3000 ms in 100 ms steps, cut short by _exit, then
                    // turns the DSK off.
                    if (!playForever || !goOn)
                    {
                        // Set the anim to OUT mode
                        anim.SetValue("preset", 12);
                        scuts.TriggerShortcutNoLog(animState, anim);

                        // Pause to wait for out animation (3000ms)
                        mSeconds = 3000;
                        while (!_exit && mSeconds > 0)
                        {
                            Thread.Sleep(DelayInterval);
                            mSeconds -= DelayInterval;
                        }

                        sceArgs.SetValue(false);
                        scuts.TriggerShortcutNoLog(dskScut, sceArgs);
                    }
                }
                catch (Exception e)
                {

                }
            }
        }

        /// <summary>
        /// One TimedDsk per DSK prefix, created on first use. The lock guards both the dictionary
        /// and the Perform and Stop calls made on its entries.
        /// </summary>
        private Dictionary<string, TimedDsk> _dskTimers = new Dictionary<string, TimedDsk>();
        private object _timedDskLock = new object();

        /// <summary>
        /// Reads the optional "dskprefix", "auto" and "on" values, which default to main_dsk2, true
        /// and true. An animated-title buffer goes through TimedDsk in forever mode, with "on"
        /// choosing the in or out phase. Any other input stops that prefix's timer and triggers the
        /// auto or take shortcut with the on/off value.
        /// </summary>
        private void OnDskDirectionalShortcut(object sender, Shortcuts.ShortcutEventArgs e)
        {
            string dskPrefix = "main_dsk2";
            string bufferPrefix = string.Empty;
            int bufferIndex = 0;
            FrameBufferItem buffer = null;
            bool bufferIsAnimatedTitle = false;
            bool directional = true;
            bool auto = true;

            Shortcuts.Shortcuts scuts = Shortcuts.Shortcuts.GetShortcuts();

            if (e.HasValue("dskprefix") && e.GetValue("dskprefix").GetType() == typeof(string))
            {
                string temp = (string)e.GetValue("dskprefix");
                if (!string.IsNullOrWhiteSpace(temp))
                    dskPrefix = temp;
            }

            if (e.HasValue("auto") && e.GetValue("auto").GetType() == typeof(bool) && !(bool)e.GetValue("auto"))
                auto = false;

            if (e.HasValue("on") && e.GetValue("on").GetType() == typeof(bool) && !(bool)e.GetValue("on"))
                directional = false;

            // Check the input of the DSK
            string bufferName = scuts.GetState(dskPrefix + "_select_named_input") as string;
            // Parses the DSK input name case-insensitively; "bfrX" fails the parse. For example,
            // "bfr3" gives prefix "bfr3" and FrameBuffers[2], and bufferIndex leaves as 2,
            // zero-based.
            if (!string.IsNullOrEmpty(bufferName) &&
                bufferName.ToLower().StartsWith("bfr") &&
                int.TryParse(bufferName.Remove(0, 3), out bufferIndex))
            {
                // Get the index from the buffer name
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (bufferIndex > 0 && bufferIndex <= FrameBuffers.Count())
                    {
                        bufferPrefix = string.Format("bfr{0}", bufferIndex);
                        buffer = FrameBuffers[--bufferIndex];
                        if (buffer != null && buffer.FbDataItem != null)
                        {
                            bufferIsAnimatedTitle = buffer.FbDataItem.IsAnimated && buffer.FbDataItem.IsTitle; ;
                        }
                    }
                });
            }

            // Get the timed dsk
            lock (_timedDskLock)
            {
                if (!_dskTimers.ContainsKey(dskPrefix))
                    _dskTimers[dskPrefix] = new TimedDsk(dskPrefix);

                TimedDsk timed = _dskTimers[dskPrefix];
                if (bufferIsAnimatedTitle)
                {
                    // Animated Title. We need to pass in some bits so that the
                    // animations start at the right time
                    timed.PerformAnimatedTitleDsk(bufferPrefix, bufferIndex, -1, directional);
                    return;
                }
                
               
                // Play timer
                timed.StopAndReset();
                // The choice between the auto and take shortcuts comes only from the "auto" value
                // on the event.
                if (auto)
                    scuts.TriggerShortcutNoLog(dskPrefix + "_auto_directional", directional);
                else
                    scuts.TriggerShortcutNoLog(dskPrefix + "_take_directional", directional);
            }
        }

        /// <summary>
        /// Each StopAndReset can wait up to about 500 ms, and all of them run while holding the
        /// lock.
        /// </summary>
        private void StopAllDskTimers()
        {
            lock (_timedDskLock)
            {
                foreach (KeyValuePair<string, TimedDsk> kvp in _dskTimers)
                {
                    kvp.Value.StopAndReset();
                }
            }
        }

        /// <summary>
        /// Shortcut entry that stops every TimedDsk created so far.
        /// </summary>
        private void OnStopAllDskTimersShortcut(object sender, ShortcutEventArgs e)
        {
            StopAllDskTimers();
        }

        /// <summary>
        /// The duration is the display's TitleDefaultDuration in seconds times 1000, or 8000 ms
        /// when there is no display. An int "duration" value in seconds overrides it; for example,
        /// 5 becomes 5000 ms, which is 50 poll steps. Animated titles run the timed in/out
        /// sequence, and other inputs run PerformTimedDsk.
        /// </summary>
        private void OnTimedDskShortcut(object sender, Shortcuts.ShortcutEventArgs e)
        {
            string dskPrefix = "main_dsk2";
            string bufferPrefix = string.Empty;
            int bufferIndex = 0;
            FrameBufferItem buffer = null;
            bool bufferIsAnimatedTitle = false;
            int duration = (ThePrompterDisplay == null) ? 8000 : ThePrompterDisplay.TitleDefaultDuration * 1000;
            bool auto = true;

            Shortcuts.Shortcuts scuts = Shortcuts.Shortcuts.GetShortcuts();

            if (e.HasValue("dskprefix") && e.GetValue("dskprefix").GetType() == typeof(string))
            {
                string temp = (string)e.GetValue("dskprefix");
                if (!string.IsNullOrWhiteSpace(temp))
                    dskPrefix = temp;
            }

            if (e.HasValue("duration") && e.GetValue("duration").GetType() == typeof(int))
                duration = ((int)e.GetValue("duration")) * 1000;

            if (e.HasValue("auto") && e.GetValue("auto").GetType() == typeof(bool) && !(bool)e.GetValue("auto"))
                auto = false;

            // Check the input of the DSK
            string bufferName = scuts.GetState(dskPrefix + "_select_named_input") as string;
            if (!string.IsNullOrEmpty(bufferName) &&
                bufferName.ToLower().StartsWith("bfr") &&
                int.TryParse(bufferName.Remove(0, 3), out bufferIndex))
            {
                // Get the index from the buffer name
                NetUtilities.InvokeIfNecessary(() =>
                {
                    if (bufferIndex > 0 && bufferIndex <= FrameBuffers.Count())
                    { 
                        bufferPrefix = string.Format("bfr{0}", bufferIndex);
                        buffer = FrameBuffers[--bufferIndex];
                        if (buffer != null && buffer.FbDataItem != null)
                        {
                            bufferIsAnimatedTitle = buffer.FbDataItem.IsAnimated && buffer.FbDataItem.IsTitle; ;
                        }
                    }
                });
            }

            // Get the timed dsk
            lock (_timedDskLock)
            {
                if (!_dskTimers.ContainsKey(dskPrefix))
                    _dskTimers[dskPrefix] = new TimedDsk(dskPrefix);
                
                TimedDsk timed = _dskTimers[dskPrefix];

                if (bufferIsAnimatedTitle)
                {
                    // Play 8000ms (default) by default, or the user specified duration in ms
                    timed.PerformAnimatedTitleDsk(bufferPrefix, bufferIndex, duration);
                }
                else
                {
                    // Play 8000ms by default, or the user specified duration
                    timed.PerformTimedDsk(auto, duration);
                }
            }
        }

        #endregion
        #region Button Handlers
        /// <summary>
        /// Releasing the slider with the mouse may snap the speed to zero.
        /// </summary>
        private void OnSpeedSliderMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CenterSpeedSlider();
        }

        /// <summary>
        /// Same snap on touch release.
        /// </summary>
        private void OnSpeedSliderTouchUp(object sender, TouchEventArgs e)
        {
            CenterSpeedSlider();
        }

        /// <summary>
        /// On release, a speed within ±DeadZoneValue is set to exactly 0; any speed outside that
        /// band is left as it is.
        /// </summary>
        private void CenterSpeedSlider()
        {
            // If we are in the dead zone, set the value to 0
            if (ThePrompterDisplay == null)
                return;

            // Slider went positive and back. If we are in the dead zone, snap to zero
            if (ThePrompterDisplay.ScrollSpeed > PrompterDisplay.DeadZoneValue ||
                ThePrompterDisplay.ScrollSpeed < -PrompterDisplay.DeadZoneValue)
                return;

            ThePrompterDisplay.ScrollSpeed = 0;
        }
        #endregion

        /// <summary>
        /// A left double-click or a single right-click on the loading icon opens the script picker.
        /// </summary>
        private void IconLoadingGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && e.ClickCount == 2 ||
                e.RightButton == MouseButtonState.Pressed && e.ClickCount == 1)
            {
                BrowseScript();
            }
        }
    }
}
