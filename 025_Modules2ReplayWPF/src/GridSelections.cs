namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The clips grid cell last selected on an output (the clip and its column), kept while the grid
    /// is rebuilt or hidden so that the selection can be put back. Empty while the grid had no rows.
    /// </summary>
    public struct ClipGridSelection
    {
        public Clip m_clip;
        public int m_col;
        public bool m_empty;
    }

    /// <summary>
    /// The playlist grid cell last selected on an output.
    /// </summary>
    public struct PlaylistGridSelection
    {
        public PlayListItem m_item;
        public int m_col;
        public bool m_empty;
    }
}
