// Stand-in for Components.UI.Controls' EditableLabel: the product's shared WPF controls are not here.
using System.Windows;
using System.Windows.Controls;

namespace Components.UI.Controls
{
    /// <summary>
    /// A text that the user can rename in place: BeginLabelEdit opens the edit, EndLabelEdit
    /// closes it; TextChanged is raised whenever Text changes.
    /// </summary>
    public class EditableLabel : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(EditableLabel), new PropertyMetadata(string.Empty, OnTextChanged));

        public event DependencyPropertyChangedEventHandler TextChanged;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsEditing { get; private set; }

        public void BeginLabelEdit()
        {
            IsEditing = true;
        }

        public void EndLabelEdit()
        {
            IsEditing = false;
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var label = (EditableLabel)d;
            label.TextChanged?.Invoke(label, e);
        }
    }
}
