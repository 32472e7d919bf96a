/*
 * Edits the input tally macro settings of one IInput: each trigger row has a checkbox and an event
 * button, bound to that trigger's macro when Input is assigned. The IsActive flag is tied to the
 * IsEnabledGlobally value of all eight trigger macros through one MultiBinding. The converter
 * reads only the PGM_Row macro and writes any new IsActive value back to all eight. Checking a row
 * checkbox sets IsActive to true, and the reset path sets it to false. Both changes travel through
 * that same binding into every macro.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Components.UI.Macros;
using System.ComponentModel;
using Framework.UI.Video;
using Components.UI.Controls;
using InputTallyMacrosTriggers = Framework.UI.Video.InputTallyMacros.InputTallyMacrosTriggers;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for InputTallyMacros.xaml
    /// </summary>
    public partial class InputTallyMacros : UserControl
    {
        /// <summary>
        /// The named checkboxes, event buttons and StatesContentGrid come from InitializeComponent,
        /// so it must run before anything else in the control touches them.
        /// </summary>
        public InputTallyMacros()
        {
            InitializeComponent();

            EventButtonSetup();
        }

        #region Properties

        /// <summary>Identifies the <see cref="Input"/> dependency property.</summary>
        public static readonly DependencyProperty InputProperty = DependencyProperty.Register("Input", typeof(IInput), typeof(InputTallyMacros),
            new UIPropertyMetadata(null, new PropertyChangedCallback(OnInputChanged)));

        /// <summary>Identifies the <see cref="IsActive"/> dependency property.</summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(InputTallyMacros),
            new PropertyMetadata(false));

        /// <summary>
        /// Fed item model
        /// </summary>
        public IInput Input { get { return (IInput)GetValue(InputProperty); } set { SetValue(InputProperty, value); } }
        /// <summary>
        /// Whether or not this input has any input tally macros that are active.
        /// </summary>
        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }
        #endregion

        #region Public Methods

        /// <summary>
        /// Restore all aspects of this object to default
        /// </summary>
        public void RestoreInputTallyMacrosToDefaults()
        {
            // Because IsActive carries a TwoWay MultiBinding once Input has been set, this local
            // assignment keeps the binding and pushes false through ConvertBack. That clears
            // IsEnabledGlobally on all eight trigger macros, not just the flag on this control.
            IsActive = false;

            // Needs Input to be set, since it is dereferenced directly. Each trigger macro resets
            // itself through its own RestoreDefaults. Any row checkbox or event button bound to
            // that macro then shows the reset values through its TwoWay binding.
            Input.InputTallyMacrosS.ForEach( kvp =>{
                kvp.Value.RestoreDefaults();
                }
            );

            // Walks the controls under StatesContentGrid and closes the popup of every EventButton
            // found, so no popup is left open after the reset.
            StatesContentGrid.FindAllCntrlsOfTypeTAndDoAction<EventButton>( eb =>{
                eb.IsPopupOpen = false;
                }
            );
        }

        #endregion

        #region Event Handlers

        private void OnLoaded(object sender, EventArgs e)
        {
            bool designTime = DesignerProperties.GetIsInDesignMode(this);
        }

        #endregion

        #region Private Methods

        // Dependency/Notification Properties
        private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // cast the DependencyObject to an InputTallyMacros control
            InputTallyMacros mediaElementControl = d as InputTallyMacros;

            // proceed only if it's an InputTallyMacros control
            if (mediaElementControl != null)
            {
                // check if the new value is not null
                if (mediaElementControl.Input != null)
                {
                    // Converter to handle setting IsActiveProperty based upon the IsEnabledGlobally value of the first macro.
                    EnableGlobalChkBxInputTallyMacrosConverter enableGlobalChkBxInputTallyMacrosConverter = new EnableGlobalChkBxInputTallyMacrosConverter();

                    // Bind the IsActive property
                    var multiBinding = new MultiBinding();
                    // The converter decides how the eight IsEnabledGlobally values become one
                    // IsActive value, and how one IsActive value is split back into eight.
                    multiBinding.Converter = enableGlobalChkBxInputTallyMacrosConverter;
                    // Apply binding to properties value
                    var binding = new Binding("IsEnabledGlobally");
                    // This is the only child binding that reads from its source, so the PGM_Row
                    // macro alone decides what IsActive shows. It is added first, which puts its
                    // value at index 0 for Convert and in the first slot for ConvertBack.
                    binding.Mode = BindingMode.TwoWay;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PGM_Row];
                    // PropertyChanged pushes each converted value to the macro as soon as IsActive
                    // changes, rather than waiting for focus loss or an explicit update.
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    // The remaining seven child bindings are write-only. They receive IsActive
                    // changes through ConvertBack, but their own IsEnabledGlobally values never
                    // flow back into IsActive.
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PREV_Row];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Row];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.DSK];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Program_Tally];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Preview_Tally];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Any_Row];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);
                    // Apply binding to properties value
                    binding = new Binding("IsEnabledGlobally");
                    binding.Mode = BindingMode.OneWayToSource;
                    binding.Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.KEY];
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                    multiBinding.Bindings.Add(binding);

                    // The MultiBinding must be TwoWay for ConvertBack to run at all. Without it,
                    // setting IsActive would reach none of the eight macros.
                    multiBinding.Mode = BindingMode.TwoWay;
                    multiBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

                    // SetBinding replaces any MultiBinding left from an earlier Input, so IsActive
                    // follows the macros of the current Input. When Input is set to null, this
                    // whole block is skipped and the earlier bindings stay in place.
                    mediaElementControl.SetBinding(InputTallyMacros.IsActiveProperty, multiBinding);

                    // Macros
#region PGM
                    mediaElementControl.ChkBx_PGM_Row.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PGM_Row], Mode = BindingMode.TwoWay });

                    // Each trigger block binds the row checkbox to the macro's IsEnabled and the
                    // event button's two selections to SelectedOnEvent and SelectedOffEvent. All
                    // three are TwoWay, so edits made in the UI are written straight into that
                    // trigger's macro object.
                    mediaElementControl.EventBtn_PGMRow.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PGM_Row], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_PGMRow.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PGM_Row], Mode = BindingMode.TwoWay });
#endregion
#region PREV
                    // Same three bindings as the PGM block, sourced from the PREV_Row macro.
                    mediaElementControl.ChkBx_PREV_Row.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PREV_Row], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_PREVRow.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PREV_Row], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_PREVRow.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.PREV_Row], Mode = BindingMode.TwoWay });
#endregion
#region ME
                    // Same three bindings, sourced from the ME_Row macro.
                    mediaElementControl.ChkBx_ME_Row.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Row], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_MERow.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Row], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_MERow.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Row], Mode = BindingMode.TwoWay });
#endregion
#region DSK
                    // Same three bindings, sourced from the DSK macro.
                    mediaElementControl.ChkBx_DSK.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.DSK], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_DSK.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.DSK], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_DSK.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.DSK], Mode = BindingMode.TwoWay });
#endregion
#region Program_Tally
                    // Same three bindings, sourced from the Program_Tally macro.
                    mediaElementControl.ChkBx_Program_Tally.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Program_Tally], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_ProgramTally.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Program_Tally], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_ProgramTally.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Program_Tally], Mode = BindingMode.TwoWay });
#endregion
#region Preview_Tally
                    // Same three bindings, sourced from the Preview_Tally macro.
                    mediaElementControl.ChkBx_Preview_Tally.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Preview_Tally], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_PreviewTally.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Preview_Tally], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_PreviewTally.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.Preview_Tally], Mode = BindingMode.TwoWay });
#endregion
#region ME_Any
                    // Same three bindings, sourced from the ME_Any_Row macro.
                    mediaElementControl.ChkBx_ME_Any_Row.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Any_Row], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_MEAnyRow.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Any_Row], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_MEAnyRow.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.ME_Any_Row], Mode = BindingMode.TwoWay });
#endregion
#region KEY
                    // Same three bindings, sourced from the KEY macro. This is the last of the
                    // eight triggers that also appear in the IsActive MultiBinding.
                    mediaElementControl.ChkBx_KEY.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsEnabled") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.KEY], Mode = BindingMode.TwoWay });

                    mediaElementControl.EventBtn_KEY.SetBinding(EventButton.SelectedOnEventProperty, new Binding("SelectedOnEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.KEY], Mode = BindingMode.TwoWay });
                    mediaElementControl.EventBtn_KEY.SetBinding(EventButton.SelectedOffEventProperty, new Binding("SelectedOffEvent") { Source = mediaElementControl.Input.InputTallyMacrosS[InputTallyMacrosTriggers.KEY], Mode = BindingMode.TwoWay });
#endregion
                }
            }
        }

        /// <summary>
        /// Used only by the IsActive MultiBinding built in OnInputChanged. It relies on that
        /// binding's child order: PGM_Row first, followed by seven write-only children.
        /// </summary>
        public class EnableGlobalChkBxInputTallyMacrosConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Only the first value, PGM_Row's IsEnabledGlobally, is returned. For example, if
                // PGM_Row is true and every other trigger is false, IsActive is true. If PGM_Row
                // is false and the others are true, IsActive is false.
                return values[0];
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
               // Returns one copy of the new IsActive value per child binding, in the order the
               // bindings were added. Setting IsActive to true therefore writes true into all
               // eight IsEnabledGlobally properties. The array length must match the eight
               // bindings added in OnInputChanged, so adding or removing a trigger there means
               // changing this array too.
               return new object[] { value, value, value, value, value, value, value, value };
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Routed-event handler that forwards to the public reset, so a UI element can trigger the
        /// same reset that code calls directly.
        /// </summary>
        private void RestoreInputTallyMacrosToDefaults(object sender, RoutedEventArgs e)
        {
            RestoreInputTallyMacrosToDefaults();
        }

        /// <summary>
        /// Only checking a box changes IsActive. Unchecking leaves it as it is, so after one row is
        /// turned off, IsActive stays true until the reset sets it to false.
        /// </summary>
        private void OnEventCheckboxClicked(object sender, RoutedEventArgs args)
        {
            // Ignores senders that are not CheckBox controls, so the handler only reacts to row
            // checkbox clicks.
            if (sender is CheckBox)
            {
                if ((sender as CheckBox).IsChecked.Value)
                {
                    // Setting IsActive to true goes through ConvertBack and turns on
                    // IsEnabledGlobally for every trigger macro. The clicked row's own IsEnabled
                    // is already set by its TwoWay checkbox binding.
                    IsActive = true;
                }
            }
        }


        #endregion

        private void EventButtonSetup()
        {
        }
    }
}
