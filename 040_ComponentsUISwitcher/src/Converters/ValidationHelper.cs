using System;

namespace Components.UI.Switcher.Converters
{
    /// <summary>
    /// The corrections that the positioning panel's number boxes (010's Positioning) apply to a
    /// typed value: the same limits PositioningHandler keeps (position X -20..20, Y -5..5, layer
    /// MIN_ZINDEX..MAX_ZINDEX); scale and rotation have none.
    /// </summary>
    public static class ValidationHelper
    {
        public static readonly Func<double, double> PositionXValidation = value => Math.Min(20.0, Math.Max(-20.0, value));
        public static readonly Func<double, double> PositionYValidation = value => Math.Min(5.0, Math.Max(-5.0, value));
        public static readonly Func<double, double> ScaleXValidation = value => value;
        public static readonly Func<double, double> ScaleYValidation = value => value;
        public static readonly Func<double, double> RotXValidation = value => value;
        public static readonly Func<double, double> RotYValidation = value => value;
        public static readonly Func<double, double> RotZValidation = value => value;
        public static readonly Func<double, double> ZIndexValidation = value => Math.Min(PositioningHandler.MAX_ZINDEX, Math.Max(PositioningHandler.MIN_ZINDEX, Math.Round(value)));
    }
}
