/*
 * ToggleButton that adds a CornerRounding dependency property; its default is zero radius on every
 * corner, so corners stay square unless set.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public class RoundedToggleButton : ToggleButton
{
    public static readonly DependencyProperty CornerRoundingProperty = DependencyProperty.Register(nameof(CornerRounding), typeof(CornerRadius),
        typeof(RoundedToggleButton), new PropertyMetadata(new CornerRadius(0.0, 0.0, 0.0, 0.0)));

    public CornerRadius CornerRounding
    {
        get => (CornerRadius)GetValue(CornerRoundingProperty);
        set => SetValue(CornerRoundingProperty, value);
    }
}
