/*
 * Runs one zip operation behind a progress window. A constructor records the archive, the action
 * and its paths or expected size, and Window_Loaded starts the animation and runs the chosen
 * action on an AbortableTask. Extract and Save first compare the byte total with the free space on
 * the target drive, then subscribe to the archive's progress events. The handlers marshal to the
 * UI thread to resize the per-entry and overall bars, update the entry counter and refresh a time
 * estimate. Every path ends with the task's finally block closing the window, and ExitCode is 1
 * after a failure, lack of space or cancellation.
 */
namespace Framework.UI.Admin
{
    using Components.UI.Styles;
    using FrameWork.Debug.CLR;
    using global::Framework.UI.Admin;
    using Ionic.Zip;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Markup;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for Zip_Dialog.xaml
    /// </summary>
    public partial class Zip_Dialog : Window
    {
        /// <summary>
        /// Copied from the task delegate so the progress handlers, which run during the zip calls,
        /// can check the same token.
        /// </summary>
        private System.Threading.CancellationToken _token;
        /// <summary>
        /// Base time for the average speed in the estimate; it is reset when the window loads.
        /// </summary>
        private DateTime m_OpenedTime = DateTime.Now;
        private DateTime m_LastETAUpdate = DateTime.Now;
        private Storyboard m_ZipStoryboard;
        private ZipFile m_ZipFile;
        private string m_Path;
        private string m_PathInArchive;
        private ZipAction m_Action;
        private AbortableTask m_ProcessingThread;
        /// <summary>
        /// Byte total for the space check and the overall bar: for Save it comes from the size
        /// constructor, for Extract it is summed from the entry sizes, and otherwise it is 0.
        /// </summary>
        private UInt64 m_TotalSize = 0;
        /// <summary>
        /// Bytes of entries already finished; the overall position is this value plus the current
        /// entry's transferred bytes.
        /// </summary>
        private UInt64 m_ProcessedSize = 0;
        private int m_Count = 0;
        /// <summary>
        /// 0 on success; set to 1 on a failed or cancelled extract, lack of space, or any exception
        /// that escapes the work.
        /// </summary>
        public int ExitCode { set; get; }

        /// <summary>
        /// This is used when unzipping a file or folder
        /// </summary>
        /// <param name="zf"></param>
        /// <param name="action"></param>
        public Zip_Dialog(ZipFile zf, ZipAction action)
        {
            this.m_ZipFile = zf;
            this.m_Path = "";
            this.m_PathInArchive = "";
            this.m_Action = action;
            this.InitializeComponent();
            ExitCode = 0;
        }

        /// <summary>
        /// This is used when unzipping a file or folder
        /// </summary>
        /// <param name="zf"></param>
        /// <param name="action"></param>
        /// <param name="dir"></param>
        public Zip_Dialog(ZipFile zf, ZipAction action, string dir)
        {
            this.m_ZipFile = zf;
            this.m_Path = dir;
            this.m_PathInArchive = "";
            this.m_Action = action;
            this.InitializeComponent();
            ExitCode = 0;
        }

        /// <summary>
        /// This is for saving a file or folder
        /// </summary>
        /// <param name="zf"></param>
        /// <param name="action"></param>
        /// <param name="totalSize"></param>
        public Zip_Dialog(ZipFile zf, ZipAction action, long totalSize)
        {
            this.m_ZipFile = zf;
            this.m_Path = "";
            this.m_PathInArchive = "";
            this.m_Action = action;
            this.m_TotalSize = (ulong)totalSize;
            this.InitializeComponent();
            ExitCode = 0;
        }

        /// <summary>
        /// This is for adding folders to a Zip
        /// </summary>
        /// <param name="zf"></param>
        /// <param name="action"></param>
        /// <param name="dir"></param>
        public Zip_Dialog(ZipFile zf, ZipAction action, string dir, string pathInArchive)
        {
            this.m_ZipFile = zf;
            this.m_Path = dir;
            this.m_PathInArchive = pathInArchive;
            this.m_Action = action;
            this.InitializeComponent();
            ExitCode = 0;
        }

        /// <summary>
        /// Leaves the archive null, so Window_Loaded does no work and the window closes as soon as
        /// it loads.
        /// </summary>
        public Zip_Dialog()
        {
            this.InitializeComponent();
        }

        public void Complete()
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Start animation
            //
            m_OpenedTime = DateTime.Now;
            m_LastETAUpdate = DateTime.Now;
            // as yields null when the resource is not a Storyboard, in which case no animation is
            // started.
            m_ZipStoryboard = this.FindResource("Zip Animation") as Storyboard;
            if (m_ZipStoryboard != null)
            {
                m_ZipStoryboard.Begin();
            }

            // Start processing thread
            //
            m_ProcessingThread = new AbortableTask((CancellationToken token) =>
            {
                _token = token;
                try
                {
                    if (m_ZipFile != null && m_Path != null)
                    {
                        if (m_Action == ZipAction.Extract)
                        {
                            // Calcuate total size
                            foreach (ZipEntry entry in m_ZipFile.Entries)
                            {
                                // Sums the uncompressed sizes; for example, entries of 10 MB and
                                // 30 MB add 40 MB. The total is added to any size given at
                                // construction.
                                m_TotalSize += (UInt64)entry.UncompressedSize;
                            }

                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                            {
                                Count_Text.Text = "0 of " + m_ZipFile.Entries.Count.ToString();
                            }));

                            // Check to make sure there is enough space on the drive for the unzip operation
                            //
                            if (m_TotalSize < Components.UI.Config.DiskSpaceChecker.BytesOnDriveForPath(m_Path))
                            {
                                try
                                {
                                    // Subscribe the to progress event
                                    m_ZipFile.ExtractProgress += ZipExtractProgress;

                                    // Extract all files to specified path
                                    m_ZipFile.ExtractAll(m_Path);
                                }
                                catch
                                {
                                    // A progress handler throws once the token is cancelled, so an
                                    // exception seen after cancellation is treated as an abort: no
                                    // message is shown, ExitCode becomes 1, and the finally block
                                    // still closes the window.
                                    if (_token.IsCancellationRequested)
                                    {
                                        ExitCode = 1;
                                        return;
                                    }
                                    // Inform user of failed extraction.
                                    System.Windows.MessageBox.Show("Failed to extract archive. Please contact ZennoNia customer support for assistance with archive recovery.\n\nhttp://www.support.example/contact-us.html");
                                    ExitCode = 1;
                                }
                            }
                            else
                            {
                                // Let them know there is not enough space
                                System.Windows.MessageBox.Show("Not enough space on drive to complete Session archive operation.");
                                ExitCode = 1;
                            }
                        }
                        else if (m_Action == ZipAction.AddDirectory)
                        {
                            // Adds the folder with no progress display or space check; nothing
                            // here sets ExitCode, so it stays 0 unless the call throws.
                            m_ZipFile.AddDirectory(m_Path, m_PathInArchive);
                        }
                        else if (m_Action == ZipAction.Save)
                        {
                            // Set total counter
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                            {
                                Count_Text.Text = "0 of " + m_ZipFile.Entries.Count.ToString();
                            }));

                            // Check to make sure there is enough space on the drive for the save operation
                            //
                            if (m_TotalSize < Components.UI.Config.DiskSpaceChecker.BytesOnDriveForPath(m_ZipFile.Name))
                            {
                                // Subscribe to progress event
                                m_ZipFile.SaveProgress += ZipSaveProgress;
                                // Cancellation is checked once before the save starts; after that,
                                // only the progress handler sees it.
                                token.ThrowIfCancellationRequested();
                                m_ZipFile.Save();
                            }
                            else
                            {
                                // Let them know there is not enough space
                                System.Windows.MessageBox.Show("Not enough space on drive to complete Session archive operation.");
                                ExitCode = 1;
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception that escapes the branches, including a cancellation raised
                    // during Save, ends as ExitCode 1.
                    this.ExitCode = 1;
                }
                finally
                {
                    // Runs on every path, including the early return after a cancelled extract, so
                    // the window always closes; Complete is invoked on the UI thread.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                    {
                        this.Complete();
                    }));
                }
            }, null);
            m_ProcessingThread.StartVoid();
        }

        private void ZipExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // Throws once the token is cancelled; the catch around ExtractAll treats an exception
            // after cancellation as an abort.
            _token.ThrowIfCancellationRequested();
            CalculateProgress(e.BytesTransferred, e.TotalBytesToTransfer, e.CurrentEntry);
        }

        private void ZipSaveProgress(object sender, SaveProgressEventArgs e)
        {
            _token.ThrowIfCancellationRequested();
            CalculateProgress(e.BytesTransferred, e.TotalBytesToTransfer, e.CurrentEntry);
        }

        /// <summary>
        /// Used for compreesion and decompression
        /// </summary>
        /// <param name="bytesTransfered"></param>
        /// <param name="totalBytesToTransfer"></param>
        /// <param name="currentEntry"></param>
        private void CalculateProgress(Int64 bytesTransfered, Int64 totalBytesToTransfer, ZipEntry currentEntry)
        {
            // The updates go through the dispatcher because the progress events are raised during
            // calls made on the task's thread.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
            {
                if (totalBytesToTransfer > 0)
                {
                    // The bar width is the grid width scaled by the entry's fraction: 25 of 100
                    // bytes on a 300-pixel grid gives a width of 75.
                    int w = (int)(ProgressGrid.ActualWidth * ((double)bytesTransfered / (double)totalBytesToTransfer));
                    ProgressRect.Width = w;
                    Filename_Text.Text = currentEntry.FileName;

                    if (m_TotalSize > 0)
                    {
                        // With 40 MB in total, 10 MB already finished and 5 MB into the current
                        // entry, the overall bar sits at 15/40 of its grid.
                        UInt64 total_transferred = (UInt64)bytesTransfered + m_ProcessedSize;
                        int w2 = (int)(TotalProgressGrid.ActualWidth * ((double)total_transferred / (double)m_TotalSize));
                        TotalProgressRect.Width = w2;

                        // The estimate is recomputed only when more than two seconds have passed
                        // since the last update.
                        if (DateTime.Now.Subtract(m_LastETAUpdate).TotalSeconds > 2.0)
                        {
                            TimeSpan elapsedTime = DateTime.Now.Subtract(m_OpenedTime);
                            // Speed is the average since the window loaded: 50 MB in 10 s is 5
                            // MB/s, and with 200 MB in total the remaining 150 MB gives 30 s.
                            double speed = (double)(total_transferred) / elapsedTime.TotalSeconds;

                            TimeSpan time_remaining = TimeSpan.FromSeconds((double)(m_TotalSize - total_transferred) / speed);
                            string timeString = "";

                            // Whole minutes are shown only when there is at least one. The seconds
                            // use the TimeSpan's Seconds component (0 to 59) rounded up to a
                            // multiple of ten, so 95 s shows as "1 min, 40 secs remaining" and a
                            // component of 55 shows as 60.
                            if ((int)(Math.Floor(time_remaining.TotalMinutes)) > 0)
                            {
                                timeString = ((int)(Math.Floor(time_remaining.TotalMinutes))).ToString() + " min, ";
                            }
                            string time_remaining_string = ((int)(Math.Ceiling((double)(time_remaining.Seconds) / 10.0) * 10)).ToString() + " secs remaining";
                            Time_Remaining_Text.Text = timeString + time_remaining_string;
                            m_LastETAUpdate = DateTime.Now;
                        }
                    }
                }

                // An entry counts as finished when its transferred bytes equal its total and are
                // above zero, and its size then moves into m_ProcessedSize; an entry whose
                // reported total is 0 never advances the counter.
                if (bytesTransfered > 0 && bytesTransfered == totalBytesToTransfer)
                {
                    m_Count++;
                    Count_Text.Text = m_Count.ToString() + " of " + m_ZipFile.Entries.Count.ToString();
                    m_ProcessedSize += (UInt64)bytesTransfered;
                }
            }));
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
        }

        private void Cancel_Backup(object sender, RoutedEventArgs e)
        {
            // Only asks the task to abort; closing the window is left to the task's finally block.
            if (m_ProcessingThread != null) m_ProcessingThread.Abort();
        }

        /// <summary>
        /// Selects which branch Window_Loaded runs on the task.
        /// </summary>
        public enum ZipAction
        {
            Extract = 0,
            AddDirectory = 1,
            Save = 2
        }
    }
}
