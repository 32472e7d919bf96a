/*
 * Orders items by a string picked from each by the selector, passing both strings to
 * NativeMethods.StrCmpLogicalW and multiplying the result by the sort direction. It serves both
 * generic and non-generic sorting through the two Compare overloads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using Application.TORRALIX.DiscoveryService.UI.PInvoke;
using ReactiveUI;

namespace Application.TORRALIX.DiscoveryService.UI.Classes;

public class NaturalSortComparer<T> : IComparer, IComparer<T>
{
    private readonly Func<T, string> _selector;

    private readonly int _direction;

    public NaturalSortComparer(Func<T, string> selector, bool ascending = true)
    {
        _selector = selector ?? throw new ArgumentNullException("selector");
        // Stored as +1 or -1; multiplying every result by it turns descending order into a sign
        // flip.
        _direction = (ascending ? 1 : (-1));
    }

    public int Compare(T x, T y)
    {
        // Two null items are equal; one null item sorts first when ascending and last when
        // descending.
        if (x == null && y == null)
        {
            return 0;
        }

        if (x == null)
        {
            return -1 * _direction;
        }

        if (y == null)
        {
            return 1 * _direction;
        }

        string xText = _selector(x);
        string yText = _selector(y);
        // A null selected string is treated as empty on both sides, so the native call never gets
        // null.
        if (xText == null)
        {
            xText = "";
        }

        return NativeMethods.StrCmpLogicalW(xText, yText ?? "") * _direction;
    }

    /// <summary>
    /// Non-generic path: if either argument is not a T, null included, the pair is reported equal
    /// instead of throwing.
    /// </summary>
    public int Compare(object x, object y)
    {
        if (x is T typedX && y is T typedY)
        {
            return Compare(typedX, typedY);
        }

        return 0;
    }
}
