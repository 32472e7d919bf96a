/*
 * Starts the replay application. The constructor seeds the output and stamp-preset counts as
 * strings in Properties, and the startup handler parses them into fields before opening the main
 * window. Shutdown is held to explicit calls until that window exists, then switched to end when
 * it closes. VersionID joins a stored version string with a six-digit stamp derived from the
 * assembly's build and revision numbers.
 */
using System;
using System.Windows;


namespace NDI_Telestrator.Replay
{
    public partial class App : Application 
    {
        protected Window _window;

        protected int _no_outputs;
        protected int _no_stamp_presets;
        protected bool _isRegistered;

        public Window Window => _window;
        public bool IsRegistered => _isRegistered;

        public int NumOutputs => _no_outputs;
        public int NumStampPresets => _no_stamp_presets;

        public String VersionID => (Properties["version_id"] as string) + "-" + GetBuildDate();

        public App()
        {
            // The window holds two outputs (A and B) and sixteen stamp preset slots.
            Properties["Num_Outputs"] = "2";
            Properties["Num_StampPresets"] = "16";
        }

        // Event Triggers
        void ApplicationStart(Object sender, StartupEventArgs e)
        {
            // disable WPF's automatic window management because we're doing it manually
            Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // get the config
            String noOutputs = Properties["Num_Outputs"] as string;
            // Convert.ToInt32 gives 0 for a null string and throws for text that is not a number.
            _no_outputs = Convert.ToInt32(noOutputs);

            String stamps = Properties["Num_StampPresets"] as string;
            _no_stamp_presets = Convert.ToInt32(stamps); 

            OpenWindow();
        }

        private void OpenWindow()
        {
            // Guard so repeated calls never create a second window.
            if(_window != null)
                return;

            _isRegistered = true;

            _window = new MainWindow(this);
            // Only now that a main window exists is closing it allowed to end the application.
            Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
            Current.MainWindow = _window;

            _window.Show();
        }

        private static string GetBuildDate()
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // Build counts days from the start of 2000 and Revision counts two-second steps, so a
            // large Revision can push the date into the next day.
            DateTime buildDate = new DateTime(2000, 1, 1).AddDays(version.Build).AddSeconds(version.Revision * 2);
            string displayableVersion =  buildDate.Year.ToString();
            // Keeps the last two digits of the year and appends the zero-padded month and day,
            // giving six digits.
            return displayableVersion.Substring(displayableVersion.Length - 2) + $"{buildDate.Month:d2}{buildDate.Day:d2}";
        }
    }
}
