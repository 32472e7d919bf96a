// Stand-in for Components.UI.Config's String markup extension: the product's string tables are not here.
using System;
using System.Windows.Markup;

namespace Components.UI.Config
{
    /// <summary>
    /// {config:String Format=..., Default=...}: the text that Format gives, else Default.
    /// </summary>
    public class StringExtension : MarkupExtension
    {
        public object Format { get; set; }

        public string Default { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            string text = Format as string;
            return string.IsNullOrEmpty(text) ? Default : text;
        }
    }
}
