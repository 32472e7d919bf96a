/*
 * Builds a view model for one receiver from a native NDIlib_receiver_t record. It copies the
 * record's UTF-8 strings and command list into managed properties and splits the full name into
 * machine and receiver parts. The constructor does not set IsAbleToConnect or ToolTip;
 * BuildTooltip must be called separately to derive them from the commands and IsLocked.
 */
using System.Collections.ObjectModel;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.Models;
using static Application.TORRALIX.DiscoveryService.PInvoke.NDIlibAdvanced;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using System.Runtime.InteropServices;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

public class ReceiverViewModel : BaseViewModel
{
    public unsafe ReceiverViewModel(NDIlib_receiver_t receiver)
    {
        IsAvailable = true;
        SourceInformation = new SourceInformation();
        AvailableCommands = [];
        // Each pointer is read as a null-terminated UTF-8 string, and a zero pointer yields null.
        InputName = Marshal.PtrToStringUTF8(receiver.p_input_name);
        InputId = Marshal.PtrToStringUTF8(receiver.p_input_uuid);
        ReceiverAddress = Marshal.PtrToStringUTF8(receiver.p_address);
        FullName = Marshal.PtrToStringUTF8(receiver.p_name);
        ReceiverId = Marshal.PtrToStringUTF8(receiver.p_uuid);
        ReceiverEventsSubscribed = receiver.events_subscribed;
        // The native command array is viewed in place and copied into AvailableCommands, so the
        // collection no longer depends on the native memory. num_commands must match the length of
        // the array at p_commands.
        var commands = new Span<NDIlib_receiver_command_e>((void*) receiver.p_commands, (int) receiver.num_commands);
        for(var index = 0; index < commands.Length; index++)
        {
            var command = commands[index];
            AvailableCommands.Add(command);
        }
        Parse();
    }

    public void BuildTooltip()
    {
        // Connecting is allowed only when the connect command is among the receiver's commands.
        // IsLocked affects only the tooltip text, not IsAbleToConnect.
        if(!AvailableCommands!.Contains(NDIlib_receiver_command_e.NDIlib_receiver_command_connect))
        {
            IsAbleToConnect = false;
            ToolTip = "Remote control is disabled on the receiver.";
        }
        else
        {
            ToolTip = IsLocked ? "This Discovery option is locked at right." : string.Empty;
            IsAbleToConnect = true;
        }
    }

    private void Parse()
    {
        // The text before the first '(' becomes MachineName, and the text after it, minus its last
        // character, becomes ReceiverName. Example: "HOST (Rx 1)" splits into "HOST " and "Rx 1)",
        // giving MachineName "HOST " and ReceiverName "Rx 1". A null FullName matches no case and
        // leaves both names unset.
        var result = FullName?.Split('(');
        switch(result?.Length)
        {
            case 1:
                MachineName = "";
                ReceiverName = result[0];
                break;
            case > 1:
            {
                MachineName = result[0];
                var temp = result[1];
                ReceiverName = temp[..(temp.Length - 1)];
                break;
            }
        }
    }

    #region Properties

    [Reactive]
    public bool IsAvailable { get; set; }

    [Reactive]
    public bool IsAbleToConnect { get; set; }

    [Reactive]
    public bool IsPropertiesExpanded { get; set; }

    [Reactive]
    public bool IsLocked { get; set; }

    [Reactive]
    public bool IsPinned { get; set; }

    [Reactive]
    public string? FullName { get; set; }

    [Reactive]
    public string? InputName { get; set; }

    [Reactive]
    public string? InputId { get; set; }

    [Reactive]
    public string? MachineName { get; set; }

    [Reactive]
    public ushort Port { get; set; }

    [Reactive]
    public string? ReceiverName { get; set; }

    [Reactive]
    public string? ReceiverAddress { get; set; }

    [Reactive]
    public string? ReceiverId { get; set; }

    [Reactive]
    public bool ReceiverEventsSubscribed { get; set; }

    [Reactive]
    public string? ToolTip { get; set; }

    [Reactive]
    public SourceInformation? SourceInformation { get; set; }

    [Reactive]
    public ObservableCollection<NDIlib_receiver_command_e>? AvailableCommands { get; set; }

    #endregion
}
