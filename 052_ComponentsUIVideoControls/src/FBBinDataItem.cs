/*
 * Holds one slot that refers to a media or title file and exposes its state as properties that
 * raise PropertyChanged, which suits data binding. Setting Filename drives nearly everything else.
 * It may swap a video or gif for a converted ".animbuf" file, or flag that one must be made. It
 * publishes the name as a shortcut state, resets the CG layer states and data presets, derives the
 * title, animation and layer flags from the extension, and queues the item for a thumbnail. Clear
 * empties the slot by the same route, and CustomRender draws title items into IconImageSource.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Components.UI.VideoControls.CG;
using Framework.UI;
using ThumbnailGenerator = Components.UI.FileBrowsers.ThumbnailGenerator;
using Framework.UI.Localization;
using Framework.UI.Video;
using FrameWork.Versions;
using Processing.Text.CLR;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Linq;

namespace Components.UI.VideoControls
{
	public class FBBinDataItem : IBinDataItem, IThumbnail, INotifyPropertyChanged
	{
		/// <summary>
		/// Evaluated once, when the type is first used, so a later change to the setting has no
		/// effect on items already running; the match ignores case, so "TRUE" also enables it.
		/// </summary>
		private static bool _clips_as_effects = (FrameWork.Versions.CLR.Access.Setting("/features/convert_clips_to_effects").Equals("true", StringComparison.OrdinalIgnoreCase));

		private bool _needsTranscode = false;
		private bool _isTranscoding = false;

		private int _index = 0;
		public int Index
		{
			get { return _index; }
			set
			{
				if (value != _index)
				{
					_index = value;
					NotifyPropertyChanged("Index");
				}
			}
		}

		private string _alias = string.Empty;
		public string Alias
		{
			get { return _alias; }
			set
			{
				if (value != _alias)
				{
					_alias = value;
					NotifyPropertyChanged("Alias");
				}
			}
		}

		private string _filename = string.Empty;
		public string Filename
		{
			get { return _filename; }
			set
			{
				if (value != _filename)
				{
					// Reset before the new name is examined so a previous file's transcoding state
					// never carries over to the new one.
					NeedsTranscode = false;
					IsTranscoding = false;
					string extension = System.IO.Path.GetExtension(value);

					if (_clips_as_effects && !string.IsNullOrEmpty(extension))
					{
						extension = extension.ToLower();
						// Substring test on the lowercased extension, so ".MP4" and ".mp4" both
						// qualify.
						if (extension.Contains("avi") || extension.Contains("mov") || extension.Contains("mp4") || extension.Contains("gif"))
						{
							//change extension to converted
							string ani = System.IO.Path.Combine(value + ".animbuf\\", System.IO.Path.ChangeExtension(System.IO.Path.GetFileName(value), ".animbuf"));
							// For "C:\clips\intro.mp4" the converted file is looked for at
							// "C:\clips\intro.mp4.animbuf\intro.animbuf"; if present it becomes
							// the stored name, otherwise the original path is kept and
							// NeedsTranscode is raised.
							if (File.Exists(ani))
							{
								value = ani;
							}
							else
							{
								NeedsTranscode = true;
							}
						}
					}
					_filename = value;

					NotifyPropertyChanged("Filename");

					//set shortcut
					Components.UI.Shortcuts.Shortcuts.GetShortcuts().SetState(ShortcutsPrefix + "_filename", _filename);

					//set the states of the cg layers and data presets.
					foreach (CgState cgstate in LayerStates)
					{
						// Every change of file, including clearing it, wipes all layer states and
						// empties every data preset in the current collections.
						cgstate.Clear();
					}
					foreach (CgData cgdata in DataPresets)
					{
						cgdata.Name = string.Empty;
						cgdata.TextData = new List<string>();
					}

					// Thumbnails are made from the stored name, which may be the redirected
					// .animbuf path.
					ThumbnailFile = Filename;
					// Set false first; the IsTitle setter below writes HasConfigure again, so it
					// ends true only for title files.
					HasConfigure = false;
					// An empty name resets every type flag and replaces ExtraData with a fresh
					// empty element.
					if (string.IsNullOrEmpty(_filename))
					{
						HasClear = false;
						IconImageSource = null;
						ToolTipText = string.Empty;

						IsSinglePlay = false;
						IsAnimated = false;
						HasLayers = false;
						IsTitle = false;
						IsHtml = false;
						ExtraData = new XElement("data");
					}
					else
					{
						HasClear = true;
						// This is the extension of the name as given, even when the name was
						// redirected to the .animbuf file; string.Compare with ignoreCase true, so
						// ".CGXML" also matches.
						if (!string.IsNullOrEmpty(extension))
						{
							if (string.Compare(extension, ".cgxml", true) == 0)
							{
								IsTitle = true;
								IsAnimated = false;
							}
							else if (string.Compare(extension, ".livegfx", true) == 0)
							{
								IsTitle = true;
								IsAnimated = true;
								HasLayers = true;
							}
							else
							{
								IsTitle = false;
							}
						}
						// Only non-empty names are queued for thumbnail generation.
						ThumbnailGenerator.Add(this);
					}
				}
			}
		}

		//ThumbnailFile is the file for thumbnail generation
		private string _thumbnailFile = string.Empty;
		public string ThumbnailFile
		{
			get { return _thumbnailFile; }
			// Unlike most properties, this setter raises no change notification.
			set { _thumbnailFile = value; }
		}

		/// <summary>
		/// Titles and HTML items never have their thumbnails cached.
		/// </summary>
		public bool CacheThumbnails
		{
			get { return !_isTitle && !_isHtml; }
		}

		private string _toolTipText = string.Empty;
		public string ToolTipText
		{
			get { return _toolTipText; }
			set
			{
				if (value != _toolTipText)
				{
					_toolTipText = value;
					NotifyPropertyChanged("ToolTipText");
				}
			}
		}

		private ImageSource _iconImageSource = null;
		public ImageSource IconImageSource
		{
			get { return _iconImageSource; }
			set
			{
				if (value != _iconImageSource)
				{
					_iconImageSource = value;
					NotifyPropertyChanged("IconImageSource");
				}
			}
		}

		private bool _isTitle = false;
		private bool _hasConfigure = false;
		public bool HasConfigure
		{
			get
			{
				return _hasConfigure;
			}
			set
			{
				if (value != _hasConfigure)
				{
					_hasConfigure = value;
					NotifyPropertyChanged("HasConfigure");
				}
			}
		}

		private bool _hasAdd = true;
		public bool HasAdd
		{
			get
			{
				return _hasAdd;
			}
			set
			{
				if (value != _hasAdd)
				{
					_hasAdd = value;
					NotifyPropertyChanged("HasAdd");
				}
			}
		}

		private bool _hasClear = false;
		public bool HasClear
		{
			get
			{
				return _hasClear;
			}
			set
			{
				if (value != _hasClear)
				{
					_hasClear = value;
					NotifyPropertyChanged("HasClear");
				}
			}
		}

		public string ShortcutsPrefix { get; set; }

		public bool HasCustomRender
		{
			get
			{
				// Both conditions are needed; CustomRender passes ExtraData as the content to
				// render.
				return (IsTitle && (ExtraData is not null));
			}
		}

		public bool CustomRender(int xres, int yres)
		{
			// Serializes an element like <lnkxml filename="..."> with ExtraData as its child and
			// renders it at the requested resolution.
			System.Windows.Media.ImageSource image = PageEditor.RenderLnkXml(new XElement("lnkxml", new XAttribute("filename", Filename ?? string.Empty), ExtraData).ToString(), xres, yres);
			if (image is not null)
			{
				// Freezing makes the image immutable so it can be used from threads other than the
				// one that created it; on a null result the icon stays unchanged and false is
				// returned.
				image.Freeze();
				IconImageSource = image;
				return true;
			}
			return false;
		}

		public bool NeedsTranscode
		{
			get
			{
				return _needsTranscode;
			}
			set
			{
				if (_needsTranscode != value)
				{
					_needsTranscode = value;
					NotifyPropertyChanged("NeedsTranscode");
				}
			}
		}
		public bool IsTranscoding
		{
			get
			{
				return _isTranscoding;
			}
			set
			{
				if (_isTranscoding != value)
				{
					_isTranscoding = value;
					NotifyPropertyChanged("IsTranscoding");
				}
			}
		}

		/// <summary>
		/// Runs the full Filename reset logic; if the name is already empty the setter does
		/// nothing, so no reset happens.
		/// </summary>
		public void Clear()
		{
			Filename = string.Empty;
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged(string info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		private bool _isSingleplay = false;
		public bool IsSinglePlay
		{
			get
			{
				return _isSingleplay;
			}
			set
			{
				if (value != _isSingleplay)
				{
					_isSingleplay = value;
					NotifyPropertyChanged("IsSinglePlay");
				}
			}
		}

		private bool _isAnimated = false;
		public bool IsAnimated
		{
			get
			{
				return _isAnimated;
			}
			set
			{
				if (value != _isAnimated)
				{
					_isAnimated = value;
					NotifyPropertyChanged("IsAnimated");
				}
			}
		}

		private bool _isHtml = false;
		public bool IsHtml
		{
			get
			{
				return _isHtml;
			}
			set
			{
				if (value != _isHtml)
				{
					_isHtml = value;
					NotifyPropertyChanged("IsHtml");
				}
			}
		}

		private bool _hasLayers = false;
		public bool HasLayers
		{
			get
			{
				return _hasLayers;
			}
			set
			{
				if (value != _hasLayers)
				{
					_hasLayers = value;
					NotifyPropertyChanged("HasLayers");
				}
			}
		}
		public bool IsTitle
		{
			get
			{
				return _isTitle;
			}
			set
			{
				// Assigned on every set, even when IsTitle itself does not change, so HasConfigure
				// always follows the last value written here.
				HasConfigure = value;
				if (value != _isTitle)
				{
					_isTitle = value;
					NotifyPropertyChanged("IsTitle");
				}
			}
		}

		public string Tag { get; set; }

		/// <summary>
		/// Starts at -1; the setter notifies only on a real change.
		/// </summary>
		private int _selectedState = -1;
		public int SelectedState
		{
			get
			{
				return _selectedState;
			}
			set
			{
				if (value != _selectedState)
				{
					_selectedState = value;
					NotifyPropertyChanged("SelectedState");
				}
			}
		}

		public int HtmlScale { get; set; }

		public int HtmlWidth { get; set; }
		public int HtmlHeight { get; set; }
		public bool HtmlPortrait { get; set; }

		/// <summary>
		/// The Filename setter clears whichever collection is current, including one assigned
		/// through this setter.
		/// </summary>
		private System.Collections.ObjectModel.ObservableCollection<CgState> _layerStates = new System.Collections.ObjectModel.ObservableCollection<CgState>();
		public System.Collections.ObjectModel.ObservableCollection<CgState> LayerStates
		{
			get
			{
				return _layerStates;
			}
			set
			{
				if (value != _layerStates)
				{
					_layerStates = value;
					NotifyPropertyChanged("LayerStates");
				}
			}
		}

		private System.Collections.ObjectModel.ObservableCollection<CgData> _cgDataPresets = new System.Collections.ObjectModel.ObservableCollection<CgData>();
		public System.Collections.ObjectModel.ObservableCollection<CgData> DataPresets
		{
			get
			{
				return _cgDataPresets;
			}
			set
			{
				if (value != _cgDataPresets)
				{
					_cgDataPresets = value;
					NotifyPropertyChanged("DataPresets");
				}
			}
		}

		private XElement _extraData = new XElement("data");
		public XElement ExtraData
		{
			get
			{
				return _extraData;
			}
			set
			{
				// No notification is raised when ExtraData is replaced.
				_extraData = value;
			}
		}
	}
}
