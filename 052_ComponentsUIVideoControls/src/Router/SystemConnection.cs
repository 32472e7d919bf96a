namespace Components.UI.VideoControls
{
    /// <summary>
    /// Which router output feeds one system input: the router's name ("" for the first router),
    /// the output as written in the setup file (Alias, a name or a 1-based number) and the
    /// resolved 0-based output (-1 while unresolved).
    /// </summary>
    public class SystemConnection
    {
        public string Rname { get; set; } = "";

        public string Alias { get; set; }

        public int Rout { get; set; } = -1;
    }
}
