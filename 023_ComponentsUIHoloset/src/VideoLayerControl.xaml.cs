using System.Windows.Controls;

namespace Components.UI.Holoset
{
    /// <summary>
    /// Edits the VideoLayerModel it is given as DataContext.
    /// </summary>
    public partial class VideoLayerControl : UserControl
    {
        public VideoLayerControl()
        {
            InitializeComponent();
        }
    }
}
