using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Components.UI.Services.Interfaces.Entities;

#nullable enable
namespace Components.UI.Services.Interfaces.Services
{
    /// <summary>
    /// Interface to represents a record row. Documenta written for dashboard.
    /// </summary>
    public interface IRecordRow : INotifyPropertyChanged
    {
        bool IsChecked { get; }
        bool InstantReplay { get; }

        IRecordSource Source { get; }
    }

    /// <summary>
    /// InputThenOutput searches inputs first and falls back to outputs.
    /// </summary>
    public enum GetRecorderTypeEnum
    {
        OnlyInput,
        OnlyOutput,
        InputThenOutput,
        // The names 022's surfaces, 040's pane and 061's record set-up use.
        Input = OnlyInput,
        Output = OnlyOutput,
        Both = InputThenOutput
    }

    /// <summary>
    /// Dashboard recording is started and stopped as one unit across the recorder rows.
    /// </summary>
    public interface IRecordService
    {
        bool IsRecording { get; }

        /// <summary>
        /// <para>Returns the Replay duration from and should return he current duration (an observable) if 
        /// recording has started.</para>
        /// </summary>
        double ReplayDuration { get; }

        void StartDashboardRecording();
        void StopDashboardRecording();

        IList NetworkOutputRecorders { get; set; }
        IList NetworkInputRecorders { get; set; }
        /// <summary>
        /// Returns null when no recorder exists at the index.
        /// </summary>
        IRecordRow? GetOutputRecorder(int index);

        /// <param name="must_be_enabled">
        /// Must the source be connected to a recorder for it to considered?
        /// SWOT's flypaper is an example of a source that has always been
        /// represented as a 'record' source, but is usually just grabbed
        /// and not recorded.
        /// </param>
        IRecordRow? GetRecorderByColumnId(string colId, GetRecorderTypeEnum type= GetRecorderTypeEnum.InputThenOutput, bool must_be_enabled = false);
        /// <summary>
        /// Returns an array rather than null, unlike the single-item lookups.
        /// </summary>
        IRecordRow[] GetOutputRecorders();
        object? OutputRecordViewModel { get; set; }
        IOutputConfigPanel? OutputConfigPanel { get; set; }
        IInputConfigPanel? InputConfigPanel { get; set; }
    }
    /// <summary>
    /// Interface to represents a record source. Document written for dashboard
    /// </summary>
    public interface IRecordSource
    {
        /// <summary>
        /// Title is for display; Name and Tag identify the source.
        /// </summary>
        string Title { get; }

        object Tag { get; }

        string Name { get; }

        bool CanRecord { get; }

        bool IsRemote { get; }

        /// <summary>
        /// The return value tells whether a warning was shown for the given checked state.
        /// </summary>
        bool ShowWarnings(bool isChecked);
    }
}
#nullable disable
