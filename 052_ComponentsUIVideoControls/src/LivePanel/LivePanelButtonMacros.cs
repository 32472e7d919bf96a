/*
 * Holds two macro triggers, one for an on event and one for an off event, each selected by a Guid
 * string; setting a selection updates that trigger's ID, and the Trigger methods run the matching
 * trigger.
 */
using Components.UI.Macros;
using System;

namespace Components.UI.VideoControls.LivePanel {
  public class LivePanelButtonMacros {

    private string _selectedOnEvent;
    private string _selectedOffEvent;

    private LivePanelButtonsEventTrigger m_OnEventTrigger;
    private LivePanelButtonsEventTrigger m_OffEventTrigger;

    public string SelectedOnEvent {
      get { return _selectedOnEvent; }
      set {
        var noneString = "[none]";
        // A null, empty or "[none]" value sets the ID to Guid.Empty; any other value must parse as
        // a Guid, or the constructor throws before the field is stored.
        if (!string.IsNullOrEmpty(value) && value != noneString) {
          m_OnEventTrigger.ID = new Guid(value);
          _selectedOnEvent = value;
        }
        else {
          m_OnEventTrigger.ID = Guid.Empty;
          _selectedOnEvent = value;
        }
      }
    }

    public string SelectedOffEvent {
      get { return _selectedOffEvent; }
      set {
        var noneString = "[none]";
        if (!string.IsNullOrEmpty(value) && value != noneString) {
          m_OffEventTrigger.ID = new Guid(value);
          _selectedOffEvent = value;
        }
        else {
          m_OffEventTrigger.ID = Guid.Empty;
          _selectedOffEvent = value;
        }
      }
    }

    /// <summary>
    /// The setters write trigger IDs directly, so both triggers must exist before any selection is
    /// set.
    /// </summary>
    public LivePanelButtonMacros() {
      m_OffEventTrigger = new LivePanelButtonsEventTrigger() { Name = "OffEvent", IsGloballyEnabled = true };
      m_OnEventTrigger = new LivePanelButtonsEventTrigger() { Name = "OnEvent", IsGloballyEnabled = true };
    }

    public void RestoreDefaults() {
      SelectedOnEvent = "[none]";
      SelectedOffEvent = "[none]";
    }

    public bool TriggerOnEvent() {
      // Returns false without executing if the trigger is null.
      return m_OnEventTrigger != null && m_OnEventTrigger.Execute();
    }

    public bool TriggerOffEvent() {
      return m_OffEventTrigger != null && m_OffEventTrigger.Execute();
    }
  }
}
