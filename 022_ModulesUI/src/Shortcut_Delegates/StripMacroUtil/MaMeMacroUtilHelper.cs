/*
 * Tracks, for each virtual input option, which surface buttons on four DSK key rows hold macros
 * and which strips are linked to that option, and pushes this into shortcut states. The helper
 * builds one MaMeMacroUtil per option when it is constructed. It fills the row sets by looking up
 * button names with InputHandler, then keeps them current through SetStripForMame,
 * SetCurrentActiveDskKeyRow, SetMacroUtilMode and AddNewMacro. MaMeMacroUtilCheck reads each
 * entry's mode, active row and strips and writes shortcut states on delayed continuations, so
 * those states change after it returns.
 */
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using System;
using System.CodeDom;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection.Metadata;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Modules.UI.Shortcut_Delegates.StripMacroUtil
{
    class MaMeMacroUtilHelper
    {

        public const int NumOfDskKeyRows = 4;
        /// <summary>
        /// Buttons scanned per row in InitMacroUtilWithCurrentMacros; button numbers in generated
        /// names run from 1 to this value.
        /// </summary>
        private const int NumOfButtons = 24; // buttons per stripe
        /// <summary>
        /// Sits between the option name and the row number in every button name, e.g. "main" + this
        /// + "2 btn5" gives "main.mac.util row2 btn5".
        /// </summary>
        private const string macutilrow = ".mac.util row";

        private const string _select_dskrow_delegate_flags = "_select_dskrow_delegate_flags";
        /// <summary>
        /// Shortcut store obtained once, when the helper is created; every state read, write and
        /// trigger in this class goes through it.
        /// </summary>
        private Components.UI.Shortcuts.Shortcuts m_shortKuts = Components.UI.Shortcuts.Shortcuts.GetShortcuts();
        /// <summary>
        /// One entry per option, in the order VirtualInputsOptions yields them; lookups by name
        /// take the first match.
        /// </summary>
        private List<MaMeMacroUtil> _listOfMaMeMacroUtil;

        public MaMeMacroUtilHelper()
        {
            _listOfMaMeMacroUtil = new List<MaMeMacroUtil>();
            foreach (var mame in ProductSurfaceDelegate.VirtualInputsOptions)
                _listOfMaMeMacroUtil.Add(new MaMeMacroUtil(mame));
        }

        public void InitMacroUtilWithCurrentMacros()
        {
            // Reused for every button name and emptied after each one, so names never run
            // together.
            StringBuilder sb = new StringBuilder();
            List<string> listOfStrips = new List<string>();
            foreach (var mameMacUtil in _listOfMaMeMacroUtil)
                foreach (int dskRowsNum in Enumerable.Range(1, NumOfDskKeyRows))
                {
                    mameMacUtil.ListOfMacrosByDskKeyRow[dskRowsNum - 1].Clear(); //for right order by row, we want to clear it all
                    foreach (int buttonNum in Enumerable.Range(1, NumOfButtons))
                    {
                        // Row numbers in these names run from 1 to 4, while the set they go into
                        // is keyed by the row minus one (row1 goes into key 0).
                        sb.Append(mameMacUtil.MaMe).Append(macutilrow).Append(dskRowsNum).Append(" btn").Append(buttonNum);
                        string buttonMacroName = Components.UI.Macros.Macros.InputHandler.GetMacroNameForSurfaceButton(sb.ToString());
                        // Only buttons the input handler reports a non-empty macro for are
                        // recorded; the stored value is the button name, not the macro name.
                        if (buttonMacroName != null && !string.IsNullOrEmpty(buttonMacroName))
                        {
                            mameMacUtil.ListOfMacrosByDskKeyRow[dskRowsNum - 1].Add(sb.ToString());
                        }
                        sb.Length = 0;
                    }
                    listOfStrips.Clear();
                }
        }

        /// <summary>
        /// Does nothing for an unknown option name; the mode decides which branch
        /// MaMeMacroUtilCheck takes for this option.
        /// </summary>
        public void SetMacroUtilMode(string mame, MaMeMacroUtil.MacroUtilMode macroUtilMode)
        {
            MaMeMacroUtil currentMaMeMac = GetMaMeMacroUtil(mame);
            if (currentMaMeMac != null)
                currentMaMeMac.MacroUtilMode4Mame = macroUtilMode;
        }

        /// <summary>
        /// Does nothing for an unknown name. The value is used directly as a row-set key, so it
        /// must be 0 to 3, or GetMacrosIntoString and AddNewMacro throw KeyNotFoundException.
        /// </summary>
        public void SetCurrentActiveDskKeyRow(string mame, int dskkeyrow)
        {
            MaMeMacroUtil currentMaMeMac = GetMaMeMacroUtil(mame);
            if (currentMaMeMac != null)
                currentMaMeMac.CurrentActiveDskKeyRow = dskkeyrow;
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the option's strip set; an
        /// unknown name gives an empty list.
        /// </summary>
        public List<string> GetStripesForMaMe(string mame)
        {
            MaMeMacroUtil currentMaMeMac = GetMaMeMacroUtil(mame);

            if (currentMaMeMac != null)
                return currentMaMeMac.ListOfStrips.ToList();
            else
                return new List<string>();
        }

        /// <summary>
        /// Builds the same name format as the initial scan, e.g. ("main", 2, 5) gives
        /// "main.mac.util row2 btn5"; the row is used as passed, without the +1 the scan applies.
        /// An unknown option gives string.Empty.
        /// </summary>
        public string GenerateMacroNameByStripAndButtonNum(string mame, int dskkeyrow, int buttonNum)
        {
            if (_listOfMaMeMacroUtil.Any(mameMacUtil => mameMacUtil.MaMe == mame))
            {
                StringBuilder sb = new StringBuilder();
                return sb.Append(mame).Append(macutilrow).Append(dskkeyrow).Append(" btn").Append(buttonNum).ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// Links the strip to every entry named mame and unlinks it from all others, so afterwards
        /// only that option reports it. Returns false when no entry matches; in that case the strip
        /// has been removed everywhere.
        /// </summary>
        public bool SetStripForMame(string mame, string strip)
        {
            bool bIsStripLinkedToMame = false;
            foreach (var mameMacUtil in _listOfMaMeMacroUtil)
            {
                if (mameMacUtil.MaMe == mame)
                {
                    mameMacUtil.SetStrip(strip);
                    bIsStripLinkedToMame = true;
                }
                else
                    mameMacUtil.RemoveStripsDskKeyRow(strip);
            }
            return bIsStripLinkedToMame;
        }

        /// <summary>
        /// Only changes anything when dskkeyrow is the option's active row, so edits to other rows
        /// are ignored until the next full scan. Because the set is a HashSet, adding a button
        /// twice or removing an absent one leaves it unchanged.
        /// </summary>
        public void AddNewMacro(string mame, int dskkeyrow, string newMacro)
        {
            MaMeMacroUtil currentMaMeMac = GetMaMeMacroUtil(mame);
            if (currentMaMeMac != null && currentMaMeMac.CurrentActiveDskKeyRow == dskkeyrow)
            {
                // The button is added or removed according to whether it holds a macro itself.
                {
                    string buttonMacroName = Components.UI.Macros.Macros.InputHandler.GetMacroNameForSurfaceButton(newMacro);
                    if (buttonMacroName != null && !string.IsNullOrEmpty(buttonMacroName))
                        currentMaMeMac.ListOfMacrosByDskKeyRow[currentMaMeMac.CurrentActiveDskKeyRow].Add(newMacro);
                    else
                        currentMaMeMac.ListOfMacrosByDskKeyRow[currentMaMeMac.CurrentActiveDskKeyRow].Remove(newMacro);
                }
            }
        }

        /// <summary>
        /// First entry with that name, or null when none exists; the public setters rely on this
        /// null to stay silent.
        /// </summary>
        public MaMeMacroUtil GetMaMeMacroUtil(string mame)
        {
            return _listOfMaMeMacroUtil.Where(macutil => macutil.MaMe == mame).FirstOrDefault();
        }
        /// <summary>
        /// Resolves "main" to the first switcher view model (First throws if that list is empty).
        /// Other names are matched by switcher name, with the PREVIZ view model checked last; the
        /// result is null when nothing matches.
        /// </summary>
        private SwitcherViewModel GetSwitcherViewModelForActiveStrip(string mame)
        {
            SwitcherViewModel switcherViewModelForActiveStrip = null;

            SwitcherViewModel switcherVM = mame == "main" ? Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.First() : Components.UI.Switcher.Switcher.ListOfTheSwitcherViewModels.Where(svm => svm.TheSwitcherPaneData.SwitcherName.ToString().Equals(mame)).FirstOrDefault();
            if (switcherVM == null)
                if (Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel.TheSwitcherPaneData.SwitcherName.ToString().Equals(mame))
                switcherVM = Components.UI.Switcher.Switcher.PREVIZSwitcherVIewModel;

            if (switcherVM != null)
                switcherViewModelForActiveStrip = switcherVM;

            return switcherViewModelForActiveStrip;
        }

        const string _dskrow_delegate_flags = "_dskrow_delegate_flags";

        const string gemini = "gemini";
        const string geminijr = "geminijr";
        const string ZERO_bank_ONE_dskrow_select = "{0}_bank_{1}_dskrow_select";
        const string ZERO_select_dskrow_delegate_flags_ONE_blink = "{0}_select_dskrow_delegate_flags_{1}_blink";

        /// <summary>
        /// For every strip of every option, schedules shortcut updates that match that option's
        /// mode. The continuations are not awaited, and the two delays alone set the order: with
        /// the defaults, the bank states are written before the blink flags about 333 ms later.
        /// </summary>
        public void MaMeMacroUtilCheck(string UseCurrentActiveDskKeyRowByMAME = "", int dskrow_select_delay = 0, int dskrow_del_flags_delay = 333)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var mameMacUtil in _listOfMaMeMacroUtil)
            {
                string mame = mameMacUtil.MaMe;
                foreach (var strip in mameMacUtil.ListOfStrips)
                {
                    // Captured before the continuations run, so the blink flags use the row active
                    // at call time. GetMacrosIntoString reads the active row again only when its
                    // continuation runs.
                    int dskkeyrow = mameMacUtil.CurrentActiveDskKeyRow;

                    if (mameMacUtil.MacroUtilMode4Mame == MaMeMacroUtil.MacroUtilMode.MacroUtilMode)
                    {

                        // Cleared at once, before either delayed write, so the flag is reset even
                        // if the continuations run later.
                        m_shortKuts.SetState(strip + _select_dskrow_delegate_flags, 0);

                        Task.Delay(dskrow_select_delay).ContinueWith(_ =>
                        {
                            // Both kit prefixes receive the same value, e.g.
                            // "gemini_bank_S_dskrow_select" and "geminijr_bank_S_dskrow_select"
                            // for strip S.
                            List<string> kits = new List<string>(new string[] { gemini, geminijr });
                            foreach (var kit in kits)
                            {
                                string bank_dskrow_select = string.Format(ZERO_bank_ONE_dskrow_select, kit, strip);
                                string macrosIntoString = mameMacUtil.GetMacrosIntoString();
                                m_shortKuts.SetState(bank_dskrow_select, macrosIntoString);
                            }
                        });

                        Task.Delay(dskrow_del_flags_delay).ContinueWith(_ =>
                        {
                            int activedskkeyrow = dskkeyrow;
                            // Exactly one blink flag is set to true, the one for the captured row;
                            // the other three are set to false.
                            foreach (var row in Enumerable.Range(0, NumOfDskKeyRows))
                            {
                                if (row == activedskkeyrow)
                                    m_shortKuts.SetState(string.Format(ZERO_select_dskrow_delegate_flags_ONE_blink, strip, activedskkeyrow), true);
                                else
                                    m_shortKuts.SetState(string.Format(ZERO_select_dskrow_delegate_flags_ONE_blink, strip, row), false);
                            }
                        });

                    }
                    else if (mameMacUtil.MacroUtilMode4Mame == MaMeMacroUtil.MacroUtilMode.MacroUtilStanby)
                    {

                        m_shortKuts.SetState(strip + _select_dskrow_delegate_flags, 0);

                        Task.Delay(dskrow_select_delay).ContinueWith(_ =>
                        {
                            List<string> kits = new List<string>(new string[] { gemini, geminijr });
                            foreach (var kit in kits)
                            {
                                string bank_dskrow_select = string.Format(ZERO_bank_ONE_dskrow_select, kit, strip);
                                // Standby empties both kit bank states and switches off every
                                // blink flag, without triggering anything.
                                m_shortKuts.SetState(bank_dskrow_select, "");
                            }
                        });

                        Task.Delay(dskrow_del_flags_delay).ContinueWith(_ =>
                        {
                            foreach (var row in Enumerable.Range(0, NumOfDskKeyRows))
                            {
                                m_shortKuts.SetState(string.Format(ZERO_select_dskrow_delegate_flags_ONE_blink, strip, row), false);
                            }
                        });
                    }
                    else if (mameMacUtil.MacroUtilMode4Mame == MaMeMacroUtil.MacroUtilMode.NotActive && Components.UI.Switcher.Switcher.bLoadedAllSwitcherPreset)
                    {
                        Task.Delay(dskrow_del_flags_delay).ContinueWith(_ =>
                        {
                            ShortcutEventArgs shortcutEventArgsTrigger = new ShortcutEventArgs();
                            shortcutEventArgsTrigger.ShortcutName = strip + "_" + mame + _dskrow_delegate_flags;
                            if (UseCurrentActiveDskKeyRowByMAME == mame)
                                shortcutEventArgsTrigger.Value = (int)Math.Pow(2, dskkeyrow); // if we select new strip we trigger macro utility with active row
                            else
                            {
                                object currentState = m_shortKuts.GetState(shortcutEventArgsTrigger.ShortcutName);
                                if (currentState != null)
                                    shortcutEventArgsTrigger.Value = currentState;
                            }

                            // The last argument is true only when this option was named by the
                            // caller, which ties it to the row-bit case above.
                            m_shortKuts.TriggerShortcut(shortcutEventArgsTrigger.ShortcutName, shortcutEventArgsTrigger, ShortcutProcessing.AsyncUsingCommand, UseCurrentActiveDskKeyRowByMAME == mame);

                            foreach (var row in Enumerable.Range(0, NumOfDskKeyRows))
                            {
                                m_shortKuts.SetState(string.Format(ZERO_select_dskrow_delegate_flags_ONE_blink, strip, row), false);
                            }
                        });
                    }

                }
            }
        }



    }

    /// <summary>
    /// Holds one option's mode, active row, per-row sets of button names that carry macros, and
    /// linked strips.
    /// </summary>
    class MaMeMacroUtil
    {
        public enum MacroUtilMode
        {
            NotActive,
            MacroUtilStanby,
            MacroUtilMode
        }

        public string MaMe { get; private set; } = "main";
        public MacroUtilMode MacroUtilMode4Mame { get; set; }
        public int CurrentActiveDskKeyRow { get; set; }

        /// <summary>
        /// Keys 0 to 3 are created in the constructor; any other key is missing.
        /// </summary>
        public Dictionary<int, HashSet<string>> ListOfMacrosByDskKeyRow { get; set; } = new Dictionary<int, HashSet<string>>();

        public HashSet<string> ListOfStrips { get; set; } = new HashSet<string>();

        public MaMeMacroUtil(string mame)
        {
            MaMe = mame;
            // Uses a literal 4, which matches NumOfDskKeyRows in the helper.
            foreach (var el in Enumerable.Range(0, 4))
                ListOfMacrosByDskKeyRow.Add(el, new HashSet<string>());
        }
        /// <summary>
        /// Takes the third space-separated part of each stored name (e.g. "btn5" from
        /// "main.mac.util row1 btn5"), passes it to ExtractNumberAtEnd and joins the results with
        /// "|". An option name containing a space would shift that part. HashSet order is
        /// unspecified, so the order of the joined values is not fixed.
        /// </summary>
        public string GetMacrosIntoString()
        {
            return String.Join("|", ListOfMacrosByDskKeyRow[CurrentActiveDskKeyRow].Select(mac => Components.UI.Controls.ControlsHelper.ExtractNumberAtEnd(mac.Split(' ')[2]).ToString()));
        }


        /// <summary>
        /// True only when the strip was not already linked.
        /// </summary>
        public bool SetStrip(string strip)
        {
            return ListOfStrips.Add(strip);
        }

        /// <summary>
        /// True only when the strip was linked and has now been removed.
        /// </summary>
        public bool RemoveStripsDskKeyRow(string strip)
        {
            return ListOfStrips.Remove(strip);
        }
    }
}
