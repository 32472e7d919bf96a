using System;
using System.Runtime.InteropServices;
using Application.TORRALIX.DiscoveryService.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.ViewModels;
using Xunit;

namespace Program.Tests.ApplicationTORRALIX
{
    // A receiver as the receiver listener reports it: its name gives the machine it is grouped
    // under, and only a receiver that accepts the connect command can be routed.
    public class ReceiverViewModelTests
    {
        private static ReceiverViewModel Receiver(string name, params NDIlibAdvanced.NDIlib_receiver_command_e[] commands)
        {
            var strings = new[] { "uuid-7", name, "input-1", "Input 1", "10.0.0.7" };
            var pointers = Array.ConvertAll(strings, Marshal.StringToCoTaskMemUTF8);
            var commandArray = Marshal.AllocCoTaskMem(Math.Max(1, commands.Length) * sizeof(int));
            try
            {
                for (var i = 0; i < commands.Length; i++)
                {
                    Marshal.WriteInt32(commandArray, i * sizeof(int), (int)commands[i]);
                }
                return new ReceiverViewModel(new NDIlibAdvanced.NDIlib_receiver_t
                {
                    p_uuid = pointers[0],
                    p_name = pointers[1],
                    p_input_uuid = pointers[2],
                    p_input_name = pointers[3],
                    p_address = pointers[4],
                    p_commands = commandArray,
                    num_commands = (uint)commands.Length
                });
            }
            finally
            {
                Array.ForEach(pointers, Marshal.FreeCoTaskMem);
                Marshal.FreeCoTaskMem(commandArray);
            }
        }

        [Fact]
        public void OnlyAReceiverThatAcceptsConnectCanBeRouted()
        {
            var routable = Receiver("STUDIO (Monitor 2)", NDIlibAdvanced.NDIlib_receiver_command_e.NDIlib_receiver_command_connect);
            routable.IsLocked = true;
            routable.BuildTooltip();
            Assert.Equal("STUDIO ", routable.MachineName);
            Assert.Equal("Monitor 2", routable.ReceiverName);
            Assert.True(routable.IsAbleToConnect);
            Assert.Equal("This Discovery option is locked at right.", routable.ToolTip);

            // A name without a machine part is the receiver's own.
            var closed = Receiver("Monitor 3");
            closed.BuildTooltip();
            Assert.Equal("", closed.MachineName);
            Assert.Equal("Monitor 3", closed.ReceiverName);
            Assert.False(closed.IsAbleToConnect);
            Assert.Equal("Remote control is disabled on the receiver.", closed.ToolTip);
        }
    }
}
