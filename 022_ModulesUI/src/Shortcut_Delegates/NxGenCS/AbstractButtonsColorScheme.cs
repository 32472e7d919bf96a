/*
 * Provides the shared base for FlexCS button colour schemes. It holds named colour strings for the
 * selected and deselected states of buttons, and declares the update operations that each concrete
 * scheme must implement. It also supplies the common pieces those schemes use. A button change
 * goes to ProcessOutgoingMsgs under its shared lock: an rgb message is built for one button and
 * then finished against TheIFlexCS. Brightness lives in a ButtonBrightness object, and setting it
 * raises BtnBrightnessColoursChanged. Blank flags on buttons are derived from the column mappings
 * that TheIFlexCS exposes through SwitcherRowMappings.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using Components.UI.Controls;
using Components.UI.Switcher;
using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
  public abstract class AbstractButtonsColorScheme : IButtonsColorScheme
  {
    /// <summary>
    /// Colours for a button in its selected state, kept as strings rather than numbers; each has a
    /// _DESELECTED partner below with the same name prefix.
    /// </summary>
    public const string Amber_SELECTED = "0x0017AA";
    public const string Yellow_SELECTED = "0x009fb4";
    public const string TintedRed_SELECTED = "0x0f0fff";
    public const string Red_SELECTED = "0x0000A8";
    public const string Media_SELECTED = "0x150335";
    public const string Green_SELECTED = "0x00A800";
    public const string LightGreen_SELECTED = "0x00aa00";
    public const string Blue_SELECTED = "0xA80000";
    public const string LightBlue_SELECTED = "0xcccc33";
    public const string DarkBlue_SELECTED = "0x121204";
    public const string Fuchsia_SELECTED = "0x990099";
    public const string Orange_SELECTED = "0x002277";
    public const string Purple_SELECTED = "0x800080";
    public const string LightPurple_SELECTED = "0xa000a0";
    public const string Ovaltine_Chocolate_Malt_SELECTED = "0x25A5DA";
    public const string Turquoise_SELECTED = "0x7F4A00";
    public const string Ovaltine_Classic_Malt_SELECTED = "0x1E69E2";
    public const string Mustard_SELECTED = "0x0B86B8";
    public const string Navy_SELECTED = "0x800000";
    public const string Pink_SELECTED = "0x4d2cdf";

    /// <summary>
    /// Deselected counterparts of the constants above, paired by name prefix, so adding a colour
    /// means adding both halves.
    /// </summary>
    public const string Amber_DESELECTED = "0x001533";
    public const string Yellow_DESELECTED = "0x002840";
    public const string TintedRed_DESELECTED = "0x010133";
    public const string Red_DESELECTED = "0x00000B";
    public const string Media_DESELECTED = "0x050003";
    public const string Green_DESELECTED = "0x000B00";
    public const string LightGreen_DESELECTED = "0x000300";
    public const string Blue_DESELECTED = "0x0B0000";
    public const string LightBlue_DESELECTED = "0x1b1204";
    public const string DarkBlue_DESELECTED = "0x0c0000";
    public const string Fuchsia_DESELECTED = "0x110011";
    public const string Orange_DESELECTED = "0x000106";
    public const string Purple_DESELECTED = "0x700070";
    public const string LightPurple_DESELECTED = "0x090009";
    public const string Ovaltine_Chocolate_Malt_DESELECTED = "0x0075A0";
    public const string Turquoise_DESELECTED = "0x101007";
    public const string Ovaltine_Classic_Malt_DESELECTED = "0x0E59BE";
    public const string Mustard_DESELECTED = "0x056496";
    public const string Navy_DESELECTED = "0x100000";
    public const string Pink_DESELECTED = "0x4d00a5";

    /// <summary>
    /// Multi_SELECTED and White_SELECTED hold the same string, so the two names differ only in
    /// their deselected values.
    /// </summary>
    public const string Multi_SELECTED = "0xc0c0c0";
    public const string Multi_DESELECTED = "0x010101";

    public const string White_SELECTED = "0xc0c0c0";
    public const string White_DESELECTED = "0x050505";

    public const string Nada_SELECTED = "0x000000";
    public const string Nada_DESELECTED = "0x000000";
    public const string BLINKColour = "0xFFFFFF";

    /// <summary>
    /// SetupBlankBtns compares column Ids with the literal "blank", which has the same value, so
    /// changing this constant alone does not change that check.
    /// </summary>
    public const string blank = "blank";

    /// <summary>
    /// Every concrete scheme must implement these members. The first three have event-handler
    /// signatures. The many methods whose stripeRowType defaults to StripeRowType.None can be
    /// called without naming a stripe row.
    /// </summary>
    public abstract void _nxGenCS_SurfaceModeChanged(object sender, System.EventArgs e);
    public abstract void _nxGenCS_StripeModeChanged(object sender, System.EventArgs e);
    public abstract void _nxGenCS_ButtonPressedChanged(object sender, EventArgs<ButtonCS> e);
    public abstract void SetupDefaultColours();
    public abstract void UpdateUtilityDelegate(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateMappableUtilityDelegate(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void ClearOutShouldBlinkOnALLButtons();
    public abstract void ClearOutALLButtons();
    public abstract void ModeCheck();
    public abstract void SetTransitionDelegateBlinkState(string delegates);
    public abstract void SetTransitionDelegateBlinkState();
    public abstract void ProcessStripeChange();
    public abstract void LayerBShouldBlink(bool blink);
    public abstract void UpdatePrgRowForStripe(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdatePrvRowForStripe(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateDskRowForStripe(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UnToggleAllDskPrgPrvRowsStates();
    public abstract void SetStripeButtonStates(
      bool UpdateBtnToDefColours = true);
    public abstract void UpdateFollowPreview();
    public abstract void UpdateSelectCam();
    public abstract void IsTalkBack();
    public abstract void UpdateButtonColour(string BtnName);
    public abstract void UpdateTake(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateDskTake(ButtonCS btnDskTake, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateAuto(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateDskAuto(ButtonCS btnDskAuto, FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateFTB(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateMaMeJoyDel(bool deselectAll = false);
    public abstract void UpdateJoystickMode();
    public abstract void UpdateJoystickModeFocus();
    public abstract void UpdateJoystickModeReset();
    public abstract void BlinkShift();
    public abstract void UpdateMediaPlayer();
    public abstract void UpdateMediaPlayerPlus();
    public abstract void UpdateAlt();
    public abstract void UpdateShift();
    public abstract void UpdateReplay();
    public abstract void UpdateGrab();
    public abstract void UpdateRec();
    public abstract void UpdateTransDelegates(string ReturnedDelegates = "");
    public abstract void UpdateButtonStatesFromLayer(ShortcutGenerator.LayerSelection layerSel = ShortcutGenerator.LayerSelection.None, int MainDskIndex = -1);
    public abstract void UpdateMultiPad(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateNumPad(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateNumPadReturn(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void UpdateBankChange(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None);
    public abstract void ProcessSelectSrc(bool untoggleallbtns = true);
    public abstract void UpdateDDRDelegateChange();
    public abstract void ProcessReplay(FlexPro.StripeRow.StripeRowType stripeRowType = FlexPro.StripeRow.StripeRowType.None, bool untoggleallbtns = true);
    public abstract void LockButtonScheme();
    public abstract void UpdateShuttle();
    public abstract void ResetColours();
    public abstract void SetRadioKnobTglBtnLocks();
    public abstract void ProcessLongPressedTrans();
    public abstract void LightUpBtnsWithMacroNames();
    public abstract void LightUpBtnsWithMappableUtilDelegateMacroNames();

    public event EventHandler<EventArgs> SetupDefaultColoursChanged;
    public event EventHandler<EventArgs> BtnBrightnessColoursChanged;

    public bool IsSetupDefaultColours { get; set; }
    /// <summary>
    /// Raises SetupDefaultColoursChanged with a null sender and EventArgs.Empty, so handlers cannot
    /// rely on sender; the null check skips raising when nothing is subscribed.
    /// </summary>
    internal void OnSetupDefaultColoursChanged()
    {
      if (SetupDefaultColoursChanged != null)
      {
        SetupDefaultColoursChanged(null, EventArgs.Empty);
      }
    }

    /// <summary>
    /// Same pattern as above for BtnBrightnessColoursChanged; SetBtnBrightness is the caller shown
    /// here.
    /// </summary>
    internal void OnBtnBrightnessColoursChanged()
    {
      if (BtnBrightnessColoursChanged != null)
      {
        BtnBrightnessColoursChanged(null, EventArgs.Empty);
      }
    }


    /// <summary>
    /// Backing field for TheIFlexCS. ProcessSelectTrans, ProcessSelectFade, SetupBlankBtns and
    /// UnBlankAllBtns all read it, and the last two dereference it directly, so it must be assigned
    /// before they run.
    /// </summary>
    private IFlexCS _flexcs;
    public IFlexCS TheIFlexCS
    {
      get { return _flexcs; }
      set { _flexcs = value; }
    }

    public bool IsInLOCKMode { get; set; }


    /// <summary>
    /// GetBtnBrightness() and SetBtnBrightness dereference this without a null check, so it must be
    /// set before they are called; only the string overload of GetBtnBrightness handles null.
    /// </summary>
    public FlexPro.ButtonBrightness BtnBrightness { get; set; }

    /// <summary>
    /// Sends the current colour state of one button to the surface; SetToggled lets the caller
    /// change the toggle state in the same locked step.
    /// </summary>
    public virtual void ProcessSelectTrans(ButtonCS btnPressed, bool? SetToggled = null)
    {
      // Holding ProcessOutgoingMsgs.objLock makes the toggle change, the build and the finish one
      // unit relative to any other code that locks the same object, so no such code can run
      // between build and finish.
      lock (ProcessOutgoingMsgs.objLock)
      {
        // A null SetToggled leaves IsToggled as it is; true or false overwrites it before the
        // message is built.
        if (SetToggled != null)
        {
          btnPressed.IsToggled = SetToggled.Value;
        }
        
        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
          btnPressed,
          false);

        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS, false);
      }
    }

    /// <summary>
    /// Same steps as ProcessSelectTrans; both are virtual so a scheme can override either one on
    /// its own.
    /// </summary>
    public virtual void ProcessSelectFade(ButtonCS btnPressed, bool? SetToggled = null)
    {
      lock (ProcessOutgoingMsgs.objLock)
      {
        if (SetToggled != null)
        {
          btnPressed.IsToggled = SetToggled.Value;
        }
     
        ProcessOutgoingMsgs.BuildProcessOutgoingMessage(TheIFlexCS, ProcessOutgoingMsgs.MsgType.rgb,
          btnPressed,
          false);

        ProcessOutgoingMsgs.FinishProcessOutgoingMessage(TheIFlexCS, false);
      }
    }

    public ButtonBrightness.BtnBrightnessEnum GetBtnBrightness()
    {
      return BtnBrightness.BtnBrightness;
    }

    /// <summary>
    /// Stores the new level first and raises BtnBrightnessColoursChanged after, so subscribers read
    /// the updated value.
    /// </summary>
    public void SetBtnBrightness(ButtonBrightness.BtnBrightnessEnum bbe)
    {
      BtnBrightness.BtnBrightness = bbe;
      OnBtnBrightnessColoursChanged();
    }

    /// <summary>
    /// Null or empty key gives string.Empty. Otherwise the result is BtnBrightness's colour for the
    /// key, or the key itself when BtnBrightness is null or the lookup returns null. For example,
    /// key "0x00A800" with BtnBrightness unset returns "0x00A800".
    /// </summary>
    public string GetBtnBrightness(string key)
    {
      return string.IsNullOrEmpty(key) ? string.Empty : BtnBrightness?.GetBtnBrightnessColour(key) ?? key;
    }

    /// <summary>
    /// Marks each button in one row of a bank and stripe row as blank when its mapped column's Id
    /// matches "blank" through ControlsHelper.FastEquals.
    /// </summary>
    public void SetupBlankBtns(IButtonMappings.FlexCSRowType rowtype, NxGenCS.Bank currentStripeBank, StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None)
    {
      if (this.TheIFlexCS.SwitcherRowMappings.BtnsAndColumnsPerBank != null)
      {
        // Lookup goes bank, then stripe row, then row type; only the outer table and the final
        // list are null-checked here.
        IList<(Column Column, ButtonCS BtnCS)> list = this.TheIFlexCS.SwitcherRowMappings.BtnsAndColumnsPerBank[currentStripeBank][striperow][rowtype];
        if (list != null)
        {
          foreach ((Column, ButtonCS) valueTuple in list)
          {
            // IsBlank is recomputed on every call, so a button whose column no longer matches is
            // set back to false as well.
            valueTuple.Item2.IsBlank = ControlsHelper.FastEquals(valueTuple.Item1.Id, "blank", true);
          }
        }
      }
     
    }

    /// <summary>
    /// Sets IsBlank to false on every button in the selected row, undoing SetupBlankBtns for that
    /// bank, stripe row and row type; the lookup and null checks are the same.
    /// </summary>
    public void UnBlankAllBtns(IButtonMappings.FlexCSRowType rowtype, NxGenCS.Bank currentStripeBank,
      StripeRow.StripeRowType striperow = StripeRow.StripeRowType.None)
    {
       if (this.TheIFlexCS.SwitcherRowMappings.BtnsAndColumnsPerBank != null)
      {
        IList<(Column Column, ButtonCS BtnCS)> list = this.TheIFlexCS.SwitcherRowMappings.BtnsAndColumnsPerBank[currentStripeBank][striperow][rowtype];
        if (list != null)
        {
          foreach ((Column, ButtonCS) valueTuple in list)
          {
            valueTuple.Item2.IsBlank = false;
          }
        }
      }
    }
  }
}
