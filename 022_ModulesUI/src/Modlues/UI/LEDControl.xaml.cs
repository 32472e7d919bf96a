/*
 * Code-behind for a ResourceDictionary; the constructor is empty and adds no behaviour of its own.
 */
using Components.UI.Switcher;
using Components.UI.Shortcuts;
using FrameWork.Win32Utilities;
using Modules.UI.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Modlues.UI
{
    /// <summary>
    /// Interaction logic for generic.xaml
    /// </summary>
    public partial class LEDControl : ResourceDictionary
    {

        public LEDControl()
        {
        }
    }

}
