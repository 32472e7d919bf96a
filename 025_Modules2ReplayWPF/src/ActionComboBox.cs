/*
 * A ComboBox whose template may contain a button named PART_ActionButton; clicks on that button
 * are raised again as the Action event, with the combo box as sender. Alongside the action and
 * default text properties it keeps an IsHighlighting flag. Items are wrapped in ActionComboBoxItem
 * containers, so switching IsHighlighting off can clear the highlight on every container that has
 * been generated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Templates supply the action button under this name; without it the control still works, but
    /// Action is never raised.
    /// </summary>
    [TemplatePart(Name = "PART_ActionButton", Type = typeof(ButtonBase))]
    public class ActionComboBox : ComboBox
    {
        public ActionComboBox() : base()
        {
        }

        /// <summary>
        /// Defaults to true, and the change callback only does work when the value becomes false.
        /// </summary>
        public static readonly DependencyProperty IsHighlightingProperty =
            DependencyProperty.Register("IsHighlighting", typeof(bool), typeof(ActionComboBox), new UIPropertyMetadata(true, OnIsHighlightingChanged));

        public static readonly DependencyProperty ActionTextProperty =
            DependencyProperty.Register("ActionText", typeof(string), typeof(ActionComboBox), new UIPropertyMetadata(string.Empty));

        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(ActionComboBox), new UIPropertyMetadata(String.Empty));

        public event RoutedEventHandler Action;

        public string DefaultText
        {
            get { return (string)GetValue(DefaultTextProperty); }
            set { this.SetValue(DefaultTextProperty, value); }
        }

        public string ActionText
        {
            get { return (string)GetValue(ActionTextProperty); }
            set { this.SetValue(ActionTextProperty, value); }
        }

        public bool IsHighlighting
        {
            get { return (bool)GetValue(IsHighlightingProperty); }
            set { this.SetValue(IsHighlightingProperty, value); }
        }

        /// <summary>
        /// Kept so that a later OnApplyTemplate can detach from the old template's button;
        /// otherwise that button would go on raising Action.
        /// </summary>
        private ButtonBase m_ActionButton;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (m_ActionButton != null)
            {
                m_ActionButton.Click -= OnActionButtonClicked;
            }
            m_ActionButton = GetTemplateChild("PART_ActionButton") as ButtonBase;

            if (m_ActionButton != null)
            {
                m_ActionButton.Click += OnActionButtonClicked;
            }
        }

        /// <summary>
        /// Every generated container is an ActionComboBoxItem, which is what lets
        /// OnIsHighlightingChanged cast it and call Unhighlight.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ActionComboBoxItem();
        }

        /// <summary>
        /// Passes the button's RoutedEventArgs through unchanged; with no subscribers the click is
        /// ignored.
        /// </summary>
        protected virtual void OnActionButtonClicked(object sender, RoutedEventArgs e)
        {
            if (Action != null)
            {
                Action(this, e);
            }
        }

        private static void OnIsHighlightingChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ActionComboBox cb = sender as ActionComboBox;

            if (cb == null) { return; }

            // Items whose container has not been generated give null from ContainerFromItem and
            // are skipped by the null check.
            if (e.Property.Equals(IsHighlightingProperty) && cb.IsHighlighting == false && cb.Items != null)
            {
                foreach (object item in cb.Items)
                {
                    ActionComboBoxItem cbi = cb.ItemContainerGenerator.ContainerFromItem(item) as ActionComboBoxItem;
                    if (cbi != null)
                    {
                        cbi.Unhighlight();
                    }
                }
            }
        }
    }

    public class ActionComboBoxItem : ComboBoxItem
    {
        /// <summary>
        /// ComboBoxItem.IsHighlighted has only a protected setter, so this public method lets the
        /// owning combo box clear it.
        /// </summary>
        public void Unhighlight()
        {
            this.IsHighlighted = false;
        }
    }
}
