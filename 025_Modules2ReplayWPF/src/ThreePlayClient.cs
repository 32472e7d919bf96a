/*
 * Holds a client name and a failure counter that starts at zero.
 */
namespace Modules2.Replay.WPF
{
	public class ThreePlayClient
	{
		public string Name { get; set; }

		public int NumFailures { get; set; }

		public ThreePlayClient(string name)
		{
			Name = name;
			NumFailures = 0;
		}
	}
}
