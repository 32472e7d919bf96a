using System.Xml.Linq;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// One item of a playlist: a recorded track of one input, or a file. Its times are in seconds,
	/// counted like its source's start.
	/// </summary>
	public class PlayListClip
	{
		private readonly double m_frame_rate;
		private readonly double m_start;
		private readonly double m_in;
		private readonly double m_out;

		public PlayListClip(XElement item)
		{
			ItemID = (string)item.Attribute("id");
			// An item saved without a name is unnamed.
			Name = (string)item.Attribute("name") ?? "";
			TrackNum = (int?)item.Attribute("track_num") ?? -1;
			// The replay saves the input from 0 (-1 for none); here inputs count from 1, as in a
			// clip list and in the recorded file names.
			int input = (int?)item.Attribute("input_num") ?? -1;
			InputNum = input >= 0 ? input + 1 : -1;
			FilePath = (string)item.Attribute("file_path");

			m_frame_rate = (double?)item.Attribute("frame_rate") ?? 1.0;
			m_start = (double?)item.Attribute("start") ?? 0;
			m_in = (double?)item.Attribute("in") ?? 0;
			m_out = (double?)item.Attribute("out") ?? 0;
		}

		public string ItemID { get; }

		public string Name { get; }

		/// <summary>
		/// The recorded track, or -1 for an item of a file (FilePath).
		/// </summary>
		public int TrackNum { get; }

		/// <summary>
		/// The recorded input, from 1; -1 for none.
		/// </summary>
		public int InputNum { get; }

		/// <summary>
		/// The item's file as the session saves it ("?label?path" or "*0*relative path"); null for
		/// a recorded item.
		/// </summary>
		public string FilePath { get; }

		/// <summary>
		/// The in and out frames of the item in its source file.
		/// </summary>
		public (int inFrame, int outFrame) GetInOutFrames(string source_filename)
		{
			return (ClipDetails.FrameOf(m_in, m_start, m_frame_rate), ClipDetails.FrameOf(m_out, m_start, m_frame_rate));
		}
	}
}
