// Replacement for Framework.UI's MathUtilities, written from its callers.
using System;

namespace Framework.UI
{
    public static class MathUtilities
    {
        /// <summary>
        /// The ratio in lowest terms (1920x1080 gives 16:9); a pair with a zero stays as it is.
        /// </summary>
        public static Tuple<int, int> Simplify(Tuple<int, int> ratio)
        {
            int a = Math.Abs(ratio.Item1);
            int b = Math.Abs(ratio.Item2);
            while (b != 0)
            {
                int remainder = a % b;
                a = b;
                b = remainder;
            }
            return a == 0 ? ratio : new Tuple<int, int>(ratio.Item1 / a, ratio.Item2 / a);
        }
    }
}
