// Stand-in for the engine's recorders (switcher ISO, tee MP4/MP3, GPU and NDI recording): the native video engine that records is not here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Components.UI.Record.Interfaces;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.VideoControls;
using Framework.UI;

namespace Components.UI.Record.Models
{
    /// <summary>
    /// A recorder that the engine runs. No engine is here: it has no source to record, never
    /// starts and reports nothing; its options XML is kept as given.
    /// </summary>
    public class SwitcherRecorder : IRecorder
    {
        public SwitcherRecorder(IRecordService recordService, DataLinkDataProvider dtp, IRecordRow row, bool iso)
        {
            Row = row as RecordRow;
        }

        public RecordRow Row { get; private set; }

        public IList<IRecordSource> Sources { get; } = new List<IRecordSource>();

        public bool IsRecording
        {
            get { return false; }
        }

        public string RecordPath
        {
            get { return string.Empty; }
        }

        public double Timecode
        {
            get { return 0; }
        }

        public double RecordedTimecode
        {
            get { return 0; }
        }

        public long StartTimecode
        {
            get { return 0; }
        }

        public long NumFramesWritten
        {
            get { return 0; }
        }

        public double Framerate
        {
            get { return Components.UI.Config.SwitcherProperties.Framerate; }
        }

        public string AudioName
        {
            get { return Row == null ? string.Empty : string.Format("record{0}", Row.LocalIndex + 1); }
        }

        public bool HasOptions
        {
            get { return false; }
        }

        public DialogModel Options { get; set; }

        public IEnumerable<XObject> XML { get; set; }

        public event EventHandler StartedRecording;

        public event EventHandler StoppedRecording;

        public event EventHandler TimecodeUpdated;

        public event PropertyChangedEventHandler PropertyChanged;

        public void StartRecording()
        {
        }

        public void StopRecording(bool force = false)
        {
        }

        public Dictionary<string, string> GetChangesForMacroRecording(DialogModel old_data, DialogModel new_data)
        {
            return null;
        }

        public void ApplyMacorCommand(string name, string value)
        {
        }
    }

    /// <summary>
    /// The tee's MP4 and MP3 recorders (the audio comes from the mixer's outputs).
    /// </summary>
    public class TeeRecorder : SwitcherRecorder
    {
        public TeeRecorder(IRecordService recordService, DataLinkDataProvider dtp, IConfiguresAudioOutputs audioMixer, IRecordRow row)
            : base(recordService, dtp, row, false)
        {
        }
    }

    /// <summary>
    /// The GPU encoder's recorders.
    /// </summary>
    public class GPURecorder : TeeRecorder
    {
        public GPURecorder(IRecordService recordService, DataLinkDataProvider dtp, IConfiguresAudioOutputs audioMixer, IRecordRow row)
            : base(recordService, dtp, audioMixer, row)
        {
        }
    }

    /// <summary>
    /// The engine's own NDI recorder.
    /// </summary>
    public class NDIRecorder : SwitcherRecorder
    {
        public NDIRecorder(IRecordService recordService, DataLinkDataProvider dtp, IRecordRow row)
            : base(recordService, dtp, row, false)
        {
        }
    }
}
