/*
 * Models a local media file as an input source. The path-taking constructors derive the name and
 * display label from the path and take an increasing Id from a counter shared by all instances.
 * The player helpers push a file name, play or stop request to a player inside a change block that
 * is retried until the player's owner syncs it. AddThumbnail queues the model with the shared
 * thumbnail generator. The image is published through MediaThumb, and Thumbnail reads it back.
 */
using Components.UI.Config;
using Components.UI.Services.Interfaces.Entities;
using Framework.UI;
using Framework.UI.Localization;
using Framework.UI.Video;
using Framework.UI.Video.Network;
using Framework.UI.Video.Playback;
using System.IO;
using System.Windows.Media;

namespace Components.UI.Ext
{
	public class MediaFileModel : ExternalSourceModel
	{
		/// <summary>
		/// Shared by every instance. Each path-taking constructor reads it and then increments it,
		/// so the first such model gets Id 1, the next gets 2, and so on.
		/// </summary>
		private static int m_globalIndex = 1;
		private ClipModel m_Clip;

		public MediaFileModel(string path)
		{
			Path = path;
			// Name keeps the extension while the label drops it: for "clips/intro.mp4", Name is
			// "intro.mp4" and DisplayItemLabel is "intro".
			Name = System.IO.Path.GetFileName(path);
			Id = m_globalIndex++;
			DisplayCategory = LocalizedString.GetStringResource("Local");
			DisplayItemLabel = System.IO.Path.GetFileNameWithoutExtension(path);
			InputSourceType = InputSourceType.MediaSource;
			IsVideoSource = true;
		}

		/// <summary>
		/// Unlike the one-argument constructor, this starts with HasThumbnail false and the default
		/// image, records the hardware input number, and leaves IsVideoSource unset.
		/// </summary>
		public MediaFileModel(string path,int id,int localHardwareInNumber = 0)
		{
			Path = path;			
			Name = System.IO.Path.GetFileName(path);
			Id = m_globalIndex++;
			m_HasThumbnail = false;
			m_MediaThumb = DefaultThumbnail;						
			DisplayCategory = LocalizedString.GetStringResource("Local");
			DisplayItemLabel = System.IO.Path.GetFileNameWithoutExtension(path);
			InputSourceType = InputSourceType.MediaSource;
			LocalHardwareInNumber = localHardwareInNumber;
		}

		/// <summary>
		/// Sets only the source type; Path stays null and Id stays 0.
		/// </summary>
		public MediaFileModel()
		{
			InputSourceType = InputSourceType.MediaSource;
		}

		public void SetPlayerFileName(Player player)
		{
			// The edits are made inside a change block on the player's owner, and the loop repeats
			// them until ChangedAndSync accepts that block.
			using (var change = new RootViewModel.ChangeBlock(player.Owner))
				do
				{
					if (player != null)
					{
						if (player.FileName != Path)
							player.FileName = Path;
						// Resend is raised even when the file name already matched, so the same
						// file is sent again.
						player.Resend = true;
					}
				} while (!player.Owner.ChangedAndSync(change));
		}

		public void PlayerPlay(Player player)
		{
			using (var change = new RootViewModel.ChangeBlock(player.Owner))
				do
				{
					if (player != null)
						player.Play = true;
				} while (!player.Owner.ChangedAndSync(change));
		}

		public void PlayerStop(Player player)
		{
			using (var change = new RootViewModel.ChangeBlock(player.Owner))
				do
				{
					if (player != null)
					{
						// Stop and Recue are set in the same change block, so both requests reach
						// the owner together.
						player.Stop = true;
						player.Recue = true;
					}
				} while (!player.Owner.ChangedAndSync(change));
		}

		public void AddThumbnail()
		{
			// An empty path or an existing thumbnail skips the request.
			if (!string.IsNullOrEmpty(Path) && !HasThumbnail)
				ThumbnailGenerator.Instance.Add(this);
		}

		public string Path { get; private set; }

		public int Id { get; private set; }

		private bool m_HasThumbnail;
		public bool HasThumbnail
		{
			get { return m_HasThumbnail; }
			set
			{
				// Assigning an equal value returns early, so no change notification is raised.
				if (m_HasThumbnail == value)
					return;
				m_HasThumbnail = value;
				NotifyPropertyChanged("HasThumbnail");
			}
		}

		private ImageSource m_MediaThumb;
		public ImageSource MediaThumb
		{
			get { return m_MediaThumb; }
			set
			{
				if (m_MediaThumb == value)
					return;
				m_MediaThumb = value;
				NotifyPropertyChanged("MediaThumb");
				// Thumbnail is raised as well because its getter returns MediaThumb.
				NotifyPropertyChanged("Thumbnail");
			}
		}

		public ClipModel Clip
		{
			get { return m_Clip; }
			set
			{
				if (m_Clip == value)
					return;
				m_Clip = value;
				NotifyPropertyChanged("Clip");
			}
		}

		public override ImageSource Thumbnail { get { return MediaThumb; } }

	}
}
