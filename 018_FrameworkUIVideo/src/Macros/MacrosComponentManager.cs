/*
 * Keeps a lock-guarded list of macro events and a global on/off switch, and registers itself with
 * ConfigurationManager when constructed. Registering ignores null and duplicate events,
 * unregistering reports whether the event was present, and clearing empties the list. All three
 * take the SyncContext lock, which is exposed so that code reading MacroEvents through the
 * interface can take the same lock. TriggerEvent does not consult the list: it looks up a
 * controller by the event's ID and plays it.
 */
using System;
using System.Collections.Generic;
using Components.UI.Macros;

namespace Framework.UI.Video.Macros
{
    public sealed class MacrosComponentManager : IMacroManagerComponent
    {
        private bool m_GloballyEnabled;
        private List<IMacroEventComponent> m_MacroEvents;
        private object m_SyncContext = new object();

        public string Name { get; private set; }

        public bool GloballyEnabled {
            get { return m_GloballyEnabled; }
            set { m_GloballyEnabled = value; }
        }

        IList<IMacroEventComponent> IMacroManagerComponent.MacroEvents
        {
            get { return m_MacroEvents; }
        }

        public object SyncContext
        {
            get { return m_SyncContext; }
        }

        public MacrosComponentManager(string name = "")
        {
            Name = name;
            m_MacroEvents = new List<IMacroEventComponent>();
            // Registration runs inside the constructor, so ConfigurationManager holds the manager
            // before the constructor returns.
            ConfigurationManager.RegisterComponentManager(this);
        }

        public void RemoveAllEvents()
        {
            lock (SyncContext)
            {
                m_MacroEvents.Clear();
            }
        }

        public void RegisterEvent(IMacroEventComponent eventComponent)
        {
            if (eventComponent == null)
            {
                return;
            }

            lock (SyncContext)
            {
                if (!m_MacroEvents.Contains(eventComponent))
                {
                    m_MacroEvents.Add(eventComponent);
                }
            }
        }

        public bool UnregisterEvent(IMacroEventComponent eventComponent)
        {
            bool result = false;

            if (eventComponent == null)
            {
                return result;
            }

            lock (SyncContext)
            {
                result = m_MacroEvents.Remove(eventComponent);
            }

            return result;
        }

        /// <summary>
        /// Manually triggers the macro event by the specified eventComponent.  Use with caution.
        /// </summary>
        public bool TriggerEvent(IMacroEventComponent eventComponent, string sender, bool isLogged = true)
        {
            // Returns false without any lookup when the event is null, its ID is Guid.Empty, or
            // macros are globally disabled.
            if (eventComponent == null || eventComponent.ID == Guid.Empty || !m_GloballyEnabled)
            {
                return false;
            }

            // A null or empty sender becomes "macros".
            string effectiveSender = (string.IsNullOrEmpty(sender)) ? "macros" : sender;

            var macroController = ConfigurationManager.Find(eventComponent.ID);

            if (macroController != null)
            {
                macroController.Play(effectiveSender, isLogged);
            }

            // True only when a controller was found and played; an unknown ID gives false.
            return (macroController != null);
        }
    }
}
