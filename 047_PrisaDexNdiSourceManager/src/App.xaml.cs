/*
 * Reads the startup command line for a "-product" name and a "-hwnd" host window handle, keeping
 * the handle on the instance and the product name in a static field. It then merges a brushes
 * dictionary and the Onyx style dictionaries into the application resources. The merge order
 * matters, because a key defined again in a later dictionary overrides the earlier one.
 */
using System;
using System.Linq;
using System.Windows;

namespace PrisaDex.ndiSourceManager;

public partial class App : Application
{
    public App()
    {
        // HostHwnd stays zero unless OnStartup finds a "-hwnd" value that parses as an int.
        HostHwnd = IntPtr.Zero;
    }

    /// <summary>
    /// The field is static, so every App instance's ProductName reads the one value set in
    /// OnStartup. It is empty until then.
    /// </summary>
    private static string m_ProductName = "";
    public string ProductName => m_ProductName;

    public IntPtr HostHwnd { get; set; }

    //*************************************************************************************
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);

        // If no "-product" value is found, "unknown" is kept and later selects the final else
        // branch.
        var m_product = "unknown";
        var productIndex = -1;
        var hwndIndex = -1;

        // Each flag records the index of the argument after it, and a repeated flag keeps its last
        // position. For example, "-hwnd 1234 -product Verdi" gives hwndIndex 1 and productIndex 3.
        for (var i = 0; i < e.Args.Count(); i++)
        {
            if (string.Equals(e.Args[i], "-product", StringComparison.OrdinalIgnoreCase))
            {
                productIndex = i + 1;
            }
            else if (string.Equals(e.Args[i], "-hwnd", StringComparison.OrdinalIgnoreCase))
            {
                hwndIndex = i + 1;
            }
        }

        // The upper bound rejects a flag given as the final argument, since its index then equals
        // the count. The lower bound holds whenever the flag was seen, because the index is at
        // least 1.
        if (hwndIndex > 0 && hwndIndex < e.Args.Count())
        {
            // The value is parsed as a decimal 32-bit integer. Hex, empty or out-of-range text
            // leaves HostHwnd at zero.
            if (int.TryParse(e.Args[hwndIndex], out var hwndValue))
            {
                HostHwnd = new IntPtr(hwndValue);
            }
        }

        // 0. Setup Resources
        if (productIndex > 0 && productIndex < e.Args.Count())
            m_product = e.Args[productIndex];

        // The comparison ignores case, so "isocorder" selects this branch as well.
        if (string.Equals(m_product, "IsoCorder", StringComparison.OrdinalIgnoreCase))
        {
            Current.Resources.MergedDictionaries.Add(
                LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as
                    ResourceDictionary);
        }
        else if (string.Equals(m_product, "Vectar", StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(m_product, "Verdi", StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(m_product, "vPCR_SW", StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(m_product, "SELROTO_SDI_IO", StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(m_product, "SELROTO_2110_IO", StringComparison.OrdinalIgnoreCase))
        {
            Current.Resources.MergedDictionaries.Add(
                LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as
                    ResourceDictionary);
        }
        else
        {
            Current.Resources.MergedDictionaries.Add(
                LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as
                    ResourceDictionary);
        }

        // The name is stored as given, or as "unknown", so ProductName reports it even when it
        // matched no branch.
        m_ProductName = m_product;

        // General NDI Manager Resources
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        // These dictionaries are merged in order. A key defined again in a later dictionary
        // overrides the earlier one, so each IxteZo file follows its Shared counterpart.
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-IxteZo.xaml",
                UriKind.Relative)) as ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-IxteZo.xaml",
                UriKind.Relative)) as ResourceDictionary);
        // Tabs, Textboxes, ScrollBars, Sliders and Menus have no IxteZo follow-up here, so their
        // Shared keys stay in effect unless a later dictionary redefines them.
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/ScrollBars-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Sliders-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Menus-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Misc-Shared.xaml", UriKind.Relative)) as
                ResourceDictionary);
        // This dictionary is merged last, so its keys override every dictionary merged before it.
        Current.Resources.MergedDictionaries.Add(
            LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Misc-IxteZo.xaml", UriKind.Relative)) as
                ResourceDictionary);

    }

}
