/*
 * Describes one connector pin: its direction, 12G and alpha flags, a display label, and an opacity
 * that dims disabled pins.
 */
namespace PrisaDex.NC1ConnectorConfigurator
{
    public struct Connector
    {
        public Connector(bool _in, bool _12G, bool _disabled, bool _alpha)
        {
            IsInput = _in;
            IsAlpha = _alpha;
            Is12G = _12G;
            IsDisabled = _disabled;
            // Disabled pins are drawn at 30% opacity, all others fully opaque.
            Opacity = _disabled ? 0.3 : 1;

            PinLabel = string.Empty;

            // The label is built as an optional prefix followed by a direction, so a 12G output
            // reads "12G OUT".
            if (Is12G)
            {
                PinLabel = "12G ";
            }

            if (IsInput)
            {
                PinLabel += "IN";
            }
            else
            {
                PinLabel += "OUT";
            }

            // A disabled pin's label is replaced entirely, so a disabled 12G input shows only
            // RESERVED.
            if (IsDisabled)
            {
                PinLabel = "RESERVED";
            }
        }

        public bool IsInput { get; set; }
        public bool IsAlpha { get; set; }
        public bool Is12G { get; set; }
        public bool IsDisabled { get; set; }

        public string PinLabel { get; set; }

        public double Opacity { get; set; }
    }
}
