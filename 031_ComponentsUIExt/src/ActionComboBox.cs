/*
 * Extends FilteredCombo with optional action buttons in its template, a user-selection event and a
 * way to clear item highlighting. When the template is applied, each button slot is looked up by
 * TemplatePart name, given a visibility from ShowActionButton and SupportedComboActions, and
 * hooked to OnActionButtonClicked, which raises Action with the ComboAction held in the button's
 * Tag. The selection is snapshotted when the dropdown opens and compared when it closes, so
 * SelectionChangedByUser fires only for changes made through the dropdown. Items are generated as
 * ActionComboBoxItem so OnIsHighlightingChanged can clear their highlight when IsHighlighting is
 * turned off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Components.UI.Controls;

namespace Components.UI.Ext
{
    /// <summary>
    /// OnApplyTemplate finds these parts by reading these attributes through reflection, so each
    /// TemplatePart declared here becomes one button slot in m_ActionButtons.
    /// </summary>
    [TemplatePart(Name = "PART_ActionButton_0", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_ActionButton_1", Type = typeof(ButtonBase))]
    public class ActionComboBox : FilteredCombo
    {
        /// <summary>
        /// Should an item be highlighted
        /// </summary>
        public static readonly DependencyProperty IsHighlightingProperty =
            DependencyProperty.Register("IsHighlighting",
                typeof(bool),
                typeof(ActionComboBox),
                new UIPropertyMetadata(true, OnIsHighlightingChanged));
        /// <summary>
        /// The text to show for the action button
        /// </summary>
        public static readonly DependencyProperty ActionTextProperty =
            DependencyProperty.Register("ActionText",
                typeof(string),
                typeof(ActionComboBox),
                new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// The default in the combo box
        /// </summary>
        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText",
                typeof(string),
                typeof(ActionComboBox),
                new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Whether the action buttons are shown
        /// </summary>
        public static readonly DependencyProperty ShowActionButtonProperty =
            DependencyProperty.Register("ShowActionButton",
                typeof(bool),
                typeof(ActionComboBox),
                new UIPropertyMetadata(false));

        /// <summary>
        /// A list of supported actions whose buttons may be shown
        /// </summary>
        public static readonly DependencyProperty SupportedComboActionsProperty =
            DependencyProperty.Register("SupportedComboActions",
                typeof(IEnumerable<ComboAction>),
                typeof(ActionComboBox),
                new PropertyMetadata(null));


        /// <summary>
        /// Called when the selection changes because of the user
        /// </summary>
        public event EventHandler<EventArgs> SelectionChangedByUser;

        /// <summary>
        /// Returns the default text
        /// </summary>
        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { SetValue(DefaultTextProperty, value); }
        }

        /// <summary>
        /// Returns the text to show for the action button
        /// </summary>
        public string ActionText
        {
            get { return (string)GetValue(ActionTextProperty); }
            set { SetValue(ActionTextProperty, value); }
        }

        /// <summary>
        /// Should we highlight items
        /// </summary>
        public bool IsHighlighting
        {
            get { return (bool)GetValue(IsHighlightingProperty); }
            set { SetValue(IsHighlightingProperty, value); }
        }

        /// <summary>
        /// Read only in OnApplyTemplate, where it sets each action button's starting visibility
        /// before SupportedComboActions can collapse it.
        /// </summary>
        public bool ShowActionButton
        {
            get { return (bool)GetValue(ShowActionButtonProperty); }
            set { SetValue(ShowActionButtonProperty, value); }
        }

        /// <summary>
        /// A null list collapses every action button. Otherwise a button is collapsed when its Tag
        /// is a ComboAction that is not in the list. A button whose Tag is not a ComboAction keeps
        /// the visibility that ShowActionButton gave it.
        /// </summary>
        public IEnumerable<ComboAction> SupportedComboActions
        {
            get { return (IEnumerable<ComboAction>)GetValue(SupportedComboActionsProperty); }
            set { SetValue(SupportedComboActionsProperty, value); }
        }

        /// <summary>
        /// Holds one slot per TemplatePart attribute, and a slot is null when the template has no
        /// matching button. The list persists across template applications so the Click handlers
        /// from the previous template can be detached.
        /// </summary>
        private List<ButtonBase> m_ActionButtons = new List<ButtonBase>();
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Passing true for inherit also picks up TemplatePart attributes inherited from base
            // types. GetTemplateChild returns a button for such a part only if that part is a
            // ButtonBase; otherwise its slot stays null.
            TemplatePartAttribute[] attributes = typeof(ActionComboBox).GetCustomAttributes(typeof(TemplatePartAttribute), true) as TemplatePartAttribute[];

            // Get the action buttons
            for (int i = 0; i < attributes.Length; i++)
            {
                // Pads the list with nulls so that index i exists before it is read, for example
                // on the first template application when the list is empty.
                while (m_ActionButtons.Count < (i + 1))
                {
                    m_ActionButtons.Add(null);
                }

                if (m_ActionButtons[i] != null)
                {
                    // Detaching first keeps a button from the old template raising Action after
                    // the template is replaced. It also stops a button that is kept from getting a
                    // second handler.
                    m_ActionButtons[i].Click -= OnActionButtonClicked;
                }

                m_ActionButtons[i] = GetTemplateChild(attributes[i].Name) as ButtonBase;

                if (m_ActionButtons[i] != null)
                {
                    // ShowActionButton decides visibility first. The checks below can only
                    // collapse a button and never make it visible.
                    m_ActionButtons[i].Visibility = ShowActionButton ? Visibility.Visible : Visibility.Collapsed;

                    if (SupportedComboActions == null)
                    {
                        m_ActionButtons[i].Visibility = Visibility.Collapsed;
                    }
                    else if (m_ActionButtons[i].Tag is ComboAction && !SupportedComboActions.Any(act => act == (ComboAction)m_ActionButtons[i].Tag))
                    {
                        m_ActionButtons[i].Visibility = Visibility.Collapsed;
                    }

                    m_ActionButtons[i].Click += OnActionButtonClicked;
                }
            }
        }

        object m_lastSelection = null;
        protected override void OnDropDownOpened(EventArgs e)
        {
            // The snapshot is taken before the base handler runs, so it holds the selection as it
            // was when the dropdown opened.
            m_lastSelection = SelectedItem;
            base.OnDropDownOpened(e);
        }

        protected override void OnDropDownClosed(EventArgs e)
        {
            // This compares by reference. If A is selected on open and B is picked, the event
            // fires. If A is picked again, it does not. Changes made while the dropdown is closed
            // are never reported here.
            if (m_lastSelection != SelectedItem)
            {
                if (SelectionChangedByUser != null)
                    SelectionChangedByUser(this, EventArgs.Empty);
            }

            // Clearing the snapshot keeps a stale reference from being held, and from being
            // compared on the next close.
            m_lastSelection = null;
            base.OnDropDownClosed(e);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each generated container is an ActionComboBoxItem, so OnIsHighlightingChanged can
            // cast it and call Unhighlight.
            return new ActionComboBoxItem();
        }

        #region Action Stuff
        public event EventHandler<ComboActionEventArgs> Action;
        protected virtual void OnActionButtonClicked(object sender, RoutedEventArgs e)
        {
            ComboActionEventArgs args = new ComboActionEventArgs();

            // Set the type
            if (sender is ButtonBase)
            {
                object tagValue = ((ButtonBase)sender).Tag;
                // A boxed int Tag is accepted and cast to ComboAction as well. For any other Tag,
                // args.Action keeps its default value.
                if (tagValue is ComboAction || tagValue is int)
                    args.Action = (ComboAction)((ButtonBase)sender).Tag;
            }

            // Action is raised on every click, even when the Tag carried no action.
            if (Action != null)
                Action(this, args);
        }
        #endregion

        public ActionComboBox() : base() {; }

        #region Highlighting
        // handle highlighting
        private static void OnIsHighlightingChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ActionComboBox control = sender as ActionComboBox;
            if (control == null)
                return;

            // Only a change to false does anything. Turning highlighting back on leaves the items
            // as they are.
            if (e.Property.Equals(ActionComboBox.IsHighlightingProperty) && !control.IsHighlighting && control.Items != null)
            {
                // unhighlight each item
                foreach (object item in control.Items)
                {
                    // ContainerFromItem returns null for items that have no generated container,
                    // for example before the dropdown has been opened. Such items are skipped.
                    ActionComboBoxItem listItem = control.ItemContainerGenerator.ContainerFromItem(item) as ActionComboBoxItem;

                    if (listItem != null)
                        listItem.Unhighlight();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Used for overriding the way selected items work
    /// </summary>
    public class ActionComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// ComboBoxItem.IsHighlighted has a protected setter, so this subclass exposes a public way
        /// to clear it.
        /// </summary>
        public void Unhighlight()
        {
            IsHighlighted = false;
        }
    }
    /// <summary>
    /// Carries the ComboAction taken from the clicked button's Tag. It is left at the default value
    /// when the Tag held no action.
    /// </summary>
    public class ComboActionEventArgs
    {
        public ComboAction Action { get; set; }
    }
}
