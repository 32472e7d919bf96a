/*
 * Declares the mixer contract on top of IConfiguresAudioOutputs. It exposes input and output
 * counts, input names, a TeeManager, recording and per-output audio-configured flags, and events
 * for config changes, SDI audio grouping and LTC enable requests. Callers set the master volume,
 * pass follow info keyed by int, and enable LTC on an input number.
 */
using FrameWork.Data;
using FrameWork.Win32Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Framework.UI.Video;
using Framework.UI.Video.AudioMixer;
using System.Linq.Expressions;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.VideoControls;
using static Components.UI.AudioMixer.OutputStream;
using Framework.UI;
namespace Components.UI.AudioMixer
{
    /// <summary>
    /// Interface for AudioMixer class.
    /// </summary>
    public interface IAudioMixer : IConfiguresAudioOutputs
    {
        int NumInputs { get; }
        int NumOutputs { get; }
        event EventHandler<AudioConfigChangedEventArgs> AudioConfigChanged;
        /// <summary>
        /// Declared with new, so it hides the same-named member of IConfiguresAudioOutputs; code
        /// typed as IAudioMixer sees this SDIAudioEventArgs version.
        /// </summary>
        new event EventHandler<SDIAudioEventArgs> AudioGroupingChanged;
        event EventHandler<Tuple<int, bool>> EnableLtcRequest;

        TeeManager TeeManager { get; set; }
        List<string> InputNames { get; }
        bool CurrentlyRecording { get; set; }
        bool IsOutput2AudioConfigured { get; set; }
        bool IsOutput1AudioConfigured { get; set; }
        void SetMasterVolume(double v);
        void SetVisibleSources(Dictionary<int, SourceFollowInfo> followInfo);
        void EnableLtc(int inputNumber);
        void OnAllowSDIEmbeddedChanged(object sender, SDIAudioEventArgs e);
    }
}
