// Components.UI.Controls' EditableLabel, the product's own control, written from its callers.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Components.UI.Controls
{
    /// <summary>
    /// A text that the user can rename in place: BeginLabelEdit shows an edit box (PART_TextBox) over
    /// the label (PART_Label), EndLabelEdit takes the typed text as Text and shows the label again;
    /// Enter ends the edit, Escape ends it without taking the text. TextChanged is raised whenever
    /// Text changes.
    /// </summary>
    public class EditableLabel : Control
    {
        static EditableLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableLabel), new FrameworkPropertyMetadata(typeof(EditableLabel)));
        }

        private TextBox m_TextBox;
        private FrameworkElement m_Label;

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(EditableLabel), new PropertyMetadata(string.Empty, OnTextChanged));

        public event DependencyPropertyChangedEventHandler TextChanged;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditing { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_Label = GetTemplateChild("PART_Label") as FrameworkElement;
            m_TextBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (m_TextBox != null)
            {
                m_TextBox.PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Enter || e.Key == Key.Return)
                    {
                        EndLabelEdit();
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Escape)
                    {
                        m_TextBox.Text = Text;
                        EndLabelEdit();
                        e.Handled = true;
                    }
                };
            }
        }

        public void BeginLabelEdit()
        {
            IsEditing = true;
            ApplyTemplate();
            if (m_TextBox == null)
                return;
            m_TextBox.Text = Text;
            m_TextBox.Visibility = Visibility.Visible;
            if (m_Label != null)
                m_Label.Visibility = Visibility.Hidden;
            m_TextBox.Focus();
            m_TextBox.SelectAll();
        }

        public void EndLabelEdit()
        {
            if (!IsEditing)
                return;
            IsEditing = false;
            if (m_TextBox == null)
                return;
            m_TextBox.Visibility = Visibility.Collapsed;
            if (m_Label != null)
                m_Label.Visibility = Visibility.Visible;
            SetCurrentValue(TextProperty, m_TextBox.Text);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var label = (EditableLabel)d;
            label.TextChanged?.Invoke(label, e);
        }
    }
}
