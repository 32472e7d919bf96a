// Stand-in for Components.UI.Styles' OnyxToggleButton: the product's styled controls are not here.
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Components.UI.Styles
{
    public class OnyxToggleButton : ToggleButton
    {
        // The look that the parts' XAML sets (040's switcher panes); the plain toggle button keeps the values and draws none of them.
        public static readonly DependencyProperty OnColorProperty = DependencyProperty.Register("OnColor", typeof(Brush), typeof(OnyxToggleButton));
        public static readonly DependencyProperty OffColorProperty = DependencyProperty.Register("OffColor", typeof(Brush), typeof(OnyxToggleButton));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(OnyxToggleButton));
        public static readonly DependencyProperty ButtonSpacingProperty = DependencyProperty.Register("ButtonSpacing", typeof(double), typeof(OnyxToggleButton));
        public static readonly DependencyProperty MouseActiveBorderThicknessProperty = DependencyProperty.Register("MouseActiveBorderThickness", typeof(double), typeof(OnyxToggleButton));
        public static readonly DependencyProperty GroupColorOriginProperty = DependencyProperty.Register("GroupColorOrigin", typeof(Color), typeof(OnyxToggleButton));
        public static readonly DependencyProperty MouseActiveStrokeMarginProperty = DependencyProperty.Register("MouseActiveStrokeMargin", typeof(Thickness), typeof(OnyxToggleButton));
        // Marks a switcher button whose external source is sending black.
        public static readonly DependencyProperty IsExtSrcBlackProperty = DependencyProperty.Register("IsExtSrcBlack", typeof(bool), typeof(OnyxToggleButton));

        public Brush OnColor { get { return (Brush)GetValue(OnColorProperty); } set { SetValue(OnColorProperty, value); } }
        public Brush OffColor { get { return (Brush)GetValue(OffColorProperty); } set { SetValue(OffColorProperty, value); } }
        public Brush Stroke { get { return (Brush)GetValue(StrokeProperty); } set { SetValue(StrokeProperty, value); } }
        public double ButtonSpacing { get { return (double)GetValue(ButtonSpacingProperty); } set { SetValue(ButtonSpacingProperty, value); } }
        public double MouseActiveBorderThickness { get { return (double)GetValue(MouseActiveBorderThicknessProperty); } set { SetValue(MouseActiveBorderThicknessProperty, value); } }
        public Color GroupColorOrigin { get { return (Color)GetValue(GroupColorOriginProperty); } set { SetValue(GroupColorOriginProperty, value); } }
        public Thickness MouseActiveStrokeMargin { get { return (Thickness)GetValue(MouseActiveStrokeMarginProperty); } set { SetValue(MouseActiveStrokeMarginProperty, value); } }
        public bool IsExtSrcBlack { get { return (bool)GetValue(IsExtSrcBlackProperty); } set { SetValue(IsExtSrcBlackProperty, value); } }
    }
}
