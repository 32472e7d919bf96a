// The PTZ rules that touch no WPF type, taken out of MemPreset and Config (whose bases are WPF
// objects) so that they run on their own: the preset files' paths, their metadata files, the
// camera selection mask and the preview feedback.
using System;
using System.IO;
using System.Xml.Linq;

namespace Components.UI.PTZ.Models
{
	/// <summary>Where a camera preset's thumbnail lives (MemPreset.GenerateThumbnailPath).</summary>
	public static class PtzThumbnailPaths
	{
		/// <summary>
		/// With an identity (GlobalId), the path is &lt;sharedSystem&gt;\Ptz\&lt;parts&gt;\&lt;preset&gt;.png,
		/// made of the identity's parts without the empty ones and any part equal to the camera
		/// index, each with the characters a file name cannot hold replaced by '-'. Without an
		/// identity (or when no part is left) it is
		/// &lt;activeSession&gt;\&lt;session&gt;\Ptz\&lt;camera&gt;\&lt;preset&gt;.png. An existing .jpg of the same
		/// name is taken when the .png does not exist.
		/// </summary>
		public static string Generate(string[] globalId, int cameraIndex, int presetIndex,
			string sharedSystemDirectory, string activeSessionDirectory, string sessionName)
		{
			if (globalId != null)
			{
				var dir_ext = "";

				var invalid_char = Path.GetInvalidFileNameChars();

				for (int i = 0; i < globalId.Length; i++)
				{
					string n = globalId[i];

					if (String.IsNullOrEmpty(n))
						continue;

					{
						int n_number = 0;

						// check to see if n is an integer
						if (String.IsNullOrEmpty(n) || !int.TryParse(n, out n_number) || n_number != cameraIndex)
						{
							foreach (char c in invalid_char)
								n = n.Replace(c, '-');

							dir_ext = Path.Combine(dir_ext, n);
						}
					}
				}

				if (!String.IsNullOrEmpty(dir_ext))
				{
					return PreferJpg(Path.Combine(sharedSystemDirectory ?? string.Empty, "Ptz", dir_ext, presetIndex + ".png"));
				}
			}

			return PreferJpg(Path.Combine(activeSessionDirectory ?? string.Empty, sessionName ?? string.Empty, "Ptz",
				cameraIndex.ToString(), presetIndex + ".png"));
		}

		private static string PreferJpg(string png)
		{
			if (!File.Exists(png))
			{
				var jpg = Path.ChangeExtension(png, ".jpg");
				if (File.Exists(jpg))
					return jpg;
			}
			return png;
		}
	}

	/// <summary>
	/// A preset's alias and comment, kept beside its thumbnail in "&lt;thumbnail&gt;.xml" as
	/// &lt;metadata&gt;&lt;alias/&gt;&lt;comment/&gt;&lt;/metadata&gt;.
	/// </summary>
	public static class PtzPresetMetadata
	{
		public static string MetadataPath(string thumbnailPath) => thumbnailPath + ".xml";

		/// <summary>Writes the file, making its folder; a null alias or comment is written empty.</summary>
		public static void Save(string thumbnailPath, string alias, string comment)
		{
			string meta_path = thumbnailPath;

			var directory = Path.GetDirectoryName(meta_path);
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				Directory.CreateDirectory(directory);
			new XElement("metadata",
					new XElement("alias", alias ?? String.Empty),
					new XElement("comment", comment ?? String.Empty)
				).Save(MetadataPath(meta_path));
		}

		/// <summary>
		/// Reads the file: false when there is none; an element that is missing gives null (the
		/// preset keeps what it has).
		/// </summary>
		public static bool Load(string thumbnailPath, out string alias, out string comment)
		{
			alias = null;
			comment = null;
			var meta_path = MetadataPath(thumbnailPath);

			if (!File.Exists(meta_path))
				return false;

			var doc = XElement.Load(meta_path);

			var alias_elem = doc.Element("alias");
			if (alias_elem != null)
				alias = alias_elem.Value.ToString();
			var comment_elem = doc.Element("comment");
			if (comment_elem != null)
				comment = comment_elem.Value.ToString();
			return true;
		}
	}

	/// <summary>The camera selection as the surfaces share it, and the preview row's feedback.</summary>
	public static class PtzSelection
	{
		/// <summary>
		/// The one-bit mask of a camera index, for example index 3 gives 8; index -1 gives 0.5,
		/// which Convert rounds to 0 (no camera).
		/// </summary>
		public static long CameraMask(int index)
		{
			return Convert.ToInt64(Math.Pow(2, index));
		}

		/// <summary>
		/// The highest set bit within the camera count; a mask of 0 (or none within the count)
		/// gives -1.
		/// </summary>
		public static int CameraIndexFromMask(long mask, int cameraCount)
		{
			var cam_index = -1;
			for (int s = 0; s < cameraCount; s++)
			{
				if (((long)Math.Pow(2, s) & mask) > 0)
					cam_index = s;
			}
			return cam_index;
		}

		/// <summary>
		/// The input number of a preview row feedback "inputN" (N counted from 1, the word in any
		/// case), or null when the text is not of that form.
		/// </summary>
		public static int? ParseInputFeedback(string feedback)
		{
			if (feedback == null)
				return null;

			if (!feedback.StartsWith("input", StringComparison.OrdinalIgnoreCase))
				return null;

			int index;
			if (!int.TryParse(feedback.Remove(0, "input".Length), out index))
				return null;
			return index;
		}
	}
}
