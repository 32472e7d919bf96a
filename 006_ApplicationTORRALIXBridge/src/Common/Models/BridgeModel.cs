using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Common;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.Common.Models;

/// <summary>
/// The saved settings of a bridge mode: its name and groups, and its HX encoder settings.
/// </summary>
public class BridgeModel : ReactiveObjectBase, IBridgeData
{
    [Reactive] public bool UseAccessManagerGroups { get; set; }
    [Reactive] public string BridgeName { get; set; } = System.Environment.MachineName;
    [Reactive] public string GroupNames { get; set; } = "public";
    [Reactive] public string SendGroupNames { get; set; } = "public";
    [Reactive] public uint Quality { get; set; } = 100;
    [Reactive] public string SelectedGPU { get; set; } = "Auto";
    [Reactive] public TORRALIXOutputType Output { get; set; }
    [Reactive] public EncoderType Encoder { get; set; }
    [Reactive] public bool NDI4CompatibilityMode { get; set; }
}
