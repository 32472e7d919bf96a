/*
 * Chooses which WPF DataTemplate renders each output-configuration row, based only on the row's
 * own state, and looks the template up by resource key from the hosting element.
 */
using Modules.UI.OutputConfig;

namespace Modules.UI.OutputConfig
{
    /// <summary>
    /// Selects the DataTemplate for OutputConfigRow.
    /// Uses named resources:
    ///  - OutputConfigRowTemplate
    ///  - CaseDisplayTemplate
    ///  - StreamingTemplate
    ///  - ReturnOptionsTemplate
    ///  - SeparatorTemplate
    /// </summary>
    public class OutputConfigRowTemplateSelector : System.Windows.Controls.DataTemplateSelector
    {
        public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            // Resource lookup needs a FrameworkElement, so any other container or item type yields
            // null.
            if (container is not System.Windows.FrameworkElement fe ||
                item is not OutputConfigRow row)
                return null;

            // Pick template purely from view state
            string key = null;

            // The checks run in order and the first match wins, so a row with both OutputIndex and
            // StreamingIndex set gets OutputConfigRowTemplate.
            if (row == OutputConfigRow.Empty)
                key = "SeparatorTemplate";
            else if (row.OutputIndex.HasValue)
                key = "OutputConfigRowTemplate";
            else if (row.CaseDisplayIndex.HasValue)
                key = "CaseDisplayTemplate";
            else if (row.StreamingIndex.HasValue)
                key = "StreamingTemplate";
            else if (row.IsReturnOptions)
                key = "ReturnOptionsTemplate";

            // If no key was chosen, or the key's resource is missing or isn't a DataTemplate, the
            // code falls back to OutputConfigRowTemplate, which can still be null.
            var t = key != null ? fe.TryFindResource(key) as System.Windows.DataTemplate : null;
            return t ?? fe.TryFindResource("OutputConfigRowTemplate") as System.Windows.DataTemplate;
        }
    }
}
