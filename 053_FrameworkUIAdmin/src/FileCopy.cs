using System;
using System.Collections.Generic;
using System.IO;

namespace Framework.UI.Admin
{
    /// <summary>
    /// A background file copy or delete: its events report progress as a fraction from 0 to 1, then
    /// completion, and a listener sets pbCancel to a non-zero value to stop it. No caller starts a
    /// delete.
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

        private const int BufferSize = 1 << 20;

        /// <summary>
        /// What a whole copy counts as in CopyProgress: 1 (a fraction), or 100 for a Robocopy.
        /// </summary>
        protected double ProgressScale = 1.0;

        /// <summary>
        /// Copies one file, replacing the destination; raises CopyProgress after each block and
        /// FileCopyCompleted at the end (not successful when the copy failed or was stopped, in
        /// which case the part written is deleted).
        /// </summary>
        public void CopyFile(string source, string destination)
        {
            CopyMultifile(new List<string> { source }, new List<string> { destination });
        }

        /// <summary>
        /// Copies each source to the destination at the same place in the second list, as one
        /// copy: progress counts the bytes of all of them, and FileCopyCompleted is raised once.
        /// </summary>
        public void CopyMultifile(List<string> sources, List<string> destinations)
        {
            bool successful = true;
            try
            {
                long total = 0;
                foreach (string source in sources)
                {
                    total += new FileInfo(source).Length;
                }
                long done = 0;
                var buffer = new byte[BufferSize];
                for (int i = 0; i < sources.Count && successful; i++)
                {
                    using (var input = new FileStream(sources[i], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var output = new FileStream(destinations[i], FileMode.Create, FileAccess.Write))
                    {
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            output.Write(buffer, 0, read);
                            done += read;
                            CopyProgress?.Invoke(this, new CopyProgressEventArgs { percentage = ProgressScale * (total == 0 ? 1.0 : (double)done / total) });
                            if (pbCancel != 0)
                            {
                                successful = false;
                                break;
                            }
                        }
                    }
                    if (!successful)
                    {
                        File.Delete(destinations[i]);
                    }
                }
            }
            catch (Exception)
            {
                successful = false;
            }
            FileCopyCompleted?.Invoke(this, new FileCopyCompletedEventArgs { Successful = successful });
        }
    }

    /// <summary>
    /// The copy that 022's media import runs (the product's robocopy-style copier): a FileCopy
    /// whose CopyProgress counts in percent (0 to 100).
    /// </summary>
    public class Robocopy : FileCopy
    {
        public Robocopy()
        {
            ProgressScale = 100.0;
        }
    }
}
