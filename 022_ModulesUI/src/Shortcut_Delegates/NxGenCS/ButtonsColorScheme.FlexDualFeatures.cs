using Modules.UI.Shortcut_Delegates.NxGenCS.FlexPro;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    /// <summary>
    /// The members of the colour scheme that the FlexDual surface's features call (stripe banks,
    /// joystick modes, number and multi pads, grab, record, replay, media player plus, mappable
    /// utility delegates, macro names). Only the FlexDual's controllers call them; the NxGenCS
    /// surface has none of those controls and lights its shift, alt, grab, record and replay
    /// buttons in its own mode and default-colour passes, so here they change nothing.
    /// </summary>
    public partial class ButtonsColorScheme
    {
        public override void UpdateMappableUtilityDelegate(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateDskTake(ButtonCS btnDskTake, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateDskAuto(ButtonCS btnDskAuto, StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateMaMeJoyDel(bool deselectAll = false) { }
        public override void UpdateJoystickMode() { }
        public override void UpdateJoystickModeFocus() { }
        public override void UpdateJoystickModeReset() { }
        public override void UpdateMediaPlayerPlus() { }
        public override void UpdateAlt() { }
        public override void UpdateShift() { }
        public override void UpdateReplay() { }
        public override void UpdateGrab() { }
        public override void UpdateRec() { }
        public override void UpdateMultiPad(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateNumPad(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateNumPadReturn(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateBankChange(StripeRow.StripeRowType stripeRowType = StripeRow.StripeRowType.None) { }
        public override void UpdateDDRDelegateChange() { }
        public override void LightUpBtnsWithMacroNames() { }
        public override void LightUpBtnsWithMappableUtilDelegateMacroNames() { }
    }
}
