// Stand-in for Components.UI.Config's DynamicSettings_Resources markup extension: the product's icon sets are not here.
using System;
using System.Windows.Markup;

namespace Components.UI.Config
{
    /// <summary>
    /// {config:DynamicSettings_Resources Type=..., Key=...}: a resource of the product's settings
    /// (an icon). The icon sets are not here, so it gives none.
    /// </summary>
    public class DynamicSettings_ResourcesExtension : MarkupExtension
    {
        public string Type { get; set; }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return null;
        }
    }
}
