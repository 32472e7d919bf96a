/*
 * Holds one editable streaming encoder profile as bindable, name-keyed properties and moves it
 * between forms: the profile XML read by TryLoad and written by Save, the streaming_profile
 * element built by GenerateStreamElement, and copies made by the two Clone methods. The
 * constructor fills working defaults, and SetToDefaults adjusts frame size, frame rate and bitrate
 * from Config.SwitcherProperties. Selection, accept and cancel are exposed as commands; selection
 * only raises RequestSelectionChange, while accept and cancel hand the profile to
 * StreamingConfiguration. TryLoad assigns nothing unless its required attributes pass, so a
 * rejected element leaves the current values in place.
 */
using Components.UI.Controls;
using Components.UI.VideoControls;
using Components.UI.VideoControls.ViewModels;
using Framework.UI.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using System.Xml.Linq;

namespace Components.UI.RemoteStreaming.ViewModels
{
	public sealed class StreamingProfile : DynamicBindableObject
	{
		/// <summary>
		/// Raised with empty args by ChangeSelection; the profile never sets IsSelected itself,
		/// that is left to the handlers.
		/// </summary>
		public event EventHandler RequestSelectionChange;

		public string DisplayName
		{
			get => GetPropertyValue<string>("DisplayName");
			// CanApplyChanges is computed from DisplayName, so its notification is raised here as
			// well.
			set { SetPropertyValue("DisplayName", value); NotifyPropertyChanged("CanApplyChanges"); }
		}
		public Guid Identifier
		{
			get => GetPropertyValue<Guid>("Identifier");
			set { SetPropertyValue("Identifier", value); }
		}
		public string Level
		{
			get => GetPropertyValue<string>("Level");
			set { SetPropertyValue("Level", value); }
		}

		public string AudioOption => "-strict -2 -c:a aac";
		/// <summary>
		/// Chosen again on every read from StreamingConfiguration.UseQuickSync; like AudioOption it
		/// only reaches output through the options elements of GenerateStreamElement, never through
		/// Save.
		/// </summary>
		public string VideoOption => StreamingConfiguration.UseQuickSync ? "-pix_fmt nv12 -preset faster -bf 0 -trellis:v off -look_ahead:v 0" : "-pix_fmt yuv420p -preset fast";
		public int AudioBitrate
		{
			get => GetPropertyValue<int>("AudioBitrate");
			set { SetPropertyValue("AudioBitrate", value); }
		}
		public int AudioChannels
		{
			get => GetPropertyValue<int>("AudioChannels");
			set { SetPropertyValue("AudioChannels", value); }
		}
		public int SampleRate
		{
			get => GetPropertyValue<int>("SampleRate");
			set { SetPropertyValue("SampleRate", value); }
		}

		public int VideoBitrate
		{
			get => GetPropertyValue<int>("VideoBitrate");
			set { SetPropertyValue("VideoBitrate", value); }
		}
		public int KeyInterval
		{
			get => GetPropertyValue<int>("KeyInterval");
			set { SetPropertyValue("KeyInterval", value); }
		}
		public EncoderMode CodecMode
		{
			get => GetPropertyValue<EncoderMode>("CodecMode");
			set { SetPropertyValue("CodecMode", value); }
		}
		 
		/// <summary>
		/// The constructor leaves this at its default; TryLoad sets -1 when the max attribute is
		/// missing or not an integer.
		/// </summary>
		public int MaxChannelInstances
		{
			get => GetPropertyValue<int>("MaxChannelInstances");
			set { SetPropertyValue("MaxChannelInstances", value); }
		}

		public VideoFramerate Framerate
		{
			get => GetPropertyValue<VideoFramerate>("Framerate");
			set { SetPropertyValue("Framerate", value); }
		}
		public bool IsCustom
		{
			get => GetPropertyValue<bool>("IsCustom");
			set { SetPropertyValue("IsCustom", value); }
		}
		
		public bool IsProgressive
		{
			get => GetPropertyValue<bool>("IsProgressive");
			set { SetPropertyValue("IsProgressive", value); }
		}

		public bool IsSelected
		{
			get => GetPropertyValue<bool>("IsSelected");
			set { SetPropertyValue("IsSelected", value); }
		}
		public bool IsDefault
		{
			get => GetPropertyValue<bool>("IsDefault");
			set { SetPropertyValue("IsDefault", value); }
		}

		public bool CanApplyChanges
		{
			// A new profile starts with an empty DisplayName, so this stays false until a name is
			// entered.
			get => !string.IsNullOrEmpty(DisplayName);
		}

		public H264Profile Profile
		{
			get => GetPropertyValue<H264Profile>("Profile");
			set { SetPropertyValue("Profile", value); }
		}
		 
		public BroadcastFormat BroadcastFormat
		{
			get => GetPropertyValue<BroadcastFormat>("BroadcastFormat");
			set { SetPropertyValue("BroadcastFormat", value); }
		}
		public Framesize Framesize
		{
			get => GetPropertyValue<Framesize>("Framesize");
			set { SetPropertyValue("Framesize", value); }
		}
		 
		public LutViewModel LutViewModel
		{
			get => GetPropertyValue<LutViewModel>("LutViewModel");
			set { SetPropertyValue("LutViewModel", value); }
		}
		
		/// <summary>
		/// Each read builds a new DelegateCommand around the matching private method.
		/// </summary>
		public ICommand ChangeSelectionCommand => new DelegateCommand(ChangeSelection);
		public ICommand AcceptCommand => new DelegateCommand(AcceptChanges);
		public ICommand CancelCommand => new DelegateCommand(CancelChanges);

		/// <summary>
		/// Shared collection owned by StreamingConfiguration; the constructor and TryLoad take
		/// Framesize instances from it.
		/// </summary>
		public ObservableCollection<Framesize> DefaultFramesizes => StreamingConfiguration.DefaultFramesizes;
		/// <summary>
		/// A plain auto-property, not part of the name-keyed store, so Clone gives the copy its own
		/// list from its constructor rather than this one.
		/// </summary>
		public ObservableCollection<VideoFramerate> AvailableFramerates { get; private set; }
		
		public StreamingProfile()
		{
			DisplayName = string.Empty;
			// Numerator and denominator, so 30000/1001 is about 29.97 frames per second.
			Framerate = new VideoFramerate(30000, 1001);
			IsCustom = true;
			IsProgressive = true;
			IsSelected = false;
			AudioBitrate = 160;
			AudioChannels = 2;
			KeyInterval = 2;
			Level = "3.1";
			Profile = H264Profile.Main;
			SampleRate = 44100;
			VideoBitrate = 3310;
			Identifier = Guid.NewGuid();
			BroadcastFormat = BroadcastFormat.Custom;
			// First() throws if DefaultFramesizes is empty.
			Framesize = DefaultFramesizes.First();
			AvailableFramerates = new ObservableCollection<VideoFramerate>
			{
				new VideoFramerate(24000, 1000),
				new VideoFramerate(25000, 1000),
				new VideoFramerate(30000, 1001),
				new VideoFramerate(48000, 1000),
				new VideoFramerate(50000, 1000),
				new VideoFramerate(60000, 1001)
			};
		}
		
		/// <summary>
		/// Turns the profile into a named custom profile shaped by the switcher's aspect ratio and
		/// video standard; values it does not touch keep what they had.
		/// </summary>
		public void SetToDefaults()
		{
			DisplayName = "Custom Profile";
			// 9 gives a portrait 720x1280, 16 a landscape 1280x720 and 1 a square 720x720; any
			// other value leaves Framesize unchanged.
			switch (Config.SwitcherProperties.AspectRatioX)
			{
				case 9:
					Framesize = new Framesize { FrameWidth = 720, FrameHeight = 1280 };
					break;
				case 16:
					Framesize = new Framesize { FrameWidth = 1280, FrameHeight = 720 };
					break;
				case 1:
					Framesize = new Framesize { FrameWidth = 720, FrameHeight = 720 };
					break;
			}
			if (Config.SwitcherProperties.PAL)
			{
				// 30000/1200 is exactly 25 frames per second; without PAL the current frame rate
				// is kept.
				Framerate = new VideoFramerate(30000, 1200);
			}
			IsCustom = true;
			BroadcastFormat = BroadcastFormat.Custom;
			// Square output raises the video bitrate from the constructor's 3310 to 4308.
			if (Config.SwitcherProperties.AspectRatioX == 1)
			{
				VideoBitrate = 4308;
			}
		}

		public XElement GenerateStreamElement()
		{
			XElement profileElem = new XElement("streaming_profile");
			XElement settingsElem = new XElement("settings");

			// Needs Framesize and Framerate to be set, since both are dereferenced; frame_rate
			// uses "#.##", so a rate such as 29.97002997 prints as 29.97, and profile is the enum
			// member name, such as Main.
			XElement videoElem = new XElement("video",
				new XElement("codec", "H.264"),
				new XElement("options", VideoOption),
				new XElement("resolution", Framesize.DisplayName),
				new XElement("frame_rate", string.Format("{0:#.##}", Framerate.DecimalValue)),
				new XElement("progressive", IsProgressive ? "true" : "false"),
				new XElement("bitrate", VideoBitrate),
				new XElement("profile", Enum.GetName(typeof(H264Profile), Profile)),
				new XElement("level", Level),
				new XElement("keyframe_interval", KeyInterval));
			
			XElement audioElem = new XElement("audio",
				new XElement("codec", "AAC"),
				new XElement("options", AudioOption),
				new XElement("channels", AudioChannels),
				new XElement("sample_rate", SampleRate),
				new XElement("bitrate", AudioBitrate));

			settingsElem.Add(videoElem);
			settingsElem.Add(audioElem);

			profileElem.Add(settingsElem);

			return profileElem;
		}

		/// <summary>
		/// Reads a profile element in the format Save writes and returns true only when it was
		/// applied; every parse problem ends in a fallback value or in false, and any exception is
		/// caught and reported as false.
		/// </summary>
		public bool TryLoad(XElement element)
		{
			bool result = false;
			// Rejects a null element or one whose local name is not "profile".
			if (element == null || string.Compare(element.Name.LocalName, "profile") != 0)
				return result;

			try
			{
				string profileName = string.Empty;
				Guid profileIdentifier = default;
				int height = 0;
				int width = 0;
				int max = -1;
				bool isProgressive = true;
				bool isDefault = false;
				int audioBitrate = 192;
				int audioChannels = 2;
				int keyInterval = 2;
				string profileLevel = "3.1";
				int frameRateN = 0;
				int frameRateD = 0;
				H264Profile h264Profile = H264Profile.High;
				EncoderMode encMode = EncoderMode.VBR;
				BroadcastFormat type = Config.SwitcherProperties.PAL ? BroadcastFormat.XDCAM50_PAL : BroadcastFormat.XDCAM50;
				int sampleRate = 44100;
				int videoBitrate = 640;

				profileName = element.Attribute("name")?.Value;
				// A missing or malformed id leaves Guid.Empty, which the final check rejects.
				Guid.TryParse(element.Attribute("id")?.Value, out profileIdentifier);
				int.TryParse(element.Attribute("width")?.Value, out width);
				int.TryParse(element.Attribute("height")?.Value, out height);
				int.TryParse(element.Attribute("framerate_numerator")?.Value, out frameRateN);
				int.TryParse(element.Attribute("framerate_denominator")?.Value, out frameRateD);
				bool.TryParse(element.Attribute("progressive")?.Value, out isProgressive);
				// Parsing ignores case, so the lowercase names Save writes are read back; an
				// unknown type falls back to the XDCAM50 variant matching PAL.
				if (!Enum.TryParse(element.Attribute("type")?.Value, true, out type))
				{
					type = Config.SwitcherProperties.PAL ? BroadcastFormat.XDCAM50_PAL : BroadcastFormat.XDCAM50;
				}
				if (!int.TryParse(element.Attribute("max")?.Value, out max))
				{
					max = -1;
				}
				if (!bool.TryParse(element.Attribute("default")?.Value, out isDefault))
				{
					isDefault = false;
				}

				var settingsElem = element.Elements("settings");
				// Only the first settings child is read; without one, all encoder values keep
				// their local defaults.
				if (settingsElem != null && settingsElem.Count() > 0)
				{
					var firstSettings = settingsElem.FirstOrDefault();
					if (firstSettings != null)
					{
						try
						{
							// Each settings attribute is optional, and a missing attribute keeps
							// the default set above.
							if (firstSettings.Attribute("audiorate") != null)
								int.TryParse(firstSettings.Attribute("audiorate").Value, out audioBitrate);
							if (firstSettings.Attribute("audiochannels") != null)
								int.TryParse(firstSettings.Attribute("audiochannels").Value, out audioChannels);
							if (firstSettings.Attribute("videorate") != null)
								int.TryParse(firstSettings.Attribute("videorate").Value, out videoBitrate);
							if (firstSettings.Attribute("samplerate") != null)
							{
								if (int.TryParse(firstSettings.Attribute("samplerate").Value, out sampleRate))
								{
									// Clamped to 8000..96000, so 192000 becomes 96000 and 4000
									// becomes 8000.
									if (sampleRate < 8000) sampleRate = 8000;
									else if (sampleRate > 96000) sampleRate = 96000;
								}
							}
							if (firstSettings.Attribute("key_interval") != null)
							{
								if (int.TryParse(firstSettings.Attribute("key_interval").Value, out keyInterval))
								{
									// Zero or a negative interval is replaced by 2.
									if (keyInterval < 1) keyInterval = 2;
								}
							}
							if (firstSettings.Attribute("profile") != null)
							{
								// An absent profile attribute keeps High, while a present but
								// unknown name becomes Baseline.
								if (!Enum.TryParse(firstSettings.Attribute("profile").Value, true, out h264Profile))
								{
									h264Profile = H264Profile.Baseline;
								}
							}
							if (firstSettings.Attribute("level") != null)
							{
								profileLevel = firstSettings.Attribute("level").Value;
								// Only levels 3.0, 3.1, 4.0, 4.1 and 4.2 are kept; anything else
								// becomes 3.1.
								if (string.Compare(profileLevel, "3.0") != 0
									&& string.Compare(profileLevel, "3.1") != 0
									&& string.Compare(profileLevel, "4.0") != 0
									&& string.Compare(profileLevel, "4.1") != 0
									&& string.Compare(profileLevel, "4.2") != 0)
								{
									profileLevel = "3.1";
								}
							}
							if (firstSettings.Attribute("mode") != null)
							{
								if (!Enum.TryParse(firstSettings.Attribute("mode").Value, true, out encMode))
								{
									encMode = EncoderMode.VBR;
								}
							}
						}
						catch
						{
						}
					}
				}

				if (!string.IsNullOrEmpty(profileName))
				{
					// All of name, a non-empty id, positive width and height and a positive frame
					// rate numerator and denominator are required before any property is assigned.
					if (profileIdentifier != default && width > 0 && height > 0 && frameRateN > 0 && frameRateD > 0)
					{
						DisplayName = profileName;
						Identifier = profileIdentifier;
						Framerate = new VideoFramerate(frameRateN, frameRateD);
						// Reuses the matching instance from DefaultFramesizes when one has the
						// same width and height, and otherwise creates a new Framesize with the
						// loaded size.
						Framesize = DefaultFramesizes.Where(fs => fs.FrameHeight == height && fs.FrameWidth == width).FirstOrDefault();
						if (Framesize == null)
						{
							Framesize = new Framesize { FrameHeight = height, FrameWidth = width };
						}
						IsProgressive = isProgressive;
						IsDefault = isDefault;
						AudioBitrate = audioBitrate;
						AudioChannels = audioChannels;
						KeyInterval = keyInterval;
						Level = profileLevel;
						Profile = h264Profile;
						CodecMode = encMode;
						SampleRate = sampleRate;
						VideoBitrate = videoBitrate;
						BroadcastFormat = type;
						MaxChannelInstances = max;
						result = true;
					}
				}
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Writes the profile as the element TryLoad reads; enum and bool values are lowercased,
		/// which TryLoad's case-insensitive parsing accepts. IsCustom, IsSelected and LutViewModel
		/// are not written.
		/// </summary>
		public XElement Save()
		{
			string profileLevel = Level;
			string h264Profile = Profile.ToString().ToLower();
			string encMode = CodecMode.ToString().ToLower();

			// The same level check as in TryLoad, so an unknown level is saved as 3.1.
			if (string.Compare(profileLevel, "3.0") != 0
				&& string.Compare(profileLevel, "3.1") != 0
				&& string.Compare(profileLevel, "4.0") != 0
				&& string.Compare(profileLevel, "4.1") != 0
				&& string.Compare(profileLevel, "4.2") != 0)
			{
				profileLevel = "3.1";
			}

			// Framesize and Framerate are dereferenced here and must be set.
			XElement profileElem = new XElement("profile",
				new XAttribute("name", DisplayName), 
				new XAttribute("id", Identifier), 
				new XAttribute("width", Framesize.FrameWidth), 
				new XAttribute("height", Framesize.FrameHeight),
				new XAttribute("framerate_numerator", Framerate.Numerator.ToString()),
				new XAttribute("framerate_denominator", Framerate.Denominator.ToString()),
				new XAttribute("progressive", IsProgressive.ToString().ToLower()), 
				new XAttribute("type", BroadcastFormat.ToString().ToLower()),
				new XAttribute("max", MaxChannelInstances),
				new XAttribute("default", IsDefault.ToString().ToLower()),
				new XElement("settings",
					new XAttribute("audiorate", AudioBitrate), 
					new XAttribute("videorate", VideoBitrate),
					new XAttribute("audiochannels", AudioChannels),
					new XAttribute("samplerate", SampleRate),
					new XAttribute("key_interval", KeyInterval),
					new XAttribute("profile", h264Profile),
					new XAttribute("level", profileLevel),
					new XAttribute("mode", encMode)
					));
			return profileElem;
		}

		/// <summary>
		/// Only raises RequestSelectionChange; what selection means is decided by its handlers.
		/// </summary>
		public void ChangeSelection()
		{
			RequestSelectionChange?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds a fresh profile and copies each entry of m_DictonaryValues into it, so copied
		/// keys replace that profile's constructor defaults.
		/// </summary>
		public StreamingProfile Clone()
		{
			StreamingProfile result = new StreamingProfile();
			foreach (KeyValuePair<string, object> item in m_DictonaryValues)
			{
				ControlsHelper.AddOrUpdate(result.m_DictonaryValues, item.Key, item.Value);
			}
			return result;
		}

		/// <summary>
		/// Copies the entries of the given profile into this one and raises a change notification
		/// for each key; the reference passed in is not reassigned, and copying onto itself does
		/// nothing.
		/// </summary>
		public void Clone(ref StreamingProfile profile)
		{
			if (this == profile) return;
			foreach (KeyValuePair<string, object> item in profile.m_DictonaryValues)
			{
				ControlsHelper.AddOrUpdate(m_DictonaryValues, item.Key, item.Value);
				NotifyPropertyChanged(item.Key);
			}
		}

		private void AcceptChanges()
		{
			// Hands this profile to StreamingConfiguration to apply its edits.
			StreamingConfiguration.ApplyStreamingProfileChanges(this);
		}

		private void CancelChanges()
		{
			// Cancelling hands this profile to StreamingConfiguration.RemoveProfile.
			StreamingConfiguration.RemoveProfile(this);
		}
	}
}
