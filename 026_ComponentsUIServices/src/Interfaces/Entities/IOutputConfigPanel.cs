/*
 * Queries an output panel for each output's video and audio source, raises events when either
 * changes, and maps columns or column ids to output indices.
 */
using System;
using System.Collections.Generic;
using System.Collections;

#nullable enable
namespace Components.UI.Services.Interfaces.Entities
{
    public interface IOutputConfigPanel
    {
        public event EventHandler<OutputVideoSourceChanged>? OutputVideoSourceChanged;
        public event EventHandler<OutputAudioSourceEventArgs>? OutputAudioSourceChanged;

        void GetOutputVideoSource(int outputIndex, out GrabSourceTypeEnum sourceType, out object? sourceData);

        string? GetOutputAudioSource(int outputIndex);
        int? ProgramOutputIndex { get; }
        int? PreviewOutputIndex { get; }
        int? GetOutputIndexByColumn(object column);
        int? GetOutputIndexByColumnId(string colId);
        /// <summary>
        /// The indexer returns the row for an output index, or null.
        /// </summary>
        IOutputConfigRow? this[int index] { get; }
        IList? NetoutOutputClones { get; }
    }
}
#nullable disable
