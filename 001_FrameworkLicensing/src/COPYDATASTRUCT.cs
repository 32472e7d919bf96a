/*
 * Managed struct with a size, a pointer-sized value and a string marshalled as a pointer to an
 * ANSI string, for native interop.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Framework.Licensing.Data;

namespace Framework.Licensing;

public struct COPYDATASTRUCT {
    public int cbData;
    public IntPtr dwData;

    [MarshalAs(UnmanagedType.LPStr)]
    public string? lpData;
}
