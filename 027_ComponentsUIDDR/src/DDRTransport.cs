using System.Windows;
using System.Windows.Controls;

namespace Components.UI.DDR
{
    /// <summary>
    /// The DDR view's transport deck (back, play, stop, forward). The deck's buttons run the
    /// DDR's transport handlers; ShortcutsPrefix names the DDR whose shortcuts they stand for.
    /// </summary>
    public class DDRTransport : StackPanel
    {
        public static readonly DependencyProperty ShortcutsPrefixProperty =
            DependencyProperty.Register("ShortcutsPrefix", typeof(string), typeof(DDRTransport), new PropertyMetadata(null));

        public string ShortcutsPrefix
        {
            get { return (string)GetValue(ShortcutsPrefixProperty); }
            set { SetValue(ShortcutsPrefixProperty, value); }
        }
    }
}
