using System;
using System.Collections.Generic;
using Application.TORRALIX.Bridge.Common.Data;
using Application.TORRALIX.Bridge.Common.Models;
using Application.TORRALIX.Bridge.Common.Services;
using Application.TORRALIX.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Application.TORRALIX.Bridge.UI.ViewModels;

/// <summary>
/// Edits a mode's HX encoder settings, which are written back to the mode's model as they change.
/// The GPU choices are the GPU test's list ("Auto" first).
/// </summary>
public sealed class HXEncoderSettingsViewModel : BaseViewModel
{
    public HXEncoderSettingsViewModel(BridgeModel model, ProxyHXTestService proxyHXTestService)
    {
        Quality = model.Quality;
        SelectedGPU = model.SelectedGPU;
        Output = model.Output;
        Encoder = model.Encoder;
        NDI4CompatibilityMode = model.NDI4CompatibilityMode;
        this.WhenAnyValue(x => x.Quality).BindTo(model, x => x.Quality).AddToDisposables(this);
        this.WhenAnyValue(x => x.SelectedGPU).BindTo(model, x => x.SelectedGPU).AddToDisposables(this);
        this.WhenAnyValue(x => x.Output).BindTo(model, x => x.Output).AddToDisposables(this);
        this.WhenAnyValue(x => x.Encoder).BindTo(model, x => x.Encoder).AddToDisposables(this);
        this.WhenAnyValue(x => x.NDI4CompatibilityMode).BindTo(model, x => x.NDI4CompatibilityMode).AddToDisposables(this);
        proxyHXTestService.WhenAnyValue(x => x.GPUList).BindTo(this, x => x.GPUList).AddToDisposables(this);
    }

    [Reactive] public uint Quality { get; set; }
    [Reactive] public string SelectedGPU { get; set; }
    [Reactive] public TORRALIXOutputType Output { get; set; }
    [Reactive] public EncoderType Encoder { get; set; }
    [Reactive] public bool NDI4CompatibilityMode { get; set; }
    [Reactive] public IReadOnlyList<string> GPUList { get; private set; }

    public IReadOnlyList<TORRALIXOutputType> Outputs { get; } = Enum.GetValues<TORRALIXOutputType>();
    public IReadOnlyList<EncoderType> Encoders { get; } = Enum.GetValues<EncoderType>();
}
