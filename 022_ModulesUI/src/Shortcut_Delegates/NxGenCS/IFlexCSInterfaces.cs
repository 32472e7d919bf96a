using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;
using Components.UI.Shortcuts;
using Components.UI.Switcher;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// Provides the interface for all buttons.
    /// </summary>
    internal interface IBtnHardware : IHardware<bool>
    {
        /// <summary>
        /// Called when the button is changed.
        /// </summary>
        event EventHandler<EventArgs<ButtonCS>> ButtonPressedChanged;

        /// <summary>
        /// Called when the button is long pressed.
        /// </summary>
        event EventHandler<EventArgs<ButtonCS>> ButtonPressedDurationChanged;

        /// <summary>
        /// This is used by the colour scheme to find out if the button has a doublePunchEnabled type of TRUE
        /// soft or false
        /// </summary>
        string DoublePunchEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the button should blink.
        /// </summary>
        bool ShouldBlink { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the button is blinking.
        /// </summary>
        bool IsBlinking { get; set; }

        /// <summary>
        /// Gets or sets the colour when the button is on.
        /// </summary>
        string ColourOn { get; set; }

        /// <summary>
        /// Gets or sets the colour when the button is off.
        /// </summary>
        string ColourOff { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this button is one that supports LongPress events.
        /// </summary>
        bool IsLongPressEnabled { get; set; }

        /// <summary>
        /// Gets or sets the previous pressed state.
        /// </summary>
        bool? PreviousPressed { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this button is one that supports LongPress events.
        /// </summary>
        bool IsLocked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the button blinks when in the lock button mode.
        /// </summary>
        bool IsGetOutOfLockBtnModeBtn { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the button blinks when in the lock button mode.
        /// </summary>
        bool IsGetOutOfLockAllModeBtn { get; set; }

        /// <summary>
        /// Gets or sets the surface mode of the button for the snapshot.
        /// </summary>
        NxGenCS.SurfaceModes SurfaceModeSnapshot { get; set; }
    }

    /// <summary>
    /// Provides the interface for all analog hardware.
    /// </summary>
    internal interface IAnalogHardware : IHardware<int>
    {
        /// <summary>
        /// Gets or sets the analog double value.
        /// </summary>
        double AnalogDoubleValue { get; set; }

        /// <summary>
        /// Gets or sets the dead zone value.
        /// </summary>
        double DeadZoneValue { get; set; }

        /// <summary>
        /// Gets or sets the output lower limit.
        /// </summary>
        double OutputLowerLimit { get; set; }

        /// <summary>
        /// Gets or sets the output upper limit.
        /// </summary>
        double OutputUpperLimit { get; set; }

        /// <summary>
        /// Gets a double value for this shortcut.
        /// </summary>
        /// <returns>A double value.</returns>
        double GetShortCutDoubleValue();
    }

    /// <summary>
    /// Interface to indicate the Setup options.
    /// </summary>
    public interface IButtonsColorScheme
    {
        /// <summary>
        /// SetupDefaultColoursChanged event declaration
        /// The event gets triggered when the user selects setup default colours checkbox
        /// in the Joystick settings window
        /// The handler assigns the default colour to all buttons and pertinent controls.
        /// </summary>
        event EventHandler<EventArgs> SetupDefaultColoursChanged;

        /// <summary>
        /// BtnBrightnessColoursChanged
        /// gets triggered every time the user clicks on the settings window buttons
        /// to adjust the brightness of the panel.
        /// </summary>
        event EventHandler<EventArgs> BtnBrightnessColoursChanged;

        /// <summary>
        /// Gets or sets a value indicating whether is setup default colours.
        /// </summary>
        bool IsSetupDefaultColours { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in LOCK mode.
        /// </summary>
        bool IsInLOCKMode { get; set; }

        /// <summary>
        /// Fires everytime the mode changes on the flexcs and the button scheme handles updating the mode on the joystick.
        /// </summary>
        /// <param name="sender">The nxgencs.</param>
        /// <param name="e">The mode.</param>
        void _nxGenCS_SurfaceModeChanged(object sender, EventArgs e);

        /// <summary>
        /// _nxGenCS_StripeModeChanged.
        /// </summary>
        /// <param name="sender">nxGenCS.</param>
        /// <param name="e">stripe mode.</param>
        void _nxGenCS_StripeModeChanged(object sender, EventArgs e);

        /// <summary>
        /// _nxGenCS_ButtonPressedChanged.
        /// </summary>
        /// <param name="sender">nxGenCS.</param>
        /// <param name="e">button that was change.</param>
        void _nxGenCS_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e);

        /// <summary>
        /// Called by the MCR Setup button to get the buttons all back to red / All blue.
        /// </summary>
        void SetupDefaultColours();

        /// <summary>
        /// Handles the utility buttons for multipad delegates.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateUtilityDelegate(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Handles the utility buttons for multipad delegates.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateMappableUtilityDelegate(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Clears out the blinking on the buttons.
        /// </summary>
        void ClearOutShouldBlinkOnALLButtons();

        /// <summary>
        /// Clears out ALL the buttons so we can set-up new multipad colour schemes from scratch.
        /// It can't just be the multi row since the 'physical' reality of buttons shows the active
        /// colour selection.
        /// </summary>
        void ClearOutALLButtons();

        /// <summary>
        /// Checks the mode on the flexcs and sets up the right colours.
        /// </summary>
        void ModeCheck();

        /// <summary>
        /// Keeps the transition delegate in sync with what system says it is.
        /// </summary>
        /// <param name="delegates">The value returned from EngineObjects.</param>
        void SetTransitionDelegateBlinkState(string delegates);

        /// <summary>
        /// Keeps the transition delegate in sync with what system says it is.
        /// </summary>
        void SetTransitionDelegateBlinkState();

        /// <summary>
        /// Handles the colour processing for transitions that are directly selectable such as Cut, Mix, Fade, or Manual.
        /// It also checks to be sure there is a valid transition that has been selected to determine it's state.
        /// 
        /// This specifically addresses the condition where the choice is one of: Mix, Fade, Cut, Manual and a valid transition
        /// is not selected. The default colours based on the stripe is then changed to 'Off' which indicates this condition.
        /// 
        /// If an invalid transition is selected and the type is not a transition selected trigger, then it means that the
        /// stripe choice is manual and the transition is to all intents cut since it's instantaneous. Hence the summation aspect
        /// of the routine where further processing occurs to indicate which transition is in 'Manual' mode by flashing blue or red.
        /// </summary>
        void ProcessStripeChange();

        /// <summary>
        /// Sets the state of the blink.
        /// </summary>
        /// <param name="blink">if set to <c>true</c> [blink].</param>
        void LayerBShouldBlink(bool blink);

        /// <summary>
        /// Method which update the stripe colours based on the current condition of the switcher for the PRG row. Should be called
        /// when a switcher button has been pressed such as source / dve etc, magic key, or a media delegate.
        /// </summary>
        void UpdatePrgRowForStripe(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Method which update the stripe colours based on the current condition of the vision mixer for the PVW row.
        /// </summary>
        void UpdatePrvRowForStripe(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Method which update the stripe colours based on the current condition of the vision mixer for the PVW row.
        /// </summary>
        void UpdateDskRowForStripe(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Method which untoggles everything in the dsk, program and preview rows.
        /// </summary>
        void UnToggleAllDskPrgPrvRowsStates();

        /// <summary>
        /// This is the method that updates the stripe buttons colour and state to match what the stripe delegate states are.
        /// Just in case the button had gotten toggle state on it.
        /// </summary>
        /// <param name="UpdateBtnToDefColours">If colours should be updated.</param>
        void SetStripeButtonStates(bool UpdateBtnToDefColours = true);

        /// <summary>
        /// Updates the follow preview toggle delegate.
        /// </summary>
        void UpdateFollowPreview();

        /// <summary>
        /// Updates the button colour.
        /// </summary>
        void UpdateSelectCam();

        /// <summary>
        /// updates the talkback indicator green light with the play button.
        /// </summary>
        void IsTalkBack();

        /// <summary>
        /// Updates the button colour.
        /// </summary>
        /// <param name="BtnName">Button name.</param>
        void UpdateButtonColour(string BtnName);

        /// <summary>
        /// Handles the colour processing for take when it is part of 4 row multipad.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateTake(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Handles the colour processing for dsk take when it is part of 4 row multipad.
        /// </summary>
        /// <param name="btnDskTake">The dsk take button.</param>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateDskTake(ButtonCS btnDskTake, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Handles the colour processing for auto for 4 row multipad.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateAuto(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Handles the colour processing for auto for 4 row multipad.
        /// </summary>
        /// <param name="btnDskAuto">The dsk auto button.</param>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateDskAuto(ButtonCS btnDskAuto, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Handles the change when the user presses the FTB button. Sets the backlight colour from Red to White
        /// depending on the state of the FTB delegate.
        /// </summary>
        /// <param name="stripeRowType">Types: transform, inputgain, cam, group, lutPrim, lutSec</param>
        void UpdateFTB(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Handles the MCR-1 Shift Button.
        /// </summary>
        void BlinkShift();

        /// <summary>
        /// Updates the media player.
        /// </summary>
        void UpdateMediaPlayer();

        /// <summary>
        /// Updates the media player Plus.
        /// </summary>
        void UpdateMediaPlayerPlus();

        /// <summary>
        /// Updates the transition delegates - usually as a result of a delegate change client side.
        /// </summary>
        /// <param name="ReturnedDelegates">The type is either mix, fade, mague cut, or nothing which indicates
        /// the stripe is in manual mode.</param>
        void UpdateTransDelegates(string ReturnedDelegates = "");

        /// <summary>
        /// Updates the colour of the buttons based on the current settings for Layer Select.
        /// </summary>
        /// <param name="layerSel">The layer sel.</param>
        /// <param name="MainDskIndex">Index of the main DSK.</param>
        void UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection layerSel = ShortcutGenerator.LayerSelection.None, int MainDskIndex = -1);

        /// <summary>
        /// ProcessSelect Transition.
        /// </summary>
        /// <param name="btnPressed">Button that was pressed.</param>
        /// <param name="SetToggled">If true go to toggle state, and if false set untoggled state.
        /// Specially for first TMix from settings loaded. No SetToggled defaults to null.</param>
        void ProcessSelectFade(ButtonCS btnPressed, bool? SetToggled = null);

        /// <summary>
        /// ProcessSelect Transition.
        /// </summary>
        /// <param name="btnPressed">Button that was pressed.</param>
        /// <param name="SetToggled">If true go to toggle state, and if false set untoggled state.
        /// Specially for first TMix from settings loaded. No SetToggled defaults to null.</param>
        void ProcessSelectTrans(ButtonCS btnPressed, bool? SetToggled = null);

        /// <summary>
        /// handles multi pad delegate.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateMultiPad(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Updates the num pad.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateNumPad(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Processes the pressing of the return button on the numpad.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateNumPadReturn(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// UpdateMAMEJOYDel.
        /// </summary>
        /// <param name="deselectAll">if true, invokes deselectAll.</param>
        void UpdateMaMeJoyDel(bool deselectAll = false);

        /// <summary>
        /// UpdateJoystickMode.
        /// Joystick mode is not a delegate type in client side WorkspaceJoystick.cs. This is only used to set the joystick mode to MAME.
        /// </summary>
        void UpdateJoystickMode();

        /// <summary>
        /// UpdateJoystickModeFocus.
        /// </summary>
        void UpdateJoystickModeFocus();

        /// <summary>
        /// UpdateJoystickModeReset.
        /// </summary>
        void UpdateJoystickModeReset();

        /// <summary>
        /// Processes a change in the bank.
        /// </summary>
        /// <param name="stripeRowType">The stripe row type.</param>
        void UpdateBankChange(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Processes the select source.
        /// </summary>
        /// <param name="untoggleallbtns">Untoggles all buttons.</param>
        void ProcessSelectSrc(bool untoggleallbtns = true);

        /// <summary>
        /// Updates the DDR button states.
        /// </summary>
        void UpdateDDRDelegateChange();

        /// <summary>
        /// Updates the behavior of when Alt modifier is pressed.
        /// </summary>
        void UpdateAlt();

        /// <summary>
        /// Updates the behavior of when Shift modifier is pressed.
        /// </summary>
        void UpdateShift();

        /// <summary>
        /// Updates the behavior of when replay is pressed.
        /// </summary>
        void UpdateReplay();

        /// <summary>
        /// Updates the behavior of when grab is pressed.
        /// </summary>
        void UpdateGrab();

        /// <summary>
        /// Updates the behavior of when record is pressed.
        /// </summary>
        void UpdateRec();

        /// <summary>
        /// Processes the replay.
        /// </summary>
        /// <param name="stripeRowType">Row type.</param>
        /// <param name="untoggleallbtns">If select button should be untoggled.</param>
        void ProcessReplay(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None, bool untoggleallbtns = true);

        /// <summary>
        /// If the value is true then all buttons and processing is locked out to standard mode.
        /// </summary>
        void LockButtonScheme();

        /// <summary>
        /// Backlight button colours update for Shuttle plays.
        /// </summary>
        void UpdateShuttle();

        /// <summary>
        /// Resets the button colours.
        /// </summary>
        void ResetColours();

        /// <summary>
        /// SetRadioKnobTglBtnLocks.
        /// </summary>
        void SetRadioKnobTglBtnLocks();

        /// <summary>
        /// Processes the long pressed trans.
        /// </summary>
        void ProcessLongPressedTrans();

        /// <summary>
        /// Gets the button brightness.
        /// </summary>
        /// <returns>The brightness.</returns>
        ButtonBrightness.BtnBrightnessEnum GetBtnBrightness();

        /// <summary>
        /// Sets the button brightness.
        /// </summary>
        /// <param name="bbe">The new brightness.</param>
        void SetBtnBrightness(ButtonBrightness.BtnBrightnessEnum bbe);

        /// <summary>
        /// Gets the button brightness as a string.
        /// </summary>
        /// <param name="key">The key for teh setting.</param>
        /// <returns>The HEX button colour.</returns>
        string GetBtnBrightness(string key);

        /// <summary>
        /// Sets up variables to support press and hold and double punch type of buttons.
        /// </summary>
        /// <param name="rowtype">The row type.</param>
        /// <param name="currentStripeBank">The current stripe bank.</param>
        /// <param name="striperow">The stripe row.</param>
        void SetupBlankBtns(IButtonMappings.FlexCSRowType rowtype, NxGenCS.Bank currentStripeBank, StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None);

        /// <summary>
        /// Resets the rows on change of stripe.
        /// </summary>
        /// <param name="rowtype">The row type.</param>
        /// <param name="currentStripeBank">The current stripe bank.</param>
        /// <param name="striperow">The stripe row.</param>
        void UnBlankAllBtns(IButtonMappings.FlexCSRowType rowtype, NxGenCS.Bank currentStripeBank, StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None);

        /// <summary>
        /// Iterates through ALL the buttons looking for MacroNames (which is just a font colour) and sets the colour.
        /// </summary>
        void LightUpBtnsWithMacroNames();

        /// <summary>
        /// Iterates through ALL the buttons looking for MacroNames (which is just a font colour) and sets the colour.
        /// </summary>
        void LightUpBtnsWithMappableUtilDelegateMacroNames();
    }

    /// <summary>
    /// Provides the interface for mapping control buttons.
    /// </summary>
    public interface IButtonMappings
    {
        #region Enumerations

        /// <summary>
        /// The FlexCS row types.
        /// </summary>
        public enum FlexCSRowType
        {
            /// <summary>
            /// The DSK switcher button row.
            /// </summary>
            dskrow,

            /// <summary>
            /// The PRG switcher button row.
            /// </summary>
            prgrow,

            /// <summary>
            /// The PVW switcher button row.
            /// </summary>
            prvrow,

            /// <summary>
            /// The CAM button row.
            /// </summary>
            crow,

            /// <summary>
            /// The d button row.
            /// </summary>
            drow,
        }

        #endregion

        /// <summary>
        /// Gets or sets the number of buttons per row in the switcher.
        /// </summary>
        int FlexCSSwitcherButtonsPerRow { get; set; }

        /// <summary>
        /// Initialises the button mappings.
        /// </summary>
        /// <param name="iflexcs">The FlexCS.</param>
        void Init(IFlexCS iflexcs);

        /// <summary>
        /// Gets the banks allowed.
        /// </summary>
        /// <returns>List of banks.</returns>
        List<NxGenCS.Bank> GetBanksAllowed();

        /// <summary>
        /// Sets the user defined mappings.
        /// </summary>
        /// <param name="iflexcs">The FlexCS.</param>
        /// <param name="xeUserMappings">The user mappings for the joystick.</param>
        /// <returns>If it's all good to run.</returns>
        bool SetUserDefinedMappings(IFlexCS iflexcs, XElement xeUserMappings);

        /// <summary>
        /// Gets the user defined mappings.
        /// </summary>
        List<Components.UI.Switcher.Column> UserDefinedColumnMappings { get; }

        /// <summary>
        /// Gets the switcher button mappings per bank.
        /// </summary>
        Dictionary<NxGenCS.Bank, List<Components.UI.Switcher.Column>> SwitcherButtonMappingsPerBank { get; }

        /// <summary>
        /// Gets the button CS by column index.
        /// </summary>
        /// <param name="rowtype">The rowtype.</param>
        /// <param name="ColIndex">The column index.</param>
        /// <param name="stripeRowType">The stripe row type.</param>
        /// <returns>Button.</returns>
        List<(int colID, ButtonCS btn, NxGenCS.Bank bank)> GetButtonCSbyColumnIndex(FlexCSRowType rowtype, int ColIndex, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Finds all the buttons under a row type.
        /// </summary>
        /// <param name="rowtype">The row type.</param>
        /// <param name="stripeRowType">The stripe row type.</param>
        /// <returns>Button.</returns>
        List<(int colID, ButtonCS btn, NxGenCS.Bank bank)> GetButtonCSbyRowType(FlexCSRowType rowtype, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None);

        /// <summary>
        /// Used for default banks and the arrangement of buttons and columns found for each bank.
        /// </summary>
        FlexDictionaryExtension.NestedDictionary<NxGenCS.Bank, FlexDictionaryExtension.NestedDictionary<StripeRow.StripeRowType, FlexDictionaryExtension.NestedDictionary<FlexCSRowType, List<(Components.UI.Switcher.Column column, ButtonCS btn)>>>> BtnsAndColumnsPerBank { get; set; }
    }
}
