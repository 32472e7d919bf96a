/*
 * Subclasses TextBox, ComboBox and ToggleButton only to add dependency properties that styles and
 * templates can bind or trigger on: hint and error text, busy, warn, error and success flags, and
 * an open flag. None of these types reads the values itself. The only behavior is that
 * FormComboBox clears IsError whenever its items source or selection changes, so an error shown
 * for a choice disappears once the user picks again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Framework.UI.Admin.TELDEVEL
{
    /// <summary>
    /// Extends the existing WPF TextBox control to incorporate custom 
    /// styling and properties
    /// </summary>
    public class FormTextBox : TextBox
    {
        #region Dependency properties

        /// <summary>
        /// Each registration name must match its CLR wrapper, because XAML and bindings find the
        /// property by that string. Every default in this file is empty text or false.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register(
                "HintText",
                typeof(string),
                typeof(FormTextBox),
                new PropertyMetadata(string.Empty)
            );

        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register(
                "ErrorText",
                typeof(string),
                typeof(FormTextBox),
                new PropertyMetadata(string.Empty)
            );

        /// <summary>
        /// The busy, warn, error and success flags are independent booleans, and nothing here keeps
        /// them mutually exclusive.
        /// </summary>
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register(
                "IsBusy",
                typeof(bool),
                typeof(FormTextBox),
                new PropertyMetadata(false)
            );

        public static readonly DependencyProperty IsWarnProperty =
            DependencyProperty.Register(
                "IsWarn",
                typeof(bool),
                typeof(FormTextBox),
                new PropertyMetadata(false)
            );

        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register(
                "IsError",
                typeof(bool),
                typeof(FormTextBox),
                new PropertyMetadata(false)
            );

        public static readonly DependencyProperty IsSuccessProperty =
            DependencyProperty.Register(
                "IsSuccess",
                typeof(bool),
                typeof(FormTextBox),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// The wrappers only call GetValue and SetValue. Bindings, styles and animations write to
        /// the property system directly and skip these accessors, so any logic added here would not
        /// run for them.
        /// </summary>
        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public bool IsWarn
        {
            get { return (bool)GetValue(IsWarnProperty); }
            set { SetValue(IsWarnProperty, value); }
        }

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public bool IsSuccess
        {
            get { return (bool)GetValue(IsSuccessProperty); }
            set { SetValue(IsSuccessProperty, value); }
        }

        #endregion
    }

    /// <summary>
    /// Extends the existing WPF ComboBox control to incorporate custom 
    /// styling and properties
    /// </summary>
    public class FormComboBox : ComboBox
    {
        #region Dependency properties

        /// <summary>
        /// Registered with FormComboBox as owner, so it is a separate property from
        /// FormTextBox.HintTextProperty despite sharing the name.
        /// </summary>
        public static readonly DependencyProperty HintTextProperty =
            DependencyProperty.Register(
                "HintText",
                typeof(string),
                typeof(FormComboBox),
                new PropertyMetadata(string.Empty)
            );

        public static readonly DependencyProperty IsWarnProperty =
            DependencyProperty.Register(
                "IsWarn",
                typeof(bool),
                typeof(FormComboBox),
                new PropertyMetadata(false)
            );

        public static readonly DependencyProperty IsErrorProperty =
            DependencyProperty.Register(
                "IsError",
                typeof(bool),
                typeof(FormComboBox),
                new PropertyMetadata(false)
            );

        public static readonly DependencyProperty ErrorTextProperty =
            DependencyProperty.Register(
                    "ErrorText",
                    typeof(string),
                    typeof(FormComboBox),
                    new PropertyMetadata(string.Empty)
                );

        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }

        public bool IsWarn
        {
            get { return (bool)GetValue(IsWarnProperty); }
            set { SetValue(IsWarnProperty, value); }
        }

        public bool IsError
        {
            get { return (bool)GetValue(IsErrorProperty); }
            set { SetValue(IsErrorProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        #endregion


        /// <summary>
        /// Replacing the items source clears IsError first, so an error does not carry over to the
        /// new list.
        /// </summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            IsError = false;
            base.OnItemsSourceChanged(oldValue, newValue);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // IsError is cleared before base.OnSelectionChanged raises SelectionChanged. Handlers
            // of that event therefore see false and can set it again after checking the new
            // choice.
            IsError = false;
            base.OnSelectionChanged(e);
        }
    }


    /// <summary>
    /// A ToggleButton that carries its own hint text and an IsOpen flag. Nothing in this class
    /// links IsOpen to IsChecked or to any drop-down, so whatever binds it must keep them in step.
    /// </summary>
    public class FormComboBoxToggleButton : ToggleButton
    {
        #region Dependency properties
        public static readonly DependencyProperty ToggleButtonHintTextProperty = DependencyProperty.Register("ToggleButtonHintText",
            typeof(string), typeof(FormComboBoxToggleButton), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register(
            "IsOpen",
            typeof(bool),
            typeof(FormComboBoxToggleButton),
            new PropertyMetadata(false)
        );

        public string ToggleButtonHintText
        {
            get { return (string)GetValue(ToggleButtonHintTextProperty); }
            set { SetValue(ToggleButtonHintTextProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        #endregion
    }
}
