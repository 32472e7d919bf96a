/*
 * Builds the audio menu, whose submenus make a chain of choices: an audio input, then a machine,
 * then a source on that machine, then a connection format. A gain page also turns the volume knob
 * into shortcut triggers. The constructor wires events from the ConfigMenu, MachineMenu and
 * SrcMenu children back into this parent. The parent holds the shared state (selected input,
 * machine name, source) and rebuilds the options of the later submenus whenever an earlier choice
 * changes. Setting SelectedAudioIdx clears the machine and source and rebuilds the machine options
 * from AudioSourceControllers, so that list must be assigned before an input is picked.
 * SetNewMachineName fills the source options, and SetNewSource pushes the chosen source to its
 * controller and fills the connection options, moving between submenus when a list comes out
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Components.UI.Ext;
using static Modules.UI.SurfaceMenu;
using Framework.UI.Video.External;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    /// <summary>
    /// SubMenus is filtered by runtime type throughout, so every child of a given kind is wired and
    /// updated, however many there are.
    /// </summary>
    public class AudioMenu : SurfaceMenu.Menu
    {
        public AudioMenu(Mode mode, params object[] subMenus)
            : base(mode, subMenus)
        {
            // Each ConfigMenu press is forwarded into SelectedAudioIdx, so the pressed option
            // index becomes the input index; with the ten DisplayNames entries that is 0 to 9.
            IEnumerable<ConfigMenu> configMenus = SubMenus.Where(sm => sm is ConfigMenu).Cast<ConfigMenu>();
            foreach (ConfigMenu audioConfigSubMenu in configMenus)
            {
                audioConfigSubMenu.SelectedIndexChanged += (sender, args) =>
                {
                    SelectedAudioIdx = args.SelectedIndex;
                };
            }

            // A machine press passes the option's display name, or null for an index outside the
            // options, to SetNewMachineName.
            IEnumerable<MachineMenu> machineMenus = SubMenus.Where(sm => sm is MachineMenu).Cast<MachineMenu>();
            foreach (MachineMenu machinesSubMenu in machineMenus)
            {
                machinesSubMenu.MachineChanged += (sender, args) =>
                {
                    SetNewMachineName(args.MachineName);
                };
            }

            IEnumerable<SrcMenu> srcMenus = SubMenus.Where(sm => sm is SrcMenu).Cast<SrcMenu>();
            foreach (SrcMenu microphoneSubMenu in srcMenus)
            {
                microphoneSubMenu.SourceIndexChanged += (sender, args) =>
                {
                    // _AvailSrcList was filled by SetNewMachineName in the same order as the
                    // options it added, so option i maps to source i. An index outside that list
                    // clears the source through SetNewSource(null).
                    if (args.Index >= 0 && args.Index < _AvailSrcList.Count())
                    {
                        // The result of SetNewSource goes back into args.Advance, which SrcMenu
                        // then returns as its press result.
                        args.Advance = SetNewSource(_AvailSrcList[args.Index]);
                    }
                    else
                    {
                        args.Advance = SetNewSource(null);
                    }
                };
            }
        }

        #region Properties

        /// <summary>
        /// Indexed by SelectedAudioIdx, so it must be assigned before any index of 0 or more is
        /// selected.
        /// </summary>
        public List<ExternalInputSourceController> AudioSourceControllers
        { get { return _AudioSourceControllers; } set { _AudioSourceControllers = value; } }

        public ExternalSourceModel Source
        { get { return _Source; } private set { _Source = value; } }

        public string MachineName
        { get { return _MachineName; } private set { _MachineName = value; } }

        /// <summary>
        /// Selected audio input, -1 when none is chosen.
        /// </summary>
        public int SelectedAudioIdx
        {
            get
            {
                return _SelectedAudioIdx;
            }
            set
            {
                // Gain menus receive every assignment, even a repeated value, so their option
                // labels are rebuilt each time.
                IEnumerable<GainMenu> gainMenus = SubMenus.Where(sm => sm is GainMenu).Cast<GainMenu>();
                foreach (GainMenu gainMenus_iter in gainMenus)
                {
                    gainMenus_iter.InputIdx = value;
                }

                // The rest runs only on a real change. A new input makes the earlier machine and
                // source meaningless, so both are cleared before the machine list is rebuilt.
                if (_SelectedAudioIdx != value)
                {
                    _SelectedAudioIdx = value;
                    MachineName = null;
                    Source = null;

                    // A negative index, as after a reset, leaves the machine options as they were.
                    if (_SelectedAudioIdx >= 0)
                    {
                        // update the AudioSource lists
                        foreach (MachineMenu machineMenu in SubMenus.Where(sm => sm is MachineMenu).Cast<MachineMenu>())
                        {
                            // The HashSet drops duplicates. Three sources in category "A" and two
                            // uncategorised sources both named "B" give just two machines, "A" and
                            // "B". Sources with neither a category nor a name are skipped.
                            HashSet<string> machineListHashSet = new HashSet<string>();
                            foreach (ExternalSourceModel sourceView in AudioSourceControllers[_SelectedAudioIdx].IPSourceView.OfType<ExternalSourceModel>())
                            {
                                // add the display category as "machineName" if there are more than one computers with audio IP sources
                                if (sourceView.DisplayCategory != null)
                                {
                                    if (!machineListHashSet.Contains(sourceView.DisplayCategory))
                                    {
                                        machineListHashSet.Add(sourceView.DisplayCategory);
                                    }
                                }
                                else if(sourceView.Name != null) //"Name" is sometimes null, so check for null to avoid crash
                                {
                                    // if the source doesn't have a display category,
                                    // add the entire source name as machine name
                                    if (!(machineListHashSet.Contains(sourceView.Name)))
                                    {
                                        machineListHashSet.Add(sourceView.Name);
                                    }
                                }
                            }

                            // need list for possible later usage
                            _AvailMachineList = machineListHashSet.ToList();

                            // Options are cleared and re-added so option ids 0 to n-1 line up with
                            // positions in _AvailMachineList, in the set's enumeration order.
                            machineMenu.Options.Clear();
                            for (int i = 0; i < _AvailMachineList.Count; i++)
                            {
                                machineMenu.Options.Add(new Option(i, _AvailMachineList[i]));
                            }
                        }
                    }
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// DisplayNames and SourceIds are parallel arrays. Index i labels ConfigMenu option i and
        /// is the shortcut prefix GainMenu uses for input i; for example, index 8 shows TALK and
        /// sends talkback shortcuts.
        /// </summary>
        public readonly static string[] DisplayNames = new string[] { "AUD 1", "AUD 2", "AUD 3", "AUD 4", "AUD 5", "AUD 6", "AUD 7", "AUD 8", "TALK", "CLIP" };
        public readonly static string[] SourceIds = new string[] { "input1", "input2", "input3", "input4", "input5", "input6", "input7", "input8", "talkback", "ddr1" };

        /// <summary>
        /// After the base exit, resets every GainMenu's InputIdx to -1, which blanks its SET SRC
        /// label and makes knob twists go unhandled. _SelectedAudioIdx itself keeps its value.
        /// </summary>
        public override void ExitMenu() 
        {
            base.ExitMenu();
            foreach (GainMenu gainMenu_iter in this.SubMenus.OfType<GainMenu>())
            {
                gainMenu_iter.InputIdx = -1;
            }
        }

        /// <summary>
        /// Stores the source and hands it to every ConnectionMenu. For a non-null source with an
        /// in-range input, it also applies the source to that input's controller and rebuilds the
        /// connection options. Returns false only when a rebuilt connection list is empty, after
        /// stepping back two submenus; otherwise it returns true, including for a null source.
        /// </summary>
        public bool SetNewSource(ExternalSourceModel newSource)
        {
            Source = newSource;

            IEnumerable<ConnectionMenu> connectionMenus = SubMenus.Where(sm => sm is ConnectionMenu).Cast<ConnectionMenu>();
            foreach (var connectionMenu in connectionMenus)
            {
                connectionMenu.Source = newSource;
            }

            bool advance = true;
            // This is the only place the source reaches the controller, so a null or out-of-range
            // case changes the menus but not the controller.
            if (Source != null && SelectedAudioIdx >= 0 && SelectedAudioIdx < AudioSourceControllers.Count())
            {
                AudioSourceControllers[SelectedAudioIdx].CurrentExternalSource = Source;

                // update the available connections
                var currConnectionMenus = SubMenus.Where(cm => cm is ConnectionMenu).Cast<ConnectionMenu>();
                foreach (var currConnectionMenu in currConnectionMenus)
                {
                    // A CurrentAudioInput that is not an AudioInput leaves the list empty, which
                    // leads to the retreat path below.
                    var ipSource = Source.CurrentAudioInput as AudioInput;

                    var strList = new List<string>();
                    if (ipSource != null)
                    {
                        strList = ipSource.FormatNamesList.ToList();
                    }

                    // Option i is format name i, and ConnectionMenu later writes the pressed index
                    // straight into FormatNo, so this order must stay the same.
                    _AvailConnectionList = strList;

                    currConnectionMenu.Options.Clear();
                    for (int i = 0; i < _AvailConnectionList.Count; i++)
                    {
                        currConnectionMenu.Options.Add(new Option(i, _AvailConnectionList[i]));
                    }

                    // if newly added available connections list is empty,
                    // this means that the currently selected input number is either the wrong input and/or doesn't have a valid connection.
                    // this leaves the Audio front panel empty, so go back to main audio menu
                    if (currConnectionMenu.CheckIfEmptyMenu())
                    {
                        // take you back to main audio menu if the audio connections list is empty.
                        // you have to go back two menus since we have to go outside of the current ConnectionMenu as well.
                        RetreatToPreviousSubMenu();
                        RetreatToPreviousSubMenu();
                        // False stops the SrcMenu press from advancing, since the menu position
                        // has already been moved back.
                        advance = false;
                    }
                }
           }
            return advance;
        }

        /// <summary>
        /// Records the chosen machine and clears the source. Then, for a non-null machine with a
        /// selected input, rebuilds every SrcMenu's options from that input's sources that belong
        /// to the machine.
        /// </summary>
        public void SetNewMachineName(string newMachineName)
        {
            MachineName = newMachineName;
            Source = null;
            if (MachineName != null && SelectedAudioIdx >= 0)
            {
                IEnumerable<SrcMenu> srcMenus = SubMenus.Where(sm => sm is SrcMenu).Cast<SrcMenu>();

                foreach (SrcMenu microphoneSubMenu in srcMenus)
                {
                    // update the available sources as well,
                    // from the list of source that begins with MachineName and strip off MachineName from the beginning, and show them
                    // e.g.  "Applicat1:: outM (4ch)" -->  "outM (4ch)" and so on.
                    List<ExternalSourceModel> newSourceList = new List<ExternalSourceModel>();
                    // Kept in step with newSourceList, so option i shows the short label of
                    // _AvailSrcList[i].
                    List<string> newShortSourceList = new List<string>();

                    foreach (ExternalSourceModel sourceView in AudioSourceControllers[SelectedAudioIdx].IPSourceView.OfType<ExternalSourceModel>())
                    {
                        // if display category (e.g. "Applicat1") is null :
                        // there was only one computer's audio inputs and we search with the case insensitive compare.
                        if (sourceView.DisplayCategory == null)
                        {
                            // Uncategorised sources appeared in the machine menu under their full
                            // Name, so they match only on that whole name and keep it as their
                            // label.
                            if (String.Equals(sourceView.Name, MachineName, StringComparison.OrdinalIgnoreCase))
                            {
                                newSourceList.Add(sourceView);
                                newShortSourceList.Add(sourceView.Name);
                            }
                        }
                        else //there was two or more computer's audio intps. we search with display category not with name.
                        {
                            if (String.Equals(sourceView.DisplayCategory, MachineName, StringComparison.OrdinalIgnoreCase))
                            {
                                newSourceList.Add(sourceView);
                                // For machine "Applicat1", a Name of "Applicat1 (outM)" becomes "
                                // (outM)", then " outM", then "outM". Replace is case-sensitive,
                                // so the machine name is removed only where its case matches, and
                                // a null Name gives an empty label.
                                newShortSourceList.Add((sourceView.Name ?? "").Replace(MachineName, "").Replace("(", "").Replace(")", "").Trim());
                            }
                        }
                    }

                    // save the computer names lists for later usage
                    _AvailSrcList = newSourceList;

                    // update the 'source" menu with stripped one with displayCategory ("Applicat1") name.
                    microphoneSubMenu.Options.Clear();
                    for (int i = 0; i < _AvailSrcList.Count; i++)
                    {
                        microphoneSubMenu.Options.Add(new Option(i, newShortSourceList[i]));
                    }
                    // An empty source list moves on to the connection submenu rather than leaving
                    // a page with no choices.
                    if (microphoneSubMenu.CheckIfEmptyMenu())
                    {
                        //if Source Menu is empty (no choices) move to next menu (Menu for audio connections). 
                        AdvanceToNextSubMenu();
                    }
                }
            }
        }

        #endregion Methods

        #region Variables

        /// <summary>
        /// _AvailMachineList is rebuilt by the SelectedAudioIdx setter and _AvailConnectionList by
        /// SetNewSource. _AvailSrcList is rebuilt by SetNewMachineName and read by the SrcMenu
        /// handler to turn an option index into a source.
        /// </summary>
        private List<string> _AvailConnectionList = new List<string>();
        private List<string> _AvailMachineList = new List<string>();
        private List<ExternalSourceModel> _AvailSrcList = new List<ExternalSourceModel>();

        private List<ExternalInputSourceController> _AudioSourceControllers;
        /// <summary>
        /// Starts at -1, so the first assignment of 0 or more counts as a change and builds the
        /// machine list.
        /// </summary>
        private int _SelectedAudioIdx = -1;
        private ExternalSourceModel _Source;
        private string _MachineName;

        #endregion Variables

        #region SubMenus

        /// <summary>
        /// Only the first eight inputs, AUD 1 to AUD 8, count here. GainMenu offers SET SRC only
        /// below this bound, so TALK and CLIP get gain control but no source selection.
        /// </summary>
        public const int NumCameraInputs = 8;

        #region ConfigMenu
        /// <summary>
        /// First step of the audio chain. The constructor adds one option per DisplayNames entry,
        /// with ids 0 to 9, and a press only raises SelectedIndexChanged with the option index,
        /// returning true.
        /// </summary>
        public class ConfigMenu : SubMenu
        {
            public event EventHandler <SelectedIndexChangedEventArgs> SelectedIndexChanged;

            public ConfigMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
                for (int i = 0; i < AudioMenu.DisplayNames.Count(); i++)
                {
                    Options.Add(new Option(i, AudioMenu.DisplayNames[i]));
                }
            }

            public override bool HandleOptionPressed(int optionIndex)
            {
                if (SelectedIndexChanged != null)
                {
                    SelectedIndexChanged(this, new SelectedIndexChangedEventArgs() { SelectedIndex = optionIndex });
                }

                return true;
            }
        }
        #endregion ConfigMenu

        #region GainMenu
        /// <summary>
        /// Gain page for the selected input. Option 0 is SET SRC for camera inputs, options 1 to 3
        /// are blank, and options 4 to 7 pick a channel gain. While no channel is picked, the knob
        /// adjusts overall volume.
        /// </summary>
        public class GainMenu : SubMenu
        {

            public override event EventHandler RequestRefresh;

            /// <summary>
            /// Stays -1 until the parent assigns the selected input.
            /// </summary>
            private int _InputIdx = -1;

            protected int _GainCh = -1;

            public GainMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }

            public int InputIdx
            {
                get
                {
                    return _InputIdx;
                }
                set
                {
                    // Options are rebuilt on every assignment so the SET SRC label follows the
                    // input: input 2 shows it, while input 8 (TALK) or -1 shows an empty label in
                    // slot 0.
                    _InputIdx = value;
                    Options.Clear();
                    if (InputIdx >= 0 && InputIdx < AudioMenu.NumCameraInputs)
                    {
                        Options.Add(new Option(0, "SET SRC"));
                    }
                    else
                    {
                        Options.Add(new Option(0, ""));
                    }
                    Options.Add(new Option(1, ""));
                    Options.Add(new Option(2, ""));
                    Options.Add(new Option(3, ""));
                    Options.Add(new Option(4, "CH 1 GAIN"));
                    Options.Add(new Option(5, "CH 2 GAIN"));
                    Options.Add(new Option(6, "CH 3 GAIN"));
                    Options.Add(new Option(7, "CH 4 GAIN"));
                }
            }

            public int GainCh
            {
                get
                {
                    return _GainCh;
                }
                set
                {
                    // RequestRefresh fires only on a change, so the highlighted channel button is
                    // redrawn once per selection.
                    if (_GainCh != value)
                    {
                        _GainCh = value;
                        if (RequestRefresh != null)
                        {
                            RequestRefresh(this, EventArgs.Empty);
                        }
                    }
                }
            }

            #region VolumeKnob

            /// <summary>
            /// Handling the volume knob turn - do the knob turn based on current submenu selected and delegation status.
            /// </summary>
            /// <param name="scrollValue">Volume knob turn value</param>
            /// <returns>Whether this event was handled</returns>
            public override bool HandleVolumeKnobTwist(double scrollValue)
            {
                // The bound is the ten SourceIds entries rather than NumCameraInputs, so TALK and
                // CLIP are adjustable here too.
                if (InputIdx >= 0 && InputIdx < AudioMenu.SourceIds.Count() )
                {
                    // Channel 0 to 3 adjusts that channel's gain; any other value, including -1,
                    // falls through to volume.
                    if ((_GainCh >= 0 && _GainCh < 4)) //individual CH GAIN
                    {
                        //adjust Audio Channel Gain.              
                        string shortcut = SourceIds[InputIdx] + "_gain_" + _GainCh.ToString();
                        // The shortcut name is the source id plus the channel; input 0 with
                        // channel 2 gives input1_gain_2. The new value is the current state plus
                        // the twist, so nothing is sent unless the current state is a double.
                        var value = Shortcuts.GetShortcuts().GetState(shortcut);
                        if (value is double)
                        {
                            ShortcutEventArgs args = new ShortcutEventArgs(shortcut, ((double)value + scrollValue));
                            // the shortcut is passed as delegated while the Audio Menu is in use
                            args.Delegated = true;
                            Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                            return true;
                        }
                    }
                    else
                    {
                        //adjust Audio Volume.  
                        ShortcutEventArgs args = new ShortcutEventArgs(SourceIds[InputIdx] + "_adjust_volume", scrollValue);
                        args.Delegated = true; 
                        Shortcuts.GetShortcuts().TriggerShortcut(args.ShortcutName, args);
                        return true;
                    }
                }
                // Reached when no valid input is selected or the gain state is not a double,
                // leaving the twist unhandled.
                return false;
            }
            #endregion VolumeKnob

            public override void ExitSubMenu()
            {
                // Leaving the page drops the channel choice, so the knob controls volume on the
                // next visit, and a refresh fires if a channel was selected.
                GainCh = -1;
            }

            public override bool HandleOptionPressed(int optionIndex)
            {
                // Options 4 to 7 select channels 0 to 3 and return false, staying on the page.
                // Option 0 returns true only for the eight camera inputs; every other press
                // returns false.
                if (optionIndex >= 4)
                {
                    GainCh = (optionIndex - 4);
                    return false;
                }
                else if (optionIndex == 0)
                {
                    if (InputIdx >= 0 && InputIdx < AudioMenu.NumCameraInputs)
                    {
                        return true;
                    }
                }
                return false;
            }

            public override int GetSelectedOptionFlags()
            {
                if (GainCh >= 0 && GainCh <= 4)
                {
                    // A channel maps to its option's bit: channel 0 (option 4) gives 2^4 = 16 and
                    // channel 3 gives 128. With no channel selected, no option is highlighted.
                    return (int)Math.Pow(2, GainCh + 4);
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion GainMenu

        #region MachineMenu
        public class MachineMenu: SubMenu
        {

            public event EventHandler<MachineChangedEventArgs> MachineChanged;

            public MachineMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }

            public override bool HandleOptionPressed(int optionIndex)
            {
                if (MachineChanged != null)
                {
                    // An index outside Options sends a null name, which SetNewMachineName treats
                    // as no machine and skips the source rebuild.
                    MachineChanged(this, new MachineChangedEventArgs(optionIndex >= 0 && optionIndex < Options.Count() ? Options[optionIndex].DisplayName : null));
                }
                                
                return true;
            }
        }
        #endregion MachineMenu

        #region SrcMenu
        public class SrcMenu : SubMenu
        {
            public event EventHandler<IndexChangedEventArgs> SourceIndexChanged;

            public SrcMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }

            /// <summary>
            /// Advance starts true and a handler may lower it. The parent sets it from
            /// SetNewSource, so an empty connection list keeps this press from advancing. With no
            /// handler attached, it returns true.
            /// </summary>
            public override bool HandleOptionPressed(int optionIndex)
            {
                bool advance = true;
                if (SourceIndexChanged != null)
                {
                    var changedEvent = new IndexChangedEventArgs(optionIndex);
                    SourceIndexChanged(this, changedEvent);
                    advance = changedEvent.Advance;
                }
                return advance;
            }

        }
        #endregion SrcMenu

        #region ConnectionMenu
        /// <summary>
        /// Holds the source set by the parent's SetNewSource. A press stores the option index as
        /// FormatNo on that source's audio input and does nothing when the source is null or its
        /// input is not an AudioInput.
        /// </summary>
        public class ConnectionMenu : SubMenu
        {
            public ExternalSourceModel Source
            { get; set; }

            public ConnectionMenu(int selectedIndexFlags, ButtonType buttonType, params object[] options)
                : base(selectedIndexFlags, buttonType, options)
            {
            }

            public override bool HandleOptionPressed(int optionIndex)
            {
                var ipSource = Source?.CurrentAudioInput as AudioInput;
                if (ipSource != null)
                {
                    ipSource.FormatNo = optionIndex;
                }

                return true;
            }
        }
        #endregion

        #endregion SubMenus

        #region EventArgs

        /// <summary>
        /// Carries the pressed ConfigMenu option index to the parent.
        /// </summary>
        public class SelectedIndexChangedEventArgs: EventArgs
        {
            public int SelectedIndex
            { get; set; }
        }

        public class MachineChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Advance defaults to true when not given.
            /// </summary>
            public MachineChangedEventArgs(string machName, bool advance = true)
            {
                MachineName = machName;
                Advance = advance;
            }
            public string MachineName
            { get; set; }
            public bool Advance
            { get; set; }
        }

        public class SourceChangedEventArgs : EventArgs
        {
            public SourceChangedEventArgs(ExternalSourceModel source, bool advance = true)
            {
                Source = source;
                Advance = advance;
            }
            public ExternalSourceModel Source
            { get; set; }
            public bool Advance
            { get; set; }
        }

        public class IndexChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Advance starts true; SrcMenu reads it back after raising the event, so a handler
            /// changes the press result by setting it.
            /// </summary>
            public IndexChangedEventArgs(int index, bool advance = true)
            {
                Index = index;
                Advance = advance;
            }
            public int Index
            { get; set; }
            public bool Advance
            { get; set; }
        }

        #endregion EventArgs
    }
}
