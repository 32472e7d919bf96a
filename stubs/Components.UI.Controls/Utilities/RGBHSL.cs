// Replacement for Components.UI.Controls' colour helper (RGBHSL), written from its callers.
using System;
using System.Drawing;

namespace Components.UI.Controls.Utilities
{
    public static class RGBHSL
    {
        /// <summary>
        /// Blends two colours given as {R, G, B} (0 to 255) into result: t = 0 gives from, t = 1
        /// gives to, 0.5 the colour halfway; t is held to 0..1 so the result stays in range.
        /// </summary>
        public static void InterpolateColor(float[] from, float[] to, float[] result, float t)
        {
            if (from == null || to == null || result == null)
                throw new ArgumentNullException(from == null ? nameof(from) : to == null ? nameof(to) : nameof(result));
            t = Math.Max(0f, Math.Min(1f, t));
            int n = Math.Min(result.Length, Math.Min(from.Length, to.Length));
            for (int i = 0; i < n; i++)
                result[i] = from[i] + (to[i] - from[i]) * t;
        }

        /// <summary>
        /// The colour with its HSL lightness multiplied by <paramref name="brightness"/> (the
        /// result held to 0..1), hue, saturation and alpha kept: 0.5 darkens, 1.5 brightens.
        /// </summary>
        public static Color ModifyBrightness(Color c, double brightness)
        {
            double r = c.R / 255.0, g = c.G / 255.0, b = c.B / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            double h = 0, s = 0, l = (max + min) / 2;
            if (max != min)
            {
                double d = max - min;
                s = l > 0.5 ? d / (2 - max - min) : d / (max + min);
                h = (max == r ? (g - b) / d + (g < b ? 6 : 0) : max == g ? (b - r) / d + 2 : (r - g) / d + 4) / 6;
            }
            l = Math.Max(0, Math.Min(1, l * brightness));
            double q = l < 0.5 ? l * (1 + s) : l + s - l * s;
            double p = 2 * l - q;
            return Color.FromArgb(c.A, HueToByte(p, q, h + 1.0 / 3), HueToByte(p, q, h), HueToByte(p, q, h - 1.0 / 3));
        }

        private static int HueToByte(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            double v = t < 1.0 / 6 ? p + (q - p) * 6 * t : t < 0.5 ? q : t < 2.0 / 3 ? p + (q - p) * (2.0 / 3 - t) * 6 : p;
            return (int)Math.Round(v * 255);
        }
    }
}
