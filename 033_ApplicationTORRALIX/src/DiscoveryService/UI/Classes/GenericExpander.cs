/*
 * WPF Expander subclass that adds four dependency properties for a style or template to read:
 * title text, right-side text, header height and corner radius. Each CLR property only wraps
 * GetValue and SetValue. Defaults are empty strings, a 54.0 header height and a uniform 8.0 corner
 * radius.
 */
using System.Windows;
using System.Windows.Controls;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public class GenericExpander : Expander
{
    public static readonly DependencyProperty TitleTextProperty = DependencyProperty.Register(nameof(TitleText), typeof(string), typeof(GenericExpander),
        new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty RightTextProperty = DependencyProperty.Register(nameof(RightText), typeof(string), typeof(GenericExpander),
        new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty HeaderHeightProperty = DependencyProperty.Register(nameof(HeaderHeight), typeof(double), typeof(GenericExpander),
        new PropertyMetadata(54.0));

    public static readonly DependencyProperty CornerRoundingProperty = DependencyProperty.Register(nameof(CornerRounding), typeof(CornerRadius),
        typeof(GenericExpander), new PropertyMetadata(new CornerRadius(8.0, 8.0, 8.0, 8.0)));

    /// <summary>
    /// WPF bindings, styles and XAML set values through SetValue directly and skip these wrappers,
    /// so any logic must go in property metadata callbacks, not in these setters.
    /// </summary>
    public string TitleText
    {
        get => (string)GetValue(TitleTextProperty);
        set => SetValue(TitleTextProperty, value);
    }

    public string RightText
    {
        get => (string)GetValue(RightTextProperty);
        set => SetValue(RightTextProperty, value);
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
