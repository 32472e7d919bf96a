/*
 * Manages a fixed pool of Preset controls named Preset0 to Preset19 in the markup. It shows the
 * first NumPresets of them, tracks which one is selected and slides the dock open with a
 * magnifying effect as the mouse comes near. Selection always ends in the SelectedPreset setter,
 * which raises PreviewPresetSwitch, flips IsSelected, loads the chosen preset into its tab,
 * updates the shortcut state, raises PresetSwitch and finally syncs SelectedIndex. Shortcut names
 * built from ShortcutsPrefix route incoming select, step, copy, paste, delete, import, export and
 * rename commands to handlers by preset index, while the Spoof methods report user actions on a
 * preset to the shortcut system under the same names. The open and closed state is shared by the
 * mouse handlers, the context-menu property and a one-shot close timer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Components.UI.Shortcuts;
using Components.UI.Config;
using Framework.UI;
using Components.UI.Controls;
using System.Collections.Generic;
using Components.UI.VideoControls.PresetDock;

namespace Components.UI.VideoControls.PresetDock
{
    /// <summary>
    /// Interaction logic for PresetDock.xaml
    /// </summary>
    public partial class PresetDock : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses which of the two trigger distances SlidingPresetsTriggerDistance returns.
        /// </summary>
        private bool _TriggerOpenOnWideArea = false;

        #region Defines

        /// <summary>
        /// Horizontal distances, in layout units measured from Preset0, within which MouseOverSpace
        /// opens the dock: 58 normally and 140 when TriggerOpenOnWideArea is set.
        /// </summary>
        public static readonly double SkinnyTriggerDistance = 58.0;
        public static readonly double WideTriggerDistance = 140.0;
        private double SlidingPresetsTriggerDistance
        {
            get
            {
                if (_TriggerOpenOnWideArea)
                {
                    return WideTriggerDistance;
                }
                return SkinnyTriggerDistance;
            }
        }
        #endregion // Defines

        #region Static definitions

        /// <summary>
        /// The constructor looks up Preset0 through Preset(MaxNumPresets-1) by name, so this count
        /// is tied to the named elements in the markup.
        /// </summary>
        public static int MaxNumPresets = 20;
        /// <summary>
        /// Default for NumPresetsProperty, so a dock with no explicit setting shows Preset0 to
        /// Preset11.
        /// </summary>
        public static int DefaultNumPresets = 12;

        #endregion //Static definitions

        #region Private Fields

        /// <summary>
        /// Static, so they are shared by every dock. Zero means not yet measured. MouseOverSpace
        /// fills them from the first visible preset's actual size, and they are then used as the
        /// unmagnified size that scaling multiplies and ProcessClearDock restores.
        /// </summary>
        private static int s_minimumWidth = 0;
        private static int s_minimumHeight = 0;

        /// <summary>
        /// Set by SetOnRight. When true, MouseOverSpace measures the trigger distance from X = 43
        /// inside Preset0 instead of from its left edge.
        /// </summary>
        private bool m_OnRight;

        /// <summary>
        /// Records whether SlideOn or SlideOff was started last, so each storyboard only begins on
        /// a change of state. IsOpen reads it.
        /// </summary>
        private AnimatingState m_AnimatingState = AnimatingState.NotAnimating;
        private bool m_IsContextMenuOpen;

        /// <summary>
        /// Non-null means a close is pending. It is cleared when the timer fires, when the mouse
        /// returns into range or when a context menu opens.
        /// </summary>
        private DispatcherTimer m_SlideOffTimer = null;
        /// <summary>
        /// Entry i is the element named Preset{i}. These positions are the indices passed in every
        /// shortcut, so the order must not change.
        /// </summary>
        private ArrayList m_presetList = new ArrayList();

        /// <summary>
        /// Written by the copy shortcut and read by paste. It stays -1 until a copy arrives and is
        /// not reset after a paste, so one copy can be pasted several times.
        /// </summary>
        private int m_copiedPresetIndex = -1;

        #endregion // Private Fields

        #region .structors
        /// <summary>
        /// Fills m_presetList in index order and collapses every preset at or beyond the NumPresets
        /// value current at construction. Later changes to the count go through NumPresetsChanged.
        /// </summary>
        public PresetDock()
        {
            this.InitializeComponent();

            for (int i = 0; i < MaxNumPresets; i++)
            {
                string name = "Preset" + i.ToString();
                Preset tp = FindName(name) as Preset;
                m_presetList.Add(tp);
                if (i >= NumPresets)
                {
                    tp.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion // .structors

        #region Public Properties

        /// <summary>
        /// Read only when ShortcutsPrefix changes, to decide whether to attach
        /// prefix_select_preset, and by OnSelectPresetShortcut, which ignores both selection
        /// shortcuts while it is true.
        /// </summary>
        public bool DontHandlePresetSelection { get; set; }

        /// <summary>
        /// Values above MaxNumPresets are clamped by NumPresetsChanged.
        /// </summary>
        public int NumPresets
        {
            get { return (int)GetValue(NumPresetsProperty); }
            set { SetValue(NumPresetsProperty, value); }
        }

        /// <summary>
        /// Changing it moves all preset shortcut handlers from the old prefixed names to the new
        /// ones. Empty or null means no handlers are attached.
        /// </summary>
        public string ShortcutsPrefix
        {
            get { return (string)GetValue(ShortcutsPrefixProperty); }
            set { SetValue(ShortcutsPrefixProperty, value); }
        }

        /// <summary>
        /// Turns a new SelectedIndex into a SelectedPreset assignment. The SelectedPreset setter
        /// ends by writing SelectedIndex again with the same value, so the inequality test below
        /// keeps the two from re-selecting each other. Any exception raised during selection is
        /// discarded.
        /// </summary>
        private static void DP_SelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PresetDock dock = d as PresetDock;
            try
            {
                if (dock != null && dock.m_presetList != null && dock.m_presetList.Count > 0)
                {
                    if (e.NewValue is int)
                    {
                        int value = (int)e.NewValue;
                        // Skips -1 (no selection), indices past the list and the preset that is
                        // already selected. For example, setting SelectedIndex to 3 while Preset3
                        // is unselected selects Preset3.
                        if (value != -1 && value < dock.m_presetList.Count && (dock.m_presetList[value] as Preset) != dock.SelectedPreset)
                        {
                            dock.SelectedPreset = dock.m_presetList[value] as Preset;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Defaults to -1. It is kept equal to the selected preset's position by the SelectedPreset
        /// setter, and setting it selects that preset through DP_SelectedIndexChanged.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return (int)GetValue(SelectedIndexProperty);
            }
            set
            {
                SetValue(SelectedIndexProperty, value);
            }
        }

        /// <summary>
        /// Raised before the selection changes, with the old and new indices, and only when a
        /// preset is currently selected and not in the middle of being deleted.
        /// </summary>
        public event EventHandler<PresetSelectionChangedEventArgs> PreviewPresetSwitch;

        /// <summary>
        /// Raised after the new preset is selected, loaded into its tab and reported to shortcuts.
        /// </summary>
        public event EventHandler PresetSwitch;

        /// <summary>
        /// Raised only by TriggerCurrentPresetDeleted.
        /// </summary>
        public event EventHandler CurrentPresetDeleted;

        /// <summary>
        /// The value is only read at mouse time, so changing it takes effect on the next mouse
        /// move.
        /// </summary>
        public bool TriggerOpenOnWideArea
        {
            get
            {
                return _TriggerOpenOnWideArea;
            }
            set
            {
                if (value == _TriggerOpenOnWideArea)
                {
                    return;
                }
                _TriggerOpenOnWideArea = value;
            }
        }

        #region Dependency and Routed Properties

        public static readonly DependencyProperty NumPresetsProperty = DependencyProperty.Register("NumPresets",
            typeof(int), typeof(PresetDock), new UIPropertyMetadata(DefaultNumPresets, NumPresetsChanged));

        public static readonly DependencyProperty ShortcutsPrefixProperty = DependencyProperty.Register("ShortcutsPrefix",
            typeof(string), typeof(PresetDock), new UIPropertyMetadata("", OnShortcutsPrefixChanged));

        /// <summary>
        /// The -1 default means no preset is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex",
            typeof(int), typeof(PresetDock), new PropertyMetadata(-1, new PropertyChangedCallback(DP_SelectedIndexChanged)));
        #endregion // Dependency and Routed Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Used here only to announce SelectedPreset after a selection.
        /// </summary>
        void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Detaches the ten preset handlers from the old prefix's names, then attaches them under
        /// the new prefix. For example, the prefix "main" binds "main_next_preset" to
        /// OnSelectNextPreset. The design surface gets no shortcut bindings.
        /// </summary>
        protected static void OnShortcutsPrefixChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PresetDock dock = o as PresetDock;
            if (dock == null)
                return;

            if (DesignerProperties.GetIsInDesignMode(dock))
                return;

            if (e.OldValue != e.NewValue)
            {
                string oldPrefix = e.OldValue as string;
                string newPrefix = e.NewValue as string;

                // Removal uses the current DontHandlePresetSelection value, so the flag should not
                // change between prefix changes.
                if (!string.IsNullOrEmpty(oldPrefix))
                {
                    if (!dock.DontHandlePresetSelection)
                        Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_select_preset", dock.OnSelectPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_select_dockpreset", dock.OnSelectPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_previous_preset", dock.OnSelectPreviousPreset);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_next_preset", dock.OnSelectNextPreset);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_copy_preset", dock.OnCopyPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_paste_preset", dock.OnPastePresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_delete_preset", dock.OnDeletePresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_import_preset", dock.OnImportPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_export_preset", dock.OnExportPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().RemoveFromShortcut(oldPrefix + "_rename_preset", dock.OnRenamePresetShortcut);
                }
                if (!string.IsNullOrEmpty(newPrefix))
                {
                    // Both selection names feed OnSelectPresetShortcut. The plain one is attached
                    // only when this dock handles selection itself.
                    if (!dock.DontHandlePresetSelection)
                        Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_select_preset", dock.OnSelectPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_select_dockpreset", dock.OnSelectPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_previous_preset", dock.OnSelectPreviousPreset);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_next_preset", dock.OnSelectNextPreset);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_copy_preset", dock.OnCopyPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_paste_preset", dock.OnPastePresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_delete_preset", dock.OnDeletePresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_import_preset", dock.OnImportPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_export_preset", dock.OnExportPresetShortcut);
                    Shortcuts.Shortcuts.GetShortcuts().AttachToShortcut(newPrefix + "_rename_preset", dock.OnRenamePresetShortcut);
                }
            }
        }

        /// <summary>
        /// Write-only. It marks the preset at the given index as playing and clears the mark on all
        /// others, so any value outside 0 to 19, such as -1, clears every preset.
        /// </summary>
        public int PlayheadIndex
        {
            set
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                    return;

                for (int i = 0; i < MaxNumPresets; i++)
                {
                    string name = "Preset" + i.ToString();
                    Preset tp = (Preset)FindName(name);
                    if (tp != null)
                    {
                        tp.IsPlaying = i == value;
                    }
                }
            }
        }

        /// <summary>
        /// The getter scans by name in index order and returns the first preset with IsSelected, or
        /// null when none is selected or in design mode. ret is read after InvokeIfNecessary
        /// returns, so this relies on the lambda having run by then.
        /// </summary>
        public Preset SelectedPreset
        {
            get
            {
                Preset ret = null;
                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    if(DesignerProperties.GetIsInDesignMode(this))
                        return;

                    for (int i = 0; i < MaxNumPresets; i++)
                    {
                        string name = "Preset" + i.ToString();
                        Preset tp = (Preset)FindName(name);
                        if( tp != null && tp.IsSelected)
                        {
                            ret = tp;
                            break;
                        }
                    }
                    return;
                });
                return ret;
            }
            // The setter does not compare against the current selection: assigning the same preset
            // reloads it into its tab and raises both events again. SetSelectedPreset is the
            // variant that checks. Assigning null deselects every preset and drives SelectedIndex
            // to -1.
            set
            {
                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    if (DesignerProperties.GetIsInDesignMode(this))
                        return;

                    // The new index is -1 if value is not one of this dock's presets.
                    if (PreviewPresetSwitch != null && SelectedPreset != null && !SelectedPreset.IsDeleting)
                        PreviewPresetSwitch(this, new PresetSelectionChangedEventArgs(m_presetList.IndexOf(SelectedPreset), m_presetList.IndexOf(value)));

                    for (int i = 0; i < MaxNumPresets; i++)
                    {
                        string name = "Preset" + i.ToString();
                        Preset tp = (Preset)FindName(name);
                        if (tp != null)
                        {
                            if (tp == value)
                            {
                                tp.IsSelected = true;

                                I_TabWithPresets tab = tp.AncestorTab;
                                if (tab != null)
                                {
                                    // Holds the preset's monitor while the tab reads from it, so
                                    // other code that locks the same preset waits for the load to
                                    // finish.
                                    lock (tp)
                                    {
                                        tab.LoadFromPreset(tp);
                                    }
                                    // The preset's index i is passed with its tab element to the
                                    // session handler.
                                    SessionHandler.GetSessionHandler().AddTabElement(tp.AncestorTabElement, i, "", false);
                                }
                            }
                            else
                            {
                                tp.IsSelected = false;
                            }
                        }
                    }

                    // Reads the selection back after the loop, so this is the new preset's index,
                    // and the shortcut state is updated only when it lies in the list.
                    int index = this.m_presetList.IndexOf(this.SelectedPreset);
                    if (index >= 0 && !string.IsNullOrEmpty(this.ShortcutsPrefix))
                    {
                        Shortcuts.Shortcuts.GetShortcuts().SetState(this.ShortcutsPrefix + "_select_preset", index);
                    }

                    NotifyPropertyChanged("SelectedPreset");

                    if (PresetSwitch != null)
                        PresetSwitch(this, new EventArgs());

                    // Done last, so when DP_SelectedIndexChanged runs it finds this preset already
                    // selected and does nothing further.
                    SelectedIndex = m_presetList.IndexOf(value);

                    return;
                });
            }
        }

        /// <summary>
        /// True from the moment SlideOn is started until ProcessClearDock runs, including while a
        /// close is still pending on the timer.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return (this.m_AnimatingState == AnimatingState.On);
            }
        }

        /// <summary>
        /// While true, the dock is forced open and any pending close is cancelled. ClearDockAnim
        /// does nothing in that state. Setting it back to false schedules the normal delayed close.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get
            {
                return this.m_IsContextMenuOpen;
            }
            set
            {
                this.m_IsContextMenuOpen = value;
                if( this.m_IsContextMenuOpen )
                {
                    Storyboard SlideOnAnim = FindResource("SlideOn") as Storyboard;
                    if (SlideOnAnim != null)
                    {
                        SlideOnAnim.Begin();
                    }
                    if( this.m_SlideOffTimer != null )
                    {
                        this.m_SlideOffTimer.Stop();
                        this.m_SlideOffTimer = null;
                    }
                    this.m_AnimatingState = AnimatingState.On;
                }
                else
                {
                    this.ClearDockAnim();
                }
            }
        }

        #endregion // Public Properties

        #region Private Methods

        /// <summary>
        /// Schedules ProcessClearDock 800 ms later. A call while a close is already pending does
        /// nothing, so the delay counts from the first call and is not restarted.
        /// </summary>
        public void ClearDockAnim()
        {
            if (this.m_IsContextMenuOpen)
                return;

            if (this.m_SlideOffTimer != null)
                return;

            this.m_SlideOffTimer = new DispatcherTimer();
            this.m_SlideOffTimer.Interval = TimeSpan.FromMilliseconds(800);

            // One-shot timer: it closes the dock, then stops and drops itself so the next
            // ClearDockAnim can create a new timer.
            m_SlideOffTimer.Tick += delegate(object sndr, EventArgs ee)
            {
                ProcessClearDock();
                ((DispatcherTimer)sndr).Stop();
                m_SlideOffTimer = null;
            };

            m_SlideOffTimer.Start();

        }

        /// <summary>
        /// Shrinks each visible preset back to the measured base size with 10-point text, but only
        /// once that size is known. It then starts SlideOff if the dock is not already off.
        /// </summary>
        private void ProcessClearDock()
        {
            if (s_minimumHeight > 0)
            {
                for (int b = 0; b < NumPresets; ++b)
                {
                    Preset preset = (Preset)m_presetList[b];
                    preset.Height = s_minimumHeight;
                    preset.Width = s_minimumWidth;
                    TextBlock regTextBox = preset.Template.FindName("TheRegularTextBox", preset) as TextBlock;
                    if (regTextBox != null)
                    {
                        regTextBox.FontSize = 10;
                    }
                    ClickAwayTextBox textBox = preset.Template.FindName("theTextBox", preset) as ClickAwayTextBox;
                    if (textBox != null)
                    {
                        textBox.FontSize = 10;
                    }
                }


            }
            if (this.m_AnimatingState != AnimatingState.Off)
            {
                Storyboard sb = FindResource("SlideOff") as Storyboard;
                if (sb != null)
                {
                    sb.Begin();
                }
                this.m_AnimatingState = AnimatingState.Off;
            }
        }

        /// <summary>
        /// Leaving the dock only schedules a close, so re-entering within 800 ms keeps it open.
        /// </summary>
        private void LayoutRoot_MouseLeave(object sender, MouseEventArgs e)
        {
            ClearDockAnim();
        }

        /// <summary>
        /// Opens and magnifies the dock while the mouse is horizontally within the trigger distance
        /// of Preset0, or while a context menu is open. Otherwise it schedules a close. For
        /// example, with the narrow setting, X = 30 is within 58 and opens the dock, while X = 70
        /// closes it.
        /// </summary>
        public void MouseOverSpace(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(Preset0);

            double dist = Math.Abs(point.X);
            if (m_OnRight)
                dist = Math.Abs(point.X - 43);

            if (dist < SlidingPresetsTriggerDistance || m_IsContextMenuOpen)
            {
                if (m_SlideOffTimer != null)
                {
                    m_SlideOffTimer.Stop();
                    m_SlideOffTimer = null;
                }

                if (m_AnimatingState != AnimatingState.On)
                {
                    Storyboard sb = FindResource("SlideOn") as Storyboard;
                    if (sb != null)
                    {
                        sb.Begin();
                    }
                    m_AnimatingState = AnimatingState.On;
                }

                // For each visible preset, the scale comes from the mouse's vertical distance d
                // from that preset's centre as (135 - d) / 80, clamped to the range 1 to 4. For
                // example, d = 0 gives 1.6875, d = 15 gives 1.5 and any d of 55 or more gives 1.
                double[] scale = new double[NumPresets];

                for (int i = 0; i < NumPresets; i++)
                {
                    Preset preset = (Preset)m_presetList[i];

                    // The base size is captured once, from whichever preset is measured first, and
                    // is shared by all docks.
                    if (s_minimumHeight == 0)
                    {
                        s_minimumWidth = (int)preset.ActualWidth;
                        s_minimumHeight = (int)preset.ActualHeight;
                    }

                    Point pointPresets = e.GetPosition(preset);

                    pointPresets.Y -= preset.ActualHeight / 2;

                    // The square root of a square leaves the absolute vertical offset from the
                    // preset's centre.
                    double distPresets = Math.Sqrt(Math.Pow((double)pointPresets.Y, 2));

                    double sc = (135 - distPresets) / 80;

                    if (sc < 1) sc = 1;
                    if (sc > 4) sc = 4;

                    scale[i] = sc;
                }

                // Total growth above 1 across all presets. It is zero when the mouse is far from
                // every preset.
                double presetScale = scale.Select(x =>
                {
                    return x - 1;
                }).Sum();

                for (int i = 0; i < NumPresets; i++)
                {
                    Preset preset = (Preset)m_presetList[i];
                    double presetRes = 1;
                    if (scale[i] > 1)
                    {
                        // Each preset's extra size is its share of the total, so the extras sum to
                        // exactly one base preset. For example, scales of 1.5 and 1.25 give extras
                        // 0.5 and 0.25 out of 0.75, hence sizes 1.667 and 1.333. Presets at scale
                        // 1 skip the division, which keeps a zero total from being used.
                        presetRes = 1 + (1 * (scale[i] - 1) / presetScale);
                    }

                    preset.Width = presetRes * s_minimumWidth;
                    preset.Height = presetRes * s_minimumHeight;

                    TextBlock regTextBox = preset.Template.FindName("TheRegularTextBox", preset) as TextBlock;

                    if (regTextBox != null)
                    {
                        // Text grows 7 points per unit of scale: 10 at normal size and 17 at
                        // double size.
                        regTextBox.FontSize = 10 + ((presetRes - 1) * 7);
                    }
                    ClickAwayTextBox textBox = preset.Template.FindName("theTextBox", preset) as ClickAwayTextBox;
                    if (textBox != null)
                    {
                        // The editable box mirrors the regular text size.
                        textBox.FontSize = regTextBox.FontSize;
                    }

                }
            }
            else
            {
                this.ClearDockAnim();
            }
        }

        /// <summary>
        /// With true, right-aligns all twenty presets and passes the flag on to them. With false,
        /// it only records the flag and leaves the presets' alignment as it was.
        /// </summary>
        public void SetOnRight(bool right)
        {
            m_OnRight = right;

            if (right)
            {
                for (int i = 0; i <= 19; i++)
                {
                    string channelName = i.ToString();
                    string name = "Preset" + channelName;

                    Preset preset = (Preset)FindName(name);
                    preset.HorizontalAlignment = HorizontalAlignment.Right;
                    preset.SetOnRight(right);
                }
            }
        }

        #endregion // Private Methods

        #region Shortcut Handling

        /// <summary>
        /// Path for a selection made in the dock itself. If the preset changes and has an index, it
        /// first sends prefix_select_preset with that index to the macro system, then selects the
        /// preset. The preset is still selected when no prefix is set.
        /// </summary>
        public void SetSelectedPreset(Preset newSelection)
        {
            int index = this.m_presetList.IndexOf(newSelection);

            if (SelectedPreset != newSelection)
            {
                if( index >= 0 && !string.IsNullOrEmpty(this.ShortcutsPrefix))
                {
                    ShortcutEventArgs e = new ShortcutEventArgs(this.ShortcutsPrefix + "_select_preset", index);
                    Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);
                }
                SelectedPreset = newSelection;
            }
        }

        /// <summary>
        /// Selects the preset at the integer in the shortcut value. The bounds are the full list of
        /// MaxNumPresets entries rather than NumPresets, so a collapsed preset can be selected this
        /// way.
        /// </summary>
        public void OnSelectPresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (DontHandlePresetSelection)
                return;
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                int index = 0;
                if (ShortcutEventArgs.GetValueAsInteger(e, out index))
                {
                    if (index >= 0 && index < m_presetList.Count && m_presetList[index] != null)
                    {
                        SelectedPreset = (Preset)m_presetList[index];
                    }
                }
            });
        }

        /// <summary>
        /// Only remembers the source index. No data is copied until a paste arrives.
        /// </summary>
        public void OnCopyPresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.Value is int)
                m_copiedPresetIndex = (int)e.Value;
        }


        /// <summary>
        /// A value that is not an int leaves the index at -1 and nothing is deleted.
        /// </summary>
        public void OnDeletePresetShortcut(object sender, ShortcutEventArgs e)
        {
            int indexToDelete = -1;
            if (e.Value is int)
                indexToDelete = (int)e.Value;

            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                if (indexToDelete >= 0 && m_presetList.Count > indexToDelete && m_presetList[indexToDelete] is Preset)
                    (m_presetList[indexToDelete] as Preset).DeletePreset();
                return;
            });
        }

        /// <summary>
        /// Acts only when the arguments carry an int "index" and a string "path", the same keys
        /// SpoofPresetImported sends.
        /// </summary>
        public void OnImportPresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.HasValue("index") && e.GetValue("index") is int && e.HasValue("path") && e.GetValue("path") is string)
            {
                int indexToImport = (int)e.GetValue("index");

                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    if (indexToImport >= 0 && m_presetList.Count > indexToImport && m_presetList[indexToImport] is Preset)
                        (m_presetList[indexToImport] as Preset).ImportPath((string)e.GetValue("path"));
                    return;
                });
            }
        }

        public void OnExportPresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.HasValue("index") && e.GetValue("index") is int && e.HasValue("path") && e.GetValue("path") is string)
            {
                int indexToExport = (int)e.GetValue("index");

                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    if (indexToExport >= 0 && m_presetList.Count > indexToExport && m_presetList[indexToExport] is Preset)
                        (m_presetList[indexToExport] as Preset).ExportToPath((string)e.GetValue("path"));
                    return;
                });
            }
        }

        /// <summary>
        /// An index of -1 means the last entry in the list, which is index MaxNumPresets - 1 (19)
        /// whether or not that preset is visible.
        /// </summary>
        public void OnRenamePresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.HasValue("index") && e.GetValue("index") is int && e.HasValue("new_name") && e.GetValue("new_name") is string)
            {
                int indexToExport = (int)e.GetValue("index");

                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    if (indexToExport == -1)
                        indexToExport = m_presetList.Count - 1;

                    if (indexToExport >= 0 && m_presetList.Count > indexToExport && m_presetList[indexToExport] is Preset)
                        (m_presetList[indexToExport] as Preset).Nametag = (string)e.GetValue("new_name");
                    return;
                });
            }
        }

        /// <summary>
        /// Copies from the preset marked by the last copy shortcut into the target. This is skipped
        /// when no copy was made, when source and target are the same, or when another handler has
        /// already marked the shortcut handled.
        /// </summary>
        public void OnPastePresetShortcut(object sender, ShortcutEventArgs e)
        {
            if (e.Value is int)
            {
                int targetIndex = (int)e.Value;
                Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                {
                    if (m_copiedPresetIndex >= 0 && targetIndex >= 0 &&
                        m_copiedPresetIndex < m_presetList.Count && targetIndex < m_presetList.Count &&
                        m_presetList[m_copiedPresetIndex] != null && m_presetList[targetIndex] != null &&
                        targetIndex != m_copiedPresetIndex && !e.Handled)
                    {
                        ((Preset)m_presetList[targetIndex]).CopyFromPreset((Preset)m_presetList[m_copiedPresetIndex]);
                    }
                    return;
                });
            }
        }

        /// <summary>
        /// Steps down one preset without wrapping. With nothing selected, it selects Preset0.
        /// </summary>
        public void OnSelectNextPreset(object sender, ShortcutEventArgs e)
        {
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                if (m_presetList.Count < 1 || m_presetList[0] == null)
                    return;
                // Counts how many presets fit in the dock's height, using Preset0's current
                // height, which the magnification can enlarge. For example, a 600-unit dock with
                // 50-unit presets allows indices up to 11.
                int currentRowCount = (int)Math.Floor(this.ActualHeight / (m_presetList[0] as Preset).ActualHeight);
                int newIndex = GetSelectedIndex() + 1;
                if (newIndex >= 0 && newIndex < m_presetList.Count && newIndex < currentRowCount && newIndex < NumPresets && m_presetList[newIndex] != null)
                {
                    SelectedPreset = (Preset)m_presetList[newIndex];
                }
                return;
            });
        }

        /// <summary>
        /// Steps up one preset without wrapping. At index 0, or with nothing selected (giving -2),
        /// nothing changes.
        /// </summary>
        public void OnSelectPreviousPreset(object sender, ShortcutEventArgs e)
        {
            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
            {
                int newIndex = GetSelectedIndex() - 1;
                if (newIndex >= 0 && newIndex < m_presetList.Count && m_presetList[newIndex] != null)
                {
                    SelectedPreset = (Preset)m_presetList[newIndex];
                }
                return;
            });
        }

        /// <summary>
        /// Records the deleted preset's index as the state of the prefix_delete_preset shortcut, if
        /// that shortcut is registered.
        /// </summary>
        public void NotifyPresetDeleted(Preset deletedPres)
        {
            int index = m_presetList.IndexOf(deletedPres);
            ShortcutHandlerPair deletePreset = Shortcuts.Shortcuts.GetShortcuts().FindShortcutHandlerPair(this.ShortcutsPrefix + "_delete_preset", true);
            if (index > -1 && deletePreset != null)
            {
                Shortcuts.Shortcuts.GetShortcuts().SetState(deletePreset.Shortcut, index);
            }
        }


        /// <summary>
        /// Fires prefix_delete_preset with the preset's index, which is the name
        /// OnDeletePresetShortcut is attached to.
        /// </summary>
        public void SpoofPresetDeleted(Preset deletedPres)
        {
            int index = m_presetList.IndexOf(deletedPres);
            if (index > -1)
            {
                Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(this.ShortcutsPrefix + "_delete_preset", index);
            }
        }

        /// <summary>
        /// Only reports the import to the macro system. Its "path" and "index" keys are the ones
        /// OnImportPresetShortcut reads back.
        /// </summary>
        public void SpoofPresetImported(Preset importingPreset, string path)
        {
            int index = m_presetList.IndexOf(importingPreset);
            if (index > -1)
            {
                ShortcutEventArgs e = new ShortcutEventArgs();
                e.SetValue("path", path);
                e.SetValue("index", index);
                e.ShortcutName = this.ShortcutsPrefix + "_import_preset";
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);
            }
        }

        /// <summary>
        /// Only reports the export to the macro system, with the keys OnExportPresetShortcut
        /// expects.
        /// </summary>
        public void SpoofPresetExported(Preset exportingPreset, string path)
        {
            int index = m_presetList.IndexOf(exportingPreset);
            if (index > -1)
            {
                ShortcutEventArgs e = new ShortcutEventArgs();
                e.SetValue("path", path);
                e.SetValue("index", index);
                e.ShortcutName = this.ShortcutsPrefix + "_export_preset";
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);
            }
        }

        /// <summary>
        /// Only reports the rename to the macro system, with the "new_name" and "index" keys that
        /// OnRenamePresetShortcut reads.
        /// </summary>
        public void SpoofPresetRenamed(Preset renamedPreset, string newName)
        {
            int index = m_presetList.IndexOf(renamedPreset);
            if (index > -1)
            {
                ShortcutEventArgs e = new ShortcutEventArgs();
                e.SetValue("new_name", newName);
                e.SetValue("index", index);
                e.ShortcutName = this.ShortcutsPrefix + "_rename_preset";
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(e.ShortcutName, e);
            }
        }

        #endregion //Shortcut Handling

        #region Public methods

        /// <summary>
        /// Clamps the count to MaxNumPresets. Writing the property re-enters this callback once
        /// with the clamped value. If the selection would fall outside the visible range, the last
        /// visible preset is selected instead: shrinking from 12 to 5 with Preset8 selected selects
        /// Preset4. Visibility is then reset for all entries, and zero or negative counts collapse
        /// them all.
        /// </summary>
        private static void NumPresetsChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            PresetDock that = sender as PresetDock;
            that.NumPresets = Math.Min(MaxNumPresets, that.NumPresets);
            if (that.NumPresets > 0 && that.GetSelectedIndex() >= that.NumPresets)
                that.SelectedPreset = (Preset)that.m_presetList[that.NumPresets - 1];
            for (int i = 0; i < MaxNumPresets; ++i)
            {
                (that.m_presetList[i] as Preset).Visibility = that.NumPresets > i ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Evaluates SelectedPreset, itself a name scan, on every pass. Returns -1 when nothing is
        /// selected.
        /// </summary>
        public int GetSelectedIndex()
        {
            for (int i = 0; i < MaxNumPresets; i++)
            {
                if (m_presetList[i] == SelectedPreset)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Returns -1 for presets that do not belong to this dock.
        /// </summary>
        public int GetPresetIndex(Preset preset)
        {
            if (!this.m_presetList.Contains(preset))
                return -1;
            return this.m_presetList.IndexOf(preset);
        }

        /// <summary>
        /// Returns null for an index outside the list instead of throwing.
        /// </summary>
        public Preset GetPreset(int index)
        {
            if (index < 0 || index >= m_presetList.Count)
                return null;
            return m_presetList[index] as Preset;
        }

        /// <summary>
        /// Yields all MaxNumPresets entries in index order, including collapsed ones.
        /// </summary>
        public IEnumerable<Preset> TraversePresets()
        {
            foreach (Preset preset in m_presetList)
            {
                yield return preset;
            }
        }

        /// <summary>
        /// Lets outside code raise CurrentPresetDeleted. Nothing in the dock calls it itself.
        /// </summary>
        public void TriggerCurrentPresetDeleted()
        {
            if (CurrentPresetDeleted != null)
                CurrentPresetDeleted(this, EventArgs.Empty);
        }

        #endregion //Public methods
    }
}
