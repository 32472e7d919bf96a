/*
 * Describes an importable item: its source and target paths, in and out points, progress reported
 * through ProgressChanged, a processing state, and calls to begin transcoding or to cancel.
 */
using System;
#nullable enable
namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// Each alias shares its value with an earlier member, so Working compares equal to Processing
    /// and Error compares equal to Failed.
    /// </summary>
    public enum ImportProcessingState
    {
        Waiting, //not started
        Configured, //not queued
        Processing, //queued
        ProcessingComplete, //queued, cleaning up
        Complete,
        Failed,
        Canceled,
        // The names 022's media import gives these states.
        Unknown = Waiting,
        Working = Processing,
        Completed = Complete,
        Cancelling = Canceled,
        Error = Failed
    }

    public interface IImportableItem
    {
        public event EventHandler? ProgressChanged;
        public string FileLocation { get; }
        public string TargetLocation { get; }
        double Progress { get; }
        double Inpoint { get; }
        double Outpoint { get; }
        ImportProcessingState State { get; }
        bool BeginTranscoding(bool force_copy = false);
        void Cancel();
        
    }
}
#nullable disable
