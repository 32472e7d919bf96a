/*
 * Describes one candidate executable of a desktop app: its folder, file name, process name, launch
 * arguments, and validity and preference flags.
 */
namespace Application.ZalroZa
{
	public class AppDesktopExecutable 
	{
		public string ProcessName {  get; set; }
		public string AppDesktopPath {  get; set; }
		public string AppExecutable {  get; set; }
		public string ExecutableArguments { get; set; } = string.Empty;
		public bool IsAppDesktopPathValid {  get; set; }
		public bool PreferredExecutable { get; set; }
	}
}
