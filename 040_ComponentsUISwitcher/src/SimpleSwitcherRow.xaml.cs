/*
 * WPF user control row whose constructor builds its XAML-declared content through
 * InitializeComponent.
 */
#pragma warning disable CS8981
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Switcher
{
    public partial class SimpleSwitcherRow : UserControl
    {
        public SimpleSwitcherRow()
        {
            InitializeComponent();
        }
    }
}
#pragma warning restore CS8981
