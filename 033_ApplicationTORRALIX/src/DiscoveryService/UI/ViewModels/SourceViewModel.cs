using System.Runtime.InteropServices;
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.PInvoke;
using Application.TORRALIX.DiscoveryService.UI.Models;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.DiscoveryService.UI.ViewModels;

/// <summary>
/// One NDI source, from the finder (a plain source) or from the sender listener (a sender
/// advertiser, which has an id for its events). Its full name "MACHINE (Source)" gives the machine
/// and the source name; a source name "A/B/Source" is listed under the sub-names A and B.
/// </summary>
public class SourceViewModel : ReactiveObjectBase
{
    /// <summary>
    /// Copies the native strings, so nothing points into the finder's array afterwards.
    /// </summary>
    public SourceViewModel(NDIlibAdvanced.NDIlib_source_v2_t source)
        : this(Marshal.PtrToStringUTF8(source.p_ndi_name), Marshal.PtrToStringUTF8(source.p_url_address), null, false)
    {
    }

    public SourceViewModel(NDIlibAdvanced.NDIlib_sender_t sender)
        : this(Marshal.PtrToStringUTF8(sender.p_name), Marshal.PtrToStringUTF8(sender.p_address), Marshal.PtrToStringUTF8(sender.p_uuid), true)
    {
    }

    public SourceViewModel(string fullName, string fullIpAddress, string id, bool isAdvertiser)
    {
        Information = new SourceInformation();
        FullName = fullName;
        Id = id;
        IsAdvertiser = isAdvertiser;
        SetAddress(fullIpAddress);

        // "HOST (Camera 1)" gives "HOST" and "Camera 1"; a name without '(' is all source name.
        var open = fullName?.IndexOf('(') ?? -1;
        if (open >= 0)
        {
            MachineName = fullName[..open].TrimEnd();
            Name = fullName[(open + 1)..].TrimEnd().TrimEnd(')');
        }
        else
        {
            MachineName = string.Empty;
            Name = fullName;
        }

        var parts = Name?.Split('/');
        ParsedSubNames = parts?.Length > 1 ? parts[..^1] : [];
    }

    [Reactive] public string FullName { get; set; }
    [Reactive] public string Name { get; set; }
    [Reactive] public string MachineName { get; set; }

    /// <summary>The machine's address, without the port.</summary>
    [Reactive] public string IpAddress { get; set; }

    /// <summary>The address as reported, port included ("192.168.1.5:5961").</summary>
    [Reactive] public string FullIpAddress { get; set; }

    /// <summary>The sender's id; null for a source only the finder reports.</summary>
    [Reactive] public string Id { get; set; }

    [Reactive] public bool IsAdvertiser { get; set; }
    [Reactive] public bool IsPinned { get; set; }
    [Reactive] public bool Show { get; set; }

    /// <summary>The number of polls in a row that did not report the source.</summary>
    [Reactive] public int MissingCount { get; set; }

    [Reactive] public SourceInformation Information { get; set; }

    public string[] ParsedSubNames { get; }

    /// <summary>
    /// Takes what a new poll reports for this source (address, id, advertiser flag and, when the
    /// advertiser flag changes, its visibility) and clears the missing count. Returns whether the
    /// advertiser flag changed.
    /// </summary>
    public bool Update(SourceViewModel other)
    {
        MissingCount = 0;
        SetAddress(other.FullIpAddress);
        Id = other.Id ?? Id;

        if (IsAdvertiser == other.IsAdvertiser)
        {
            return false;
        }

        IsAdvertiser = other.IsAdvertiser;
        Show = other.Show;
        return true;
    }

    /// <summary>
    /// A pinned source that is no longer reported stays listed as not connected.
    /// </summary>
    public void GoingOffline()
    {
        Information.IsConnected = false;
    }

    private void SetAddress(string fullIpAddress)
    {
        FullIpAddress = fullIpAddress;
        if (string.IsNullOrEmpty(fullIpAddress))
        {
            IpAddress = fullIpAddress;
        }
        else if (fullIpAddress.StartsWith('[') && fullIpAddress.IndexOf(']') is var end and > 0)
        {
            IpAddress = fullIpAddress[1..end];
        }
        else
        {
            var colon = fullIpAddress.IndexOf(':');
            IpAddress = colon > 0 && colon == fullIpAddress.LastIndexOf(':') ? fullIpAddress[..colon] : fullIpAddress;
        }
    }
}
