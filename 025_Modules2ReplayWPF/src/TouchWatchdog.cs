/*
 * One-shot timer: Elapsed fires once unless Feed restarts the countdown first.
 */
using System.Timers;

namespace Modules2.Replay.WPF
{
  public sealed class TouchWatchdog : Timer
  {
    public TouchWatchdog(int interval)
    {
      this.Interval = interval;
      this.AutoReset = false;
    }

    public void Feed()
    {
      this.Stop();
      this.Start();
    }
  }
}
