/*
 * WPF view model whose only state is a Title dependency property that can be bound, defaulting to
 * an empty string.
 */
using System.Windows;

namespace Modules.UI
{
    public class PTZConfigViewModel : DependencyObject
    {
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(PTZConfigViewModel), new UIPropertyMetadata(string.Empty));
    }
}
