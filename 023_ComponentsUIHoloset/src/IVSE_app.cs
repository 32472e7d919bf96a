using System.Collections.Generic;
using System.Windows;

namespace Components.UI.Holoset
{
    /// <summary>
    /// What the holoset editor asks of the application that hosts it (046's VSE main window).
    /// </summary>
    public interface IVSE_app
    {
        /// <summary>
        /// Builds the effect installer for a compiled live set.
        /// </summary>
        void CreateEffectInstaller(string srcEffect);

        void AddMRUproject(string project);

        List<string> GetRecentProjects();

        /// <summary>
        /// Asks where the installer goes; null or empty when the user cancels.
        /// </summary>
        string OpenInstallDialog(string projectName);

        void SetOverlays(bool actionSafe, bool titleSafe, bool centerCross);

        void OnOpenClick(object sender, RoutedEventArgs e);

        void OnOpenHelp(object sender, RoutedEventArgs e);

        void OnAboutBoxOpen(object sender, RoutedEventArgs e);

        void OnUpdateClicked(object sender, RoutedEventArgs e);

        void OnCloseClick(object sender, RoutedEventArgs e);
    }
}
