/*
 * Loads shortcut definitions from an XML configuration file into a sorted list of
 * ShortcutHandlerPair objects, then routes triggers, state changes and handler attachments to them
 * by name. A trigger passes through the registered filters, is found by a binary search on its
 * trimmed, lowercased name, has its value type-checked and clamped to any configured bounds, and
 * then either runs at once or is queued for a background thread that drains the queue. After each
 * run, post-processing logs the shortcut, records it and forwards it to macro recipients. Calls
 * that attach handlers or set states before InitShortcuts finishes are buffered and replayed once
 * the ShortcutsServer exists and m_IsInitialized is true. Surface oled_bitmap commands are sent
 * from a worker task with a fixed gap between messages.
 */
namespace Components.UI.Shortcuts
{
    using Components.UI.Config;
    using FrameWork.Communication3.CLR;
    using FrameWork.Versions.CLR;
    using FrameWork.Win32Utilities;
    using Framework.UI;
    using Microsoft.Win32;
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using System.Xml.Linq;

    /// <summary>
    /// Holds the handler list, the command queue, the filters and the pre-init buffers for one
    /// instance; GetShortcuts hands out a lazily created shared instance, but the constructor is
    /// public, so other instances can also be built.
    /// </summary>
    public class Shortcuts
    {
        /// <summary>
        /// Shortcut names beginning with this text skip logging, recording and macro forwarding in
        /// PerformShortcutPostProcessing; the check is a case-sensitive StartsWith on the name as
        /// the caller passed it.
        /// </summary>
        private const string BypassRecordPrefix = "joystickmode";
        /// <summary>
        /// Pause in milliseconds after each queued oled_bitmap message is sent, so a burst of three
        /// such messages takes at least 3 × 55 = 165 ms to drain.
        /// </summary>
        public const int MillisecondsToSpaceOutOledSurfaceMessages = 55;
        /// <summary>
        /// Registry subkey under HKEY_LOCAL_MACHINE that IsShortcutsFeedbackEnabled opens when the
        /// feedback setting is not "true".
        /// </summary>
        private const string SCUT_FEEDBACK_REGISTRY_PATH = @"Software\ZennoNia\XD\";
        /// <summary>
        /// Value name read from that subkey; only an integer value above zero turns feedback output
        /// on.
        /// </summary>
        private const string SCUT_FEEDBACK_REGISTRY_KEY = "shortcuts_feedback";
        /// <summary>
        /// Cached result of IsShortcutsFeedbackEnabled: null until the first call, then fixed for
        /// the rest of the process, so later changes to the setting or the registry are not seen.
        /// </summary>
        private static bool? _shortcutsFeedbackEnabled = null;
        /// <summary>
        /// Process-wide fallback mode, used when neither the caller nor the shortcut's own
        /// configuration names one; InitShortcuts may overwrite it from the root element's
        /// shortcuts_processing attribute.
        /// </summary>
        private ShortcutProcessing _DefaultProcessing = ShortcutProcessing.Immediate;

        /// <summary>
        /// Raised once, inside the init lock, after the server exists and the buffered pre-init
        /// calls have been replayed.
        /// </summary>
        public event EventHandler ShortcutsInitialized;
        /// <summary>
        /// Re-raised from the ShortcutsServer's own FullStateChanged, with this instance as the
        /// sender.
        /// </summary>
        public event EventHandler FullStateChanged;
        public event EventHandler SurfaceOledRequest;

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

        /// <summary>
        /// Raised while the configuration loads, for web-accessible shortcuts whose initial state
        /// is a bool, and from SetState when broadcast is true and the shortcut has web access.
        /// </summary>
        public event EventHandler<FeedbackEventArgs> UpdateStateWebPage;
        /// <summary>
        /// Raised by SendShortcutToMacro with the caller's original args as the sender and the
        /// formatted args as the event data.
        /// </summary>
        public event EventHandler<ShortcutEventArgs> RecordShortcut;
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword

        /// <summary>
        /// Parallel to Types: the entry at each index names the type at the same index, and the
        /// constructor pairs them up; an entry added to one array must be added to the other at the
        /// same position.
        /// </summary>
        public string[] TypeString = new string[7] { "bool", "int", "long", "ulong", "double", "string", "dictionary" };
        /// <summary>
        /// "dictionary" maps to Dictionary&lt;string, object&gt;, which TriggerCommand checks per
        /// key against the declared dictionary types.
        /// </summary>
        public Type[] Types = new Type[7] { typeof(bool), typeof(int), typeof(long), typeof(ulong), typeof(double), typeof(string), typeof(Dictionary<string, object>) };
        /// <summary>
        /// Unbounded, thread-safe FIFO holding Threaded and ThreadedAndInvoke commands;
        /// ProcessCommands blocks on Take until one arrives.
        /// </summary>
        private BlockingCollection<ShortcutCommand> _CommandQueue = new BlockingCollection<ShortcutCommand>(new ConcurrentQueue<ShortcutCommand>());
        /// <summary>
        /// Keyed by the type names above and used to resolve the shortcut_type, state_type and
        /// dictionary entry type attributes in the configuration.
        /// </summary>
        private Dictionary<string, Type> TypeStringDictionary = new Dictionary<string, Type>();
        /// <summary>
        /// Names passed to AddShortcut before the server exists; InitShortcuts hands each one to
        /// ShortcutsServer.AddState after creating the server.
        /// </summary>
        private List<string> m_StatesToCreateOnInitialized = new List<string>();
        /// <summary>
        /// After init this list is kept sorted, and FindShortcutHandlerPair binary searches it with
        /// an ordinal comparison of the lowercased names, so Sort, BinarySearch and that search
        /// must agree on ordering. Before init, entries from AddShortcut and AddDynamicShortcut are
        /// simply appended.
        /// </summary>
        private List<ShortcutHandlerPair> m_HandlerList = new List<ShortcutHandlerPair>();
        private ArrayList m_StateList = new ArrayList();
        /// <summary>
        /// Guards the one-time initialization and the pre-init appends to m_HandlerList, so an add
        /// cannot slip in between the merge and the flag being set.
        /// </summary>
        private object m_InitLockObject = new object();
        /// <summary>
        /// Applied in insertion order; each filter receives the output of the previous one, for
        /// both triggers and state changes.
        /// </summary>
        private List<Filter> m_FilterList = new List<Filter>();
        /// <summary>
        /// Two permits, taken without waiting: at most two drain tasks are started at a time, and
        /// the lock inside the task lets only one of them send.
        /// </summary>
        private Semaphore m_SpacedOutSemaphore = new Semaphore(2, 2);
        /// <summary>
        /// Held by a drain task for the whole send loop, so queued oled_bitmap messages go out one
        /// at a time and in order.
        /// </summary>
        private object m_SpacedOutLock = new object();
        /// <summary>
        /// Pending oled_bitmap commands waiting to be sent with the spacing delay.
        /// </summary>
        private Queue<XElement> m_SpacedOutSurfaceMessages = new Queue<XElement>();

        /// <summary>
        /// Guards the three pre-init buffers below and their replay in HandlePreInitCommands.
        /// </summary>
        private object _PreInitLock = new object();
        /// <summary>
        /// Shortcut handler attachments requested before init, replayed in the order they were
        /// added.
        /// </summary>
        private List<Tuple<string, System.EventHandler<ShortcutEventArgs>>> _PreInitAttachShortcut = new List<Tuple<string, EventHandler<ShortcutEventArgs>>>();
        private List<Tuple<string, EventHandler<FeedbackEventArgs>>> _PreInitAttachState = new List<Tuple<string, EventHandler<FeedbackEventArgs>>>();
        /// <summary>
        /// State sets requested before init, holding only the name, value and sender; the other
        /// SetState options are not kept.
        /// </summary>
        private List<Tuple<string, object, string>> _PreInitSetStates = new List<Tuple<string, object, string>>();

        /// <summary>
        /// Shared instance created on first use by GetShortcuts; it is also the sender
        /// HandleOledRequest passes.
        /// </summary>
        private static Shortcuts m_Shortcuts = null;
        private static object m_InstanceCreationLock = new object();

        public string LogFilePath { get; set; }

        /// <summary>
        /// Updated after each shortcut is logged, so the next logged shortcut can record the sleep
        /// gap since this one.
        /// </summary>
        public DateTime LastShortcutTimestamp { get; private set; }

        /// <summary>
        /// Returns the live name-to-type map, not a copy, so changes made by callers affect how the
        /// configuration is parsed.
        /// </summary>
        public Dictionary<string, Type> TypeDictionary { get => TypeStringDictionary; }

        /// <summary>
        /// Fills TypeStringDictionary by pairing the two arrays index by index, stopping at the
        /// shorter of the two.
        /// </summary>
        public Shortcuts()
        {
            for (int i = 0; i < TypeString.Count() && i < Types.Count(); ++i)
            {
                TypeStringDictionary.Add(TypeString[i], Types[i]);
            }
        }

        public bool IsInitialized { get => m_IsInitialized; }

        public bool IsShuttingDown { get => m_IsShuttingDown; }

        /// <summary>
        /// Null until InitShortcuts has created the server.
        /// </summary>
        public string CurrentSurfaceName { get => m_ShortcutsServer?.CurrentSurfaceName; }

        /// <summary>
        /// Stores the flag and pushes it to the server when one exists; before that the value is
        /// only kept here.
        /// </summary>
        public bool IsEnabled
        {
            get => m_IsEnabled;
            set
            {
                m_IsEnabled = value;
                if (m_ShortcutsServer != null)
                {
                    m_ShortcutsServer.IsEnabled = m_IsEnabled;
                }
            }
        }

        // Shut Down Function to trigger the stop for thread
        public void Shutdown()
        {
            // Only sets the flag: TriggerCommand then rejects new commands and ThreadedAndInvoke
            // commands are skipped, but the background thread keeps looping and Threaded commands
            // already in the queue still run.
            m_IsShuttingDown = true;
        }

        /// <summary>
        /// Reads the configuration once, builds and sorts the handler list, creates the
        /// ShortcutsServer, replays buffered pre-init calls and starts the command thread.
        /// input_response and output_command are handed unchanged to the ShortcutsServer
        /// constructor. Any exception ends the call with a debug message, and m_IsInitialized stays
        /// false if it was thrown before the flag is set.
        /// </summary>
        public void InitShortcuts(string input_response, string output_command, string cfg_filename_path)
        {
            try
            {
                // Runs on every call, including calls made after initialization has already
                // happened.
                IsEnabled = true;
                ArrayList _shortcuts = new ArrayList();

                // Double-checked test: the unlocked check skips the lock on repeat calls, and the
                // inner check stops a second thread that waited on the lock from loading the
                // configuration again.
                if (!m_IsInitialized)
                {
                    lock (m_InitLockObject)
                    {
                        if (!m_IsInitialized)
                        {
                            // When the file is missing, a message box is shown, but the server is
                            // still created and the instance is still marked initialized, with
                            // only the shortcuts added before init.
                            if (File.Exists(cfg_filename_path))
                            {
                                var preInitList = new List<ShortcutHandlerPair>();
                                // XElement.Load throws on malformed XML; the outer catch handles
                                // it and the instance is left uninitialized.
                                var shortcuts_element = XElement.Load(cfg_filename_path);
                                if (shortcuts_element != null && shortcuts_element.Name == "shortcuts")
                                {
                                    // The three checks are case-insensitive; an absent attribute
                                    // casts to null and matches none of them, and an unrecognized
                                    // value also leaves _DefaultProcessing as it was (Immediate
                                    // unless changed).
                                    if (string.Equals("threaded_and_invoke", (string)shortcuts_element.Attribute("shortcuts_processing"), StringComparison.OrdinalIgnoreCase))
                                    {
                                        _DefaultProcessing = ShortcutProcessing.ThreadedAndInvoke;
                                    }
                                    if (string.Equals("threaded", (string)shortcuts_element.Attribute("shortcuts_processing"), StringComparison.OrdinalIgnoreCase))
                                    {
                                        _DefaultProcessing = ShortcutProcessing.Threaded;
                                    }
                                    if (string.Equals("immediate", (string)shortcuts_element.Attribute("shortcuts_processing"), StringComparison.OrdinalIgnoreCase))
                                    {
                                        _DefaultProcessing = ShortcutProcessing.Immediate;
                                    }

                                    // Only direct "shortcut" and "group" children are read; any
                                    // other element at this level is ignored.
                                    foreach (var shortcut_entity in shortcuts_element.Elements())
                                    {
                                        if (shortcut_entity.Name == "shortcut")
                                        {
                                            ShortcutProperties shortcutProperties = new ShortcutProperties();
                                            // NotSpecified makes TriggerCommand and
                                            // ProcessCommands fall back to _DefaultProcessing for
                                            // this shortcut.
                                            shortcutProperties.DefaultProcessing = ShortcutProcessing.NotSpecified;
                                            string strMaximum = null;
                                            string strMinimum = null;
                                            // web_access and is_toggle are true only when the
                                            // value is "true" in any case; supports_logging is
                                            // true unless the value is exactly "false" in any
                                            // case, so a missing attribute keeps logging on.
                                            shortcutProperties.HasWebAccess = shortcut_entity.Attribute("web_access") != null && shortcut_entity.Attribute("web_access").Value.ToLower().Equals("true");
                                            shortcutProperties.IsToggle = shortcut_entity.Attribute("is_toggle") != null && shortcut_entity.Attribute("is_toggle").Value.ToLower().Equals("true");
                                            shortcutProperties.SupportsLogging = shortcut_entity.Attribute("supports_logging") != null ? !(shortcut_entity.Attribute("supports_logging").Value.ToLower().Equals("false")) : true;
                                            // Bounds are kept as text here and only parsed once a
                                            // concrete shortcut_type is known, using that type's
                                            // TypeConverter.
                                            strMaximum = (string)shortcut_entity.Attribute("maximum");
                                            strMinimum = (string)shortcut_entity.Attribute("minimum");
                                            object max = null;
                                            object min = null;
                                            // if the shortcut has processing setting and it's valid, set it
                                            // otherwise, it'll use the default value
                                            string shortcutProcess = (string)shortcut_entity.Attribute("shortcuts_processing");
                                            // An empty or unrecognized per-shortcut value leaves
                                            // NotSpecified, so the global default applies.
                                            if (!string.IsNullOrEmpty(shortcutProcess))
                                            {
                                                if (string.Equals(shortcutProcess, "threaded", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    shortcutProperties.DefaultProcessing = ShortcutProcessing.Threaded;
                                                }
                                                if (string.Equals(shortcutProcess, "immediate", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    shortcutProperties.DefaultProcessing = ShortcutProcessing.Immediate;
                                                }
                                                if (string.Equals(shortcutProcess, "threaded_and_invoke", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    shortcutProperties.DefaultProcessing = ShortcutProcessing.ThreadedAndInvoke;
                                                }
                                            }
                                            // "dynamic" marks a dynamic dictionary shortcut; a
                                            // known type name sets a fixed type; any other value
                                            // leaves ShortcutType unset, which turns off type
                                            // checking and clamping in TriggerCommand.
                                            if (shortcut_entity.Attribute("shortcut_type") != null)
                                            {
                                                if ("dynamic".Equals(shortcut_entity.Attribute("shortcut_type").Value, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    shortcutProperties.ShortcutType = new ShortcutType(true);
                                                }
                                                else if (TypeStringDictionary.Keys.Contains(shortcut_entity.Attribute("shortcut_type").Value))
                                                {
                                                    shortcutProperties.ShortcutType = new ShortcutType(TypeStringDictionary[shortcut_entity.Attribute("shortcut_type").Value]);
                                                    // A bound that fails to parse becomes null, which
                                                    // turns off that side of the clamp:
                                                    // shortcut_type="int", maximum="100", minimum="abc"
                                                    // gives max 100 and min null.
                                                    TypeConverter typeConverter = TypeDescriptor.GetConverter(shortcutProperties.ShortcutType.Type);
                                                    if (typeConverter != null)
                                                    {
                                                        if (strMaximum != null)
                                                        {
                                                            try
                                                            {
                                                                max = typeConverter.ConvertFromString(strMaximum);
                                                            }
                                                            catch
                                                            {
                                                                max = null;
                                                            }
                                                        }
                                                        if (strMinimum != null)
                                                        {
                                                            try
                                                            {
                                                                min = typeConverter.ConvertFromString(strMinimum);
                                                            }
                                                            catch
                                                            {
                                                                min = null;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // An unknown state_type name is ignored, so SetState
                                            // does no type check for this shortcut.
                                            if (shortcut_entity.Attribute("state_type") != null && TypeStringDictionary.Keys.Contains(shortcut_entity.Attribute("state_type").Value))
                                            {
                                                shortcutProperties.StateType = new ShortcutType(TypeStringDictionary[shortcut_entity.Attribute("state_type").Value]);
                                            }

                                            // A shortcut_dictionary element replaces any
                                            // ShortcutType set from the shortcut_type attribute
                                            // with a typed dictionary of its entry keys.
                                            if (shortcut_entity.Element("shortcut_dictionary") != null)
                                            {
                                                Dictionary<string, Type> typesDictionary = new Dictionary<string, Type>();
                                                foreach (var entry_element in shortcut_entity.Element("shortcut_dictionary").Elements("entry"))
                                                {
                                                    if (entry_element.Attribute("key") != null && entry_element.Attribute("type") != null)
                                                    {
                                                        // Entries missing key or type are skipped, but an
                                                        // unknown type name throws KeyNotFoundException and
                                                        // a repeated key throws ArgumentException; either
                                                        // one reaches the outer catch and ends the whole
                                                        // initialization.
                                                        typesDictionary.Add(entry_element.Attribute("key").Value, TypeStringDictionary[entry_element.Attribute("type").Value]);
                                                    }
                                                }
                                                shortcutProperties.ShortcutType = new ShortcutType(typesDictionary);
                                            }

                                            // Keys flagged with state_key="true" in the state
                                            // dictionary; an empty list when there is no
                                            // state_dictionary element.
                                            List<string> stateKeys = new List<string>();

                                            if (shortcut_entity.Element("state_dictionary") != null)
                                            {
                                                Dictionary<string, Type> typesDictionary = new Dictionary<string, Type>();
                                                foreach (var entry_element in shortcut_entity.Element("state_dictionary").Elements("entry"))
                                                {
                                                    if (entry_element.Attribute("key") != null && entry_element.Attribute("type") != null)
                                                    {
                                                        typesDictionary.Add(entry_element.Attribute("key").Value, TypeStringDictionary[entry_element.Attribute("type").Value]);

                                                        if (entry_element.Attribute("state_key") != null && string.Equals("true", entry_element.Attribute("state_key").Value, StringComparison.OrdinalIgnoreCase))
                                                        {
                                                            stateKeys.Add(entry_element.Attribute("key").Value);
                                                        }
                                                    }
                                                }
                                                shortcutProperties.ShortcutType = new ShortcutType(typesDictionary);
                                            }

                                            // The stored name is lowercased to match
                                            // FindShortcutHandlerPair's lookup; a shortcut element
                                            // with no name attribute throws here and aborts
                                            // initialization through the outer catch.
                                            ShortcutHandlerPair shp = new ShortcutHandlerPair(shortcut_entity.Attribute("name").Value.ToLower(), shortcutProperties);
                                            // A web-accessible shortcut whose initial state is a
                                            // bool gets a false value pushed to web listeners
                                            // straight away, sent as "default".
                                            if (shp.GetState() is bool && shp.Properties.HasWebAccess)
                                            {
                                                UpdateStateWebPage?.Invoke(this, new FeedbackEventArgs
                                                {
                                                    ShortcutName = shp.Shortcut,
                                                    Value = false,
                                                    SenderName = "default"
                                                });
                                            }

                                            shp.Maximum = max;
                                            shp.Minimum = min;
                                            shp.StateKeys = stateKeys;
                                            // The handler list gets the lowercased name, while
                                            // _shortcuts, which goes to the server, keeps the name
                                            // as written in the file.
                                            preInitList.Add(shp);
                                            _shortcuts.Add(shortcut_entity.Attribute("name").Value);
                                        }
                                        else if (shortcut_entity.Name == "group")
                                        {
                                            // Prefixes are gathered in a first pass, so prefix
                                            // elements may appear after suffix elements. Each
                                            // suffix then yields one shortcut per prefix, named
                                            // prefix + suffix: prefixes "a_" and "b_" with suffix
                                            // "zoom" give "a_zoom" and "b_zoom".
                                            List<string> prefixes = new List<string>();
                                            foreach (var shortcutGroupEntity in shortcut_entity.Elements())
                                            {
                                                if (shortcutGroupEntity.Name == "prefix")
                                                {
                                                    prefixes.Add(shortcutGroupEntity.Attribute("name").Value);
                                                }
                                            }
                                            foreach (var shortcutGroupEntity in shortcut_entity.Elements())
                                            {
                                                if (shortcutGroupEntity.Name == "suffix")
                                                {
                                                    foreach (var prefix in prefixes)
                                                    {
                                                        // All attributes and child elements for the combined
                                                        // shortcut come from the suffix element; the prefix
                                                        // supplies only the start of the name.
                                                        string comboName = prefix + shortcutGroupEntity.Attribute("name").Value;
                                                        ShortcutProperties shortcutProperties = new ShortcutProperties();
                                                        shortcutProperties.DefaultProcessing = ShortcutProcessing.NotSpecified;
                                                        string strMaximum = null;
                                                        string strMinimum = null;
                                                        shortcutProperties.HasWebAccess = shortcutGroupEntity.Attribute("web_access") != null && shortcutGroupEntity.Attribute("web_access").Value.ToLower().Equals("true");
                                                        shortcutProperties.IsToggle = shortcutGroupEntity.Attribute("is_toggle") != null && shortcutGroupEntity.Attribute("is_toggle").Value.ToLower().Equals("true");
                                                        shortcutProperties.SupportsLogging = shortcutGroupEntity.Attribute("supports_logging") != null ? !(shortcutGroupEntity.Attribute("supports_logging").Value.ToLower().Equals("false")) : true;
                                                        strMaximum = (string)shortcutGroupEntity.Attribute("maximum");
                                                        strMinimum = (string)shortcutGroupEntity.Attribute("minimum");
                                                        object max = null;
                                                        object min = null;
                                                        // if the shortcut has processing setting and it's valid, set it
                                                        // otherwise, it'll use the default value
                                                        string shortcutProcess = (string)shortcutGroupEntity.Attribute("shortcuts_processing");
                                                        if (!string.IsNullOrEmpty(shortcutProcess))
                                                        {
                                                            if (string.Equals(shortcutProcess, "threaded", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                shortcutProperties.DefaultProcessing = ShortcutProcessing.Threaded;
                                                            }
                                                            if (string.Equals(shortcutProcess, "immediate", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                shortcutProperties.DefaultProcessing = ShortcutProcessing.Immediate;
                                                            }
                                                            if (string.Equals(shortcutProcess, "threaded_and_invoke", StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                shortcutProperties.DefaultProcessing = ShortcutProcessing.ThreadedAndInvoke;
                                                            }
                                                        }
                                                        if (shortcutGroupEntity.Attribute("shortcut_type") != null)
                                                        {
                                                            if ("dynamic".Equals(shortcutGroupEntity.Attribute("shortcut_type").Value, StringComparison.OrdinalIgnoreCase))
                                                            {
                                                                shortcutProperties.ShortcutType = new ShortcutType(true);
                                                            }
                                                            else if (TypeStringDictionary.Keys.Contains(shortcutGroupEntity.Attribute("shortcut_type").Value))
                                                            {
                                                                shortcutProperties.ShortcutType = new ShortcutType(TypeStringDictionary[shortcutGroupEntity.Attribute("shortcut_type").Value]);
                                                                TypeConverter typeConverter = TypeDescriptor.GetConverter(shortcutProperties.ShortcutType.Type);
                                                                if (typeConverter != null)
                                                                {
                                                                    if (strMaximum != null)
                                                                    {
                                                                        try
                                                                        {
                                                                            max = typeConverter.ConvertFromString(strMaximum);
                                                                        }
                                                                        catch
                                                                        {
                                                                            max = null;
                                                                        }
                                                                    }
                                                                    if (strMinimum != null)
                                                                    {
                                                                        try
                                                                        {
                                                                            min = typeConverter.ConvertFromString(strMinimum);
                                                                        }
                                                                        catch
                                                                        {
                                                                            min = null;
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }

                                                        if (shortcutGroupEntity.Attribute("state_type") != null && TypeStringDictionary.Keys.Contains(shortcutGroupEntity.Attribute("state_type").Value))
                                                        {
                                                            shortcutProperties.StateType = new ShortcutType(TypeStringDictionary[shortcutGroupEntity.Attribute("state_type").Value]);
                                                        }

                                                        if (shortcutGroupEntity.Element("shortcut_dictionary") != null)
                                                        {
                                                            Dictionary<string, Type> typesDictionary = new Dictionary<string, Type>();
                                                            foreach (var entry_element in shortcutGroupEntity.Element("shortcut_dictionary").Elements("entry"))
                                                            {
                                                                if (entry_element.Attribute("key") != null && entry_element.Attribute("type") != null)
                                                                {
                                                                    typesDictionary.Add(entry_element.Attribute("key").Value, TypeStringDictionary[entry_element.Attribute("type").Value]);
                                                                }
                                                            }
                                                            shortcutProperties.ShortcutType = new ShortcutType(typesDictionary);
                                                        }

                                                        List<string> stateKeys = new List<string>();

                                                        if (shortcutGroupEntity.Element("state_dictionary") != null)
                                                        {
                                                            Dictionary<string, Type> typesDictionary = new Dictionary<string, Type>();
                                                            foreach (var entry_element in shortcutGroupEntity.Element("state_dictionary").Elements("entry"))
                                                            {
                                                                if (entry_element.Attribute("key") != null && entry_element.Attribute("type") != null)
                                                                {
                                                                    typesDictionary.Add(entry_element.Attribute("key").Value, TypeStringDictionary[entry_element.Attribute("type").Value]);

                                                                    if (entry_element.Attribute("state_key") != null && string.Equals("true", entry_element.Attribute("state_key").Value, StringComparison.OrdinalIgnoreCase))
                                                                    {
                                                                        stateKeys.Add(entry_element.Attribute("key").Value);
                                                                    }
                                                                }
                                                            }
                                                            shortcutProperties.ShortcutType = new ShortcutType(typesDictionary);
                                                        }

                                                        ShortcutHandlerPair shp = new ShortcutHandlerPair(comboName.ToLower(), shortcutProperties);
                                                        if (shp.GetState() is bool && shp.Properties.HasWebAccess)
                                                        {
                                                            UpdateStateWebPage?.Invoke(this, new FeedbackEventArgs
                                                            {
                                                                ShortcutName = shp.Shortcut,
                                                                Value = false,
                                                                SenderName = "default"
                                                            });
                                                        }

                                                        shp.Maximum = max;
                                                        shp.Minimum = min;
                                                        shp.StateKeys = stateKeys;
                                                        preInitList.Add(shp);
                                                        _shortcuts.Add(comboName);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // failed to load shortcuts xml; nothing to do
                                    Utilities.FrameworkDebugOutput("Failed to load shortcuts XML", "WPF");
                                }
                                // m_HandlerList holds the shortcuts added through AddShortcut or
                                // AddDynamicShortcut before init.
                                Utilities.FrameworkDebugOutput("Number of Shortcut Handlers in temp list: " + m_HandlerList.Count().ToString(), "SHP");
                                Utilities.FrameworkDebugOutput("Number of Shortcut Handlers in preinit list: " + preInitList.Count().ToString(), "SHP");
                                // Configuration entries come first, so when Distinct drops entries
                                // that ShortcutHandlerPair's equality treats as the same, the
                                // configuration entry is the one kept.
                                preInitList.AddRange(m_HandlerList);
                                m_HandlerList = preInitList.Distinct().ToList();
                                Utilities.FrameworkDebugOutput("Number of Shortcut Handlers: " + m_HandlerList.Count().ToString(), "SHP");
                                // Sorting here sets up the ordering that binary search relies on
                                // in FindShortcutHandlerPair, AddShortcut and AddDynamicShortcut.
                                m_HandlerList.Sort();
                            }
                            else
                            {
                                // On this branch the handler list is left as the pre-init adds
                                // built it, without the merge or the sort above.
                                Utilities.FrameworkDebugOutput("Shortcuts XML not found.", "WPF");
                                MessageBox.Show("Shortcuts XML not found.");
                            }

                            // The server gets the names as written in the configuration, not the
                            // lowercased forms.
                            m_ShortcutsServer = new ShortcutsServer(input_response, output_command, _shortcuts, this);
                            m_ShortcutsServer.FullStateChanged += OnShortcutsServerFullStateChanged;

                            // Creates server states for names that AddShortcut queued while the
                            // server did not yet exist.
                            foreach (string state in m_StatesToCreateOnInitialized)
                            {
                                m_ShortcutsServer.AddState(state);
                            }

                            // Set before the replay so the replayed AttachToShortcut,
                            // AttachToStateChange and SetState calls take their initialized paths
                            // instead of buffering again.
                            m_IsInitialized = true;

                            HandlePreInitCommands();

                            ShortcutsInitialized?.Invoke(this, EventArgs.Empty);
                        }
                        
                        //setting up thread to do all the work
                        Thread thread = new Thread(CommandThreadProc) { Name = "UI.Shortcuts", Priority = ThreadPriority.Normal, IsBackground = true };
                        // The command thread is a background thread, so it does not keep the
                        // process alive; it loops over ProcessCommands for the rest of the
                        // process.
                        thread.Start();
                    }
                }
            }
            catch (Exception exc)
            {
                // Exceptions are only logged; callers get no signal, so IsInitialized is the way
                // to tell whether the call succeeded.
                Utilities.FrameworkDebugOutput("Failed to InitShortcuts Exception Thrown: " + exc.ToString(), "WPF");
            }
        }

        private void OnShortcutsServerFullStateChanged(object sender, EventArgs e)
        {
            FullStateChanged?.Invoke(this, EventArgs.Empty);
        }

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

        /// <summary>
        /// Registers a shortcut with a dynamic dictionary type and no state type, and does not
        /// create a server state. It returns false only when a shortcut that compares equal is
        /// already in the sorted list; before init, names are appended without a duplicate check
        /// and left to the Distinct step in InitShortcuts.
        /// </summary>
        public bool AddDynamicShortcut(string shortcut)
        {
            var shp = new ShortcutHandlerPair(shortcut.ToLower(), new ShortcutProperties()
            {
                ShortcutType = new ShortcutType(true),
                StateType = null,
                IsToggle = false,
                SupportsLogging = true,
                DefaultProcessing = ShortcutProcessing.NotSpecified
            });
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
            int idx = -1;
            if (m_IsInitialized)
            {
                // BinarySearch returns the index when found, or the bitwise complement of the
                // insertion point: a miss that belongs at position 3 returns ~3 = -4.
                idx = m_HandlerList.BinarySearch(shp);
            }

            if (idx < 0)
            {
                if (m_IsInitialized)
                {
                    // Item not found, idx is complement of where it should be inserted so we can get proper order.
                    idx = ~idx;
                    m_HandlerList.Insert(idx, shp);
                }
                else
                {
                    // Initialization may finish between the unlocked check and getting the lock,
                    // so the flag is checked again; idx is still -1 here, so ~idx gives 0 and the
                    // entry is inserted at the front of the list.
                    lock (m_InitLockObject)
                    {
                        if (m_IsInitialized)
                        {
                            // Item not found, idx is complement of where it should be inserted so we can get proper order.
                            idx = ~idx;
                            m_HandlerList.Insert(idx, shp);
                        }
                        else
                        {
                            // Appended unsorted; InitShortcuts merges and sorts these entries.
                            m_HandlerList.Add(shp);
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword

        /// <summary>
        /// Same insertion rules as AddDynamicShortcut, but with fixed shortcut and state types and
        /// no bounds, and it also creates a server state, or queues one if the server does not
        /// exist yet.
        /// </summary>
        public bool AddShortcut(string shortcut, Type shortcut_type, Type state_type)
        {
            var shp = new ShortcutHandlerPair(shortcut.ToLower(), new ShortcutProperties()
            {
                ShortcutType = new ShortcutType(shortcut_type),
                StateType = new ShortcutType(state_type),
                IsToggle = false,
                SupportsLogging = true,
                DefaultProcessing = ShortcutProcessing.NotSpecified
            });
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword
            int idx = -1;
            if (m_IsInitialized)
            {
                idx = m_HandlerList.BinarySearch(shp);
            }

            if (idx < 0)
            {
                if (m_IsInitialized)
                {
                    // Item not found, idx is complement of where it should be inserted so we can get proper order.
                    idx = ~idx;
                    m_HandlerList.Insert(idx, shp);
                }
                else
                {
                    lock (m_InitLockObject)
                    {
                        if (m_IsInitialized)
                        {
                            // Item not found, idx is complement of where it should be inserted so we can get proper order.
                            idx = ~idx;
                            m_HandlerList.Insert(idx, shp);
                        }
                        else
                        {
                            m_HandlerList.Add(shp);
                        }
                    }
                }

                // The server state uses the name as passed, while the handler list holds the
                // lowercased name.
                if (m_ShortcutsServer != null)
                {
                    m_ShortcutsServer.AddState(shortcut);
                }
                else
                {
                    m_StatesToCreateOnInitialized.Add(shortcut);
                }

            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs after a handler has been invoked, whether immediately or from the queue. Delegated
        /// commands and names with the bypass prefix skip logging, recording and macro forwarding;
        /// the surface macro check and the feedback trace always run.
        /// </summary>
        private void PerformShortcutPostProcessing(ShortcutCommand command, bool rc, bool isLogged)
        {
            if (!command.Args.Delegated && !command.Args.ShortcutName.StartsWith(BypassRecordPrefix))
            {
                if (!rc)
                {
                    Utilities.FrameworkDebugOutput("Shortcut Unhandled: " + command.Args.ShortcutName);
                }
                // The gap is measured from the last logged shortcut; for the first one since
                // start-up it is measured from DateTime.MinValue, giving a very large sleep value.
                TimeSpan deltaTimeStamp = DateTime.Now.Subtract(LastShortcutTimestamp);
                if (isLogged && (m_Logger != null))
                {
                    m_Logger.LogSleep((long)deltaTimeStamp.TotalMilliseconds);
                    m_Logger.LogShortcut(command.Args);
                    LastShortcutTimestamp = DateTime.Now;
                }

                if (isLogged)
                {
                    // SendShortcutToMacro checks SupportsLogging and IsLogged again, so a shortcut
                    // with logging turned off is not recorded even though it reached this point.
                    SendShortcutToMacro(command.Shortcut, command.Args);
                }
            }

            SendShortcutToMacroSurfaceManager(command.Shortcut, command.Args);

            // Dictionary values are flattened to "key: value " pairs, so {x:1, y:2} becomes "x: 1
            // y: 2 ".
            string value = command.Args.Value == null ? "null" : command.Args.Value.ToString();
            if (command.Args.Value != null && command.Args.Value.GetType() == typeof(Dictionary<string, object>))
            {
                value = "";
                foreach (var kvp in (Dictionary<string, object>)command.Args.Value)
                {
                    value = value + kvp.Key + ": " + kvp.Value?.ToString() + " ";
                }
            }

            if (IsShortcutsFeedbackEnabled())
            {
                Utilities.FrameworkDebugOutput("Shortcut Triggered: " + command.Args.ShortcutName + "(" + value + ")", "SCUTALL");
            }
        }

        /// <summary>
        /// Shared path for every TriggerShortcut overload. It returns false when not initialized,
        /// shutting down, handled by a filter, or when no shortcut has the name; otherwise it
        /// returns true once the command has either run or been queued, so the handler's own result
        /// never reaches the caller.
        /// </summary>
        private bool TriggerCommand(ShortcutCommand command)
        {
            if (!m_IsInitialized || m_IsShuttingDown)
            {
                if (!m_IsInitialized)
                {
                    Utilities.FrameworkDebugOutput("Shortcut received and ignored. Too early: " + command.Shortcut, "SCUTALL");
                }
                return false;
            }

            string shortcut = command.Shortcut;
            bool rc;
            string value;

            ShortcutProcessing sdefault;
            ShortcutProcessing sprocessing;

            // Filters may replace the args object outright; the final result is what gets checked
            // and dispatched.
            foreach (var filter in m_FilterList)
            {
                command.Args = filter.FilterShortcut(command.Args);
            }
            // A filter that sets Handled consumes the command: nothing runs and the caller gets
            // false.
            if (command.Args.Handled)
            {
                return false;
            }

            // Cleared before dispatch; a handler can set it again to keep
            // PerformShortcutPostProcessing from logging and recording the command.
            command.Args.Delegated = false;

            value = command.Args.Value == null ? "null" : command.Args.Value.ToString();

            var shp = FindShortcutHandlerPair(shortcut);
            command.Args.ShortcutHandlerPair = shp;
            if (shp == null)
            {
                NotificationSystem.Instance.AddMessage($"Shortcut Not Found: {shortcut}", PriorityLevel.Low);
                return false;
            }

            // determine expected shortcut processing type 
            sdefault = shp.Properties.DefaultProcessing == ShortcutProcessing.NotSpecified ? _DefaultProcessing : shp.Properties.DefaultProcessing;
            sprocessing = command.SProcessing == ShortcutProcessing.NotSpecified ? sdefault : command.SProcessing;

            // A value that cannot be converted to the declared type is only logged: it is passed
            // on unchanged and not clamped.
            if (shp.Properties.ShortcutType != null && command.Args.Value != null && !WpfUtilities.AreTypesConvertable(shp.Properties.ShortcutType.Type, command.Args.Value.GetType()))
            {
                string shouldBe = shp.Properties.ShortcutType.Type.ToString();
                string isActually = command.Args.Value.GetType().ToString();
                Utilities.FrameworkDebugOutput("Wrong type for shortcut: " + shp.Shortcut + "(" + value + "),expecting " + shouldBe + "  got " + isActually, "SCUT");
            }
            else
            {
                // Clamping happens only here; values that the queued path triggers are clamped
                // before they are queued.
                command.Args.Value = CoerceShortcutValue(command.Args, shp);
            }

            // For fixed (non-dynamic) dictionary shortcuts, every key in the value must be
            // declared; an extra key or a non-dictionary value is logged but still dispatched.
            // Declared keys that are missing from the value are not checked.
            if (shp.Properties.ShortcutType != null && shp.Properties.ShortcutType.Type == typeof(Dictionary<string, object>) && !shp.Properties.ShortcutType.IsDynamicDictionary)
            {
                bool bTypesMatch = command.Args.Value != null && command.Args.Value.GetType() == typeof(Dictionary<string, object>);
                if (bTypesMatch)
                {
                    foreach (KeyValuePair<string, object> kvp in (Dictionary<string, object>)command.Args.Value)
                    {
                        if (!shp.Properties.ShortcutType.DictionaryTypes.ContainsKey(kvp.Key))
                        {
                            bTypesMatch = false;
                            break;
                        }
                    }
                }
                if (!bTypesMatch)
                {
                    Utilities.FrameworkDebugOutput("Wrong types for shortcut: " + shp.Shortcut, "SCUT");
                }
            }

            // rc is read after InvokeIfNecessary returns, so post-processing here gets the
            // handler's result only if that call has finished the delegate by then.
            if (sprocessing == ShortcutProcessing.Immediate && !m_IsShuttingDown)
            {
                rc = false;
                NetUtilities.InvokeIfNecessary(() =>
                {
                    rc = shp.TriggerShortcut(command.Args);
                });

                // the shortcut was already triggered at this point
                PerformShortcutPostProcessing(command, rc, command.Args.IsLogged);
            }
            else if (!m_IsShuttingDown)
            {
                // Queued commands are looked up again and their mode worked out again on the
                // command thread; no further clamping happens there.
                _CommandQueue.Add(command);
            }

            return true;
        }

        /// <summary>
        /// Logged trigger with no value.
        /// </summary>
        public bool TriggerShortcut(string shortcut)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = new ShortcutEventArgs();
            command.Args.ShortcutName = shortcut;
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            // IsLogged true makes post-processing log the shortcut and forward it to the macro
            // recorder.
            command.Args.IsLogged = true;
            return TriggerCommand(command);
        }

        public bool TriggerShortcut(string shortcut, object value)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = new ShortcutEventArgs();
            command.Args.ShortcutName = shortcut;
            command.Args.Value = value;
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            command.Args.IsLogged = true;
            return TriggerCommand(command);
        }

        /// <summary>
        /// Uses the caller's args object, overwriting its ShortcutName, and the caller's IsLogged
        /// is kept.
        /// </summary>
        public bool TriggerShortcut(string shortcut, ShortcutEventArgs e)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = e;
            command.Args.ShortcutName = shortcut;
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            command.Args.IsLogged = e.IsLogged;
            return TriggerCommand(command);
        }

        /// <summary>
        /// With asPlugin the shortcut arrives as from an outside controller (sender "external"),
        /// as the recorders' plug-in buttons send it.
        /// </summary>
        public bool TriggerShortcut(string shortcut, ShortcutEventArgs e, bool isLogged = true, bool asPlugin = false)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = e;
            command.Args.ShortcutName = shortcut;
            // SenderName is changed only when asPlugin is set; otherwise the caller's sender stays
            // on the args.
            if (asPlugin)
                command.Args.SenderName = "external";
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            command.Args.IsLogged = isLogged;
            return TriggerCommand(command);
        }

        /// <summary>
        /// A mode other than NotSpecified overrides both the shortcut's configured mode and the
        /// global default.
        /// </summary>
        public bool TriggerShortcut(string shortcut, ShortcutEventArgs e, ShortcutProcessing sprocessing)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = e;
            command.Args.ShortcutName = shortcut;
            command.Shortcut = shortcut;
            command.SProcessing = sprocessing;
            command.Args.IsLogged = e.IsLogged;
            return TriggerCommand(command);
        }

        public bool TriggerShortcut(string shortcut, ShortcutEventArgs e, ShortcutProcessing sprocessing, bool isLogged)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = e;
            command.Args.ShortcutName = shortcut;
            command.Shortcut = shortcut;
            command.SProcessing = sprocessing;
            command.Args.IsLogged = isLogged;
            return TriggerCommand(command);
        }

        /// <summary>
        /// NoLog overloads set IsLogged false, so the handler still runs but nothing is logged,
        /// recorded or sent to the macro recorder.
        /// </summary>
        public bool TriggerShortcutNoLog(string shortcut)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = new ShortcutEventArgs();
            command.Args.ShortcutName = shortcut;
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            command.Args.IsLogged = false;
            return TriggerCommand(command);
        }

        public bool TriggerShortcutNoLog(string shortcut, object value)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = new ShortcutEventArgs();
            command.Args.ShortcutName = shortcut;
            command.Args.Value = value;
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            command.Args.IsLogged = false;
            return TriggerCommand(command);
        }

        /// <summary>
        /// Writes ShortcutName and IsLogged = false onto the caller's own args object.
        /// </summary>
        public bool TriggerShortcutNoLog(string shortcut, ShortcutEventArgs e)
        {
            ShortcutCommand command = default(ShortcutCommand);
            command.Args = e;
            command.Args.ShortcutName = shortcut;
            command.Shortcut = shortcut;
            command.SProcessing = ShortcutProcessing.NotSpecified;
            command.Args.IsLogged = false;
            return TriggerCommand(command);
        }

        /// <summary>
        /// Awaited by an async handler: the trigger that runs the handler returns at once and frees
        /// its slot (ShortcutHandlerPair.MaxTriggerSyncs), and the handler goes on afterwards.
        /// </summary>
        public async Task ReleaseShortcutHeld()
        {
            // Task.Yield makes the awaiting method hand control back to its caller here and
            // continue later as a separate continuation.
            await Task.Yield();
        }

        /// <summary>
        /// Never exits; PerformActionAndLogExceptions logs any exception from one pass, and the
        /// loop goes straight on to the next.
        /// </summary>
        protected void CommandThreadProc()
        {
            while (true)
            {
                ExceptionLogger.PerformActionAndLogExceptions(ProcessCommands);
            }
        }

        /// <summary>
        /// One pass of the consumer. Before init it sleeps 400 ms and returns, so the outer loop
        /// polls; after that it blocks on Take until a command arrives.
        /// </summary>
        protected void ProcessCommands()
        {
            if(!m_IsInitialized)
            {
                Thread.Sleep(400);
                return;
            }
            ShortcutCommand command = _CommandQueue.Take();
            // A default ShortcutCommand has null Args; such an entry is dropped.
            if (command.Args == null)
            {
                return;
            }
            string shortcut = command.Args.ShortcutName;
            // Looks the handler up by the args' name rather than command.Shortcut, so a filter
            // that renamed the shortcut in TriggerCommand changes which handler runs here.
            var shp = FindShortcutHandlerPair(shortcut);
            if (shp == null)
            {
                NotificationSystem.Instance.AddMessage($"Shortcut Not Found: {shortcut}", PriorityLevel.Low);
                return;
            }

            // determine expected shortcut processing type 
            ShortcutProcessing sdefault = shp.Properties.DefaultProcessing == ShortcutProcessing.NotSpecified ? _DefaultProcessing : shp.Properties.DefaultProcessing;
            ShortcutProcessing sprocessing = command.SProcessing == ShortcutProcessing.NotSpecified ? sdefault : command.SProcessing;

            bool rc = false;
            // ThreadedAndInvoke is skipped when there is no WPF Application, the dispatcher has
            // begun shutting down, or Shutdown was called; exceptions thrown inside the invoke are
            // swallowed, leaving rc false. Post-processing still runs in every case.
            if (sprocessing == ShortcutProcessing.ThreadedAndInvoke)
            {
                if (Application.Current != null)
                {
                    if (!Application.Current.Dispatcher.HasShutdownStarted && !m_IsShuttingDown)
                    {
                        try
                        {
                            Framework.UI.NetUtilities.InvokeIfNecessary(() =>
                            {
                                rc = shp.TriggerShortcut(command.Args);
                            });
                        }
                        catch { }
                    }
                }
            }
            else
            {
                // Threaded handlers run directly on this background thread, even after Shutdown
                // has been called.
                rc = shp.TriggerShortcut(command.Args);
            }

            PerformShortcutPostProcessing(command, rc, command.Args.IsLogged);
        }

        /// <summary>
        /// Clamps int, long and double values to the configured bounds, only when the value and the
        /// bound have exactly that runtime type. With an int shortcut and maximum 100, 150 becomes
        /// 100, but a long 150 passes unchanged. Maximum is checked first, and other types are
        /// returned as they are.
        /// </summary>
        private object CoerceShortcutValue(ShortcutEventArgs sargs, ShortcutHandlerPair shp)
        {
            object _value = sargs.Value;

            if (shp.Properties.ShortcutType != null)
            {
                if (shp.Properties.ShortcutType.Type == typeof(int))
                {
                    if (shp.Maximum != null && shp.Maximum is int && sargs.Value is int && (int)sargs.Value > (int)shp.Maximum)
                    {
                        _value = shp.Maximum;
                    }
                    else if (shp.Minimum != null && shp.Minimum is int && sargs.Value is int && (int)sargs.Value < (int)shp.Minimum)
                    {
                        _value = shp.Minimum;
                    }
                }
                else if (shp.Properties.ShortcutType.Type == typeof(long))
                {
                    if (shp.Maximum != null && shp.Maximum is long && sargs.Value is long && (long)sargs.Value > (long)shp.Maximum)
                    {
                        _value = shp.Maximum;
                    }
                    else if (shp.Minimum != null && shp.Minimum is long && sargs.Value is long && (long)sargs.Value < (long)shp.Minimum)
                    {
                        _value = shp.Minimum;
                    }
                }
                else if (shp.Properties.ShortcutType.Type == typeof(double))
                {
                    if (shp.Maximum != null && shp.Maximum is double && sargs.Value is double && (double)sargs.Value > (double)shp.Maximum)
                    {
                        _value = shp.Maximum;
                    }
                    else if (shp.Minimum != null && shp.Minimum is double && sargs.Value is double && (double)sargs.Value < (double)shp.Minimum)
                    {
                        _value = shp.Minimum;
                    }
                }
            }
            return _value;
        }

        /// <summary>
        /// Maps a numeric value onto 0..1 between the shortcut's minimum and maximum, clamping
        /// first: with min 0 and max 200, 50 gives 0.25 and 300 gives 1.0. If either bound is
        /// missing, the shortcut is unknown or the value is not double, long or int, the raw value
        /// is returned.
        /// </summary>
        public object GetNormalizedShortcutValue(ShortcutEventArgs sargs)
        {
            var shp = FindShortcutHandlerPair(sargs.ShortcutName);
            object _value = sargs.Value;
            if (shp != null && shp.Minimum != null && shp.Maximum != null)
            {
                if ((sargs.Value is double) || (sargs.Value is long) || (sargs.Value is int))
                {
                    double value = Convert.ToDouble(sargs.Value);
                    double min = Convert.ToDouble(shp.Minimum);
                    double max = Convert.ToDouble(shp.Maximum);
                    double range = (max - min);
                    // Equal bounds return an int 0 rather than a double.
                    if (range == 0) return 0;
                    double value_calc = value < min ? min : value > max ? max : value;
                    // A value at or below min gives 0.0; with min -10, max 10 and value 0 the
                    // result is 0.5.
                    if (value_calc == min) return 0.0;
                    return (value_calc - min) / range;
                }
            }
            return _value;
        }

        /// <summary>
        /// Only "surface_macro" and "record_surface_macro" are forwarded, as a Surface gesture
        /// element sent to "Macro|surface:manager" with a 500 timeout argument to Xml.Send; other
        /// names do nothing.
        /// </summary>
        private void SendShortcutToMacroSurfaceManager(string shortcut, ShortcutEventArgs e)
        {
            string sName = e.ShortcutName;
            if (sName == "surface_macro" || sName == "record_surface_macro")
            {
                XElement gesture = new XElement("gesture",
                        new XAttribute("type", "Surface"),
                        new XAttribute("value", e.Value)
                    );

                using (FrameWork.Communication3.CLR.Xml xml = new FrameWork.Communication3.CLR.Xml(gesture.ToString(SaveOptions.None)))
                {
                    xml.Send("Macro|surface:manager", 500);
                }
            }
        }

        /// <summary>
        /// Wraps the value in fresh args, which default IsLogged, and goes through the same checks
        /// as the args overload.
        /// </summary>
        public bool SendShortcutToMacro(string shortcut, object val = null)
        {
            ShortcutEventArgs e = new ShortcutEventArgs();
            e.ShortcutName = shortcut;
            e.Value = val;
            return SendShortcutToMacro(shortcut, e);
        }

        /// <summary>
        /// Returns false when the shortcut is unknown, not initialized, has logging turned off, or
        /// when the args say IsLogged is false. The one suppressed name returns true without being
        /// recorded; otherwise the shortcut is traced, RecordShortcut is raised, and true is
        /// returned.
        /// </summary>
        public bool SendShortcutToMacro(string shortcut, ShortcutEventArgs e)
        {
            var shp = FindShortcutHandlerPair(shortcut);
            if (shp == null)
            {
                return false;
            }
            if (!m_IsInitialized)
            {
                return false;
            }
            if (!shp.Properties.SupportsLogging || (e != null && e.IsLogged == false))
            {
                return false;
            }

            // Suppress some things from getting recorded
            if (shortcut == "switcher_force_finish_and_send_changes")
            {
                return true;
            }

            // For toggle shortcuts, FormatArgs replaces the value with the current bool state, so
            // the recording shows the state rather than the value passed in.
            var newArgs = FormatArgs(shortcut, e);
            TriggerSCUTMessage(shortcut, newArgs.Value);

            if (RecordShortcut != null)
            {
                RecordShortcut(e, newArgs);
            }
            return true;
        }

        /// <summary>
        /// Trims and lowercases the name, then binary searches the sorted handler list with an
        /// ordinal comparison: "Zoom " is looked up as "zoom". Empty names, and any lookup before
        /// init, return null. Misses are logged when logFailures is set and feedback is turned on.
        /// </summary>
        public ShortcutHandlerPair FindShortcutHandlerPair(string findShortcut, bool logFailures = true)
        {
            if (string.IsNullOrEmpty(findShortcut) || !m_IsInitialized)
            {
                if ((!m_IsInitialized && IsShortcutsFeedbackEnabled()) && (logFailures))
                {
                    FrameWork.Win32Utilities.Utilities.FrameworkDebugOutput("Failed to find SHPair " + findShortcut + ", due to being uninitialized.", "SHP");
                }
                return null;
            }

            string lowerFindShortcut = findShortcut.Trim().ToLower();

            int lo = 0;
            int hi = m_HandlerList.Count - 1;

            while (lo <= hi)
            {
                int mid = (lo + hi) / 2;
                ShortcutHandlerPair shp = m_HandlerList[mid];

                // The equality test and the ordinal compare agree, so when the strings are not
                // equal, cmp is never zero and each step narrows the range.
                if (lowerFindShortcut == shp.Shortcut)
                {
                    return shp;
                }
                else
                {
                    int cmp = string.CompareOrdinal(lowerFindShortcut, shp.Shortcut);
                    if (cmp < 0)
                    {
                        hi = mid - 1;
                    }
                    else if (cmp > 0)
                    {
                        lo = mid + 1;
                    }
                }
            }

            if (logFailures && IsShortcutsFeedbackEnabled())
            {
                Utilities.FrameworkDebugOutput($"Failed to find SHPair: {findShortcut}. Total number of Shortcut Handlers: {m_HandlerList.Count().ToString()}", "SHP");
            }
            return null;
        }

        /// <summary>
        /// Uses the quiet lookup, so polling for an unknown shortcut adds no debug output; unknown
        /// names and calls before init both give null.
        /// </summary>
        public object GetState(string shortcut)
        {
            if (!m_IsInitialized)
                return null;

            var shp = FindShortcutHandlerPair(shortcut, false);
            if (shp != null)
            {
                return shp.GetState();
            }
            return null;
        }

        /// <summary>
        /// Returns a new empty list, never null, when not initialized or when the name is unknown.
        /// </summary>
        public IEnumerable<object> GetStates(string shortcut)
        {
            if (!m_IsInitialized)
            {
                return new List<object>();
            }

            var shp = FindShortcutHandlerPair(shortcut, false);
            if (shp != null)
            {
                return shp.GetStates();
            }
            return new List<object>();
        }

        /// <summary>
        /// Same as SetState; nothing beyond SetState's own broadcast is sent.
        /// </summary>
        public bool SetAndSendState(string shortcut, object state_value)
        {
            return SetState(shortcut, state_value);
        }

        public bool SetAndSendState(string shortcut, object state_value, string sender)
        {
            return SetState(shortcut, state_value, sender);
        }

        /// <summary>
        /// forceUpdate, echo (the state is sent back even when it is unchanged) and triggerAnyway
        /// make an equal state count as a change; without broadcast the web clients are not told;
        /// silent leaves the change out of the state log.
        /// </summary>
        public bool SetState(string shortcut, object state_value, string sender = null, bool forceUpdate = false, bool echo = false, bool broadcast = true, bool triggerAnyway = false, bool silent = false)
        {
            // Any of these three flags makes UpdateState treat an unchanged value as a change.
            bool ForceUpdate = forceUpdate || echo || triggerAnyway;
            // Before init only the name, value and sender are buffered, and replay goes through
            // the three-argument SetState, so forceUpdate, echo, broadcast, triggerAnyway and
            // silent revert to their defaults; the call returns false at once.
            if (!m_IsInitialized)
            {
                lock (_PreInitLock)
                {
                    _PreInitSetStates.Add(new Tuple<string, object, string>(shortcut, state_value, sender));
                }
                return false;
            }
            FeedbackEventArgs temp = new FeedbackEventArgs();
            temp.ShortcutName = shortcut;
            temp.Value = state_value;
            temp.SenderName = sender;
            // Filters can change the name and value: the handler lookup uses the filtered name,
            // while the STATE trace line and the sender passed to UpdateState use the original
            // arguments.
            foreach (var filter in m_FilterList)
            {
                temp = filter.FilterState(temp);
            }

            var shp = FindShortcutHandlerPair(temp.ShortcutName, false);
            if (shp != null)
            {
                // The result is true only when UpdateState accepts the value; every step below
                // runs only after the state has been stored.
                if (shp.UpdateState(temp.Value, sender, ForceUpdate))
                {
                    // A value of the wrong type is stored anyway; the mismatch is only logged,
                    // along with a stack trace, to help find the caller.
                    if (shp.Properties.StateType != null && temp.Value != null && !WpfUtilities.AreTypesConvertable(shp.Properties.StateType.Type, temp.Value.GetType()))
                    {
                        Utilities.FrameworkDebugOutput("Wrong type for state: " + shp.Shortcut + "(" + temp.Value.ToString() + ") is " + temp.Value.GetType().ToString() + ". Expecting " + shp.Properties.StateType.Type.ToString(), "SCUT");
                        Utilities.FrameworkDebugOutput(new StackTrace().ToString(), "SCUT");
                    }

                    // Traced only when not silent, feedback is turned on and the shortcut supports
                    // logging.
                    if (!silent && IsShortcutsFeedbackEnabled() && shp.Properties.SupportsLogging)
                    {
                        Utilities.FrameworkDebugOutput(shortcut + ": " + (temp.Value ?? "null").ToString(), "STATE");
                    }

                    // Web listeners are told only when broadcast is true and the shortcut is
                    // configured with web access.
                    if (broadcast && temp != null && shp.Properties.HasWebAccess)
                    {
                        UpdateStateWebPage?.Invoke(this, temp);
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Forwards with a null sender and all options off.
        /// </summary>
        public bool SetState(string shortcut, object state_value)
        {
            return SetState(shortcut, state_value, null, false);
        }

        public bool SetState(string shortcut, object state_value, string sender)
        {
            return SetState(shortcut, state_value, sender, false);
        }

        /// <summary>
        /// Before init, non-null pairs are buffered for replay; null names or handlers are dropped.
        /// After init, a name with no handler pair is ignored except for a logged miss.
        /// </summary>
        public void AttachToShortcut(string shortcut, EventHandler<ShortcutEventArgs> handler)
        {
            if (!m_IsInitialized)
            {
                if (shortcut != null && handler != null)
                {
                    lock (_PreInitLock)
                    {
                        _PreInitAttachShortcut.Add(new Tuple<string, EventHandler<ShortcutEventArgs>>(shortcut, handler));
                    }
                }
                return;
            }

            var shp = FindShortcutHandlerPair(shortcut);
            if (shp != null)
            {
                shp.AttachToShortcut(handler);
            }
        }

        /// <summary>
        /// Before init this removes every buffered pair that matches both the name and the handler;
        /// the lookup after that finds nothing until init, because FindShortcutHandlerPair returns
        /// null then.
        /// </summary>
        public void RemoveFromShortcut(string shortcut, EventHandler<ShortcutEventArgs> handler)
        {
            if (!m_IsInitialized)
            {
                foreach (Tuple<string, EventHandler<ShortcutEventArgs>> t in _PreInitAttachShortcut.Where(t => t.Item1.Equals(shortcut) && t.Item2.Equals(handler)).ToList())
                {
                    lock (_PreInitLock)
                    {
                        _PreInitAttachShortcut.Remove(t);
                    }
                }
            }

            var shp = FindShortcutHandlerPair(shortcut);
            if (shp != null)
            {
                shp.RemoveFromShortcut(handler);
            }
        }

        /// <summary>
        /// Same buffering as AttachToShortcut, but for state-change handlers and with quiet lookups
        /// after init.
        /// </summary>
        public void AttachToStateChange(string shortcut, EventHandler<FeedbackEventArgs> handler)
        {
            if (!m_IsInitialized)
            {
                if (shortcut != null && handler != null)
                {
                    lock (_PreInitLock)
                    {
                        _PreInitAttachState.Add(new Tuple<string, EventHandler<FeedbackEventArgs>>(shortcut, handler));
                    }
                }
                return;
            }

            var shp = FindShortcutHandlerPair(shortcut, false);
            if (shp != null)
            {
                shp.AttachToStateChange(handler);
            }
        }

        public void RemoveFromStateChange(string shortcut, EventHandler<FeedbackEventArgs> handler)
        {
            if (!m_IsInitialized)
            {
                // Candidates are collected into a list first, so the buffer is not changed while
                // it is being enumerated.
                foreach (Tuple<string, EventHandler<FeedbackEventArgs>> t in _PreInitAttachState.Where(t => t.Item1.Equals(shortcut) && t.Item2.Equals(handler)).ToList())
                {
                    lock (_PreInitLock)
                    {
                        _PreInitAttachState.Remove(t);
                    }
                }
            }

            var shp = FindShortcutHandlerPair(shortcut, false);
            if (shp != null)
            {
                shp.RemoveFromStateChange(handler);
            }
        }

        /// <summary>
        /// Duplicates, judged by Equals, are ignored; order of addition is the order filters run
        /// in.
        /// </summary>
        public void AddFilter(Filter fil)
        {
            if (!m_FilterList.Contains(fil))
            {
                m_FilterList.Add(fil);
            }
        }

        /// <summary>
        /// Removes filters whose runtime type is exactly filterType; instances of derived types
        /// stay in the list.
        /// </summary>
        public void RemoveFilterType(Type filterType)
        {
            List<Filter> rem = new List<Filter>();
            foreach (Filter fil in m_FilterList)
            {
                if (fil.GetType() == filterType)
                {
                    if (!rem.Contains(fil))
                    {
                        rem.Add(fil);
                    }
                }
            }
            foreach (Filter fil in rem)
            {
                m_FilterList.Remove(fil);
            }
        }

        /// <summary>
        /// Ignored before init, since the server does not exist yet.
        /// </summary>
        public void ReferCommandToStateListeners(string command, Dictionary<string, string> attributesDictionary)
        {
            if (m_IsInitialized)
            {
                m_ShortcutsServer.ReferCommandToStateListeners(command, attributesDictionary);
            }
        }

        /// <summary>
        /// Double-checked creation of the shared instance: the unlocked check avoids the lock once
        /// the instance exists, and the inner check stops two threads from both creating one.
        /// </summary>
        public static Shortcuts GetShortcuts()
        {
            if (m_Shortcuts == null)
            {
                lock (m_InstanceCreationLock)
                {
                    if (m_Shortcuts == null)
                        m_Shortcuts = new Shortcuts();
                }
            }
            return m_Shortcuts;
        }
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword

        /// <summary>
        /// Null before init; afterwards the server builds the complete state message.
        /// </summary>
        public XElement GetShortcutStatesInfo()
        {
            if (!m_IsInitialized)
            {
                return null;
            }
            return m_ShortcutsServer.GenerateCompleteStatesMessageXML();
        }

        /// <summary>
        /// oled_bitmap commands, unless ignore_oled_bitmap is set, are queued for spaced-out
        /// sending and return true at once; every other command goes straight to the server and
        /// returns the server's result. A null command returns false.
        /// </summary>
        public bool SendSurfaceCommand(XElement command, bool ignore_oled_bitmap = false)
        {
            if (command == null)
            {
                return false;
            }

            if (string.Equals(command.Name.LocalName, "oled_bitmap") && !ignore_oled_bitmap)
            {
                m_SpacedOutSurfaceMessages.Enqueue(command);
                ProcessSpacedOutSurfaceCommands();
            }
            else
            {
                return m_ShortcutsServer.SendSurfaceCommand(command);
            }
            return true;
        }

        public void SendXmlDirectly(string msg)
        {
            // A no-op until the server exists.
            m_ShortcutsServer?.SendXmlDirectly(msg);
        }

        public void ResetRemoteGeminiSurfaceNotification()
        {
            m_ShortcutsServer?.ResetRemoteGeminiNotification();
        }

        /// <summary>
        /// The event is raised with the shared instance as sender, whichever instance this method
        /// is called on.
        /// </summary>
        public void HandleOledRequest()
        {
            if (SurfaceOledRequest != null)
                SurfaceOledRequest(Shortcuts.m_Shortcuts, EventArgs.Empty);
        }

        /// <summary>
        /// WaitOne(0) does not block: if no permit is free, the message stays queued and the drain
        /// loop already running sends it. Each drain task holds the lock, sends and pauses until
        /// the queue is empty, then gives its permit back.
        /// </summary>
        private void ProcessSpacedOutSurfaceCommands()
        {
            if (m_SpacedOutSemaphore.WaitOne(0))
            {
                Task.Run(() =>
                {
                    lock (m_SpacedOutLock)
                    {
                        while (m_SpacedOutSurfaceMessages.Count > 0)
                        {
                            m_ShortcutsServer.SendSurfaceCommand(m_SpacedOutSurfaceMessages.Dequeue());
                            Thread.Sleep(MillisecondsToSpaceOutOledSurfaceMessages);
                            Utilities.FrameworkDebugOutput("Surface Msg sent: " + DateTime.Now.TimeOfDay.TotalMilliseconds.ToString(), "OLED");
                        }
                    }
                    m_SpacedOutSemaphore.Release(1);
                });
            }
        }

        /// <summary>
        /// Buffered handlers are attached before buffered states are applied, so state-change
        /// handlers registered early are already in place for the replayed SetState calls. The
        /// buffers are not cleared afterwards.
        /// </summary>
        private void HandlePreInitCommands()
        {
            lock (_PreInitLock)
            {
                foreach (var t in _PreInitAttachShortcut)
                {
                    AttachToShortcut(t.Item1, t.Item2);
                }

                foreach (var t in _PreInitAttachState)
                {
                    AttachToStateChange(t.Item1, t.Item2);
                }

                foreach (var t in _PreInitSetStates)
                {
                    SetState(t.Item1, t.Item2, t.Item3);
                }
            }
        }

        /// <summary>
        /// Builds fresh args for recording: the name as given, the caller's value (null when e is
        /// null), and for toggle shortcuts the current bool state in place of the value.
        /// </summary>
        private ShortcutEventArgs FormatArgs(string shortcut, ShortcutEventArgs e)
        {
            // find out if it's a valid shortcut
            var shp = FindShortcutHandlerPair(shortcut);
            if (shp == null)
            {
                Utilities.FrameworkDebugOutput("Shortcut Not Found: " + e.ShortcutName, "SCUT");
                return null;
            }

            ShortcutEventArgs _e = new ShortcutEventArgs();
            _e.ShortcutName = shortcut;
            if (e == null)
            {
                _e.Value = null;
            }
            else
            {
                _e.Value = e.Value;
            }
            if (shp.Properties.IsToggle)
            {
                object state = GetState(shortcut);
                if (state is bool)
                {
                    _e.Value = (bool)state;
                }
            }
            return _e;
        }


        /// <summary>
        /// Set once by InitShortcuts and never cleared; almost every public member checks it to
        /// choose between buffering, refusing and acting.
        /// </summary>
        private bool m_IsInitialized = false;
        private bool m_IsEnabled = false;
        /// <summary>
        /// Created by InitShortcuts; null until then, which several members check.
        /// </summary>
        private ShortcutsServer m_ShortcutsServer;
        private ShortcutsLogger m_Logger;
        private bool m_IsShuttingDown = false;

        /// <summary>
        /// Writes a "Shortcut Triggered" trace under SCUT when feedback is turned on, flattening
        /// dictionary values the same way post-processing does.
        /// </summary>
        private void TriggerSCUTMessage(string shortcut, object value)
        {
            if (IsShortcutsFeedbackEnabled())
            {
                string message = value == null ? "null" : value.ToString();
                if (value != null && value.GetType() == typeof(Dictionary<string, object>))
                {
                    message = "";
                    foreach (var kvp in (Dictionary<string, object>)value)
                    {
                        message = message + kvp.Key + ": " + kvp.Value?.ToString() + " ";
                    }
                }
                Utilities.FrameworkDebugOutput("Shortcut Triggered: " + shortcut + "(" + message + ")", "SCUT");
            }
        }

        /// <summary>
        /// Works out once per process whether shortcut feedback tracing is on: a "true" setting
        /// turns it on; otherwise the registry value must be an integer above zero. A value stored
        /// as text does not match the int? cast and leaves it off.
        /// </summary>
        public static bool IsShortcutsFeedbackEnabled()
        {
            if (!_shortcutsFeedbackEnabled.HasValue)
            {
                // Cached as false before the checks run, so if either check throws, later calls
                // return false without checking again.
                _shortcutsFeedbackEnabled = false;

                // Check the setting
                if (Access.Setting("/feedback/shortcuts_messages").ToLower() == "true")
                {
                    _shortcutsFeedbackEnabled = true;
                }
                else
                {
                    // Now check the registry key. If the value is positive, output feedback.
                    RegistryKey rk = Registry.LocalMachine.OpenSubKey(SCUT_FEEDBACK_REGISTRY_PATH);
                    if (rk != null)
                    {
                        int? result = null;
                        result = rk.GetValue(SCUT_FEEDBACK_REGISTRY_KEY) as int?;
                        if (result.HasValue && result > 0)
                        {
                            _shortcutsFeedbackEnabled = true;
                        }
                    }
                }
            }
            return _shortcutsFeedbackEnabled.Value;
        }
    }
}
