// Replacement for Components.UI.Controls' pair of values (Pair), written from its callers.
using System.Collections.Generic;

namespace Components.UI.Controls
{
    /// <summary>
    /// Two values; two pairs are equal when both values are.
    /// </summary>
    public class Pair<TFirst, TSecond>
    {
        public TFirst First { get; set; }
        public TSecond Second { get; set; }

        /// <summary>Both values unset, for an initializer that sets them.</summary>
        public Pair()
        {
        }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        /// <summary>Sets both values.</summary>
        public void Update(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }

        public override bool Equals(object obj)
        {
            return obj is Pair<TFirst, TSecond> other
                && EqualityComparer<TFirst>.Default.Equals(First, other.First)
                && EqualityComparer<TSecond>.Default.Equals(Second, other.Second);
        }

        public override int GetHashCode()
        {
            return System.HashCode.Combine(First, Second);
        }
    }
}
