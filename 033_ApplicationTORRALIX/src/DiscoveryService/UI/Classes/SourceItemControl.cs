/*
 * Menu entry for one discovered source: keeps the view model in Value, binds the header to its
 * Name property, and takes the shared menu-item style from the main window when one exists.
 */
using System.Windows;
using System.Windows.Controls;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public sealed class SourceItemControl : MenuItem
{
    public object Value { get; set; }

    public SourceItemControl(SourceViewModel value)
    {
        Value = value;
        System.Windows.Data.Binding bind = new System.Windows.Data.Binding("Name")
        {
            Source = Value,
        };
        this.SetBinding(HeaderProperty, bind);
        if (System.Windows.Application.Current.MainWindow != null)
        {
            Style menuComboBox_MenuItem_Style = System.Windows.Application.Current.MainWindow.FindResource("MenuComboBox_MenuItem_Style") as Style;
            base.Style = menuComboBox_MenuItem_Style;
        }
    }
}
