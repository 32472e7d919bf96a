// Stand-in for the engine's tee (snapshot) manager and tee settings: the native video engine that grabs stills from its tees is not here. The tee routing (mappings sent as tee_update messages, the configuration's tee elements) is a replacement (for 022).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using FrameWork.Communication3.CLR;
using Components.UI.VideoControls.Entities;
using Framework.UI.Video.Switcher.Thumbnail;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Takes a still of a source into a file. Without the engine no picture can be grabbed:
    /// every request is answered through its callback with that error and no path, so the
    /// callers' error paths run and nothing waits for ever.
    /// </summary>
    public class TeeManager
    {
        public const string NoEngineError = "No snapshot: the video engine is not running.";

        private static readonly Lazy<TeeManager> _instance = new Lazy<TeeManager>(() => new TeeManager());

        public static TeeManager SingletonInstance => _instance.Value;

        private readonly string m_commandName;
        private readonly object m_lock = new object();
        // Per group, each destination ("type:index" or the number) and the source routed to it
        // (null: none), as set, and as last sent.
        private readonly Dictionary<string, Dictionary<string, string>> m_mappings = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Dictionary<string, string>> m_sent = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private TeeManager()
            : this("main_tee:command", "main_tee:response", new TeeGroupDefinition[0])
        {
        }

        /// <summary>
        /// A manager of one of the engine's tees: its command server (where tee_update messages
        /// go), its response server (its replies are not read) and the groups it routes.
        /// </summary>
        public TeeManager(string commandName, string responseName, TeeGroupDefinition[] groups)
        {
            m_commandName = commandName;
            ResponseName = responseName;
            Groups = groups ?? new TeeGroupDefinition[0];
        }

        public string ResponseName { get; }

        public TeeGroupDefinition[] Groups { get; }

        /// <summary>
        /// Routes a source to a destination of the group (a null source takes the destination's
        /// source away); it is sent with the next SendXml.
        /// </summary>
        public void SetMapping(string group, TeeSource source, TeeSource target)
        {
            SetMapping(group, Key(source), Key(target));
        }

        /// <summary>
        /// As SetMapping, then sends what changed.
        /// </summary>
        public void SetAndSendMapping(string group, TeeSource source, TeeSource target)
        {
            SetMapping(group, source, target);
            SendXml(false);
        }

        /// <summary>
        /// Routes source number <paramref name="source"/> to destination number
        /// <paramref name="target"/> of the group and sends what changed.
        /// </summary>
        public void SetAndSendMapping(string group, int source, int target)
        {
            SetMapping(group, source.ToString(), target.ToString());
            SendXml(false);
        }

        /// <summary>
        /// Forgets what was sent, so that the next SendXml sends every mapping again.
        /// </summary>
        public void ClearResend()
        {
            lock (m_lock)
            {
                m_sent.Clear();
            }
        }

        /// <summary>
        /// Sends the mappings to the tee's command server in one tee_update message: every one
        /// with <paramref name="all"/>, else those changed since the last send. Nothing is sent
        /// when nothing is to be.
        /// </summary>
        public void SendXml(bool all)
        {
            var update = new XElement("tee_update");
            lock (m_lock)
            {
                foreach (var group in m_mappings)
                {
                    m_sent.TryGetValue(group.Key, out Dictionary<string, string> sent);
                    var changes = new XElement(group.Key);
                    foreach (var mapping in group.Value)
                    {
                        if (!all && sent != null && sent.TryGetValue(mapping.Key, out string sentSource) && sentSource == mapping.Value)
                            continue;
                        changes.Add(mapping.Value == null
                            ? new XElement("remove", new XAttribute("out", mapping.Key))
                            : new XElement("assign", new XAttribute("in", mapping.Value), new XAttribute("out", mapping.Key)));
                    }
                    if (changes.HasElements)
                        update.Add(changes);
                    m_sent[group.Key] = new Dictionary<string, string>(group.Value);
                }
            }
            if (update.HasElements)
            {
                using (var message = new Xml(update.ToString()))
                {
                    message.Send(m_commandName);
                }
            }
        }

        private void SetMapping(string group, string source, string target)
        {
            lock (m_lock)
            {
                if (!m_mappings.TryGetValue(group, out Dictionary<string, string> mappings))
                {
                    mappings = new Dictionary<string, string>();
                    m_mappings.Add(group, mappings);
                }
                mappings[target] = source;
            }
        }

        private static string Key(TeeSource source)
        {
            return source == null ? null : source.Type + ":" + source.Index;
        }

        private static List<TeeElement> ms_elements = new List<TeeElement>();

        /// <summary>
        /// Reads the tee elements of the configuration's &lt;tee_mappings&gt;: each child named as
        /// a TeeElementType (output, input_audio, passthrough, passthrough_output,
        /// audio_passthrough, audio_tee_hardware) is one element, numbered within its kind. No
        /// element (nothing is configured) leaves none.
        /// </summary>
        public static void SetMappings(XElement teeMappings)
        {
            var elements = new List<TeeElement>();
            foreach (XElement child in teeMappings?.Elements() ?? Enumerable.Empty<XElement>())
            {
                if (Enum.TryParse(child.Name.LocalName.Replace("_", ""), true, out TeeElementType type) && Enum.IsDefined(typeof(TeeElementType), type))
                {
                    elements.Add(TeeElement.Parse(type, child, elements.Count(element => element.ElementType == type)));
                }
            }
            ms_elements = elements;
        }

        /// <summary>
        /// The elements of a kind whose source is of the type.
        /// </summary>
        public static TeeElement[] GetElements(TeeElementType elementType, TeeSourceType sourceType)
        {
            return ms_elements.Where(element => element.ElementType == elementType && element.SourceType == sourceType).ToArray();
        }

        /// <summary>
        /// The tee's video inputs: the passthroughs of the configuration.
        /// </summary>
        public static List<TeeElement> InputVideoElements => ms_elements.Where(element => element.ElementType == TeeElementType.Passthrough).ToList();

        /// <summary>
        /// The tee's video outputs: the outputs of the configuration.
        /// </summary>
        public static List<TeeElement> OutputVideoElements => ms_elements.Where(element => element.ElementType == TeeElementType.Output).ToList();

        public void TakeSnapshot(Thumbnail.VideoSourceType videoSourceType, int index, string path, Size? size, int compressionLvL, bool forceImageSource, bool deleteExistingFile,
                                 Action<string, string, string, object> completion, object data = null)
        {
            completion?.Invoke(null, null, NoEngineError, data);
        }

        public void TakeSnapshot(Thumbnail.VideoSourceType videoSourceType, int index, string path, int width = 0, bool optimizeforframe = false, bool usemiddle = false,
                                 Action<string, string, string, object> callback = null)
        {
            callback?.Invoke(null, null, NoEngineError, null);
        }

        public void TakeSnapshot(TeeSource source, string path, int width = 0, bool optimizeforframe = false, bool usemiddle = false,
                                 Action<string, string, string, object> callback = null)
        {
            callback?.Invoke(null, null, NoEngineError, null);
        }

        /// <summary>
        /// The forms 027, 061 and 025 call: a still of the given size (or the source's), once or
        /// continuously, in the background or not; answered as the others.
        /// </summary>
        public void TakeSnapshot(Thumbnail.VideoSourceType type, int index, string file, int? width = null, int? height = null,
            bool continuous = false, bool background = false, Action<string, string, string, object> callback = null, object data = null)
        {
            callback?.Invoke(null, null, NoEngineError, data);
        }

        public void TakeSnapshot(TeeSource source, string file, int? width = null, int? height = null,
            bool continuous = false, bool background = false, Action<string, string, string, object> callback = null)
        {
            callback?.Invoke(null, null, NoEngineError, null);
        }

        /// <summary>
        /// The audio latency (milliseconds) of a source's tee; without the engine it is dropped
        /// (SendXml sends the mappings alone).
        /// </summary>
        public void SetAudioFormat(TeeSource source, double latencyMillisecs)
        {
        }

        public void SendXml()
        {
            SendXml(false);
        }
    }

    /// <summary>
    /// One group of a tee (video or audio): its name, how many destinations it has and whether it
    /// is in use.
    /// </summary>
    public class TeeGroupDefinition
    {
        public TeeGroupDefinition(string name, int size, bool enabled)
        {
            Name = name;
            Size = size;
            Enabled = enabled;
        }

        public string Name { get; }
        public int Size { get; }
        public bool Enabled { get; }
    }

    /// <summary>
    /// The engine's tee settings (which switcher sources it taps, at what quality). No engine is
    /// here, so they are the settings this process has made.
    /// </summary>
    public class SwitcherTeeSettings
    {
        private static readonly SwitcherTeeSettings ms_instance = new SwitcherTeeSettings();

        public static SwitcherTeeSettings Instance
        {
            get { return ms_instance; }
        }
    }
}
