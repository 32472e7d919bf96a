/*
 * Loads a surface's rotaries, buttons and analogs from its config and publishes their changes.
 * InitConfig starts loading, while AreControlsLoaded and SurfControlsLoaded report completion, and
 * each control kind has an event paired with a public raise method. Lookups find controls by
 * index, name, group scope or stripe row, and buttons can be split by lock mode.
 */
using System;
using System.Collections.Generic;

namespace Modules.UI.Shortcut_Delegates.NxGenCS
{
    public interface ISurfaceControlsLoader
    {
        bool AreControlsLoaded { get; }
        surface_config SurfaceConfig { get; }

        List<Rotary> ListOfRotaries { get; }
        List<ButtonCS> ListOfButtons { get; }
        List<Analog> ListOfAnalogs { get; }

        /// <summary>
        /// LockSurfExceptNav shares the value of LockBtns, so the two cannot be told apart at
        /// runtime or used as separate switch cases.
        /// </summary>
        public enum LockSurface { LockBtns, LockAll, LockSurfExceptNav = LockBtns }

        void InitConfig(IFlexCS iflexcs);

        event EventHandler SurfControlsLoaded;
        void OnSurfControlsLoaded();

        event EventHandler<EventArgs<ButtonCS>> AnyButtonPressedChanged;
        void OnAnyButtonPressed(ButtonCS btn, EventArgs<ButtonCS> bpea);

        event EventHandler<EventArgs<ButtonCS>> AnyButtonPressedDurationChanged;
        void OnAnyButtonPressedDurationChanged(ButtonCS btn, EventArgs<ButtonCS> bpea);

        event EventHandler<EventArgs<Analog>> AnyAnalogHasChanged;
        void OnAnyAnalogChanged(Analog ana, EventArgs<Analog> acea);

        event EventHandler<EventArgs<Rotary>> AnyRotaryHasChanged;
        void OnAnyRotaryChanged(Rotary rot, EventArgs<Rotary> rcea);

        ButtonCS GetBtnCS(int index);
        ButtonCS GetBtnCS(string name, FlexPro.StripeRow.StripeRowType striperow = FlexPro.StripeRow.StripeRowType.None);
        Analog GetAnalog(int index);
        Analog GetAnalog(string name, FlexPro.StripeRow.StripeRowType striperow = FlexPro.StripeRow.StripeRowType.None);
        ButtonCS GetModifier(int index);
        void ResetRGBState(IFlexCS iflexcs);
        Rotary GetRotaryByName(string rotenName);
        List<ButtonCS> GetButtonsBy(NxGenCS.GetBy getBy, string by, FlexPro.StripeRow.StripeRowType striperow = FlexPro.StripeRow.StripeRowType.None);
        ButtonCS GetButtonByGroupScopeByIndex(string groupScope, int index, FlexPro.StripeRow.StripeRowType striperow = FlexPro.StripeRow.StripeRowType.None);
        FlexPro.StripeRow.StripeRowType GetStripeRowByIndex(int index);
        /// <summary>
        /// Returns the buttons that the given mode locks and hands back the remaining buttons
        /// through the out list.
        /// </summary>
        List<ButtonCS> GetLOCKableButtons(LockSurface lockSrf, out List<ButtonCS> NonLOCKableBtns);
    }
}
