/*
 * Code-behind for a WPF user control whose constructor only loads the markup-defined content
 * through InitializeComponent.
 */
using Components.UI.Services;
using Components.UI.Services.Interfaces.Entities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Components.UI.Switcher
{
    public partial class SwitcherRows : UserControl
    {
        public SwitcherRows()
        {
            InitializeComponent();
        }
    }
}
