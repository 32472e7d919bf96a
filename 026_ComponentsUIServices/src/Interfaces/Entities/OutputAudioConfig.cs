using Components.UI.Services.Interfaces.Constants;

namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// The audio of one output: its type and, for aux and input, which one.
    /// </summary>
    public class OutputAudioConfig
    {
        public OutputAudioType AudioType { get; set; }

        public int Index { get; set; }
    }
}
