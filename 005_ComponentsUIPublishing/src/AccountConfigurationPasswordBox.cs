/*
 * Keeps a bindable Text property and the inner password box in step in both directions. Typing
 * raises PasswordChanged, which copies the password into Text. Setting Text, for example through a
 * binding, runs the property-changed callback, which writes the new value into the box. Each
 * direction compares the two values first, so the write it causes on the other side finds them
 * equal and stops.
 */
#region

using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

#endregion

namespace Components.UI.Publishing;

public partial class AccountConfigurationPasswordBox
{
    public static readonly DependencyProperty TextProperty;

    public string Text
    {
        get
        {
            return (string)GetValue(TextProperty);
        }
        set
        {
            SetValue(TextProperty, value);
        }
    }

    static AccountConfigurationPasswordBox()
    {
        TextProperty =
            DependencyProperty.Register(nameof(Text), typeof(string), typeof(AccountConfigurationPasswordBox),
                                        new PropertyMetadata(string.Empty, OnTextPropertyChanged));
    }

    public AccountConfigurationPasswordBox()
    {
        if (!DesignerProperties.GetIsInDesignMode(this)) Loaded += OnLoaded;

        InitializeComponent();
    }

    #region Event Handlers

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing itself means a later reload cannot attach PasswordChanged a second time.
        Loaded -= OnLoaded;
        Password_pwb.PasswordChanged += OnPasswordChanged;
    }

    private void OnPasswordChanged(object sender, RoutedEventArgs e)
    {
        if (Text != Password_pwb.Password)
            Text = Password_pwb.Password;
    }

    private static void OnTextPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
        if (sender is AccountConfigurationPasswordBox)
        {
            AccountConfigurationPasswordBox SenderControl = sender as AccountConfigurationPasswordBox;

            if (SenderControl.Text != SenderControl.Password_pwb.Password)
                SenderControl.Password_pwb.Password = e.NewValue as string;
        }
    }
    #endregion
}
