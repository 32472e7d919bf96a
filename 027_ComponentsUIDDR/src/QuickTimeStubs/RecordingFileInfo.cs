/*
 * Wraps the QuickTime RecordingFileInfo. Each instance is created through a delegate that the
 * static constructor emits once, and the wrapper exposes the stream and duration queries with
 * false or 0 as defaults when no instance is held. With keep-alive on, wrappers for the same path
 * (compared case-insensitively) share one cached instance and a per-path reference count.
 * Disposing the last such wrapper schedules release through that path's debouncer, and the release
 * is skipped if another wrapper has opened the path by the time it runs. Without keep-alive, each
 * wrapper disposes its own instance at once.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using Components.UI.Controls.Utilities;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace Components.UI.DDR.QuickTimeStubs
{
    public class RecordingFileInfo : IDisposable
    {
        private static readonly Type type;

        private IDisposable instance;
        private static Delegate @delegate;

        private static System.Func<string, Processing.QuickTime.CLR.RecordingFileInfo> ctorInvoker;

        // the "KeepInstanceAlive" experimental feature
        // some demuxers (e.g. Dshow using AviSplitter) might slowdown from loading and unloading the same file multiple times (especially if using a on-HDD file).
        // thats because it might store a file header cache, and if you unload the file it might lose the cache.
        private static ConcurrentDictionary<string, (DebounceDispatcher debounce, Processing.QuickTime.CLR.RecordingFileInfo inst)> _keepRecFileInfoAlive;
        private readonly string _path;
        /// <summary>
        /// Delay handed to the path's debouncer before a cached instance is released.
        /// </summary>
        private const int _timerDelayDespose = 135;
        /// <summary>
        /// Number of live keep-alive wrappers per path; the constructor raises it and Dispose
        /// lowers it once per wrapper.
        /// </summary>
        private static readonly ConcurrentDictionary<string, int> _keepAliveRefs = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Set only when this wrapper added to the count, so a second Dispose call does not lower
        /// the count again.
        /// </summary>
        private bool _counted;
        public bool UseKeepAlive { get; set; }

        /// <summary>
        /// Of these three fields, only ctorInvoker is assigned here, so this is true once the
        /// static constructor built it. Any exception there is swallowed and leaves it false.
        /// </summary>
        public static bool Available => type != null || ctorInvoker != null || @delegate != null;

        static RecordingFileInfo()
        {
            try
            {
                var _ctor = typeof(Processing.QuickTime.CLR.RecordingFileInfo).GetConstructor(new Type[] { typeof(string) });

                // The emitted body loads the path argument, calls the string constructor and
                // returns the new object, acting like path => new RecordingFileInfo(path).
                var method = new DynamicMethod(
                    "CreateRecordingFileInfo",
                    typeof(Processing.QuickTime.CLR.RecordingFileInfo),
                    new Type[] { typeof(string) },
                    restrictedSkipVisibility: false
                );

                ILGenerator il = method.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Newobj, _ctor);
                il.Emit(OpCodes.Ret);

                ctorInvoker = (System.Func<string, Processing.QuickTime.CLR.RecordingFileInfo>)method.CreateDelegate(typeof(System.Func<string, Processing.QuickTime.CLR.RecordingFileInfo>));
                _keepRecFileInfoAlive = new ConcurrentDictionary<string, (DebounceDispatcher, Processing.QuickTime.CLR.RecordingFileInfo)>(StringComparer.OrdinalIgnoreCase);
            }
            catch { }
        }

        public RecordingFileInfo(string path, bool useKeepAlive = false)
        {
            _path = path;
            UseKeepAlive = useKeepAlive;
            // A cached instance for the path is reused; otherwise a new one is created and, with
            // keep-alive on, stored in the cache if no entry exists yet.
            if (useKeepAlive && _keepRecFileInfoAlive.TryGetValue(path, out var _valRec))
            {
                instance = _valRec.inst; // reuse the same instance
            }
            else
            {
                instance = ctorInvoker(path);
            }
            if(useKeepAlive && !_keepRecFileInfoAlive.ContainsKey(path))
                _keepRecFileInfoAlive.TryAdd(path, (new DebounceDispatcher(), (Processing.QuickTime.CLR.RecordingFileInfo)instance));// store the instance for future use, so we wont have to reload it from the HDD
            if (useKeepAlive)
            {
                _keepAliveRefs.AddOrUpdate(path, 1, (k, c) => c + 1);
                _counted = true;
            }
        }

        /// <summary>
        /// These queries read the held instance and fall back to false or 0 once this wrapper has
        /// released it.
        /// </summary>
        public bool HasPreviewStream() => (instance as Processing.QuickTime.CLR.RecordingFileInfo)?.HasPreviewStream() ?? false;
        public bool HasVideoIndexStream() => (instance as Processing.QuickTime.CLR.RecordingFileInfo)?.HasVideoIndexStream() ?? false;
        public bool CanPlayWhileRecording() => (instance as Processing.QuickTime.CLR.RecordingFileInfo)?.CanPlayWhileRecording() ?? false;
        public bool IsRecording() => (instance as Processing.QuickTime.CLR.RecordingFileInfo)?.IsRecording() ?? false;
        public double Duration()
        {
            return (instance as Processing.QuickTime.CLR.RecordingFileInfo)?.Duration() ?? 0d;
        }

        public void Dispose()
        {
            if (_counted)
            {
                _counted = false;
                // AddOrUpdate returns the lowered count. With two wrappers on one path the count
                // is 2: the first Dispose leaves 1 and returns without touching the shared
                // instance, and the second reaches 0 and goes on.
                if (_keepAliveRefs.AddOrUpdate(_path, 0, (k, c) => c - 1) > 0)
                {
                    instance = null; // still used by other wrappers of the same path
                    return;
                }
            }
            if (UseKeepAlive && _keepRecFileInfoAlive.TryGetValue(_path, out var _val))
            {
                _val.debounce.Debounce(_timerDelayDespose, (p) =>// remove the key only if there were no momentary open recordings in a given interval
                {
                    // The count is read when the callback runs, not when Dispose ran, so a wrapper
                    // opened on the path during the delay keeps the cached instance.
                    if (_keepAliveRefs.TryGetValue(_path, out var users) && users > 0)
                        return;
                    if (_keepRecFileInfoAlive.TryRemove(_path, out _))
                    {
                        instance?.Dispose();
                        instance = null;
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine(_path, "_keepRecFileInfoAlive");
                    }
                });
            }
            else
            {
                // Without keep-alive, the wrapper owns its instance and disposes it immediately.
                instance?.Dispose();
                instance = null;
            }
        }
    }
}
