using System;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// A set of crosspoint rows (the switcher's router inputs) whose chosen source a preview can
    /// follow.
    /// </summary>
    public interface IHasCrosspointRows
    {
        /// <summary>
        /// Raised when a row's chosen source changes.
        /// </summary>
        event EventHandler<CrosspointRowChangedSourceEventArgs> CrosspointSourceChanged;

        /// <summary>
        /// The source type and index the row is routed to (a negative type when none).
        /// </summary>
        void GetCrosspointSource(int rowIndex, out int sourceType, out int sourceIndex);

        /// <summary>The row at rowIndex (its DisplayName names it), or null (010 binds monitor labels to it).</summary>
        object GetRow(int rowIndex);
    }
}
