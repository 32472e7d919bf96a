// Stand-in for Components.UI.Config's Marker markup extension: the product's themed resources are not here.
using System;
using System.Windows.Markup;

namespace Components.UI.Config
{
    /// <summary>
    /// {config:Marker ElementName=..., Key=..., Format=..., Default=...}: the value that Format gives,
    /// else Default.
    /// </summary>
    public class MarkerExtension : MarkupExtension
    {
        public string ElementName { get; set; }

        public string Key { get; set; }

        public object Format { get; set; }

        public object Default { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Format ?? Default;
        }
    }
}
