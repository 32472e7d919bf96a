using System;
namespace Modules.UI
{
    /// <summary>
    /// Event handler, který se volá při změně defaultního výstupu okna.
    /// </summary>
    public class DefaultOutputChangedEventArgs : EventArgs
    {
        public readonly Output DefaultOutput;

        /// <summary>
        /// Stores whether the window's default output is now program or preview; the field is
        /// readonly, so the payload never changes after construction.
        /// </summary>
        public DefaultOutputChangedEventArgs(Output DefaultOutput)
        {
            this.DefaultOutput = DefaultOutput;
        }

        public enum Output { Program, Preview }
    }
}
