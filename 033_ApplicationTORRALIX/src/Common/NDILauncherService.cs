using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Application.TORRALIX.Common;

/// <summary>
/// Opens the tools launcher at a help page: it starts "NDI Launcher.exe", which sits in the tools
/// folder one level above each tool's own folder, with the page given to AddHelpLauncherService
/// followed by the caller's arguments.
/// </summary>
public sealed class NDILauncherService
{
    private const string _launcherFileName = "NDI Launcher.exe";

    public NDILauncherService(string helpPage)
    {
        HelpPage = helpPage;
    }

    public string HelpPage { get; }

    /// <summary>
    /// Where the tools launcher is looked for: the folder above the program's own folder.
    /// </summary>
    public static string LauncherPath
    {
        get
        {
            var toolsFolder = Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            return Path.Combine(toolsFolder ?? AppContext.BaseDirectory, _launcherFileName);
        }
    }

    /// <summary>
    /// Throws when the launcher cannot be started (for example when it is not installed).
    /// </summary>
    public Task LaunchAsync(string[] arguments)
    {
        var startInfo = new ProcessStartInfo(LauncherPath)
        {
            UseShellExecute = false
        };
        foreach (var argument in new[] { HelpPage }.Concat(arguments ?? []))
        {
            startInfo.ArgumentList.Add(argument);
        }
        return Task.Run(() => Process.Start(startInfo)?.Dispose());
    }
}
