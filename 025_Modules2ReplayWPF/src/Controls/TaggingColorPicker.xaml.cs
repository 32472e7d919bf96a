using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Modules2.Replay.WPF.Controls;

/// <summary>
/// Interaction logic for TaggingColorPicker.xaml
/// </summary>
public partial class TaggingColorPicker : UserControl
{
    public event EventHandler ColorSelected;

    /// <summary>
    /// Registered under the name "ColourPicked", which the toggle button binding in the XAML uses,
    /// so the registered name and the property name must stay the same.
    /// </summary>
    public static readonly DependencyProperty ColorPickedProperty = DependencyProperty.Register
    (
        "ColourPicked",
        typeof(SolidColorBrush),
        typeof(TaggingColorPicker),
        new PropertyMetadata((SolidColorBrush)new BrushConverter().ConvertFrom("#FF3C3C3D"))
    );
    public TaggingColorPicker()
    {
        InitializeComponent();
    }
    public SolidColorBrush ColourPicked
    {
        get => (SolidColorBrush)GetValue(ColorPickedProperty);
        set => SetValue(ColorPickedProperty, value);
    }
    private void RadioButton_Checked(object sender, System.Windows.RoutedEventArgs e)
    {
        if (sender is RadioButton checkedButton)
        {
            // Each swatch Background in the XAML is a hex colour, which XAML turns into a
            // SolidColorBrush, so this cast relies on every swatch keeping a solid colour.
            ColourPicked = (SolidColorBrush)checkedButton.Background;
            ColorSelected?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Set the visual selection of the color panel as though nothing has been selected
    /// </summary>
    public void ClearSelection()
    {

        // Every child of ColorRadios is cast to RadioButton here, so adding any other kind of
        // element to the grid would throw.
        foreach (RadioButton child in ColorRadios.Children)
        {
            child.IsChecked = false;
        }
        // Puts back the same default grey as the registered default, so a cleared picker looks the
        // same as a new one.
        ColourPicked = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF3C3C3D");

    }

    /// <summary>
    /// Selects the swatch whose colour matches brush without raising ColorSelected; a null brush
    /// clears the selection and an unmatched colour falls back to the default grey.
    /// </summary>
    public void ForceSelection(SolidColorBrush brush)
    {

        // if we are forcing a selection with a null value then the color panel has been deactivated
        // so there is no active selection so we will deselect all RadioButtons
        if (brush == null)
        {
            ClearSelection();
            return;
        }

        bool selected = false;

        foreach (RadioButton child in ColorRadios.Children)
        {
            // Compares the colours as "#AARRGGBB" strings, so the brush must match the swatch
            // exactly, including alpha.
            if (child.Background.ToString() == brush.ToString())
            {
                ColourPicked = (SolidColorBrush)child.Background;
                // Detaching the handler keeps a selection made from code from raising
                // ColorSelected as if the user had picked it.
                child.Checked -= RadioButton_Checked;
                child.IsChecked = true;
                child.Checked += RadioButton_Checked;

                selected = true;
            }
            else
            {
                child.IsChecked = false;
            }
        }

        if (!selected)
        {
            ColourPicked = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF3C3C3D");
        }

    }

}
