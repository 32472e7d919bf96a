/*
 * Monitors every registered surface with one periodic heartbeat, normally reached through the
 * LazyFlexHeartbeat singleton. The registered set, the 30-second PeriodicTimer and the
 * cancellation source are static, so all instances share them. StartHeartBeat recreates the timer
 * after disposal and starts the tick loop. On each tick, the loop compares a surface's last
 * incoming tick time with its previous outgoing tick time. A fresh surface gets an ack. A stale
 * one is marked comatose and shown as disconnected once per outage, then gets ack_enable.
 * StopAsync cancels and awaits the loop and then disposes the timer.
 */
using System;
using System.Timers;
using System.Threading;

using Components.UI.Switcher;
using Components.UI.Controls;
using Components.UI.Controls.Utilities;
using FrameWork.Win32Utilities;

using static Modules.UI.Shortcut_Delegates.NxGenCS.ProcessOutgoingMsgs;

using System.Threading.Tasks;
using System.Diagnostics;
using System.Collections.Generic;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public class LazyFlexHeartbeat : LazySingleton<BackgroundHeartbeat> { }
    public class BackgroundHeartbeat : IDisposable
    {
        public const int HeartbeatInterval = 30;
        /// <summary>
        /// A gap is judged stale when its seconds component reaches this value, or when its minutes
        /// component is at least 1.
        /// </summary>
        const int _considerMeChockingAfterSeconds = 45;
        public bool IsEnabled { get; set; }
        public bool IsTicking { get; set; }
        bool isDisposed = false;
        public HashSet<IFlexCS> FlexCAsses => _flexCSes;
        /// <summary>
        /// A HashSet, so registering the same surface twice keeps one entry.
        /// </summary>
        static readonly HashSet<IFlexCS> _flexCSes = new();

        private Task _timerTask = null;

        static PeriodicTimer _timer = new(TimeSpan.FromSeconds(HeartbeatInterval));
        static CancellationTokenSource _cts = new();

        ~BackgroundHeartbeat()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only an explicit Dispose releases the static timer and token source; the finalizer path
        /// just marks this instance as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            if (disposing)
            {
                _cts.Dispose();
                _timer.Dispose();
            }
            isDisposed = true;
        }

        /// <summary>
        /// Each call starts a new loop task and overwrites _timerTask. The timer and token source
        /// are replaced only after disposal, so a second start without a stop runs two loops on the
        /// same timer.
        /// </summary>
        public void StartHeartBeat()
        {
            if (isDisposed)
            {
                _timer = new(TimeSpan.FromSeconds(HeartbeatInterval));
                _cts = new();
                isDisposed = false;
            }
            IsTicking = true;
            _timerTask = DoHeartBeatAckAsync();
            Trace.WriteLineIf(NxGenCS.PrintHeartTick, $"{"HeartBeat"}:{"Ticking"}", "FlexDual");
            FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{"Start FlexDual Heartbeat"}:{string.Empty}", "FlexCS");
        }

        /// <summary>
        /// Cancellation through _cts ends the loop quietly. For a surface with no incoming tick
        /// time yet, only ack_enable is sent and the comatose flags are left as they are.
        /// </summary>
        private async Task DoHeartBeatAckAsync()
        {
            try
            {
                while (await _timer.WaitForNextTickAsync(_cts.Token))
                {
                    foreach (IFlexCS iflexcs in _flexCSes)
                    {
                        bool? _check = CheckHeartTickPulse(iflexcs);
                        if (_check.HasValue)
                        {
                            if (_check.Value)
                            {
                                ProcessOutgoingMessage(iflexcs, MsgType.ack);
                                if (iflexcs.IsComatose)
                                {
                                    iflexcs.IsComatose = false;
                                    iflexcs.IsComatoseNotified = false;
                                }
                            }
                            else
                            {
                                // IsComatoseNotified keeps the disconnect display to one per
                                // outage. It is cleared when a healthy tick arrives or when
                                // EnableAckForFlexCs runs with resetFlags true.
                                if (!iflexcs.IsComatoseNotified)
                                {
                                    LazyFlexHeartbeat.Instance.EnableAckForFlexCs(iflexcs, false);
                                    iflexcs.IsComatose = true;
                                    iflexcs.IsComatoseNotified = true;
                                    iflexcs.ShowFlexSurfaceDisConnected();
                                    Trace.WriteLineIf(NxGenCS.PrintHeartTick, $"{iflexcs.SurfaceID}:{"flexdual not ticking"}", "FlexDual");
                                }
                            }
                        }
                        else
                        {
                            LazyFlexHeartbeat.Instance.EnableAckForFlexCs(iflexcs, false);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Returns null when no incoming tick has been recorded. Otherwise it stamps
        /// OutHeartTickTime with the current time. The gap is measured from the incoming tick to
        /// the previous outgoing stamp, or to now if there was none. For example, an incoming tick
        /// 40 s before the previous stamp counts as healthy, 50 s as stale, and 75 s (1 minute) as
        /// stale.
        /// </summary>
        private bool? CheckHeartTickPulse(IFlexCS iflexcs)
        {
            bool? _checkValue = null;
            DateTime currentTime = default;
            if (!iflexcs.IncHeartTickTime.IsEmpty())
            {
                currentTime = iflexcs.IncHeartTickTime;
            }
            if (!currentTime.IsEmpty())
            {
                // check if last incoming heartbeat ack matches outgoing heart beat ack
                // every 30 secs or so
                DateTime last = DateTime.Now;
                if (!iflexcs.OutHeartTickTime.IsEmpty())
                {
                    last = iflexcs.OutHeartTickTime;
                }
                iflexcs.OutHeartTickTime = DateTime.Now;
                TimeSpan ts = last.Subtract(currentTime);
                if ((ts.Duration().Minutes >= 1) || (ts.Duration().Seconds >= _considerMeChockingAfterSeconds))
                {
                    _checkValue = false;
                }
                else
                {
                    _checkValue = true;
                }
            }
            return _checkValue;
        }

        /// <summary>
        /// async void: exceptions from awaiting the timer task are not observed by the caller, and
        /// disposing afterwards stops the shared timer until StartHeartBeat creates a new one.
        /// </summary>
        public async void StopAsync()
        {
            // This checks the singleton's IsTicking. IsTicking is cleared before the null check,
            // so a stop with no started task still marks the heartbeat as not ticking.
            if (LazyFlexHeartbeat.Instance.IsTicking)
            {
                IsTicking = false;
                if (_timerTask == null)
                {
                    return;
                }
                _cts.Cancel();
                await _timerTask;
                Dispose();
                System.Diagnostics.Trace.WriteLine("Flex HEartbeat was cancelled");
            }
        }
        public void AddFlexCs(IFlexCS iflexcs)
        {
            _flexCSes.Add(iflexcs);
        }

        //Enable Acks for batched flexes
        public void EnableAckForFlexCs(IFlexCS iflexcs, bool resetFlags = true)
        {
            bool isThere = false;
            foreach (IFlexCS _iflex in _flexCSes)
            {
                if (iflexcs == _iflex)
                {
                    isThere = true;
                    break;
                }
            }
            if (isThere)
            {
                if (resetFlags)
                {
                    iflexcs.IsComatose = false;
                    iflexcs.IsComatoseNotified = false;
                }
                if (NxGenCS.SendHeartTick)
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{DateTime.Now.ToString("hh:mm:ss")}:{"ack_enable+"}", "FlexCSHeartbeat");
                    ProcessOutgoingMessage(iflexcs, MsgType.ack_enable);
                    // if Timer was Stopped restart
                    if (!LazyFlexHeartbeat.Instance.IsTicking)
                    {
                        LazyFlexHeartbeat.Instance.StartHeartBeat();
                    }
                }
            }
        }
        //Disable Acks for batched flexes
        public void DisableAckForFlexCs(IFlexCS iflexcs)
        {
            bool isThere = false;
            foreach (IFlexCS _iflex in _flexCSes)
            {
                if (iflexcs == _iflex)
                {
                    isThere = true;
                    break;
                }
            }
            if (isThere)
            {
                FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput($"{iflexcs.SurfaceID}:{"ack_disable-"}", "FlexCS");
                ProcessOutgoingMessage(iflexcs, MsgType.ack_disable);
            }
        }
    }
}
