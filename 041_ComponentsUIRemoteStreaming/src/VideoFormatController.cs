/*
 * Keeps one editable streaming format, CurrentFormat, alongside four presets: Low, Medium, High,
 * and a Session preset sized to the switcher's own resolution and frame rate. A CreateController
 * factory constructs the controller and runs SetupDefaults, which builds the presets, copies
 * Medium into CurrentFormat and hooks the change events. Picking a preset copies it into
 * CurrentFormat; editing CurrentFormat or loading it from XML runs CompareAndUpdate to find a
 * matching preset or flag it as custom. Each CurrentFormat property change is also sent as an
 * "encoder_setting" shortcut tagged with Index, and each selection recomputes a streaming quality
 * score.
 */
using Components.UI.Controls;
using Components.UI.RemoteStreaming.ViewModels;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Shortcuts;
using Components.UI.VideoControls;
using Components.UI.VideoControls.ViewModels;
using Framework.UI.Video.Launcher;
using FrameWork.Versions.Base.CLR;
using FrameWork.Win32Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Framework.UI.Video.HardwareCodecs.StreamOut;
using Components.UI.Config;


namespace Components.UI.RemoteStreaming
{
  public sealed class VideoFormatController : DynamicBindableObject
  {
    /// <summary>
    /// Set only inside CompareAndUpdate, so its own IsSelected writes don't re-enter
    /// OnFormatIsSelectedChanged.
    /// </summary>
    private bool _IgnoreSelectionChanges = false;
    /// <summary>
    /// Starts true, so CurrentFormat edits made before the first UpdateCurrentSelection don't run
    /// CompareAndUpdate; UpdateCurrentSelection raises it during its copy and always leaves it
    /// false.
    /// </summary>
    private bool _IgnorePropertyChanges = true;
    /// <summary>
    /// Read once in the constructor from the launcher configuration; only HaveQuad uses it.
    /// </summary>
    private int _numChannels;
    /// <summary>
    /// Static, so it is loaded on the first constructor call and shared by every controller after
    /// that.
    /// </summary>
    private static Framework.UI.Video.Launcher.Configuration m_LauncherConfiguration;

    /// <summary>
    /// True when CurrentFormat matches none of the four presets, as decided by CompareAndUpdate or
    /// OnFormatIsSelectedChanged.
    /// </summary>
    public bool IsCustomFormatSelected
    {
      get
      {
        return GetPropertyValue<bool>("IsCustomFormatSelected");
      }
      set
      {
        SetPropertyValue("IsCustomFormatSelected", value);
      }
    }
    public StreamingVideoFormat LowFormat
    {
      get
      {
        return GetPropertyValue<StreamingVideoFormat>("LowFormat");
      }
      private set
      {
        SetPropertyValue("LowFormat", value);
      }
    }
    public StreamingVideoFormat MediumFormat
    {
      get
      {
        return GetPropertyValue<StreamingVideoFormat>("MediumFormat");
      }
      private set
      {
        SetPropertyValue("MediumFormat", value);
      }
    }
    public StreamingVideoFormat HighFormat
    {
      get
      {
        return GetPropertyValue<StreamingVideoFormat>("HighFormat");
      }
      private set
      {
        SetPropertyValue("HighFormat", value);
      }
    }
    public StreamingVideoFormat SessionFormat
    {
      get
      {
        return GetPropertyValue<StreamingVideoFormat>("SessionFormat");
      }
      private set
      {
        SetPropertyValue("SessionFormat", value);
      }
    }
    /// <summary>
    /// The editable format that is serialized and that presets are copied into; it is created once
    /// in the constructor and never replaced, so the handler attached to it stays valid.
    /// </summary>
    public StreamingVideoFormat CurrentFormat
    {
      get
      {
        return GetPropertyValue<StreamingVideoFormat>("CurrentFormat");
      }
      private set
      {
        SetPropertyValue("CurrentFormat", value);
      }
    }
    /// <summary>
    /// Read live from SwitcherProperties on each get; UpdateCurrentSelection uses the same switcher
    /// width to cap preset sizes.
    /// </summary>
    public int MaxXRes
    {
      get
      {
        return SwitcherProperties.XRes;
      }
    }
    public int MaxYRes
    {
      get
      {
        return SwitcherProperties.YRes;
      }
    }
    /// <summary>
    /// Visible for more than two audio channels; _numChannels is fixed at construction, so this
    /// value does not change afterwards.
    /// </summary>
    public Visibility HaveQuad
    {
      get
      {
        if (_numChannels > 2)
          return Visibility.Visible;
        else
          return Visibility.Collapsed;
      }
    }


    /// <summary>
    /// While true, changes to the custom format do not re-run the preset compare.
    /// </summary>
    public bool IgnoreNotifications
    {
      get => _IgnorePropertyChanges;
      set => _IgnorePropertyChanges = value;
    }

    /// <summary>
    /// Stays UNKNOWN_ENCODER (-1) when built with the parameterless CreateController; sent as
    /// encoder_index with every setting shortcut.
    /// </summary>
    public int Index { get; set; }
    /// <summary>
    /// Read by SetupDefaults to give each preset a LutViewModel; assigning it later does not
    /// rebuild the presets.
    /// </summary>
    public H264 CodecSettings { get; set; }

    private const int UNKNOWN_ENCODER = -1;

    /// <summary>
    /// Private, so callers go through CreateController, which runs SetupDefaults. The Low, Medium,
    /// High and Session objects made here are replaced there; only CurrentFormat is kept.
    /// </summary>
    private VideoFormatController(H264 codecSettings = null)
    {
      IsCustomFormatSelected = false;

      Index = UNKNOWN_ENCODER;
      CodecSettings = codecSettings;

      LowFormat = new StreamingVideoFormat() { Name = "Low" };
      MediumFormat = new StreamingVideoFormat() { Name = "Medium" };
      HighFormat = new StreamingVideoFormat() { Name = "High" };
      SessionFormat = new StreamingVideoFormat() { Name = "Session" };
      CurrentFormat = new StreamingVideoFormat() { Name = "Custom" };
      
      if (m_LauncherConfiguration == null)
      {
        m_LauncherConfiguration = new Framework.UI.Video.Launcher.Configuration("Launcher.configuration");
      }
      _numChannels = m_LauncherConfiguration.AudioSettings.NumChannels;

      // HEVC profiles are offered only when both settings read exactly "true"; otherwise the list
      // holds just the three H.264 profiles.
      if (FrameWork.Versions.CLR.Access.Setting("/features/hevc_license").Equals("true") &&
        FrameWork.Versions.CLR.Access.Setting("/streaming/supports_hevc_main_profiles").Equals("true"))
      {
      DefaultProfiles = new ObservableCollection<CodecProfile>()
      {
        new CodecProfile(H264Profile.Baseline, "H.264 Baseline Profile"),
        new CodecProfile(H264Profile.Main, "H.264 Main Profile"),
        new CodecProfile(H264Profile.High, "H.264 High Profile"),
        new CodecProfile(H264Profile.HevcMain, "HEVC Main Profile"),
        new CodecProfile(H264Profile.HevcMain10, "HEVC Main 10 Profile"),
      };
      }
      else
      {
        DefaultProfiles = new ObservableCollection<CodecProfile>()
        {
          new CodecProfile(H264Profile.Baseline, "H.264 Baseline Profile"),
          new CodecProfile(H264Profile.Main, "H.264 Main Profile"),
          new CodecProfile(H264Profile.High, "H.264 High Profile"),
        };
      }

    }

    /// <summary>
    /// On failure it returns false without re-running the preset compare; on success
    /// CompareAndUpdate marks the matching preset or flags the loaded format as custom.
    /// </summary>
    public bool TryLoadDataObject(XElement element)
    {
      var success = CurrentFormat.TryLoadDataObject(element);

      if (success)
        CompareAndUpdate();

      return success;
    }

    /// <summary>
    /// Only CurrentFormat is written, under the element name "video_format"; presets are not saved
    /// because SetupDefaults rebuilds them from switcher properties.
    /// </summary>
    public XElement SerializeDataObject()
    {
      var elem = CurrentFormat.SerializeDataObject("video_format");

      return elem;
    }

    /// <summary>
    /// Filled once in the constructor; the private setter lets callers change only the collection's
    /// contents.
    /// </summary>
    public ObservableCollection<CodecProfile> DefaultProfiles { get; private set; }

    /// <summary>
    /// Builds Low (SD), Medium (HD) and High (FHD) presets plus a Session preset matching the
    /// switcher, then selects Medium. The change handlers are attached only after that, so the
    /// initial selection neither triggers OnFormatIsSelectedChanged nor sends setting shortcuts.
    /// Must run after CodecSettings is set, since each preset gets a LutViewModel only when
    /// CodecSettings is non-null.
    /// </summary>
    private void SetupDefaults()
    {
      // Starts at 160 and is raised to 192 for switchers above 1280x720; only the Session preset
      // uses it.
      var curBitrate = AudioBitrates._160;
      
      var isPAL = SwitcherProperties.PAL;
      var isInterlaced = SwitcherProperties.Interlaced;
      LowFormat = new StreamingVideoFormat()
      {
        Name = "Low",
        IsInterlaced = isInterlaced,
        Framerate = isPAL ? VideoFramerateCollection.PAL : VideoFramerateCollection.NTSC,
        BroadcastFormat = isPAL ? BroadcastFormatType.SD576I25 : BroadcastFormatType.SD480I2997,
        SelectedAudioBitrate = AudioBitrates._160,
        SelectedAudioChannelFormat = AudioChannelFormatCollection.Stereo,
        SelectedAudioSampleRate = AudioSampleRateCollection._441k,
        SelectedProfile = H264Profile.Main,
        VideoBitrate = VideoBitrates._1224.Value,
        SelectedKeyframeRate = KeyframeRateCollection._2S,
        SelectedMode = EncodingModeCollection._VBR,
        LutViewModel = CodecSettings != null ? new LutViewModel(CodecSettings) : null,
        XRes = VideoResolutionCollection.SD.Width,
        YRes = VideoResolutionCollection.SD.Height,
      };

      // AspectRatioX picks the orientation: 9 swaps width and height for portrait, 1 uses the
      // height for both sides to make a square, and any other value keeps the landscape size from
      // the initializer.
      switch (SwitcherProperties.AspectRatioX)
      {
        case 9:
          LowFormat.XRes = VideoResolutionCollection.SD.Height;
          LowFormat.YRes = VideoResolutionCollection.SD.Width;
          break;
        case 16:
          LowFormat.XRes = VideoResolutionCollection.SD.Width;
          LowFormat.YRes = VideoResolutionCollection.SD.Height;
          break;
        case 1:
          LowFormat.XRes = VideoResolutionCollection.SD.Height;
          LowFormat.YRes = VideoResolutionCollection.SD.Height;
          break;
      }

      MediumFormat = new StreamingVideoFormat()
      {
        Name = "Medium",
        IsInterlaced = isInterlaced,
        Framerate = isPAL ? VideoFramerateCollection.PAL : VideoFramerateCollection.NTSC,
        BroadcastFormat = isPAL ? BroadcastFormatType.SD576I25 : BroadcastFormatType.SD480I2997,
        SelectedAudioBitrate = AudioBitrates._160,
        SelectedAudioChannelFormat = AudioChannelFormatCollection.Stereo,
        SelectedAudioSampleRate = AudioSampleRateCollection._441k,
        SelectedProfile = H264Profile.Main,
        VideoBitrate = VideoBitrates._3310.Value,
        SelectedKeyframeRate = KeyframeRateCollection._2S,
        SelectedMode = EncodingModeCollection._VBR,
        LutViewModel = CodecSettings != null ? new LutViewModel(CodecSettings) : null,
        XRes = VideoResolutionCollection.HD.Width,
        YRes = VideoResolutionCollection.HD.Height
      };

      // Same orientation rule as Low, applied to the HD size.
      switch (SwitcherProperties.AspectRatioX)
      {
        case 9:
          MediumFormat.XRes = VideoResolutionCollection.HD.Height;
          MediumFormat.YRes = VideoResolutionCollection.HD.Width;
          break;
        case 16:
          MediumFormat.XRes = VideoResolutionCollection.HD.Width;
          MediumFormat.YRes = VideoResolutionCollection.HD.Height;
          break;
        case 1:
          MediumFormat.XRes = VideoResolutionCollection.HD.Height;
          MediumFormat.YRes = VideoResolutionCollection.HD.Height;
          break;
      }

      HighFormat = new StreamingVideoFormat()
      {
        Name = "High",
        IsInterlaced = isInterlaced,
        Framerate = isPAL ? VideoFramerateCollection.PAL : VideoFramerateCollection.NTSC,
        BroadcastFormat = isPAL ? BroadcastFormatType.SD576I25 : BroadcastFormatType.SD480I2997,
        SelectedAudioBitrate = AudioBitrates._192,
        SelectedAudioChannelFormat = AudioChannelFormatCollection.Stereo,
        SelectedAudioSampleRate = AudioSampleRateCollection._441k,
        SelectedProfile = H264Profile.High,
        VideoBitrate = VideoBitrates._4510.Value,
        SelectedKeyframeRate = KeyframeRateCollection._2S,
        SelectedMode = EncodingModeCollection._VBR,
        LutViewModel = CodecSettings != null ? new LutViewModel(CodecSettings) : null,
        XRes = VideoResolutionCollection.FHD.Width,
        YRes = VideoResolutionCollection.FHD.Height
      };

      // Same orientation rule again, applied to the FHD size.
      switch (SwitcherProperties.AspectRatioX)
      {
        case 9:
          HighFormat.XRes = VideoResolutionCollection.FHD.Height;
          HighFormat.YRes = VideoResolutionCollection.FHD.Width;
          break;
        case 16:
          HighFormat.XRes = VideoResolutionCollection.FHD.Width;
          HighFormat.YRes = VideoResolutionCollection.FHD.Height;
          break;
        case 1:
          HighFormat.XRes = VideoResolutionCollection.FHD.Height;
          HighFormat.YRes = VideoResolutionCollection.FHD.Height;
          break;
      }

      // Both dimensions must exceed the 720p size: a 1280x720 switcher keeps 160, while 1920x1080
      // gets 192.
      if (SwitcherProperties.XRes > 1280 && SwitcherProperties.YRes > 720)
      {
        curBitrate = AudioBitrates._192;
      }

      #region Session Bit Rate calculation

      // scale raises the Session bitrate for frame rates other than the base rate, which is 25 for
      // PAL and 29.97 otherwise. For example, 59.94 fps NTSC gives 1 + 29.97 * 0.0208333, about
      // 1.62.
      var scale = 1f;
      var NewSessionFramerate = new VideoFramerate(SwitcherProperties.FramerateNumerator, SwitcherProperties.FramerateDenominator);

      // On LiveWave the switcher rate is replaced by the entry in HighFormat.SessionFramerates
      // with the same numerator and denominator, falling back to NTSC. Rates that round to 25.00
      // or 29.97, and any rate of 59.94 or more, are not scaled.
      if (FrameWork.Versions.CLR.Access.ProductType() == ProductType.LiveWave)
      {
        NewSessionFramerate = HighFormat.SessionFramerates.Where(item => (item.Numerator == NewSessionFramerate.Numerator && item.Denominator == NewSessionFramerate.Denominator)).FirstOrDefault() ?? VideoFramerateCollection.NTSC;

        if (Math.Round(NewSessionFramerate.DecimalValue * 100) / 100 != 25.0 && Math.Round(NewSessionFramerate.DecimalValue * 100) / 100 != 29.97 && NewSessionFramerate.DecimalValue < 59.94)
          scale = 1.0f + ((float)(SwitcherProperties.Framerate - (isPAL ? 25 : 29.97f)) * 0.0208333f);
      }
      else
      {
        // Otherwise the switcher rate is kept as built, every rate except 25 and 29.97 is scaled
        // with no upper limit, and square output (AspectRatioX 1) multiplies the scale by a
        // further 1.558.
        if (SwitcherProperties.Framerate != 25 && SwitcherProperties.Framerate != 29.97)
          scale = 1.0f + ((float)(SwitcherProperties.Framerate - (isPAL ? 25 : 29.97f)) * 0.0208333f);

        if (SwitcherProperties.AspectRatioX == 1)
          scale *= 1.558f;
      }

      // Session bitrate is XRes*YRes*8/3850.69 times scale. A 1920x1080 switcher gives about 4308;
      // at 50 fps PAL outside LiveWave, the scale of about 1.52 raises that to about 6551. Its
      // size is the switcher's own resolution, with no orientation switch.
      SessionFormat = new StreamingVideoFormat()
      {
        Name = "Session",

        IsInterlaced = isInterlaced,
        Framerate = NewSessionFramerate,
        BroadcastFormat = isPAL ? Components.UI.VideoControls.BroadcastFormatType.SD576I25 : Components.UI.VideoControls.BroadcastFormatType.SD480I2997,
        SelectedAudioBitrate = curBitrate,
        SelectedAudioChannelFormat = AudioChannelFormatCollection.Stereo,
        SelectedAudioSampleRate = AudioSampleRateCollection._441k,
        SelectedProfile = H264Profile.High,

        VideoBitrate = (int)(((SwitcherProperties.XRes * SwitcherProperties.YRes * 8) / 3850.69f) * scale),
        SelectedKeyframeRate = KeyframeRateCollection._2S,
        SelectedMode = EncodingModeCollection._VBR,
        LutViewModel = CodecSettings != null ? new LutViewModel(CodecSettings) : null,

        XRes = SwitcherProperties.XRes,
        YRes = SwitcherProperties.YRes
      };
      #endregion

      //Make selection
      UpdateCurrentSelection(MediumFormat);
      // Medium is the default and initially selected preset; these writes reach no handler in this
      // class because the subscriptions below come after them.
      MediumFormat.IsDefault = true;
      MediumFormat.IsSelected = true;

      IsCustomFormatSelected = false;

      // Only the four presets report selection; CurrentFormat reports property edits instead.
      LowFormat.IsSelectedChanged += OnFormatIsSelectedChanged;
      MediumFormat.IsSelectedChanged += OnFormatIsSelectedChanged;
      HighFormat.IsSelectedChanged += OnFormatIsSelectedChanged;
      SessionFormat.IsSelectedChanged += OnFormatIsSelectedChanged;
      CurrentFormat.FormatPropertyChanged += OnFormatPropertyChanged;
    }

    /// <summary>
    /// Reacts only when a preset becomes selected; deselection events, including the ones this
    /// method causes on the other presets, fail the IsSelected check and do nothing.
    /// </summary>
    private void OnFormatIsSelectedChanged(object sender, EventArgs e)
    {
      if (_IgnoreSelectionChanges) return;

      if (sender is StreamingVideoFormat)
      {
        var selectedFormat = sender as StreamingVideoFormat;

        if (selectedFormat != null && selectedFormat.IsSelected)
        {
          // Set true, then cleared when the loop meets the sender; since only the four presets
          // subscribe, the sender is always found and the flag ends false.
          IsCustomFormatSelected = true;
          var formats = new[] { LowFormat, MediumFormat, HighFormat, SessionFormat };
          for (int i = 0; i < formats.Length; i++)
          {
            if (ReferenceEquals(formats[i], selectedFormat))
            {
              formats[i].IsSelected = true;
              IsCustomFormatSelected = false;
              // Copies the preset into CurrentFormat; the copy's property events send shortcuts
              // but do not run CompareAndUpdate.
              UpdateCurrentSelection(formats[i]);
            }
            else
            {
              formats[i].IsSelected = false;
            }
          }

          //Update Streaming Quality Value
          CurrentFormat.StreamingQuality =
            streaming_quality(CurrentFormat.XRes,
            CurrentFormat.YRes,
            CurrentFormat.Framerate,
            CurrentFormat.VideoBitrate);
          // Unlike CompareAndUpdate, this path also writes the new score to the debug output under
          // the STREAMING category.
          FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Streaming Quality: " + CurrentFormat.StreamingQuality.ToString(), "STREAMING");
        }
      }
    }

    /// <summary>
    /// CompareAndUpdate is skipped while _IgnorePropertyChanges is set, but the shortcut below is
    /// sent for every change, including changes made while a preset is copied.
    /// </summary>
    private void OnFormatPropertyChanged(object sender, FormatChangedEventArgs e)
    {
      if (!_IgnorePropertyChanges)
        CompareAndUpdate();

      // Carries the property name, the new value and this controller's Index, which is -1 if no
      // index was given.
      ShortcutEventArgs args = new ShortcutEventArgs();
      args.ShortcutName = "encoder_setting";
      args.SetValue("name", e.Name);
      args.SetValue("value", e.Value);
      args.SetValue("encoder_index", Index);
      Shortcuts.Shortcuts.GetShortcuts().SendShortcutToMacro(args.ShortcutName, args);
    }

    //Calculates the streaming quality of a format. 
    private float streaming_quality(int xres, int yres, VideoFramerate frame_rate, int bit_rate)
    {
      // area is pixels per second (width x height x frames per second); for example, 1280x720 at
      // 30 fps gives 27,648,000.
      int area = (int)((double)xres * (double)yres * frame_rate.DecimalValue);
      // Each row is {pixel-rate threshold, minimum bitrate, maximum bitrate}; the last row's
      // int.MaxValue threshold catches any larger rate and uses the top row's limits.
      int[,] formats = new[,] { { 0, 400, 1000 }, { 6912000, 400, 1000 }, { 12297600, 500, 2000 }, { 27648000, 1500, 4000 }, { 55296000, 2250, 6000 },
                                {62208000, 3000, 6000 },{110592000, 6000, 13000 },{124416000, 4500, 9000 },{221184000, 9000, 18000 },{248832000, 13000, 34000 },
                                {497664000, 21000, 51000 }, { int.MaxValue, 21000, 51000 }};

      var len = formats.Length;

      // Starts at the second row because each match interpolates from the row before it; the first
      // row whose threshold exceeds area is used.
      for (int i = 1; i < len; i++)
      {
        if (area < formats[i, 0])
        {
          //interpolate linearly between the neighbouring formats to get the min and max bit rate
          var width = formats[i, 0] - formats[i - 1, 0];
          // scale is how far area lies from the previous threshold toward this one. 27,648,000
          // equals a threshold exactly, so it falls to the next row with scale 0 and limits of
          // 1500 to 4000.
          var scale = 1.0f - ((float)(formats[i, 0] - area) / (float)width);
          var bit_rate_v = (float)bit_rate;
          var bit_rate_min = formats[i - 1, 1] + scale * (float)(formats[i, 1] - formats[i - 1, 1]);

          //Check if current bit rate is too small to be valid for this format
          if (bit_rate_v < bit_rate_min)
          {
            // Below the interpolated minimum the score is 0.
            return 0;
          }

          var bit_rate_max = formats[i - 1, 2] + scale * (float)(formats[i, 2] - formats[i - 1, 2]);

          //Check if current bit rate is too large to be valid for this format
          if (bit_rate_v > bit_rate_max)
          {
            // Above the interpolated maximum the score is 100.
            return 100;
          }

          // In range, the score is linear plus one: with limits of 1500 to 4000, a bitrate of 2750
          // gives 100 * 1250 / 2500 + 1 = 51.
          return 100 * (bit_rate_v - bit_rate_min) / (bit_rate_max - bit_rate_min) + 1;
        }
      }

      // Reached only if no row threshold exceeds area.
      return 100;
    }
    //Compare Custom format with all predefined format and update IsCustomFormatSelected property
    //Set IsSelected to update UI
    public void CompareAndUpdate()
    {
      // Starts by assuming custom. The first preset that equals CurrentFormat is selected and
      // clears the flag, and any later equal preset is deselected because the flag is already
      // false.
      IsCustomFormatSelected = true;
      var formats = new[] { LowFormat, MediumFormat, HighFormat, SessionFormat };
      // Blocks OnFormatIsSelectedChanged while IsSelected is written below, so these writes don't
      // start another selection and copy.
      _IgnoreSelectionChanges = true;
      for (int i = 0; i < formats.Length; i++)
      {
        if (IsCustomFormatSelected && formats[i].Equals(CurrentFormat))
        {
          formats[i].IsSelected = true;
          IsCustomFormatSelected = false;
          UpdateCurrentSelection(formats[i]);
        }
        else
        {
          formats[i].IsSelected = false;
        }
      }
      _IgnoreSelectionChanges = false;

      //Update Streaming Quality Value
      CurrentFormat.StreamingQuality =
        streaming_quality(CurrentFormat.XRes,
        CurrentFormat.YRes,
        CurrentFormat.Framerate,
        CurrentFormat.VideoBitrate);
    }

    /// <summary>
    /// Copies every setting of the chosen preset into CurrentFormat, capping the size at the
    /// switcher's resolution.
    /// </summary>
    private void UpdateCurrentSelection(StreamingVideoFormat format)
    {
      // Suppresses CompareAndUpdate while each field is copied; otherwise each half-copied state
      // would be compared against the presets.
      _IgnorePropertyChanges = true;
      CurrentFormat.BroadcastFormat = format.BroadcastFormat;
      CurrentFormat.Framerate = format.Framerate;
      CurrentFormat.IsInterlaced = format.IsInterlaced;
      CurrentFormat.SelectedAudioBitrate = format.SelectedAudioBitrate;
      CurrentFormat.SelectedAudioChannelFormat = format.SelectedAudioChannelFormat;
      CurrentFormat.SelectedAudioSampleRate = format.SelectedAudioSampleRate;
      CurrentFormat.SelectedProfile = format.SelectedProfile;
      CurrentFormat.VideoBitrate = format.VideoBitrate;
      CurrentFormat.SelectedKeyframeRate = format.SelectedKeyframeRate;
      CurrentFormat.SelectedMode = format.SelectedMode;
      CurrentFormat.LutViewModel = format.LutViewModel;

      // Only width is compared: if the switcher is narrower than the preset, both dimensions come
      // from the switcher. For example, a 1280x720 switcher with High (1920x1080) gives 1280x720.
      if(SwitcherProperties.XRes < format.XRes)
      {
        CurrentFormat.XRes = SwitcherProperties.XRes;
        CurrentFormat.YRes = SwitcherProperties.YRes;
      }
      else
      {
        CurrentFormat.XRes = format.XRes;
        CurrentFormat.YRes = format.YRes;
      }

      // Cleared unconditionally, so an IgnoreNotifications = true set by a caller does not survive
      // a preset copy.
      _IgnorePropertyChanges = false;
    }

    /// <summary>
    /// Index stays -1 and CodecSettings null, so no preset gets a LutViewModel.
    /// </summary>
    public static VideoFormatController CreateController()
    {
      var controller = new VideoFormatController();
      controller.SetupDefaults();
      return controller;
    }
    /// <summary>
    /// codecSettings goes through the constructor because SetupDefaults reads it; Index is set
    /// afterwards, and setup sends no shortcuts because the property handler is attached as its
    /// last step.
    /// </summary>
    public static VideoFormatController CreateController(int index, H264 codecSettings = null)
    {
      var controller = new VideoFormatController(codecSettings);
      controller.SetupDefaults();
      controller.Index = index;
      return controller;
    }
  }
}
