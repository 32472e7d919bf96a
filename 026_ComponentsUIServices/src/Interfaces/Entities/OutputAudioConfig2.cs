namespace Components.UI.Services.Interfaces.Entities
{
    /// <summary>
    /// The audio of one physical output by name: the mixer output or input it carries and whether
    /// mix-minus is on.
    /// </summary>
    public class OutputAudioConfig2
    {
        public OutputAudioConfig2(string physicalOutput, string logicalOutput, bool mixMinusEnabled)
        {
            PhysicalOutput = physicalOutput;
            LogicalOutput = logicalOutput;
            MixMinusEnabled = mixMinusEnabled;
        }

        public string PhysicalOutput { get; private set; }

        public string LogicalOutput { get; private set; }

        public bool MixMinusEnabled { get; private set; }
    }
}
