/*
 * Loads the rename panel's XAML. When Access reports the vp1000 product type, it collapses the
 * router-name checkbox and the external-name field so neither takes layout space.
 */
using System.Windows.Controls;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// Interaction logic for RenamePanel.xaml
    /// </summary>
    public partial class RenamePanel : UserControl
    {
        public RenamePanel()
        {
            InitializeComponent();
            if (Access.ProductType() == ProductType.vp1000)
            {
                UseRouterNameCheckbox.Visibility = System.Windows.Visibility.Collapsed;
                ExternalName.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
