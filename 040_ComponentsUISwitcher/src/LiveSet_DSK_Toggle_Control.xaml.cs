/*
 * Hosts a DSK child (BKGD_Control) and a LiveSet child and shows one of them according to Mode,
 * which is bound one-way from the assigned EffectMixTogglerModel. Assigning Model passes its
 * DskModel and LiveSetModel to the children and binds the composition combo's selection,
 * SwitcherIndex and both row selections to it. Changes to Mode, SwitcherIndex or the relevant row
 * selection refresh the OpenGL preview, and Mode or SwitcherIndex changes also move the shared
 * CompComboGrid to the visible child. The speed combo handlers push transition speed, reverse and
 * ping-pong changes into the DSK model, and the model's speed requests come back as a relative
 * "speed" command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Components.UI.CG;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.FileBrowsers.FileBrowserHelper;
using Components.UI.LiveSetControls;
using Components.UI.Macros;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Shortcuts;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Models;
using Components.UI.VideoControls;
using Framework.UI;

namespace Components.UI.Switcher
{
    public partial class LiveSet_DSK_Toggle_Control : UserControl
    {
        #region Dependency Properties
        /// <summary>
        /// Identifies the <see cref="Model"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model",

            typeof(EffectMixTogglerModel), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata(DP_ModelChanged));

        /// <summary>
        /// Identifies the <see cref="AllowedModes"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowedModesProperty = DependencyProperty.Register("AllowedModes",

            typeof(SwitcherConfigurationMode), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata(SwitcherConfigurationMode.Dsk | SwitcherConfigurationMode.LiveSet, DP_AllowedModesChanged));

        /// <summary>
        /// Identifies the Mode dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode",

            typeof(SwitcherConfigurationMode), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata(SwitcherConfigurationMode.None, DP_ModeChanged));


        /// <summary>
        /// Registered without a change callback, so setting it only stores the value.
        /// </summary>
        public static readonly DependencyProperty ComboVisibilityProperty = DependencyProperty.Register("ComboVisibility", typeof(Visibility), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// Defaults to -1, so the callback runs on the first bound value other than -1;
        /// BindCompCombo and the Set subscription act only when the index is above 0.
        /// </summary>
        public static readonly DependencyProperty SwitcherIndexProperty = DependencyProperty.Register("SwitcherIndex", typeof(int), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata(-1, DP_SwitcherIndexChanged));
        /// <summary>
        /// RowA and RowB share DP_RowSelectionChanged, which uses e.Property to tell them apart.
        /// </summary>
        public static readonly DependencyProperty RowASelectionProperty = DependencyProperty.Register("RowASelection", typeof(string), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata("black",DP_RowSelectionChanged));
        public static readonly DependencyProperty RowBSelectionProperty = DependencyProperty.Register("RowBSelection", typeof(string), typeof(LiveSet_DSK_Toggle_Control), new PropertyMetadata("black", DP_RowSelectionChanged));

        public static readonly DependencyProperty FTBProperty = DependencyProperty.Register("FTB", typeof(bool), typeof(LiveSet_DSK_Toggle_Control));

        #endregion

        #region Locals
        /// <summary>
        /// Looked up once in the constructor; stays null when the resource is not found, which
        /// TransitionSpeedChanged checks before playing it.
        /// </summary>
        private Storyboard _showSpeedStoryboard;
        /// <summary>
        /// Set from SpeedComboInitialized, and stays null until the speed combo raises its
        /// Initialized event.
        /// </summary>
        public SpeedComboControl TransitionSpeedSlider;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public LiveSet_DSK_Toggle_Control()
        {
            InitializeComponent();
            // Runs after InitializeComponent so resources declared in the XAML can be found;
            // TryFindResource returns null instead of throwing when the key is missing.
            _showSpeedStoryboard = TryFindResource("ShowMESpeedTextGrid") as Storyboard;
        }
        #endregion

        #region Properties
        public DSK_Control Dsk
        {
            get { return BKGD_Control; }
        }
        public LiveSet_Control LiveSet => LiveSet_Control;
        public SwitcherConfigurationMode AllowedModes
        {
            get
            {
                return (SwitcherConfigurationMode)GetValue(AllowedModesProperty);
            }
            set
            {
                SetValue(AllowedModesProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Model.
        /// </summary>
        public EffectMixTogglerModel Model
        {
            get { return (EffectMixTogglerModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public bool FTB
        {
            get { return (bool)GetValue(FTBProperty); }
            set { SetValue(FTBProperty, value); }
        }
        #endregion

        #region Dependency Properties


        private void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the AllowedModes dependency property changes.
        /// </summary>
        private static void DP_AllowedModesChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            (d as LiveSet_DSK_Toggle_Control).OnAllowedModesChanged();
        }

        /// <summary>
        /// Called when the Mode dependency property changes.
        /// </summary>
        private static void DP_ModeChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // Mode arrives through the one-way binding to Model.Mode set up in DP_ModelChanged.
            var control = d as LiveSet_DSK_Toggle_Control;
            SwitcherConfigurationMode mode = (SwitcherConfigurationMode)e.NewValue;

            // Only an exact Dsk or LiveSet value shows a child; None, or a value with both flags,
            // collapses both.
            control.BKGD_Control.Visibility = mode == SwitcherConfigurationMode.Dsk ? Visibility.Visible : Visibility.Collapsed;
            control.LiveSet_Control.Visibility = mode == SwitcherConfigurationMode.LiveSet ? Visibility.Visible : Visibility.Collapsed;
            control.UpdateOpenGLPreview();
            control.BindCompCombo();
        }

        /// <summary>
        /// Detaches CompComboGrid from its current parent and clears both children's references,
        /// then reattaches only when a Model exists with SwitcherIndex above 0 and Mode is Dsk or
        /// LiveSet; otherwise the grid stays detached.
        /// </summary>
        private void BindCompCombo()
        {
            RemoveChild(CompComboGrid);
            BKGD_Control.CompCombo = null;
            LiveSet_Control.CompCombo = null;
            if (Model is { SwitcherIndex: > 0 })
            {
                // Replacing ItemsSource can reset the combo's SelectedIndex, which the two-way
                // binding pushes into PresetIndex, so the earlier index is saved and written back
                // while model changes are suspended.
                int storedIndex = Model.PresetIndex;
                Model.SuspendChanges();
                try
                {
                    CompCombo.ItemsSource = Model.CompPresets;
                    Model.PresetIndex = storedIndex;

                    CompComboGrid.Visibility = Visibility.Visible;
                    SwitcherConfigurationMode mode = (SwitcherConfigurationMode)GetValue(ModeProperty);
                    if (mode == SwitcherConfigurationMode.Dsk)
                    {
                        BKGD_Control.CompCombo = CompComboGrid;
                    }
                    else if (mode == SwitcherConfigurationMode.LiveSet)
                    {
                        LiveSet_Control.CompCombo = CompComboGrid;
                    }
                }
                finally
                {
                    // In finally so the model is resumed even if setting ItemsSource or the index
                    // throws.
                    Model.ResumeChanges();
                }
            }
        }

        private void Browse_Button_Click(object sender, RoutedEventArgs e)
        {
            LiveSet_Control.Browse();
        }

        /// <summary>
        /// Called when the Model dependency property changes.
        /// </summary>
        private static void DP_ModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (LiveSet_DSK_Toggle_Control)d;

            // Removes the two-way SelectedIndex binding before the model changes, so the old
            // model's PresetIndex is not written while the combo is rebound.
            BindingOperations.ClearBinding(control.CompCombo, Selector.SelectedIndexProperty);

            // Rebound even when the new Model is null, so Mode follows whatever model is current.
            control.SetBinding(ModeProperty, new Binding(nameof(Model.Mode)) { Source = control.Model, Mode = BindingMode.OneWay });

            // With a null Model the children keep their previous models and the remaining bindings
            // are left as they were.
            if (control.Model == null) return;

            if (control.Dsk.Model != null)
            {
                // Detaches the speed listener from the outgoing DSK transition; without this the
                // old transition would keep playing the speed storyboard on this control.
                DependencyPropertyDescriptor.FromProperty(DskTransition.SpeedProperty, typeof(DskTransition)).RemoveValueChanged(control.Dsk.Model.Transition, control.TransitionSpeedChanged);
            }


            control.Dsk.Model = control.Model.DskModel;
            // Removing before adding keeps the handler attached once when the same DSK model is
            // assigned again.
            control.Dsk.Model.SetSpeedRequested -= control.model_SetSpeedRequested;
            control.Dsk.Model.SetSpeedRequested += control.model_SetSpeedRequested;

            control.LiveSet.Model = control.Model.LiveSetModel;

            // Two-way, so choosing a preset in the combo writes Model.PresetIndex and model
            // changes move the selection.
            control.CompCombo.SetBinding(Selector.SelectedIndexProperty, new Binding(nameof(Model.PresetIndex)) { Source = control.Model, Mode = BindingMode.TwoWay });

            // These bindings raise their own change callbacks, which refresh the preview and
            // rebind the combo.
            control.SetBinding(SwitcherIndexProperty, new Binding(nameof(Model.SwitcherIndex)) { Source = control.Model });
            control.SetBinding(RowASelectionProperty, new Binding(nameof(Model.RowASelection)) { Source = control.Model });
            control.SetBinding(RowBSelectionProperty, new Binding(nameof(Model.RowBSelection)) { Source = control.Model });
            control.UpdateOpenGLPreview();
            if (control.Dsk.Model != null)
            {
                DependencyPropertyDescriptor.FromProperty(DskTransition.SpeedProperty, typeof(DskTransition)).AddValueChanged(control.Dsk.Model.Transition, control.TransitionSpeedChanged);
            }
        }

        /// <summary>
        /// Plays the speed-display storyboard when the DSK transition speed changes, except while
        /// the model is loading.
        /// </summary>
        private void TransitionSpeedChanged(object sender, EventArgs e)
        {
            if (Model != null && !Model.IsLoading && _showSpeedStoryboard != null)
            {
                BeginStoryboard(_showSpeedStoryboard);
            }
        }

        private static void DP_SwitcherIndexChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var control = d as LiveSet_DSK_Toggle_Control;
            int index = (int)e.NewValue;
            control.UpdateOpenGLPreview();
            control.BindCompCombo();

            // Unsubscribes first, so AddButtonClicked is attached at most once and only while
            // SwitcherIndex is above 0.
            control.LiveSet_Control.SetClicked -= control.AddButtonClicked;
            if (index > 0)
            {
                control.LiveSet_Control.SetClicked += control.AddButtonClicked;
            }
        }

        private static void DP_RowSelectionChanged(DependencyObject d,
           DependencyPropertyChangedEventArgs e)
        {
            var control = d as LiveSet_DSK_Toggle_Control;
            if (control == null || control.Model == null) return;

            // Only the row that feeds the visible child refreshes the preview: RowB in Dsk mode,
            // RowA in LiveSet mode; && binds tighter than ||, so each pair is checked together.
            if (control.Model.Mode == SwitcherConfigurationMode.Dsk && e.Property == RowBSelectionProperty || control.Model.Mode == SwitcherConfigurationMode.LiveSet && e.Property == RowASelectionProperty)
            {
                control.UpdateOpenGLPreview();
            }
        }

        /// <summary>
        /// Index 0 gives the DSK preview a null column; otherwise the switcher column is looked up
        /// by name, and the preview is configured for the active mode only when a column is found.
        /// </summary>
        private void UpdateOpenGLPreview()
        {
            if (Model == null)
                return;
            if (Model.SwitcherIndex == 0)
            {
                BKGD_Control.UpdateOpenGLPreview(null, true, true);
                return;
            }
            // For example, SwitcherIndex 3 looks up column "v3"; if no such column exists,
            // "PREVIZ" is tried next.
            Column column = Switcher.TheColumnList.GetColumnByName("v" + Model.SwitcherIndex);
            if (column == null)
                column = Switcher.TheColumnList.GetColumnByName("PREVIZ");
            if (column == null)
                return;
            if (Model.Mode == SwitcherConfigurationMode.Dsk)
            {
                BKGD_Control.UpdateOpenGLPreview(column, false, true);
                return;
            }
            if (Model.Mode == SwitcherConfigurationMode.LiveSet)
            {
                var preview = LiveSet_Control.OpenGLPreview;
                preview.Input = column.SwitcherInputNumber.Value;
                preview.AudioType = default;
                // Simulated switcher columns use the simulated clean source; every other switcher
                // type uses the physical source.
                preview.VideoType = column.SwitcherType == SwitcherType.Simulated ? OpenGLPreview.VideoSourceSimulatedClean : OpenGLPreview.VideoSourcePhysical;
                if (preview.VideoSource != null)
                {
                    preview.VideoSource.WindowSettings.HasRolloverGear = false;
                }
            }
        }

        /// <summary>
        /// Handles Panel, Decorator, ContentPresenter and ContentControl parents; for any other
        /// parent type, or no parent, the element is left where it is.
        /// </summary>
        public static void RemoveChild(FrameworkElement child)
        {
            var parent = child.Parent;
            if (parent == null) return;

            if (parent is Panel)
            {
                ((Panel)parent).Children.Remove(child);
            }
            else if (parent is Decorator)
            {
                if (((Decorator)parent).Child == child)
                    ((Decorator)parent).Child = null;
            }
            else if (parent is ContentPresenter)
            {
                if (((ContentPresenter)parent).Content == child)
                    ((ContentPresenter)parent).Content = null;
            }
            else if (parent is ContentControl)
            {
                if (((ContentControl)parent).Content == child)
                    ((ContentControl)parent).Content = null;
            }
        }
        #endregion

        #region Event Handlers

        private void AddButtonClicked(object sender, EventArgs e)
        {
            // Returns without action when there is no model or presets, or when PresetIndex is
            // outside the array, for example -1 when nothing is selected.
            if (Model == null || Model.CompPresets == null || Model.PresetIndex < 0 || Model.PresetIndex >= Model.CompPresets.Length) return;
            SetPreset(Model.CompPresets[Model.PresetIndex]);
        }

        public event RoutedEventHandler FTBPressed;

        private void FTBClick(object sender, RoutedEventArgs e)
        {
            // Raised with this control as sender and a new RoutedEventArgs that carries no routed
            // event.
            FTBPressed?.Invoke(this, new RoutedEventArgs());
        }
        #endregion

        /// <summary>
        /// Refreshes the speed binding on every Initialized call, but hooks the mouse handlers only
        /// the first time, when TransitionSpeedSlider was still null.
        /// </summary>
        private void SpeedComboInitialized(object sender, EventArgs e)
        {
            bool needsInit = TransitionSpeedSlider == null;
            TransitionSpeedSlider = sender as SpeedComboControl;
            DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model.DskModel);
            if (needsInit && TransitionSpeedSlider != null)
            {
                TransitionSpeedSlider.PreviewMouseDown += TransitionSpeedSlider_PreviewMouseDown;
                // Mouse-up is wired to the same handler, so the speed binding is refreshed both
                // when a press starts and when it ends.
                TransitionSpeedSlider.PreviewMouseUp += TransitionSpeedSlider_PreviewMouseDown;
            }

        }

        private void TransitionSpeedSlider_PreviewMouseDown(object sender, EventArgs e)
        {
            DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model.DskModel);
        }

        private void TransitionSpeedSlider_TimeChanged(object sender, TimeDisplayChangedEventArgs e)
        {
            var slider = sender as SpeedComboControl;
            if (slider == null) return;


            // Caps the displayed time at 30 seconds: with DisplayMultiplier 2 and Seconds 20, 40
            // exceeds 30, so Seconds becomes 15 and nothing is sent to the model.
            if (slider.Seconds * slider.DisplayMultiplier > 30d) { slider.Seconds = 30d / slider.DisplayMultiplier; return; }
            if (Model == null) return;
            // Speed is sent only while the DSK model is active.
            if (!Model.DskModel.IsActive) return;
            Model.DskModel.SetSpeed(slider.Seconds);
            DSK_Control.UpdateSpeedBinding(TransitionSpeedSlider, Model.DskModel);

            // ActivateWindow is called on CompCombo unless a TimeCodeDisplay holds mouse capture.
            if (!(Mouse.Captured is Controls.TimeCodeDisplay)) { CompCombo.ActivateWindow(); }
        }

        /// <summary>
        /// Converts a requested timecode to seconds at the switcher frame rate, then to a fraction
        /// of the transition duration when that duration is positive; for example, 2 seconds over a
        /// 4-second transition gives 0.5.
        /// </summary>
        private void model_SetSpeedRequested(object sender, Models.EventArgs<string> e)
        {
            string timecode = e.UiSpeedChanged;
            if (timecode != null)
            {

                double value = TimeCodeUtilities.ConvertStringToSeconds(timecode, SwitcherProperties.Framerate, 0);
                if (Model.DskModel.Transition.Duration > 0) value /= Model.DskModel.Transition.Duration;
                // Clamped to between 0 and the default Maximum declared by
                // SpeedComboControl.MaximumProperty.
                value = Math.Min((double)SpeedComboControl.MaximumProperty.DefaultMetadata.DefaultValue, Math.Max(0, value));

                Model.DskModel.ShortcutsService.TriggerCommand(Model.DskModel, "speed",
                    value, true);
            }
        }

        /// <summary>
        /// Sends the slider's reverse state as the "toggle_reverse" command, skipping it when there
        /// is no model or DSK model or while the DSK model reports its changes locked.
        /// </summary>
        private void ReversedChanged(object sender, EventArgs e)
        {
            var slider = (SpeedComboControl)sender;
            if (Model == null) return;
            if (Model.DskModel == null) return;
            if (Model.DskModel.IsChangesLocked) return;
            Model.DskModel.SuspendChanges();
            try
            {
                if (Model.DskModel.ShortcutsService != null)
                {
                    Model.DskModel.ShortcutsService.TriggerCommand(Model.DskModel,
                        "toggle_reverse",
                        slider.IsReversed, true);
                }
            }
            finally
            {
                // In finally so the DSK model is resumed even if the command throws.
                Model.DskModel.ResumeChanges();
            }

        }

        /// <summary>
        /// Same pattern as ReversedChanged, sending the slider's ping-pong state as
        /// "toggle_autoreverse".
        /// </summary>
        private void PingPongChanged(object sender, EventArgs e)
        {
            var slider = (SpeedComboControl)sender;
            if (Model == null) return;
            if (Model.DskModel == null) return;
            if (Model.DskModel.IsChangesLocked) return;
            Model.DskModel.SuspendChanges();
            try
            {
                if (Model.DskModel.ShortcutsService != null)
                {
                    Model.DskModel.ShortcutsService.TriggerCommand(Model.DskModel,
                                         "toggle_autoreverse",
                                         slider.IsPingPong, true);
                }
            }
            finally
            {
                Model.DskModel.ResumeChanges();
            }
        }

        private void SpeedCombo_LostMouseCapture(object sender, MouseEventArgs e)
        {
            CompCombo.ActivateWindow();
        }

        /// <summary>
        /// Acts only when AllowedModes is exactly Dsk or exactly LiveSet, turning off ContentOnly
        /// on both children; the default combined Dsk | LiveSet value leaves them unchanged.
        /// </summary>
        protected virtual void OnAllowedModesChanged()
        {
            if (AllowedModes == SwitcherConfigurationMode.Dsk || AllowedModes == SwitcherConfigurationMode.LiveSet)
            {
                Dsk.ContentOnly = LiveSet.ContentOnly = false;
            }
        }

        private void SpeedButtonClicked(object sender, RoutedEventArgs e)
        {
        }
    }
}
