/*
 * Defines a WPF Button subclass whose selection flag, background image, label, text decorations,
 * text alignment and a toggled font weight are dependency properties, so styles, templates and
 * bindings can set them and react to them. Next to it is an event-args type that carries an image
 * path together with the ImageSource for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// Carries an image both as a source path and as a loaded ImageSource. Both are settable and
    /// start as null, so a handler that receives it should check whichever one it needs.
    /// </summary>
    public class ProcessImageSourceEventArgs : EventArgs
    {
        public string ImageSourcePath { get; set; }
        public ImageSource TheImageSource { get; set; }

    }
    public class LivePanelButton : Button
    {
        /// <summary>
        /// Selection marker, false by default. Because it is a dependency property, a style trigger
        /// can change how the selected button looks without any code.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(LivePanelButton), new PropertyMetadata(defaultValue: false));
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Background image, null until a value is set or bound. How it is drawn is left to the
        /// button's template.
        /// </summary>
        public static readonly DependencyProperty BackgroundImageProperty = DependencyProperty.Register(nameof(BackgroundImage), typeof(ImageSource), typeof(LivePanelButton), new PropertyMetadata(defaultValue: null));
        public ImageSource BackgroundImage
        {
            get => (ImageSource)GetValue(BackgroundImageProperty);
            set => SetValue(BackgroundImageProperty, value);
        }

        /// <summary>
        /// The label defaults to an empty string rather than null, so bindings and templates that
        /// read it always get a string.
        /// </summary>
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register(nameof(ButtonText), typeof(string), typeof(LivePanelButton), new PropertyMetadata(defaultValue: ""));
        public string ButtonText
        {
            get => (string)GetValue(ButtonTextProperty);
            set => SetValue(ButtonTextProperty, value);
        }

        public static readonly DependencyProperty TextDecorationsNormalProperty = DependencyProperty.Register(nameof(TextDecorationsNormal), typeof(System.Windows.TextDecorationCollection), typeof(LivePanelButton), new PropertyMetadata(defaultValue: null));
        public System.Windows.TextDecorationCollection TextDecorationsNormal
        {
            get => (System.Windows.TextDecorationCollection)GetValue(TextDecorationsNormalProperty);
            set => SetValue(TextDecorationsNormalProperty, value);
        }

        /// <summary>
        /// Both text alignments default to centred. They are registered apart from the button's own
        /// HorizontalAlignment and VerticalAlignment, which place the button itself rather than its
        /// text.
        /// </summary>
        public static readonly DependencyProperty HorizontalTextAlignmentProperty = DependencyProperty.Register(nameof(HorizontalTextAlignment), typeof(HorizontalAlignment), typeof(LivePanelButton), new PropertyMetadata(defaultValue: HorizontalAlignment.Center));
        public HorizontalAlignment HorizontalTextAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }

        public static readonly DependencyProperty VerticalTextAlignmentProperty = DependencyProperty.Register(nameof(VerticalTextAlignment), typeof(VerticalAlignment), typeof(LivePanelButton), new PropertyMetadata(defaultValue: VerticalAlignment.Center));
        public VerticalAlignment VerticalTextAlignment
        {
            get => (VerticalAlignment)GetValue(VerticalTextAlignmentProperty);
            set => SetValue(VerticalTextAlignmentProperty, value);
        }

        /// <summary>
        /// Font weight for the toggled look. Its metadata gives only a null change callback and no
        /// default value.
        /// </summary>
        public static readonly DependencyProperty FontWeightToggledProperty = DependencyProperty.Register(nameof(FontWeightToggled), typeof(System.Windows.FontWeight), typeof(LivePanelButton), new PropertyMetadata(propertyChangedCallback: null));
        public System.Windows.FontWeight FontWeightToggled
        {
            get => (System.Windows.FontWeight)GetValue(FontWeightToggledProperty);
            set => SetValue(FontWeightToggledProperty, value);
        }
    }
}
