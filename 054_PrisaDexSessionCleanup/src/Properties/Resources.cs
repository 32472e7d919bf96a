using System.IO;

namespace PrisaDex.SessionCleanup.Properties
{
	/// <summary>
	/// The files compiled into the program.
	/// </summary>
	internal static class Resources
	{
		/// <summary>
		/// The Task Scheduler definition of the cleanup task, with the placeholders %ENABLED%,
		/// %DAYS%, %CMD%, %ARGS%, %STARTTIME% and %TIMELIMIT% that the settings window fills.
		/// </summary>
		internal static string cleanup_task
		{
			get
			{
				using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("PrisaDex.SessionCleanup.Properties.cleanup_task.xml"))
				using (var reader = new StreamReader(stream))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
