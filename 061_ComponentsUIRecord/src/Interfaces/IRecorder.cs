using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using Components.UI.Services.Interfaces.Services;
using Framework.UI;

namespace Components.UI.Record.Interfaces
{
    /// <summary>
    /// The recorder of a record panel row: it records the row's source into RecordPath, keeps
    /// the recorded length (Timecode, RecordedTimecode) and reports starting, stopping and each
    /// timecode change. Options are its own settings dialog, saved with the row as XML.
    /// </summary>
    public interface IRecorder : INotifyPropertyChanged
    {
        RecordRow Row { get; }

        IList<IRecordSource> Sources { get; }

        bool IsRecording { get; }

        string RecordPath { get; }

        double Timecode { get; }

        double RecordedTimecode { get; }

        long StartTimecode { get; }

        long NumFramesWritten { get; }

        double Framerate { get; }

        string AudioName { get; }

        bool HasOptions { get; }

        DialogModel Options { get; set; }

        IEnumerable<XObject> XML { get; set; }

        event EventHandler StartedRecording;

        event EventHandler StoppedRecording;

        event EventHandler TimecodeUpdated;

        void StartRecording();

        void StopRecording(bool force = false);

        Dictionary<string, string> GetChangesForMacroRecording(DialogModel old_data, DialogModel new_data);

        void ApplyMacorCommand(string name, string value);
    }

    /// <summary>
    /// A recorder whose recordings carry the list of camera angles recorded with them.
    /// </summary>
    public interface IAnglesSupporter
    {
        bool InfoCreated { get; set; }
    }

    /// <summary>
    /// A recorder that records on another machine; LocalyStarted tells whether this machine
    /// started it.
    /// </summary>
    public interface IRemoteRecordSupporter
    {
        bool LocalyStarted { get; }
    }
}
