using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// The program's start.
	/// - No arguments: the settings window, where the scheduled cleanup is set up.
	/// - "--get-enabled" and "--set-enabled=True|False": the control panel asks for or sets whether
	///   the scheduled task is enabled; the answer is printed as "enabled=True|False", or as
	///   "error=invalid_setup" when the settings lack a weekday or a valid export folder.
	/// - "--session-age=N --export-clips=named|all --timeout=M --dest=path", the command line of
	///   the scheduled task: cleans the sessions older than N days, exporting their clips to the
	///   folder, and stops after M minutes.
	/// </summary>
	public class App : System.Windows.Application
	{
		[STAThread]
		public static int Main(string[] args)
		{
			// Each argument is "--name=value" or a bare "--name".
			var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string arg in args)
			{
				int split = arg.IndexOf('=');
				options[split < 0 ? arg : arg.Substring(0, split)] = split < 0 ? "" : arg.Substring(split + 1);
			}

			var app = new App();

			if (options.ContainsKey("--get-enabled"))
			{
				Console.WriteLine($"enabled={new SettingsWindow().GetEnabledState()}");
				return 0;
			}

			if (options.TryGetValue("--set-enabled", out string enable))
			{
				bool? state = new SettingsWindow().SetEnabledState(string.Equals(enable, "True", StringComparison.OrdinalIgnoreCase));
				Console.WriteLine(state.HasValue ? $"enabled={state.Value}" : "error=invalid_setup");
				return 0;
			}

			if (options.TryGetValue("--session-age", out string age))
			{
				string clips;
				string destination;
				var progress = new ProgressWindow(int.TryParse(age, out int days) ? days : -1,
					options.TryGetValue("--export-clips", out clips) && clips == "named",
					options.TryGetValue("--dest", out destination) ? destination.Trim('"') : "");

				// Another cleanup is running, or there is nothing to clean: the window is never shown.
				if (!progress.IsSafeToClean || !progress.StartCleanup())
				{
					progress.FinishCleanup();
					return 0;
				}

				// At the time limit the window is closed, which cancels the cleanup; the window
				// ends the program once the cleanup has wound down.
				if (options.TryGetValue("--timeout", out string timeout) && int.TryParse(timeout, out int minutes) && minutes > 0)
				{
					var limit = new DispatcherTimer { Interval = TimeSpan.FromMinutes(minutes) };
					limit.Tick += (sender, e) =>
					{
						limit.Stop();
						progress.Close();
					};
					limit.Start();
				}
				return app.Run(progress);
			}

			return app.Run(new SettingsWindow());
		}
	}
}
