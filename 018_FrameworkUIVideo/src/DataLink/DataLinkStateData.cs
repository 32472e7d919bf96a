/*
 * Keeps a process-wide cache of text key/value pairs mirrored from the shared DataLink.settings
 * state, and expands %key% placeholders in strings using that cache. SetKey, SetKeys and RemoveKey
 * edit the shared data under m_ModifyLock and repeat their edit until ChangedAndSync returns true.
 * ProcessDataLinkChange then copies the stored pairs into m_DataLinkCache and raises the all-keys
 * event and any per-key event for new or changed values. The nested DataLinkCallback routes
 * state-data change notifications into that same method. GetFinalString reads only the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FrameWork.Communication4.CLR;
using Framework.UI.Video;

namespace Framework.UI.Video.DataLink
{
    /// <summary>
    /// Single shared instance obtained through GetDataLinkStateData; the constructor is private.
    /// </summary>
    public class DataLinkStateData
    {
        /// <summary>
        /// Created lazily by GetDataLinkStateData under m_InstanceCreationLock.
        /// </summary>
        private static DataLinkStateData m_Singleton = null;
        private static Object m_InstanceCreationLock = new Object();

        /// <summary>
        /// Serializes SetKey, SetKeys, RemoveKey and ProcessDataLinkChange, so only one of them
        /// works on the shared data at a time.
        /// </summary>
        private object m_ModifyLock = new object();

        /// <summary>
        /// Raised for every new or changed key. Subscribers for a single key are kept in
        /// m_DataLinkChangeEvents instead.
        /// </summary>
        private event EventHandler<DataLinkChangeEventArgs> Handler;
        protected StateData<FrameWork.Data.DataLink.settings.Builder> m_dataLinkData;

        /// <summary>
        /// Local copy of the stored pairs, keyed with the default case-sensitive comparer. GetValue
        /// still matches keys case-insensitively by scanning.
        /// </summary>
        protected Dictionary<string, string> m_DataLinkCache = new Dictionary<string, string>();
        /// <summary>
        /// One event holder per key, created the first time a handler is attached for that key.
        /// </summary>
        protected Dictionary<string, DataLinkChangeEvent> m_DataLinkChangeEvents = new Dictionary<string, DataLinkChangeEvent>();

        private DataLinkStateData()
        {
            // The callback lets later state-data changes reach ProcessDataLinkChange. The call
            // right after fills the cache from whatever the state data already holds.
            m_dataLinkData = new VmStateData<FrameWork.Data.DataLink.settings.Builder> 
                ("DataLink.settings", new DataLinkCallback(this));

            ProcessDataLinkChange();
        }

        public static DataLinkStateData GetDataLinkStateData()
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists.
            // The second test stops two threads that both passed the first test from each creating
            // an instance.
            if (m_Singleton == null)
            {
                lock (m_InstanceCreationLock)
                {
                    if (m_Singleton == null)
                    {
                        m_Singleton = new DataLinkStateData();
                    }
                }
            }
            return m_Singleton;
        }

        /// <summary>
        /// Null or whitespace-only input is returned unchanged, except that null becomes an empty
        /// string. Example: with cache {Name: Cam1}, "Live %name% 50%%" gives the key list
        /// ["name"]. GetValue matches "Name" and returns "Cam1", giving "Live Cam1 50%%", and the
        /// last step turns this into "Live Cam1 50%". Unknown keys are replaced by an empty string.
        /// </summary>
        public string GetFinalString(string srcString)
        {
            if (string.IsNullOrWhiteSpace(srcString))
            {
                return srcString == null ? string.Empty : srcString;
            }

            string finalString = srcString;

            List<string> DLKeyList = FindKeys(srcString);

            if (DLKeyList.Count < 1)
            {
                return finalString;
            }

            foreach (string s in DLKeyList)
            {
                string v = GetValue(s);
                string newPattern = "%" + s + "%";

                finalString = finalString.Replace(newPattern, v);
            }

            // Runs after substitution, so doubled percent signs collapse to one. This also applies
            // to any %% that came from a substituted value.
            finalString = finalString.Replace("%%", "%");

            return finalString;
        }


        /// <summary>
        /// Trims the key and ignores it if it is blank; the value is stored as given, including
        /// null. An existing entry with exactly the same key is overwritten, otherwise the pair is
        /// appended.
        /// </summary>
        public void SetKey(string key, string value)
        {
            lock (m_ModifyLock)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    return;
                }

                key = key.Trim();               // empty keys look bad in config file

                if (string.IsNullOrEmpty(key))  // need to check again after triming it
                {
                    return;
                }

                m_dataLinkData.Sync();

                // Each pass re-reads the data with GetData and reapplies the insert or update. A
                // pass for which ChangedAndSync returns false is redone against whatever GetData
                // returns next.
                do
                {
                    FrameWork.Data.DataLink.settings.Builder mData = m_dataLinkData.GetData();
                    var kvt = new FrameWork.Data.DataLink.settings.Types.key_value_type.Builder();
                    kvt.Key = key;
                    kvt.Value = value;

                    // Linear search with an exact, case-sensitive match; the first matching entry
                    // is the one replaced.
                    int idx = -1;
                    for (int i = 0; i < mData.DatabaseCount; i++)
                    {
                        if (mData.DatabaseList[i].Key == key)
                        {
                            idx = i;
                            break;
                        }
                    }

                    if (idx < 0)
                    {   // key not in the database so we need to add it.
                        mData.AddDatabase(kvt);
                    }
                    else
                    {   // key is in the database so we need to just update it.
                        mData.SetDatabase(idx, kvt);
                    }
                }
                while (m_dataLinkData.ChangedAndSync() == false);
            }
            
            // Runs after the lock block is left and takes m_ModifyLock itself. It copies the new
            // value into the cache and raises change events straight away.
            ProcessDataLinkChange();        // call this to add it to the cache right away
        }

        /// <summary>
        /// The key is not trimmed here, unlike in SetKey, so it must match the stored key exactly.
        /// The cache is not refreshed by this method.
        /// </summary>
        public void RemoveKey(string key)
        {
            lock (m_ModifyLock)
            {
                if (string.IsNullOrWhiteSpace(key))
                {
                    return;
                }

                m_dataLinkData.Sync();
                // Caps the loop at three passes. SetKey and SetKeys instead loop until
                // ChangedAndSync returns true.
                int tried = 0;

                do
                {
                    tried++;
                    
                    FrameWork.Data.DataLink.settings.Builder mData = m_dataLinkData.GetData();
                    int idx = -1;
                    for (int i = 0; i < mData.DatabaseCount; i++)
                    {
                        if (mData.DatabaseList[i].Key == key)
                        {
                            idx = i;
                            break;
                        }
                    }

                    if (idx >= 0)
                    {   // key is in the database so we need to remove it.
                        mData.DatabaseList.RemoveAt(idx);
                    }
                }
                while (tried <3 && m_dataLinkData.ChangedAndSync() == false);
            }
        }

        /// <summary>
        /// Applies a whole dictionary in one edit. Stored entries whose key appears in keysd are
        /// overwritten in place and the remaining pairs are appended. Blank keys are skipped only
        /// when appending.
        /// </summary>
        public void SetKeys(Dictionary<string, string> keysd)
        {
            lock (m_ModifyLock)
            {
                Dictionary<string, string> keys = new Dictionary<string, string>(keysd);

                m_dataLinkData.Sync();

                do
                {
                    // Rebuilt on every pass because the previous pass removed matched keys from
                    // it. Without this, a repeated pass would not re-set those keys.
                    keys = new Dictionary<string, string>(keysd);
                    FrameWork.Data.DataLink.settings.Builder mData = m_dataLinkData.GetData();
                    for (int i = 0; i < mData.DatabaseCount; i++)
                    {
                        string key = mData.DatabaseList[i].Key;
                        // Example: with stored [a=1, b=2] and keysd {b: 3, c: 4}, b is overwritten
                        // in place and c=4 is appended, giving [a=1, b=3, c=4].
                        if (keys.Keys.Contains(key))
                        {            // This key has to be replaced                            
                            string value = keys[key];
                            var kvt = new FrameWork.Data.DataLink.settings.Types.key_value_type.Builder();
                            kvt.Key = key;
                            kvt.Value = value;
                            mData.SetDatabase(i, kvt);
                            keys.Remove(key);
                        }
                    }

                    // Now add any new keys that we found that did not match above.
                    foreach (KeyValuePair<string, string> key in keys)
                    {
                        if (string.IsNullOrWhiteSpace(key.Key))
                        {
                            continue;
                        }

                        var kvt = new FrameWork.Data.DataLink.settings.Types.key_value_type.Builder();

                        kvt.Key = key.Key;
                        kvt.Value = key.Value;
                        mData.AddDatabase(kvt);
                    }
                }
                while (m_dataLinkData.ChangedAndSync() == false);
            }

            ProcessDataLinkChange();    // rebuild the cache immediately
        }

        /// <summary>
        /// Returns the live cache object itself, so callers see later updates made by
        /// ProcessDataLinkChange.
        /// </summary>
        public Dictionary<string, string> GetCurrentDictionary()
        {
            return m_DataLinkCache;
        }

        public List<string> GetCurrentKeys()
        {
            // A copy of the key names taken at the time of the call.
            return m_DataLinkCache.Keys.ToList<string>();
        }

        /// <summary>
        /// Key lookup here is case-sensitive, so a handler attached for "name" is not raised for a
        /// stored key "Name".
        /// </summary>
        public void AttachToDataLinkKeyChange(string key, EventHandler<DataLinkChangeEventArgs> handler)
        {
            if (!m_DataLinkChangeEvents.ContainsKey(key))
            {
                m_DataLinkChangeEvents[key] = new DataLinkChangeEvent();
            }

            m_DataLinkChangeEvents[key].Handler += handler;
        }

        /// <summary>
        /// Does nothing if no holder exists for the key; an emptied holder stays in the dictionary.
        /// </summary>
        public void RemoveFromDataLinkKeyChange(string key, EventHandler<DataLinkChangeEventArgs> handler)
        {
            if (m_DataLinkChangeEvents.ContainsKey(key))
            {
                m_DataLinkChangeEvents[key].Handler -= handler;
            }
        }

        public void AttachToDataLinkAllKeysChange(EventHandler<DataLinkChangeEventArgs> handler)
        {
            Handler += handler;
        }

        public void RemoveFromDataLinkAllKeysChange(EventHandler<DataLinkChangeEventArgs> handler)
        {
            Handler -= handler;
        }

        /// <summary>
        /// Scans the whole cache with a case-insensitive comparison, so if two keys differ only in
        /// case, the first one in enumeration order wins. A missing key yields an empty string.
        /// </summary>
        private string GetValue(string dlkey)
        {
            lock (m_DataLinkCache)
            {
                foreach (KeyValuePair<string, string> key in m_DataLinkCache)
                {
                    if (string.Compare(key.Key, dlkey, true) == 0)
                    {
                        return key.Value;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Walks the characters left to right and toggles on each %. Text between an opening and a
        /// closing % becomes a key, empty pairs (%%) are dropped, duplicates are kept, and text
        /// after an unclosed % is discarded. Example: "a%x%b%y" returns ["x"], because "y" is never
        /// closed.
        /// </summary>
        private List<string> FindKeys(string srcString)
        {
            List<string> keyList = new List<string>();

            bool insideKey = false;

            StringBuilder newKey = new StringBuilder();

            string tmpString = srcString;

            foreach (char c in tmpString)
            {
                if (c == '%')
                {
                    if (insideKey == false)
                    {   // start of a possible key, so we will start recording the characters after this one.
                        insideKey = true;
                        newKey = new StringBuilder();
                    }
                    else
                    {   // We are already in a possible key, and can stop here.
                        insideKey = false;
                        if (newKey.Length > 0)  // so we dont add any empty ones.
                        {
                            keyList.Add(newKey.ToString());
                        }
                    }
                }
                else
                {
                    if (insideKey)
                    {   // if the character is not the deliminator (%) then we will accept it into our building string for the current key.
                        newKey.Append(c);
                    }
                }
            }
            return keyList;
        }

        /// <summary>
        /// For a key not yet cached it stores the value and raises events with a null old value.
        /// For a cached key whose value differs it raises them with the previous value. Unchanged
        /// pairs raise nothing, and this method only adds or updates cache entries.
        /// </summary>
        protected void ProcessDataLinkChange()
        {
            lock (m_ModifyLock)
            {
                m_dataLinkData.Sync();

                foreach (var keyPair in m_dataLinkData.GetData().DatabaseList)
                {
                    if (!m_DataLinkCache.ContainsKey(keyPair.Key))
                    {
                        // The cache is also locked on its own because GetValue reads it under that
                        // lock without taking m_ModifyLock.
                        lock (m_DataLinkCache) { m_DataLinkCache[keyPair.Key] = keyPair.Value; }
                        // Handlers run synchronously while m_ModifyLock is held.
                        if (Handler != null)
                        {
                            Handler(this, new DataLinkChangeEventArgs(keyPair.Key, null, keyPair.Value));
                        }
                        if (m_DataLinkChangeEvents.ContainsKey(keyPair.Key))
                        {
                            m_DataLinkChangeEvents[keyPair.Key].TriggerChange(keyPair.Key, null, keyPair.Value);
                        }
                    }
                    else if (string.Equals(m_DataLinkCache[keyPair.Key], keyPair.Value) == false)
                    {
                        string oldValue = m_DataLinkCache[keyPair.Key];
                        lock (m_DataLinkCache) { m_DataLinkCache[keyPair.Key] = keyPair.Value; }
                        if (oldValue != keyPair.Value && Handler != null)
                        {
                            Handler(this, new DataLinkChangeEventArgs(keyPair.Key, oldValue, keyPair.Value));
                        }
                        if (m_DataLinkChangeEvents.ContainsKey(keyPair.Key))
                        {
                            m_DataLinkChangeEvents[keyPair.Key].TriggerChange(keyPair.Key, oldValue, keyPair.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Registered with the state data in the constructor. Every Changed notification, whatever
        /// its payload type, re-runs ProcessDataLinkChange on the owning instance.
        /// </summary>
        public class DataLinkCallback : ManagedEvent
        {
            protected DataLinkStateData _parent;

            public DataLinkCallback(DataLinkStateData parent)
            {
                _parent = parent;
            }


            public override void Changed<T>(StateData<T> data)
            {
                _parent.ProcessDataLinkChange();
            }
        }

        /// <summary>
        /// OldValue is null when the key is first added to the cache.
        /// </summary>
        public class DataLinkChangeEventArgs : EventArgs
        {
            public string Key { get; set; }

            public string OldValue { get; set; }

            public string NewValue { get; set; }

            public DataLinkChangeEventArgs(string key, string oldValue, string newvalue)
            {
                Key = key;
                OldValue = oldValue;
                NewValue = newvalue;
            }
        }

        /// <summary>
        /// Per-key event holder. TriggerChange passes this holder, not DataLinkStateData, as the
        /// sender.
        /// </summary>
        public class DataLinkChangeEvent
        {
            public event EventHandler<DataLinkChangeEventArgs> Handler;

            public void TriggerChange(string key, string oldValue, string newvalue)
            {
                if (Handler != null)
                {
                    Handler(this, new DataLinkChangeEventArgs(key, oldValue, newvalue));
                }
            }
        }

    }
}
