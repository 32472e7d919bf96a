/*
 * Reads the product name that follows a "-product" command-line argument and then merges the
 * shared brush resource dictionary into the application resources before any window uses them. If
 * no usable argument is given, the product stays "unknown".
 */
using System.Linq;
using System.Windows;

namespace Application.MidiConfiguration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs args)
        {
            base.OnStartup(args);
            string product = "unknown";
            // Only the last "-product" match counts, because each match overwrites skipArg; for
            // args {"-product", "Verdi"} it becomes 1.
            int skipArg = -1;
            for(int c = 0; c < args.Args.Count(); c++) {
                if (string.Equals(args.Args[c], "-product", System.StringComparison.OrdinalIgnoreCase)) {
                    skipArg = c + 1;
                }
            }
            // The upper bound check covers "-product" given as the final argument, which leaves no
            // value after it.
            if (skipArg > 0 && skipArg < args.Args.Count()) {
                product = args.Args[skipArg];
            }
            if (string.Equals(product, "Vectar", System.StringComparison.OrdinalIgnoreCase) || string.Equals(product, "Verdi", System.StringComparison.OrdinalIgnoreCase) || string.Equals(product, "vPCR_SW", System.StringComparison.OrdinalIgnoreCase))
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new System.Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", System.UriKind.Relative)) as ResourceDictionary);
            }
            else
            {
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(System.Windows.Application.LoadComponent(new System.Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", System.UriKind.Relative)) as ResourceDictionary);
            }
        }
    }
}
