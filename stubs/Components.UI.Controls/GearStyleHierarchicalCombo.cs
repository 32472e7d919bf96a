// Stand-in for Components.UI.Controls' GearStyleHierarchicalCombo: the product's shared WPF controls are not here.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A HierarchicalCombo shown as a gear button; ChecksChanged is raised when one of its menu
    /// items is checked or unchecked.
    /// </summary>
    public class GearStyleHierarchicalCombo : HierarchicalCombo
    {
        public GearStyleHierarchicalCombo()
        {
            AddHandler(MenuItem.CheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
            AddHandler(MenuItem.UncheckedEvent, new RoutedEventHandler(OnItemCheckChanged));
        }

        public event EventHandler ChecksChanged;

        protected override bool ChoosesOnClick => false;

        /// <summary>
        /// The combo behind the gear, where the menu items are added.
        /// </summary>
        public HierarchicalCombo Combo => this;

        /// <summary>
        /// Whether the gear is drawn in blue (something is chosen); the style that draws it is not
        /// here, so the flag is kept.
        /// </summary>
        public bool ShowGearInBlue { get; set; }

        private void OnItemCheckChanged(object sender, RoutedEventArgs e)
        {
            ChecksChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
