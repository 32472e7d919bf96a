/*
 * Sets the process DPI awareness, then passes the raw command-line arguments to the launcher on an
 * STA thread. On Creators Update or later it tries a per-monitor-aware setting from an assembly
 * loaded at run time, and falls back to the standard setting on a false result or any exception.
 * Older systems use the standard setting directly. The executable path is then cut from the raw
 * command line, and the rest goes to Launch as one string.
 */
using ApplicationLauncherLibrary;
using Framework.UI.UnifiedDisplayManager;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Application.Launcher.BootStrap
{
    class Program
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr GetCommandLine();

        private static void App()
        {
            if (DisplayManager.IsCreatorsUpdateOrLater() == true)
            {
                try
                {
                    // The assembly, type and method are all looked up by name, so a missing file,
                    // type or method throws and lands in the catch below.
                    Assembly UtilitiesAssembly = Assembly.LoadFrom($"FrameWork.Win10Utilities.CLR.x64.dll");
                    AppDomain.CurrentDomain.Load(UtilitiesAssembly.GetName());

                    Type DpiUtilType = UtilitiesAssembly.GetType($"FrameWork.Win10Utilities.DpiUtil");
                    MethodInfo DPIMethod = DpiUtilType.GetMethod($"_SET_DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2", BindingFlags.Public | BindingFlags.Static);

                    // The static method is invoked with no instance and no arguments, and its
                    // boxed result is cast to bool.
                    bool IsAppSuccessInDPIAwarenessFlagSetting = (bool)DPIMethod.Invoke(null, null);

                    if (IsAppSuccessInDPIAwarenessFlagSetting == false)
                    {
                        FrameWork.Win32Utilities.DpiUtil._SET_DPI_AWARENESS_STD();
                    }
                }
                catch
                {
                    FrameWork.Win32Utilities.DpiUtil._SET_DPI_AWARENESS_STD();
                }
            }
            else
            {
                FrameWork.Win32Utilities.DpiUtil._SET_DPI_AWARENESS_STD();
            }
        }

        private static void StaStart()
        {
            // App runs first so that the DPI awareness is set before the launcher is constructed.
            App();

            ApplicationLauncherClass SdiClass = new ApplicationLauncherClass();

            // GetCommandLine returns the raw string with the executable path and its original
            // quoting, unlike args.
            string CommandLineString = Marshal.PtrToStringAuto(GetCommandLine());

            if (CommandLineString.StartsWith("\"") == true)
            {
                // Quoted executable path: the arguments start two characters past the closing
                // quote and its following space. Example: "\"C:\\a b\\x.exe\" -f y" has its
                // quote-space at index 13, so the arguments start at index 15 and are "-f y". With
                // no quote-space, the whole string is passed on.
                int index = CommandLineString.IndexOf("\" ", 1);

                if (index > 1 && index < CommandLineString.Length + 2)
                {
                    CommandLineString = CommandLineString.Substring(index + 2, CommandLineString.Length - (index + 2));
                }
            }
            else
            {
                // Unquoted path: the arguments start after the first space. Example: "x.exe -f y"
                // has its space at index 5, which gives "-f y". With no space, or a space at index
                // 0 or 1, the string stays whole.
                int index = CommandLineString.IndexOf(" ");

                if (index > 1 && index < CommandLineString.Length + 1)
                {
                    CommandLineString = CommandLineString.Substring(index + 1, CommandLineString.Length - (index + 1));
                }
            }

            SdiClass.Launch(CommandLineString);
        }

        static void Main(string[] args)
        {
            // Main returns right after starting the thread. A new thread is a foreground thread by
            // default, so the process stays alive until StaStart finishes.
            Thread Th = new Thread(() => { StaStart(); });

            Th.SetApartmentState(ApartmentState.STA);
            Th.Start();
        }
    }
}
