namespace Modules.UI.Utilities.DriveDiagnostic.Models
{
    /// <summary>
    /// What is known of one drive: its size and free space when the list was read, and the number
    /// of 1080p60 and 2160p60 streams its last speed test could record at once (0 until tested).
    /// </summary>
    public sealed class DiagnosticTestResultCache
    {
        public string DriveRoot { get; set; }

        public long TotalSpace { get; set; }

        public long AvailableFreeSpace { get; set; }

        public int FHDStreams { get; set; }

        public int UHDStreams { get; set; }
    }
}
