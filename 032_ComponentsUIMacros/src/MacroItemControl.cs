using System.Windows.Controls;

namespace Components.UI.Macros
{
    /// <summary>
    /// A macro's entry in a macro list, from which the selected macros are dragged
    /// (ConfigurationManager.ConfigureDrag).
    /// </summary>
    public class MacroItemControl : UserControl
    {
    }
}
