using System;

namespace Framework.UI.Admin
{
    /// <summary>
    /// A background file copy or delete: its events report progress as a fraction from 0 to 1, then
    /// completion, and a listener sets pbCancel to a non-zero value to stop it. Only the members
    /// that the build's callers use are here; none of them starts a copy or a delete yet.
    /// </summary>
    public class FileCopy
    {
        public delegate void FileCopyCompletedEventHandler(object sender, FileCopyCompletedEventArgs e);

        public delegate void FileDeleteCompletedEventHandler(object sender, FileDeleteCompletedEventArgs e);

        public class CopyProgressEventArgs : EventArgs
        {
            public double percentage;
        }

        public class DeleteProgressEventArgs : EventArgs
        {
            public double percentage;
        }

        public class FileCopyCompletedEventArgs : EventArgs
        {
            public bool Successful;
        }

        public class FileDeleteCompletedEventArgs : EventArgs
        {
            public bool Successful;
        }

        /// <summary>
        /// Non-zero asks the running copy to stop.
        /// </summary>
        public int pbCancel;

        public event EventHandler<CopyProgressEventArgs> CopyProgress;

        public event FileCopyCompletedEventHandler FileCopyCompleted;

        public event EventHandler<DeleteProgressEventArgs> DeleteProgress;

        public event FileDeleteCompletedEventHandler FileDeleteCompleted;
    }
}
