using System;
using System.IO;
using System.Linq;
using Components.UI.Config.Config2;
using Framework.UI.Admin;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// What the cleanup needs of a replay session (the session's show): its name, the drives that
	/// record its inputs and the name of each recorded file.
	/// </summary>
	public class ShowReader
	{
		private readonly Show m_show;

		/// <param name="session">The session's folder, &lt;sessions folder&gt;\&lt;name&gt;.</param>
		public ShowReader(string session)
		{
			string folder = session.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			m_show = Show.Load(Path.GetDirectoryName(folder), Path.GetFileName(folder));
			SessionName = m_show?.Name ?? Path.GetFileName(folder);

			// Inputs are numbered from 1 without gaps; the count ends at the first input that no
			// drive of the show records. A session without a show records no input.
			while (m_show != null && Enumerable.Range(0, m_show.DriveCount).Any(drive => m_show.IsDriveRecordingInputNo(drive, MaxRecordingInput + 1)))
			{
				MaxRecordingInput++;
			}
		}

		public string SessionName { get; }

		/// <summary>
		/// The number of recorded inputs; inputs run from 1 to it.
		/// </summary>
		public int MaxRecordingInput { get; }

		/// <summary>
		/// The name of one recorded file: {0} is the input (from 1) and {1} the track.
		/// </summary>
		public string FilenameFormat
		{
			get { return m_show?.RecordedFilenameFormat ?? ""; }
		}

		/// <summary>
		/// The first drive of the show, of those that are there, that records the input (from 1);
		/// null when none does.
		/// </summary>
		public NTDriveInfo RecordingDrive(int input)
		{
			for (int drive = 0; m_show != null && drive < m_show.DriveCount; drive++)
			{
				if (m_show.IsDriveRecordingInputNo(drive, input) && m_show.IsDriveMounted(drive))
				{
					return new NTDriveInfo(Path.GetPathRoot(m_show.GetSessionPathOnDrive(drive)));
				}
			}
			return null;
		}

		/// <summary>
		/// The drive of this machine whose volume label is the one given (labels ignore case);
		/// null when no ready drive has it.
		/// </summary>
		public NTDriveInfo RecordingDrive(string driveLabel)
		{
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				if (drive.IsReady && string.Equals(drive.VolumeLabel, driveLabel, StringComparison.OrdinalIgnoreCase))
				{
					return new NTDriveInfo(drive);
				}
			}
			return null;
		}
	}
}
