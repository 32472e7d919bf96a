using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// One clip of a clip list: its times are in seconds, counted like its track's start, and
	/// each &lt;setting alias=...&gt; names the clip on one input, in input order.
	/// </summary>
	public class ClipDetails
	{
		private readonly double m_frame_rate;
		private readonly double m_start;
		private readonly double m_in;
		private readonly double m_out;

		public ClipDetails(XElement clip)
		{
			ClipID = (int?)clip.Attribute("id") ?? 0;
			TrackNum = (int?)clip.Attribute("track") ?? -1;
			FilePath = (string)clip.Attribute("path");
			// An input without a name has no alias attribute; it counts as unnamed.
			AliasList = clip.Elements("setting").Select(setting => (string)setting.Attribute("alias") ?? "").ToList();

			m_frame_rate = (double?)clip.Attribute("frame_rate") ?? 1.0;
			m_start = (double?)clip.Attribute("start") ?? 0;
			m_in = (double?)clip.Attribute("in") ?? 0;
			m_out = (double?)clip.Attribute("out") ?? 0;
		}

		public int ClipID { get; }

		/// <summary>
		/// The recorded track, or -1 for a clip of a file (FilePath).
		/// </summary>
		public int TrackNum { get; }

		/// <summary>
		/// The file of a clip that is not recorded, as the session saves it ("?label?path" or
		/// "*0*relative path"); null for a recorded clip.
		/// </summary>
		public string FilePath { get; }

		public List<string> AliasList { get; }

		/// <summary>
		/// The in and out frames of the clip in its source file, which starts at the track's
		/// start.
		/// </summary>
		public (int inFrame, int outFrame) GetInOutFrames(string source_filename)
		{
			return (FrameOf(m_in, m_start, m_frame_rate), FrameOf(m_out, m_start, m_frame_rate));
		}

		/// <summary>
		/// The frame of a time, counted from the start; a clip still open (out at the largest
		/// time) ends at the largest frame.
		/// </summary>
		internal static int FrameOf(double time, double start, double frame_rate)
		{
			double frame = Math.Round((time - start) * frame_rate);
			return frame >= int.MaxValue ? int.MaxValue : (int)frame;
		}
	}
}
