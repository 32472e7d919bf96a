// Framework.UI's display scaling steps (DPI), the product's own class, written from its callers.
namespace Framework.UI.UnifiedDisplayManager
{
    /// <summary>
    /// A display scaling step that Windows offers, in percent; each step is one instance, so steps
    /// compare by reference.
    /// </summary>
    public class DPI
    {
        public static readonly DPI DPI_100 = new DPI(100);
        public static readonly DPI DPI_125 = new DPI(125);
        public static readonly DPI DPI_150 = new DPI(150);
        public static readonly DPI DPI_175 = new DPI(175);
        public static readonly DPI DPI_200 = new DPI(200);

        /// <summary>The scaling steps Windows offers; a display's steps are counted from its recommended one.</summary>
        internal static readonly DPI[] Steps = { DPI_100, DPI_125, DPI_150, DPI_175, DPI_200, new DPI(225), new DPI(250), new DPI(300), new DPI(350), new DPI(400), new DPI(450), new DPI(500) };

        private DPI(uint value)
        {
            Value = value;
        }

        /// <summary>The scaling in percent.</summary>
        public uint Value { get; }

        /// <summary>The scaling in percent, as callers that count with it read it.</summary>
        public static implicit operator int(DPI dpi)
        {
            return (int)dpi.Value;
        }

        /// <summary>The step of that percentage, or null when Windows offers none.</summary>
        public static DPI DPIFromUINT(uint value)
        {
            foreach (DPI step in Steps)
            {
                if (step.Value == value)
                    return step;
            }
            return null;
        }
    }
}
