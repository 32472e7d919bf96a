/*
 * Code-behind for a user control whose layout is defined in its XAML; the constructor only loads
 * that markup through InitializeComponent.
 */
using System.Windows;

using System.Windows.Controls;



using System.Windows.Media.Animation;

using Framework.UI;

using Framework.UI.Commands;

using System.Windows.Input.StylusPlugIns;

namespace Components.UI.VideoControls

{
    /// <summary>

    /// Interaction logic for BinItem.xaml

    /// </summary>

    public partial class BinItem : UserControl

    {

        public BinItem()

        {

            InitializeComponent();

        }

    }

}
