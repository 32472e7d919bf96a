using System.Windows;
using System.Windows.Controls;

namespace Modules2.Replay.WPF.Controls
{
    /// <summary>
    /// Button exposing text, decoration, alignment, weight and opacity settings as dependency
    /// properties for its template to bind to.
    /// </summary>
    internal class TaggingButton : Button
    {
        /// <summary>
        /// Simple dependency property for button text
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty =
            DependencyProperty.Register(
                                "ButtonText",
                                typeof(string),
                                typeof(TaggingButton),
                                new PropertyMetadata("")
                                );

        /// <summary>
        /// Sets or gets the text for the button
        /// </summary>
        public string ButtonText
        {
            get
            {
                return (string)GetValue(ButtonTextProperty);
            }
            set
            {
                SetValue(ButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Simple dependency property for normal font decoration collection
        /// </summary>
        public static readonly DependencyProperty TextDecorationsNormalProperty =
            DependencyProperty.Register(
                                "TextDecorationsNormal",
                                typeof(System.Windows.TextDecorationCollection),
                                typeof(TaggingButton),
                                new PropertyMetadata(null)
                                );

        /// <summary>
        /// Gets or sets the font decoration collection for normal text.
        /// </summary>
        public System.Windows.TextDecorationCollection TextDecorationsNormal
        {
            get
            {
                return (TextDecorationCollection)(GetValue(TextDecorationsNormalProperty));
            }
            set
            {
                SetValue(TextDecorationsNormalProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for aligning text horizontally
        /// </summary>
        public static readonly DependencyProperty HorizontalTextAlignmentProperty =
            DependencyProperty.Register(
                                "HorizontalTextAlignment",
                                typeof(System.Windows.HorizontalAlignment),
                                typeof(TaggingButton),
                                new PropertyMetadata(HorizontalAlignment.Center)
                                );

        /// <summary>
        /// Gets or sets how to align the text horizontally.
        /// </summary>
        public System.Windows.HorizontalAlignment HorizontalTextAlignment
        {
            get
            {
                return (HorizontalAlignment)(GetValue(HorizontalTextAlignmentProperty));
            }
            set
            {
                SetValue(HorizontalTextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for aligning text vertically
        /// </summary>
        public static readonly DependencyProperty VerticalTextAlignmentProperty =
            DependencyProperty.Register(
                                "VerticalTextAlignment",
                                typeof(System.Windows.VerticalAlignment),
                                typeof(TaggingButton),
                                new PropertyMetadata(VerticalAlignment.Center)
                                );

        /// <summary>
        /// Gets or sets how to align the text vertically.
        /// </summary>
        public System.Windows.VerticalAlignment VerticalTextAlignment
        {
            get
            {
                return (VerticalAlignment)(GetValue(VerticalTextAlignmentProperty));
            }
            set
            {
                SetValue(VerticalTextAlignmentProperty, value);
            }
        }

        /// <summary>
        /// Simple dependency property for font weight when toggled
        /// </summary>
        public static readonly DependencyProperty FontWeightToggledProperty =
            DependencyProperty.Register(
                                "FontWeightToggled",
                                typeof(System.Windows.FontWeight),
                                typeof(TaggingButton),
                                new PropertyMetadata(FontWeights.Normal)
                                );

        /// <summary>
        /// Gets or sets the font weight when toggled.
        /// </summary>
        public System.Windows.FontWeight FontWeightToggled
        {
            get
            {
                return (FontWeight)(GetValue(FontWeightToggledProperty));
            }
            set
            {
                SetValue(FontWeightToggledProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the highlight opacity
        /// </summary>
        public static readonly DependencyProperty HighlightOpacityProperty =
            DependencyProperty.Register(
                                "HighlightOpacity",
                                typeof(double),
                                typeof(TaggingButton),
                                new PropertyMetadata(0.0)
                                );

        /// <summary>
        /// Gets or sets the opacity of the button background when button is highlighted
        /// </summary>
        public double HighlightOpacity
        {
            get
            {
                return (double)(GetValue(HighlightOpacityProperty));
            }
            set
            {
                SetValue(HighlightOpacityProperty, value);
            }
        }
    }
}
