/*
 * Holds a camera pan, tilt and zoom position together with a string timecode and a numeric UI
 * timecode.
 */
namespace Modules2.Replay.WPF
{
  public class PtzValue
  {
    public double Zoom { get; set; }
    public double Pan { get; set; }
    public double Tilt { get; set; }
    public string RealTimecode { get; set; }

    public double UITimecode { get; set; }

    public PtzValue()
    {
    }

    public PtzValue(double pan, double tilt, double zoom, string realTimecode, double timecode)
    {
      // Only this constructor clamps: pan and tilt to -1..1, zoom to 0..1; the copy constructor,
      // Update and the setters store values as given.
      trim(ref pan, -1, 1);
      trim(ref tilt, -1, 1);
      trim(ref zoom, 0, 1);
      Pan = pan;
      Tilt = tilt;
      Zoom = zoom;
      UITimecode = timecode;
      RealTimecode = realTimecode;
    }

    public PtzValue(PtzValue value)
    {
      this.Pan = value.Pan;
      this.Tilt = value.Tilt;
      this.Zoom = value.Zoom;
      this.UITimecode = value.UITimecode;
      this.RealTimecode = value.RealTimecode;
    }

    /// <summary>
    /// Copies only the position; both timecodes keep their current values.
    /// </summary>
    public void Update(PtzKeyframe value)
    {
      this.Pan = value.Pan;
      this.Tilt = value.Tilt;
      this.Zoom = value.Zoom;
    }

    /// <summary>
    /// Example: 1.4 becomes 1, and -0.2 with range 0..1 becomes 0; NaN fails both comparisons and
    /// is kept.
    /// </summary>
    private static void trim(ref double value, double lm, double ul)
    {
      if (value < lm)
      {
        value = lm;
        return;
      }

      if (value > ul)
      {
        value = ul;
      }
    }
  }
}
