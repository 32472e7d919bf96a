/*
 * Code-behind for a rename user control whose constructor only builds the layout declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace XD300_Launcher
{
    public partial class Rename_Dialog : UserControl
    {
        public Rename_Dialog()
        {
            InitializeComponent();
        }
    }
}
