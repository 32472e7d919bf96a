/*
 * Holds the replay UI's persisted view settings and reads them from the session handler's
 * attributes in the constructor. Save writes them back under the same attribute and section names.
 * Per-input settings are sized from num_inputs and per-output settings from num_outputs. Indexed
 * settings use a section name ending in the index, such as "InputPreview0". The constructor first
 * fills every list with defaults and then overwrites only the entries whose stored attribute is
 * non-empty, so a missing attribute keeps its default. The constructor also publishes the object
 * through the static Instance property.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Components.UI.Config;

using Framework.UI.Graphics;
using Components.UI.Shortcuts;

namespace Modules2.Replay.WPF
{
  /// <summary>
  /// Only TallyOutputs and AirPlayAutoPlay raise PropertyChanged through the ObservableObject base.
  /// The other scalar properties are plain auto-properties that notify nobody. The lists notify
  /// through their own ObservableCollection events when entries are replaced.
  /// </summary>
  public class SerializedSettings : ObservableObject
  {
    /// <summary>
    /// Backing fields for the two notifying properties. Each stays false unless its "AppOptions"
    /// attribute is present.
    /// </summary>
    private bool m_TallyOutputs;
    private bool m_AirPlayAutoPlay;

    /// <summary>
    /// Holds one HUD flag per output, defaulting to true, stored as "HUDVisible" in section
    /// "MainOutputPreview" + index.
    /// </summary>
    private ObservableCollection<bool> m_OutHUDEnabled = new ObservableCollection<bool>();
    /// <summary>
    /// Holds one label per output, defaulting to "", stored as "Label" in section "OutputPreview" +
    /// index.
    /// </summary>
    private ObservableCollection<string> m_OutPreviewName = new ObservableCollection<string>();

    /// <summary>
    /// The property is getter-only, so bindings stay attached to the same list for the object's
    /// lifetime. Callers change entries in place, and assigning an element raises the collection's
    /// change event.
    /// </summary>
    public ObservableCollection<bool> OutHUDEnabled
    {
        get { return m_OutHUDEnabled; }
    }

    public ObservableCollection<string> OutPreviewName
    {
        get { return m_OutPreviewName; }
    }

    /// <summary>
    /// Holds one label per input, defaulting to "", stored as "Label" in section "InputPreview" +
    /// index.
    /// </summary>
    private ObservableCollection<string> m_InPreviewName = new ObservableCollection<string>();
    public ObservableCollection<string> InPreviewName
    {
        get { return m_InPreviewName; }
    }

    /// <summary>
    /// This and the next four input overlay lists run in parallel: index i of each refers to the
    /// same input, and all are sized to num_inputs. Every flag defaults to false except the VU
    /// meters flag, which defaults to true.
    /// </summary>
    private ObservableCollection<bool> m_InPreview43SafeAreaVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> InPreview43SafeAreaVisible
    {
        get { return m_InPreview43SafeAreaVisible; }
    }

    private ObservableCollection<bool> m_InPreviewCenterCrossVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> InPreviewCenterCrossVisible
    {
        get { return m_InPreviewCenterCrossVisible; }
    }

    private ObservableCollection<bool> m_InPreviewVuMetersVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> InPreviewVuMetersVisible
    {
        get { return m_InPreviewVuMetersVisible; }
    }

    private ObservableCollection<bool> m_InPreviewTitleSafeVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> InPreviewTitleSafeVisible
    {
        get { return m_InPreviewTitleSafeVisible; }
    }

    private ObservableCollection<bool> m_InPreviewCheckerBoardVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> InPreviewCheckerBoardVisible
    {
        get { return m_InPreviewCheckerBoardVisible; }
    }

    /// <summary>
    /// Output overlay lists are parallel and sized to num_outputs. They use the same defaults as
    /// the input lists.
    /// </summary>
    private ObservableCollection<bool> m_OutPreview43SafeAreaVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> OutPreview43SafeAreaVisible
    {
        get { return m_OutPreview43SafeAreaVisible; }
    }

    private ObservableCollection<bool> m_OutPreviewCenterCrossVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> OutPreviewCenterCrossVisible
    {
        get { return m_OutPreviewCenterCrossVisible; }
    }

    private ObservableCollection<bool> m_OutPreviewVuMetersVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> OutPreviewVuMetersVisible
    {
        get { return m_OutPreviewVuMetersVisible; }
    }

    private ObservableCollection<bool> m_OutPreviewTitleSafeVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> OutPreviewTitleSafeVisible
    {
        get { return m_OutPreviewTitleSafeVisible; }
    }

    private ObservableCollection<bool> m_OutPreviewCheckerBoardVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> OutPreviewCheckerBoardVisible
    {
        get { return m_OutPreviewCheckerBoardVisible; }
    }

    /// <summary>
    /// The DSK overlay lists are also sized to num_outputs, and they are loaded and saved inside
    /// the output loops. An index here is therefore an output index.
    /// </summary>
    private ObservableCollection<bool> m_DSKPreview43SafeAreaVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> DSKPreview43SafeAreaVisible
    {
        get { return m_DSKPreview43SafeAreaVisible; }
    }

    private ObservableCollection<bool> m_DSKPreviewCenterCrossVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> DSKPreviewCenterCrossVisible
    {
        get { return m_DSKPreviewCenterCrossVisible; }
    }

    private ObservableCollection<bool> m_DSKPreviewVuMetersVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> DSKPreviewVuMetersVisible
    {
        get { return m_DSKPreviewVuMetersVisible; }
    }

    private ObservableCollection<bool> m_DSKPreviewTitleSafeVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> DSKPreviewTitleSafeVisible
    {
        get { return m_DSKPreviewTitleSafeVisible; }
    }

    private ObservableCollection<bool> m_DSKPreviewCheckerBoardVisible = new ObservableCollection<bool>();
    public ObservableCollection<bool> DSKPreviewCheckerBoardVisible
    {
        get { return m_DSKPreviewCheckerBoardVisible; }
    }
    /// <summary>
    /// Both flags default to true and are stored as "InputHUDsVisible" and "OutputHUDsVisible" in
    /// section "MultiviewConfig".
    /// </summary>
    public bool MV_InHUDsEnabled { get; set; }
    public bool MV_OutHUDsEnabled { get; set; }
    /// <summary>
    /// Holds one layout index per multiview display, up to three displays, each defaulting to 0.
    /// </summary>
    private ObservableCollection<int> m_MultiViewSelectedLayouts = new ObservableCollection<int>();
    public ObservableCollection<int> MultiViewSelectedLayouts
    {
        get { return m_MultiViewSelectedLayouts; }
    }
    /// <summary>
    /// Filled in the same loop as MultiViewSelectedLayouts, so the two lists always start with
    /// equal length. The load loop relies on that equal length.
    /// </summary>
    private ObservableCollection<int> m_PreviousMultiViewSelectedLayouts = new ObservableCollection<int>();
    public ObservableCollection<int> PreviousMultiViewSelectedLayouts
    {
        get { return m_PreviousMultiViewSelectedLayouts; }
    }

    /// <summary>
    /// Stored as "InputLayout" in "WorkspaceviewConfig". The case display layout is stored as
    /// "CaseDisplayLayout" in "CaseDisplayViewConfig".
    /// </summary>
    public int Input_WS_SelectedLayout { get; set; }
    public int Case_Display_SelectedLayout { get; set; }
    /// <summary>
    /// The timecode settings all live in section "TimecodeConfig". Start and end times are
    /// persisted as TimeSpan tick counts.
    /// </summary>
    public int TimecodeConfig_SourceIdx { get; set; }
    public double TimecodeConfig_LTCOffset { get; set; }
    public bool TimecodeConfig_IsOffset { get; set; }
    public bool TimecodeConfig_HasStart { get; set; }
    public bool TimecodeConfig_HasEnd { get; set; }
    public TimeSpan TimecodeConfig_StartTime { get; set; }
    public TimeSpan TimecodeConfig_EndTime { get; set; }

    public bool AnglePreviewVisible { get; set; }

    public bool AutoAdvanceTags { get; set; }

    public bool DualModeOn { get; set; }
    public bool IsTagsExpanded { get; set; }


    /// <summary>
    /// num_inputs and num_outputs fix the lengths of every per-input and per-output list. A value
    /// of zero or less leaves those lists empty, and then no indexed attribute is read or saved.
    /// </summary>
    public SerializedSettings( int num_inputs, int num_outputs)
    {
      // Instance is set before any loading happens, so each new construction replaces the
      // previously published instance.
      Instance = this;

      // Defaults are added before loading so that each indexed assignment in the load loops below
      // has a slot to overwrite.
      for (int i = 0; i < num_inputs; i++)
      {
        m_InPreviewName.Add("");
        m_InPreview43SafeAreaVisible.Add(false);
        m_InPreviewCenterCrossVisible.Add(false);
        m_InPreviewVuMetersVisible.Add(true);
        m_InPreviewTitleSafeVisible.Add(false);
        m_InPreviewCheckerBoardVisible.Add(false);
      }
      for (int i = 0; i < num_outputs; i++)
      {
        m_OutPreviewName.Add("");
        m_OutHUDEnabled.Add(true);

        m_OutPreview43SafeAreaVisible.Add(false);
        m_OutPreviewCenterCrossVisible.Add(false);
        m_OutPreviewVuMetersVisible.Add(true);
        m_OutPreviewTitleSafeVisible.Add(false);
        m_OutPreviewCheckerBoardVisible.Add(false);

        m_DSKPreview43SafeAreaVisible.Add(false);
        m_DSKPreviewCenterCrossVisible.Add(false);
        m_DSKPreviewCheckerBoardVisible.Add(false);
        m_DSKPreviewTitleSafeVisible.Add(false);
        m_DSKPreviewVuMetersVisible.Add(true);
      }

      MV_InHUDsEnabled = MV_OutHUDsEnabled = true;

      Input_WS_SelectedLayout = 0;
      Case_Display_SelectedLayout = 0;

      // The count is capped at three. For example, five multiview displays give three layout
      // entries, and two displays give two. DisplayManager.MultiviewDisplays must be populated
      // before this constructor runs.
      int numDsiplays = Math.Min(DisplayManager.MultiviewDisplays.Count, 3);
      for (int i = 0; i < numDsiplays; i++)
      {
          m_MultiViewSelectedLayouts.Add(0);
          m_PreviousMultiViewSelectedLayouts.Add(0);
      }

      TimecodeConfig_SourceIdx = 0;
      TimecodeConfig_IsOffset = TimecodeConfig_HasStart = TimecodeConfig_HasEnd = false;
      TimecodeConfig_StartTime = TimecodeConfig_EndTime = new TimeSpan(0);
      AutoAdvanceTags = true;

      // Each check below assigns setting and tests it in one expression, so an empty or null
      // attribute skips the assignment and the default stays.
      string setting;

      // Any non-empty value other than exactly "false" turns the flag on, so "False" or "0" both
      // read as true. The property setter runs, which raises PropertyChanged when the value
      // changes.
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("TallyOutputs", "AppOptions")))
          TallyOutputs = "false" != setting;

      // Assigning through the property means that a stored true also pushes the state to the
      // shortcuts.
      if( !string.IsNullOrEmpty( setting = SessionHandler.GetSessionHandler().GetAttribute("AirPlayAutoPlay", "AppOptions")))
          AirPlayAutoPlay = "false" != setting;

      // Convert.ToInt32 throws a FormatException on non-numeric text, and that exception leaves
      // the constructor unhandled.
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("InputLayout", "WorkspaceviewConfig")))
          Input_WS_SelectedLayout = Convert.ToInt32(setting);

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("InputHUDsVisible", "MultiviewConfig")))
          MV_InHUDsEnabled = "false" != setting;

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("OutputHUDsVisible", "MultiviewConfig")))
          MV_OutHUDsEnabled = "false" != setting;

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("CaseDisplayLayout", "CaseDisplayViewConfig")))
          Case_Display_SelectedLayout = Convert.ToInt32(setting);

      // Only as many sections are read as there are layout slots, for example "MultiviewConfig0"
      // through "MultiviewConfig2" when there are three displays.
      for (int i = 0; i < m_MultiViewSelectedLayouts.Count; i++)
      {
          string section = "MultiviewConfig" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Layout", section)))
              m_MultiViewSelectedLayouts[i] = Convert.ToInt32(setting);
      }

      // The loop is bounded by the current layouts' count, which equals the previous layouts'
      // count because both lists were filled together.
      for (int i = 0; i < m_MultiViewSelectedLayouts.Count; i++)
      {
          string section = "PreviousMultiviewConfig" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Layout", section)))
              m_PreviousMultiViewSelectedLayouts[i] = Convert.ToInt32(setting);
      }

      // This reads "HUDVisible" for each output from section "MainOutputPreview" + index, and any
      // non-empty value other than "false" means visible.
      for (int i = 0; i < m_OutHUDEnabled.Count; i++)
      {
          string section = "MainOutputPreview" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("HUDVisible", section)))
              m_OutHUDEnabled[i] = ("false" != setting);
      }

      // Each overlay uses its own section per index. For example, input 1's checkerboard flag is
      // attribute "IsCheckerBoardVisible" in section "InputPreviewCheckerBoard1".
      for (int i = 0; i < m_InPreviewName.Count; i++)
      {
          string section = "InputPreview" + i.ToString();
          // A stored empty label looks the same as a missing one, so the default "" is kept in
          // both cases.
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Label", section)))
              m_InPreviewName[i] = setting;

          section = "InputPreviewSafeArea" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Is43SafeArea", section)))
              m_InPreview43SafeAreaVisible[i] = ("false" != setting);

          section = "InputPreviewCenterCross" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsCenterCrossVisible", section)))
              m_InPreviewCenterCrossVisible[i] = ("false" != setting);

          section = "InputPreviewVuMeters" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("AreVuMetersVisible", section)))
              m_InPreviewVuMetersVisible[i] = ("false" != setting);

          section = "InputPreviewTitleSafe" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsTitleSafeVisible", section)))
              m_InPreviewTitleSafeVisible[i] = ("false" != setting);

          section = "InputPreviewCheckerBoard" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsCheckerBoardVisible", section)))
              m_InPreviewCheckerBoardVisible[i] = ("false" != setting);
      }

      // Output and DSK flags are read in the same loop, so the DSK lists must be at least as long
      // as m_OutPreviewName. The constructor guarantees this by adding to all of them once per
      // output.
      for (int i = 0; i < m_OutPreviewName.Count; i++)
      {
          string section = "OutputPreview" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Label", section)))
              m_OutPreviewName[i] = setting;

          section = "OutputPreviewSafeArea" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Is43SafeArea", section)))
              m_OutPreview43SafeAreaVisible[i] = ("false" != setting);

          section = "OutputPreviewCenterCross" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsCenterCrossVisible", section)))
              m_OutPreviewCenterCrossVisible[i] = ("false" != setting);

          section = "OutputPreviewVuMeters" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("AreVuMetersVisible", section)))
              m_OutPreviewVuMetersVisible[i] = ("false" != setting);

          section = "OutputPreviewTitleSafe" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsTitleSafeVisible", section)))
              m_OutPreviewTitleSafeVisible[i] = ("false" != setting);

          section = "OutputPreviewCheckerBoard" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsCheckerBoardVisible", section)))
              m_OutPreviewCheckerBoardVisible[i] = ("false" != setting);

          section = "DSKPreviewSafeArea" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Is43SafeArea", section)))
              m_DSKPreview43SafeAreaVisible[i] = ("false" != setting);

          section = "DSKPreviewCenterCross" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsCenterCrossVisible", section)))
              m_DSKPreviewCenterCrossVisible[i] = ("false" != setting);

          section = "DSKPreviewVuMeters" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("AreVuMetersVisible", section)))
              m_DSKPreviewVuMetersVisible[i] = ("false" != setting);

          section = "DSKPreviewTitleSafe" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsTitleSafeVisible", section)))
              m_DSKPreviewTitleSafeVisible[i] = ("false" != setting);

          section = "DSKPreviewCheckerBoard" + i.ToString();
          if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsCheckerBoardVisible", section)))
              m_DSKPreviewCheckerBoardVisible[i] = ("false" != setting);
      }

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("SourceIdx", "TimecodeConfig")))
        TimecodeConfig_SourceIdx = Convert.ToInt32(setting);
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("LTCOffset", "TimecodeConfig")))
        TimecodeConfig_LTCOffset = Convert.ToDouble(setting);
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsOffset", "TimecodeConfig")))
        TimecodeConfig_IsOffset = "false" != setting;
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("HasStart", "TimecodeConfig")))
        TimecodeConfig_HasStart = "false" != setting;
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("HasEnd", "TimecodeConfig")))
        TimecodeConfig_HasEnd = "false" != setting;
      // The stored text is a tick count of 100-nanosecond units, so "10000000" becomes one second.
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("StartTime", "TimecodeConfig")))
        TimecodeConfig_StartTime = new TimeSpan(Convert.ToInt64(setting));
      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("EndTime", "TimecodeConfig")))
        TimecodeConfig_EndTime = new TimeSpan(Convert.ToInt64(setting));

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("AutoAdvanceTags", "TagsConfig")))
        AutoAdvanceTags = "false" != setting;

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("Visible", "AnglePreview")))
          AnglePreviewVisible = "false" != setting;

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("IsSet", "DualMode")))
        DualModeOn = "false" != setting;

      if (!string.IsNullOrEmpty(setting = SessionHandler.GetSessionHandler().GetAttribute("HasExpanded", "TagsView")))
        IsTagsExpanded = "false" != setting;
    }

    /// <summary>
    /// Writes every setting back, including values that were never loaded, so defaults are
    /// persisted too. Each call passes false as the last argument. Indexed sections are written for
    /// the current list lengths only.
    /// </summary>
    public void Save()
    {
      // Integers are written with ToString so the constructor can read them back with
      // Convert.ToInt32.
      SessionHandler.GetSessionHandler().SetAttribute("InputLayout", Input_WS_SelectedLayout.ToString(), "WorkspaceviewConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("InputHUDsVisible", MV_InHUDsEnabled ? "true" : "false", "MultiviewConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("OutputHUDsVisible", MV_OutHUDsEnabled ? "true" : "false", "MultiviewConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("CaseDisplayLayout", Case_Display_SelectedLayout.ToString(), "CaseDisplayViewConfig", false);

      // Writes "Layout" to one section per multiview display, from "MultiviewConfig0" upward.
      for (int i = 0; i < m_MultiViewSelectedLayouts.Count; i++)
      {
          string section = "MultiviewConfig" + i.ToString();
          SessionHandler.GetSessionHandler().SetAttribute("Layout", m_MultiViewSelectedLayouts[i].ToString(), section, false);
      }

      for (int i = 0; i < m_PreviousMultiViewSelectedLayouts.Count; i++)
      {
          string section = "PreviousMultiviewConfig" + i.ToString();
          SessionHandler.GetSessionHandler().SetAttribute("Layout", m_PreviousMultiViewSelectedLayouts[i].ToString(), section, false);
      }

      for (int i = 0; i < m_OutHUDEnabled.Count; i++)
      {
          string section = "MainOutputPreview" + i.ToString();
          SessionHandler.GetSessionHandler().SetAttribute("HUDVisible", m_OutHUDEnabled[i] ? "true" : "false", section, false);
      }

      for (int i = 0; i < m_InPreviewName.Count; i++)
      {        
        string section = "InputPreview" + i.ToString();
        // Labels are written verbatim. An empty label is read back as missing and stays "".
        SessionHandler.GetSessionHandler().SetAttribute("Label", m_InPreviewName[i], section, false);

        SessionHandler.GetSessionHandler().SetAttribute("Is43SafeArea", m_InPreview43SafeAreaVisible[i] ? "true" : "false", "InputPreviewSafeArea" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("IsCenterCrossVisible", m_InPreviewCenterCrossVisible[i] ? "true" : "false", "InputPreviewCenterCross" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("AreVuMetersVisible", m_InPreviewVuMetersVisible[i] ? "true" : "false", "InputPreviewVuMeters" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("IsTitleSafeVisible", m_InPreviewTitleSafeVisible[i] ? "true" : "false", "InputPreviewTitleSafe" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("IsCheckerBoardVisible", m_InPreviewCheckerBoardVisible[i] ? "true" : "false", "InputPreviewCheckerBoard" + i.ToString(), false);

      }

      // The DSK lists are indexed by the output-label count, which relies on the equal lengths set
      // up in the constructor.
      for (int i = 0; i < m_OutPreviewName.Count; i++)
      {
        string section = "OutputPreview" + i.ToString();
        SessionHandler.GetSessionHandler().SetAttribute("Label", m_OutPreviewName[i], section, false);

        SessionHandler.GetSessionHandler().SetAttribute("Is43SafeArea", m_OutPreview43SafeAreaVisible[i] ? "true" : "false", "OutputPreviewSafeArea" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("IsCenterCrossVisible", m_OutPreviewCenterCrossVisible[i] ? "true" : "false", "OutputPreviewCenterCross" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("AreVuMetersVisible", m_OutPreviewVuMetersVisible[i] ? "true" : "false", "OutputPreviewVuMeters" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("IsTitleSafeVisible", m_OutPreviewTitleSafeVisible[i] ? "true" : "false", "OutputPreviewTitleSafe" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("IsCheckerBoardVisible", m_OutPreviewCheckerBoardVisible[i] ? "true" : "false", "OutputPreviewCheckerBoard" + i.ToString(), false);

        SessionHandler.GetSessionHandler().SetAttribute("Is43SafeArea", m_DSKPreview43SafeAreaVisible[i] ? "true" : "false", "DSKPreviewSafeArea" + i.ToString(), false);
        
        SessionHandler.GetSessionHandler().SetAttribute("IsCenterCrossVisible", m_DSKPreviewCenterCrossVisible[i] ? "true" : "false", "DSKPreviewCenterCross" + i.ToString(), false);
        
        SessionHandler.GetSessionHandler().SetAttribute("AreVuMetersVisible", m_DSKPreviewVuMetersVisible[i] ? "true" : "false", "DSKPreviewVuMeters" + i.ToString(), false);
        
        SessionHandler.GetSessionHandler().SetAttribute("IsTitleSafeVisible", m_DSKPreviewTitleSafeVisible[i] ? "true" : "false", "DSKPreviewTitleSafe" + i.ToString(), false);
        
        SessionHandler.GetSessionHandler().SetAttribute("IsCheckerBoardVisible", m_DSKPreviewCheckerBoardVisible[i] ? "true" : "false", "DSKPreviewCheckerBoard" + i.ToString(), false);
      }

      SessionHandler.GetSessionHandler().SetAttribute("SourceIdx", TimecodeConfig_SourceIdx.ToString(), "TimecodeConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("LTCOffset", TimecodeConfig_LTCOffset.ToString(), "TimecodeConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("IsOffset", TimecodeConfig_IsOffset ? "true" : "false", "TimecodeConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("HasStart", TimecodeConfig_HasStart ? "true" : "false", "TimecodeConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("HasEnd", TimecodeConfig_HasEnd ? "true" : "false", "TimecodeConfig", false);
      // Writing Ticks lets the constructor rebuild each TimeSpan exactly with new TimeSpan(long).
      SessionHandler.GetSessionHandler().SetAttribute("StartTime", TimecodeConfig_StartTime.Ticks.ToString(), "TimecodeConfig", false);
      SessionHandler.GetSessionHandler().SetAttribute("EndTime", TimecodeConfig_EndTime.Ticks.ToString(), "TimecodeConfig", false);

      SessionHandler.GetSessionHandler().SetAttribute("AutoAdvanceTags", AutoAdvanceTags ? "true" : "false", "TagsConfig", false);

      SessionHandler.GetSessionHandler().SetAttribute("Visible", AnglePreviewVisible ? "true" : "false", "AnglePreview", false);

      SessionHandler.GetSessionHandler().SetAttribute("IsSet", DualModeOn ? "true" : "false", "DualMode", false);
      SessionHandler.GetSessionHandler().SetAttribute("HasExpanded", IsTagsExpanded ? "true" : "false", "TagsView", false);
      // Booleans are always written as "true" or "false". The constructor treats anything other
      // than "false" as true, so these round-trip.
      SessionHandler.GetSessionHandler().SetAttribute("TallyOutputs", TallyOutputs ? "true" : "false", "AppOptions", false);
      SessionHandler.GetSessionHandler().SetAttribute("AirPlayAutoPlay", AirPlayAutoPlay ? "true" : "false", "AppOptions", false);
    }

    /// <summary>
    /// Stays null until the first SerializedSettings is constructed, after which it points to the
    /// latest one.
    /// </summary>
    public static SerializedSettings Instance { get; private set; }
    /// <summary>
    /// PropertyChanged is raised only when the value actually changes, so assigning the current
    /// value does nothing.
    /// </summary>
    public bool TallyOutputs {
      get {
          return this.m_TallyOutputs;
      }
      set {
        if (value != this.m_TallyOutputs) {
          this.m_TallyOutputs = value;
          this.OnPropertyChanged("TallyOutputs");
        }
      }
    }

    /// <summary>
    /// On a change, the shortcut state "set_airsend_autoplay" is updated before PropertyChanged is
    /// raised, so listeners see the shortcut already in its new state. Assigning the same value
    /// skips both steps.
    /// </summary>
    public bool AirPlayAutoPlay
    {
        get
        {
            return this.m_AirPlayAutoPlay;
        }
        set
        {
            if (value != this.m_AirPlayAutoPlay)
            {
                this.m_AirPlayAutoPlay = value;
                Shortcuts.GetShortcuts().SetState("set_airsend_autoplay", value);
                this.OnPropertyChanged("AirPlayAutoPlay");
            }
        }
    }
  }
}
