/*
 * Stores the session's video and audio format, which is given once at construction and exposed
 * read-only, and derives the frame rate from its numerator and denominator. Only the default
 * lengths for stills and transitions can be changed later, and setting the transition length also
 * updates PlayListItem's static default transition duration. A thumbnail-recording feature flag is
 * read once from the framework settings.
 */
using System;
using System.Timers;

namespace Modules2.Replay.WPF
{
  public class SessionSettings
  {
    private int m_frame_rate_num;
    private int m_frame_rate_den;
    private double m_frame_rate;
    private int m_xres;
    private int m_yres;
    private double m_aspect_ratio;
    private bool m_b_interlaced;
    private int m_sample_rate;
    private int m_no_channels;
    private double m_default_length_stills;
    private double m_default_length_transitions;

    public Double FrameRate
    {
      get { return m_frame_rate; }
    }

    public int FrameRateNum
    {
      get { return m_frame_rate_num; }
    }

    public int FrameRateDen
    {
      get { return m_frame_rate_den; }
    }

    public int XRes
    {
      get { return m_xres; }
    }
    public int YRes
    {
      get { return m_yres; }
    }

    public Double AspectRatio
    {
      get { return m_aspect_ratio; }
    }

    public bool Interlaced
    {
      get { return m_b_interlaced; }
    }

    public int SampleRate
    {
      get { return m_sample_rate; }
    }
    public int NoChannels
    {
      get { return m_no_channels; }
    }

    public Double DefaultLengthStills
    {
      get { return m_default_length_stills; }
      set{ m_default_length_stills = value; }
    }

    public Double DefaultLengthTransitions
    {
      get { return m_default_length_transitions; }
      // The chained assignment stores the value here and in the static
      // PlayListItem.ms_default_transition_duration, which every PlayListItem shares.
      set { m_default_length_transitions = Modules2.Replay.WPF.PlayListItem.ms_default_transition_duration = value; }
    }

    public bool Feature_RecordThumbnails { get; private set; }

    public SessionSettings(
      int frame_rate_n, int frame_rate_d, int xres, int yres, Double aspect_ratio, bool b_interlaced, int sample_rate, int no_channels,
      Double default_length_stills, Double default_length_transitions
      )
    {
      // A zero denominator is replaced by 1, so FrameRate equals the numerator instead of infinity
      // or NaN. For example, 25/0 gives 25.0.
      if (frame_rate_d == 0)
        frame_rate_d = 1;

      m_frame_rate_num = frame_rate_n;
      m_frame_rate_den = frame_rate_d;
      // Both operands are cast to Double before dividing, so 30000/1001 gives about 29.97 instead
      // of the integer 29.
      m_frame_rate = (Double)frame_rate_n / (Double)frame_rate_d;
      m_xres = xres;
      m_yres = yres;
      m_aspect_ratio = aspect_ratio;
      m_b_interlaced = b_interlaced;
      m_sample_rate = sample_rate;
      m_no_channels = no_channels;
      m_default_length_stills = default_length_stills;
      // Assigning through the property also sets PlayListItem's static default during
      // construction.
      this.DefaultLengthTransitions = default_length_transitions;

      // The flag is true only when the setting is exactly "true".
      this.Feature_RecordThumbnails = FrameWork.Versions.CLR.Access.Setting("/features/record_thumbnails") == "true";
    }
  }
}
