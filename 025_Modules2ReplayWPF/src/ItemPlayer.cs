/*
 * Wraps recorded clips and playlist items as players that a project player can put on an output,
 * track, and serialize for playback. Each player takes a process-wide sequential ID from the base
 * class. It drives the wrapped object's State bitmask as it is switched on and off an output. It
 * renders the object as an XML segment that carries in and out times, audio levels and enabled PTZ
 * keyframes. The player subscribes to the object's UI-change event and re-raises it as a seek or
 * command-param notification tagged with its ID. Detach must be called to drop those
 * subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.Shortcuts;
using Framework.UI;

namespace Modules2.Replay.WPF
{
  /// <summary>
  /// Base for per-item players; derived classes map the abstract members onto their wrapped model
  /// object.
  /// </summary>
  public abstract class ItemPlayer
  {
    /// <summary>
    /// Shared counter for all player types, so a ClipPlayer and a PlayListItemPlayer never get the
    /// same ID within one run.
    /// </summary>
    private static int ms_id = 1;

    /// <summary>
    /// Set once in the constructor; event args and the project player's item lookups use it to
    /// identify this player.
    /// </summary>
    protected int m_id;

    public abstract double GetDuration();
    public abstract double GetInPoint();
    public abstract double GetOutPoint();
    /// <summary>
    /// output is a bit position in the wrapped object's State, so it must be in 0..31 for the shift
    /// to hit a distinct bit.
    /// </summary>
    public abstract void OnOutput(int output, bool b_media_missing);
    public abstract void OffOutput(int output);
    public abstract void SetMissingState(bool b_missing);
    /// <summary>
    /// Each factory overload builds a new player, so each call takes a fresh ID and adds a new
    /// event subscription on the wrapped object.
    /// </summary>
    public static ItemPlayer ClassFactory(PlayListItem a_playlist_item)
    {
      return new PlayListItemPlayer(a_playlist_item);
    } // ClassFactory() ...

    public static ItemPlayer ClassFactory(Clip a_clip)
    {
      return new ClipPlayer(a_clip);
    } // ClassFactory() ...

    /// <summary>
    /// input_no selects a camera input of the clip; the one-argument overload leaves it at -1.
    /// </summary>
    public static ItemPlayer ClassFactory(Clip a_clip, int input_no)
    {
      return new ClipPlayer(a_clip, input_no);
    } // ClassFactory() ...

    /// <summary>
    /// Holds the same object as the derived class's own field, for callers that only see the base
    /// type.
    /// </summary>
    public object WrappedObj { get; protected set; }

    public ItemPlayer()
    {
      // The first player gets 1, the next 2, and so on; IDs are not reused after Detach.
      m_id = ms_id++;

    } // ItemPlayer() ...

    /// <summary>
    /// Dropping the handlers stops this player from reaching its listeners after it leaves the
    /// list; derived overrides unhook from the model before calling this.
    /// </summary>
    public virtual void Detach()
    {
      SeekEvent = null;
      CommandParamSetEvent = null;
    }

    public int ID
    {
      get
      {
        return m_id;
      } // ID ...
    } // ID ...

    public virtual int GetCameraAngle()
    {
      // -1 means the player has no camera angle; derived classes override it.
      return -1;
    } // GetCameraAngle() ...

    public virtual void UpdateCameraAngle(int angle)
    {
    } // UpdateCameraAngle() ...

    public virtual void UpdateIn(double in_tc)
    {
    } // UpdateIn() ...

    public virtual void UpdateOut(double out_tc)
    {
    } // UpdateOut() ...

    public virtual string ToXMLString(PlayerParams playParams)
    {
      // The empty string is what ToXMLString returns when there is nothing to play.
      return "";
    } // ToXMLString() ...

    public virtual string ToHUDString()
    {
      return "";
    } // ToHUDString() ...

    public event EventHandler<SeekEventArgs> SeekEvent;
    protected void SignalSeekEvent(double tyme)
    {
      // With no subscribers the seek is dropped silently.
      if (null != SeekEvent)
      {
        // Listeners get the player ID with the time, so one handler can serve every player in a
        // list.
        SeekEvent(this, new SeekEventArgs(m_id, tyme));
      }
    } // SignalSeekEvent() ...

    public event EventHandler<CommandParamSetEventArgs> CommandParamSetEvent;
    protected void SignalCommandParamSet()
    {
      if (null != CommandParamSetEvent)
      {
        CommandParamSetEvent(this, new CommandParamSetEventArgs(m_id));
      }
    } // SignalCommandParamSet() ...
  }

  /// <summary>
  /// m_input_no of -1 selects the file-based branches, and a value of 0 or more selects a camera
  /// input of the clip.
  /// </summary>
  public class ClipPlayer : ItemPlayer
  {
    private Clip m_clip = null;
    private int m_input_no = -1;

    public override double GetDuration()
    {
      return m_clip.Duration;
    } // GetDuration() ...

    public override double GetInPoint()
    {
      return m_clip.InTC;
    } // GetInPoint() ...

    public override double GetOutPoint()
    {
      return m_clip.OutTC;
    } // GetOutPoint() ...

    public override void OnOutput(int output, bool b_media_missing)
    {
      // For output 2 the mask is 4, so only bit 2 of State marks this output as active.
      int mask = 1 << output;
      if (b_media_missing)
      {
        if (0 > m_input_no)
        {
          // The missing flag is set together with the output bit, so one update both activates the
          // item and flags it.
          m_clip.State |= mask | Clip.GetFileMissingMask();
        }
        else
        {
          m_clip.State |= mask | Clip.GetInputMissingMask(m_input_no);
        }
      }
      else
      {
        if (0 > m_input_no)
        {
          // The output bit is set and the file-missing bit is cleared in one assignment; other
          // bits in State are kept.
          m_clip.State = (m_clip.State | mask) & ~Clip.GetFileMissingMask();
        }
        else
        {
          m_clip.State = (m_clip.State | mask) & ~Clip.GetInputMissingMask(m_input_no);
        }
      }
    } // OnOuput() ...

    public override void OffOutput(int output)
    {
      // Output 2 gives ~4, which clears only bit 2 and leaves any missing flags in place.
      int mask = 1 << output;
      mask = ~mask;
      m_clip.State &= mask;
    } // OffOutput() ...

    /// <summary>
    /// Unlike OnOutput, this touches only the missing bit for the file or the current input, never
    /// an output bit.
    /// </summary>
    public override void SetMissingState(bool b_media_missing)
    {
      if (b_media_missing)
      {
        if (0 > m_input_no)
        {
          m_clip.State |= Clip.GetFileMissingMask();
        }
        else
        {
          m_clip.State |= Clip.GetInputMissingMask(m_input_no);
        }
      }
      else
      {
        if (0 > m_input_no)
        {
          m_clip.State &= ~Clip.GetFileMissingMask();
        }
        else
        {
          m_clip.State &= ~Clip.GetInputMissingMask(m_input_no);
        }
      }
    } // SetMissingState() ...

    public override int GetCameraAngle()
    {
      return m_input_no;
    } // GetCameraAngle() ...

    public override void UpdateCameraAngle(int angle)
    {
      // LX-7114  NATIVE CLIP SWITCHED TO MULTI-CLIP
      // Only native clips take the new angle here; multiclip clips are
      // updated by the regular view.
      if (m_clip.IsNative)
      { // its native, touch it
        // ToXMLString and ToHUDString read m_input_no, so the new angle shows from their next
        // call.
        m_input_no = angle;
      }
    } // UpdateCameraAngle() ...

    public override void UpdateIn(double in_tc)
    {
      if (null == m_clip)
      {
        return;
      }
      // The true flag is passed through to the clip unchanged.
      m_clip.UpdateIn(in_tc, true);
    } // UpdateIn() ...

    public override void UpdateOut(double out_tc)
    {
      if (null == m_clip)
      {
        return;
      }
      m_clip.UpdateOut(out_tc, true);
    } // UpdateOut() ...

    public override string ToXMLString(PlayerParams playParams)
    {
      if (null == m_clip)
      {
        return "";
      }
      // Disabled audio is sent as -1000 instead of the clip's level, and the same value fills both
      // front and rear volume.
      double audio_level = (m_clip.AudioEnabled) ? m_clip.AudioLevel : -1000.0;

      // Keep shortcuts updated, so that 360 PTZ controls send
      // correct params if the user pushes PTZ buttons without
      // hitting IN or OUT buttons (issue LX-11206).
      Shortcuts.GetShortcuts().SetAndSendState("current_clip", $"{m_clip.ParentID}-{m_clip.ID}");
      Shortcuts.GetShortcuts().SetAndSendState("current_clip_angle", m_input_no);
      Shortcuts.GetShortcuts().SetAndSendState("current_clip_in", m_clip.InTC);
      Shortcuts.GetShortcuts().SetAndSendState("current_clip_out", m_clip.OutTC);

      // An input number of 0 or more emits a camera segment with track and camera, and -1 emits a
      // file segment with an encoded path.
      if (0 <= m_input_no)
      {
        double out_tc, end_tc;
        // The negated result of RefreshOutsForPlayback becomes the grows attribute, "1" when it
        // returns false.
        bool preroll_flag = (!m_clip.RefreshOutsForPlayback(out out_tc, out end_tc));

        double padding_tc = 0.0;
        // Out points above this value are capped to it, and padding stays at 0 in that case.
        double multiclip_upper_limit = 315537897600.0;
        if (out_tc > multiclip_upper_limit)
        {
          out_tc = multiclip_upper_limit;
        }
        else
        {
          // Padding is clamped to the end: out 100, padding 10 and end 105 give min(110, 105) -
          // 100 = 5.
          padding_tc = (Math.Min(out_tc + playParams.OutpointPadding, end_tc) - out_tc);
        }

        // Preview thumbnails switch the element name to multi_segment and add output_thumb; the
        // closing tag must match the element chosen.
        if (playParams.PreviewThumbnails)
        {
          return injectKeyframesAndCloseTag(
            String.Format(FixedConvert.Cult,
              "<multi_segment id=\"{0}\" track_no=\"{1}\" camera=\"{2}\" in=\"{3}\" out=\"{4}\" out_padding=\"{5}\" front_volume=\"{6}\" rear_volume=\"{6}\" preview_thumbs=\"true\" output_thumb=\"{7}\" grows=\"{8}\" preroll_ok=\"1\">",
              ID, m_clip.TrackNo, m_input_no, m_clip.InTC, out_tc, padding_tc, audio_level + MainModel.RecordedAudioLevelOffset, playParams.OutputThumbnail,
              ((preroll_flag) ? "1" : "0")),
            "</multi_segment>", m_input_no);
        }
        else
        {
          return injectKeyframesAndCloseTag(
            String.Format(FixedConvert.Cult,
              "<segment id=\"{0}\" track_no=\"{1}\" camera=\"{2}\" in=\"{3}\" out=\"{4}\" out_padding=\"{5}\" front_volume=\"{6}\" rear_volume=\"{6}\" grows=\"{7}\" preroll_ok=\"1\">",
              ID, m_clip.TrackNo, m_input_no, m_clip.InTC, out_tc, padding_tc, audio_level + MainModel.RecordedAudioLevelOffset,
              ((preroll_flag) ? "1" : "0")),
            "</segment>", m_input_no);
        }
      }
      else
      {
        double padding_tc = 0.0;
        double out_tc = m_clip.OutTC;
        // Double.MaxValue stands for an unset out point, so no padding is computed from it.
        if (out_tc != Double.MaxValue)
        {
          padding_tc = (Math.Min(out_tc + playParams.OutpointPadding, m_clip.EndTC) - out_tc);
        }

        // Without a camera the keyframes are not filtered, so every enabled keyframe of the clip
        // is included.
        return injectKeyframesAndCloseTag(
          String.Format(FixedConvert.Cult,
            "<segment id=\"{0}\" path=\"{1}\" in=\"{2}\" out=\"{3}\" out_padding=\"{4}\" front_volume=\"{5}\" rear_volume=\"{5}\" preview_thumbs=\"{6}\" output_thumb=\"{7}\" preroll_ok=\"1\">",
            ID, XMLValidator.EncodeXML(m_clip.FilePath), m_clip.InTC, out_tc, padding_tc, 
            audio_level + (m_clip.RecordedAudioLevel.HasValue ? m_clip.RecordedAudioLevel.Value : 0.0),
            ((playParams.PreviewThumbnails) ? "true" : "false"), ((playParams.PreviewThumbnails) ? playParams.OutputThumbnail : -1)),
          "</segment>");
      }
    } // ToXMLString() ...

    /// <summary>
    /// Appends a ptz block and then closingTag to an opened element; with a filter only keyframes
    /// of that camera angle are included.
    /// </summary>
    private string injectKeyframesAndCloseTag(string firstPart, string closingTag, int? filter = null)
    {
      StringBuilder sb = new StringBuilder(firstPart);
      if (filter.HasValue)
      {
        sb.Append($"<ptz camera=\"{filter.Value}\">");
      }
      else
      {
        sb.Append("<ptz>");
      }

      // Keyframes are written only when a MainWindow, its model and a current preview on the
      // active output all exist; otherwise an empty ptz element is emitted.
      var window = Application.Current.MainWindow as MainWindow;

      if (window != null)
      {
        var model = window.GetMainModel;
        if (model != null)
        {
          var output = window.GetMainModel.ActiveOutput;

          OutputVideoPreview preview = model.Output(output).CurrentOutput;

          if (preview != null)
          {
            ReadOnlyCollection<PtzKeyframe> keyframes = m_clip.GetKeyframes();
            if (filter.HasValue)
            {
              // Angle 2 keeps only the keyframes whose Angle is 2, matching the camera attribute
              // written on the ptz element.
              keyframes = new ReadOnlyCollection<PtzKeyframe>(m_clip.GetKeyframes().Where(x => x.Angle == filter).ToArray());
            }
            keyframes.Where(x => x.IsEnabled).ForEach(x =>
            {
              sb.Append("<keyframe ");
              // Invariant culture keeps the decimal point a dot whatever the UI locale is.
              sb.Append($"pan=\"{x.Pan.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append($"zoom=\"{x.Zoom.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append($"tilt=\"{x.Tilt.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append($"time=\"{x.RealTimecode.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append("/>");
            });
            }
        }
      }

      sb.Append("</ptz>");
      sb.Append(closingTag);

      return sb.ToString();
    } // injectKeyframesAndCloseTag() ...

    public override string ToHUDString()
    {
      if (null == m_clip)
      {
        return "";
      }
      // (m_input_no can be -1 for a Native Clip)
      int input_no = (0 <= m_input_no) ? m_input_no : 0;
      // With parent 3, ID 7 and input -1 the label is "3-7-1", since inputs are shown 1-based.
      string result = String.Format("{0}-{1}-{2}", m_clip.ParentID, m_clip.ID, input_no + 1);
      // Aliases is indexed by input, with index 0 used for a clip without one; a non-empty alias
      // gives "3-7-1: alias".
      if (!String.IsNullOrEmpty(m_clip.Aliases[input_no]))
      {
        result = String.Format("{0}: {1}", result, m_clip.Aliases[input_no]);
      }
      return result;
    } // ToHUDString() ...

    public ClipPlayer(Clip aClip)
    {
      m_clip = aClip;
      WrappedObj = aClip;
      // The subscription keeps this player reachable from the clip until Detach removes it.
      aClip.UIChangedParamEvent += new EventHandler<UIChangedParamEventArgs>(UIChangedParamEventHandler);
    } // ClipPlayer() ...

    public ClipPlayer(Clip aClip, int input_no)
    {
      m_clip = aClip;
      WrappedObj = aClip;
      m_input_no = input_no;
      aClip.UIChangedParamEvent += new EventHandler<UIChangedParamEventArgs>(UIChangedParamEventHandler);
    } // ClipPlayer() ...

    public override void Detach()
    {
      // A new delegate on the same method and instance compares equal, so this removes the handler
      // added in the constructor.
      m_clip.UIChangedParamEvent -= new EventHandler<UIChangedParamEventArgs>(UIChangedParamEventHandler);
      base.Detach();
    }

    /// <summary>
    /// Newsplay listening to changes that were made by the operator on the clip.  We pass
    /// this information on to the control so it can tell other views to reflect the changes
    /// to this clip.
    /// </summary>
    /// <param name="sender">the clip object that the media player wraps</param>
    /// <param name="e"></param>
    private void UIChangedParamEventHandler(object sender, UIChangedParamEventArgs e)
    {
      // Scrubbing edits become seeks: In goes to the in point, Out and Duration go to the out
      // point, and any other name is parsed as a time. A failed parse seeks to 0. Edits made
      // without scrubbing only raise the command-param notification.
      if (e.Scrubbing)
      {
        double tyme = 0.0;
        if ("In" == e.ParamName)
        {
          tyme = m_clip.InTC;
        }
        else if ("Out" == e.ParamName)
        {
          tyme = m_clip.OutTC;
        }
        else if ("Duration" == e.ParamName)
        {
          tyme = m_clip.OutTC;
        }
        else
        {
          // title edits
          Double.TryParse(e.ParamName, out tyme);
        }

        SignalSeekEvent(tyme);
      }
      else
      {
        SignalCommandParamSet();
      }
    } // UIChangedParamEventHandler() ...

    public Clip TheClip
    {
      get
      {
        return m_clip;
      } // TheClip ...
    }
  }

  public class PlayListItemPlayer : ItemPlayer
  {
    /// <summary>
    /// Public and readonly, so the wrapped item is fixed for the player's lifetime.
    /// </summary>
    public readonly PlayListItem m_item;

    /// <summary>
    /// Read once for all instances, and only the exact string "true" turns the audio-effect
    /// attributes on.
    /// </summary>
    private static bool ms_playlistAudioFX = (FrameWork.Versions.CLR.Access.Setting("/features/nle_audio_fx") == "true");

    public override double GetDuration()
    {
      return m_item.GetDuration();
    } // GetDuration() ...

    public override double GetInPoint()
    {
      return m_item.InTimecode;
    } // GetInPoint() ...

    public override double GetOutPoint()
    {
      return m_item.OutTimecode;
    } // GetOutPoint() ...

    public override void OnOutput(int output, bool b_media_missing)
    {
      int mask = 1 << output;
      if (b_media_missing)
      {
        // Playlist items have one media-missing flag, so the camera input does not choose the bit
        // as it does for clips.
        m_item.State |= mask | PlayListItem.GetMediaMissingMask();
      }
      else
      {
        m_item.State = (m_item.State | mask) & ~PlayListItem.GetMediaMissingMask();
      }
    } // OnOuput() ...

    public override void OffOutput(int output)
    {
      int mask = 1 << output;
      mask = ~mask;
      m_item.State &= mask;
    } // OffOutput() ...

    public override void SetMissingState(bool b_media_missing)
    {
      if (b_media_missing)
      {
        m_item.State |= PlayListItem.GetMediaMissingMask();
      }
      else
      {
        m_item.State &= ~PlayListItem.GetMediaMissingMask();
      }
    } // SetMissingState() ...

    public override int GetCameraAngle()
    {
      // The angle comes from the item's recorded description rather than a field kept by this
      // player.
      return m_item.RecordedDesc.m_input_no;
    } // GetCameraAngle() ...

    public override void UpdateCameraAngle(int angle)
    {
      if (m_item.IsNative)
      {
        // ID "12-3" with angle 1 becomes "12-2"; an ID with no dash, or a dash at index 0, is
        // passed through unchanged.
        string newID = m_item.ID;
        int index = newID.IndexOf('-');
        if (index > 0)
        {
          newID = newID.Substring(0, (index + 1));
          newID += (angle + 1).ToString();
        }
        m_item.UpdateMulticlipAngle(angle, newID);
      }
    } // UpdateCameraAngle() ...

    public override void UpdateIn(double in_tc)
    {
      m_item.UpdateIn(in_tc, true);
    } // UpdateIn() ...

    public override void UpdateOut(double out_tc)
    {
      m_item.UpdateOut(out_tc, true);
    } // UpdateOut() ...

    public override string ToXMLString(PlayerParams playParams)
    {
      if (null == m_item)
      {
        return "";
      }
      // With transitions off, the duration is sent as 0 and the path as empty even if the item has
      // values stored.
      double trans_dur = (m_item.UseTransition) ? m_item.TransitionDuration : 0.0;
      string trans_path = "";
      if ((m_item.UseTransition) && (null != m_item.TransitionEffectPath))
      {
        trans_path = XMLValidator.EncodeXML(m_item.TransitionEffectPath);
      }

      // The cast truncates, so a speed of 75.9 is sent as 75.
      int spd_percent = (int) m_item.Speed;

      double front_audio = (m_item.AudioEnabled) ? m_item.AudioVolume : -1000.0;
      double rear_audio = (m_item.AudioEnabled) ? m_item.AudioVolume : -1000.0;

      // Both branches emit the same segment shape; this one adds the audfx path and volume
      // attributes.
      if (ms_playlistAudioFX)
      {
        double audfx_volume = (m_item.TransitionAudioEnabled) ? m_item.TransitionAudioLevel : 0.0;

        string audfx_path = "";
        if ((m_item.UseTransition) && (null != m_item.EffectAudioFilePath))
        {
          audfx_path = XMLValidator.EncodeXML(m_item.EffectAudioFilePath);
        }

        // An item with no file path is addressed by recorded track and camera, and recorded audio
        // gets the model-wide offset. With a path, the item's own recorded level is added, or 0
        // when none is set.
        if ((null == m_item.FilePath) || (0 == m_item.FilePath.Length))
        {
          return injectKeyframesAndCloseTag(
            String.Format(FixedConvert.Cult,
              "<segment id=\"{0}\" track_no=\"{1}\" camera=\"{2}\" in=\"{3}\" out=\"{4}\" spd_percent=\"{5}\" trans_dur=\"{6}\" trans_path=\"{7}\" front_volume=\"{8}\" rear_volume=\"{9}\" audfx=\"{10}\" audfx_vol=\"{11}\" preview_thumbs=\"false\">",
              ID, m_item.RecordedDesc.m_track_no, m_item.RecordedDesc.m_input_no, m_item.InTimecode, m_item.OutTimecode, spd_percent, trans_dur, trans_path,
              front_audio + MainModel.RecordedAudioLevelOffset, rear_audio + MainModel.RecordedAudioLevelOffset,
              audfx_path, audfx_volume));
        }
        else
        {
          return injectKeyframesAndCloseTag(
            String.Format(FixedConvert.Cult,
              "<segment id=\"{0}\" path=\"{1}\" in=\"{2}\" out=\"{3}\" spd_percent=\"{4}\" trans_dur=\"{5}\" trans_path=\"{6}\" front_volume=\"{7}\" rear_volume=\"{8}\" audfx=\"{9}\" audfx_vol=\"{10}\" preview_thumbs=\"false\">",
              ID, XMLValidator.EncodeXML(m_item.FilePath), m_item.InTimecode, m_item.OutTimecode, spd_percent, trans_dur, trans_path,
              front_audio + (m_item.RecordedAudioLevel.HasValue ? m_item.RecordedAudioLevel.Value : 0.0),
              rear_audio + (m_item.RecordedAudioLevel.HasValue ? m_item.RecordedAudioLevel.Value : 0.0),
              audfx_path, audfx_volume));
        }
      }
      else // ms_playlistAudioFX == false
      {
        if ((null == m_item.FilePath) || (0 == m_item.FilePath.Length))
        {
          return injectKeyframesAndCloseTag(
            String.Format(FixedConvert.Cult,
              "<segment id=\"{0}\" track_no=\"{1}\" camera=\"{2}\" in=\"{3}\" out=\"{4}\" spd_percent=\"{5}\" trans_dur=\"{6}\" trans_path=\"{7}\" front_volume=\"{8}\" rear_volume=\"{9}\" preview_thumbs=\"false\">",
              ID, m_item.RecordedDesc.m_track_no, m_item.RecordedDesc.m_input_no, m_item.InTimecode, m_item.OutTimecode, spd_percent, trans_dur, trans_path,
              front_audio + MainModel.RecordedAudioLevelOffset, rear_audio + MainModel.RecordedAudioLevelOffset));
        }
        else
        {
          return injectKeyframesAndCloseTag(
            String.Format(FixedConvert.Cult,
              "<segment id=\"{0}\" path=\"{1}\" in=\"{2}\" out=\"{3}\" spd_percent=\"{4}\" trans_dur=\"{5}\" trans_path=\"{6}\" front_volume=\"{7}\" rear_volume=\"{8}\" preview_thumbs=\"false\">",
              ID, XMLValidator.EncodeXML(m_item.FilePath), m_item.InTimecode, m_item.OutTimecode, spd_percent, trans_dur, trans_path,
              front_audio + (m_item.RecordedAudioLevel.HasValue ? m_item.RecordedAudioLevel.Value : 0.0),
              rear_audio + (m_item.RecordedAudioLevel.HasValue ? m_item.RecordedAudioLevel.Value : 0.0)));
        }
      }
    } // ToXMLString() ...

    /// <summary>
    /// Same keyframe gating as the clip version, but no angle filter, and the closing tag is always
    /// segment.
    /// </summary>
    private string injectKeyframesAndCloseTag(string firstPart)
    {
      StringBuilder sb = new StringBuilder(firstPart);
      sb.Append("<ptz>");

      var window = Application.Current.MainWindow as MainWindow;

      if (window != null)
      {
        var model = window.GetMainModel;
        if (model != null)
        {
          var output = window.GetMainModel.ActiveOutput;

          OutputVideoPreview preview = model.Output(output).CurrentOutput;

          if (preview != null)
          {
            m_item.GetKeyframes().Where(x => x.IsEnabled).ForEach(x =>
            {
              sb.Append("<keyframe ");
              sb.Append($"pan=\"{x.Pan.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append($"zoom=\"{x.Zoom.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append($"tilt=\"{x.Tilt.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append($"time=\"{x.RealTimecode.ToString(System.Globalization.CultureInfo.InvariantCulture)}\" ");
              sb.Append("/>");
            });
          }
        }
      }

      sb.Append("</ptz>");
      sb.Append("</segment>");

      return sb.ToString();
    } // injectKeyframesAndCloseTag() ...

    public override string ToHUDString()
    {
      if (null == m_item)
      {
        return "";
      }
      // An unnamed item shows its bare ID, and a named one shows "ID: name".
      if (String.IsNullOrEmpty(m_item.Name))
      {
        return m_item.ID;
      }
      return String.Format("{0}: {1}", m_item.ID, m_item.Name);
    } // ToHUDString() ...

    /**
     * Constructor.  We track "changes" to the wrapped playlist item in this 
     * object as a convenience by listening to the UIChangedParamEvent event.
     * @param item Playlist item encapsulated by this graph node; from which
     * we will get the values that we stored in the node about item.
     */
    public PlayListItemPlayer(PlayListItem item)
    {
      m_item = item;
      WrappedObj = item;
      // Paired with the removal in Detach; a player that is dropped without Detach keeps receiving
      // the item's UI events.
      item.UIChangedParamEvent += new EventHandler<UIChangedParamEventArgs>(UIChangedParamEventHandler);
    } // PlayListItemPlayer() ...

    public override void Detach()
    {
      m_item.UIChangedParamEvent -= new EventHandler<UIChangedParamEventArgs>(UIChangedParamEventHandler);
      base.Detach();
    }

    /// <summary>
    /// Newsplay listening to changes that were made by the operator on the playlist item.  We pass
    /// this information on to the control so it can tell other views to reflect the changes
    /// to this clip.
    /// </summary>
    /// <param name="sender">the clip object that the media player wraps</param>
    /// <param name="e"></param>
    private void UIChangedParamEventHandler(object sender, UIChangedParamEventArgs e)
    {
      // Same mapping as the clip handler, applied to the playlist item's timecodes.
      if (e.Scrubbing)
      {
        double tyme = 0.0;
        if ("In" == e.ParamName)
        {
          tyme = m_item.InTimecode;
        }
        else if ("Out" == e.ParamName)
        {
          tyme = m_item.OutTimecode;
        }
        else if ("Duration" == e.ParamName)
        {
          tyme = m_item.OutTimecode;
        }
        else
        {
          // title edits
          Double.TryParse(e.ParamName, out tyme);
        }

        SignalSeekEvent(tyme);
      }
      else
      {
        SignalCommandParamSet();
      }
    } // UIChangedParamEventHandler() ...

  }
}
