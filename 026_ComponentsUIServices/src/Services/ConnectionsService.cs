/*
 * Holds the sources, source categories, hardware ports and source-to-port connection object given
 * to the constructor and exposes them through IConnectionsService. The setters are private, so
 * only the constructor assigns them.
 */
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;

namespace Components.UI.Services.Services
{
	public class ConnectionsService : IConnectionsService
	{
		public ConnectionsService(
			ISource[] sources,
			ISourceCategory[] categories,
			IHardwarePort[] ports,
			ISourceToPortConnection connections)
		{
			Sources = sources;
			SourceCategories = categories;
			HardwarePorts = ports;
			Connections = connections;
		}

		#region IConnectionsService

		public ISource[] Sources { get; private set; }

		public ISourceCategory[] SourceCategories { get; private set; }

		public IHardwarePort[] HardwarePorts { get; private set; }

		public ISourceToPortConnection Connections { get; private set; }

		#endregion IConnectionsService
	}
}
