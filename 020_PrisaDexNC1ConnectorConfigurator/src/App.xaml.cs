using System;
using System.Linq;
using System.Windows;

namespace PrisaDex.NC1ConnectorConfigurator
{
    /// <summary>
    /// Start of the configurator: "-12G" on the command line picks the 12G board layouts,
    /// otherwise the 3G board is configured. MainWindow ends the program with the exit code.
    /// </summary>
    public partial class App : Application
    {
        public bool Is12G { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Is12G = e.Args.Any(arg => string.Equals(arg, "-12G", StringComparison.OrdinalIgnoreCase));
            new MainWindow(this).Show();
        }
    }
}
