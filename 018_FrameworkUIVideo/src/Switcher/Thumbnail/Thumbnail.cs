
namespace Framework.UI.Video.Switcher.Thumbnail
{
	/// <summary>
	/// One thumbnail entry in ThumbnailsList. Several properties bind to state fields whose names
	/// differ, such as Xres, Filename and NamedEvent.
	/// </summary>
	public class Thumbnail: ViewModel<FrameWork.Data.Switcher.thumbnail_settings.Types.thumbnail_type.Builder>
	{
		/// <summary>
		/// Values 7 and 8 are skipped, so these numbers must stay aligned with the state data and
		/// must not be renumbered.
		/// </summary>
		public enum VideoSourceType
		{
			video_source_none = 0,
			video_source_output = 1,
			video_source_clean = 2,
			video_source_main = 3,
			video_source_preview = 4,
			video_source_physical = 5,
			video_source_simulated = 6,
			video_source_simulated_clean = 9,
			// The names the replay (025) gives the sources of its stills: program (A), preview (B)
			// and an input row.
			OUTPUT_A = video_source_main,
			OUTPUT_B = video_source_preview,
			INPUTS = video_source_physical,
			// The names the PTZ presets (028) give a camera column's snapshot: a video source
			// column's input (Bkg) and a source or colour column's (Key), both the switcher input's
			// own picture.
			Bkg = video_source_physical,
			Key = video_source_physical,
			// The names the switcher (040), the grab set-up (061) and the DDR (027) use: the main
			// program, its preview and clean feeds, a virtual input with and without its keys, and a
			// physical input.
			Program = video_source_main,
			Pgm = video_source_main,
			Switcher = video_source_main,
			Preview = video_source_preview,
			Clean = video_source_clean,
			Ui = video_source_simulated,
			PrevizMain = video_source_simulated,
			FrameBufferInput = video_source_simulated,
			EMEM = video_source_simulated_clean,
			MixEffectInput = video_source_physical,
			VideoInput3G = video_source_physical,
		};

		#region Constructors

		public Thumbnail(RootViewModel owner, ViewModel parent) : base(owner, parent)
		{
		}

		#endregion

		#region Members
		private VideoSourceType _videoType;
		private int _videoRowNumber;
		private int _xres;
		private int _yres;
		private float _aspectRatio;
		private string _filename;
		private string _fc3_destination;
		private string _named_event;
		#endregion //Members

		#region Properties
		[VmBinding]
		public VideoSourceType VideoType
		{
			get 
			{ 
				return _videoType; 
			}

			set
			{
				if( value == _videoType)
				{
					return;
				}

				_videoType = value;
				NotifyPropertyChanged("VideoType");
			}
		}

		[VmBinding]
		public int VideoRowNumber
		{
			get 
			{
				return _videoRowNumber; 
			}

			set
			{
				if (value == _videoRowNumber)
				{
					return;
				}

				_videoRowNumber = value;
				NotifyPropertyChanged("VideoRowNumber");
			}
		}

		/// <summary>
		/// Bound to the state field "Xres". The property name differs in case, so the binding name
		/// is given explicitly.
		/// </summary>
		[VmBinding("Xres")]
		public int XRes
		{
			get 
			{ 
				return _xres; 
			}

			set
			{
				if (value == _xres)
				{
					return;
				}

				_xres = value;
				NotifyPropertyChanged("XRes");
			}
		}

		[VmBinding("Yres")]
		public int YRes
		{
			get 
			{
				return _yres; 
			}

			set
			{
				if (value == _yres)
				{
					return;
				}

				_yres = value;
				NotifyPropertyChanged("YRes");
			}
		}

		[VmBinding]
		public float AspectRatio
		{
			get 
			{
				return _aspectRatio; 
			}

			set
			{
				if (value == _aspectRatio)
				{
					return;
				}

				_aspectRatio = value;
				NotifyPropertyChanged("AspectRatio");
			}
		}

		/// <summary>
		/// The property is named Path but binds to the "Filename" field. The notification uses the
		/// property name, not the field name.
		/// </summary>
		[VmBinding("Filename")]
		public string Path
		{
			get 
			{
				return _filename; 
			}

			set
			{
				if (value == _filename)
				{
					return;
				}

				_filename = value;
				NotifyPropertyChanged("Path");
			}
		}

		[VmBinding("Fc3Destination")]
		public string FC3Destination
		{
			get 
			{ 
				return _fc3_destination; 
			}

			set
			{
				if (value == _fc3_destination)
				{
					return;
				}

				_fc3_destination = value;
				NotifyPropertyChanged("FC3Destination");
			}
		}


		[VmBinding("NamedEvent")]
		public string EventName
		{
			get 
			{ 
				return _named_event; 
			}

			set
			{
				if (value == _named_event)
				{
					return;
				}

				_named_event = value;
				NotifyPropertyChanged("EventName");
			}
		}

		#endregion
	}
}
