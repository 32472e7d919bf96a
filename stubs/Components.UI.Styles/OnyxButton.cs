// Stand-in for Components.UI.Styles' OnyxButton: the product's styled controls are not here.
using System.Windows.Controls;

namespace Components.UI.Styles
{
    public class OnyxButton : Button
    {
        /// <summary>
        /// Name of the look the button takes ("Light"); the plain button looks the same in each.
        /// </summary>
        public string Theme { get; set; }
    }
}
