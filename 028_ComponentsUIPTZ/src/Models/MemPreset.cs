/*
 * Keeps one PTZ memory preset of a camera: a thumbnail image, plus an alias and comment saved
 * beside it in a ".xml" file. GenerateThumbnailPath picks the file location from the camera's
 * global id, or falls back to the active session folder; loading, saving, snapshots and clearing
 * all use that path. Setting Alias or Comment writes the metadata and, while the camera is on
 * program or preview, refreshes its data link. UpdateThumbnail loads metadata with saving
 * suppressed, and publishes the Config XML page afterward.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using Framework.UI;
using Framework.UI.Video;
using Framework.UI.Video.Switcher.Thumbnail;
using Thumbnail = Framework.UI.Video.Switcher.Thumbnail.Thumbnail;

using Components.UI.Switcher;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.VideoControls;
using Components.UI.VideoControls.Entities;
using Components.UI.Config;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;
using Framework.UI.Localization;

namespace Components.UI.PTZ.Models
{
	public class MemPreset : Components.UI.VideoControls.PresetDock.MemPreset
	{
		private string _title;
		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				if (value == _title)
					return;

				_title = value;
				NotifyPropertyChanged("Title");
			}
		}

		private string _alias;
		public string Alias
		{
			get
			{
				return _alias;
			}
			set
			{
				if (_alias == value)
					return;
				_alias = value;
				NotifyPropertyChanged("Alias");
				NotifyPropertyChanged("DisplayIndexString");
				// The save is skipped while LoadMetadata is filling this property.
				SaveMetadata();
				if (Camera.TallyProgram || Camera.TallyPreview)
					Camera.UpdateDatalink(this);
			}
		}

		private string _comment;
		public string Comment
		{
			get
			{
				return _comment;
			}
			set
			{
				if (_comment == value)
					return;
				_comment = value;
				NotifyPropertyChanged("Comment");
				SaveMetadata();
				if (Camera.TallyProgram || Camera.TallyPreview)
					Camera.UpdateDatalink(this);
			}
		}

		/// <summary>
		/// True only while LoadMetadata runs, so the Alias and Comment setters do not write the
		/// file they are reading.
		/// </summary>
		private bool _dontSaveMetadata;
		public Camera Camera { get; private set; }

		/// <summary>
		/// The thumbnail and metadata are read as soon as the preset is built.
		/// </summary>
		public MemPreset(int index, string presetSaveName, Camera camera) : base(index, presetSaveName, "png")
		{
			Camera = camera;
			UpdateThumbnail();
		}

		/// <summary>
		/// Joins the global id parts into a folder path, skipping empty parts and any part equal to
		/// the camera Index. For example, {"sw", "3"} for camera 3 gives
		/// SharedSystem\Ptz\sw\{Index}.png. Without a usable id, it uses
		/// ActiveSession\{session}\Ptz\{camera}\{Index}.png. A ".jpg" is used when the ".png" is
		/// missing and the ".jpg" exists.
		/// </summary>
		public string GenerateThumbnailPath()
		{
			var global_id = Camera.GlobalId;
			if (global_id != null)
			{
				var dir_ext = "";

				var invalid_char = Path.GetInvalidFileNameChars();

				for (int i = 0; i < global_id.Length; i++)
				{
					string n = global_id[i];

					if (String.IsNullOrEmpty(n))
						continue;

					{
						int n_number = 0;

						// check to see if n is an integer
						if (String.IsNullOrEmpty(n) || !int.TryParse(n, out n_number) || n_number != Camera.Index)
						{
							// Characters not allowed in file names become '-', so each part forms
							// one folder level.
							foreach (char c in invalid_char)
								n = n.Replace(c, '-');

							dir_ext = Path.Combine(dir_ext, n);
						}
					}
				}

				if (!String.IsNullOrEmpty(dir_ext))
				{
					var ret = Path.Combine(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SharedSystem),
										String.Format("Ptz\\{0}\\{1}.png",
										dir_ext, Index));
					if (!File.Exists(ret))
					{
						var f = ret.Replace(".png", ".jpg");
						if (File.Exists(f))
							ret = f;
					}
					return ret;
				}
			}

			var output = Path.Combine(DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.ActiveSession),
				String.Format("{0}\\Ptz\\{1}\\{2}.png",
							SessionHandler.GetSessionHandler().GetSessionName(),
							Camera.Index,
							Index));
			if (!File.Exists(output))
			{
				var f = output.Replace(".png", ".jpg");
				if (File.Exists(f))
					output = f;
			}
			return output;
		}

		public void LoadMetadata()
		{
			var path = GenerateThumbnailPath();
			if (String.IsNullOrEmpty(path))
				return;

			_dontSaveMetadata = true;

			try
			{
				// Metadata sits beside the image, e.g. "5.png.xml".
				var meta_path = path + ".xml";

				if (!File.Exists(meta_path))
					return;

				var doc = XElement.Load(meta_path);

				var alias_elem = doc.Element("alias");
				if (alias_elem != null)
					Alias = alias_elem.Value.ToString();
				var comment_elem = doc.Element("comment");
				if (comment_elem != null)
					Comment = comment_elem.Value.ToString();
			}
			catch { }
			finally
			{
				_dontSaveMetadata = false;
			}
		}

		public void SaveMetadata()
		{
			if (_dontSaveMetadata)
				return;

			var path = GenerateThumbnailPath();
			if (String.IsNullOrEmpty(path))
				return;

			try
			{
				string meta_path = path;

				var directory = Path.GetDirectoryName(meta_path);
				if (!Directory.Exists(directory))
					Directory.CreateDirectory(directory);
				// A null Alias or Comment is written as an empty element; write errors are
				// ignored.
				new XElement("metadata",
						new XElement("alias", Alias ?? String.Empty),
						new XElement("comment", Comment ?? String.Empty)
					).Save(meta_path + ".xml");
			}
			catch (Exception) { }
		}

		public void UpdateThumbnail()
		{
			var path = GenerateThumbnailPath();
			if (String.IsNullOrEmpty(path))
				return;
			// The thumbnail URI is set before existence is checked, so a preset with no file still
			// points at where a snapshot would go.
			DefaultThumbUri = String.Format("file://{0}", path);
			RefreshThumbnail(true);

			// Empty means no image file is at the path right now.
			IsEmpty = String.IsNullOrEmpty(path) || !File.Exists(path);
			LoadMetadata();
			Config.UpdateXmlPage();
		}

		/// <summary>
		/// Creates the target folder, then captures a 480-wide frame of the camera's input. It
		/// returns without a snapshot when the camera has no input column or no switcher input
		/// number.
		/// </summary>
		public void SaveSnapshot()
		{
			var newfile = GenerateThumbnailPath();
			var dir = Path.GetDirectoryName(newfile);
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);

			if (Camera.Index < 0 || Camera.Index >= Config.InputColumns.Length ||
				Config.InputColumns[Camera.Index].SwitcherInputNumber == null)
				return;

			var col = Config.InputColumns[Camera.Index];

			// On SvsPro only Source columns are captured, addressed by their position among Source
			// columns sorted by ColumnIndex.
			if (Access.ProductType() == ProductType.SvsPro)
			{
				if (col.Type == ColumnType.Source)
				{
					var key_index = Components.UI.Switcher.ColumnList.GetColumnList(Components.UI.Switcher.Interfaces.Constants.ColumnType.Source)
						.OrderBy(x => x.ColumnIndex).ToList().IndexOf(col);

					TeeManager.SingletonInstance.TakeSnapshot(new TeeSource(TeeSourceType.Key, key_index),
						newfile, width: 480, optimizeforframe: true, usemiddle: true, callback: (_path, warning, error, data) =>
						{
							if (!String.IsNullOrEmpty(error))
								return;

							// After a successful capture, runs UpdateThumbnail on the UI thread
							// inside a change block. It repeats until ChangedAndSync on the
							// camera's model returns true.
							using (var block = new RootViewModel.ChangeBlock(Camera.Model))
								do
									NetUtilities.InvokeIfNecessary(() => UpdateThumbnail());
								while (!Camera.Model.ChangedAndSync(block));
						});
				}
			}
			else
			{
				TeeManager.SingletonInstance.TakeSnapshot(
					(col.Type == ColumnType.VideoSource ? Thumbnail.VideoSourceType.Bkg : Thumbnail.VideoSourceType.Key),
					col.SwitcherInputNumber.Value,
					newfile, width: 480, optimizeforframe: true, usemiddle: true, callback: (_path, warning, error, data) =>
					{
						if (!String.IsNullOrEmpty(error))
							return;

						using (var block = new RootViewModel.ChangeBlock(Camera.Model))
							do
								NetUtilities.InvokeIfNecessary(() => UpdateThumbnail());
							while (!Camera.Model.ChangedAndSync(block));
					});
			}
		}

		private bool _isEmpty = true;
		public override bool IsEmpty
		{
			get
			{
				return _isEmpty;
			}
			protected set
			{
				if (_isEmpty == value)
					return;

				_isEmpty = value;
				NotifyPropertyChanged("IsEmpty");
			}
		}

		/// <summary>
		/// Deletes only the image file, leaving its ".xml" metadata in place; the XML page is
		/// republished even when deletion fails.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			IsEmpty = true;

			var path = GenerateThumbnailPath();
			if (String.IsNullOrEmpty(path))
				return;

			try
			{
				File.Delete(path);
			}
			catch { }
			finally { Config.UpdateXmlPage(); }
		}

		/// <summary>
		/// Appends the alias when present, e.g. base "3" with alias "Wide" shows "3-Wide".
		/// </summary>
		public override string DisplayIndexString => string.IsNullOrEmpty(Alias) ? base.DisplayIndexString : base.DisplayIndexString + "-" + Alias;
	}
}
