namespace Modules2.Replay.WPF
{
    /// <summary>
    /// One output of the SDI card as the launcher configuration lists it ("matrox_output_config"):
    /// its index, the names of its video and audio destinations, whether it is clocked and its
    /// formats.
    /// </summary>
    public class MatroxOutputConfig
    {
        public int Index { get; set; }

        public string VideoDestName { get; set; }

        public string AudioDestName { get; set; }

        public bool Clocked { get; set; }

        public string VideoFormatName { get; set; }

        public string AudioFormatName { get; set; }
    }
}
