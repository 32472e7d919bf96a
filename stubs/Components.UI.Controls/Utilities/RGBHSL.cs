// Replacement for Components.UI.Controls' colour helper (RGBHSL), written from its callers.
using System;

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
    }
}
