using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Components.UI.Shortcuts;
using Processing.FuzzyCommands.CLR;

namespace Components.UI.LiveStory
{
    public class WaitProgressEventArgs : EventArgs
    {
        public bool WaitVisible { get; set; }
        public float ProgressValue { get; set; }
    }

    /// <summary>
    /// Runs a loaded script's automation as the prompter scrolls (PrompterDisplay): each command
    /// whose position the eyeline passes while playing is sent, in script order, on a thread of
    /// its own (a wait holds the commands after it); the DataLink zone under the eyeline sets the
    /// SCRIPT_* keys. A command that plays a DDR and waits tells the prompter to hold
    /// (PauseForDdr, with the DDR index as sender) and holds the following commands until the
    /// DDR stops (OnDdrStopped).
    /// </summary>
    public class AutomationEngine
    {
        public event EventHandler PauseForDdr;
        public event EventHandler<WaitProgressEventArgs> WaitProgress;

        public bool IsPlaying { get; set; }
        public bool DoHeadings { get; set; } = true;
        public bool DoComments { get; set; } = true;

        /// <summary>Seconds a timed DSK stays on when the command gives no time.</summary>
        public int TitleDefaultDuration { get; set; } = 8;

        private const int WaitStepMs = 100;

        private readonly object _lock = new object();
        private List<AutomationCommand> _commands = new List<AutomationCommand>();
        private List<Zone> _zones = new List<Zone>();
        private Dictionary<int, string> _loadedBuffers;
        private Zone _currentZone;
        private long? _lastTime;
        private readonly BlockingCollection<AutomationCommand> _queue = new BlockingCollection<AutomationCommand>();
        private readonly Thread _worker;
        private volatile bool _exit;
        private volatile int _waitingDdr = -1;

        public AutomationEngine()
        {
            _worker = new Thread(RunCommands) { Name = "LiveStoryAutomation", IsBackground = true };
            _worker.Start();
        }

        /// <summary>
        /// Takes the commands and zones of a new layout. The first layout of a script also puts
        /// its titles in their frame buffers (the first one each buffer loads).
        /// </summary>
        public void SetCommandList(PrompterLayoutUpdateEventArgs e)
        {
            Dictionary<int, string> buffersToLoad = null;
            lock (_lock)
            {
                _commands = (e.CommandList ?? new List<AutomationCommand>()).OrderBy(c => c.Time).ToList();
                _zones = e.DatalinkZones ?? new List<Zone>();
                _currentZone = null;
                if (e.InitialBuffers != null && !ReferenceEquals(e.InitialBuffers, _loadedBuffers))
                {
                    _loadedBuffers = e.InitialBuffers;
                    buffersToLoad = new Dictionary<int, string>(e.InitialBuffers);
                }
            }
            if (buffersToLoad != null)
            {
                foreach (KeyValuePair<int, string> buffer in buffersToLoad)
                    AssignBuffer(buffer.Key, buffer.Value);
            }
        }

        /// <summary>The eyeline is now at position time.</summary>
        public void UpdateTime(long time)
        {
            List<AutomationCommand> due = new List<AutomationCommand>();
            Zone zone;
            lock (_lock)
            {
                if (IsPlaying && DoComments && _lastTime.HasValue && time > _lastTime.Value)
                {
                    long last = _lastTime.Value;
                    due = _commands.Where(c => c.Time > last && c.Time <= time).ToList();
                }
                _lastTime = time;
                zone = _zones.FirstOrDefault(z => time >= z.StartTime && time < z.EndTime);
                if (zone == _currentZone || !DoHeadings)
                    zone = null;
                else
                    _currentZone = zone;
            }

            foreach (AutomationCommand command in due)
                _queue.Add(command);

            if (zone != null)
            {
                foreach (KeyValuePair<string, string> pair in zone.DatalinkPairs)
                {
                    ShortcutEventArgs ev = new ShortcutEventArgs() { ShortcutName = "set_datalink" };
                    ev.SetValue("datalink_key", pair.Key);
                    ev.SetValue("datalink_value", pair.Value ?? string.Empty);
                    Shortcuts.Shortcuts.GetShortcuts().TriggerShortcutNoLog("set_datalink", ev);
                }
            }
        }

        public void OnDdrStopped(int ddrIndex)
        {
            if (_waitingDdr == ddrIndex)
                _waitingDdr = -1;
        }

        public void Exit()
        {
            _exit = true;
            _queue.CompleteAdding();
        }

        private void RunCommands()
        {
            foreach (AutomationCommand command in _queue.GetConsumingEnumerable())
            {
                if (_exit)
                    return;
                try
                {
                    Run(command);
                }
                catch (Exception e)
                {
                    Components.UI.Config.ExceptionLogger.LogException(e);
                }
            }
        }

        private void Run(AutomationCommand command)
        {
            if (command.WaitSeconds > 0)
            {
                double totalMs = command.WaitSeconds * 1000.0;
                for (double waited = 0; waited < totalMs && !_exit && IsPlaying; waited += WaitStepMs)
                {
                    WaitProgress?.Invoke(this, new WaitProgressEventArgs { WaitVisible = true, ProgressValue = (float)(waited / totalMs) });
                    Thread.Sleep(WaitStepMs);
                }
                WaitProgress?.Invoke(this, new WaitProgressEventArgs { WaitVisible = false, ProgressValue = 0 });
            }

            if (command.BufferLoad)
                AssignBuffer(command.BufferIndex, command.Filename);

            // The prompter must know which DDR it waits for before that DDR starts playing.
            if (command.WaitForDdr)
            {
                _waitingDdr = command.DdrIndex;
                PauseForDdr?.Invoke(command.DdrIndex, EventArgs.Empty);
            }

            foreach (XElement shortcut in command.Shortcuts)
                Trigger(shortcut);

            while (command.WaitForDdr && _waitingDdr == command.DdrIndex && !_exit && IsPlaying)
                Thread.Sleep(WaitStepMs);
        }

        private static void AssignBuffer(int bufferIndex, string filename)
        {
            ShortcutEventArgs args = new ShortcutEventArgs() { ShortcutName = "framebuffer_preset_assign" };
            args.SetValue("index", bufferIndex);
            args.SetValue("filename", filename);
            args.SetValue("select", false);
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcutNoLog("framebuffer_preset_assign", args);
        }

        private static void Trigger(XElement shortcut)
        {
            string name = (string)shortcut.Attribute("name");
            if (string.IsNullOrEmpty(name))
                return;
            ShortcutEventArgs args = new ShortcutEventArgs() { ShortcutName = name };
            if (shortcut.Attribute("value") != null)
                args.SetValue(Typed(shortcut.Attribute("value").Value));
            foreach (XElement entry in shortcut.Elements("entry"))
            {
                string key = (string)entry.Attribute("key");
                if (!string.IsNullOrEmpty(key))
                    args.SetValue(key, Typed((string)entry.Attribute("value") ?? string.Empty));
            }
            Shortcuts.Shortcuts.GetShortcuts().TriggerShortcut(name, args);
        }

        /// <summary>An XML value as the shortcut handlers read it: bool, int, double or text.</summary>
        private static object Typed(string value)
        {
            if (bool.TryParse(value, out bool b))
                return b;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
                return i;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                return d;
            return value;
        }
    }
}
