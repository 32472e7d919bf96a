using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Application.TORRALIX.Bridge.UI.Views;

/// <summary>
/// The HX encoder settings of one mode (an <see cref="ViewModels.HXEncoderSettingsViewModel"/>):
/// output, encoder, quality, GPU and NDI4 compatibility.
/// </summary>
public sealed class HXEncoderSettingsDialog : Window
{
    private readonly ComboBox m_gpuList;

    public HXEncoderSettingsDialog()
    {
        Title = "HX Encoder Settings";
        SizeToContent = SizeToContent.WidthAndHeight;
        ResizeMode = ResizeMode.NoResize;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var output = new ComboBox();
        output.SetBinding(ItemsControl.ItemsSourceProperty, "Outputs");
        output.SetBinding(Selector.SelectedItemProperty, "Output");
        var encoder = new ComboBox();
        encoder.SetBinding(ItemsControl.ItemsSourceProperty, "Encoders");
        encoder.SetBinding(Selector.SelectedItemProperty, "Encoder");
        var quality = new TextBox();
        quality.SetBinding(TextBox.TextProperty, new Binding("Quality") { UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
        m_gpuList = new ComboBox();
        m_gpuList.SetBinding(ItemsControl.ItemsSourceProperty, "GPUList");
        m_gpuList.SetBinding(Selector.SelectedItemProperty, "SelectedGPU");
        var compatibility = new CheckBox { Content = "NDI4 compatibility mode" };
        compatibility.SetBinding(ToggleButton.IsCheckedProperty, "NDI4CompatibilityMode");

        var panel = new StackPanel { Margin = new Thickness(10), MinWidth = 260 };
        panel.Children.Add(new Label { Content = "Output" });
        panel.Children.Add(output);
        panel.Children.Add(new Label { Content = "Encoder" });
        panel.Children.Add(encoder);
        panel.Children.Add(new Label { Content = "Quality (10-400)" });
        panel.Children.Add(quality);
        panel.Children.Add(new Label { Content = "GPU" });
        panel.Children.Add(m_gpuList);
        panel.Children.Add(compatibility);
        Content = panel;
    }

    /// <summary>
    /// Whether the GPU choice is shown.
    /// </summary>
    public bool ShowGpuList
    {
        get => m_gpuList.Visibility == Visibility.Visible;
        set => m_gpuList.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
    }
}
