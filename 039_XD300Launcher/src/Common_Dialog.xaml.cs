/*
 * Code-behind for a dialog user control; its only code loads the markup-defined content on
 * construction.
 */
using System.Windows;
using System.Windows.Controls;
using Components.UI.Styles;

#region Using Directives

#endregion

namespace XD300_Launcher
{
    public partial class Common_Dialog : UserControl
    {
        /// Creation Date: 12/1/2009
        public Common_Dialog()
        {
            InitializeComponent();

        }
    }
}
