/*
 * A menu item that acts like a radio button among the items of its parent menu that share its
 * GroupName. Clicking it unchecks the checked sibling in that group and checks itself.
 */
using System.Windows.Controls;
using System.Linq;

namespace Components.UI.IsoMonitors
{
    public class RadioMenuItem : MenuItem
    {
        public string GroupName { get; set; }

        protected override void OnClick()
        {
            var parent = Parent as ItemsControl;
            if(parent!=null)
            {
                // Only the first checked match is cleared, and a null GroupName matches other null
                // names. If this item is itself the match, it is cleared and then checked again
                // below.
                var checked_item = parent.Items.OfType<RadioMenuItem>().FirstOrDefault(i => i.GroupName == GroupName && i.IsChecked);
                if (checked_item != null)
                {
                    checked_item.IsChecked = false;
                }
                IsChecked = true;
            }
            base.OnClick();
        }
    }
}
