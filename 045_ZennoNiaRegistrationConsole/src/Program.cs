/*
 * Reads a product category from key=value command-line arguments, initializes the registration
 * object for it, and prints its serial number and hardware ID on separate lines. Without a
 * category, usage text is printed instead. Exit code 1 means either value came back empty; 0 means
 * success.
 */
using System;
using System.Runtime.InteropServices;
using FrameWork.Versions.Base.CLR;

namespace ZennoNia.RegistrationConsole
{
    class Program
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr GetConsoleWindow();

        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        const int SW_HIDE = 0;
        const int SW_SHOW = 5;


        [STAThread]
        static void Main(string[] args)
        {
            string category = null;

            foreach (var arg in args)
            {
                string[] components = arg.Split('=');

                // Stopping one short of the end keeps components[i + 1] in range. For
                // "a=product_category=X" the match at i = 1 yields X, and a later match overwrites
                // an earlier one.
                for (int i = 0; i < components.Length - 1; i++)
                {
                    if (String.Equals("product_category", components[i], StringComparison.OrdinalIgnoreCase))
                    {
                        category = components[i + 1];
                    }
                }
            }

            // An argument like "product_category=" gives an empty value, which is handled the same
            // as no category.
            if (String.IsNullOrEmpty(category))
            {
                OutputArgsInfo();
                return;
            }

            Registration.InitRegistrationObject(Registration.ParseProductCategory(category));

            Registration registrationObject = Registration.GetRegistrationObject();

            string serialNumber = registrationObject.SerialNumber();
            string hardwareId = registrationObject.HardwareId();

            // Nothing is written on failure, so callers should only read the two output lines when
            // the exit code is 0.
            if (String.IsNullOrEmpty(serialNumber) || String.IsNullOrEmpty(hardwareId))
            {
                Environment.ExitCode = 1;
            }
            else
            {
                Environment.ExitCode = 0;

                Console.Out.WriteLine(serialNumber);
                Console.Out.WriteLine(hardwareId);
            }

            return;
        }

        private static void OutputArgsInfo()
        {
            Console.WriteLine("");
            Console.WriteLine("Usage: ");
            Console.WriteLine("DorroVio.exe product_category=3Play");
            Console.WriteLine("");
            Console.WriteLine("Product Categories:");
            Console.WriteLine("IxteZo, IxteZoUpgrade, 3Play, VSE, TalkShow, NdiConnect");
        }
    }
}
