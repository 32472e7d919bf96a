/*
 * Code-behind for the streaming profile panel; it only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;


namespace Components.UI.RemoteStreaming.Controls
{
    public partial class StreamingProfileConfigurationPanel : UserControl
    {
        public StreamingProfileConfigurationPanel()
        {
            InitializeComponent();
        }
    }
}
