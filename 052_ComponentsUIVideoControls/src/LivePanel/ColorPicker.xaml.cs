/*
 * A WPF user control that offers a popup of colour swatch radio buttons and an image file picker.
 * Checking a swatch copies its background into ColourPicked and closes the popup, while
 * ForceSelection syncs the swatches to a brush without those side effects. Choosing a single
 * existing file through the file browser stores its path, loads it into BackgroundImageSource,
 * shows the load-image button and raises ImageSourcedPickedEvent.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Components.UI.Config;
using Components.UI.FileBrowsers.FileBrowserHelper;
using static Components.UI.FileBrowsers.FileBrowserHelper.XDFileBrowserController;

namespace Components.UI.VideoControls.LivePanel;
/// <summary>
/// Interaction logic for ColorPicker.xaml
/// </summary>
public partial class ColorPicker : UserControl
{
    #region Attributes 
    public static readonly DependencyProperty ShowLoadImageButtonProperty =
        DependencyProperty.Register("ShowLoadImageButton", typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));

    public bool ShowLoadImageButton
    {
        get => (bool)GetValue(ShowLoadImageButtonProperty);
        set => SetValue(ShowLoadImageButtonProperty, value);
    }
    public static readonly DependencyProperty BackgroundImageSourceProperty =
        DependencyProperty.Register("BackgroundImageSource", typeof(ImageSource), typeof(ColorPicker), new PropertyMetadata());

    public ImageSource BackgroundImageSource {
        get => (ImageSource)GetValue(BackgroundImageSourceProperty);
        set => SetValue(BackgroundImageSourceProperty, value);
    }

    /// <summary>
    /// Path of the last file accepted by the file browser callback; null until one is chosen.
    /// </summary>
    public string ImageSourcePicked { get; private set; }

    /// <summary>
    /// Raised once per accepted file, after ImageSourcePicked and BackgroundImageSource are
    /// updated, so handlers can read either property.
    /// </summary>
    public event EventHandler<ProcessImageSourceEventArgs> ImageSourcedPickedEvent;

    public static readonly DependencyProperty ColourPickedProperty =
        DependencyProperty.Register("ColourPicked", typeof(Brush), typeof(ColorPicker), new PropertyMetadata((Brush)new BrushConverter().ConvertFrom("#FF3C3C3D")));

    public Brush ColourPicked
    {
        get => (Brush)GetValue(ColourPickedProperty);
        set => SetValue(ColourPickedProperty, value);
    }
    #endregion Attributes

    public ColorPicker()
    {
        InitializeComponent();

        this.Loaded += ColorPicker_Loaded;
    }

    private void ColorPicker_Loaded(object sender, RoutedEventArgs e)
    {
    }

    protected virtual void OnImageSourcedPickedEvent(ProcessImageSourceEventArgs e)
    {
        ImageSourcedPickedEvent?.Invoke(this, e);
    }

    public void ClearSelection()
    {
        // Unchecking does not raise Checked, so ColourPicked keeps its last value; every child of
        // ColorRadios must be a RadioButton or the cast throws.
        foreach (var child in ColorRadios.Children)
            ((RadioButton)child).IsChecked = false;
    }

    public void ForceSelection(Brush brush)
    {
        // A null brush means no swatch can match, so all are simply cleared.
        if (brush is null)
        {
            ClearSelection();
            return;
        }

        foreach (RadioButton child in ColorRadios.Children)
        {
            // The handler is detached while IsChecked is set so a forced match does not write
            // ColourPicked back or close the popup. Matching is by Color, so a swatch and a brush
            // with equal colours match even as different instances. Both the swatch background and
            // the brush must be SolidColorBrush.
            child.Checked -= RadioButton_Checked;
            child.IsChecked = ((SolidColorBrush)child.Background).Color == ((SolidColorBrush)brush).Color;
            child.Checked += RadioButton_Checked;
        }
    }

    private void RadioButton_Checked(object sender, RoutedEventArgs e)
    {
        if (sender is RadioButton r)
        {
            ColourPicked = r.Background;
            ClosePicker();
        }
    }

    private void ClosePicker()
    {
        ColorPickerSwatchesPopup.IsOpen = false;
    }

    private BitmapSource ConvertToBitmapSource(UIElement element)
    {
        var result = new RenderTargetBitmap((int)element.RenderSize.Width, (int)element.RenderSize.Height, 96, 96, PixelFormats.Pbgra32);
        var brush = new VisualBrush(element);

        var visual = new DrawingVisual();
        var drawingContext = visual.RenderOpen();

        drawingContext.DrawRectangle(brush, null, new Rect(new Point(0, 0), new Point(element.RenderSize.Width, element.RenderSize.Height)));
        drawingContext.Close();
        result.Render(visual);

        return result;
    }

    private void ChooseImageButton_Click(object sender, RoutedEventArgs e)
    {
        var myPops = ColorPickerSwatchesPopup;
        myPops.Closed += delegate
        {
            myPops.Focus();
        };

        NotificationSystem.Instance.FileBrowser("Filebrowser", FileTypes.imports, true, (s, ee) =>
        {
            if (!string.IsNullOrEmpty(ee.Error))
            {
                Config.NotificationSystem.Instance.AddMessage(
                    "Unhandled Filebrowser Exception: " + ee.Error,
                    PriorityLevel.Severe);
            }
            // An error is reported above but does not stop this check; only a selection of exactly
            // one asset whose file still exists is taken, and anything else leaves the current
            // image unchanged.
            if (ee.ListOfAssets.Count() == 1)
            {
                Asset file = ee.ListOfAssets.FirstOrDefault();
                if (file is not null && File.Exists(file.Filename))
                {
                    ImageSourcePicked = file.Filename;
                    BackgroundImageSource = new BitmapImage(new Uri(ImageSourcePicked));
                    ShowLoadImageButton = true;
                    // Raised before ClosePicker, so handlers run while the popup is still open.
                    OnImageSourcedPickedEvent(new ProcessImageSourceEventArgs
                    {
                        ImageSourcePath = ImageSourcePicked,
                        TheImageSource = BackgroundImageSource
                    });
                    ClosePicker();
                }
            }
            // Focus returns to the popup whether or not a file was accepted.
            myPops.Focus();
        });
    }
}
