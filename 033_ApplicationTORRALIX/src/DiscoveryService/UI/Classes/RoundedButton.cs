/*
 * Button with a CornerRounding dependency property, defaulting to zero radius on all four corners,
 * for a style or template to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public class RoundedButton : Button
{
    public static readonly DependencyProperty CornerRoundingProperty = DependencyProperty.Register(nameof(CornerRounding), typeof(CornerRadius), typeof(RoundedButton),
        new PropertyMetadata(new CornerRadius(0.0, 0.0, 0.0, 0.0)));

    public CornerRadius CornerRounding
    {
        get => (CornerRadius)GetValue(CornerRoundingProperty);
        set => SetValue(CornerRoundingProperty, value);
    }
}
