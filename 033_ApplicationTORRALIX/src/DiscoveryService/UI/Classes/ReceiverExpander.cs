/*
 * Expander subclass with title text, header height (default 54.0) and corner radius (default 8.0
 * on every corner) dependency properties, wrapped by plain GetValue and SetValue properties.
 */
using System.Windows;
using System.Windows.Controls;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public class ReceiverExpander : Expander
{
    public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register(nameof(TitleText), typeof(string), typeof(ReceiverExpander),
        new PropertyMetadata(string.Empty));

    /// <summary>
    /// Registered with ReceiverExpander as owner, so these are distinct from GenericExpander's
    /// same-named properties and a style must target this class to set them.
    /// </summary>
    public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register(nameof(HeaderHeight), typeof(double),
        typeof(ReceiverExpander), new PropertyMetadata(54.0));

    public static readonly DependencyProperty CornerRoundingProperty = DependencyProperty.Register(nameof(CornerRounding), typeof(CornerRadius),
        typeof(ReceiverExpander), new PropertyMetadata(new CornerRadius(8.0, 8.0, 8.0, 8.0)));

    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    public double HeaderHeight
    {
        get => (double)GetValue(HeaderHeightProperty);
        set => SetValue(HeaderHeightProperty, value);
    }

    public CornerRadius CornerRounding
    {
        get => (CornerRadius)GetValue(CornerRoundingProperty);
        set => SetValue(CornerRoundingProperty, value);
    }
}
