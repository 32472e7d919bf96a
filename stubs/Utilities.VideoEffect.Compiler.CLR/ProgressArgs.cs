// Stand-in for Utilities.VideoEffect.Compiler.CLR's ProgressArgs: the native video effect engine is not here.
using System;

namespace Utilities.VideoEffect.Compiler.CLR
{
    /// <summary>
    /// A progress report: a message and a percentage (-1 when there is only a message).
    /// </summary>
    public class ProgressArgs : EventArgs
    {
        public ProgressArgs(string message, int progress)
        {
            Message = message;
            Progress = progress;
        }

        public string Message { get; set; }

        public int Progress { get; set; }

        /// <summary>
        /// Set by the report that ends the work.
        /// </summary>
        public bool Complete { get; set; }
    }
}
