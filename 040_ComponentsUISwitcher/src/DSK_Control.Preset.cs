// DSK_Control's preset bin browse, and the Auto button's click that its view names.
using System.Windows;
using Components.UI.Switcher.Models;

namespace Components.UI.Switcher
{
    public partial class DSK_Control
    {
        private void SetPreset(object oitem)
        {
            DskPresetBrowse.Browse(Model, DskPresetBrowse.PresetOf(oitem), () => combo.CloseWindow());
        }

        /// <summary>The Auto button runs the keyer's auto transition, as the Take button runs take.</summary>
        private void Auto_TGButton_PreviewClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Auto();
        }
    }
}
