// Stand-in for Components.UI.WindowedControls' FileExporterImporter: the product's import and export window is not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.WindowedControls
{
    /// <summary>
    /// The window that imports and exports media; the stand-in is a plain window with its open
    /// button, which 017 disables after reporting a failed reimport.
    /// </summary>
    public class FileExporterImporter : Window
    {
        public Button TheOpenButton { get; } = new Button { Content = "Open" };

        public FileExporterImporter()
        {
            Content = TheOpenButton;
        }
    }
}
