using Application.TORRALIX.DiscoveryService.UI.Services;
using Xunit;

namespace Test.Discovery;

/// <summary>
/// A separate collection from FullTestDiscoveryAPI, so xUnit may run this test at the same time as
/// the full test.
/// </summary>
[Collection("Connection")]
public sealed class ConnectionTester
{
    [Fact]
    public void CreateConnectAndDisconnect()
    {
        // When the required windows version is not available we skip all tests,
        // this is because they will crash due to an unimplemented exception in that version.
        if (OperatingSystem.IsWindowsVersionAtLeast(10, 0, 17763, 0))
        {
            var listenerService = new ListenerService();
            var finderService = new FinderService();
            // Reuses the address from ListenerReceiverTester so both tests always target the same
            // server.
            var ipAddress = ListenerReceiverTester.DiscoveryServerIP;

            // Makes sure the service starts disconnected, so the Connect result below reflects a
            // fresh connection.
            if (listenerService.IsConnected) listenerService.Disconnect();

            // Check that the objects that should be created when creatin an instance of the listener service are in fact created
            Assert.NotNull(listenerService);

            // Try connecting as a listener to the Discovery Server and check that the connection succeeds
            var connectionSucceeded = listenerService.Connect(ipAddress);
            // Connect must report success before UpdateLists, otherwise IsConnected below says
            // nothing about this connection.
            Assert.True(connectionSucceeded);

            // Get all the connections to see if there are any listeners existing
            listenerService.UpdateLists(null, null);
            var connectionStatus = listenerService.IsConnected;
            Assert.True(connectionStatus);

            // Disconnect from the listener service on the server side
            listenerService.Disconnect();

            // Get all the connections to see if there are any listeners remaning
            listenerService.UpdateLists(null, null);

            // Check that we are no longer connected
            Assert.False(listenerService.IsConnected);

            // Check that the listener service now disconnected from the discovery server
            Assert.Empty(listenerService.Listeners);
        }
    }
}
