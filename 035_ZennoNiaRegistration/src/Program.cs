/*
 * Starts a WPF application that reads a product category from the command line and passes it to
 * ProgramWindow, which does the registration work. Main first loads the shared style dictionaries
 * into the application resources, so they exist before any window is built. It then scans the
 * arguments for a product_category=value pair. If none is found, it prints usage text and returns
 * without showing a window. Otherwise Registration.ParseProductCategory turns the string into a
 * ProductCategory, and app.Run blocks until the window shuts the application down.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using FrameWork.Versions.Base.CLR;
using Framework.UI.Admin;
using Application = System.Windows.Application;

// SW_SHOW, which displays the window
// in its current size and position

namespace ZennoNia.Registration;

internal class Program
{
    const int SW_HIDE = 0;
    const int SW_SHOW = 5;

    /// <summary>
    /// Native entry point that returns the handle of the console window attached to this process.
    /// </summary>
    [DllImport("kernel32.dll")]
    static extern IntPtr GetConsoleWindow();

    /// <summary>
    /// Native call that changes a window's show state, using codes such as SW_HIDE and SW_SHOW
    /// above.
    /// </summary>
    [DllImport("user32.dll")]
    static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    /// <summary>
    /// WPF requires the thread that creates the Application and its windows to be a single-threaded
    /// apartment.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        var handle = GetConsoleWindow();
        
        // Only one Application may exist per AppDomain, and the dictionaries below attach to its
        // Resources, so it is created first.
        var app = new Application();

        // Each entry is a relative pack URI into the Components.UI.Styles assembly. When keys
        // collide, dictionaries added later win over earlier ones, so each 3play file, added after
        // its Shared counterpart, overrides matching keys.
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Neo/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Defaults-3play.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Buttons-3play.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Tabs-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/Textboxes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;Component/Onyx/AnalogSwitcherButtons-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/AudioMixers-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/Ddrs-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/ScrollBars-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/Sliders-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/Menus-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/Misc-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/Misc-3play.xaml", UriKind.Relative)) as ResourceDictionary);
        app.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri("/Components.UI.Styles;component/Onyx/TimeCode-Shared.xaml", UriKind.Relative)) as ResourceDictionary);

        // Stays empty unless a matching argument is seen, and empty means the usage text is shown.
        string _productCategory = "";

        //process args
        foreach (string arg in args)
        {
            // Splitting happens on every '=', so only the text between the first and second '=' is
            // used as the value; for example "product_category=3Play=x" yields "3Play".
            string[] parts = arg.Split('=');
            if (parts.Count() > 1)
            {
                // The key is matched ignoring case, so PRODUCT_CATEGORY=VSE also works; if the key
                // appears more than once, the last one wins.
                if (string.Equals("product_category", parts[0], StringComparison.OrdinalIgnoreCase))
                {
                    _productCategory = parts[1];
                }
            }
        }

        // An argument such as "product_category=" yields an empty value and also ends up here.
        if (string.IsNullOrEmpty(_productCategory))
        {
            OutputArgsInfo();
            return;
        }

        // The window gets the parsed category, and Run shows it and returns only after the window
        // calls Shutdown.
        var mainWindow = new ProgramWindow(FrameWork.Versions.Base.CLR.Registration.ParseProductCategory(_productCategory));
        app.Run(mainWindow);
    }

    /// <summary>
    /// Prints usage text to the console, listing the category strings this program documents.
    /// </summary>
    private static void OutputArgsInfo()
    {
        Console.WriteLine("Usage: ");
        Console.WriteLine("Register.exe product_category=3Play");
        Console.WriteLine("");
        Console.WriteLine("Product Categories:");
        Console.WriteLine("IxteZo, IxteZoUpgrade, 3Play, VSE, TalkShow, NdiConnect");
    }

}
