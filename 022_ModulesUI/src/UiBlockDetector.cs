using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

using FrameWork.Win32Utilities;

namespace Modules.UI
{
    /// <summary>
    /// Watches the dispatcher of the thread that creates it: a timer thread posts a probe every
    /// threshold and logs each time the dispatcher took longer than the threshold to run it.
    /// </summary>
    public sealed class UiBlockDetector : IDisposable
    {
        private readonly Dispatcher m_Dispatcher;
        private readonly int m_ThresholdMs;
        private readonly Timer m_Timer;
        private int m_ProbePending;

        public UiBlockDetector(int thresholdMs)
        {
            m_Dispatcher = Dispatcher.CurrentDispatcher;
            m_ThresholdMs = thresholdMs;
            m_Timer = new Timer(_ => Probe(), null, thresholdMs, thresholdMs);
        }

        private void Probe()
        {
            // One probe at a time: while the dispatcher is blocked no further probes queue up.
            if (Interlocked.Exchange(ref m_ProbePending, 1) == 1)
                return;

            var watch = Stopwatch.StartNew();
            m_Dispatcher.BeginInvoke(DispatcherPriority.Send, new Action(() =>
            {
                watch.Stop();
                if (watch.ElapsedMilliseconds > m_ThresholdMs)
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"UI thread blocked for {watch.ElapsedMilliseconds} ms", "UIBLOCK");
                }
                Interlocked.Exchange(ref m_ProbePending, 0);
            }));
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }
}
