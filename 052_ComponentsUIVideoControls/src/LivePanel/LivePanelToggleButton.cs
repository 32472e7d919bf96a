/*
 * A ToggleButton that adds dependency properties describing a normal look and a toggled look:
 * images, brushes, text, text alignment, font style, weight and size, and text decorations. The
 * class only registers and stores these values. Nothing in it reads them or switches between the
 * normal and toggled sets, so their effect comes from whatever styles or bindings use them. Each
 * property follows one pattern: a static DependencyProperty registered once for the type, plus a
 * CLR wrapper that calls GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.VideoControls.LivePanel
{
    public class LivePanelToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        /// <summary>
        /// WPF bindings, styles and XAML set values through SetValue directly and skip the wrapper.
        /// The wrappers must therefore hold nothing but the GetValue and SetValue calls, since
        /// logic added to a setter would not run on those paths.
        /// </summary>
        public static readonly DependencyProperty IsToggleableProperty =
            DependencyProperty.Register("IsToggleable", typeof(bool), typeof(LivePanelToggleButton), new PropertyMetadata(false));
        public bool IsToggleable
        {
            get { return (bool)GetValue(IsToggleableProperty); }
            set { SetValue(IsToggleableProperty, value); }
        }

        /// <summary>
        /// A separate property defaulting to false; nothing here ties it to the inherited IsChecked
        /// state.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(LivePanelToggleButton), new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// PropertyMetadata with no default value makes the default that of the registered type, so
        /// both image properties start null.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageProperty =
            DependencyProperty.Register("BackgroundImage", typeof(ImageSource), typeof(LivePanelToggleButton), new PropertyMetadata());
        public ImageSource BackgroundImage
        {
            get { return (ImageSource)GetValue(BackgroundImageProperty); }
            set { SetValue(BackgroundImageProperty, value); }
        }

        public static readonly DependencyProperty BackgroundImageToggledProperty =
            DependencyProperty.Register("BackgroundImageToggled", typeof(ImageSource), typeof(LivePanelToggleButton), new PropertyMetadata());
        public ImageSource BackgroundImageToggled
        {
            get { return (ImageSource)GetValue(BackgroundImageToggledProperty); }
            set { SetValue(BackgroundImageToggledProperty, value); }
        }

        /// <summary>
        /// The default brush is converted once from a hex string when the class initializes. That
        /// single object is then the default shared by every button that does not set its own.
        /// </summary>
        public static readonly DependencyProperty BackgroundToggledProperty =
            DependencyProperty.Register("BackgroundToggled", typeof(Brush), typeof(LivePanelToggleButton), 
                new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#FF333333")));
        public Brush BackgroundToggled
        {
            get { return (Brush)GetValue(BackgroundToggledProperty); }
            set { SetValue(BackgroundToggledProperty, value); }
        }

        /// <summary>
        /// Has no default, so the toggled foreground starts null, unlike BackgroundToggled.
        /// </summary>
        public static readonly DependencyProperty ForegroundToggledProperty =
            DependencyProperty.Register("ForegroundToggled", typeof(Brush), typeof(LivePanelToggleButton), new PropertyMetadata());
        public Brush ForegroundToggled
        {
            get { return (Brush)GetValue(ForegroundToggledProperty); }
            set { SetValue(ForegroundToggledProperty, value); }
        }

        /// <summary>
        /// All four alignment properties default to Center, for both the normal and the toggled
        /// text.
        /// </summary>
        public static readonly DependencyProperty HorizontalTextAlignmentProperty =
            DependencyProperty.Register("HorizontalTextAlignment", typeof(HorizontalAlignment), typeof(LivePanelToggleButton), new PropertyMetadata(HorizontalAlignment.Center));
        public HorizontalAlignment HorizontalTextAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public static readonly DependencyProperty VerticalTextAlignmentProperty =
            DependencyProperty.Register("VerticalTextAlignment", typeof(VerticalAlignment), typeof(LivePanelToggleButton), new PropertyMetadata(VerticalAlignment.Center));
        public VerticalAlignment VerticalTextAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        public static readonly DependencyProperty HorizontalTextAlignmentToggledProperty =
            DependencyProperty.Register("HorizontalTextAlignmentToggled", typeof(HorizontalAlignment), typeof(LivePanelToggleButton), new PropertyMetadata(HorizontalAlignment.Center));
        public HorizontalAlignment HorizontalTextAlignmentToggled
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAlignmentToggledProperty); }
            set { SetValue(HorizontalTextAlignmentToggledProperty, value); }
        }

        public static readonly DependencyProperty VerticalTextAlignmentToggledProperty =
            DependencyProperty.Register("VerticalTextAlignmentToggled", typeof(VerticalAlignment), typeof(LivePanelToggleButton), new PropertyMetadata(VerticalAlignment.Center));
        public VerticalAlignment VerticalTextAlignmentToggled
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentToggledProperty); }
            set { SetValue(VerticalTextAlignmentToggledProperty, value); }
        }

        /// <summary>
        /// Both text properties default to an empty string rather than null.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register("ButtonText", typeof(string), typeof(LivePanelToggleButton), new PropertyMetadata(""));
        public string ButtonText
        {
            get { return (string)GetValue(ButtonTextProperty); }
            set { SetValue(ButtonTextProperty, value); }
        }

        public static readonly DependencyProperty ButtonTextToggledProperty =
            DependencyProperty.Register("ButtonTextToggled", typeof(string), typeof(LivePanelToggleButton), new PropertyMetadata(""));
        public string ButtonTextToggled
        {
            get { return (string)GetValue(ButtonTextToggledProperty); }
            set { SetValue(ButtonTextToggledProperty, value); }
        }

        /// <summary>
        /// FontStyle and FontWeight are value types, so with no default supplied each starts at its
        /// type's default value rather than null.
        /// </summary>
        public static readonly DependencyProperty FontStyleToggledProperty =
            DependencyProperty.Register("FontStyleToggled", typeof(FontStyle), typeof(LivePanelToggleButton), new PropertyMetadata());
        public FontStyle FontStyleToggled
        {
            get { return (FontStyle)GetValue(FontStyleToggledProperty); }
            set { SetValue(FontStyleToggledProperty, value); }
        }

        public static readonly DependencyProperty FontWeightToggledProperty =
            DependencyProperty.Register("FontWeightToggled", typeof(FontWeight), typeof(LivePanelToggleButton), new PropertyMetadata());
        public FontWeight FontWeightToggled
        {
            get { return (FontWeight)GetValue(FontWeightToggledProperty); }
            set { SetValue(FontWeightToggledProperty, value); }
        }

        /// <summary>
        /// Both decoration collections start null when unset.
        /// </summary>
        public static readonly DependencyProperty TextDecorationsNormalProperty =
            DependencyProperty.Register("TextDecorationsNormal", typeof(TextDecorationCollection), typeof(LivePanelToggleButton), new PropertyMetadata());
        public TextDecorationCollection TextDecorationsNormal
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsNormalProperty); }
            set { SetValue(TextDecorationsNormalProperty, value); }
        }

        public static readonly DependencyProperty TextDecorationsToggledProperty =
            DependencyProperty.Register("TextDecorationsToggled", typeof(TextDecorationCollection), typeof(LivePanelToggleButton), new PropertyMetadata());
        public TextDecorationCollection TextDecorationsToggled
        {
            get { return (TextDecorationCollection)GetValue(TextDecorationsToggledProperty); }
            set { SetValue(TextDecorationsToggledProperty, value); }
        }

        /// <summary>
        /// The default is written as 16.0 because WPF requires a metadata default to match the
        /// registered type exactly. An int literal would make registration throw an
        /// ArgumentException.
        /// </summary>
        public static readonly DependencyProperty FontSizeToggledProperty =
            DependencyProperty.Register("FontSizeToggled", typeof(double), typeof(LivePanelToggleButton), new PropertyMetadata(16.0));
        public double FontSizeToggled
        {
            get { return (double)GetValue(FontSizeToggledProperty); }
            set { SetValue(FontSizeToggledProperty, value); }
        }
    }
}
