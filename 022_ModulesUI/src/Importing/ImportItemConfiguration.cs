/*
 * Holds one import item's settings as bindable properties, reads and writes them as an "item" XML
 * element, and runs a background transcode for the item. Every property is kept in the base class
 * property store, so each set goes through NotifyPropertyChanged, and a set of Progress also
 * raises ProgressChanged. Load copies values from an item element and restores every value it
 * touched if any read throws; Serialize writes the same shape back, leaving out empty or default
 * values. BeginTranscoding builds an argument line from FileLocation and TargetLocation and starts
 * a Transcoder on a long-running task, and Cancel stops that transcoder on another task.
 */
using System.Xml.Linq;
using System;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Entities;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Modules.UI.Importing;
using System.Diagnostics;

namespace Modules.UI.Importing
{
	public class ImportItemConfiguration : DynamicBindableObject, IImportableItem
	{
		/// <summary>
		/// Created inside the task started by BeginTranscoding; its IsRunning state blocks a second
		/// start and decides whether Cancel does anything.
		/// </summary>
		Transcoder transcoder;

		public Guid ID
		{
			get
			{
				return (Guid)GetPropertyValue("ID");
			}
			set
			{
				SetPropertyValue("ID", value);
			}
		}
		public bool IsAudio
		{
			get { return GetPropertyValue<bool>("IsAudio"); }
			set { SetPropertyValue("IsAudio", value); }
		}
		public bool IsClip
		{
			get
			{
				return (bool)GetPropertyValue("IsClip");
			}
			set
			{
				SetPropertyValue("IsClip", value);
			}
		}
		public bool ClipAsStill
		{
			get
			{
				return (bool)GetPropertyValue("ClipAsStill");
			}
			set
			{
				SetPropertyValue("ClipAsStill", value);
			}
		}
		public bool IsProRes
		{
			get
			{
				return (bool)GetPropertyValue("IsProRes");
			}
			set
			{
				SetPropertyValue("IsProRes", value);
			}
		}
		public bool HasAlpha
		{
			get
			{
				return (bool)GetPropertyValue("HasAlpha");
			}
			set
			{
				SetPropertyValue("HasAlpha", value);
			}
		}
		public bool IsMov
		{
			get { return GetPropertyValue<bool>("IsMov"); }
			set { SetPropertyValue("IsMov", value); }
		}
		public bool IsSHQ
		{
			get { return GetPropertyValue<bool>("IsSHQ"); }
			set { SetPropertyValue("IsSHQ", value); }
		}
		public double FrameWidth
		{
			get
			{
				return (double)GetPropertyValue("FrameWidth");
			}
			set
			{
				SetPropertyValue("FrameWidth", value);
			}
		}
		public double FrameHeight
		{
			get
			{
				return (double)GetPropertyValue("FrameHeight");
			}
			set
			{
				SetPropertyValue("FrameHeight", value);
			}
		}
		public double FullDuration
		{
			get
			{
				return (double)GetPropertyValue("FullDuration");
			}
			set
			{
				SetPropertyValue("FullDuration", value);
			}
		}
		public double ClipDuration
		{
			get
			{
				return (double)GetPropertyValue("ClipDuration");
			}
			set
			{
				SetPropertyValue("ClipDuration", value);
			}
		}
		public double Frameposition
		{
			get
			{
				return (double)GetPropertyValue("Frameposition");
			}
			set
			{
				SetPropertyValue("Frameposition", value);
			}
		}
		public double Framerate
		{
			get
			{
				return (double)GetPropertyValue("Framerate");
			}
			set
			{
				SetPropertyValue("Framerate", value);
			}
		}
		public bool ReaderHasError
		{
			get
			{
				return (bool)GetPropertyValue("ReaderHasError");
			}
			set
			{
				SetPropertyValue("ReaderHasError", value);
			}
		}
		public double Inpoint
		{
			get
			{
				return (double)GetPropertyValue("Inpoint");
			}
			set
			{
				SetPropertyValue("Inpoint", value);
				var inpoint = this.Inpoint;
				var outpoint = this.Outpoint;
				// ClipDuration is recomputed on every in-point change: when the out point is
				// positive and past the in point it is their difference, otherwise it falls back
				// to FullDuration. For example, Inpoint 2 and Outpoint 10 give 8, while Outpoint 0
				// gives FullDuration.
				this.ClipDuration = (outpoint > 0 && outpoint > inpoint) ?
					outpoint - inpoint : this.FullDuration;
			}
		}
		public double Outpoint
		{
			get
			{
				return (double)GetPropertyValue("Outpoint");
			}
			set
			{
				SetPropertyValue("Outpoint", value);
				var inpoint = this.Inpoint;
				var outpoint = this.Outpoint;
				// Same rule as the Inpoint setter, so whichever point is set last leaves
				// ClipDuration consistent with both points and with the current FullDuration.
				this.ClipDuration = (outpoint > 0 && outpoint > inpoint) ?
					outpoint - inpoint : this.FullDuration;
			}
		}
		public string FileLocation
		{
			get
			{
				return (string)GetPropertyValue("FileLocation");
			}
			set
			{
				SetPropertyValue("FileLocation", value);
			}
		}
		public string TargetLocation
		{
			get { return GetPropertyValue<string>("TargetLocation"); }
			set { SetPropertyValue("TargetLocation", value); }
		}
		/// <summary>
		/// The collection is created once in the constructor and the setter is private, so callers
		/// change its contents rather than replacing it.
		/// </summary>
		public ObservableCollection<string> AdditionalFiles
		{
			get
			{
				return GetPropertyValue<ObservableCollection<string>>("AdditionalFiles");
			}
			private set
			{
				SetPropertyValue("AdditionalFiles", value);
			}
		}
		public string ImportLocation
		{
			get
			{
				return (string)GetPropertyValue("ImportLocation");
			}
			set
			{
				SetPropertyValue("ImportLocation", value);
			}
		}
		public string Title
		{
			get
			{
				return (string)GetPropertyValue("Title");
			}
			set
			{
				SetPropertyValue("Title", value);
			}
		}
		public string Comment
		{
			get
			{
				return (string)GetPropertyValue("Comment");
			}
			set
			{
				SetPropertyValue("Comment", value);
			}
		}
		public double Progress
		{
			get
			{
				return (double)GetPropertyValue("Progress");
			}
			set
			{
				SetPropertyValue("Progress", value);
			}
		}
		public ImportProcessingState State
		{
			get
			{
				return (ImportProcessingState)GetPropertyValue("State");
			}
			set
			{
				SetPropertyValue("State", value);
			}
		}

		/// <summary>
		/// Raised from NotifyPropertyChanged on every set of Progress, including sets made by the
		/// progress callback handed to the Transcoder.
		/// </summary>
		public event EventHandler ProgressChanged;

		public ImportItemConfiguration()
			: base()
		{
			ClipAsStill = false;
			// The -1 does not outlast construction: the Outpoint assignment below recomputes
			// ClipDuration and, with Outpoint 0, sets it to FullDuration, which is 0 here.
			ClipDuration = -1;
			Comment = string.Empty;
			FileLocation = string.Empty;
			Frameposition = 0;
			Framerate = 0;
			FullDuration = 0;
			ID = Guid.Empty;
			ImportLocation = string.Empty;
			Inpoint = 0;
			IsClip = false;
			Outpoint = 0;
			Progress = 0;
			State = ImportProcessingState.Unknown;
			Title = string.Empty;
			IsProRes = false;
			HasAlpha = false;
			AdditionalFiles = new ObservableCollection<string>();
		}
		/// <summary>
		/// Returns false without changing anything when the element is null or is not named "item".
		/// Attributes that are absent leave the current values untouched, so a load merges into the
		/// existing state.
		/// </summary>
		internal bool Load(XElement element)
		{
			if (element == null || element.Name.LocalName != "item")
			{
				return false;
			}
			// Snapshot of every value the try block can set, so that a failing conversion leaves
			// the object as it was instead of half loaded.
			var itemid = ID;
			var filelocation = FileLocation;
			var importlocation = ImportLocation;
			var title = Title;
			var comment = Comment;
			var isprores = IsProRes;
			var hasalpha = HasAlpha;

			var ismov = IsMov;
			var isshq = IsSHQ;
			var isaudio = IsAudio;
			var width = FrameWidth;
			var height = FrameHeight;
			var framerate = Framerate;
			var frameposition = Frameposition;
			var isclip = IsClip;
			var asstill = ClipAsStill;
			var duration = FullDuration;
			var inpoint = Inpoint;
			var outpoint = Outpoint;
			var success = false;
			try
			{
				if (element.HasAttribute("id"))
				{
					ID = element.GetValueFromAttribute<Guid>("id");
				}
				if (element.HasElement("properties"))
				{
					var properties = element.Element("properties");
					if (properties.HasAttribute("filelocation"))
					{
						FileLocation = properties.GetValueFromAttribute<string>("filelocation");
					}
					if (properties.HasAttribute("importlocation"))
					{
						ImportLocation = properties.GetValueFromAttribute<string>("importlocation");
					}
					if (properties.HasAttribute("title"))
					{
						Title = properties.GetValueFromAttribute<string>("title");
					}
					if (properties.HasAttribute("comment"))
					{
						Comment = properties.GetValueFromAttribute<string>("comment");
					}
					if (properties.HasElement("metadata"))
					{
						var metadata = properties.Element("metadata");
						if (metadata.HasAttribute("width"))
						{
							FrameWidth = metadata.GetValueFromAttribute<double>("width");
						}
						if (metadata.HasAttribute("height"))
						{
							FrameHeight = metadata.GetValueFromAttribute<double>("height");
						}
						if (metadata.HasAttribute("isprores"))
						{
							IsProRes = metadata.GetValueFromAttribute<bool>("isprores");
						}
						if (metadata.HasAttribute("hasalpha"))
						{
							HasAlpha = metadata.GetValueFromAttribute<bool>("hasalpha");
						}
						if (metadata.HasAttribute("ismov"))
						{
							IsMov = metadata.GetValueFromAttribute<bool>("ismov");
						}
						if (metadata.HasAttribute("isshq"))
						{
							IsSHQ = metadata.GetValueFromAttribute<bool>("isshq");
						}

						if (metadata.HasAttribute("isaudio"))
						{
							IsAudio = metadata.GetValueFromAttribute<bool>("isaudio");
						}
						// The timing and still attributes are read only when isclip is present, so
						// they are ignored for other items even if the element carries them.
						if (metadata.HasAttribute("isclip"))
						{
							IsClip = metadata.GetValueFromAttribute<bool>("isclip");
							if (metadata.HasAttribute("frameposition"))
							{
								Frameposition = metadata.GetValueFromAttribute<double>("frameposition");
							}
							if (metadata.HasAttribute("framerate"))
							{
								Framerate = metadata.GetValueFromAttribute<double>("framerate");
							}
							if (metadata.HasAttribute("duration"))
							{
								// FullDuration is read before the in and out points because their
								// setters fall back to it when recomputing ClipDuration.
								FullDuration = metadata.GetValueFromAttribute<double>("duration");
							}
							if (metadata.HasAttribute("inpoint"))
							{
								Inpoint = metadata.GetValueFromAttribute<double>("inpoint");
							}
							if (metadata.HasAttribute("outpoint"))
							{
								Outpoint = metadata.GetValueFromAttribute<double>("outpoint");
							}
							if (metadata.HasAttribute("asstill"))
							{
								ClipAsStill = metadata.GetValueFromAttribute<bool>("asstill");
							}
						}
					}
				}
				success = true;
			}
			catch
			{
				// Restoring goes back through the setters, so change notifications fire again.
				// Because FullDuration is restored before Inpoint and Outpoint, ClipDuration is
				// recomputed from the original values.
				ID = itemid;
				FileLocation = filelocation;
				ImportLocation = importlocation;
				Title = title;
				Comment = comment;
				FrameHeight = height;
				FrameWidth = width;
				Frameposition = frameposition;
				Framerate = framerate;
				IsClip = isclip;
				ClipAsStill = asstill;
				FullDuration = duration;
				Inpoint = inpoint;
				Outpoint = outpoint;
				IsProRes = isprores;
				HasAlpha = hasalpha;
				IsMov = ismov;
				IsSHQ = isshq;
				IsAudio = isaudio;
				success = false;
			}
			return success;
		}
		/// <summary>
		/// Same element as the parameterless overload, turned into text with the given formatting
		/// options.
		/// </summary>
		internal string Serialize(SaveOptions options)
		{
			return Serialize().ToString(options);
		}
		internal XElement Serialize()
		{
			// The receiver is not consulted; the result is true when at least one of the four
			// strings is non-empty. When all four are empty, only the id attribute is written, and
			// metadata is dropped too because it lives inside properties.
			var hascontent = string.Empty.ContainsValue(FileLocation, ImportLocation, Title, Comment);
			var element = new XElement("item", new XAttribute("id", ID));
			if (hascontent)
			{
				var properties = new XElement("properties");
				if (!string.IsNullOrEmpty(FileLocation))
				{
					properties.Add(new XAttribute("filelocation", FileLocation));
				}
				if (!string.IsNullOrEmpty(ImportLocation))
				{
					properties.Add(new XAttribute("importlocation", ImportLocation));
				}
				if (!string.IsNullOrEmpty(Title))
				{
					properties.Add(new XAttribute("title", Title));
				}
				if (!string.IsNullOrEmpty(Comment))
				{
					properties.Add(new XAttribute("comment", Comment));
				}
				// Metadata is written only when both frame dimensions are non-zero; isaudio is
				// then always included, and the remaining entries only for clips.
				if (FrameWidth != 0 && FrameHeight != 0)
				{
					var metadata = new XElement("metadata");
					metadata.Add(new XAttribute("width", FrameWidth));
					metadata.Add(new XAttribute("height", FrameHeight));
					metadata.Add(new XAttribute("isaudio", IsAudio));
					if (IsClip)
					{
						metadata.Add(new XAttribute("isclip", IsClip.ToString().ToLower()));
						metadata.Add(new XAttribute("frameposition", Frameposition));
						metadata.Add(new XAttribute("framerate", Framerate));
						// The in point is written when non-negative. The out point is written only
						// under the same condition ClipDuration uses, so a saved out point always
						// lies past the in point.
						if (this.Inpoint >= 0)
						{
							metadata.Add(new XAttribute("inpoint", Inpoint));
						}
						if (this.Outpoint > this.Inpoint && this.Outpoint > 0)
						{
							metadata.Add(new XAttribute("outpoint", Outpoint));
						}
						// Codec flags are written only when true; on Load a missing flag keeps
						// whatever value the object already has.
						if (IsProRes)
						{
							metadata.Add(new XAttribute("isprores", IsProRes.ToString().ToLower()));
						}
						if (HasAlpha)
						{
							metadata.Add(new XAttribute("hasalpha", HasAlpha.ToString().ToLower()));
						}
						if (IsMov)
						{
							metadata.Add(new XAttribute("ismov", IsMov.ToString().ToLower()));
						}
						if (IsSHQ)
						{
							metadata.Add(new XAttribute("isshq", IsSHQ.ToString().ToLower()));
						}
						// Exactly one of duration or asstill is written for a clip, depending on
						// ClipAsStill.
						if (!ClipAsStill)
						{
							metadata.Add(new XAttribute("duration", FullDuration));
						}
						else
						{
							metadata.Add(new XAttribute("asstill", ClipAsStill.ToString().ToLower()));
						}
					}
					properties.Add(metadata);
				}
				element.Add(properties);
			}
			return element;
		}

		#region IImportableItem implementation

		/// <summary>
		/// Returns false at once when a transcoder is still running. Source, target and the in and
		/// out points are captured before the task starts.
		/// </summary>
		bool IImportableItem.BeginTranscoding(bool force_copy)
		{
			if (transcoder != null && transcoder.IsRunning)
			{
				return false;
			}
			var source = FileLocation;
			var target = TargetLocation;
			var inpoint = Inpoint;
			var outpoint = Outpoint;
			var success = Task.Factory.StartNew(() =>
			{
				transcoder = new Transcoder(this.IsProRes);
				// Unless a copy is forced, a .mov SHQ source is transcoded to the source path with
				// ".preview" appended, in place of TargetLocation.
				if (!force_copy && IsMov && IsSHQ)
				{
					target = string.Format("{0}.preview", source);
				}
				// The arguments are the quoted source and target, plus " -pipe_reader" when the
				// item is not SHQ. For example, source a.mov, target b.mov and IsSHQ false give
				// "a.mov" "b.mov" -pipe_reader. The process runs at idle priority.
				if (!transcoder.Start(string.Format("\"{0}\" \"{1}\"{2}", source, target, !IsSHQ ? " -pipe_reader" : ""), (progress) =>
				{
					this.Progress = progress;
				}, ProcessPriorityClass.Idle))
				{
					// Progress -1 is how a failed Start is reported, and it also raises
					// ProgressChanged.
					Progress = -1;
				}
			}, TaskCreationOptions.LongRunning);
			// The status is read right after StartNew, so a failure of Start shows up through
			// Progress -1, not through this return value.
			return success.Status != TaskStatus.Faulted;
		}
		void IImportableItem.Cancel()
		{
			if (this.transcoder != null && this.transcoder.IsRunning)
			{
				// The transcoder is passed as the task state, so the instance that was running
				// when Cancel was called is the one stopped. Cancel returns without waiting for
				// Stop.
				Task.Factory.StartNew((item) =>
				{
					var transcoder = item as Transcoder;
					if (transcoder != null)
					{
						transcoder.Stop();
					}
				}, transcoder, TaskCreationOptions.LongRunning).ConfigureAwait(false);
			}
		}
		#endregion

		protected override void NotifyPropertyChanged(string propertyName)
		{
			base.NotifyPropertyChanged(propertyName);
			// The comparison ignores case, so any casing of "Progress" raises the event.
			if (string.Compare(propertyName, "Progress", true) == 0)
			{
				if (ProgressChanged != null)
				{
					ProgressChanged(this, EventArgs.Empty);
				}
			}
		}
	}
}
