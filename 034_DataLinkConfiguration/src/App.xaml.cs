using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace DataLinkConfiguration;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
    /// <summary>
    /// Handler hookup runs first so exceptions raised while loading the resource dictionaries below
    /// are also logged instead of ending the process.
    /// </summary>
    protected override void OnStartup(StartupEventArgs e)
    {
        // We do not want to leak any unhandled exceptions, so
        // put a convenient catch-all in place.
        Current.DispatcherUnhandledException += AppDispatcherUnhandledException;

        base.OnStartup(e);

        // Parse our command line arguments that should be less than a handfull.
        var product = "unknown";
        // Stays -1 when no "-product" flag is given, so the bounds check below keeps the default
        // product name.
        var index   = -1;
        // When the flag appears more than once, the last occurrence wins because index is
        // overwritten on each match.
        for (int i = 0;i < e.Args.Count();i++)
        {
            if(string.Equals(e.Args[i], "-product", StringComparison.OrdinalIgnoreCase))
            {
                // Points at the token after the flag. If the flag is the last argument, this index
                // is out of range and the check below rejects it.
                index = i + 1;
            }
        }

        // For example, args "-product Verdi" give index 1, which is within a count of 2, so
        // product becomes "Verdi".
        if(index > 0 && index < e.Args.Count())
        {
            product = e.Args[index];
        }

        // Choose the color palette based upon the product.
        if(string.Equals(product, "Vectar", StringComparison.OrdinalIgnoreCase)  ||
            string.Equals(product, "Verdi", StringComparison.OrdinalIgnoreCase)  ||
            string.Equals(product, "vPCR_SW", StringComparison.OrdinalIgnoreCase) )
        {
            // Palette dictionaries are merged before the Onyx style dictionaries so those styles
            // can resolve the brushes they reference.
            Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)));
        }
        else
        {
            Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)));
        }

        // Load our IxteZo look and feel. This will be a cut and past of the style
        // assets from the main application, so a bit of a duplicate.
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml", UriKind.Relative)));
        // Merge order matters: a later dictionary's key shadows an earlier one, so each IxteZo
        // file follows its Shared counterpart to override it.
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-IxteZo.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-IxteZo.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/AnalogSwitcherButtons-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/AudioMixers-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Ddrs-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/ScrollBars-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Sliders-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Menus-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Misc-Shared.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Misc-IxteZo.xaml", UriKind.Relative)));
        Current.Resources.MergedDictionaries.Add((ResourceDictionary)LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/TimeCode-Shared.xaml", UriKind.Relative)));
    }

    /// <summary>
    /// Marking the exception handled keeps the window running after any UI-thread exception. The
    /// failure is only visible in the event log.
    /// </summary>
    private void AppDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        LogError(e.Exception.ToString());
        e.Handled = true;
    }

    /// <summary>
    /// Writes the error under the "DLink" event source in the Application log.
    /// </summary>
    protected void LogError(string error)
    {
        string source = "DLink";
        string log    = "Application";

        // Checking and creating an event source needs elevated rights on first use. If that is
        // not possible, the error is written to trace output instead.
        try
        {
            if (!EventLog.SourceExists(source))
            {
                EventLog.CreateEventSource(source, log);
            }

            EventLog.WriteEntry(source, error);
            // Each error produces two entries: one with default type and id, and one Warning with
            // event id 234.
            EventLog.WriteEntry(source, error, EventLogEntryType.Warning, 234);
        }
        catch (Exception)
        {
            Trace.TraceError(error);
        }
    }
}
