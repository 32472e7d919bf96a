// Stand-in for Components.UI.Styles' OnyxLowerTabItem (a tab of the lower pane): the product's shared WPF look is not here.
namespace Components.UI.Styles
{
    /// <summary>
    /// A tab of the lower pane, with the switcher sources it shows (their indexes) and the states
    /// its style draws: on program, on preview, chosen while another pane has the focus, and
    /// holding the keyboard shortcuts. The style is not here, so the states are kept.
    /// </summary>
    public class OnyxLowerTabItem : OnyxTabItem
    {
        public System.Collections.Generic.List<int> SourcesList { get; } = new System.Collections.Generic.List<int>();

        public bool IsProgram { get; set; }

        public bool IsPreview { get; set; }

        public bool IsSelectedInBackground { get; set; }

        public bool IsShortcutFocused { get; set; }
    }
}
