/*
 * Code-behind for a backdrop control whose content comes entirely from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Interaction logic for TCDesktopBackdrop.xaml
    /// </summary>
    public partial class TCDesktopBackdrop : UserControl
    {
        public TCDesktopBackdrop()
        {
            InitializeComponent();
        }
    }
}
