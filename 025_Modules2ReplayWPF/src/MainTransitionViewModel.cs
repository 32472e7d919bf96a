/*
 * Connects the main transition settings to WPF. Length, rate multiplier, reverse, auto-play and
 * ping-pong are bound one way to the controller model's AutoTransParams, and the effect volume is
 * bound to the transition volume controller. A list of transition preset file paths and the
 * selected index are restored from the session handler at construction. They are written back
 * whenever a path is set or the selection changes. Shortcuts drive auto and take pushes to
 * program, the rate preset cycle, stepping or picking the selected preset, and setting a preset
 * path. SetFXPathAt goes through that same path-setting shortcut rather than editing the list.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Media.Media3D;
using System.IO;

using Components.UI.Shortcuts;
using Components.UI.Config;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// View model for the main transition, constructed with the serialization name "mainbus". All
    /// model objects come from the running App's controller.
    /// </summary>
    public class MainTransitionViewModel : DpRecorder
    {
        #region Constructor -------------------------------------------------

        /// <summary>
        /// The model references are assigned before RefreshBindingsToModel, which binds to them.
        /// Stored paths are loaded before any shortcut handler is attached that could change the
        /// list.
        /// </summary>
        public MainTransitionViewModel()
            : base("mainbus")
        {
            App app = (App) System.Windows.Application.Current;
            MainData         = app.Controller.Model;
            FXVolumeData     = app.Controller.TransitionVolumeController;
            Controller       = app.Controller;

            // Loads saved preset paths and the saved selection. The selection write-back in
            // OnSelectedFXIndexChanged also fires during this call.
            DeserializeFXPaths();

            string autoCmdName = "main_auto";
            string takeCmdName = "main_take";

            m_auto_cmd = new ExecuteShortcutCommand(autoCmdName);
            m_take_cmd = new ExecuteShortcutCommand(takeCmdName);
            Shortcuts.GetShortcuts().AttachToShortcut(autoCmdName, this.HandleToggleShortcut);
            Shortcuts.GetShortcuts().AttachToShortcut(takeCmdName, this.HandleToggleShortcut);


            {
                string nextprstCmdName = "main_next_fxrate_preset";
                Shortcuts.GetShortcuts().AttachToShortcut( nextprstCmdName, this.HandleNextFXRatePresetShortcut);
            }

            {
                string nextFXCmdName     = "main_cycle_fxsel";
                Shortcuts.GetShortcuts().AttachToShortcut( nextFXCmdName, this.HandleCycleFXSelectionShortcut);
            }

            {
                string selectFXShortcut = "select-transition";
                Shortcuts.GetShortcuts().AttachToShortcut( selectFXShortcut, this.OnSelectTransitionTriggered);
                // The path-setting shortcut name, m_serializationName plus the shared suffix, must
                // match the one SetFXPathAt builds, because that is how path changes reach
                // HandleFXPathChangedShortcut.
                string picklistShortcut = m_serializationName + ms_set_preset_shortcut_suffix;
                Shortcuts.GetShortcuts().AttachToShortcut( picklistShortcut, this.HandleFXPathChangedShortcut );
            }


            RefreshBindingsToModel();
        }

        #endregion Constructor ----------------------------------------------

        #region Viewmodel Properties ----------------------------------------

        #region Property FXCount --------------------

        /// <summary>
        /// Plain property with no change notification. Setting a positive count while nothing is
        /// selected (-1) selects the first preset: FXCount = 4 with index -1 gives index 0. A count
        /// of 0 leaves the selection alone. The count also bounds the index checks in the cycle and
        /// path-setting handlers.
        /// </summary>
        public int FXCount
        {
            set
            {
                m_fxCount = value;
                if (0 > SelectedFXIndex && value > 0)
                {
                    SelectedFXIndex = 0;
                }
            }
            get { return m_fxCount; }
        }

        #endregion Property FXCount ---------------------


        #region Property SelectedFXIndex ---------------

        public int SelectedFXIndex
        {
            get { return (int)GetValue(SelectedFXIndexProperty); }
            set { SetValue(SelectedFXIndexProperty, value); }
        }


        /// <summary>
        /// -1 means no selection. Every change is saved as SelectedIndex under TransOutFX by
        /// OnSelectedFXIndexChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedFXIndexProperty =
            DependencyProperty.Register("SelectedFXIndex",
                typeof(int),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(-1/*default value*/, OnSelectedFXIndexChanged));

        #endregion Property SelectedFXIndex ------------

        #region Property FXDefaultDuration ------------

        public double FXDefaultDuration
        {
            get { return (double)GetValue(FXDefaultDurationProperty); }
            set { SetValue(FXDefaultDurationProperty, value); }
        }

        /// <summary>
        /// The only property here marked DpNotRecorded. It is bound to the model's DefaultLength,
        /// so a duration passed to UpdateSelectedFXParams arrives here through that binding.
        /// </summary>
        [DpNotRecorded]
        public static readonly DependencyProperty FXDefaultDurationProperty =
            DependencyProperty.Register("FXDefaultDuration",
                typeof(double),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(1.0/* default value */));

        #endregion Property FXDefaultDuration -------


        #region Property FXDuration ------------

        public double FXDuration
        {
            get { return (double)GetValue(FXDurationProperty); }
            set { SetValue(FXDurationProperty, value); }
        }

        /// <summary>
        /// Bound to AutoTransParams.LengthMultiplier, so it holds the rate multiplier rather than a
        /// time. The preset shortcut compares it with the speed constants.
        /// </summary>
        public static readonly DependencyProperty FXDurationProperty =
            DependencyProperty.Register("FXDuration",
                typeof(double),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(1.0/* default value */));

        #endregion Property FXDuration ------


        #region Property FXReversed ------------

        public bool FXReversed
        {
            get { return (bool)GetValue(FXReversedProperty); }
            set { SetValue(FXReversedProperty, value); }
        }

        /// <summary>
        /// Bound to the model's Reverse, AutoPlay and PingPong respectively; none of these three
        /// has a change callback.
        /// </summary>
        public static readonly DependencyProperty FXReversedProperty =
            DependencyProperty.Register("FXReversed",
                typeof(bool),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(false/* default value */));

        #endregion Property FXReversed ------


        #region Property FXAutoPlays ------------

        public bool FXAutoPlays
        {
            get { return (bool)GetValue(FXAutoPlaysProperty); }
            set { SetValue(FXAutoPlaysProperty, value); }
        }

        public static readonly DependencyProperty FXAutoPlaysProperty =
            DependencyProperty.Register("FXAutoPlays",
                typeof(bool),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(false/* default value */));

        #endregion Property FXAutoPlays ------


        #region Property FXPingPongs ------------

        public bool FXPingPongs
        {
            get { return (bool)GetValue(FXPingPongsProperty); }
            set { SetValue(FXPingPongsProperty, value); }
        }

        public static readonly DependencyProperty FXPingPongsProperty =
            DependencyProperty.Register("FXPingPongs",
                typeof(bool),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(false/* default value */));

        #endregion Property FXPingPongs ------

        #region Property FXVolume -------------------

        public double FXVolume
        {
            get { return (double)GetValue(FXVolumeProperty); }
            set { SetValue(FXVolumeProperty, value); }
        }

        /// <summary>
        /// Bound to the volume controller's CurrentVolume. FXVolumeMin and FXVolumeMax pass the
        /// controller's limits through to the view.
        /// </summary>
        public static readonly DependencyProperty FXVolumeProperty =
            DependencyProperty.Register("FXVolume",
                typeof(double),
                typeof(MainTransitionViewModel),
                new UIPropertyMetadata(0.0/* default value */));

        public double FXVolumeMax
        {
            get { return FXVolumeData.MaximumVolume; }
        }

        public double FXVolumeMin
        {
            get { return FXVolumeData.MinimumVolume; }
        }

        #endregion Property FXVolume ------------------


        #endregion Viewmodel Properties -------------------------------------

        #region Command Objects -------------------------------------------------

        private ExecuteShortcutCommand m_auto_cmd;
        private ExecuteShortcutCommand m_take_cmd;

        public ICommand PerformAutoCmd { get { return m_auto_cmd; } }
        public ICommand PerformTakeCmd { get { return m_take_cmd; } }

        #endregion Command Objects ----------------------------------------------

        #region Shortcut handlers -----------------------------------------------


        /// <summary>
        /// Pushes to program with true for the auto shortcut and false for take, chosen by the
        /// ending of the name.
        /// </summary>
        private void HandleToggleShortcut(object sender, ShortcutEventArgs e)
        {
            string trigger = e.ShortcutName;
            if (trigger.EndsWith("auto"))
            {
                Controller.PushToProgram(true);
            }
            else if (trigger.EndsWith("take"))
            {
                Controller.PushToProgram(false);
            }
        }

        /// <summary>
        /// Reads the current multiplier from FXDuration but writes the model's LengthMultiplier, so
        /// the one-way binding carries the new value back into FXDuration and stays in place. The
        /// cycle goes from Slow 2.0 to Medium 1.0, then to Fast 0.5, then back to Slow, and any
        /// other value goes to Slow.
        /// </summary>
        private void HandleNextFXRatePresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (FXDuration == SlowFXSpeed)
            {
                MainData.AutoTransParams.LengthMultiplier = MediumFXSpeed;
            }
            else if (FXDuration == MediumFXSpeed)
            {
                MainData.AutoTransParams.LengthMultiplier = FastFXSpeed;
            }
            else
            {
                MainData.AutoTransParams.LengthMultiplier = SlowFXSpeed;
            }
        }

        /// <summary>
        /// The shortcut value is a step added to the index, with no wrap-around. With FXCount 5 and
        /// index 4, a step of +1 gives 5, which is ignored. Values that are not int are ignored
        /// too.
        /// </summary>
        private void HandleCycleFXSelectionShortcut(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int))
                return;

            int direction = (int)e.Value;
            int idx = SelectedFXIndex + direction;
            if (idx < 0 || idx >= FXCount)
                return;
            SelectedFXIndex = idx;
        }

        /// <summary>
        /// The value is a one-based preset number: 1 selects index 0, and values below 1 are
        /// ignored.
        /// </summary>
        private void OnSelectTransitionTriggered(object sender, ShortcutEventArgs e)
        {
            if (!(e.Value is int))
                return;

            int idx =((int) e.Value) - 1;
            if (idx < 0)
                return;
            SelectedFXIndex = idx;
        }

        /// <summary>
        /// Serves both direct shortcut triggers and SetFXPathAt. It needs an index within FXCount,
        /// a non-empty path and an existing file, and otherwise changes nothing. The list is padded
        /// with empty strings up to the index, so with 2 entries and index 4 it grows to 5 before
        /// entry 4 is set. The new count and this one path are then saved to the session.
        /// </summary>
        private void HandleFXPathChangedShortcut(object sender, ShortcutEventArgs e)
        {
            int? index = e.GetValue("index") as int?;
            string path = e.GetValue("path") as string;
            if (!index.HasValue || string.IsNullOrEmpty(path))
                return;

            if (index.Value < 0 || index.Value >= FXCount)
                return;

            if (!File.Exists(path))
                return;

            while (index.Value >= m_fxPaths.Count)
                m_fxPaths.Add("");
            m_fxPaths[index.Value] = path;

            // Count is saved under TransOutFX and each path in its own TransOutFXPath{index} node,
            // which is the layout DeserializeFXPaths reads back.
            SessionHandler.GetSessionHandler().SetAttribute(
                "Count",
                m_fxPaths.Count.ToString(),
                "TransOutFX",
                false
                );
            SessionHandler.GetSessionHandler().SetAttribute(
                "Path",
                path,
                string.Format("TransOutFXPath{0}", index),
                false
                );
        }

        #endregion Shortcut handlers --------------------------------------------

        #region Dataflow Engine -----------------------------------------------

        /// <summary>
        /// Rebinds the five AutoTransParams properties and the volume to the current model objects,
        /// keeping SuppressMacrosSpoofing true during the pass.
        /// </summary>
        public void RefreshBindingsToModel()
        {
            SuppressMacrosSpoofing = true;
            SetFXBinding(FXDefaultDurationProperty, "DefaultLength");
            SetFXBinding(FXDurationProperty,    "LengthMultiplier");
            SetFXBinding(FXReversedProperty,    "Reverse");
            SetFXBinding(FXAutoPlaysProperty,   "AutoPlay");
            SetFXBinding(FXPingPongsProperty,   "PingPong");
            SetBinding(FXVolumeProperty,        FXVolumeData, "CurrentVolume");
            SuppressMacrosSpoofing = false;
        }
        
        private void SetFXBinding(DependencyProperty property, string path)
        {
            SetBinding(property, MainData.AutoTransParams, path);
        }

        /// <summary>
        /// One-way binding through the base Converter; Converter.DataModelChange is cleared after
        /// each call.
        /// </summary>
        private void SetBinding(DependencyProperty property, object source, string path)
        {
            Binding bind = new Binding(path);

            bind.Mode = BindingMode.OneWay;
            bind.Source = source;
            bind.Converter = Converter;

            BindingOperations.SetBinding(this, property, bind);
            Converter.DataModelChange = false;
        }

        #endregion Dataflow Engine --------------------------------------------


        #region Data Accessors ------------------------------------------------

        /// <summary>
        /// Preset file paths, indexed like SelectedFXIndex. Within this class the list is filled
        /// from the session once and changed afterwards only by HandleFXPathChangedShortcut.
        /// </summary>
        ObservableCollection<string> m_fxPaths = new ObservableCollection<string>();

        public ObservableCollection<string> FXPaths { get { return m_fxPaths; } }
        /// <summary>
        /// Does not edit the list itself. It triggers the path-setting shortcut with index and path
        /// values, so the change goes through HandleFXPathChangedShortcut and its checks and
        /// reaches anything else attached to that shortcut.
        /// </summary>
        public void SetFXPathAt(int index, string path)
        {
            ShortcutEventArgs evt = new ShortcutEventArgs();
            evt.ShortcutName = m_serializationName + ms_set_preset_shortcut_suffix;
            evt.SetValue("index", index);
            evt.SetValue("path" , path);

            Shortcuts.GetShortcuts().TriggerShortcut(evt.ShortcutName, evt);
        }


        #endregion Data Accessors ---------------------------------------------

        #region Serialization Operations --------------------------------------

        /// <summary>
        /// Static callback, so it writes to the session handler without consulting the instance.
        /// The saved value is the new index as text, including -1.
        /// </summary>
        private static void OnSelectedFXIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SessionHandler.GetSessionHandler().SetAttribute("SelectedIndex",
                e.NewValue.ToString(),
                "TransOutFX",
                false);
        }

        /// <summary>
        /// Appended to m_serializationName both in the constructor and in SetFXPathAt, and the two
        /// resulting names must stay equal.
        /// </summary>
        private static string ms_set_preset_shortcut_suffix = "_set_transition_preset_at";

        #endregion Serialization Operations -----------------------------------

        #region Model Access --------------------------------------------------

        /// <summary>
        /// Update the fx preset with new parameters
        /// </summary>
        /// <param name="duration">The length of the FX in seconds.</param>
        /// <param name="video">The video FX file.</param>
        /// <param name="audio">The audio FX file.</param>
        /// <param name="reversedAudio">The reversed audio FX file.</param>
        public void UpdateSelectedFXParams(double duration, string video, string audio, string reversedAudio)
        {
            // Pass on the file paths to the graphics configuration.
            SwitcherConfig config = Controller.GetSwitcherConfig();
            if(config!=null)
                config.PrimaryFXPath = video;

            AudioMixer mixer = Controller.GetAudioMixer();
            mixer.LoadAudioEffect(audio, reversedAudio);

            // A duration of zero or less becomes 1.0, so 0 is stored as 1.0. The model's
            // DefaultLength then reaches FXDefaultDuration through its binding.
            if (duration <= 0)
                duration = 1.0;

            MainData.AutoTransParams.DefaultLength = duration;
        }
        /// <summary>
        /// Set once in the constructor from App.Controller and used by the bindings and handlers.
        /// </summary>
        private MainModel                   MainData            { get; set; }
        private AudioMixerVolumeController  FXVolumeData        { get; set; }
        private MainController              Controller          { get; set; }

        #endregion Model Access -----------------------------------------------

        #region Exposed Constants ---------------------------------------------

        /// <summary>
        /// The same preset multipliers as the DSK view model: Slow 2.0, Medium 1.0 and Fast 0.5.
        /// </summary>
        public double SlowFXSpeed
        {
            get { return 2.0; }
        }

        public double MediumFXSpeed
        {
            get { return 1.0; }
        }

        public double FastFXSpeed
        {
            get { return 0.5; }
        }

        #endregion Exposed Constants ------------------------------------------


        #region Delayed Deserialization Support -------------------------------

        /// <summary>
        /// Runs only while the list is empty. A missing or unreadable Count is treated as 0 and
        /// loads nothing. Otherwise paths 0 to Count - 1 are read in order, and the saved selection
        /// is restored with any value below 1 becoming 0, so a saved -1 selects the first preset.
        /// </summary>
        private void DeserializeFXPaths()
        {
            if (m_fxPaths.Count > 0)
                return;

            int count = 0;
            string val = SessionHandler.GetSessionHandler().GetAttribute("Count", "TransOutFX");
            if (!string.IsNullOrEmpty(val))
                int.TryParse(val, out count);

            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    m_fxPaths.Add(
                        SessionHandler.GetSessionHandler().GetAttribute("Path", string.Format("TransOutFXPath{0}", i))
                        );
                }
                int index = 0;

                val = SessionHandler.GetSessionHandler().GetAttribute("SelectedIndex", "TransOutFX");
                if (!string.IsNullOrEmpty(val))
                    int.TryParse(val, out index);
                SuppressMacrosSpoofing = true;
                this.SelectedFXIndex = index > 0 ? index : 0;
                SuppressMacrosSpoofing = true;
            }
        }

        #endregion Delayed Deserialization Support ----------------------------

        /// <summary>
        /// Backing field for FXCount.
        /// </summary>
        private int m_fxCount;
    }
}
