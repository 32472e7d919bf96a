/*
 * Loads a .docx WordprocessingML script into a WPF FlowDocument for a prompter, turning styled
 * paragraphs, styled runs and commented text into StateParagraph and StateRun elements. Load
 * resets all state, then ParseStyles builds a style-id-to-name map and ParseComments a
 * comment-id-to-text map, and ParseText uses both while it walks the body paragraphs in order.
 * Every WPF object is created through Dispatcher.Invoke on the thread that constructed the
 * instance. In non-interactive mode, comment text becomes AutomationCommands, runs carry datalink
 * pairs, and buffers, DDR clips and transitions are pre-loaded through shortcuts. After loading,
 * the Update methods turn run positions into command times, datalink zones and section marks, and
 * UpdateToolTips pushes the stored command text onto runs.
 */
using DocumentFormat.OpenXml.Packaging;
using FrameWork.Debug.CLR;
using Processing.FuzzyCommands.CLR;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;
using Components.UI.AudioMixer;
using Components.UI.Config;
using Components.UI.Macros;
using Components.UI.Shortcuts;

namespace Components.UI.LiveStory
{
    /// <summary>
    /// Holds the parsed state of one script document; one instance can be reloaded, because Load
    /// clears every map, list and title it fills before parsing again.
    /// </summary>
    internal class SimpleWordDoc
    {
        /// <summary>
        /// Raised during ParseText with a percentage for each paragraph, and once more with
        /// Progress 100 and IsLoading false only in non-interactive loads; having a subscriber is
        /// also one of the two conditions for the buffer, DDR and transition pre-population step.
        /// </summary>
        public event EventHandler<PrompterLoadProgressEventArgs> PrompterLoadProgress;

        /// <summary>
        /// Dispatcher of the thread that constructed the instance; every FlowDocument,
        /// StateParagraph and StateRun is created through it, so these objects belong to that
        /// thread even when Load is called from another one.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get;
            private set;
        }

        /// <summary>
        /// The document being built; Load swaps in a fresh FlowDocument, so a caller holding the
        /// old reference keeps the previous content.
        /// </summary>
        public FlowDocument Document
        {
            get
            {
                return _flowDocument;
            }
            private set
            {
                _flowDocument = value;
            }
        }

       

        /// <summary>
        /// True after Load caught an exception; Load also returns this value.
        /// </summary>
        public bool Error
        {
            get;
            set;
        }

        /// <summary>
        /// The first non-empty text found in a Title-group style; it seeds the SCRIPT_ShowTitle and
        /// SCRIPT_Title keys of the default datalink zone.
        /// </summary>
        public string ShowTitle
        {
            get;
            set;
        }

        /// <summary>
        /// The first non-empty text found in a Heading 1-group style; it seeds the
        /// SCRIPT_ShowDescription and SCRIPT_Heading1 keys of the default datalink zone.
        /// </summary>
        public string ShowDescription
        {
            get;
            set;
        }

        /// <summary>
        /// Offset added to every position from GetScriptPosition and to FindTopText, so command
        /// times, zones and section marks share one vertical origin.
        /// </summary>
        public double TopSpacing
        {
            get;
            set;
        }

        /// <summary>
        /// Width passed to StateRun.GetScriptPosition; UpdateRunLocations, UpdateDatalinkZones and
        /// UpdateSectionLocations all use this same value, so they need to be called again after it
        /// changes.
        /// </summary>
        public double PageWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Maps a buffer index to a filename, filled only at the end of a non-interactive load that
        /// has a progress subscriber; for each index, the first BufferLoad command in run order
        /// wins.
        /// </summary>
        public Dictionary<int, string> InitialBuffers { get; set; } = new Dictionary<int, string>();
        /// <summary>
        /// Maps a run index in _runList to the matched command text joined by newlines; it is
        /// filled in non-interactive loads and applied to the runs by UpdateToolTips.
        /// </summary>
        public Dictionary<int, string> ToolTipText { get; set; } = new Dictionary<int, string>();
        /// <summary>
        /// Maps a run index to true when any command of that run has Error set; this class never
        /// writes a false entry.
        /// </summary>
        public Dictionary<int, bool> StateErrors { get; set; } = new Dictionary<int, bool>();
        /// <summary>
        /// Set during ParseText when any paragraph is detected as right-to-left, and reported in
        /// the final progress event.
        /// </summary>
        public bool IsRightToLeft
        { get; set; }

        /// <summary>
        /// Maps a style id to its display name from the styles part; a character style linked to a
        /// paragraph style takes that paragraph style's name, so run and paragraph styles compare
        /// equal by name.
        /// </summary>
        private Dictionary<string, string> _styleNames = new Dictionary<string, string>();
        /// <summary>
        /// Maps a comment id to its non-blank plain-text paragraphs; ParseText removes an entry
        /// once it has been attached to a run, so each comment feeds at most one run.
        /// </summary>
        private Dictionary<int, List<string>> _comments = new Dictionary<int, List<string>>();
        /// <summary>
        /// StateRuns in document order; their indexes are the keys of ToolTipText and StateErrors,
        /// so the list must not be reordered between a load and UpdateToolTips.
        /// </summary>
        private List<StateRun> _runList = new List<StateRun>();

        private FlowDocument _flowDocument = new FlowDocument();

        /// <summary>
        /// When false, comments are interpreted into commands and datalink pairs are collected;
        /// when true, runs covered by a comment are only flagged.
        /// </summary>
        private bool _interactive = true;
        /// <summary>
        /// Passed to CommandInterpreter when a non-interactive parse starts; it stays null unless
        /// it is given to a constructor or through the AudioMixer setter.
        /// </summary>
        private AudioMixer4 _audioMixer;

        /// <summary>
        /// Captures the current thread's dispatcher only; call Load afterwards to fill the
        /// document.
        /// </summary>
        public SimpleWordDoc()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Captures the current thread's dispatcher and keeps the mixer for the interpreter that
        /// later non-interactive loads create.
        /// </summary>
        public SimpleWordDoc(AudioMixer4 mixer)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            _audioMixer = mixer;
        }

        /// <summary>
        /// Loads immediately, before any mixer can be assigned, so a non-interactive load here
        /// creates its interpreter with a null mixer; check Error for the outcome.
        /// </summary>
        public SimpleWordDoc(string path, bool interactive = true)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Load(path, interactive);
        }


        /// <summary>
        /// Write-only; it takes effect on the next Load, because the interpreter is created inside
        /// ParseText.
        /// </summary>
        public AudioMixer4 AudioMixer
        {
            set { _audioMixer = value; }
        }

        /// <summary>
        /// Returns true on failure. The order of the parse calls matters: ParseText reads
        /// _styleNames and _comments, so running it before ParseStyles or ParseComments would leave
        /// style names unresolved and no commands attached.
        /// </summary>
        public bool Load(string path, bool interactive = true)
        {
            _interactive = interactive;
            ShowTitle = string.Empty;
            ShowDescription = string.Empty;
            Error = false;
            _styleNames.Clear();
            _comments.Clear();
            ToolTipText.Clear();
            StateErrors.Clear();
            _runList = new List<StateRun>();

            // The FlowDocument is a WPF object, so it is created on the owning thread; Invoke
            // blocks until it exists.
            Dispatcher.Invoke(() =>
            {
                _flowDocument = new FlowDocument();
            });

            try
            {
                // FileShare.ReadWrite lets the file be read while another process has it open for
                // writing; the package itself is opened read-only.
                using (FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (WordprocessingDocument wdoc = WordprocessingDocument.Open(fs, false))
                    {
                        ParseStyles(wdoc);
                        ParseComments(wdoc);
                        ParseText(wdoc);
                    }
                }
            }
            catch (IOException e)
            {
                // I/O failures, such as a locked or missing file, are shown to the user at very
                // high priority and logged; any other exception is only logged.
                Config.NotificationSystem.Instance.AddMessage(e.Message, PriorityLevel.VERYHIGH, false, false);
                ExceptionLogger.LogException(e);
                Error = true;
            }
            catch (Exception e)
            {
                ExceptionLogger.LogException(e);
                Error = true;
            }

            return Error;
        }

        /// <summary>
        /// Applies the stored tooltip texts and error flags to runs asynchronously through each
        /// run's dispatcher, so the values appear after this call returns. Keys at or beyond the
        /// run count are ignored and empty tooltip texts are skipped; the indexes refer to the
        /// current _runList.
        /// </summary>
        public void UpdateToolTips()
        {
            foreach (KeyValuePair<int, string> kvp in ToolTipText)
            {
                if (kvp.Key < _runList.Count)
                {
                    if (!string.IsNullOrEmpty(kvp.Value))
                    {
                        // kvp is a fresh variable on each iteration, so each queued lambda sees
                        // its own key and value.
                        _runList[kvp.Key].Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _runList[kvp.Key].ToolTip = kvp.Value;
                        }), DispatcherPriority.Normal);
                    }
                }
            }
            // Error flags are applied as stored, whether true or false, although ParseText only
            // ever stores true.
            foreach (KeyValuePair<int, bool> kvp in StateErrors)
            {
                if (kvp.Key < _runList.Count)
                {
                    _runList[kvp.Key].Dispatcher.BeginInvoke(new Action(() =>
                    {
                        _runList[kvp.Key].ParseError = kvp.Value;
                    }), DispatcherPriority.Normal);
                }
            }
        }

        /// <summary>
        /// Builds _styleNames in two passes: paragraph styles map their id to their name, then each
        /// character style whose linked style id is already mapped takes that name. For example, a
        /// character style linked to a paragraph id mapped to 'heading 2' also maps to 'heading 2'.
        /// Styles without an id or a name are not added, so their raw ids are used later.
        /// </summary>
        private void ParseStyles(WordprocessingDocument wdoc)
        {
            try
            {
                StyleDefinitionsPart styleDefinitionsPart = wdoc.MainDocumentPart.StyleDefinitionsPart;
                if (styleDefinitionsPart != null && styleDefinitionsPart.Styles != null)
                {
                    // First, parse paragraph styles (like normal), and add them to the Dictionary
                    foreach (var s in styleDefinitionsPart.Styles.Elements<DocumentFormat.OpenXml.Wordprocessing.Style>().Where(s => s.Type == DocumentFormat.OpenXml.Wordprocessing.StyleValues.Paragraph))
                    {
                        if (!string.IsNullOrEmpty(s.StyleId))
                        {
                            if (!string.IsNullOrEmpty(s.StyleName?.Val))
                            {
                                _styleNames[s.StyleId] = s.StyleName.Val;
                            }
                        }
                    }

                    // Then get the character styles (like Strong Emphasis) and see if something key in the Dictionary is linked.
                    foreach (var s in styleDefinitionsPart.Styles.Elements<DocumentFormat.OpenXml.Wordprocessing.Style>().Where(s => s.Type == DocumentFormat.OpenXml.Wordprocessing.StyleValues.Character && s.LinkedStyle != null))
                    {
                        if (!string.IsNullOrEmpty(s.StyleId))
                        {
                            // Only links to paragraph styles found in the first pass resolve; a
                            // link to another character style or to an unknown id is ignored.
                            if (!string.IsNullOrEmpty(s.LinkedStyle?.Val) && _styleNames.ContainsKey(s.LinkedStyle.Val))
                            {
                                _styleNames[s.StyleId] = _styleNames[s.LinkedStyle.Val];
                            }
                        }
                    }
                }
            }
            catch
            {
                // If parsing fails, just clear the dictionary and use the raw style ids.
                _styleNames.Clear();
            }
        }

        /// <summary>
        /// Reads the comments part as raw XML and, for each comment with a numeric id, stores the
        /// plain text of each non-blank paragraph in order. A comment whose paragraphs are all
        /// blank, or whose id does not parse as an unsigned integer, is not stored, so the text it
        /// covers never gets commands from it.
        /// </summary>
        private void ParseComments(WordprocessingDocument wdoc)
        {
            WordprocessingCommentsPart commentsPart = wdoc.MainDocumentPart.WordprocessingCommentsPart;
            if (commentsPart != null && commentsPart.Comments != null)
            {
                using (StreamReader sr = new StreamReader(commentsPart.GetStream()))
                {
                    XDocument xdoc = XDocument.Load(sr);

                    // Each comment is expected to have an id attribute; without one, reading Value
                    // throws, and since this method has no catch, Load reports the error.
                    var commentData = from comment in xdoc.Root.Descendants(CommentElement)
                                      let wt = comment.Descendants(TextRunElement)
                                      select new
                                      {
                                          pId = comment.Attribute(IdAttribute).Value,
                                          pParagraphs = wt,
                                          cChildren = comment.Elements(ParagraphElement)
                                      };

                    foreach (var cmt in commentData)
                    {
                        List<string> commandList = new List<string>();
                        // Each direct paragraph of the comment becomes one list entry, so a
                        // comment with several paragraphs yields several command strings.
                        foreach (XElement paraElem in cmt.cChildren)
                        {
                            string paraText = PlainTextFromParagraph(paraElem);
                            if (!String.IsNullOrWhiteSpace(paraText))
                            {
                                commandList.Add(paraText);
                            }
                        }

                        uint commentID = 0;
                        if (commandList.Count > 0)
                        {
                            if (uint.TryParse(cmt.pId, out commentID))
                            {
                                // A later comment with the same id replaces the earlier list.
                                _comments[(int)commentID] = commandList;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// All formatting strips here
        /// </summary>
        private string PlainTextFromParagraph(XElement paraElem)
        {
            // Only direct w:r children are read, so text inside hyperlink or inserted-revision
            // elements of a comment paragraph is not included.
            StringBuilder text = new StringBuilder();
            foreach (XElement para in paraElem.Elements())
            {
                // iterate through text runs
                if (para.Name == RunElement)
                {
                    XElement runProperties = para.Element(RunPropertiesElement); // r:Property.
                    // Runs marked hidden by a vanish element in their properties contribute
                    // nothing.
                    if (runProperties == null || runProperties.Element(w_vanish) == null)// no vanish property
                    {
                        foreach (string s in (from seg in para.Descendants(TextRunElement) select seg.Value))
                        {
                            // Curly double and single quotes become straight ones and the ellipsis
                            // character becomes three dots, so a curly-quoted “play” reaches the
                            // interpreter as "play".
                            string sNoQuotes = s.Replace('“', '\"').Replace('”', '\"').Replace('‘', '\'').Replace('’', '\'').Replace("…", "...");
                            text.Append(sNoQuotes);
                        }
                    }
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// For each overlay-effect or transition load command, in run order, assigns a dropdown
        /// index per EffectLoadPrefix and fires that prefix's _set_transition shortcut with the
        /// path and index. Indexes start at 1; each new filename under a prefix takes the next
        /// index, and a repeated filename reuses its index, so files a, b, a under prefix 2 get 1,
        /// 2, 1. Only indexes below 8 are sent, which loads at most seven distinct files per
        /// prefix, and the command's own shortcut XML is rewritten to use the assigned index.
        /// </summary>
        private void PrePopulateTransitions()
        {
            Shortcuts.Shortcuts shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            // mapping comment load transition shortcuts (2, 5, 6, etc) to the dropdown index to use
            Dictionary<string /*comment state number*/, int /*dropdown index*/> filenameLoadCount = new Dictionary<string, int>();
            // mapping comment load shortcuts (2, 5, 6, etc) to the filename on the disk
            Dictionary<string /*comment state number*/, Dictionary<string /*filename*/, int /*dropdown index*/>> filenameLookup = new Dictionary<string, Dictionary<string, int>>();

            for (int i = 0; i < _runList.Count; ++i)
            {
                StateRun run1 = _runList[i];
                foreach (AutomationCommand command in run1.Commands)
                {
                    // Only commands with both a filename and a load prefix take part; the others
                    // are skipped without using an index.
                    if (command.OverlayFxLoad || command.TransitionLoad)
                    {
                        if (!string.IsNullOrEmpty(command.EffectFilename) && !string.IsNullOrEmpty(command.EffectLoadPrefix))
                        {
                            string commentStateString = command.EffectLoadPrefix;
                            string filename = command.EffectFilename;

                            // The count for a prefix starts at 1 rather than 0, so its first file
                            // gets dropdown index 1.
                            if (!filenameLoadCount.Keys.Contains(commentStateString))
                            {
                                filenameLoadCount[commentStateString] = 1;
                            }
                            if (!filenameLookup.Keys.Contains(commentStateString))
                            {
                                filenameLookup[commentStateString] = new Dictionary<string, int>();
                            }
                            int index = filenameLoadCount[commentStateString];
                            // we already loaded this file, use the existing index
                            if (filenameLookup[commentStateString].Keys.Contains(filename))
                            {
                                index = filenameLookup[commentStateString][filename];
                            }
                            else
                            {
                                // this is a new shortcut load, set the index and increment the load count
                                filenameLookup[commentStateString][filename] = index;
                                // Only new filenames advance the counter, so duplicates do not use
                                // up indexes.
                                filenameLoadCount[commentStateString] = index + 1;
                            }
                            // Limited to 8 dropdown indices
                            if (index < 8)
                            {
                                ShortcutEventArgs loadArgs = new ShortcutEventArgs();
                                // The shortcut name is the prefix followed by _set_transition, so
                                // prefix 5 gives 5_set_transition.
                                loadArgs.ShortcutName = string.Format("{0}_set_transition", commentStateString);
                                loadArgs.SetValue("path", filename);
                                loadArgs.SetValue("index", index);
                                shortcuts.TriggerShortcutNoLog(loadArgs.ShortcutName, loadArgs);

                                string loadName = string.Format("{0}_set_transition", commentStateString);
                                string selectName = string.Format("{0}_select_index", commentStateString);
                                // check if this is the right shortcut event, if so update the index
                                foreach (var element in command.Shortcuts)
                                {
                                    XAttribute nameAttr = element.Attribute("name");
                                    if (nameAttr != null)
                                    {
                                        // Matched by substring: a name containing the load name
                                        // has its first entry whose key equals index (compared
                                        // case-insensitively) set to the assigned index, and the
                                        // search stops there.
                                        if (nameAttr.Value.Contains(loadName))
                                        {
                                            foreach (var curEntry in element.Elements("entry"))
                                            {
                                                XAttribute keyAttr = curEntry.Attribute("key");
                                                if (keyAttr != null)
                                                {
                                                    if (string.Compare(keyAttr.Value, "index", true) == 0)
                                                    {
                                                        curEntry.SetAttributeValue("value", index);
                                                        break;
                                                    }
                                                }

                                            }
                                        }
                                        else if (nameAttr.Value.Contains(selectName))
                                        {
                                            // Select shortcuts carry the index directly in their
                                            // own value attribute.
                                            element.SetAttributeValue("value", index);
                                        }
                                    }
                                }
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the clips named by DDR load commands into their DDRs through shortcuts. DdrIndex
        /// is zero-based, so index 0 targets ddr1. Each load command adds its file with the clip id
        /// as tag and noselect set. Afterwards, each DDR that was touched selects clip 0 and moves
        /// its playhead there.
        /// </summary>
        private void PrePopulateDdrs()
        {
            List<string> ddrNames = new List<string>();
            Shortcuts.Shortcuts shortcuts = Shortcuts.Shortcuts.GetShortcuts();
            for (int i = 0; i < _runList.Count; ++i)
            {
                StateRun run1 = _runList[i];
                foreach (AutomationCommand command in run1.Commands)
                {
                    if (command.DdrLoad)
                    {
                        // Load commands without a filename are skipped and do not reset their DDR.
                        if (!String.IsNullOrEmpty(command.Filename))
                        {
                            string ddrName = string.Format("ddr{0}", command.DdrIndex + 1);
                            string filename = command.Filename;
                            string clipId = command.DdrClipId;
                            // start fresh if this is the first time we load into this DDR
                            if (!ddrNames.Contains(ddrName))
                            {
                                ddrNames.Add(ddrName);
                                // The reset sequence runs once per DDR per load, before its first
                                // clip is added: stop, rename preset -1 to Automation and select
                                // it, then select and remove all clips, so clips from a previous
                                // script are cleared.
                                shortcuts.TriggerShortcutNoLog(ddrName + "_stop");
                                ShortcutEventArgs rsArgs = new ShortcutEventArgs();
                                rsArgs.ShortcutName = ddrName + "_rename_preset";
                                rsArgs.SetValue("index", -1);
                                rsArgs.SetValue("new_name", "Automation");
                                shortcuts.TriggerShortcutNoLog(rsArgs.ShortcutName, rsArgs);
                                shortcuts.TriggerShortcutNoLog(ddrName + "_select_preset", -1);
                                shortcuts.TriggerShortcutNoLog(ddrName + "_selectall_clips");
                                shortcuts.TriggerShortcutNoLog(ddrName + "_remove_currently_selected_clips");
                            }
                            // Clips are added in run order, so the clip 0 selected at the end is
                            // the first file the script loads into that DDR.
                            ShortcutEventArgs args = new ShortcutEventArgs();
                            args.ShortcutName = ddrName + "_add_clip";
                            args.SetValue("path", filename);
                            args.SetValue("tag", clipId);
                            args.SetValue("noselect", true);
                            shortcuts.TriggerShortcutNoLog(args.ShortcutName, args);
                        }
                    }
                }
            }
            // select and cue up the first clip in the replay server, even if 0 is already selected make sure to cue it for correct selected combobox state
            foreach (string ddrName in ddrNames)
            {
                shortcuts.TriggerShortcutNoLog(ddrName + "_select_clip", 0);
                shortcuts.TriggerShortcutNoLog(ddrName + "_move_playhead_to_clip", 0);
            }
        }

        /// <summary>
        /// Maps each BufferIndex to the filename of the first BufferLoad command for it, in run
        /// order. A BufferLoad without a filename is given a fixed default title filename, and that
        /// value is written into the command itself, so the change outlasts this call.
        /// </summary>
        private Dictionary<int, string> GetInitialBuffers()
        {
            Dictionary<int, string> buffers = new Dictionary<int, string>();
            for (int i = 0; i < _runList.Count; ++i)
            {
                StateRun run = _runList[i];
                foreach (AutomationCommand command in run.Commands)
                {
                    if (command.BufferLoad)
                    {
                        if (string.IsNullOrEmpty(command.Filename))
                        {
                            command.Filename = "##NEWTEKDEFAULTTITLE##.livegfx";
                        }

                        // Later loads into the same buffer do not replace the first one.
                        if (!buffers.ContainsKey(command.BufferIndex))
                        {
                            buffers[command.BufferIndex] = command.Filename;
                        }
                    }
                }
            }
            return buffers;
        }

        /// <summary>
        /// Sets each command's Time to its run's script position at PageWidth plus TopSpacing,
        /// truncated to a whole number, and returns all commands in run order; commands in the same
        /// run share one time.
        /// </summary>
        public List<AutomationCommand> UpdateRunLocations()
        {
            List<AutomationCommand> commands = new List<AutomationCommand>();
            foreach (StateRun run in _runList)
            {
                // For example, a script position of 412.8 with TopSpacing 20 gives 432.
                long position = (long)(run.GetScriptPosition(PageWidth) + TopSpacing);

                foreach (AutomationCommand command in run.Commands)
                {
                    command.Time = position;
                    commands.Add(command);
                }
            }
            return commands;
        }

        /// <summary>
        /// Builds time zones of datalink values. A default zone at 0 holds the show title and
        /// description, and each run with datalink pairs starts a zone at its position, copying
        /// from the previous zone any keys it does not set itself. Runs at a position that already
        /// has a zone merge into it. Each new zone sets the previous zone's EndTime, the last zone
        /// ends at Int64.MaxValue, and every zone is then given every key seen, with an empty
        /// string where it is missing.
        /// </summary>
        public List<Zone> UpdateDatalinkZones()
        {
            // Fixed SCRIPT_ keys that are present in every zone even if no run sets them.
            string[] nghValues = { "SCRIPT_ShowTitle", "SCRIPT_Title", "SCRIPT_ShowDescription", "SCRIPT_Heading1", "SCRIPT_ShowSegment", "SCRIPT_Heading2", "SCRIPT_CueName", "SCRIPT_Heading3", "SCRIPT_Info", "SCRIPT_Subtitle", "SCRIPT_CueDescription" };

            List<Zone> zones = new List<Zone>();
            Dictionary<Int64, Zone> zoneDictionary = new Dictionary<long, Zone>();
            List<string> dlKeys = new List<string>(nghValues);

            Zone defaultZone = new Zone();
            defaultZone.StartTime = 0;
            defaultZone.DatalinkPairs["SCRIPT_ShowTitle"] = ShowTitle;
            defaultZone.DatalinkPairs["SCRIPT_Title"] = ShowTitle;
            defaultZone.DatalinkPairs["SCRIPT_ShowDescription"] = ShowDescription;
            defaultZone.DatalinkPairs["SCRIPT_Heading1"] = ShowDescription;
            zoneDictionary[0] = defaultZone;

            foreach (StateRun run in _runList)
            {
                // Runs without datalink pairs create no zone; this includes every run from an
                // interactive load, which collects no pairs.
                if (run.DatalinkPairs.Count() >= 1)
                {
                    // Computed the same way as command times, so zones and commands line up on one
                    // scale.
                    Int64 position = (long)(run.GetScriptPosition(PageWidth) + TopSpacing);
                    Zone newZone = new Zone();
                    newZone.RunType |= run.RunTypes;
                    newZone.StartTime = position;
                    newZone.DatalinkPairs = new Dictionary<string, string>(run.DatalinkPairs);
                    foreach (string key in run.DatalinkPairs.Keys)
                    {
                        if (!dlKeys.Contains(key))
                        {
                            dlKeys.Add(key);
                        }
                    }
                    // For example, two runs both at position 300 produce one zone whose run types
                    // and pairs are combined, with the later run's value winning per key; a run at
                    // position 0 merges into the default zone.
                    if (zoneDictionary.ContainsKey(position))
                    {
                        zoneDictionary[position].RunType |= run.RunTypes;
                        foreach (KeyValuePair<string, string> kvp in newZone.DatalinkPairs)
                        {
                            zoneDictionary[position].DatalinkPairs[kvp.Key] = kvp.Value;
                        }
                    }
                    else
                    {
                        // From here on, defaultZone names the most recently created zone, so each
                        // new zone inherits from the one created just before it in run order. For
                        // example, if the zone at 0 has SCRIPT_Title and a run at 500 sets only
                        // SCRIPT_CueName, the new zone has both keys and the zone at 0 ends at
                        // 500.
                        defaultZone.EndTime = newZone.StartTime;

                        foreach (KeyValuePair<string, string> kvp in defaultZone.DatalinkPairs)
                        {
                            if (!newZone.DatalinkPairs.Keys.Contains(kvp.Key))
                            {
                                newZone.DatalinkPairs[kvp.Key] = kvp.Value;
                            }
                        }

                        zoneDictionary[position] = newZone;
                        defaultZone = newZone;
                    }
                }
            }

            defaultZone.EndTime = Int64.MaxValue;

            // Sorting by StartTime returns zones in position order, whatever order the dictionary
            // holds them in.
            zones = new List<Zone>(zoneDictionary.Values);
            zones = zones.OrderBy(i => i.StartTime).ToList();
            // Padding every zone with every key means a key set in one zone appears as empty in
            // zones that do not carry it, rather than being absent.
            foreach (Zone zone in zones)
            {
                foreach (string key in dlKeys)
                {
                    if (!zone.DatalinkPairs.ContainsKey(key))
                    {
                        zone.DatalinkPairs[key] = string.Empty;
                    }
                }
            }

            return zones;
        }

        /// <summary>
        /// Returns the top Y of the first Run in the first paragraph that has one, plus TopSpacing,
        /// truncated to int. When the document is null or holds no Run, it returns 0 without adding
        /// TopSpacing.
        /// </summary>
        public int FindTopText()
        {
            int retval = 0;
            if (_flowDocument == null)
            {
                return retval;
            }
            foreach (var block in _flowDocument.Blocks)
            {
                if (block is Paragraph)
                {
                    // Only Run inlines count; other inline kinds are passed over until a Run is
                    // found.
                    foreach (var inline in ((Paragraph)block).Inlines)
                    {
                        if (inline is Run)
                        {
                            retval = (int)((Run)inline).ContentStart.GetCharacterRect(LogicalDirection.Forward).TopLeft.Y;
                            return retval + (int)TopSpacing;
                        }
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// Returns section marker positions: first the top of the text, then the position of every
        /// ShowSegment run, each one less than its computed value. For example, top text at 120 and
        /// one segment run at 840 give 119 and 839. Entries follow run order and are not sorted.
        /// </summary>
        public List<int> UpdateSectionLocations()
        {
            List<int> sectionLocations = new List<int>();
            sectionLocations.Add(FindTopText() - 1);
            foreach (StateRun run in _runList)
            {
                if (run.RunTypes.HasFlag(StateType.ShowSegment))
                {
                    // The int cast truncates, like the long casts used for commands and zones, so
                    // these positions match theirs.
                    int position = (int)(run.GetScriptPosition(PageWidth) + TopSpacing);
                    sectionLocations.Add(position - 1);
                }
            }
            return sectionLocations;
        }


        /// <summary>
        /// Walks every paragraph under the body, building one StateParagraph per paragraph and
        /// adding runs to it. Paragraph properties fix the paragraph style, its type flags and its
        /// direction, and comment range markers track which comment covers the runs that follow.
        /// Each text run becomes a StateRun when it is styled or commented, and a plain Run
        /// otherwise. Non-interactive loads also collect datalinks and commands, and finish by
        /// pre-populating buffers, DDRs and transitions.
        /// </summary>
        private void ParseText(WordprocessingDocument wdoc)
        {
            // Interactive mode leaves the interpreter null, which later selects the branch that
            // only flags command runs.
            CommandInterpreter interpreter = _interactive ? null : new CommandInterpreter("LiveStory", "LiveStory", _audioMixer);
            // Holds Heading 3 texts already seen; it is only checked to avoid adding the same text
            // twice.
            List<string> cueNames = new List<string>();
            IsRightToLeft = false;

            using (StreamReader sr = new StreamReader(wdoc.MainDocumentPart.GetStream()))
            {
                XDocument xdoc = XDocument.Load(sr);

                // Descendants rather than Elements, so paragraphs nested inside tables or other
                // containers under the body are included, in document order.
                var paras =
                    from par in xdoc.Root.Element(BodyElement).Descendants(ParagraphElement)
                    let par_style = par.Elements(ParagraphPropertiesElement).Elements(ParagraphStyleElement).FirstOrDefault()
                    let par_intro = par.Elements(ParagraphPropertiesElement).FirstOrDefault()
                    let par_list = par.Elements(ParagraphPropertiesElement).Elements(w_numPr).FirstOrDefault()
                    select new
                    {
                        pElement = par,
                        pStyle = par_style != null ? par_style.Attribute(ValueAttribute).Value : null,
                        par_inline = par_intro,
                        lexedChildren = from i in par.Elements()
                                        where i.Name == RunElement ||
                                              i.Name == InsertedRunElement ||
                                              i.Name == HyperlinkElement ||
                                              i.Name == w_numId ||
                                              i.Name == w_numPr ||
                                              i.Name == w_ilvl
                                        select i,
                        par_list
                    };

                // Count() runs the query once to size the progress, and the foreach runs it again.
                // The extra 1 keeps in-loop progress below 100: three paragraphs give 25, 50 and
                // 75, leaving 100 for the final event.
                int count = paras.Count() + 1;
                int step = 1;
                foreach (var paragraph in paras)
                {
                    if (PrompterLoadProgress != null)
                    {
                        PrompterLoadProgressEventArgs e = new PrompterLoadProgressEventArgs();
                        e.Progress = (int)((100.0 * step) / count); //need 100.0 else we use integer math
                        e.IsLoading = true;
                        PrompterLoadProgress(this, e);
                    }
                    ++step;

                    StateParagraph paragraph1 = null;
                    StateType paraType = StateType.None;
                    // StateParagraph is a WPF element, so it is created on the dispatcher's
                    // thread; Invoke waits, so paragraph1 is set before it is used.
                    Dispatcher.Invoke(() =>
                    {
                        paragraph1 = new StateParagraph();
                    });
                    // These are reset for each paragraph, so an open comment range or a pending
                    // range end does not carry into the next paragraph.
                    bool isInCommentRange = false;
                    int commentRangeStartCounter = -1;
                    int commandComment = -1;
                    string paraStyle = string.Empty;
                    string runText = string.Empty;
                    bool paraIsRightToLeft = false;

                    // Children are handled in document order; pPr normally comes first, so
                    // paraStyle and runText are known before any run is seen, and runs placed
                    // before it would see no paragraph style.
                    foreach (XElement pElement in paragraph.pElement.Elements())
                    {
                        // paragraph properties handler
                        if (pElement.Name == ParagraphPropertiesElement)
                        {
                            // look at the paragraph style info
                            XElement pStyle = pElement.Element(ParagraphStyleElement);
                            // The style id is translated to its name through _styleNames, and
                            // Normal counts as no style, so plain body paragraphs produce no
                            // states from their paragraph style.
                            if (pStyle != null && pStyle.Attribute(ValueAttribute) != null)
                            {
                                paraStyle = pStyle.Attribute(ValueAttribute).Value;
                                if (_styleNames.ContainsKey(paraStyle))
                                {
                                    paraStyle = _styleNames[paraStyle];
                                }
                                if (paraStyle == "Normal")
                                    paraStyle = string.Empty;
                            }

                            // look at the right to left information for paragraphs that are pre-populated and have no actual text in the document
                            bool tempIsRTL = false;
                            // A w:rtl mark in the paragraph's own run properties counts as
                            // right-to-left even when the paragraph has no text.
                            XElement pRLElement = pElement.Element(RunPropertiesElement);
                            if (pRLElement != null)
                            {
                                if (pRLElement.Element(RightToLeft) != null)
                                {
                                    tempIsRTL = true;
                                }
                            }

                            // Additional options for Hebrew/Arabic text
                            bool tempIsBiDi = false;
                            XElement pBidiElement = pElement.Element(Bidi);
                            if (pBidiElement != null)
                            {
                                // bidi counts as on unless its val is exactly 0.
                                if (pBidiElement.Attribute(ValueAttribute) != null && pBidiElement.Attribute(ValueAttribute).Value == "0")
                                {
                                    tempIsBiDi = false;
                                }
                                else
                                {
                                    tempIsBiDi = true;
                                }
                            }

                            bool tempIsRightAlign = false;
                            XElement pRightJustify = pElement.Element(RightJustify);
                            if (pRightJustify != null)
                            {
                                // Only jc with val right counts; any other justification leaves
                                // this false.
                                if (pRightJustify.Attribute(ValueAttribute) != null && pRightJustify.Attribute(ValueAttribute).Value == "right")
                                {
                                    tempIsRightAlign = true;
                                }
                                else
                                {
                                    tempIsRightAlign = false;
                                }
                            }

                            // Any one of the three signals marks the paragraph right-to-left; a
                            // run with w:rtl can also set it later.
                            if (tempIsRTL || tempIsBiDi || tempIsRightAlign)
                            {
                                paraIsRightToLeft = true;
                            }

                            // get the whole paragraph content
                            StringBuilder paraTemp = new StringBuilder();
                            // Re-reads the whole paragraph from inside the pPr branch to gather
                            // runText: the text of the visible runs whose style is empty or equal
                            // to paraStyle. Runs with another character style are left out.
                            foreach (var paraElement in paragraph.pElement.Elements())
                            {
                                if (paraElement.Name == RunElement)
                                {
                                    string style = string.Empty;
                                    XElement r = paraElement.Element(RunPropertiesElement);// r:Property.
                                    if (r != null)
                                    {
                                        // continue skips only this hidden run; the loop moves on
                                        // to the next child.
                                        if (r.Element(w_vanish) != null)// vanish property
                                            continue;
                                        XElement s = r.Element(RunStyleElement);
                                        if (s != null && s.Attribute(ValueAttribute) != null)
                                        {
                                            style = s.Attribute(ValueAttribute).Value;
                                            // When the id ends with a suffix such as Char, Replace
                                            // deletes every occurrence of that text, so
                                            // Heading2Char becomes Heading2, which is then looked
                                            // up in _styleNames.
                                            if (style.EndsWith("Char"))
                                            {
                                                style = style.Replace("Char", "");
                                            }
                                            if (style.EndsWith("Car"))
                                            {
                                                style = style.Replace("Car", "");
                                            }
                                            if (style.EndsWith("Zchn"))
                                            {
                                                style = style.Replace("Zchn", "");
                                            }
                                            if (style.EndsWith("Carattere"))
                                            {
                                                style = style.Replace("Carattere", "");
                                            }
                                            if (_styleNames.ContainsKey(style))
                                            {
                                                style = _styleNames[style];
                                            }
                                        }
                                    }

                                    // if the run style is the same as the paragraph style, it's active on the run
                                    if (String.IsNullOrEmpty(style) || string.Compare(style, paraStyle) == 0)
                                    {
                                        // The comparison is against the resolved paraStyle, so a
                                        // run style matches only when its resolved name equals the
                                        // paragraph's.
                                        foreach (var text in from e in paraElement.Elements()
                                                             where e.Name == TextRunElement
                                                             select e)
                                        {
                                            paraTemp.Append(text.Value);
                                        }
                                    }
                                }
                            }
                            runText = paraTemp.ToString();

                            // check for datalinks and commands
                            if (string.IsNullOrEmpty(paraStyle) || string.IsNullOrEmpty(runText))
                            {
                                // When either value is empty, the type switch is skipped and the
                                // loop moves to the next child. A non-empty paraStyle still makes
                                // later runs StateRuns, but without the paragraph-style datalinks,
                                // which need runText.
                                continue;
                            }
                            //check for header styles
                            switch (paraStyle)
                            {
                                // Sets paragraph-level type flags from the style name. The Title
                                // and Heading 1 groups also record ShowTitle or ShowDescription,
                                // but only the first time; later matching paragraphs keep the
                                // first value. Heading 3 records its text in cueNames once.
                                // Unlisted styles add no flags.
                                case "Title":
                                case "Ttulo":
                                case "Titre":
                                case "Titel":
                                case "Titolo":
                                    // The Title group adds both ShowTitle and Info.
                                    paraType |= StateType.ShowTitle;
                                    paraType |= StateType.Info;
                                    if (!string.IsNullOrEmpty(ShowTitle))
                                    {
                                        break;
                                    }
                                    ShowTitle = runText;
                                    break;
                                case "Titre1":
                                case "Ttulo1":
                                case "Heading1":
                                case "berschrift1":
                                case "Titolo1":
                                case "heading 1":
                                    paraType |= StateType.ShowDescription;
                                    if (!string.IsNullOrEmpty(ShowDescription))
                                    {
                                        break;
                                    }
                                    ShowDescription = runText;
                                    break;
                                case "Titre2":
                                case "Ttulo2":
                                case "Heading2":
                                case "berschrift2":
                                case "Titolo2":
                                case "heading 2":
                                    paraType |= StateType.ShowSegment;
                                    break;
                                case "Titre3":
                                case "Ttulo3":
                                case "Heading3":
                                case "berschrift3":
                                case "Titolo3":
                                case "heading 3":
                                    paraType |= StateType.CueName;
                                    if (cueNames.Contains(runText))
                                    {
                                        break;
                                    }
                                    cueNames.Add(runText);

                                    break;
                                case "Subtitle":
                                case "Subttulo":
                                case "Sottotitolo":
                                case "Sous-titre":
                                case "Untertitel":
                                    paraType |= StateType.Info;
                                    break;
                                default:
                                    break;
                            }
                        }
                        else if (pElement.Name == CommentRangeStartElement)
                        {
                            // Records the id of the comment whose range starts here, when it
                            // parses; an unparseable id leaves -1, which matches no entry in
                            // _comments.
                            if (pElement.Attribute(IdAttribute) != null)
                            {
                                uint intOutput = 0;
                                if (uint.TryParse(pElement.Attribute(IdAttribute).Value, out intOutput))
                                {
                                    commentRangeStartCounter = (int)intOutput;
                                }
                            }
                            isInCommentRange = true;
                        }
                        else if (pElement.Name == CommentRangeEndElement)
                        {
                            // At a range end, the comment becomes pending in commandComment only
                            // if it has stored text; it then attaches to the next StateRun in this
                            // paragraph. The open-range id is cleared, so runs after the end no
                            // longer count as inside the range.
                            if (_comments.ContainsKey(commentRangeStartCounter))
                            {
                                commandComment = commentRangeStartCounter;
                            }
                            isInCommentRange = false;
                            commentRangeStartCounter = -1;
                        }
                        else if (pElement.Name == RunElement)
                        {
                            // See if they are run level overrides
                            var runtext = from e in pElement.Elements()
                                          where e.Name == TextRunElement
                                          select e;
                            // A run's text is all its w:t children joined; tabs, breaks and other
                            // children are ignored.
                            StringBuilder sb = new StringBuilder();
                            foreach (var text in runtext)
                            {
                                sb.Append(text.Value);
                            }

                            // get the run style
                            string runStyle = string.Empty;
                            bool runIsRightToLeft = false;
                            XElement r = pElement.Element(RunPropertiesElement);// r:Property.
                            if (r != null)
                            {
                                // Hidden runs are skipped entirely, before their style or
                                // direction is read.
                                if (r.Element(w_vanish) != null)// vanish property
                                    continue;
                                // A right-to-left run also marks its paragraph as right-to-left.
                                if (r.Element(RightToLeft) != null)
                                {
                                    runIsRightToLeft = true;
                                    paraIsRightToLeft = true;
                                }
                                XElement s = r.Element(RunStyleElement);
                                if (s != null && s.Attribute(ValueAttribute) != null)
                                {
                                    runStyle = s.Attribute(ValueAttribute).Value;
                                    if (runStyle.EndsWith("Char"))
                                    {
                                        runStyle = runStyle.Replace("Char", "");
                                    }
                                    if (runStyle.EndsWith("Car"))
                                    {
                                        runStyle = runStyle.Replace("Car", "");
                                    }
                                    if (runStyle.EndsWith("Zchn"))
                                    {
                                        runStyle = runStyle.Replace("Zchn", "");
                                    }
                                    if (runStyle.EndsWith("Carattere"))
                                    {
                                        runStyle = runStyle.Replace("Carattere", "");
                                    }
                                    if (_styleNames.ContainsKey(runStyle))
                                    {
                                        runStyle = _styleNames[runStyle];
                                    }
                                    // Normal as a run style counts as no style, as it does for
                                    // paragraphs.
                                    if (runStyle == "Normal")
                                        runStyle = string.Empty;
                                }
                            }

                            // Runs with no text produce nothing, so a pending comment waits for
                            // the next run that has text.
                            if (sb.Length > 0)
                            {
                                string text = sb.ToString();

                                // A run becomes a StateRun when it has a run style, when its
                                // paragraph still has an unconsumed style, when it lies inside a
                                // comment range, or when a comment range ended before it in this
                                // paragraph; otherwise it becomes a plain Run.
                                if (!String.IsNullOrEmpty(runStyle) || !String.IsNullOrEmpty(paraStyle) || isInCommentRange || (commandComment > -1))
                                {
                                    // so commands may be added if this is producing a state
                                    List<AutomationCommand> commandsList = new List<AutomationCommand>();
                                    // and datalinks may be added as well
                                    Dictionary<string, string> datalinkPairs = new Dictionary<string, string>();

                                    // The run starts with the paragraph's flags and adds its own
                                    // to them.
                                    StateType runType = paraType;

                                    // check for paragraph styles, then much the run content based on these overriding run styles
                                    if (!String.IsNullOrEmpty(paraStyle) && !String.IsNullOrEmpty(runText))
                                    {
                                        // Paragraph-style handling happens only for the first
                                        // StateRun of the paragraph: runText and paraStyle are
                                        // cleared afterwards, so later runs in the same paragraph
                                        // become plain Runs unless they have their own style or
                                        // comment.
                                        string datalinkSuffix = string.Empty;
                                        switch (paraStyle)
                                        {
                                            case "Title":
                                            case "Ttulo":
                                            case "Titre":
                                            case "Titel":
                                            case "Titolo":
                                                datalinkSuffix = "ShowTitle";
                                                runType |= StateType.ShowTitle;
                                                // Adding Info to paraType, not just to runType, also
                                                // affects the StateTypes given to the paragraph
                                                // after the loop.
                                                paraType |= StateType.Info;
                                                if (!string.IsNullOrEmpty(ShowTitle))
                                                {
                                                    break;
                                                }
                                                ShowTitle = runText;
                                                break;
                                            case "Titre1":
                                            case "Ttulo1":
                                            case "Heading1":
                                            case "berschrift1":
                                            case "Titolo1":
                                            case "heading 1":
                                                runType |= StateType.ShowDescription;
                                                datalinkSuffix = "ShowDescription";
                                                if (!string.IsNullOrEmpty(ShowDescription))
                                                {
                                                    break;
                                                }
                                                ShowDescription = runText;
                                                break;
                                            case "Titre2":
                                            case "Ttulo2":
                                            case "Heading2":
                                            case "berschrift2":
                                            case "Titolo2":
                                            case "heading 2":
                                                datalinkSuffix = "ShowSegment";
                                                runType |= StateType.ShowSegment;
                                                break;
                                            case "Titre3":
                                            case "Ttulo3":
                                            case "Heading3":
                                            case "berschrift3":
                                            case "Titolo3":
                                            case "heading 3":
                                                datalinkSuffix = "CueName";
                                                runType |= StateType.CueName;
                                                if (cueNames.Contains(runText))
                                                {
                                                    break;
                                                }
                                                cueNames.Add(runText);
                                                break;
                                            case "Subtitle":
                                            case "Subttulo":
                                            case "Sottotitolo":
                                            case "Sous-titre":
                                            case "Untertitel":
                                                datalinkSuffix = "Info";
                                                runType |= StateType.Info;
                                                break;
                                            default:
                                                datalinkSuffix = string.Empty;
                                                break;
                                        }
                                        // Non-interactive runs get the whole paragraph text under
                                        // SCRIPT_ plus the group name and under SCRIPT_ plus the
                                        // style name. For example, a 'heading 2' paragraph reading
                                        // Weather gives SCRIPT_ShowSegment and SCRIPT_heading 2,
                                        // both set to Weather.
                                        if (!_interactive)
                                        {
                                            if (!string.IsNullOrEmpty(datalinkSuffix))
                                            {
                                                datalinkPairs[string.Format("SCRIPT_{0}", datalinkSuffix)] = runText;
                                            }
                                            datalinkPairs[string.Format("SCRIPT_{0}", paraStyle)] = runText;
                                        }
                                        runText = string.Empty;
                                        paraStyle = string.Empty;
                                    }

                                    // now process for styles, or else run styles that are the same as paragraph styles
                                    if (!String.IsNullOrEmpty(runStyle) && !String.IsNullOrEmpty(text))
                                    {
                                        // A run style is applied on top, using this run's own text
                                        // rather than the paragraph's; its datalink keys can
                                        // overwrite those set from the paragraph style in the same
                                        // dictionary.
                                        string datalinkSuffix = string.Empty;
                                        switch (runStyle)
                                        {
                                            case "Title":
                                            case "Ttulo":
                                            case "Titre":
                                            case "Titel":
                                            case "Titolo":
                                                datalinkSuffix = "ShowTitle";
                                                runType |= StateType.ShowTitle;
                                                paraType |= StateType.Info;
                                                if (!string.IsNullOrEmpty(ShowTitle))
                                                {
                                                    break;
                                                }
                                                ShowTitle = text;
                                                break;
                                            case "Titre1":
                                            case "Ttulo1":
                                            case "Heading1":
                                            case "berschrift1":
                                            case "Titolo1":
                                            case "heading 1":
                                                runType |= StateType.ShowDescription;
                                                datalinkSuffix = "ShowDescription";
                                                if (!string.IsNullOrEmpty(ShowDescription))
                                                {
                                                    break;
                                                }
                                                ShowDescription = text;
                                                break;
                                            case "Titre2":
                                            case "Ttulo2":
                                            case "Heading2":
                                            case "berschrift2":
                                            case "Titolo2":
                                            case "heading 2":
                                                datalinkSuffix = "ShowSegment";
                                                runType |= StateType.ShowSegment;
                                                break;
                                            case "Titre3":
                                            case "Ttulo3":
                                            case "Heading3":
                                            case "berschrift3":
                                            case "Titolo3":
                                            case "heading 3":
                                                datalinkSuffix = "CueName";
                                                runType |= StateType.CueName;
                                                if (cueNames.Contains(text))
                                                {
                                                    break;
                                                }
                                                cueNames.Add(text);
                                                break;
                                            case "Subtitle":
                                            case "Subttulo":
                                            case "Sottotitolo":
                                            case "Sous-titre":
                                            case "Untertitel":
                                                datalinkSuffix = "Info";
                                                runType |= StateType.Info;
                                                break;
                                            default:
                                                datalinkSuffix = string.Empty;
                                                break;
                                        }
                                        if (!_interactive)
                                        {
                                            if (!string.IsNullOrEmpty(datalinkSuffix))
                                            {
                                                datalinkPairs[string.Format("SCRIPT_{0}", datalinkSuffix)] = text;
                                            }
                                            datalinkPairs[string.Format("SCRIPT_{0}", runStyle)] = text;
                                        }
                                    }

                                    // get the commands if we are not interactive and there is a comment reference (range or range end)
                                    if (!_interactive && interpreter != null)
                                    {
                                        // Commands come first from the comment whose range ended
                                        // earlier in the paragraph, then from the comment whose
                                        // range is still open. Each stored comment paragraph is
                                        // split at ; and at the text ' then ', empty pieces are
                                        // dropped, and each piece goes to the interpreter. For
                                        // example, 'cut; play clip then fade' gives 'cut', ' play
                                        // clip' and 'fade'.
                                        string[] splitStrings = { ";", " then " };
                                        // if this is the end of a range for command comments, they use the startCounter for the commands
                                        if (_comments.ContainsKey(commandComment))
                                        {
                                            // comment could be mulitparagrphs, if so grab the text from all of them for parsing
                                            foreach (string commandComment1 in _comments[commandComment])
                                            {
                                                foreach (string command in commandComment1.Split(splitStrings, StringSplitOptions.RemoveEmptyEntries))
                                                {
                                                    // The created command is kept even when it has Error
                                                    // set; errors are reported when the run is built.
                                                    commandsList.Add(interpreter.CreateCommand(command));
                                                }
                                            }
                                            // The comment is removed and commandComment reset, so
                                            // a second run after the range end gets nothing from
                                            // it.
                                            _comments.Remove(commandComment);
                                            commandComment = -1;
                                        }
                                        if (_comments.ContainsKey(commentRangeStartCounter))
                                        {
                                            // comment could be mulitparagrphs, if so grab the text from all of them for parsing
                                            foreach (string commandComment2 in _comments[commentRangeStartCounter])
                                            {
                                                foreach (string command in commandComment2.Split(splitStrings, StringSplitOptions.RemoveEmptyEntries))
                                                {
                                                    commandsList.Add(interpreter.CreateCommand(command));
                                                }
                                            }
                                            _comments.Remove(commentRangeStartCounter);
                                        }
                                    }
                                    else // interactive states only flag runs that carry commands
                                    {
                                        // Interactive loads only mark the run with the Command
                                        // flag; the comment is still removed, so only the first
                                        // run in its range is flagged.
                                        if (_comments.Keys.Contains(commentRangeStartCounter))
                                        {
                                            runType |= StateType.Command;
                                            _comments.Remove(commentRangeStartCounter);
                                        }
                                        if (_comments.Keys.Contains(commandComment))
                                        {
                                            runType |= StateType.Command;
                                            _comments.Remove(commandComment);
                                            commandComment = -1;
                                        }
                                    }

                                    // The run's direction follows only its own w:rtl mark; the
                                    // paragraph's direction is set separately after the loop.
                                    FlowDirection tempFlowDirection = FlowDirection.LeftToRight;
                                    if (runIsRightToLeft)
                                    {
                                        tempFlowDirection = FlowDirection.RightToLeft;
                                    }
                                    // The StateRun is created and attached on the dispatcher's
                                    // thread; its index in _runList is the key for the tooltip and
                                    // error maps that UpdateToolTips reads later.
                                    Dispatcher.Invoke(() =>
                                    {

                                        StateRun run1 = new StateRun(sb.ToString(), _interactive);
                                        run1.Commands = commandsList;
                                        run1.DatalinkPairs = datalinkPairs;
                                        run1.RunTypes = runType;
                                        run1.FlowDirection = tempFlowDirection;
                                        // Info and CueName runs bind their font size one-way to
                                        // the paragraph's FontSize through DoubleScalerConverter
                                        // with parameter 0.7, so they follow changes to the
                                        // paragraph's size.
                                        if (runType.HasFlag(StateType.Info) || runType.HasFlag(StateType.CueName))
                                        {
                                            Binding binding = new Binding();
                                            binding.Source = paragraph1;
                                            binding.Path = new PropertyPath("FontSize");
                                            binding.Mode = BindingMode.OneWay;
                                            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                                            binding.Converter = new DoubleScalerConverter();
                                            binding.ConverterParameter = 0.7;
                                            run1.SetBinding(TextElement.FontSizeProperty, binding);
                                        }
                                        paragraph1.Inlines.Add(run1);
                                        _runList.Add(run1);

                                        if (!_interactive)
                                        {
                                            if (commandsList.Count > 0)
                                            {
                                                // The run was just appended, so IndexOf returns the
                                                // last index.
                                                int runIndex = _runList.IndexOf(run1);
                                                bool gotError = false;
                                                StringBuilder commandsBuilder = new StringBuilder();
                                                for (var x = 0; x < commandsList.Count; ++x)
                                                {
                                                    // A command flagged with Error raises a notification
                                                    // and debug output with its match quality, and its
                                                    // MatchedCommand gets a leading '* ', so the tooltip
                                                    // shows which command was not understood.
                                                    if (commandsList[x].Error)
                                                    {
                                                        NotificationSystem.Instance.AddMessage(string.Format("LiveStory: \"{0}\" may not mean \"{1}\".", commandsList[x].OriginalText, commandsList[x].MatchedCommand), PriorityLevel.VHIGH, false, false);
                                                        gotError = true;
                                                        DebugOut.FrameworkDebugOutput(string.Format("confidence {0} percent\ncomment: \"{1}\"\nmatched: \"{2}\"", commandsList[x].MatchQuality, commandsList[x].OriginalText, commandsList[x].MatchedCommand), "LiveStory");
                                                        commandsList[x].MatchedCommand = string.Format("* {0}", commandsList[x].MatchedCommand); // mark not-understood commands with *
                                                    }
                                                    commandsBuilder.Append(commandsList[x].MatchedCommand);
                                                    // Lines are joined with a newline between them and
                                                    // none after the last, so two commands A and B give
                                                    // A, a newline, then B.
                                                    if (commandsList.Count > 1 && x < commandsList.Count - 1)
                                                    {
                                                        commandsBuilder.Append("\n");
                                                    }
                                                }
                                                // Stored by run index only; the tooltip reaches the
                                                // run later through UpdateToolTips, not here.
                                                ToolTipText[runIndex] = commandsBuilder.ToString();
                                                if (gotError)
                                                {
                                                    StateErrors[runIndex] = true;
                                                }
                                            }
                                        }
                                    });
                                }
                                else
                                {
                                    // Plain runs keep the type flags on the paragraph itself, and
                                    // get the same font size binding when those flags include Info
                                    // or CueName.
                                    FlowDirection tempFlowDirection = FlowDirection.LeftToRight;
                                    if (runIsRightToLeft)
                                    {
                                        tempFlowDirection = FlowDirection.RightToLeft;
                                    }
                                    Dispatcher.Invoke(() =>
                                    {
                                        // StateTypes is set here for each plain run and again
                                        // after the loop; both use paraType, and the later one
                                        // includes any flags added by runs after this one.
                                        paragraph1.StateTypes = paraType;
                                        Run run1 = new Run(sb.ToString());
                                        run1.FlowDirection = tempFlowDirection;
                                        if (paragraph1.StateTypes.HasFlag(StateType.Info) || paragraph1.StateTypes.HasFlag(StateType.CueName))
                                        {
                                            Binding binding = new Binding();
                                            binding.Source = paragraph1;
                                            binding.Path = new PropertyPath("FontSize");
                                            binding.Mode = BindingMode.OneWay;
                                            binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                                            binding.Converter = new DoubleScalerConverter();
                                            binding.ConverterParameter = 0.7;
                                            run1.SetBinding(TextElement.FontSizeProperty, binding);
                                        }
                                        paragraph1.Inlines.Add(run1);
                                    });
                                }
                            }
                        }
                    }
                    // After its children are processed, each paragraph is given its flags and
                    // direction and appended to the document; a right-to-left paragraph also sets
                    // the document-wide IsRightToLeft.
                    Dispatcher.Invoke(() =>
                    {
                        if (paraIsRightToLeft)
                        {
                            IsRightToLeft = true;
                            paragraph1.FlowDirection = FlowDirection.RightToLeft;
                        }
                        paragraph1.StateTypes = paraType;
                        _flowDocument.Blocks.Add(paragraph1);
                    });
                }
                // A final paragraph holding a space and a newline is always appended after the
                // script text.
                Dispatcher.Invoke(() =>
                {
                    StateParagraph paragraph1 = new StateParagraph();
                    paragraph1.Inlines.Add(new Run(" \n"));
                    _flowDocument.Blocks.Add(paragraph1);
                });
            }
            // The finishing step runs only for non-interactive loads that have a progress
            // subscriber: it stores the initial buffers, loads DDR clips and transitions, then
            // reports 100 percent with IsLoading false and the detected direction. Without a
            // subscriber, none of this happens.
            if (PrompterLoadProgress != null && interpreter != null)
            {
                var shortcuts = Shortcuts.Shortcuts.GetShortcuts();
                InitialBuffers = GetInitialBuffers();
                PrePopulateDdrs();
                PrePopulateTransitions();
                PrompterLoadProgressEventArgs e = new PrompterLoadProgressEventArgs();
                e.Progress = 100;
                e.IsLoading = false;
                e.IsRightToLeft = IsRightToLeft;
                PrompterLoadProgress(this, e);
            }
        }

        /// <summary>
        /// Collects the identifier and name of every leaf macro below each top-level controller; a
        /// top-level controller with no children contributes nothing, because GetMacros returns
        /// only descendants.
        /// </summary>
        private List<KeyValuePair<string, string>> GetAllMacros()
        {
            List<KeyValuePair<string, string>> values = new List<KeyValuePair<string, string>>();
            foreach (MacroController controller in ConfigurationManager.Controllers)
            {
                List<MacroController> children = GetMacros(controller);
                foreach (MacroController mac in children)
                {
                    values.Add(new KeyValuePair<string, string>(mac.Identifier.ToString(), mac.Name));
                }
            }
            return values;
        }

        /// <summary>
        /// Depth-first recursion that returns only leaf controllers, those without children, in
        /// child order; null children are skipped, and a null or childless parent gives an empty
        /// list.
        /// </summary>
        private List<MacroController> GetMacros(MacroController Parent)
        {
            List<MacroController> result = new List<MacroController>();
            if (Parent != null && Parent.Children.Count() > 0)
            {
                foreach (MacroController element in Parent.Children)
                {
                    if (element != null)
                    {
                        if (element.Children.Count() > 0)
                        {
                            result.AddRange(GetMacros(element));
                        }
                        else
                        {
                            result.Add(element);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The WordprocessingML main namespace; every element and attribute name below is built
        /// from it, apart from the relationship, drawing and wordprocessingDrawing names.
        /// </summary>
        private static XNamespace w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static XNamespace rels = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
        private static XNamespace a = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private static XNamespace wp = "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing";

        /// <summary>
        /// The LINQ to XML queries compare against these qualified names; a bare local name without
        /// the namespace would never match a document element.
        /// </summary>
        private static XName RunElement = w + "r";
        private static XName InsertedRunElement = w + "ins";
        private static XName HyperlinkElement = w + "hyperlink";
        private static XName ParagraphPropertiesElement = w + "pPr";
        private static XName ParagraphElement = w + "p";
        private static XName ParagraphStyleElement = w + "pStyle";

        private static XName BodyElement = w + "body";
        private static XName StyleElement = w + "style";
        private static XName TypeAttribute = w + "type";
        private static XName DefaultAttribute = w + "default";
        private static XName StyleIdAttribute = w + "styleId";
        private static XName ValueAttribute = w + "val";

        private static XName RunPropertiesElement = w + "rPr";
        private static XName RunStyleElement = w + "rStyle";

        private static XName DrawingElement = w + "drawing";
        private static XName TextRunElement = w + "t";
        private static XName BreakElement = w + "br";
        private static XName NameElement = w + "name";

        private static XName w_vanish = w + "vanish"; // value in rPr
        private static XName RightToLeft = w + "rtl"; // value in rPr children
        private static XName Bidi = w + "bidi"; // value in pPr children

        private static XName RightJustify = w + "jc"; // value in pPr children

        private static XName w_ilvl = w + "ilvl"; // level in a numbered list
        private static XName w_numId = w + "numId"; // instance id of a numbered list
        private static XName w_numPr = w + "numPr"; // paragraph property for lists

        private static XName TableRowElement = w + "tr";
        private static XName TableCellElement = w + "tc";
        private static XName TableElement = w + "tbl";

        private static XName rels_id = rels + "id";
        private static XName rels_embed = rels + "embed";

        private static XName a_blip = a + "blip";

        private static XName wp_extent = wp + "extent";

        private static XName DocDefaultsElement = w + "docDefaults";
        private static XName RunPropertiesDefaultElement = w + "rPrDefault";
        private static XName ParagraphPropertiesDefaultElement = w + "pPrDefault";

        private static XName CommentsElement = w + "comments"; // document comments log
        private static XName CommentElement = w + "comment"; // comment log element
        private static XName IdAttribute = w + "id"; // comment id reference

        private static XName CommentRangeStartElement = w + "commentRangeStart"; // comment text start in main document
        private static XName CommentRangeEndElement = w + "commentRangeEnd"; // comment text end in main document
    }
}
