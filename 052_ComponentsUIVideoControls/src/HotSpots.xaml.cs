using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Framework.UI.Video;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for HotSpots.xaml
    /// </summary>
    public partial class HotSpots : UserControl, INotifyPropertyChanged, IComponentConnector
    {
        #region Private Members
        /// <summary>
        /// Dependency Property for Setting Input
        /// </summary>
        public static readonly DependencyProperty InputProperty =
            DependencyProperty.Register("Input", typeof(IInput), typeof(HotSpots),
                new UIPropertyMetadata(null, OnInputChanged));

        /// <summary>
        /// Dependency Property for the Preview mode
        /// </summary>
        public static readonly DependencyProperty PreviewModeProperty =
            DependencyProperty.Register("PreviewMode", typeof(string), typeof(HotSpots), new UIPropertyMetadata("all"));

        public static readonly DependencyProperty IsAdjustingHotspotsPreperty =
            DependencyProperty.Register("IsAdjustingHotspots", typeof(bool), typeof(HotSpots),
                new UIPropertyMetadata(false));

        public EventHandler AllHotspotsEnableChanged;

        /// <summary>
        /// Size bounds for a hotspot, as a fraction.
        /// </summary>
        public const double MinSize = 0.01;
        public const double MaxSize = 0.5;

        private DispatcherTimer previewTimer;

        private bool m_SessionLoaded = false;

        private bool m_IsEditing = false;
        #endregion

        #region Public Members

        /// <summary>
        /// Current Video Input to work with. To set this Dependency Property, it is requres definition of a DataContext for 
        /// individual input (instance of VideoInput, IVideoInput or IInput)
        /// </summary>
        public IInput Input
        {
            get { return (IInput)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

       /// <summary>
       /// Indicates that the markers should show for positioning the hotspots
       /// </summary>
        public bool IsAdjustingHotspots
        {
            get
            {
                // The stored value is read back by parsing its string form, which yields the bool
                // held in the property.
                return IsAdjustingHotspotsPreperty != null && bool.Parse(GetValue(IsAdjustingHotspotsPreperty).ToString());
            }
            set
            {
                SetValue(IsAdjustingHotspotsPreperty, value);
            }
        }

        /// <summary>
        /// Current mode of the hotspots preview (whether to render only selected one or all together)
        /// </summary>
        public string PreviewMode
        {
            get { return (string)GetValue(PreviewModeProperty); }
            set { SetValue(PreviewModeProperty, value); }
        }

        #endregion

        //Constructor for the HotSpots UI
        public HotSpots()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Position X is limited to plus or minus the aspect ratio, so with 16:9 the range is
            // about -1.78 to 1.78. Y keeps the spinner's own limits.
            var aspectRatio = (double) SwitcherProperties.AspectRatioX / SwitcherProperties.AspectRatioY;
            Position_Spinner_1.MinimumX = -aspectRatio;
            Position_Spinner_1.MaximumX = aspectRatio;
            Position_Spinner_2.MinimumX = -aspectRatio;
            Position_Spinner_2.MaximumX = aspectRatio;
            Position_Spinner_3.MinimumX = -aspectRatio;
            Position_Spinner_3.MaximumX = aspectRatio;
            Position_Spinner_4.MinimumX = -aspectRatio;
            Position_Spinner_4.MaximumX = aspectRatio;

            Position_Spinner_5.MinimumX = -aspectRatio;
            Position_Spinner_5.MaximumX = aspectRatio;
            Position_Spinner_6.MinimumX = -aspectRatio;
            Position_Spinner_6.MaximumX = aspectRatio;
            Position_Spinner_7.MinimumX = -aspectRatio;
            Position_Spinner_7.MaximumX = aspectRatio;
            Position_Spinner_8.MinimumX = -aspectRatio;
            Position_Spinner_8.MaximumX = aspectRatio;
        }

        /// <summary>
        /// Sets the Visibility of the event buttons array (When Hotspots functionality is Disabled)
        /// </summary>
        /// <param name="isVisible"></param>
        public void SetEventButtonsVisibility(bool isVisible)
        {
            Visibility visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            EventBtn_1.Visibility = visibility;
            EventBtn_2.Visibility = visibility;
            EventBtn_3.Visibility = visibility;
            EventBtn_4.Visibility = visibility;
            EventBtn_5.Visibility = visibility;
            EventBtn_6.Visibility = visibility;
            EventBtn_7.Visibility = visibility;
            EventBtn_8.Visibility = visibility;
        }

        /// <summary>
        /// Callback for Input changed event. Assign hotspots whenever input is changed.
        /// If there aren't enough hotspots defined for input, add a new instance and initialize with default values.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as HotSpots;
            if (target == null || target.Input == null)
                return;

            if (target.Input.HotSpots != null)
            {

                // Tops the input up to eight hotspots, matching the eight rows in the XAML. The
                // loop stops early if AddHotSpot refuses, so fewer than eight may exist and later
                // indexing by row number must tolerate that.
                while (target.Input.HotSpots.Count < 8)
                {
                    if (!target.Input.AddHotSpot())
                        break;

                    // Each added hotspot is placed on the unit circle, stepping 300/7 degrees
                    // clockwise from 240 as the count grows: the first added (Count 1) sits at 240
                    // degrees, the eighth at -60. Y is negated so the sequence runs with the
                    // screen's downward Y axis.
                    double initialPhase = 240.0 - ((target.Input.HotSpots.Count - 1)*300.0/(8 - 1));
                    var initialPhaseRadians = initialPhase*(Math.PI/180.0);

                    target.Input.HotSpots.Last().X = (float)Math.Cos(initialPhaseRadians);
                    target.Input.HotSpots.Last().Y = -(float)Math.Sin(initialPhaseRadians);
                }

                // Each hotspot's shortcut prefix is the input's prefix plus "_hotspot_" and its
                // zero-based index, so row 1 sends under "_hotspot_0". Every recorded shortcut
                // name is built from this prefix.
                for (int i = 0; i < target.Input.HotSpots.Count; ++i)
                {
                    target.Input.HotSpots[i].ShortcutsPrefix = target.Input.ShortcutsPrefix + "_hotspot_" + i;
                }
            }
        }

        /// <summary>
        /// Callback when everything is loaded. Marks the session as loaded so that changes are recorded from now on.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLoaded(object sender, EventArgs e)
        {
    
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (!m_SessionLoaded)
            {
                m_SessionLoaded = true;
            }
           
        }


        /// <summary>
        /// Callback for checkbox enabling/disabling hotspot
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void OnHotspotClicked(object sender, RoutedEventArgs args)
        {
            var checkbox = sender as CheckBox;
            var buttonNumber = checkbox.Content as string;
            // The row index comes from the last character of the checkbox label, so "Hotspot 3"
            // gives index 2. The labels must keep a single trailing digit from 1 to 8 for this to
            // map correctly.
            int index = (int) char.GetNumericValue(buttonNumber[buttonNumber.Length - 1]) - 1;

            RecordShortcutForHotspotEnabled(index, checkbox.IsChecked.GetValueOrDefault());
        }

        /// <summary>
        /// Callback when when XY spinner value changes - marks editing in progress and shows the markers.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="quadChangedEventArgs"></param>
        private void OnSpinnerValueChanged(object sender, QuadChangedEventArgs quadChangedEventArgs)
        {
            m_IsEditing = true;

            ToggleMarkers();
        }

        /// <summary>
        /// Callback when when spinner finished editing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpinnerPositionFinishedEditing(object sender, EventArgs e)
        {
            m_IsEditing = false;
            var spinner = sender as QuadSpinner;

            if (spinner == null)
                return;

            // The hotspot index is read from the last character of the element name
            // ("Position_Spinner_4" gives 3). Renaming the spinners in XAML changes this mapping.
            int index = (int)char.GetNumericValue(spinner.Name[spinner.Name.Length - 1]) - 1;

            RecordShortcutForPositionChanged(spinner, index);
        }

        /// <summary>
        /// Callback when the spinner on the scale quadspinner finishes editing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpinnerScaleFinishedEditing(object sender, EventArgs e)
        {
            m_IsEditing = false;
            var spinner = sender as QuadSpinner;

            if (spinner == null)
                return;

            // Same name-suffix rule as the position spinners: "Scale_Spinner_N" maps to index N-1.
            int index = (int) char.GetNumericValue(spinner.Name[spinner.Name.Length - 1]) - 1;

            RecordShortcutForScaleChanged(spinner, index);
        }

        /// <summary>
        /// Callback when Macros were changed. Records the macro changes for the corresponding hotspot.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMacroChangesApplied(object sender, EventArgs e)
        {
            var eventButton = sender as EventButton;

            if (eventButton == null)
                return;

            // "EventBtn_N" maps to index N-1 by its final character.
            int index = (int)char.GetNumericValue(eventButton.Name[eventButton.Name.Length - 1]) - 1;

            RecordShortcutForMacrosChanged(eventButton, index);
        }

        /// <summary>
        /// Records shortcut if the has been enabled or disabled
        /// </summary>
        /// <param name="index"></param>
        /// <param name="enabled"></param>
        private void RecordShortcutForHotspotEnabled(int index, bool enabled)
        {
            // Nothing is sent until OnLoaded has set m_SessionLoaded, so values applied while the
            // control is being populated are not recorded as macro shortcuts.
            if ( m_SessionLoaded && index < Input.HotSpots.Count && Input.HotSpots[index] != null )
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Input.HotSpots[index].ShortcutsPrefix + "_is_enabled", enabled);
        }

        /// <summary>
        /// Record shortcuts for the position change
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="index"></param>
        private void RecordShortcutForPositionChanged(QuadSpinner spinner, int index)
        {
            if (m_SessionLoaded && index < Input.HotSpots.Count && Input.HotSpots[index] != null)
            {
                // Editing a disabled hotspot enables it first and records that, so a replayed
                // macro turns the hotspot on before its new position is applied.
                if (!Input.HotSpots[index].IsUiEnabled)
                {
                    Input.HotSpots[index].IsUiEnabled = true;
                    RecordShortcutForHotspotEnabled(index, true);
                }

                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Input.HotSpots[index].ShortcutsPrefix + "_x", spinner.XValue);
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Input.HotSpots[index].ShortcutsPrefix + "_y", spinner.YValue);
            }
        }

        /// <summary>
        /// Record shortcuts for the scale change (only Y value)
        /// </summary>
        /// <param name="spinner"></param>
        /// <param name="index"></param>
        private void RecordShortcutForScaleChanged(QuadSpinner spinner, int index)
        {
            if (m_SessionLoaded && index < Input.HotSpots.Count && Input.HotSpots[index] != null)
            {
                if (!Input.HotSpots[index].IsUiEnabled)
                {
                    Input.HotSpots[index].IsUiEnabled = true;
                    RecordShortcutForHotspotEnabled(index, true);
                }
                // Only the spinner's Y value is recorded as the size; the X half of the scale
                // spinner is not sent.
                Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Input.HotSpots[index].ShortcutsPrefix + "_size", spinner.YValue);
            }
        }

        /// <summary>
        /// Record shortcuts for the event button macros
        /// </summary>
        /// <param name="eventButton"></param>
        /// <param name="index"></param>
        private void RecordShortcutForMacrosChanged(EventButton eventButton, int index)
        {

            if (m_SessionLoaded && index < Input.HotSpots.Count && Input.HotSpots[index] != null)
            {
                if (!Input.HotSpots[index].IsUiEnabled)
                {
                    Input.HotSpots[index].IsUiEnabled = true;
                    RecordShortcutForHotspotEnabled(index, true);
                }

                // Each event is sent only when it differs from its original selection, so applying
                // without changes records nothing for it.
                if (eventButton.SelectedOnEvent != eventButton.OriginalSelectedOnEvent)
                {
                    Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(Input.HotSpots[index].ShortcutsPrefix + "_selected_on_event", eventButton.SelectedOnEvent);
                }

                if (eventButton.SelectedOffEvent != eventButton.OriginalSelectedOffEvent)
                {
                    Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(
                        Input.HotSpots[index].ShortcutsPrefix + "_selected_off_event", eventButton.SelectedOffEvent);
                }
            }
        }


        /// <summary>
        /// Toggle the show/hide of the markers (on the left and right side)
        /// </summary>
        private void ToggleMarkers()
        {

            // Markers show at once; the timer below hides them 1.5 seconds after editing ends.
            IsAdjustingHotspots = true;

            // Each value change stops the previous timer and starts a fresh one, so markers stay
            // up while changes keep arriving and only the newest timer can hide them.
            if (previewTimer!=null && previewTimer.IsEnabled)
            {
                previewTimer.Stop();
            }

            previewTimer = new DispatcherTimer(DispatcherPriority.Background);
            previewTimer.Interval = TimeSpan.FromSeconds(1.5);
            previewTimer.Tick += (sndr, ee) =>
                {
                    // While a spinner is still being edited the tick restarts the timer, so the
                    // markers stay visible until a FinishedEditing handler clears m_IsEditing.
                    if (!m_IsEditing)
                    {
                        IsAdjustingHotspots = false;

                        ((DispatcherTimer)sndr).Stop();
                    }
                    else
                    {
                        ((DispatcherTimer)sndr).Stop();
                        ((DispatcherTimer)sndr).Start();
                    }
                };

            previewTimer.Start();
        }


        /// <summary>
        /// Callback for the RestoreDefaults Button - sets original hotspot's XY coordinates.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RestoreHotSpotDefaults(object sender, RoutedEventArgs e)
        {
            ResetAllHotspots();
        }

        public void ResetAllHotspots()
        {
            // Hotspots are switched off before their defaults are restored.
            Input.HotspotsEnabled = false;

            foreach (var hotSpot in Input.HotSpots)
            {
                hotSpot.RestoreDefaults(false);
            }

            // Defaults spread the hotspots evenly around the unit circle, offset by half a step.
            // With eight, spacing is 45 degrees and hotspot 0 sits at 22.5 degrees, placed at
            // (-sin, cos).
            var spacing = 2 * (float)Math.PI / Input.HotSpots.Count;

            for (int hotSpotNumber = 0; hotSpotNumber < Input.HotSpots.Count; ++hotSpotNumber)
            {
                if (Input.HotSpots[hotSpotNumber] != null)
                {
                    var angle = (0.5f + hotSpotNumber) * spacing;
                    Input.HotSpots[hotSpotNumber].X = (float)-Math.Sin(angle);
                    Input.HotSpots[hotSpotNumber].Y = (float)Math.Cos(angle);
                }
            }
        }



        /// <summary>
        /// Convenience utility to watch PropertyChanging
        /// </summary>
        /// <param name="property"></param>
        private void NotifyPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Enable_Hotspots_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ((CheckBox)sender).Content = (bool?)e.NewValue == true ?
                "Hotspots" : "Hotspots   (Disabled in Options Menu)";
        }
    }
}
