using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Framework.UI.Admin;

namespace PrisaDex.SessionCleanup
{
	/// <summary>
	/// The product's folders for sessions and for media clips, each relative to a drive's root and
	/// ending with a separator (for example "3PLAY\Sessions\"), so that they can be combined with
	/// every drive.
	/// </summary>
	public class ConfigPaths
	{
		public ConfigPaths(string sessions, string mediaClips)
		{
			Sessions = sessions;
			MediaClips = mediaClips;
		}

		public string Sessions { get; }

		public string MediaClips { get; }

		/// <summary>
		/// The "sessions" and "clips" folders that this machine's product names in its launcher
		/// script (a resource of Framework.UI.Admin), or null when the product, its script or one
		/// of the two folders is not found.
		/// </summary>
		public static ConfigPaths LoadProductConfigPaths()
		{
			try
			{
				ProductConfig product = ProductConfigRetriever.GetProductConfig(ProductConfigRetriever.ProductName);
				if (product == null)
				{
					return null;
				}

				XElement launcher;
				Uri script = new Uri("pack://application:,,,/Framework.UI.Admin;component/" + product.LauncherScriptPath);
				using (var reader = new StreamReader(System.Windows.Application.GetResourceStream(script).Stream))
				{
					launcher = XElement.Parse(reader.ReadToEnd());
				}

				string sessions = FolderOnDrive(launcher, "sessions");
				string clips = FolderOnDrive(launcher, "clips");
				if (sessions == null || clips == null)
				{
					return null;
				}
				return new ConfigPaths(sessions, clips);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("LoadProductConfigPaths: " + ex.Message);
				return null;
			}
		}

		/// <summary>
		/// The path of the launcher's dir of that tag without its drive root, for example
		/// "C:\3PLAY\Sessions" gives "3PLAY\Sessions\".
		/// </summary>
		private static string FolderOnDrive(XElement launcher, string tag)
		{
			string path = (string)launcher.Descendants("dir").FirstOrDefault(dir => (string)dir.Attribute("tag") == tag)?.Attribute("path");
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			string folder = path.Substring(Path.GetPathRoot(path).Length);
			return folder.EndsWith("\\") ? folder : folder + "\\";
		}
	}
}
