/*
 * Binds one joystick index to a choice among inputs v1 to v8, main, previz and follow, and
 * remembers one selection for PTZ mode and another for normal mode. The constructor restores both
 * selections and the PTZ flag from the session's "delegates" attributes, then attaches the
 * handlers. Toggling the PTZ shortcut flips the shared PTZ state, and a change of that state
 * reselects whatever was remembered for the new mode. Each selection change is stored under the
 * current mode; in PTZ mode its v inputs are also forwarded to the ptz delegate shortcut. A
 * follow-preview shortcut maps the main B-row input onto the flagged selection, and on exit the
 * PTZ flag and both selections are written back to the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Components.UI.Config;
using Components.UI.Shortcuts;

namespace Modules.UI
{
    /// <summary>
    /// An implementation of delegate.  This delegate is a radio delegate, so only one delegate may be
    /// selected at a time.  This delegate is used to cycle through the joystick the user wishes
    /// to delegate the joystick controls to.
    /// </summary>
    public class GeminiJoystickMeDelegate : Components.UI.Shortcuts.Delegate
    {
        /// <summary>
        /// Gets and sets the index of this GeminiJoystickDelegate.
        /// </summary>
        private int _Index = 0;
        public int Index { get { return _Index; } set { _Index = value; } }

        /// <summary>
        /// Combined with Index to name everything this instance attaches to; for index 1 the
        /// delegate is "geminijoystickme1" and its select shortcut "geminijoystickme1_delegate".
        /// </summary>
        public const string BaseName = "geminijoystickme";
        /// <summary>
        /// Gets the prefix that all shortcuts should start with
        /// </summary>
        public string Prefix { get { return BaseName + Index.ToString(); } }

        /// <summary>
        /// Names the PTZ side this joystick drives; OnSelectionChanged triggers PtzPrefix +
        /// "_delegate", e.g. "ptz1_delegate" for index 1.
        /// </summary>
        public string PtzPrefix { get { return "ptz" + Index.ToString(); ; } }

        /// <summary>
        /// Gets the options available to this delegate.
        /// </summary>
        public List<string> GeminiJoystickMeOptions
        {
            get
            {

                // A new list is built on every read, so changing a returned list does not change
                // later reads. Order matters: the first eight entries (v1 to v8) are the ones
                // treated as inputs, and an entry's position is its bit in the flagged select
                // value.
                return new List<string>(){
                    
                    "v1",
                    "v2",
                    "v3",
                    "v4",
                    "v5",
                    "v6",
                    "v7",
                    "v8",
                    "main",
                    "previz",
                    "follow"
               };
            }
        }

        /// <summary>
        /// Gets the list of client shortcut names
        /// </summary>
        public string[] GeminiJoystickMeShortcuts
        {
            get
            {
             
                return new string[]
                 {
                     
                 };
            }
        }

        /// <summary>
        /// Gets the shortcut to toggle PTZ mode
        /// </summary>
        public string PtzModeToggleShortcut { get { return Prefix + "_ptz_mode_toggle"; } }

        /// <summary>
        /// Properly gets if this delegate allows PTZ
        /// </summary>
        public bool InPtzMode
        {
            get
            {
                // The toggle state lives in the shared Shortcuts registry rather than in a field,
                // so a missing or non-bool state reads as false.
                object state = Shortcuts.GetShortcuts().GetState(PtzModeToggleShortcut);
                bool? boolState = state as bool?;
                return boolState.HasValue && boolState.Value;
            }
            set {
                // Stored back in the shared registry, where OnPtzModeStateChanged is attached to
                // this same shortcut's state.
                Shortcuts.GetShortcuts().SetState(PtzModeToggleShortcut, value);
            }
        }

        /// <summary>
        /// Remembered selections per mode, as "|"-joined option prefixes such as "v1|v3"; they
        /// default to "v1" and are saved on exit.
        /// </summary>
        protected string _SelectionForPtzMode = "v1";
        protected string _SelectionForNormalMode = "v1";
        public GeminiJoystickMeDelegate(int index)
            : base(BaseName + index.ToString(),BaseName + index.ToString() + "_delegate")
        {
            Index = index;

            // Restores the per-mode selections that OnTCHDExit saves under the same keys; missing
            // or empty values fall back to "v1" below.
            _SelectionForPtzMode = SessionHandler.GetSessionHandler().GetAttribute(m_delegateShortcut + "_in_ptz_mode", "delegates");
            _SelectionForNormalMode = SessionHandler.GetSessionHandler().GetAttribute(m_delegateShortcut + "_in_reg_mode", "delegates");
            if (String.IsNullOrEmpty(_SelectionForNormalMode))
            {
                _SelectionForNormalMode = "v1";
            }
            if (String.IsNullOrEmpty(_SelectionForPtzMode))
            {
                _SelectionForPtzMode = "v1";
            }

            // PTZ mode starts off unless the session holds a parseable boolean; e.g. "True"
            // restores it on, while "abc" or an empty value resets it to false.
            bool ptzModeOn;
            string ptzState = SessionHandler.GetSessionHandler().GetAttribute(PtzModeToggleShortcut, "delegates");
            if (!String.IsNullOrEmpty(ptzState) && bool.TryParse(ptzState, out ptzModeOn))
            {
                Shortcuts.GetShortcuts().SetState(PtzModeToggleShortcut, ptzModeOn);
            }
            else
            {
                Shortcuts.GetShortcuts().SetState(PtzModeToggleShortcut, false);
            }
            // Init runs after the PTZ state is set and before the handlers below are attached, so
            // nothing it does reaches OnSelectionChanged or OnPtzModeStateChanged.
            Init();

            // Session values are written only when the session raises SaveForExit.
            SessionHandler.GetSessionHandler().SaveForExit += new EventHandler(OnTCHDExit);

            SelectionChanged += OnSelectionChanged;
            Shortcuts.GetShortcuts().AttachToStateChange(PtzModeToggleShortcut, OnPtzModeStateChanged);
            Shortcuts.GetShortcuts().AttachToShortcut(PtzModeToggleShortcut, OnPtzModeShortcut);
            // The follow-preview shortcut shares Prefix, e.g. "geminijoystickme1_follow_preview".
            Shortcuts.GetShortcuts().AttachToShortcut(Prefix + "_follow_preview", OnGeminiStripeFollowPreview);
        }

        /// <summary>
        /// Toggles when there is a ptz mode request
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPtzModeShortcut(object sender, ShortcutEventArgs e)
        {
            // A bool payload sets the mode explicitly; any other payload, including null, toggles
            // it.
            if (e.Value is bool)
            {
                InPtzMode = (bool)e.Value;
            }
            else
            {
                InPtzMode = !InPtzMode;
            }
        }

        /// <summary>
        /// On Gemini Stripe Follow Preview
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGeminiStripeFollowPreview(object sender, ShortcutEventArgs e){
            bool canPreCounter;
            object stateObject = e.Value;
            if (stateObject is bool)
            {
                canPreCounter = (bool)stateObject;
                // Acts only when the payload is true and "follow" is among the selected prefixes;
                // otherwise the event is ignored.
                if (canPreCounter && this.SelectedPrefixes.Contains("follow"))
                {
                    
                    // Reads the name of the input on the main B row; a non-string state is
                    // ignored.
                    stateObject = ms_shortcuts.GetState("main_b_row_named_input");
                    string mainPrevValue = stateObject as string;
                    if (mainPrevValue != null)
                    {
                        string mainPrevValueLower = mainPrevValue.ToLower();
                        // Only the first eight options (v1 to v8) qualify, and they are compared
                        // case-insensitively.
                        if (GeminiJoystickMeOptions.Take(8).Any((del) =>
                        {
                            return del.ToLower().Equals(mainPrevValueLower);
                        }))
                        {
                            // IndexOf is given the lower-cased name, which matches because the
                            // options are already lower case; the -1 check still guards it.
                            int delSelectedInPrevIndex = GeminiJoystickMeOptions.IndexOf(mainPrevValueLower);
                            if (delSelectedInPrevIndex != -1)
                            {
                                // Each option maps to one bit of the flagged select value: "v3" at
                                // index 2 gives 2^2 = 4, and "v8" gives 128.
                                long delegateToSelect = (long) Math.Pow(2, delSelectedInPrevIndex);
                                ms_shortcuts.TriggerShortcut(GetDeleFlaggedSelectShortcut(), delegateToSelect);
                            }
                        }
                        else
                        {
                            // Any other main input sets the flagged selection state to 0 instead
                            // of triggering it.
                            ms_shortcuts.SetState(GetDeleFlaggedSelectShortcut(), 0);


                        }
                    }
                }
            }
        }

        /// <summary>
        /// On Pzt Mode State Change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPtzModeStateChanged(object sender, FeedbackEventArgs e)
        {
            // Switching mode swaps in the selection remembered for the new mode.
            if (InPtzMode)
            {
                SelectDelegate(_SelectionForPtzMode);
            }
            else
            {
                SelectDelegate(_SelectionForNormalMode);
            }
        }

        /// <summary>
        /// Handles exiting the app; saves the PTZ mode state and the selections of both modes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTCHDExit(object sender, EventArgs e)
        {

            //Save session state for exiting sessions
            object result = Shortcuts.GetShortcuts().GetState(PtzModeToggleShortcut);
            // Only a bool state is saved; otherwise the PTZ flag attribute is left unwritten.
            bool? boolResult = result as bool?;
            if (boolResult.HasValue)
            {

                SessionHandler.GetSessionHandler().SetAttribute(PtzModeToggleShortcut, boolResult.Value.ToString(), "delegates");
            }

            // These keys match the ones read in the constructor, so the next session restores
            // these selections.
            SessionHandler.GetSessionHandler().SetAttribute(m_delegateShortcut + "_in_ptz_mode", _SelectionForPtzMode, "delegates");
            SessionHandler.GetSessionHandler().SetAttribute(m_delegateShortcut + "_in_reg_mode", _SelectionForNormalMode, "delegates");
        }

        /// <summary>
        /// Handles selection changes.  Stores the selection for the current mode and, in PTZ mode,
        /// delegates the selected inputs to PTZ.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectionChanged(object sender, DelegateSelectionChangedArgs e)
        {
            // Nothing is recorded when the selection is empty or its first entry is null.
            if (this.SelectedOptions.Count() == 0 || this.SelectedOptions.First() == null)
            {
                return;
            }

            string OptionSel = this.SelectedOptions.First().Prefix;
            // The PTZ branch applies only when the first selected option is one of v1 to v8.
            // Selecting main, previz or follow while in PTZ mode falls to the else branch, which
            // records it as the normal selection and schedules PTZ mode off.
            if (InPtzMode && Options.Take(8).Any((string option) =>
            {
                return option.Equals(OptionSel);
            }))
            {
                string ptzSetting = String.Join("|", this.SelectedOptions.Select((so) => so.Prefix));
                // Returns early when the joined prefixes equal the stored PTZ selection, e.g. "v2"
                // stored and "v2" selected again, so nothing below runs.
                if (_SelectionForPtzMode.Equals(ptzSetting))
                {
                    return;
                }
                _SelectionForPtzMode = ptzSetting;

                // Keeps only two-character prefixes starting with "v" from the new selection,
                // joined by "|"; a new selection of v2, main and v5 gives "v2|v5".
                string coercedSelection = "";
                foreach (DelegateOption option in e.NewSelection)
                {
                    if (option.Prefix.StartsWith("v") && option.Prefix.Length == 2)
                    {
                        if (coercedSelection.Length == 0)
                        {
                            coercedSelection = option.Prefix;
                        }
                        else
                        {
                            coercedSelection += "|" + option.Prefix;
                        }
                    }
                }
                // If the new selection holds no such input, the inputs of the old selection are
                // used instead.
                if (coercedSelection.Length == 0)
                {
                    foreach (DelegateOption option in e.OldSelection)
                    {
                        if (option.Prefix.StartsWith("v") && option.Prefix.Length == 2)
                        {
                            if (coercedSelection.Length == 0)
                            {
                                coercedSelection = option.Prefix;
                            }
                            else
                            {
                                coercedSelection += "|" + option.Prefix;
                            }
                        }
                    }
                }
                // The reselect and the PTZ trigger run on a thread-pool task after a 10 ms sleep,
                // not inside this handler.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(10);
                    if (coercedSelection.Length > 0)
                    {
                        SelectDelegate(coercedSelection);
                        // Each "v" becomes "ptz_input", so "v2|v5" is sent to e.g. "ptz1_delegate"
                        // as "ptz_input2|ptz_input5".
                        Shortcuts.GetShortcuts().TriggerShortcut(PtzPrefix + "_delegate", coercedSelection.Replace("v", "ptz_input"));
                    }
                    else
                    {
                        // When neither selection holds an input, v1 is reselected, and the value
                        // sent is an empty string because coercedSelection is empty.
                        SelectDelegate("v1");
                        Shortcuts.GetShortcuts().TriggerShortcut(PtzPrefix + "_delegate", coercedSelection.Replace("v", "ptz_input"));
                    }
                });

            }
            else
            {
                // A non-input selection, or any selection outside PTZ mode, becomes the
                // normal-mode selection.
                _SelectionForNormalMode = String.Join("|", this.SelectedOptions.Select((so) => so.Prefix));
                if (InPtzMode)
                {

                    // Picking a non-input option while in PTZ mode turns PTZ mode off 55 ms later
                    // through the shared registry state.
                    Task.Delay(55).ContinueWith((Task x) => Shortcuts.GetShortcuts().SetState(PtzModeToggleShortcut, false));
                }
            }

            // When the old and new selections hold the same options, e.g. the current input is
            // picked again, the current prefixes are resent to the PTZ delegate while in PTZ mode.
            if (e.NewSelection.Except(e.OldSelection).Count() == 0 &&
                e.OldSelection.Except(e.NewSelection).Count() == 0)
            {
                if (InPtzMode)
                {
                    Shortcuts.GetShortcuts().TriggerShortcut(PtzPrefix + "_delegate", String.Join("|", this.SelectedOptions.Select((so) => so.Prefix)));
                }
            }

        }
        #region implemented abstract members of Delegate

        /// <summary>
        /// Gets the options available to this delegate.
        /// </summary>
        public override string[] Options
        {
            get
            {
                // Converts the freshly built option list, so Options keeps the order of
                // GeminiJoystickMeOptions.
                return GeminiJoystickMeOptions.ToArray();
            }
        }

        /// <summary>
        /// Gets the client shortcuts for initialising this delegate.
        /// </summary>
        public override string[] ClientShortcuts
        {
            get
            {
                return GeminiJoystickMeShortcuts;
            }
        }


        public string GetDeleFlaggedSelectShortcut()
        {
            // Exposes the base class's flagged select shortcut name, which
            // OnGeminiStripeFollowPreview triggers or clears.
            return m_delegateFlaggedSelectShortcut;
        }
        #endregion
    }
}
