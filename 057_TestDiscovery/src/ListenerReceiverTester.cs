#pragma warning disable CA1416

using Application.TORRALIX.DiscoveryService.UI.Services;
using Xunit;

namespace Test.Discovery;

/// <summary>
/// Tests in one xUnit collection run one after another, while separate collections such as
/// "Connection" may run in parallel against the same discovery server.
/// </summary>
[Collection("FullTestDiscoveryAPI")]
public sealed class ListenerReceiverTester
{
    /// <summary>
    /// ConnectionTester reads this field too, so changing it moves both test classes to another
    /// discovery server.
    /// </summary>
    public static string DiscoveryServerIP = "127.0.0.1";
    [Fact]
    public void FullTest()
    {
        // When the required windows version is not available we skip all tests,
        // this is because they will crash due to an unimplemented exception in that version.
        if (OperatingSystem.IsWindowsVersionAtLeast(10, 0, 17763, 0))
        {
            // Both services are created before any version check inside them can matter, since the
            // whole body is already guarded by the Windows build test.
            var listenerService = new ListenerService();
            var finderService = new FinderService();

            // Check that the objects that should be created when creatin an instance of the listener service are in fact created
            Assert.NotNull(listenerService);

            // Try connecting as a listener to the Discovery Server and check that the connection succeeds
            var connectionSucceeded = listenerService.Connect(DiscoveryServerIP);
            Assert.True(connectionSucceeded);

            // Get all the connections to see if there are any listeners existing
            listenerService.UpdateLists(null, null);
            var connectionStatus = listenerService.IsConnected;
            Assert.True(connectionStatus);

            // Get the finder service connect so one can list all existing NDI sources
            finderService.Connect(DiscoveryServerIP, true);
            // UpdateSourceList is called directly with null arguments, which suggests an
            // event-handler signature; the list only fills after this call.
            finderService.UpdateSourceList(null, null);

            // Fails when the discovery server lists no sources, so a live source must be running
            // for this check to pass.
            Assert.NotEmpty(finderService.Sources);

            // Get an NDI source
            var source = finderService.Sources.FirstOrDefault();
            
            Assert.NotNull(source);
            
            // Check that there are any listeners, there should be one since we just added one.
            Assert.NotEmpty(listenerService.Listeners);

            // Get the first listener and the first receiver connected to it,
            // which is available as it was created by default in the listener service
            var listenerViewModel = listenerService.Listeners.FirstOrDefault();
            // Relies on the listener service creating a default receiver on each listener; without
            // one, receiver is null and the assertion below fails.
            var receiver = listenerViewModel?.Receivers.FirstOrDefault();

            Assert.NotNull(receiver);

            // FullName is the key passed to ConnectReceiverToSource, so a null name would stop the
            // routing step.
            Assert.NotNull(source.FullName);

            // Connect the receiver to the NDI source
            listenerService.ConnectReceiverToSource(source.FullName, receiver);

            // Update the listener service to see if the connection has changed
            listenerService.UpdateLists(null, null);

            // Check that the receiver is connected and has an active audio or video signal
            Assert.True(receiver.SourceInformation.IsConnected);
            // Either stream counts, so a source sending only audio or only video still passes.
            var hasAudioOrVideo = receiver.SourceInformation.AudioPresent ||
                                  receiver.SourceInformation.VideoPresent;
            Assert.True(hasAudioOrVideo);
            // Disconnect from the listener service on the server side
            listenerService.Disconnect();

            // Update to server to see that the listener has been removed
            listenerService.UpdateLists(null, null);
            
            // Check that we are no longer connected
            Assert.False(listenerService.IsConnected);
            
            // Check that the listener service doesn't contain any listeners
            Assert.Empty(listenerService.Listeners);
        }
    }
}
