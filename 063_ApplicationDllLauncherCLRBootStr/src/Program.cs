using System.Runtime.InteropServices;

namespace Application.DllLauncher.CLR.BootStrap;

using ApplicationDllLauncherLibrary;

internal class Program
{
    [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr GetCommandLine();

    private static void Main()
    {
        var launcher = new ApplicationDllLauncherClass();

        var commandLine = Marshal.PtrToStringAuto(GetCommandLine());

#if !DEBUG

        const string withQuotation = "\"";

        if (commandLine.StartsWith(withQuotation))
        {
            var endQuoteIndex = commandLine.IndexOf($"{withQuotation} ", 1);

            if (endQuoteIndex is > 1 && endQuoteIndex < commandLine.Length + 2)
            {
                commandLine = commandLine[(endQuoteIndex + 2)..];
            }
        }
        else
        {
            var firstSpace = commandLine.IndexOf(" ");

            if (firstSpace is > 1 && firstSpace < commandLine.Length + 1)
            {
                commandLine = commandLine[(firstSpace + 1)..];
            }
        }

#endif

        launcher.Launch(commandLine);
    }
}
