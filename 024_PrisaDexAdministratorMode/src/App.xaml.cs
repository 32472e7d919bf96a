using System;
using System.Windows;
using FrameWork.Win32Utilities;

namespace PrisaDex.AdministratorMode
{
    /// <summary>
    /// The administrator mode program: it opens AdminWindow (App.xaml's StartupUri).
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Writes an exception that the window caught to the debug output.
        /// </summary>
        public void DumpException(Exception ex)
        {
            Utilities.FrameworkDebugOutput(ex.ToString(), "AdminMode");
        }
    }
}
