// Stand-in for Components.UI.Config's Tooltips_Text markup extension: the product's tool tip table is not here.
using System;
using System.Windows.Markup;

namespace Components.UI.Config
{
    /// <summary>
    /// {config:Tooltips_Text RefId=...}: the tool tip text of that id. The table is not here, so it
    /// gives none and the caller's default shows.
    /// </summary>
    public class Tooltips_TextExtension : MarkupExtension
    {
        public string RefId { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return null;
        }
    }
}
