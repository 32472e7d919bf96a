// Replacement for Components.UI.Controls' sequence helper (ForEach), written from its callers.
using System;
using System.Collections.Generic;

namespace Components.UI.Controls
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }
    }
}
