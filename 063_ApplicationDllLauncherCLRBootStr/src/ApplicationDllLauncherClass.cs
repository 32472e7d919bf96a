using System.Reflection;

namespace ApplicationDllLauncherLibrary;

/// <summary>
/// Hosts one module: the command line is the module assembly's path (quoted when it holds spaces)
/// followed by the module's parameter string, the &lt;parameters&gt; XML of its launcher entry. The
/// whole command line of the program, its own path first (as Main passes it in Debug), is taken too.
/// </summary>
public class ApplicationDllLauncherClass
{
    /// <summary>
    /// Loads the module assembly and calls its public static zennonia_launch(string) with the
    /// parameters. The call blocks for as long as the module runs. A missing file throws
    /// FileNotFoundException, an assembly without zennonia_launch MissingMethodException.
    /// </summary>
    public void Launch(string commandLine)
    {
        (string path, string param) = SplitFirst(commandLine);

        if (string.Equals(System.IO.Path.GetFileNameWithoutExtension(path), System.IO.Path.GetFileNameWithoutExtension(Environment.ProcessPath), StringComparison.OrdinalIgnoreCase))
        {
            (path, param) = SplitFirst(param);
        }

        Assembly module = Assembly.LoadFrom(path);

        MethodInfo launch = module.GetExportedTypes()
            .Select(type => type.GetMethod("zennonia_launch", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null))
            .FirstOrDefault(method => method != null)
            ?? throw new MissingMethodException($"{path} has no public static zennonia_launch(string).");

        launch.Invoke(null, new object[] { param });
    }

    /// <summary>
    /// The first token of the command line (quoted or ending at the first space) and the rest.
    /// </summary>
    private static (string, string) SplitFirst(string commandLine)
    {
        string path;
        string param;

        if (commandLine.StartsWith("\""))
        {
            int endQuote = commandLine.IndexOf('"', 1);
            path = commandLine[1..endQuote];
            param = commandLine[(endQuote + 1)..].TrimStart();
        }
        else
        {
            int firstSpace = commandLine.IndexOf(' ');
            path = firstSpace < 0 ? commandLine : commandLine[..firstSpace];
            param = firstSpace < 0 ? string.Empty : commandLine[(firstSpace + 1)..];
        }

        return (path, param);
    }
}
