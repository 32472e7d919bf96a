/*
 * Holds one named shortcut's trigger handlers and its last known state, and delivers both to
 * subscribers. TriggerShortcut runs the attached Handler under a cap on triggers in progress, and
 * that count is shared by every instance. A trigger that arrives with no handler attached is
 * stored and replayed by the next AttachToShortcut. UpdateState stores a new state under a lock,
 * skips it when it matches the current one, and keeps a per-key cache of dictionary states. It
 * then posts StateChangedHandler through NetUtilities.BeginInvokeIfNecessary, and
 * AttachToStateChange also posts the current state to subscribers at once, flagged IsAttaching.
 */
using Components.UI.Config;
using Framework.UI;
using FrameWork.Win32Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Components.UI.Shortcuts
{
    /// <summary>
    /// CompareTo orders pairs by ordinal, case-sensitive name, while Equals matches names ignoring
    /// case.
    /// </summary>
    public class ShortcutHandlerPair : IComparable
    {
        /// <summary>
        /// Upper bound on m_TriggerSyncCount: once this many counted triggers are running at once,
        /// further counted triggers return false without calling any handler.
        /// </summary>
        public const int MaxTriggerSyncs = 5;

        public event EventHandler<ShortcutEventArgs> Handler;
        public event EventHandler<FeedbackEventArgs> StateChangedHandler;

        private ShortcutProperties m_Properties;
        private string             m_Shortcut;
        private object             m_State;
        private object             m_Maximum;
        private object             m_Minimum;
        /// <summary>
        /// Holds the latest dictionary state for each distinct combination of StateKeys values, and
        /// GetStates returns it when it is non-empty.
        /// </summary>
        private List<object>       m_StateCache = new List<object>();

        /// <summary>
        /// Static, so the count of triggers in progress is shared by every instance rather than
        /// kept per shortcut, and it is changed only through Interlocked.
        /// </summary>
        private static int m_TriggerSyncCount;

        /// <summary>
        /// Taken around state updates and around handler subscription changes.
        /// </summary>
        private object m_LockObject = new object();

        /// <summary>
        /// Holds a trigger that arrived while no Handler was attached; it is replayed once to the
        /// next handler passed to AttachToShortcut.
        /// </summary>
        private ShortcutEventArgs m_LastShortcutTriggered;

        /// <summary>
        /// Names of dictionary entries whose values together pick one slot in m_StateCache; when
        /// the list is empty, no caching happens.
        /// </summary>
        private List<string> m_StateKeys = new List<string>() {};

        /// <summary>
        /// Records the flag of the most recent UpdateState call for IsForcedUpdate, and it is set
        /// before the lock is taken.
        /// </summary>
        private bool _forcedUpdate = false;

        public ShortcutHandlerPair(string shortcut)
        {
            Shortcut = shortcut;
            // These two shortcut names are exempt from the MaxTriggerSyncs cap.
            if ((Shortcut == "switcher_finish_and_send_changes") || (Shortcut == "switcher_begin_changes"))
            {
                IgnoreCount = true;
            }
        }

        public ShortcutHandlerPair(string shortcut, ShortcutProperties prop)
        {
            Shortcut = shortcut;
            Properties = prop;

            if (Properties.StateType != null)
            {
                // A bool-typed shortcut starts at false rather than null, so a first unforced
                // UpdateState(false) counts as unchanged and raises nothing.
                if (Properties.StateType.Type == typeof(bool))
                {
                    m_State = false;
                }
            }

            if ((Shortcut == "switcher_finish_and_send_changes") || (Shortcut == "switcher_begin_changes"))
            {
                IgnoreCount = true;
            }
        }

        public string Shortcut
        {
            get { return m_Shortcut; }
            set { m_Shortcut = value; }
        }

        public ShortcutProperties Properties
        {
            get { return m_Properties; }
            set { m_Properties = value; }
        }


        public object Maximum
        {
            get { return m_Maximum; }
            set { m_Maximum = value; }
        }

        public object Minimum
        {
            get { return m_Minimum; }
            set { m_Minimum = value; }
        }

        public List<string> StateKeys
        {
            get { return m_StateKeys; }
            set { m_StateKeys = value; }
        }

        public bool IsForcedUpdate
        {
            get
            {
                return _forcedUpdate;
            }
        }

        /// <summary>
        /// Throws ArgumentException for anything not exactly ShortcutHandlerPair, subclasses
        /// included; a null obj fails earlier at GetType.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj.GetType() != typeof(ShortcutHandlerPair))
            {
                throw new  ArgumentException();
            }
            else
            {
                ShortcutHandlerPair pair = (ShortcutHandlerPair)obj;
                return String.CompareOrdinal(this.Shortcut, pair.Shortcut);
            }
        }


        public override bool Equals(object obj)
        {
            ShortcutHandlerPair pair = obj as ShortcutHandlerPair;
            return pair != null && Shortcut.Equals(pair.Shortcut, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return Shortcut.GetHashCode();
        }

        public object GetState()
        {
            return m_State;
        }

        /// <summary>
        /// Returns the live cache list when dictionary states have been cached, otherwise a
        /// one-element array with the current state, which may be null.
        /// </summary>
        public IEnumerable<object> GetStates()
        {
            if (m_StateCache.Count() > 0)
            {
                return m_StateCache;
            }

            return new object[] { m_State };
        }

        public static int SyncCount
        {
            get
            {
                return m_TriggerSyncCount;
            }
        }

        public bool IgnoreCount
        {
            get;
            set;
        }

        public bool TriggerShortcut()
        {
            ShortcutEventArgs e = new ShortcutEventArgs();
            e.ShortcutName = Shortcut;
            return TriggerShortcut(e);
        }

        /// <summary>
        /// Returns true only when a handler ran without throwing. The cap is checked before
        /// initialization, so a capped call returns false without logging.
        /// </summary>
        public bool TriggerShortcut(ShortcutEventArgs e)
        {
            if (!IgnoreCount && (m_TriggerSyncCount >= MaxTriggerSyncs))
            {
                return false;
            }

            // Before initialization the trigger is dropped rather than stored for replay, and the
            // counter is left untouched.
            if(!Shortcuts.GetShortcuts().IsInitialized)
            {
                if (e != null)
                {
                    Utilities.FrameworkDebugOutput("Shortcut received and ignored. Too early: " + e.ShortcutName, "SCUTALL");
                }
                return false;
            }

            // Counted from here until the finally block, so the count also covers handler
            // exceptions and the no-handler path.
            if (!IgnoreCount)
                Interlocked.Increment(ref m_TriggerSyncCount);

            try
            {
                if (Handler != null)
                {
                    Handler(this, e);
                    return true;
                }
                else
                {
                    // With no subscriber yet, only the newest args are kept for AttachToShortcut,
                    // so an older stored trigger is overwritten.
                    m_LastShortcutTriggered = e;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // A handler exception is reported through the notification system and not
                // rethrown, and the method then returns false below.
                NotificationSystem.Instance.AddMessage(ex.ToString(), false, false);
            }
            finally
            {
                if (!IgnoreCount)
                    Interlocked.Decrement(ref m_TriggerSyncCount);
            }

            return false;
        }

        /// <summary>
        /// Returns false without notifying when the new state counts as unchanged and ForceUpdate
        /// is false; otherwise it stores the state, updates the cache and returns true.
        /// </summary>
        public bool UpdateState(object st, string sender, bool ForceUpdate)
        {
            FeedbackEventArgs fea = null;

            _forcedUpdate = ForceUpdate;

            lock (m_LockObject)
            {

                // With no current state every value is taken, null included. For dictionaries,
                // unchanged means every entry of the current state appears in the new one with an
                // equal value: current {a:1} and new {a:1,b:2} is skipped, but current {a:1,b:2}
                // and new {a:1} is stored.
                if (!ForceUpdate && m_State != null)
                {
                    if ((st != null) && st.GetType() == typeof(Dictionary<string, object>) && m_State.GetType() == typeof(Dictionary<string, object>))
                    {
                        if (DictionaryContains((Dictionary<string, object>)st, (Dictionary<string, object>)m_State))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (AreStatesEqual(st, m_State))
                        {
                            return false;
                        }
                    }
                }

                m_State = st;

                // Caching applies only to dictionary states when StateKeys is set. With StateKeys
                // [id], the states {id:1,v:5}, then {id:2,v:7}, then {id:1,v:9} leave the cache
                // holding {id:2,v:7} and {id:1,v:9}.
                if (m_StateKeys.Count > 0 && m_State != null && m_State.GetType() == typeof(Dictionary<string, object>))
                {
                    bool takeover = false;
                    Dictionary<string, object> state = (Dictionary<string, object>)m_State;
                    Dictionary<string, object> key_combination = new Dictionary<string, object>();

                    foreach(string key in m_StateKeys)
                    {
                        // A state missing any key still becomes m_State but is not cached.
                        if (!state.ContainsKey(key))
                        {
                            takeover = true;
                            break;
                        }
                        key_combination[key] = state[key];
                    }

                    if (!takeover)
                    {
                        Dictionary<string, object> existing_source = null;
                        foreach(Dictionary<string, object> existing in m_StateCache)
                        {
                            if(DictionaryContains(existing, key_combination))
                            {
                                existing_source = existing;
                                break;
                            }
                        }

                        if(existing_source != null)
                        {
                            // Only the first matching entry is replaced, and the new state goes to
                            // the end.
                            m_StateCache.Remove(existing_source);
                        }

                        m_StateCache.Add(m_State);
                    }
                }

                // The args are built inside the lock, so they carry this call's state even if
                // another update follows before the posted handler runs.
                fea = new FeedbackEventArgs() { SenderName = sender, Value = m_State, ShortcutName = Shortcut };
            }

            // Notification is posted outside the lock, and without a WPF Application no event is
            // raised, though the state is still stored.
            if ((Application.Current != null) && (StateChangedHandler != null))
            {
                NetUtilities.BeginInvokeIfNecessary(delegate
                {
                    StateChangedHandler(this, fea);
                });
            }

            return true;
        }

        public bool UpdateState(object st)
        {
            return UpdateState(st, null, false);
        }

        public bool UpdateState(object st, string sender)
        {
            return UpdateState(st, sender, false);
        }

        public bool UpdateState(object st, bool forceUpdate)
        {
            return UpdateState(st, null, forceUpdate);
        }

        public void UpdateShortcutPropertieLogging(bool bSupportsLogging)
        {
            m_Properties.SupportsLogging = bSupportsLogging;
        }

        public void AttachToShortcut(EventHandler<ShortcutEventArgs> handler)
        {
            lock (m_LockObject)
            {
                // The stored trigger is taken and cleared inside the lock, and the replay runs
                // later on the UI thread.
                if (m_LastShortcutTriggered != null)
                {
                    ShortcutEventArgs lastTriggered = m_LastShortcutTriggered;
                    m_LastShortcutTriggered = null;
                    NetUtilities.BeginInvokeIfNecessary(delegate
                    {
                        handler(this, lastTriggered);
                    });
                }

                // Removing first keeps the same delegate from being subscribed twice when
                // AttachToShortcut is called again with it.
                Handler -= handler;
                Handler += handler;
            }
        }

        public void RemoveFromShortcut(EventHandler<ShortcutEventArgs> handler)
        {
            lock (m_LockObject)
            {
                Handler -= handler;
            }
        }

        /// <summary>
        /// The current state is copied into the args under the lock and read again inside the
        /// posted delegate, so delivery carries the state as of that moment.
        /// </summary>
        public void AttachToStateChange(EventHandler<FeedbackEventArgs> handler)
        {
            FeedbackEventArgs fea = new FeedbackEventArgs();

            lock (m_LockObject)
            {
                StateChangedHandler -= handler;
                StateChangedHandler += handler;

                fea.Value = m_State;
                fea.ShortcutName = Shortcut;
            }

            // No initial notification is sent while the state is still null. The posted call
            // invokes every StateChangedHandler subscriber, not only the new one, with IsAttaching
            // set.
            if ((m_State != null) && (Application.Current != null) && (StateChangedHandler != null))
            {
                NetUtilities.BeginInvokeIfNecessary(delegate
                {
                    fea.Value = m_State;
                    fea.IsAttaching = true;
                    StateChangedHandler(this, fea);
                });
            }
        }

        public void RemoveFromStateChange(EventHandler<FeedbackEventArgs> handler)
        {
            lock (m_LockObject)
            {
                StateChangedHandler -= handler;
            }
        }

        /// <summary>
        /// Checks a reference match first, then object.Equals, which handles null on either side
        /// and value equality of boxed values such as ints and bools.
        /// </summary>
        private bool AreStatesEqual(object state1, object state2)
        {
            if (state1 == state2)
            {
                return true;
            }

            if (Equals(state1, state2))
            {
                return true;
            }

            if (Equals(state1, state2))
            {
                return true;
            }

            if (Equals(state1, state2))
            {
                return true;
            }

            if (Equals(state1, state2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when every key of potential_subset is in dict with an equal value, compared through
        /// AreStatesEqual. An empty subset is contained in any non-null dict, and two nulls count
        /// as contained.
        /// </summary>
        private bool DictionaryContains(Dictionary<string, object> dict, Dictionary<string, object> potential_subset)
        {
            if (dict == potential_subset)
            {
                return true;
            }
            if (dict == null || potential_subset == null)
            {
                return false;
            }
            foreach (KeyValuePair<string, object> keyValue in potential_subset)
            {
                if (!dict.ContainsKey(keyValue.Key) || !AreStatesEqual(dict[keyValue.Key], keyValue.Value))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
