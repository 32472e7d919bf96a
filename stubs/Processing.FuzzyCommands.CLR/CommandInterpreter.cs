// Replacement for Processing.FuzzyCommands.CLR's script command interpreter, written from its callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Processing.FuzzyCommands.CLR
{
    /// <summary>
    /// Reads the commands that a script's Word comments hold (SimpleWordDoc splits a comment at
    /// ";" and " then ") into AutomationCommands. Words may be misspelt: each is matched to the
    /// nearest word the interpreter knows, and MatchQuality says how many were known as written.
    /// Understood forms ("quoted" text is a file or macro name, N a number):
    ///   ddr N play [and wait] | ddr N stop | ddr N load "file" [and play [and wait]]
    ///   buffer N load ["file"] | dsk N on [for S seconds] | dsk N off | take | auto
    ///   [dsk N] transition "file" | dsk N overlay "file" | macro "name" | wait S seconds
    ///   any_shortcut_name [value]
    /// </summary>
    public class CommandInterpreter
    {
        /// <summary>Below this many percent of known words a reading is flagged as an error.</summary>
        public const int TrustedQuality = 75;

        private static readonly string[] Keywords =
        {
            "play", "stop", "pause", "load", "ddr", "buffer", "dsk", "on", "off", "take", "auto",
            "transition", "overlay", "macro", "wait", "seconds", "second", "and", "for", "into", "then", "the", "to",
        };

        private readonly string _name;
        private readonly string _source;
        private int _clipCount;

        /// <summary>
        /// name and source name the interpreter's user (LiveStory); audioMixer is the host's audio
        /// mixer, which the commands above do not address.
        /// </summary>
        public CommandInterpreter(string name, string source, object audioMixer)
        {
            _name = name;
            _source = source;
        }

        public AutomationCommand CreateCommand(string text)
        {
            var command = new AutomationCommand { OriginalText = (text ?? string.Empty).Trim() };

            // A quoted part is a name taken as written (file, macro).
            string quoted = null;
            string rest = command.OriginalText.Replace('“', '"').Replace('”', '"');
            Match q = Regex.Match(rest, "\"([^\"]*)\"");
            if (q.Success)
            {
                quoted = q.Groups[1].Value.Trim();
                rest = rest.Remove(q.Index, q.Length);
            }

            string[] raw = Regex.Split(rest.ToLowerInvariant(), "[^a-z0-9_.]+").Where(s => s.Length > 0).ToArray();

            // A lone word with an underscore is a shortcut name, sent as written.
            if (raw.Length >= 1 && raw.Length <= 2 && raw[0].Contains('_'))
            {
                string value = quoted ?? (raw.Length == 2 ? raw[1] : null);
                command.Shortcuts.Add(Shortcut(raw[0], value));
                command.MatchedCommand = value == null ? raw[0] : string.Format("{0} {1}", raw[0], value);
                command.MatchQuality = 100;
                return command;
            }

            var words = new List<string>();
            var numbers = new List<int>();
            int known = 0, counted = 0;
            foreach (string word in raw)
            {
                if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                {
                    numbers.Add(n);
                    words.Add("#");
                    continue;
                }
                // "ddr2", "dsk1": a name with its number
                Match named = Regex.Match(word, "^([a-z]+)([0-9]+)$");
                string w = named.Success ? named.Groups[1].Value : word;
                counted++;
                string nearest = Nearest(w, out bool exact);
                if (exact)
                    known++;
                words.Add(nearest ?? w);
                if (named.Success)
                {
                    numbers.Add(int.Parse(named.Groups[2].Value, CultureInfo.InvariantCulture));
                    words.Add("#");
                }
            }

            command.MatchQuality = counted == 0 ? 0 : (100 * known) / counted;
            if (!Read(command, words, numbers, quoted))
            {
                command.MatchQuality = 0;
                command.MatchedCommand = "nothing";
            }
            command.Error = command.MatchQuality < TrustedQuality;
            return command;
        }

        /// <summary>Fills the command from its matched words; false when no form fits.</summary>
        private bool Read(AutomationCommand command, List<string> words, List<int> numbers, string quoted)
        {
            bool Has(string w) => words.Contains(w);
            int NumberAfter(string w)
            {
                int at = words.IndexOf(w);
                if (at < 0)
                    return -1;
                int count = words.Take(at + 1).Count(x => x == "#");
                return at + 1 < words.Count && words[at + 1] == "#" ? numbers[count] : -1;
            }
            int Seconds()
            {
                int at = words.FindIndex(x => x == "seconds" || x == "second");
                if (at < 1 || words[at - 1] != "#")
                    return -1;
                return numbers[words.Take(at).Count(x => x == "#") - 1];
            }

            if (Has("macro") && !string.IsNullOrEmpty(quoted))
            {
                command.Shortcuts.Add(Shortcut("play_macro_byname", quoted));
                command.MatchedCommand = string.Format("macro \"{0}\"", quoted);
                return true;
            }

            if (Has("ddr"))
            {
                int ddr = NumberAfter("ddr");
                if (ddr < 1)
                    return false;
                string prefix = string.Format("ddr{0}", ddr);
                command.DdrIndex = ddr - 1;
                var said = new List<string>();
                if (Has("load") && !string.IsNullOrEmpty(quoted))
                {
                    command.DdrLoad = true;
                    command.Filename = quoted;
                    command.DdrClipId = string.Format("{0}_{1}_{2}", _source, prefix, ++_clipCount);
                    XElement select = Shortcut(prefix + "_select_clips_by_tag", command.DdrClipId);
                    select.Add(new XElement("entry", new XAttribute("key", "tag"), new XAttribute("value", command.DdrClipId)));
                    command.Shortcuts.Add(select);
                    said.Add(string.Format("load \"{0}\"", quoted));
                }
                if (Has("play"))
                {
                    command.Shortcuts.Add(Shortcut(prefix + "_play", null));
                    said.Add("play");
                    if (Has("wait"))
                    {
                        command.WaitForDdr = true;
                        said.Add("wait");
                    }
                }
                else if (Has("stop") || Has("pause"))
                {
                    command.Shortcuts.Add(Shortcut(prefix + "_stop", null));
                    said.Add("stop");
                }
                if (said.Count == 0)
                    return false;
                command.MatchedCommand = string.Format("ddr {0} {1}", ddr, string.Join(" and ", said));
                return true;
            }

            if (Has("buffer"))
            {
                int buffer = NumberAfter("buffer");
                if (buffer < 1 || !Has("load"))
                    return false;
                command.BufferLoad = true;
                command.BufferIndex = buffer;
                command.Filename = quoted ?? string.Empty;
                command.MatchedCommand = string.Format("buffer {0} load \"{1}\"", buffer, command.Filename);
                return true;
            }

            int dsk = NumberAfter("dsk");
            string dskPrefix = dsk > 0 ? string.Format("main_dsk{0}", dsk) : null;

            if ((Has("transition") || Has("overlay")) && !string.IsNullOrEmpty(quoted))
            {
                bool overlay = Has("overlay");
                if (overlay && dskPrefix == null)
                    return false;
                command.TransitionLoad = !overlay;
                command.OverlayFxLoad = overlay;
                command.EffectFilename = quoted;
                command.EffectLoadPrefix = dskPrefix ?? "main";
                // The index is the effect's slot, which SimpleWordDoc sets when it loads the effect.
                command.Shortcuts.Add(Shortcut(command.EffectLoadPrefix + "_select_index", "1"));
                command.MatchedCommand = string.Format("{0} {1} \"{2}\"", dsk > 0 ? "dsk " + dsk : "main", overlay ? "overlay" : "transition", quoted);
                return true;
            }

            if (dskPrefix != null && (Has("on") || Has("off")))
            {
                int seconds = Seconds();
                if (Has("off"))
                {
                    command.Shortcuts.Add(Shortcut("livestory_dsk_directional", null, ("dskprefix", dskPrefix), ("on", "false")));
                    command.MatchedCommand = string.Format("dsk {0} off", dsk);
                }
                else if (seconds > 0 || Has("for"))
                {
                    XElement timed = Shortcut("livestory_timed_dsk", null, ("dskprefix", dskPrefix));
                    if (seconds > 0)
                        timed.Add(new XElement("entry", new XAttribute("key", "duration"), new XAttribute("value", seconds)));
                    command.Shortcuts.Add(timed);
                    command.MatchedCommand = seconds > 0 ? string.Format("dsk {0} on for {1} seconds", dsk, seconds) : string.Format("dsk {0} on for a while", dsk);
                }
                else
                {
                    command.Shortcuts.Add(Shortcut("livestory_dsk_directional", null, ("dskprefix", dskPrefix), ("on", "true")));
                    command.MatchedCommand = string.Format("dsk {0} on", dsk);
                }
                return true;
            }

            if (Has("wait"))
            {
                int seconds = Seconds();
                if (seconds < 0)
                    seconds = numbers.Count > 0 ? numbers[0] : -1;
                if (seconds <= 0)
                    return false;
                command.WaitSeconds = seconds;
                command.MatchedCommand = string.Format("wait {0} seconds", seconds);
                return true;
            }

            if (Has("take") || Has("auto"))
            {
                string verb = Has("take") ? "take" : "auto";
                command.Shortcuts.Add(Shortcut("main_" + verb, null));
                command.MatchedCommand = verb;
                return true;
            }
            return false;
        }

        /// <summary>The known word nearest to word (edit distance up to 1, or 2 for long words), or null.</summary>
        private static string Nearest(string word, out bool exact)
        {
            exact = Keywords.Contains(word);
            if (exact)
                return word;
            string best = null;
            int bestDistance = int.MaxValue;
            foreach (string keyword in Keywords)
            {
                int distance = Distance(word, keyword);
                if (distance < bestDistance)
                {
                    best = keyword;
                    bestDistance = distance;
                }
            }
            int allowed = word.Length >= 6 ? 2 : 1;
            return word.Length > 2 && bestDistance <= allowed ? best : null;
        }

        private static int Distance(string a, string b)
        {
            var d = new int[a.Length + 1, b.Length + 1];
            for (int i = 0; i <= a.Length; i++)
                d[i, 0] = i;
            for (int j = 0; j <= b.Length; j++)
                d[0, j] = j;
            for (int i = 1; i <= a.Length; i++)
                for (int j = 1; j <= b.Length; j++)
                    d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
            return d[a.Length, b.Length];
        }

        private XElement Shortcut(string name, string value, params (string key, string value)[] entries)
        {
            var shortcut = new XElement("shortcut", new XAttribute("sender", _name), new XAttribute("name", name));
            if (value != null)
                shortcut.Add(new XAttribute("value", value));
            foreach (var entry in entries)
                shortcut.Add(new XElement("entry", new XAttribute("key", entry.key), new XAttribute("value", entry.value)));
            return shortcut;
        }
    }
}
