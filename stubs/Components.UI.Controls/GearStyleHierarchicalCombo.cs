// Stand-in for Components.UI.Controls' GearStyleHierarchicalCombo: the product's shared WPF controls are not here.
namespace Components.UI.Controls
{
    /// <summary>
    /// A HierarchicalCombo shown as a gear button.
    /// </summary>
    public class GearStyleHierarchicalCombo : HierarchicalCombo
    {
        /// <summary>
        /// The combo behind the gear, where the menu items are added.
        /// </summary>
        public HierarchicalCombo Combo => this;
    }
}
