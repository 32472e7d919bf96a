/*
 * Holds a display configuration as an immutable protocol buffer message, with a mutable Builder
 * that creates, copies and merges instances. Callers change values only through the Builder, which
 * edits a private copy and hands that copy out frozen when built. The message writes itself to
 * binary protobuf wire format, computes and caches its encoded size, and supports value equality,
 * hashing and text printing. Parsing goes the other way: a fresh Builder reads tags from a stream,
 * fills fields by number (or by name for named-field input), and returns the built message.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace FrameWork.Data.Switcher {
  
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class display_settings : pb::GeneratedMessageLite<display_settings, display_settings.Builder> {
    private display_settings() { }
    /// <summary>
    /// Shared empty message, frozen at type load; `Clear`, unset sub-message getters and the merge
    /// shortcut all compare against or return this one instance.
    /// </summary>
    private static readonly display_settings defaultInstance = new display_settings().MakeReadOnly();
    /// <summary>
    /// Must stay in ordinal sorted order, because the parser finds names here with a binary search;
    /// "window_procamps" comes before "windows" since '_' sorts below 's'.
    /// </summary>
    private static readonly string[] _displaySettingsFieldNames = new string[] { "developper_mode", "hwnd_to_use", "lut", "scopes", "show_fielded_video", "switcher_windows", "window_procamps", "windows" };
    /// <summary>
    /// Parallel to the name array: each entry is the wire tag for the name at the same index,
    /// computed as field number times 8 plus wire type, e.g. hwnd_to_use 100*8+0 = 800 and lut
    /// 221*8+2 = 1770.
    /// </summary>
    private static readonly uint[] _displaySettingsFieldTags = new uint[] { 840, 800, 1770, 1602, 848, 3202, 2402, 882 };
    public static display_settings DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override display_settings DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override display_settings ThisMessage {
      get { return this; }
    }
    
    public const int HwndToUseFieldNumber = 100;
    /// <summary>
    /// Each optional scalar pairs a value with a has flag, so a value equal to its default (0 or
    /// false) can still be told apart from a field never set.
    /// </summary>
    private bool hasHwndToUse;
    private long hwndToUse_;
    public bool HasHwndToUse {
      get { return hasHwndToUse; }
    }
    public long HwndToUse {
      get { return hwndToUse_; }
    }
    
    public const int DevelopperModeFieldNumber = 105;
    private bool hasDevelopperMode;
    private bool developperMode_;
    public bool HasDevelopperMode {
      get { return hasDevelopperMode; }
    }
    public bool DevelopperMode {
      get { return developperMode_; }
    }
    
    public const int ShowFieldedVideoFieldNumber = 106;
    private bool hasShowFieldedVideo;
    private bool showFieldedVideo_;
    public bool HasShowFieldedVideo {
      get { return hasShowFieldedVideo; }
    }
    public bool ShowFieldedVideo {
      get { return showFieldedVideo_; }
    }
    
    public const int WindowsFieldNumber = 110;
    /// <summary>
    /// Repeated fields are held in lists that `MakeReadOnly` freezes once the message is built;
    /// they start empty rather than null, so count checks need no null test.
    /// </summary>
    private pbc::PopsicleList<display_settings.Types.video_source_type> windows_ = new pbc::PopsicleList<display_settings.Types.video_source_type>();
    public scg::IList<display_settings.Types.video_source_type> WindowsList {
      get { return windows_; }
    }
    public int WindowsCount {
      get { return windows_.Count; }
    }
    public display_settings.Types.video_source_type GetWindows(int index) {
      return windows_[index];
    }
    
    public const int ScopesFieldNumber = 200;
    private bool hasScopes;
    private display_settings.Types.scopes_visual_type scopes_;
    public bool HasScopes {
      get { return hasScopes; }
    }
    public display_settings.Types.scopes_visual_type Scopes {
      // Never returns null: when unset or cleared this yields the shared default sub-message, so
      // use `HasScopes` to tell absence from an empty value.
      get { return scopes_ ?? display_settings.Types.scopes_visual_type.DefaultInstance; }
    }
    
    public const int LutFieldNumber = 221;
    private bool hasLut;
    private display_settings.Types.lut_type lut_;
    public bool HasLut {
      get { return hasLut; }
    }
    public display_settings.Types.lut_type Lut {
      get { return lut_ ?? display_settings.Types.lut_type.DefaultInstance; }
    }
    
    public const int WindowProcampsFieldNumber = 300;
    private pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.procamp_type> windowProcamps_ = new pbc::PopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.procamp_type>();
    public scg::IList<global::FrameWork.Data.Switcher.input_settings.Types.procamp_type> WindowProcampsList {
      get { return windowProcamps_; }
    }
    public int WindowProcampsCount {
      get { return windowProcamps_.Count; }
    }
    public global::FrameWork.Data.Switcher.input_settings.Types.procamp_type GetWindowProcamps(int index) {
      return windowProcamps_[index];
    }
    
    public const int SwitcherWindowsFieldNumber = 400;
    private bool hasSwitcherWindows;
    private display_settings.Types.switcher_windows_type switcherWindows_;
    public bool HasSwitcherWindows {
      get { return hasSwitcherWindows; }
    }
    public display_settings.Types.switcher_windows_type SwitcherWindows {
      get { return switcherWindows_ ?? display_settings.Types.switcher_windows_type.DefaultInstance; }
    }
    
    /// <summary>
    /// No field is checked, so every instance counts as initialized and building never fails for
    /// missing fields.
    /// </summary>
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      // Reading the property computes and caches the sizes before any field is written.
      int size = SerializedSize;
      string[] field_names = _displaySettingsFieldNames;
      // Fields are written in ascending field-number order; the name index follows the sorted name
      // array, so field 100 uses index 1 ("hwnd_to_use") and field 105 uses index 0.
      if (hasHwndToUse) {
        output.WriteInt64(100, field_names[1], HwndToUse);
      }
      if (hasDevelopperMode) {
        output.WriteBool(105, field_names[0], DevelopperMode);
      }
      if (hasShowFieldedVideo) {
        output.WriteBool(106, field_names[4], ShowFieldedVideo);
      }
      // An empty repeated field writes nothing; each element of a non-empty one is written under
      // tag 110.
      if (windows_.Count > 0) {
        output.WriteMessageArray(110, field_names[7], windows_);
      }
      if (hasScopes) {
        output.WriteMessage(200, field_names[3], Scopes);
      }
      if (hasLut) {
        output.WriteMessage(221, field_names[2], Lut);
      }
      if (windowProcamps_.Count > 0) {
        output.WriteMessageArray(300, field_names[6], windowProcamps_);
      }
      if (hasSwitcherWindows) {
        output.WriteMessage(400, field_names[5], SwitcherWindows);
      }
    }
    
    /// <summary>
    /// Cache for the encoded size; -1 means not yet computed, since a real size is never negative.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        // Once a size is stored it is reused as is, so it reflects the field values present at the
        // first call.
        if (size != -1) return size;
        
        size = 0;
        if (hasHwndToUse) {
          size += pb::CodedOutputStream.ComputeInt64Size(100, HwndToUse);
        }
        if (hasDevelopperMode) {
          size += pb::CodedOutputStream.ComputeBoolSize(105, DevelopperMode);
        }
        if (hasShowFieldedVideo) {
          size += pb::CodedOutputStream.ComputeBoolSize(106, ShowFieldedVideo);
        }
        // Repeated fields cost one tagged, length-prefixed entry per element; an empty list adds
        // 0.
        foreach (display_settings.Types.video_source_type element in WindowsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(110, element);
        }
        if (hasScopes) {
          size += pb::CodedOutputStream.ComputeMessageSize(200, Scopes);
        }
        if (hasLut) {
          size += pb::CodedOutputStream.ComputeMessageSize(221, Lut);
        }
        foreach (global::FrameWork.Data.Switcher.input_settings.Types.procamp_type element in WindowProcampsList) {
          size += pb::CodedOutputStream.ComputeMessageSize(300, element);
        }
        if (hasSwitcherWindows) {
          size += pb::CodedOutputStream.ComputeMessageSize(400, SwitcherWindows);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// Combines the type's hash with each set field by XOR, so unset fields add nothing; since XOR
    /// cancels pairs, two equal elements in the same list contribute zero together.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasHwndToUse) hash ^= hwndToUse_.GetHashCode();
      if (hasDevelopperMode) hash ^= developperMode_.GetHashCode();
      if (hasShowFieldedVideo) hash ^= showFieldedVideo_.GetHashCode();
      foreach(display_settings.Types.video_source_type i in windows_)
        hash ^= i.GetHashCode();
      if (hasScopes) hash ^= scopes_.GetHashCode();
      if (hasLut) hash ^= lut_.GetHashCode();
      foreach(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type i in windowProcamps_)
        hash ^= i.GetHashCode();
      if (hasSwitcherWindows) hash ^= switcherWindows_.GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Returns false for null or any other type. Two messages are equal when each field has the
    /// same has flag and, where set, equal values; repeated fields must match in length and element
    /// by element in order.
    /// </summary>
    public override bool Equals(object obj) {
      display_settings other = obj as display_settings;
      if (other == null) return false;
      // The value is only compared when the flag is set, so two messages that leave a field unset
      // are equal whatever their stored value holds.
      if (hasHwndToUse != other.hasHwndToUse || (hasHwndToUse && !hwndToUse_.Equals(other.hwndToUse_))) return false;
      if (hasDevelopperMode != other.hasDevelopperMode || (hasDevelopperMode && !developperMode_.Equals(other.developperMode_))) return false;
      if (hasShowFieldedVideo != other.hasShowFieldedVideo || (hasShowFieldedVideo && !showFieldedVideo_.Equals(other.showFieldedVideo_))) return false;
      if(windows_.Count != other.windows_.Count) return false;
      for (int ix=0; ix < windows_.Count; ix++)
        if(!windows_[ix].Equals(other.windows_[ix])) return false;
      if (hasScopes != other.hasScopes || (hasScopes && !scopes_.Equals(other.scopes_))) return false;
      if (hasLut != other.hasLut || (hasLut && !lut_.Equals(other.lut_))) return false;
      if(windowProcamps_.Count != other.windowProcamps_.Count) return false;
      for (int ix=0; ix < windowProcamps_.Count; ix++)
        if(!windowProcamps_[ix].Equals(other.windowProcamps_[ix])) return false;
      if (hasSwitcherWindows != other.hasSwitcherWindows || (hasSwitcherWindows && !switcherWindows_.Equals(other.switcherWindows_))) return false;
      return true;
    }
    
    /// <summary>
    /// Prints fields in field-number order using the underscore names; the has flag passed in lets
    /// unset fields be left out.
    /// </summary>
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("hwnd_to_use", hasHwndToUse, hwndToUse_, writer);
      PrintField("developper_mode", hasDevelopperMode, developperMode_, writer);
      PrintField("show_fielded_video", hasShowFieldedVideo, showFieldedVideo_, writer);
      PrintField("windows", windows_, writer);
      PrintField("scopes", hasScopes, scopes_, writer);
      PrintField("lut", hasLut, lut_, writer);
      PrintField("window_procamps", windowProcamps_, writer);
      PrintField("switcher_windows", hasSwitcherWindows, switcherWindows_, writer);
    }

    
    /// <summary>
    /// Each overload makes a fresh Builder, merges the input into it and returns the built message;
    /// the registry overloads pass extension information through to the parser.
    /// </summary>
    public static display_settings ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static display_settings ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static display_settings ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static display_settings ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static display_settings ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static display_settings ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Reads a length prefix first and then exactly that many bytes, so several messages can be
    /// read one after another from the same stream.
    /// </summary>
    public static display_settings ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static display_settings ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static display_settings ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static display_settings ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    
    /// <summary>
    /// Freezes both repeated lists and returns the same instance, letting it be used inline by the
    /// default instance and by `BuildPartial`.
    /// </summary>
    private display_settings MakeReadOnly() {
      windows_.MakeReadOnly();
      windowProcamps_.MakeReadOnly();
      return this;
    }
    
    /// <summary>
    /// A new Builder starts from the shared default; `ToBuilder` starts from this message, so edits
    /// never touch the original.
    /// </summary>
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(display_settings prototype) {
      return new Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed partial class Builder : pb::GeneratedBuilderLite<display_settings, Builder> {
      protected override Builder ThisBuilder {
        get { return this; }
      }
      /// <summary>
      /// When true, `result` may be shared (the default instance, a prototype or an already built
      /// message) and must be copied before any change.
      /// </summary>
      private bool resultIsReadOnly;
      private display_settings result;
      
      /// <summary>
      /// Starts out pointing at the shared default, so no new message is allocated until the first
      /// change.
      /// </summary>
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      /// <summary>
      /// Shares the given message without copying; the copy-on-write flag defers the copy to the
      /// first mutation.
      /// </summary>
      internal Builder(display_settings cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write step that every mutator calls first: if `result` is shared, it is swapped
      /// for a new empty message and the old values are merged in. Leaving this call out of a
      /// setter would change the shared default or an already built message.
      /// </summary>
      private display_settings PrepareBuilder() {
        if (resultIsReadOnly) {
          display_settings original = result;
          result = new display_settings();
          resultIsReadOnly = false;
          // Merging from the old instance copies scalars, appends list contents and merges
          // sub-messages, giving the new private message the same values.
          MergeFrom(original);
        }
        return result;
      }

      public override bool IsInitialized {
        get { 
          return result.IsInitialized;
        }
      }
      
      protected override display_settings MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Dropping back to the shared default is enough to clear everything; nothing is freed or
      /// reset field by field.
      /// </summary>
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A shared result can be shared by the clone too; a private, mutable one is copied by
      /// merging so the two builders never edit the same message.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override display_settings DefaultInstanceForType {
        get { return global::FrameWork.Data.Switcher.display_settings.DefaultInstance; }
      }
      
      /// <summary>
      /// Returns the current message without copying and marks it shared, so a later change on this
      /// builder first makes a new copy and the returned message stays fixed.
      /// </summary>
      public override display_settings BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      /// <summary>
      /// Messages of this type go to the typed merge; any other message type is handed to the base
      /// class.
      /// </summary>
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is display_settings) {
          return MergeFrom((display_settings) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// Scalars set in `other` overwrite, repeated fields are appended, and sub-messages are
      /// merged field by field. For example, windows [a] merged with [b, c] gives [a, b, c].
      /// </summary>
      public override Builder MergeFrom(display_settings other) {
        // Reference check on the shared default, which has nothing set, so merging it changes
        // nothing and no copy is made.
        if (other == global::FrameWork.Data.Switcher.display_settings.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasHwndToUse) {
          HwndToUse = other.HwndToUse;
        }
        if (other.HasDevelopperMode) {
          DevelopperMode = other.DevelopperMode;
        }
        if (other.HasShowFieldedVideo) {
          ShowFieldedVideo = other.ShowFieldedVideo;
        }
        if (other.windows_.Count != 0) {
          result.windows_.Add(other.windows_);
        }
        // Routed through `MergeScopes`, so an existing scopes value is combined with the incoming
        // one rather than replaced.
        if (other.HasScopes) {
          MergeScopes(other.Scopes);
        }
        if (other.HasLut) {
          MergeLut(other.Lut);
        }
        if (other.windowProcamps_.Count != 0) {
          result.windowProcamps_.Add(other.windowProcamps_);
        }
        if (other.HasSwitcherWindows) {
          MergeSwitcherWindows(other.SwitcherWindows);
        }
        return this;
      }
      
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      /// <summary>
      /// Reads tag after tag until the input ends or an end-group tag appears, dispatching each to
      /// its field; values are written straight into the private `result`, and `PrepareBuilder`
      /// makes it private first.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // A zero tag that comes with a field name marks input that names its fields instead of
          // numbering them; the name is turned into its binary tag so the same switch handles both
          // forms.
          if(tag == 0 && field_name != null) {
            // Needs the name array in ordinal order; a negative result means the name is not a
            // field of this message and it is passed to the unknown-field handler.
            int field_ordinal = global::System.Array.BinarySearch(_displaySettingsFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _displaySettingsFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            // Zero is never a valid binary tag, so reaching here without a name is a malformed
            // stream and throws.
            case 0: {
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              // An end-group tag closes an enclosing group, so parsing of this message stops and
              // returns to the caller.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              // Tags that match no field are handed to the base class rather than failing the
              // parse.
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            case 800: {
              // The read call reports success as a bool, which becomes the has flag, while the
              // value is written through the ref into the field.
              result.hasHwndToUse = input.ReadInt64(ref result.hwndToUse_);
              break;
            }
            case 840: {
              result.hasDevelopperMode = input.ReadBool(ref result.developperMode_);
              break;
            }
            case 848: {
              result.hasShowFieldedVideo = input.ReadBool(ref result.showFieldedVideo_);
              break;
            }
            // Tag 882 is field 110 as length-delimited (110*8+2); each element read is appended to
            // the existing list.
            case 882: {
              input.ReadMessageArray(tag, field_name, result.windows_, global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.DefaultInstance, extensionRegistry);
              break;
            }
            // If scopes is already set, the new data is merged into the existing value, so a
            // sub-message appearing twice in the input combines rather than replaces.
            case 1602: {
              global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.CreateBuilder();
              if (result.hasScopes) {
                subBuilder.MergeFrom(Scopes);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              // Assigning through the property goes via `SetScopes`, which sets the has flag.
              Scopes = subBuilder.BuildPartial();
              break;
            }
            case 1770: {
              global::FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.lut_type.CreateBuilder();
              if (result.hasLut) {
                subBuilder.MergeFrom(Lut);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              Lut = subBuilder.BuildPartial();
              break;
            }
            case 2402: {
              input.ReadMessageArray(tag, field_name, result.windowProcamps_, global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.DefaultInstance, extensionRegistry);
              break;
            }
            case 3202: {
              global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.Builder subBuilder = global::FrameWork.Data.Switcher.display_settings.Types.switcher_windows_type.CreateBuilder();
              if (result.hasSwitcherWindows) {
                subBuilder.MergeFrom(SwitcherWindows);
              }
              input.ReadMessage(subBuilder, extensionRegistry);
              SwitcherWindows = subBuilder.BuildPartial();
              break;
            }
          }
        }
        
        
        return this;
      }
      
      
      public bool HasHwndToUse {
        get { return result.hasHwndToUse; }
      }
      public long HwndToUse {
        get { return result.HwndToUse; }
        set { SetHwndToUse(value); }
      }
      /// <summary>
      /// Every setter and clearer calls `PrepareBuilder` before writing and returns the builder, so
      /// calls can be chained.
      /// </summary>
      public Builder SetHwndToUse(long value) {
        PrepareBuilder();
        result.hasHwndToUse = true;
        result.hwndToUse_ = value;
        return this;
      }
      /// <summary>
      /// Clearing resets the flag and puts the value back to its default of 0, so later reads match
      /// an unset field.
      /// </summary>
      public Builder ClearHwndToUse() {
        PrepareBuilder();
        result.hasHwndToUse = false;
        result.hwndToUse_ = 0L;
        return this;
      }
      
      public bool HasDevelopperMode {
        get { return result.hasDevelopperMode; }
      }
      public bool DevelopperMode {
        get { return result.DevelopperMode; }
        set { SetDevelopperMode(value); }
      }
      public Builder SetDevelopperMode(bool value) {
        PrepareBuilder();
        result.hasDevelopperMode = true;
        result.developperMode_ = value;
        return this;
      }
      public Builder ClearDevelopperMode() {
        PrepareBuilder();
        result.hasDevelopperMode = false;
        result.developperMode_ = false;
        return this;
      }
      
      public bool HasShowFieldedVideo {
        get { return result.hasShowFieldedVideo; }
      }
      public bool ShowFieldedVideo {
        get { return result.ShowFieldedVideo; }
        set { SetShowFieldedVideo(value); }
      }
      public Builder SetShowFieldedVideo(bool value) {
        PrepareBuilder();
        result.hasShowFieldedVideo = true;
        result.showFieldedVideo_ = value;
        return this;
      }
      public Builder ClearShowFieldedVideo() {
        PrepareBuilder();
        result.hasShowFieldedVideo = false;
        result.showFieldedVideo_ = false;
        return this;
      }
      
      /// <summary>
      /// Returns the live list of the message being built, after making it private, so edits
      /// through it change the builder directly; once built, the list is frozen and a later change
      /// on the builder works on a fresh copy.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.display_settings.Types.video_source_type> WindowsList {
        get { return PrepareBuilder().windows_; }
      }
      /// <summary>
      /// Reads do not call `PrepareBuilder`, because reading a shared message needs no copy.
      /// </summary>
      public int WindowsCount {
        get { return result.WindowsCount; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.video_source_type GetWindows(int index) {
        return result.GetWindows(index);
      }
      /// <summary>
      /// Replaces an existing element at `index`; null is rejected before the copy is made.
      /// </summary>
      public Builder SetWindows(int index, global::FrameWork.Data.Switcher.display_settings.Types.video_source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.windows_[index] = value;
        return this;
      }
      /// <summary>
      /// Builds the sub-builder now and stores the result, so later changes to that sub-builder do
      /// not reach this list.
      /// </summary>
      public Builder SetWindows(int index, global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.windows_[index] = builderForValue.Build();
        return this;
      }
      public Builder AddWindows(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.windows_.Add(value);
        return this;
      }
      public Builder AddWindows(global::FrameWork.Data.Switcher.display_settings.Types.video_source_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.windows_.Add(builderForValue.Build());
        return this;
      }
      /// <summary>
      /// Appends every item of `values` in order to the current list.
      /// </summary>
      public Builder AddRangeWindows(scg::IEnumerable<global::FrameWork.Data.Switcher.display_settings.Types.video_source_type> values) {
        PrepareBuilder();
        result.windows_.Add(values);
        return this;
      }
      public Builder ClearWindows() {
        PrepareBuilder();
        result.windows_.Clear();
        return this;
      }
      
      public bool HasScopes {
        get { return result.hasScopes; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type Scopes {
        get { return result.Scopes; }
        set { SetScopes(value); }
      }
      /// <summary>
      /// Replaces any earlier scopes value outright; use `MergeScopes` to combine instead.
      /// </summary>
      public Builder SetScopes(global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasScopes = true;
        result.scopes_ = value;
        return this;
      }
      public Builder SetScopes(global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasScopes = true;
        result.scopes_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Combines field by field when a non-default value is already set; otherwise the incoming
      /// value is stored as is. For example, with scopes unset, the passed instance is kept by
      /// reference.
      /// </summary>
      public Builder MergeScopes(global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        // Skipping the merge when the current value is the shared default avoids building a copy
        // that would equal `value` anyway.
        if (result.hasScopes &&
            result.scopes_ != global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.DefaultInstance) {
            result.scopes_ = global::FrameWork.Data.Switcher.display_settings.Types.scopes_visual_type.CreateBuilder(result.scopes_).MergeFrom(value).BuildPartial();
        } else {
          result.scopes_ = value;
        }
        result.hasScopes = true;
        return this;
      }
      /// <summary>
      /// Sets the field to null; the `Scopes` getter then returns the default instance, and the has
      /// flag reports it unset.
      /// </summary>
      public Builder ClearScopes() {
        PrepareBuilder();
        result.hasScopes = false;
        result.scopes_ = null;
        return this;
      }
      
      public bool HasLut {
        get { return result.hasLut; }
      }
      public global::FrameWork.Data.Switcher.display_settings.Types.lut_type Lut {
        get { return result.Lut; }
        set { SetLut(value); }
      }
      public Builder SetLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasLut = true;
        result.lut_ = value;
        return this;
      }
      public Builder SetLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.hasLut = true;
        result.lut_ = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Same rules as `MergeScopes`: merges into a non-default existing lut, otherwise stores the
      /// given value.
      /// </summary>
      public Builder MergeLut(global::FrameWork.Data.Switcher.display_settings.Types.lut_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        if (result.hasLut &&
            result.lut_ != global::FrameWork.Data.Switcher.display_settings.Types.lut_type.DefaultInstance) {
            result.lut_ = global::FrameWork.Data.Switcher.display_settings.Types.lut_type.CreateBuilder(result.lut_).MergeFrom(value).BuildPartial();
        } else {
          result.lut_ = value;
        }
        result.hasLut = true;
        return this;
      }
      public Builder ClearLut() {
        PrepareBuilder();
        result.hasLut = false;
        result.lut_ = null;
        return this;
      }
      
      /// <summary>
      /// Live list of the message being built, made private first, in the same way as
      /// `WindowsList`.
      /// </summary>
      public pbc::IPopsicleList<global::FrameWork.Data.Switcher.input_settings.Types.procamp_type> WindowProcampsList {
        get { return PrepareBuilder().windowProcamps_; }
      }
      public int WindowProcampsCount {
        get { return result.WindowProcampsCount; }
      }
      public global::FrameWork.Data.Switcher.input_settings.Types.procamp_type GetWindowProcamps(int index) {
        return result.GetWindowProcamps(index);
      }
      /// <summary>
      /// Replaces the element at `index` after a null check, then makes the message private before
      /// writing.
      /// </summary>
      public Builder SetWindowProcamps(int index, global::FrameWork.Data.Switcher.input_settings.Types.procamp_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.windowProcamps_[index] = value;
        return this;
      }
      public Builder SetWindowProcamps(int index, global::FrameWork.Data.Switcher.input_settings.Types.procamp_type.Builder builderForValue) {
        pb::ThrowHelper.ThrowIfNull(builderForValue, "builderForValue");
        PrepareBuilder();
        result.windowProcamps_[index] = builderForValue.Build();
        return this;
      }
      /// <summary>
      /// Appends one procamp after rejecting null; the list keeps insertion order, which `Equals`
      /// and the written output follow.
      /// </summary>
      public Builder AddWindowProcamps(global::FrameWork.Data.Switcher.input_settings.Types.procamp_type value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.windowProcamps_.Add(value);
        return this;
      }
    }
    /// <summary>
    /// The result is discarded; evaluating the property only forces the static initializer of
    /// `SwitcherDisplaySettings` to run when this type is first used.
    /// </summary>
    static display_settings() {
      object.ReferenceEquals(global::FrameWork.Data.Switcher.SwitcherDisplaySettings.Descriptor, null);
    }
  }
  
  #endregion
  
}

#endregion Designer generated code
