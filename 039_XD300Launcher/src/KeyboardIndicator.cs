using System.Windows;
using System.Windows.Controls;
using Framework.UI.Admin;

namespace XD300_Launcher
{
    /// <summary>
    /// The marker beside a row of a keyboard-driven menu (a name box, a start button, a check
    /// box): shown while the row has the keyboard selection. Whether the row is offered at all is
    /// its Visibility, which the selection leaves alone.
    /// </summary>
    public class KeyboardIndicator : Border, IKeyboardSelectable
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(KeyboardIndicator),
            new PropertyMetadata(false, (d, e) => ((KeyboardIndicator)d).Opacity = (bool)e.NewValue ? 1.0 : 0.0));

        public KeyboardIndicator()
        {
            Opacity = 0.0;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>A single row: the group that holds it moves the selection.</summary>
        public bool SelectNext()
        {
            return false;
        }

        public bool SelectPrevious()
        {
            return false;
        }

        public bool SelectFirst()
        {
            IsSelected = true;
            return true;
        }

        public bool SelectLast()
        {
            IsSelected = true;
            return true;
        }

        public bool HandlesHorizontalKeyboard
        {
            get { return false; }
        }
    }
}
