// Replacement for Framework.UI's AbortableTaskAbortedException, written from its callers (021's prompter render thread throws it when its load is given up).
using System;

namespace Framework.UI
{
    /// <summary>The work of an abortable task was given up.</summary>
    public class AbortableTaskAbortedException : OperationCanceledException
    {
        public AbortableTaskAbortedException() : base("The task was aborted.")
        {
        }
    }
}
